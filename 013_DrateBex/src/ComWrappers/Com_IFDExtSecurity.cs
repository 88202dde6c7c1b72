/*
 * Casts an object to IFDExtSecurity and forwards the software-ID check, lock and unlock calls
 * through the inherited Do. Out results are copied back to the caller.
 */
using Common;
using FDExtSrvdSecurityLib;
namespace DrateBex.ComWrappers
{
    public class Com_IFDExtSecurity : ErrInfo
    {
        private IFDExtSecurity Com;

        public Com_IFDExtSecurity(object obj) : base("IFDExtSecurity")
        {
            ECast(obj, () => { Com = (IFDExtSecurity)obj; });
        }

        public override object ComObject { get { return this.Com; } }

        public void CheckSoftwareID(uint softwareID, out int enabled)
        {
            // A lambda cannot capture an out parameter, so the result first lands in a local. The
            // caller gets 0 if the lambda never assigns it.
            int en = 0;
            Do(() => { Com.CheckSoftwareID(softwareID, out en); }, "CheckSoftwareID");
            enabled = en;
        }

        public void LockSoftwareID(uint softwareID, object pUnkResourceHolder, out int pLocked)
        {
            int locked = 0;
            Do(() => { Com.LockSoftwareID(softwareID, pUnkResourceHolder, out locked); }, "LockSoftwareID");
            pLocked = locked;
        }

        public void UnlockSoftwareID(uint softwareID, object pUnkResourceHolder)
        {
            Do(() => { Com.UnlockSoftwareID(softwareID, pUnkResourceHolder); }, "UnlockSoftwareID");
        }

    }
}
