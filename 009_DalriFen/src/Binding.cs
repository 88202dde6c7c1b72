/*
 * Keeps every constructed binding in a static list until Close removes it.
 */
using System.Collections.Generic;
namespace DalriFen
{
public class Binding
  {
  public virtual void Close()
    {
    List.Remove(this);
    }

  public static List<Binding> List = new List<Binding>();

  public Binding()
    {
    List.Add(this);
    }
  }
}
