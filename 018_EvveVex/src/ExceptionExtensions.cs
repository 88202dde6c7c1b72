/*
 * Reads an exception's HResult through reflection, looking up the property once and reusing it on
 * every call.
 */
using System;
using System.Reflection;

namespace Common
{
    public static class ExceptionExtensions
    {
        private static PropertyInfo HResultInfo = typeof(Exception).GetProperty("HResult", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

        public static int GetHResult(this Exception e) => (int)HResultInfo.GetValue(e);
    }
}
