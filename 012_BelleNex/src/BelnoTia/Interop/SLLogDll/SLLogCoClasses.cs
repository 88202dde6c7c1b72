namespace BelnoTia.Interop.SLLogDll
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Coclass interfaces of the SLLog type library: "new SLLSLogSender()" creates SLLSLogSenderClass.
    /// </summary>
    [ComImport, Guid("DB914315-DC92-4C6B-823E-F53E43135288"), CoClass(typeof(SLLSLogSenderClass))]
    internal interface SLLSLogSender : ISLLSLogSender
    {
    }

    [ComImport, Guid("34F7F180-BF85-41D8-9077-2DE9C2AA5FFF"), CoClass(typeof(SLLSLoggingClass))]
    internal interface SLLSLogging : ISLLSLogging
    {
    }
}
