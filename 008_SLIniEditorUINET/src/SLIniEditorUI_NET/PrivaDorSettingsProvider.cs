/*
 * Works out where the application's settings file lives and creates the folder for it.
 * GetAppSettingsPath builds a per-version folder named "<major>.<minor>" under a base settings
 * directory. That base comes from a machine-wide registry value plus the application name, or from
 * the user's profile directory when that value is missing. GetAppSettingsFullName adds the file
 * name. When findOld is set and the current file is missing, it searches earlier minor-version
 * folders under three roots in a fixed order and falls back to the current path.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace SLIniEditorUI_NET
{
    internal class PrivaDorSettingsProvider : Properties.PortableSettingsProvider
    {
        internal const String slCommonRegKeyStr = "SOFTWARE\\BelnoTia\\SLCommon";
        internal const String settingsDirStr = "SettingsDir";
        internal const String DefaultDirStr = "DefaultDir";
        public override string GetAppSettingsFilename()
        {
            return "users.config";
        }

        public override string GetAppSettingsFullName(bool findOld)
        {
            // GetAppSettingsPath creates the current version folder, so even a lookup leaves that
            // directory behind. If findOld is false, this path is returned whether or not the file
            // exists.
            string appSettingsFullPath = Path.Combine(GetAppSettingsPath(), GetAppSettingsFilename());
            if (!findOld || File.Exists(appSettingsFullPath))
                return appSettingsFullPath;
            // The roots are searched in order: the base settings directory, then common
            // application data, then the user directory. The first hit wins.
            string path = FindOldConfig(GetSettingsDir());
            if (string.IsNullOrEmpty(path))
                path = FindOldConfig(GetProgramDataSettingsDir());
            if (string.IsNullOrEmpty(path))
                path = FindOldConfig(GetUserSettingsDir());
            if (string.IsNullOrEmpty(path))
                path = appSettingsFullPath;
            return path;
        }

        private string FindOldConfig(string settingsDir)
        {
            Version v = Assembly.GetExecutingAssembly().GetName().Version;
            string path2 = null;
            // Only the current major version is searched, newest minor first. For version 3.2 it
            // checks "3.2", "3.1" and "3.0" under settingsDir and returns null if none holds the
            // file.
            for (int minor = v.Minor; minor >= 0; --minor)
            {
                path2 = Path.Combine(settingsDir, v.Major.ToString() + "." + minor.ToString());
                path2 = Path.Combine(path2, GetAppSettingsFilename());
                if (File.Exists(path2))
                    return path2;
            }
            return null;
        }
        private string GetUserSettingsDir()
        {
            var str1 = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var index = str1.LastIndexOf(Path.DirectorySeparatorChar);
            str1 = str1.Remove(index,str1.Length - index);
            str1 = Path.Combine(str1, "Application Data");
            str1 = Path.Combine(str1, Application.CompanyName);
            str1 = Path.Combine(str1, this.ApplicationName);
            return str1;
        }
        private string GetProgramDataSettingsDir()
        {
            var str2 = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
            str2 = Path.Combine(str2, Application.CompanyName);
            str2 = Path.Combine(str2, ApplicationName);
            return str2;
        }
        private string GetSettingsDir()
        {
            // advapi32 is there only on Windows
            var str3 = Environment.OSVersion.Platform == PlatformID.Win32NT ? RegistryWow64.ReadRegKey(RegistryWow64.HKEY_LOCAL_MACHINE, slCommonRegKeyStr, settingsDirStr) : null;
            // A missing or empty registry value, or a non-Windows platform, falls back to the user
            // directory. Otherwise the application name is appended to the registry path.
            if (string.IsNullOrEmpty(str3))
                str3 = this.GetUserSettingsDir();
            else
                str3 = Path.Combine(str3,ApplicationName);

            return str3;
        }

        public override string GetAppSettingsPath()
        {
            Version v = Assembly.GetExecutingAssembly().GetName().Version;
            string str3 = this.GetSettingsDir();
            // For assembly version 2.5 this yields "<settings dir>\2.5". Build and revision
            // numbers are ignored, so all builds of one minor version share a folder.
            string str2 = Path.Combine(str3, v.Major.ToString() + "." + v.Minor.ToString());
            if (!Directory.Exists(str2))
                Directory.CreateDirectory(str2);
            return str2;
        }
    }
}
