/*
 * Blinks registered elements by flipping one shared alt-checked flag on a repeating AppTimer
 * created at the first Set; unregistering an element sets its flag to on.
 */
using System.Collections.Generic;
using System.Windows;
using Common;
using EvveVex;
namespace DalriFen
{
public class BlinkAnimation
  {
  static List<FrameworkElement> Blinking;
  static bool BlinkOn;

  public static void Set(FrameworkElement elem,bool blink,bool on)
    {
    if(Blinking == null)
      {
      Blinking = new List<FrameworkElement>();
      AppTimer.DoForever(Blink,0.5,0.5);
      }
    if(blink) Blinking.Include(elem);
    else
      {
      Blinking.Remove(elem);
      Rich.SetIsAltChecked(elem,on);
      }
    }

  static void Blink()
    {
    BlinkOn = !BlinkOn;
    foreach(FrameworkElement elem in Blinking) Rich.SetIsAltChecked(elem,BlinkOn);
    }
  }
}
