/*
 * Reads and writes values under HKEY_LOCAL_MACHINE through a COM registry wrapper. LocalMachineKey
 * opens or creates one key path in its constructor and sets Valid from the wrapper's error flag.
 * When the key is not valid, its getters return defaults and its setters do nothing. Each static
 * helper opens a key for a single call inside a using block, so the key is closed after the read
 * or write. Write helpers open the key with create, and read helpers open it with read access.
 */
using DrateBex.ComWrappers;
using System;
using System.Collections.Generic;
using System.Text;

namespace DrateBex
{
	//------------
	public class GalsaToService
	{
		//-
		public class LocalMachineKey :IDisposable
		{
			//-
			public string		Path						;
			Com_SLLocalMachineKey	Key						;
			public bool			Valid						;
			/// <summary>
			/// These are the registry root handle, the access mask and the string value type code
			/// of the Windows registry API.
			/// </summary>
			const uint HKEY_LOCAL_MACHINE	=0x80000002;
			const uint KEY_READ				=		    0x20019;
			const uint REG_SZ				=		         0x1;
			//-
			public				LocalMachineKey
								(string path, bool write=false)
			{
				Path=path;
				Key=new Com_SLLocalMachineKey();
				// If the wrapper or one of its parts failed to initialise, the constructor returns
				// with Valid left false.
				if (!Key.Valid || !Key.Root.Valid || !Key.Key2.Valid) return;

				Key.Root.SetRootKey(HKEY_LOCAL_MACHINE, Path);
				if (write)
				{
					Key.Create("");
				}
				else
				{
					Key.Open("", KEY_READ);
				}
				// Valid reflects only the error state after the open or create call.
				Valid=!Key.LastError;
			}
			public ErrInfo 		Info						{ get { return Key; } }
			/// <summary>
			/// Close is called whether or not the open succeeded.
			/// </summary>
			public void			Dispose						()
			{
				Key.Close();
			}
			//-
			public Dictionary<string, string>	GetStrings	()
			{
				var ret=new Dictionary<string, string> ();
				if (!Valid) return ret;

				// Values are enumerated by index until the wrapper reports an error, which ends
				// the list; only REG_SZ values are kept, keyed by name.
				for (uint cnt=0; ; cnt++)
				{
					string name;
					uint valuetype;
					Key.Key2.EnumValue(cnt, out name, out valuetype);
					if (Key.Key2.LastError) break;
					if (valuetype==REG_SZ)
					{
						string value;
						Key.QueryStringValue(name, out value);
						ret.Add(name, value);
					}
				}
				return ret;
			}
			//-
			public string		GetString					(string vname)
			{
				if (!Valid) return null;
				string value;
				Key.QueryStringValue(vname, out value);
				return value;
			}
			//-
			public void			SetString					(string vname, string value)
			{
				if (!Valid) return;
				Key.SetStringValue(vname, value, REG_SZ);
			}
			//-
			public byte[]		GetBytes					(string vname)
			{
				if (!Valid) return null;
				byte[] value=null;
				Key.QueryBinaryValue(vname, out value);
				return value;
			}
			//-
			public void			SetBytes					(string vname, byte[] value)
			{
				if (!Valid) return;
				Key.SetBinaryValue(vname, value);
			}
			//-
			public UInt32		GetDword					(string vname)
			{
				if (!Valid) return 0;
				UInt32 value;
				Key.QueryDWORDValue(vname, out value);
				return value;
			}
			//-
			public void			SetDword					(string vname, UInt32 value)
			{
				if (!Valid) return;
				Key.SetDWORDValue(vname, value);
			}
			//-
			public Guid			GetGuid						(string vname)
			{
				if (!Valid) return Guid.Empty;
				Guid value;
				Key.QueryGUIDValue(vname, out value);
				return value;
			}
			//-
			public void			SetGuid						(string vname, Guid value)
			{
				if (!Valid) return;
				Key.SetGUIDValue(vname, ref value);
			}
		}
		//-
		public static Dictionary<string, string>	GetStrings	(string keypath)
		{
			Dictionary<string, string> ret=null;
			// A key that cannot be opened gives an empty dictionary, not null.
			using (var key=new LocalMachineKey(keypath))
			{
				ret=key.GetStrings();
			}
			return ret;
		}
		//-
		public static string		GetString					(string keypath, string valuename)
		{
			string value=null;
			using (var key=new LocalMachineKey(keypath))
			{
				value=key.GetString(valuename);
			}
			return value;
		}
		//-
		public static byte[]		GetBytes					(string keypath, string valuename)
		{
			byte[] value=null;
			using (var key=new LocalMachineKey(keypath))
			{
				value=key.GetBytes(valuename);
			}
			// A null result, as from an unopened key, becomes an empty array.
			return value ?? new byte[0];
		}
		//-
		public static UInt32		GetDword					(string keypath, string valuename)
		{
			UInt32 value=0;
			using (var key=new LocalMachineKey(keypath))
			{
				value=key.GetDword(valuename);
			}
			return value;
		}
		//-
		public static Guid			GetGuid						(string keypath, string valuename)
		{
			Guid value=Guid.Empty;
			using (var key=new LocalMachineKey(keypath))
			{
				value=key.GetGuid(valuename);
			}
			return value;
		}
		public static string GetMachineGuid()
		{
			// Reads the MachineGuid string from the Cryptography key; the result is null when the
			// key cannot be opened.
			return GetString(@"SOFTWARE\Microsoft\Cryptography", "MachineGuid");

		}
		//-
		public static void			SetString					(string keypath, string valuename, string value)
		{
			// The key is opened with write set, so the constructor calls Create rather than Open.
			using (var key=new LocalMachineKey(keypath, true))
			{
				key.SetString(valuename, value);
			}
		}
		//-
		public static void			SetBytes					(string keypath, string valuename, byte[] value)
		{
			using (var key=new LocalMachineKey(keypath, true))
			{
				key.SetBytes(valuename, value);
			}
		}
		//-
		public static void			SetDword					(string keypath, string valuename, UInt32 value)
		{
			using (var key=new LocalMachineKey(keypath, true))
			{
				key.SetDword(valuename, value);
			}
		}
		//-
		public static void			SetGuid						(string keypath, string valuename, Guid value)
		{
			using (var key=new LocalMachineKey(keypath, true))
			{
				key.SetGuid(valuename, value);
			}
		}
	}
	//------------
}
