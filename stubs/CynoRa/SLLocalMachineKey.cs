// Stand-in for the CynoRa COM server's registry key object (coclass SLLocalMachineKey) over the
// .NET registry. Until SetRootKey is called the root is HKLM\SOFTWARE\Privador-NSK. A failing
// call throws COMException with the Win32 error as HRESULT, as the COM object would.
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace CynoRa
{
    /// <summary>
    /// Base of <see cref="ISLRegKey2"/>; its members are reached through ISLRegKey2.
    /// </summary>
    public interface ISLRegKey
    {
    }

    /// <summary>
    /// Coclass interface: <c>new SLLocalMachineKey()</c> creates a <see cref="SLLocalMachineKeyClass"/>.
    /// </summary>
    [ComImport]
    [Guid("936F3622-ED5A-47B4-9D59-CE5DCC2EE1FD")]
    [CoClass(typeof(SLLocalMachineKeyClass))]
    public partial interface SLLocalMachineKey : ISLRegKey2
    {
    }

    public partial class SLLocalMachineKeyClass : SLLocalMachineKey, ISLRegKey2, ISLRegRoot
    {
        const int ERROR_FILE_NOT_FOUND = 2;
        const int ERROR_INVALID_HANDLE = 6;
        const int ERROR_NO_MORE_ITEMS = 259;
        const uint KEY_SET_VALUE_OR_CREATE_SUB_KEY = 0x0006;

        RegistryKey _root = Registry.LocalMachine;
        string _rootPath = "SOFTWARE\\Privador-NSK";
        RegistryKey _key;

        static COMException Fail(int win32Error)
        {
            return new COMException("Win32 error " + win32Error, unchecked((int)0x80070000) | win32Error);
        }

        string Full(string keyName)
        {
            if (string.IsNullOrEmpty(keyName))
                return _rootPath;
            return string.IsNullOrEmpty(_rootPath) ? keyName : _rootPath + "\\" + keyName;
        }

        RegistryKey Key
        {
            get
            {
                if (_key == null)
                    throw Fail(ERROR_INVALID_HANDLE);
                return _key;
            }
        }

        public virtual void SetRootKey(uint hkRoot, string keyRoot)
        {
            switch (hkRoot)
            {
                case 0x80000000: _root = Registry.ClassesRoot; break;
                case 0x80000001: _root = Registry.CurrentUser; break;
                case 0x80000002: _root = Registry.LocalMachine; break;
                case 0x80000003: _root = Registry.Users; break;
                default: throw Fail(ERROR_INVALID_HANDLE);
            }
            _rootPath = keyRoot ?? "";
        }

        public virtual void ResetToDefaultRoot()
        {
            _root = Registry.LocalMachine;
            _rootPath = "SOFTWARE\\Privador-NSK";
        }

        public virtual void Create(string keyName)
        {
            Close();
            _key = _root.CreateSubKey(Full(keyName));
        }

        public virtual void Open(string keyName, uint samDesired)
        {
            Close();
            _key = _root.OpenSubKey(Full(keyName), (samDesired & KEY_SET_VALUE_OR_CREATE_SUB_KEY) != 0);
            if (_key == null)
                throw Fail(ERROR_FILE_NOT_FOUND);
        }

        public virtual void Close()
        {
            if (_key != null)
                _key.Close();
            _key = null;
        }

        public virtual void EnumKey(uint iIndex, out string pName, out _FILETIME pftLastWriteTime)
        {
            string[] names = Key.GetSubKeyNames();
            if (iIndex >= names.Length)
                throw Fail(ERROR_NO_MORE_ITEMS);
            pName = names[iIndex];
            pftLastWriteTime = new _FILETIME();
        }

        public virtual void RecurseDeleteKey(string key)
        {
            Key.DeleteSubKeyTree(key, false);
        }

        public virtual void Flush()
        {
            Key.Flush();
        }

        object Value(string valueName)
        {
            object v = Key.GetValue(valueName);
            if (v == null)
                throw Fail(ERROR_FILE_NOT_FOUND);
            return v;
        }

        public virtual void QueryDWORDValue(string valueName, out uint pValue)
        {
            pValue = unchecked((uint)Convert.ToInt32(Value(valueName)));
        }

        public virtual void QueryStringValue(string valueName, out string pValue)
        {
            pValue = Value(valueName).ToString();
        }

        public virtual void SetDWORDValue(string valueName, uint value)
        {
            Key.SetValue(valueName, unchecked((int)value), RegistryValueKind.DWord);
        }

        public virtual void SetQWORDValue(string valueName, ulong value)
        {
            Key.SetValue(valueName, unchecked((long)value), RegistryValueKind.QWord);
        }

        /// <summary>
        /// type is the Win32 value type: 2 (REG_EXPAND_SZ) keeps the variables, anything else is REG_SZ.
        /// </summary>
        public virtual void SetStringValue(string valueName, string value, uint type)
        {
            Key.SetValue(valueName, value, type == 2 ? RegistryValueKind.ExpandString : RegistryValueKind.String);
        }

        public virtual void EnumValue(uint iIndex, out string pName, out uint pdwType)
        {
            string[] names = Key.GetValueNames();
            if (iIndex >= names.Length)
                throw Fail(ERROR_NO_MORE_ITEMS);
            pName = names[iIndex];
            switch (Key.GetValueKind(pName))
            {
                case RegistryValueKind.String: pdwType = 1; break;
                case RegistryValueKind.ExpandString: pdwType = 2; break;
                case RegistryValueKind.Binary: pdwType = 3; break;
                case RegistryValueKind.DWord: pdwType = 4; break;
                case RegistryValueKind.MultiString: pdwType = 7; break;
                case RegistryValueKind.QWord: pdwType = 11; break;
                default: pdwType = 0; break;
            }
        }

        /// <summary>
        /// Removes every value and subkey of the open key, keeping the key itself.
        /// </summary>
        public virtual void CleanKey()
        {
            foreach (string n in Key.GetValueNames())
                Key.DeleteValue(n);
            foreach (string n in Key.GetSubKeyNames())
                Key.DeleteSubKeyTree(n);
        }
    }
}
