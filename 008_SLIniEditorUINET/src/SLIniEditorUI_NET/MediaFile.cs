using System;
using System.Runtime.InteropServices;

namespace SLIniEditorUI_NET
{
    /// <summary>
    /// One row of the file list: the media info of the file and the editor of its .slini file.
    /// </summary>
    public class MediaFile : IDisposable
    {
        public MediaInfoEx Info { get; }

        public SLIniEditorLib.ISLIniFileEdit IniFile { get; private set; }

        public MediaFile(MediaInfoEx info, SLIniEditorLib.SLIniFileEdit iniFile)
        {
            Info = info;
            IniFile = iniFile;
        }

        public void Dispose()
        {
            if (IniFile != null && Marshal.IsComObject(IniFile))
                Marshal.ReleaseComObject(IniFile);
            IniFile = null;
        }
    }
}
