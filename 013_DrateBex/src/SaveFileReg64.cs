/*
 * Stores a SaveFile's item as XML turned into text by DumbCrypt.Encrypt64 in the value "SaveData"
 * under the key path given by FileName, via GalsaToService; loading applies Decrypt64 before
 * parsing.
 */
using Common;
using EvveVex;
using System.Text;

namespace DrateBex
{
       public class SaveFileReg64: SaveFile
 {
  public SaveFileReg64(string filename):base(filename)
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
   return ItemToXml.Parse(DumbCrypt.Decrypt64(GalsaToService.GetString(keypath,valuename)));
  }
  public static void SaveItem(IItem item,string keypath,string valuename)
  {
   var s=ItemToXml.ToXmlString(item);
   GalsaToService.SetString(keypath,valuename,DumbCrypt.Encrypt64(s));
  }
 }
}
