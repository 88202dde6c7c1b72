/*
 * Keeps a SaveFile's item as a plain XML string in the value "SaveData" under the key path given
 * by FileName, read and written through GalsaToService; the static LoadItem and SaveItem take any
 * key path and value name.
 */
using Common;
using EvveVex;
using System.Text;

namespace DrateBex
{
       public class SaveFileReg: SaveFile
 {
  public SaveFileReg(string filename):base(filename)
  {


  }

  protected override void LoadOverride()
  {
   Carry=LoadItem(this.FileName,"SaveData");
  }
  protected override void SaveOverride()
  {
   SaveItem(Carry,this.FileName,"SaveData");
  }

  public static ItemCarry LoadItem(string keypath,string valuename)
  {
   return ItemToXml.Parse(GalsaToService.GetString(keypath,valuename));
  }
  public static void SaveItem(IItem item,string keypath,string valuename)
  {
   GalsaToService.SetString(keypath,valuename,ItemToXml.ToXmlString(item));
  }
 }
}
