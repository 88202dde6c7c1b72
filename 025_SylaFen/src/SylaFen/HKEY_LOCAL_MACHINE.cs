/*
 * Wraps a CynoRa registry key object. Create or Open picks the current key, the enumeration and
 * value methods act on it, and Close releases it. Open always asks for full access. The reading
 * calls turn a COMException into the caller's default or a shorter list, while opening, writing
 * and deleting let it reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace SylaFen
{
    /// <summary>
    /// Раздел реестра HKLM через CynoRa.SLLocalMachineKey (ISLRegKey2); пути считаются от его корня
    /// </summary>
    internal class HKEY_LOCAL_MACHINE
    {
        private const uint KEY_ALL_ACCESS = 0xF003F;
        private const uint REG_SZ = 1;
        private CynoRa.ISLRegKey2 key = new CynoRa.SLLocalMachineKey();

        public void Create(string path)
        {
            this.key.Create(path);
        }

        public void Open(string path)
        {
            this.key.Open(path, KEY_ALL_ACCESS);
        }

        /// <summary>
        /// Имена подразделов открытого раздела
        /// </summary>
        public string[] GetSubKeys()
        {
            List<string> names = new List<string>();
            try
            {
                // Asks for index 0, 1, 2 and so on until EnumKey throws a COMException. Any such
                // exception ends the loop, and the names gathered so far are returned.
                for (uint i = 0; ; i++)
                {
                    string name;
                    CynoRa._FILETIME ft;
                    this.key.EnumKey(i, out name, out ft);
                    names.Add(name);
                }
            }
            catch (COMException) { }
            return names.ToArray();
        }

        public string GetStringValue(string name, string def)
        {
            try
            {
                string value;
                // Any COMException from the query yields def; other exception types still
                // propagate.
                this.key.QueryStringValue(name, out value);
                return value;
            }
            catch (COMException) { return def; }
        }

        public uint GetDWORDValue(string name, uint def)
        {
            try
            {
                uint value;
                this.key.QueryDWORDValue(name, out value);
                return value;
            }
            catch (COMException) { return def; }
        }

        public void SetValue(string name, object value, RegistryValueKind kind)
        {
            // A DWord goes through Convert.ToInt32 and is reinterpreted as unsigned, so -1 is
            // stored as 0xFFFFFFFF. Every other kind, ExpandString and QWord included, is written
            // as a plain REG_SZ string.
            if (kind == RegistryValueKind.DWord)
                this.key.SetDWORDValue(name, unchecked((uint)Convert.ToInt32(value)));
            else
                this.key.SetStringValue(name, Convert.ToString(value), REG_SZ);
        }

        public void Flush()
        {
            this.key.Flush();
        }

        public void Close()
        {
            this.key.Close();
        }

        public void RecurseDeleteKey(string name)
        {
            this.key.RecurseDeleteKey(name);
        }
    }
}
