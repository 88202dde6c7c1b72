/*
 * Restricts names to ASCII letters, digits, '-' and '_', and paths to those plus '/', replacing
 * every other character with '_' so length is kept; empty input gives null.
 */
using Common;
using EvveVex;
using System.Linq;

namespace DrateBex
{
       public class NetString
 {
  public static bool IsNameValid(char c)
  {
   if(c>='a'&&c<='z')
    return true;
   if(c>='A'&&c<= 'Z')
    return true;
   if(c>='0'&&c<='9')
    return true;
   if(c=='-')
    return true;
   if(c=='_')
    return true;
   return false;
  }
  public static bool IsPathValid(char c)
  {
   return IsNameValid(c)||c=='/';
  }
  public static string MakeNameValid(string value)
  {
   return value.IsEmpty()?null:(SM.New+value.Select(t=>{return IsNameValid(t)?t:'_';}));
  }
  /// <summary>
  /// For "a b/c", MakeNameValid gives "a_b_c" and MakePathValid gives "a_b/c".
  /// </summary>
  public static string MakePathValid(string value)
  {
   return value.IsEmpty()?null:(SM.New+value.Select(t=>{return IsPathValid(t)?t:'_';}));
  }
 }
}
