/*
 * Wraps two CynoRa COM classes and two further interfaces of one of them. Com_BravoNia only
 * returns two directory strings. Com_SLLocalMachineKey creates a key object and hands that same
 * instance to Com_ISLRegKey2 and Com_ISLRegRoot, so all three wrappers drive one COM instance.
 * Calls go through the ErrInfo machinery, which records failures instead of throwing them.
 */
using System;
using DrateBex;

namespace DrateBex.ComWrappers
{
    /// <summary>
    /// Creates its own COM object. Both directory getters return null after a failed or skipped
    /// call.
    /// </summary>
    public class Com_BravoNia : ErrInfo
    {
        CynoRa.BravoNia Com;

        public Com_BravoNia() : base("BravoNia")
        {
            ECreate(() => Com = new CynoRa.BravoNia());
        }

        #region Wrapper methods

        public string GetDefaultDirectory()
        {
            string Result = null;
            Do(() => { Result = Com.GetDefaultDirectory(); }, "GetDefaultDirectory");
            return Result;
        }

        public string GetSettingsDirectory()
        {
            string Result = null;
            Do(() => { Result = Com.GetSettingsDirectory(); }, "GetSettingsDirectory");
            return Result;
        }

        #endregion

    }

    public class Com_SLLocalMachineKey : ErrInfo
    {
        CynoRa.SLLocalMachineKey Com;
        /// <summary>
        /// Both wrap the same COM instance as Com, queried for other interfaces. They stay invalid
        /// if creation failed.
        /// </summary>
        public Com_ISLRegKey2 Key2;
        public Com_ISLRegRoot Root;

        public Com_SLLocalMachineKey() : base("SLLocalMachineKey")
        {
            ECreate(() => Com = new CynoRa.SLLocalMachineKey());
            Key2 = new Com_ISLRegKey2(Com);
            Root = new Com_ISLRegRoot(Com);
        }


        #region Wrapper methods

        override public object ComObject { get { return Com; } }

        public void Close()
        {
            Do(() => Com.Close(), "Close");
        }

        public void Create(string keyName)
        {
            Do(() => Com.Create(keyName), "Create", keyName);
        }

        public void DeleteSubKey(string subKey)
        {
            Do(() => Com.DeleteSubKey(subKey), "DeleteSubKey", subKey);
        }

        public void DeleteValue(string value)
        {
            Do(() => Com.DeleteValue(value), "DeleteValue", value);
        }

        /// <summary>
        /// If the call does not run, the caller gets back a default FILETIME and a null name. The
        /// index is logged as decimal text, so 3 gives EnumKey(3).
        /// </summary>
        public void EnumKey(uint iIndex, out string pName, out CynoRa._FILETIME pftLastWriteTime)
        {
            CynoRa._FILETIME xpftLastWriteTime = new CynoRa._FILETIME();
            string xpName = null;
            Do(() => Com.EnumKey(iIndex, out xpName, out xpftLastWriteTime), "EnumKey", iIndex.ToString());
            pName = xpName;
            pftLastWriteTime = xpftLastWriteTime;
        }

        public void Flush()
        {
            Do(() => Com.Flush(), "Flush");
        }

        /// <summary>
        /// samDesired is passed through unchanged; only keyName appears in the parameter text.
        /// </summary>
        public void Open(string keyName, uint samDesired)
        {
            Do(() => Com.Open(keyName, samDesired), "Open", keyName);
        }

        /// <summary>
        /// Size and contents are fetched by separate calls. The size comes back as 0, and the array
        /// as null, when a call does not run.
        /// </summary>
        public void QueryBinaryValueSize(string valueName, out uint pnBytes)
        {
            UInt32 xpnBytes = 0;
            Do(() => Com.QueryBinaryValueSize(valueName, out xpnBytes), "QueryBinaryValueSize", valueName);
            pnBytes = xpnBytes;
        }

        public void QueryBinaryValue(string valueName, out byte[] pValue)
        {
            byte[] xpValue = null;
            Do(() => Com.QueryBinaryValue(valueName, out xpValue), "QueryBinaryValue", valueName);
            pValue = xpValue;
        }

        public void SetBinaryValue(string valueName, byte[] value)
        {
            Do(() => Com.SetBinaryValue(valueName, value), "SetBinaryValue", valueName);
        }

        public void QueryDoubleValue(string valueName, out double pValue)
        {
            double xpValue = 0.0;
            Do(() => Com.QueryDoubleValue(valueName, out xpValue), "QueryDoubleValue", valueName);
            pValue = xpValue;
        }

        public void QueryDWORDValue(string valueName, out uint pValue)
        {
            UInt32 xpValue = 0;
            Do(() => Com.QueryDWORDValue(valueName, out xpValue), "QueryDWORDValue", valueName);
            pValue = xpValue;
        }

        public void QueryGUIDValue(string valueName, out Guid pValue)
        {
            // Guid.Empty is also what a skipped or failed call returns. Only LastError tells that
            // case apart from a stored empty GUID.
            Guid xpValue = Guid.Empty;
            Do(() => Com.QueryGUIDValue(valueName, out xpValue), "QueryGUIDValue", valueName);
            pValue = xpValue;
        }

        public void QueryQWORDValue(string valueName, out ulong pValue)
        {
            UInt64 xpValue = 0;
            Do(() => Com.QueryQWORDValue(valueName, out xpValue), "QueryQWORDValue", valueName);
            pValue = xpValue;
        }

        public void QueryStringValue(string valueName, out string pValue)
        {
            string xpValue = null;
            Do(() => Com.QueryStringValue(valueName, out xpValue), "QueryStringValue", valueName);
            pValue = xpValue;
        }

        public void RecurseDeleteKey(string key)
        {
            Do(() => Com.RecurseDeleteKey(key), "RecurseDeleteKey", key);
        }

        public void SetDoubleValue(string valueName, double value)
        {
            Do(() => Com.SetDoubleValue(valueName, value), "SetDoubleValue", valueName);
        }

        public void SetDWORDValue(string valueName, uint value)
        {
            Do(() => Com.SetDWORDValue(valueName, value), "SetDWORDValue", valueName);
        }

        /// <summary>
        /// Written without Do because a lambda cannot capture a ref parameter. CanDo still starts
        /// the call record. The catch, however, uses ESetError's defaults: Result becomes -1
        /// instead of the exception HRESULT, the error is traced even when TraceErrors is false,
        /// and no Dump scope encloses the call.
        /// </summary>
        public void SetGUIDValue(string valueName, ref Guid pValue)
        {
            if (CanDo("SetGUIDValue", valueName))
            {
                try
                {
                    // pValue is passed by ref, so any change the COM call makes to it reaches the
                    // caller.
                    Com.SetGUIDValue(valueName, ref pValue);
                }
                catch (Exception e)
                {
                    ESetError(e.Message);
                }
            }
        }

        public void SetKeyValue(string keyName, string value, string valueName)
        {
            // The parameter text joins key and value names with a dot, so keyName "App" and
            // valueName "Path" give "App.Path".
            Do(() => Com.SetKeyValue(keyName, value, valueName), "SetKeyValue", keyName + "." + valueName);
        }

        public void SetQWORDValue(string valueName, ulong value)
        {
            Do(() => Com.SetQWORDValue(valueName, value), "SetQWORDValue", valueName);
        }

        /// <summary>
        /// type goes to the COM call unchanged; only valueName is logged.
        /// </summary>
        public void SetStringValue(string valueName, string value, uint type)
        {
            Do(() => Com.SetStringValue(valueName, value, type), "SetStringValue", valueName);
        }

        #endregion

    }

    /// <summary>
    /// Wraps the second key interface of an existing key object, such as Com_SLLocalMachineKey's
    /// instance. CleanKey and value enumeration both go through Do.
    /// </summary>
    public class Com_ISLRegKey2 : ErrInfo
    {
        CynoRa.ISLRegKey2 Com;

        public Com_ISLRegKey2(object obj) : base("ISLRegKey2")
        {
            ECast(obj, () => Com = (CynoRa.ISLRegKey2)obj);
        }


        #region Wrapper methods

        override public object ComObject { get { return Com; } }

        public void CleanKey()
        {
            Do(() => Com.CleanKey(), "CleanKey");
        }

        /// <summary>
        /// When the call does not run, the name comes back null and the type 0. The index is logged
        /// as text.
        /// </summary>
        public void EnumValue(uint iIndex, out string pName, out uint pdwType)
        {
            UInt32 xpdwType = 0;
            string xpName = null;
            Do(() => Com.EnumValue(iIndex, out xpName, out xpdwType), "EnumValue", iIndex.ToString());
            pName = xpName;
            pdwType = xpdwType;
        }

        #endregion

    }

    /// <summary>
    /// Wraps the root interface of an existing key object. It can switch the root key or reset it,
    /// both through Do.
    /// </summary>
    public class Com_ISLRegRoot : ErrInfo
    {
        CynoRa.ISLRegRoot Com;

        public Com_ISLRegRoot(object obj) : base("ISLRegRoot")
        {
            ECast(obj, () => Com = (CynoRa.ISLRegRoot)obj);
        }

        #region Wrapper methods

        override public object ComObject { get { return Com; } }

        public void ResetToDefaultRoot()
        {
            Do(() => Com.ResetToDefaultRoot(), "ResetToDefaultRoot");
        }

        /// <summary>
        /// hkRoot is passed as a raw uint and is not logged; only keyRoot appears in the parameter
        /// text.
        /// </summary>
        public void SetRootKey(uint hkRoot, string keyRoot)
        {
            Do(() => Com.SetRootKey(hkRoot, keyRoot), "SetRootKey", keyRoot);
        }

        #endregion

    }
}
