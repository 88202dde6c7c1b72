/*
 * Declares a creatable COM class exposing two directory getters that return native BSTRs as
 * managed strings.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CynoRa
{
    /// <summary>
    /// Instantiating this class creates the native object identified by the Guid below.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [Guid("AF581F2B-A951-489B-AFE6-8D6D9D2D0B16")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComImport]
    public class BravoNiaClass : BravoNia, IBravoNia
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetDefaultDirectory();

        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetSettingsDirectory();
    }
}
