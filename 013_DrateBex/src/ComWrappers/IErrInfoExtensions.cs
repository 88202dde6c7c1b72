/*
 * Helpers on IErrInfo that trace a call result or surface the recorded error. The Notify methods
 * show ErrorReport in an error window and return the flag they tested.
 */
using EvveVex;

namespace DrateBex.ComWrappers {
    public static class IErrInfoExtensions {
        public static void TraceResult(this IErrInfo info, string result) {
            Common.Trace.WriteLine(info.ResultReport(result));
        }

        public static bool NotifyWasError(this IErrInfo info) {
            if (info.WasError) {
                NotifyWindow.Error(info.ErrorReport());
            }
            return info.WasError;
        }

        public static bool NotifyLastError(this IErrInfo info) {
            if (info.LastError) {
                NotifyWindow.Error(info.ErrorReport());
            }
            return info.LastError;
        }

        /// <summary>
        /// Returns null when the latest call succeeded, even if an earlier failure is still
        /// recorded in WasError.
        /// </summary>
        public static string ErrorReportOrNull(this IErrInfo info) {
            if (!info.LastError) {
                return null;
            }
            return info.ErrorReport();
        }
    }
}
