// Stand-in for the CynoRa registry key object's further members that 013 (DrateBex) calls:
// binary, double, GUID and QWORD values, value and subkey removal, and a string value of a
// subkey. Doubles are kept as their 8 bytes (REG_BINARY), GUIDs as "{...}" strings (REG_SZ).
using System;
using Microsoft.Win32;

namespace CynoRa
{
    public partial interface SLLocalMachineKey
    {
        void QueryBinaryValueSize(string valueName, out uint pnBytes);
        void QueryBinaryValue(string valueName, out byte[] pValue);
        void SetBinaryValue(string valueName, byte[] value);
        void QueryDoubleValue(string valueName, out double pValue);
        void SetDoubleValue(string valueName, double value);
        void QueryGUIDValue(string valueName, out Guid pValue);
        void SetGUIDValue(string valueName, ref Guid pValue);
        void QueryQWORDValue(string valueName, out ulong pValue);
        void SetKeyValue(string keyName, string value, string valueName);
        void DeleteValue(string value);
        void DeleteSubKey(string subKey);
    }

    public partial class SLLocalMachineKeyClass
    {
        public virtual void QueryBinaryValueSize(string valueName, out uint pnBytes)
        {
            QueryBinaryValue(valueName, out byte[] value);
            pnBytes = (uint)value.Length;
        }

        public virtual void QueryBinaryValue(string valueName, out byte[] pValue)
        {
            pValue = Value(valueName) as byte[];
            if (pValue == null)
                throw Fail(ERROR_INVALID_DATATYPE);
        }

        public virtual void SetBinaryValue(string valueName, byte[] value)
        {
            Key.SetValue(valueName, value ?? new byte[0], RegistryValueKind.Binary);
        }

        public virtual void QueryDoubleValue(string valueName, out double pValue)
        {
            QueryBinaryValue(valueName, out byte[] value);
            if (value.Length != sizeof(double))
                throw Fail(ERROR_INVALID_DATATYPE);
            pValue = BitConverter.ToDouble(value, 0);
        }

        public virtual void SetDoubleValue(string valueName, double value)
        {
            SetBinaryValue(valueName, BitConverter.GetBytes(value));
        }

        public virtual void QueryGUIDValue(string valueName, out Guid pValue)
        {
            if (!Guid.TryParse(Value(valueName).ToString(), out pValue))
                throw Fail(ERROR_INVALID_DATATYPE);
        }

        public virtual void SetGUIDValue(string valueName, ref Guid pValue)
        {
            Key.SetValue(valueName, pValue.ToString("B"), RegistryValueKind.String);
        }

        public virtual void QueryQWORDValue(string valueName, out ulong pValue)
        {
            pValue = unchecked((ulong)Convert.ToInt64(Value(valueName)));
        }

        /// <summary>Sets a string value of a subkey of the open key, creating the subkey.</summary>
        public virtual void SetKeyValue(string keyName, string value, string valueName)
        {
            using (RegistryKey sub = Key.CreateSubKey(keyName))
                sub.SetValue(valueName ?? "", value ?? "", RegistryValueKind.String);
        }

        public virtual void DeleteValue(string value)
        {
            Value(value);
            Key.DeleteValue(value);
        }

        public virtual void DeleteSubKey(string subKey)
        {
            using (RegistryKey sub = Key.OpenSubKey(subKey))
                if (sub == null)
                    throw Fail(ERROR_FILE_NOT_FOUND);
            Key.DeleteSubKey(subKey);
        }

        const int ERROR_INVALID_DATATYPE = 1804;
    }
}
