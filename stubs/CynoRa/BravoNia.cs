// Stand-in for the CynoRa COM server's folder helper (coclass BravoNia). No COM here: the class
// answers with plain folders of this machine's user (documents and application data).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace CynoRa
{
    /// <summary>
    /// Coclass interface: <c>new BravoNia()</c> creates a <see cref="BravoNiaClass"/>.
    /// </summary>
    [ComImport]
    [Guid("BE10BA73-F6EB-4C16-B00D-E29FD93146F6")]
    [CoClass(typeof(BravoNiaClass))]
    public interface BravoNia : IBravoNia
    {
    }

    public partial class BravoNiaClass : BravoNia, IBravoNia
    {
        /// <summary>
        /// Folder where the programs put their output by default: the user's documents.
        /// </summary>
        public virtual string GetDefaultDirectory()
        {
            return Existing(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
        }

        /// <summary>
        /// Folder for settings files: the user's application data.
        /// </summary>
        public virtual string GetSettingsDirectory()
        {
            return Existing(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
        }

        static string Existing(string dir)
        {
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
