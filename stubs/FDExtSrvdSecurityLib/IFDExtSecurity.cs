// Stand-in for the FDExtSrvd security interface: the board driver's seat licences per software
// ID. It is declared only; the board manager stand-in does not implement it, so a caller's cast
// fails and no seat is ever granted.
namespace FDExtSrvdSecurityLib
{
	public interface IFDExtSecurity
	{
		void CheckSoftwareID(uint SoftwareID, out int pEnabled);
		void LockSoftwareID(uint SoftwareID, object pUnkResourceHolder, out int pLocked);
		void UnlockSoftwareID(uint SoftwareID, object pUnkResourceHolder);
	}
}
