/*
 * Turns any text into an identifier-like name: letters are kept, digits are kept but a leading one
 * gets a '_' prefix, space separators become '_', '_' is kept, and everything else is dropped.
 */
using System.Linq;
using System.Text;
using System.Globalization;

namespace DrateBex
{
       public class ValidName
 {
  public static string GetValidName(string name)
  {
   StringBuilder sb=new StringBuilder();
   for(int i=0;i<name.Length;i++)
   {
    char ch=name[i];
    switch(char.GetUnicodeCategory(ch))
    {
    case UnicodeCategory.DecimalDigitNumber:
     if(sb.Length==0)
      sb.Append('_');
     sb.Append(ch);
     break;
    case UnicodeCategory.UppercaseLetter:
    case UnicodeCategory.LowercaseLetter:
    case UnicodeCategory.TitlecaseLetter:
    case UnicodeCategory.OtherLetter:
     sb.Append(ch);
     break;
    case UnicodeCategory.SpaceSeparator:
     sb.Append('_');
     break;
    default:
     if(ch=='_')
      sb.Append(ch);
     break;
    }
   }

   name=sb.ToString();

   // An empty result becomes "_"; for "3 d-x" the result is "_3_dx".
   return string.IsNullOrEmpty(name)?"_":name;
  }
 }
}
