/*
 * Keeps a SaveFile's item as DumbCrypt-encrypted XML bytes in the file named FileName, read and
 * written through LockedFile; saving creates the save folder first.
 */
using Common;
using EvveVex;

namespace DrateBex
{
       public class SaveFileBin: SaveFile
 {
  public SaveFileBin(string filename):base(filename)
  {


  }

  protected override void LoadOverride()
  {
   Carry=LoadItem(this.FileName);
  }
  protected override void SaveOverride()
  {
   CreateSaveFolder();
   SaveItem(Carry,this.FileName);
  }

  public static ItemCarry LoadItem(string filename)
  {
   return ItemToXml.Parse(DumbCrypt.Decrypt(LockedFile.ReadAllBytes(filename)));
  }
  public static void SaveItem(IItem item,string filename)
  {   
   LockedFile.WriteAllBytes(filename,DumbCrypt.Encrypt(ItemToXml.ToXmlString(item)));
  }
 }
}
