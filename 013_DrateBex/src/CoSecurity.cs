/*
 * Sets process-wide COM security from a descriptor built by hand. The current user becomes its
 * owner, the user's first group becomes its group, and a DACL grants COM execute rights to the
 * user, the local system and the administrators. Init builds this in unmanaged memory, passes it
 * to CoInitializeSecurity with packet-level authentication and impersonation, then frees that
 * memory. It returns true on success, and Result holds the HRESULT from the failing step or from
 * the call.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Runtime.InteropServices;

namespace DrateBex {
  public class CoSecurity {
    // allow any authentication services
    [DllImport("ole32.dll")]
    private static extern int CoInitializeSecurity(IntPtr pVoid,
        int cAuthSvc, // -1 means allow any authentication services
        IntPtr asAuthSvc,
        IntPtr pReserved1,
        RpcAuthnLevel level,
        RpcImpLevel impers,
        IntPtr pAuthList,
        EoAuthnCap dwCapabilities,
        IntPtr pReserved3
    );

    // this is copied from winnt.h so we don't need to include Server 2008 SDK
    private const uint SECURITY_DESCRIPTOR_REVISION = 1;
    /// <summary>
    /// This flag is set in control so that the dacl field is read.
    /// </summary>
    private const short SE_DACL_PRESENT = 4;
    // COM_RIGHTS_EXECUTE | COM_RIGHTS_EXECUTE_LOCAL | COM_RIGHTS_EXECUTE_REMOTE
    private const int COM_RIGHTS_EXECUTE_ALL = 7;
    [StructLayoutAttribute(LayoutKind.Sequential)]
    private struct SECURITY_DESCRIPTOR {
      public byte revision;
      public byte size;
      public short control;
      public IntPtr owner;
      public IntPtr group;
      public IntPtr sacl;
      public IntPtr dacl;
    }
    // obtain security descriptor
    [DllImport("advapi32.dll", SetLastError = true)]
    private static extern bool InitializeSecurityDescriptor(out SECURITY_DESCRIPTOR SecurityDescriptor, uint dwRevision);

    public static int Result = -1;
    public static unsafe bool Init() {
      SECURITY_DESCRIPTOR sd;
      // On failure, the Win32 last error (kept because of SetLastError) is turned into an HRESULT.
      if(!InitializeSecurityDescriptor(out sd, SECURITY_DESCRIPTOR_REVISION)) {
        Result = Marshal.GetHRForLastWin32Error();
        return false;
      }

      var ident = WindowsIdentity.GetCurrent(false);
      // Without a group there is no SID for the group field, and Result keeps its previous value.
      if(ident.Groups.Count == 0) {
        return false;
      }
      sd.owner = SidPtr(ident.User);
      sd.group = SidPtr(new SecurityIdentifier(ident.Groups[0].Value));
      // Calls are let in from this user, the system and the administrators only.
      var acl = new RawAcl(GenericAcl.AclRevision, 3);
      foreach(var sid in new[] { ident.User, new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null), new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null) })
        acl.InsertAce(acl.Count, new CommonAce(AceFlags.None, AceQualifier.AccessAllowed, COM_RIGHTS_EXECUTE_ALL, sid, false, null));
      byte[] aclBinary = new byte[acl.BinaryLength];
      acl.GetBinaryForm(aclBinary, 0);
      // The ACL is copied to unmanaged memory because the descriptor holds only raw pointers.
      sd.dacl = Marshal.AllocHGlobal(aclBinary.Length);
      Marshal.Copy(aclBinary, 0, sd.dacl, aclBinary.Length);
      sd.control |= SE_DACL_PRESENT;
      try {
        // Because sd is a local, taking its address needs no pinning. Impersonate lets the servers
        // this process calls act as it.
        Result = CoInitializeSecurity(new IntPtr(&sd), -1, IntPtr.Zero, IntPtr.Zero,
          RpcAuthnLevel.Pkt, RpcImpLevel.Impersonate, IntPtr.Zero, EoAuthnCap.None, IntPtr.Zero);
      }
      catch(Exception ex) {
        // An exception from the interop call becomes an HRESULT instead of propagating, so the
        // frees below still run.
        Result = Marshal.GetHRForException(ex);
      }

      // Both SIDs and the DACL are in unmanaged memory, so they are freed after the call
      // whether it succeeded or not.
      Marshal.FreeHGlobal(sd.owner);
      Marshal.FreeHGlobal(sd.group);
      Marshal.FreeHGlobal(sd.dacl);

      // Only an HRESULT of exactly 0 counts as success.
      return Result == 0;
    }

    /// <summary>
    /// Returns a copy of the SID in unmanaged memory, which the caller must free with FreeHGlobal.
    /// </summary>
    private static IntPtr SidPtr(SecurityIdentifier sid) {
      byte[] binary = new byte[sid.BinaryLength];
      sid.GetBinaryForm(binary, 0);
      IntPtr ret = Marshal.AllocHGlobal(binary.Length);
      Marshal.Copy(binary, 0, ret, binary.Length);
      return ret;
    }

    /// <summary>
    /// These enums carry the numeric values the native call expects; only Pkt, Impersonate and None
    /// are used here.
    /// </summary>
    private enum RpcAuthnLevel {
      Default = 0,
      None = 1,
      Connect = 2,
      Call = 3,
      Pkt = 4,
      PktIntegrity = 5,
      PktPrivacy = 6,
    }
    private enum RpcImpLevel {
      Default = 0,
      Anonymous = 1,
      Identify = 2,
      Impersonate = 3,
      Delegate = 4,
    }
    private enum EoAuthnCap {
      None = 0,
      MutualAuth = 1,
      StaticCloaking = 0x20,
      DynamicCloaking = 0x40,
      AnyAuthority = 0x80,
      MakeFullSIC = 0x100,
      Default = 0x800,
      SecureRefs = 0x02,
      AccessControl = 0x04,
      AppID = 0x08,
      Dynamic = 0x10,
      RequireFullSIC = 0x200,
      AutoImpersonate = 0x400,
      NoCustomMarshal = 0x2000,
      DisableAAA = 0x1000,
    }

  }
}
