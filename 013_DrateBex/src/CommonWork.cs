/*
 * Start registers this assembly and gets the default and settings folders from a COM wrapper,
 * falling back to c:\ and a company folder in user data. It then starts AppWork in a product
 * subfolder.
 */
namespace DrateBex {
  public static class CommonWork {
    public static string DefaultDirectory;
    public static string SettingsDirectory;

    public static void Start() {
      EvveVex.AppInfo.RegAssembly(typeof(CommonWork));

      var com= new ComWrappers.Com_BravoNia();
      DefaultDirectory= com.GetDefaultDirectory()??"c:\\";
      SettingsDirectory= com.GetSettingsDirectory()??EvveVex.AppInfo.AppUserDataFolder+"\\"+EvveVex.AppInfo.Company;
      EvveVex.AppWork.Start(SettingsDirectory+"\\"+EvveVex.AppInfo.Product);
    }
  }
}
