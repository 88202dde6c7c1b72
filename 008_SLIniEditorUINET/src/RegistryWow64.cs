/*
 * Opens registry keys through advapi32 directly so the caller can pick the 32-bit or 64-bit
 * registry view, then wraps the raw handle back into a managed RegistryKey. OpenSubKey takes the
 * parent's handle by reflection, adds the view flag to the access mask for RegOpenKeyEx, and
 * rebuilds a RegistryKey around the result through private framework constructors. ReadRegKey
 * skips RegistryKey altogether: it opens, queries one string value and closes the handle within a
 * single call.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

using Microsoft.Win32;


public static class RegistryWow64
{
	/// <summary>
	/// Predefined Win32 root key handles; the unchecked int cast makes each value negative, so in a
	/// 64-bit process the IntPtr is sign-extended, e.g. 0x80000002 becomes 0xFFFFFFFF80000002.
	/// </summary>
	public static readonly IntPtr HKEY_CLASSES_ROOT = new IntPtr(unchecked((int)0x80000000));
	public static readonly IntPtr HKEY_CURRENT_USER = new IntPtr(unchecked((int)0x80000001));
	public static readonly IntPtr HKEY_LOCAL_MACHINE = new IntPtr(unchecked((int)0x80000002));
	public static readonly IntPtr HKEY_USERS = new IntPtr(unchecked((int)0x80000003));
	public static readonly IntPtr HKEY_PERFORMANCE_DATA = new IntPtr(unchecked((int)0x80000004));
	public static readonly IntPtr HKEY_CURRENT_CONFIG = new IntPtr(unchecked((int)0x80000005));
	public static readonly IntPtr HKEY_DYN_DATA = new IntPtr(unchecked((int)0x80000006));

	/// <summary>
	/// Access masks passed as samDesired; WriteKey is OR'ed onto ReadKey when a writable key is
	/// requested.
	/// </summary>
	[Flags]
	public enum RegistryRights
	{
		ReadKey = 131097,
		WriteKey = 131078,
	}

	/// <summary>
	/// View-selection bits that OpenSubKey ORs into the access mask; None leaves the view to the
	/// process's own bitness.
	/// </summary>
	[Flags]
	public enum RegWow64Options
	{
		None = 0x0000,
		KEY_WOW64_64KEY = 0x0100,
		KEY_WOW64_32KEY = 0x0200,
	}
	#region DLL-Entry
	[DllImport("advapi32.dll", CharSet = CharSet.Auto)]
	public static extern int RegOpenKeyEx(IntPtr hKey, string subKey, int ulOptions, int samDesired, out IntPtr phkResult);

	[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
	static extern Int32 RegQueryValueEx(IntPtr hKey, string lpValueName, Int32 lpReserved, out UInt32 lpType, StringBuilder lpData, ref UInt32 lpcbData);
	[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
	static extern Int32 RegQueryValueEx(IntPtr hKey, string lpValueName, Int32 lpReserved, out UInt32 lpType, Byte[] lpData, ref UInt32 lpcbData);
	[DllImport("advapi32.dll", SetLastError = true)]
	public static extern int RegCloseKey(IntPtr hKey);
	#endregion

	#region Translation
	/// <summary>
	/// Returns null when parentKey is null or wraps a zero handle; a nonzero RegOpenKeyEx status is
	/// thrown as an Exception whose inner Win32Exception carries the code. The caller should
	/// dispose the returned key.
	/// </summary>
	public static RegistryKey OpenSubKey(RegistryKey parentKey, string subKeyName, bool writable, RegWow64Options options)
	{
		if (parentKey == null || RegistryWow64._getRegistryKeyHandle(parentKey) == IntPtr.Zero)
			return null;

		int samDesired = (int)RegistryRights.ReadKey;
		if (writable)
			samDesired |= (int)RegistryRights.WriteKey;

		IntPtr hkResult = IntPtr.Zero;
		int result = RegistryWow64.RegOpenKeyEx(RegistryWow64._getRegistryKeyHandle(parentKey), subKeyName, 0, samDesired | (int)options, out hkResult);
		if (result != 0)
			throw new Exception("Exception encountered opening registry key.", new Win32Exception(result));

		// ownsHandle is true, so the returned RegistryKey closes hkResult when the key is disposed.
		RegistryKey rkSubKey = RegistryWow64._pointerToRegistryKey(hkResult, writable, true);

		return rkSubKey;
	}

	/// <summary>
	/// Reads the private hkey field of RegistryKey by reflection and returns the raw handle without
	/// adding a reference, so it is usable only while registryKey stays open.
	/// </summary>
	private static IntPtr _getRegistryKeyHandle(RegistryKey registryKey)
	{
		Type registryKeyType = typeof(RegistryKey);
		var fieldInfo = registryKeyType.GetField("hkey", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

		var safeHandle = (Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid)fieldInfo.GetValue(registryKey);
		return safeHandle.DangerousGetHandle();
	}

	/// <summary>
	/// Invokes the private SafeRegistryHandle(IntPtr, bool) and RegistryKey(SafeRegistryHandle,
	/// bool) constructors found by reflection; with ownsHandle false the handle must be closed
	/// elsewhere.
	/// </summary>
	private static RegistryKey _pointerToRegistryKey(IntPtr hKey, bool writable, bool ownsHandle)
	{
		// Create a SafeHandles.SafeRegistryHandle from this pointer - this is a private class
		BindingFlags privateConstructors = BindingFlags.Instance | BindingFlags.NonPublic;
		var classType = typeof(Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid);
		var safeHandlesAssembly = classType.Assembly;
		var t = safeHandlesAssembly.GetType("Microsoft.Win32.SafeHandles.SafeRegistryHandle");

		Type[] safeRegistryHandleTypes = new Type[] { typeof(System.IntPtr), typeof(bool) };
		var safeRegistryHandleCtor = t.GetConstructor(privateConstructors, null, safeRegistryHandleTypes, null);
		object safeHandle = safeRegistryHandleCtor.Invoke(new object[] { hKey, ownsHandle }); // owns handle

		// Create a new Registry key using the private constructor using the
		// Safe Registry handle - this should then behave like one opened by usual means
		Type registryKeyType = typeof(RegistryKey);

		Type[] registryKeyConstructorTypes = new Type[] { t, typeof(bool) };
		var registryKeyConstructor = registryKeyType.GetConstructor(privateConstructors, null, registryKeyConstructorTypes, null);
		return (RegistryKey)registryKeyConstructor.Invoke(new Object[] { safeHandle, writable });
	}

	/// <summary>
	/// Returns null when the key cannot be opened or the value cannot be read; once opened, hKey is
	/// closed in finally on every path.
	/// </summary>
	public static String ReadRegKey(IntPtr rootKey, String keyPath, String valueName)
	{
		IntPtr hKey = IntPtr.Zero;
		try
		{
			// Open the registry key with read permissions and 64-bit access
			if (RegistryWow64.RegOpenKeyEx(rootKey, keyPath, 0, 0x20119, out hKey) != 0)
				return null;

			// Passed in as the buffer size for RegQueryValueEx, which writes the size of the
			// stored data back into it.
			UInt32 dwBufferSize = 1024;
			UInt32 dwType;
			String value = null;

			StringBuilder sbValue = new StringBuilder((Int32)dwBufferSize);

			if (RegistryWow64.RegQueryValueEx(hKey, valueName, 0, out dwType, sbValue, ref dwBufferSize) == 0)
				value = sbValue.ToString();

			return value;
		}
		finally
		{
			if (hKey != IntPtr.Zero)
				RegistryWow64.RegCloseKey(hKey);
		}
	}

	#endregion
}
