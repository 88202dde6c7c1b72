using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

namespace ZenleLor.Common
{
    /// <summary>
    /// Wraps the Win32 CopyFileEx routine so a copy can report progress and be cancelled part way
    /// through.
    /// </summary>
    public class FileUtilities
    {
        /// <summary>
        /// Copies a file, where the dedination need not exist and is overwrite.
        /// </summary>
        /// <param name="source">The name of the file to copy.</param>
        /// <param name="destination">The name of the destination file. This cannot be a directory.</param>
        public static void CopyFile(FileInfo source, FileInfo destination)
        {
            CopyFile(source, destination, CopyFileOptions.None);
        }

        /// <summary>
        /// Copies a file with the requested options.
        /// </summary>
        /// <param name="source">The name of the file to copy.</param>
        /// <param name="destination">The name of the destination file. This cannot be a directory.</param>
        /// <param name="options">The CopyFile options.</param>
        public static void CopyFile(FileInfo source, FileInfo destination, CopyFileOptions options)
        {
            CopyFile(source, destination, options, null);
        }

        /// <summary>
        /// Copies a file with the requested options, using the callback function.
        /// </summary>
        /// <param name="source">The name of the file to copy.</param>
        /// <param name="destination">The name of the destination file. This cannot be a directory.</param>
        /// <param name="options">The CopyFile options.</param>
        /// <param name="callback">The callback function.</param>
        public static void CopyFile(FileInfo source, FileInfo destination, CopyFileOptions options, CopyFileCallback callback)
        {
            CopyFile(source, destination, options, callback, null);
        }

        /// <summary>
        /// Copies a file with the requested options, using the callback function and the custom progress state.
        /// </summary>
        /// <param name="source">The name of the file to copy.</param>
        /// <param name="destination">The name of the destination file. This cannot be a directory.</param>
        /// <param name="options">The CopyFile options.</param>
        /// <param name="callback">The callback function.</param>
        /// <param name="state">Custom progress state, passed to the callback function.</param>
        public static void CopyFile(FileInfo source, FileInfo destination, CopyFileOptions options, CopyFileCallback callback, object state)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (destination == null)
            {
                throw new ArgumentNullException("destination");
            }

            // Only these three flags may be passed. Any other bit throws before anything is
            // copied, because the value goes to CopyFileEx unchanged as its flags.
            if ((options & ~(CopyFileOptions.FailIfDestinationExists | CopyFileOptions.Restartable | CopyFileOptions.AllowDecryptedDestination)) != 0)
            {
                throw new ArgumentOutOfRangeException("options");
            }

            // SuppressUnmanagedCodeSecurity skips the runtime's permission walk for the native
            // call, so read and write access are demanded here explicitly.
            new FileIOPermission(FileIOPermissionAccess.Read, source.FullName).Demand();
            new FileIOPermission(FileIOPermissionAccess.Write, destination.FullName).Demand();

            // The state travels in the CopyProgressData object rather than through lpData, which
            // is why IntPtr.Zero is passed for it. With no callback, no progress routine is given.
            CopyProgressRoutine _callback = callback == null ? (CopyProgressRoutine)null : new CopyProgressData(source, destination, callback, state).CallbackHandler;
            // Nothing else can set this flag, so in this overload only the callback's return value
            // can stop the copy.
            var _cancel = false;
            // CopyFileEx runs synchronously, so the callback delegate only has to stay alive for
            // this call.
            if (!CopyFileEx(source.FullName, destination.FullName, _callback, IntPtr.Zero, ref _cancel, (int)options))
            {
                // The parameterless Win32Exception reads the last Win32 error, which SetLastError
                // = true preserves. It must be created straight after the call, before any other
                // native call overwrites it.
                throw new IOException(new Win32Exception().Message);
            }
        }

        /// <summary>
        /// Copies a file with the requested options, using the callback function and the custom progress state.
        /// </summary>
        /// <param name="source">The name of the file to copy.</param>
        /// <param name="destination">The name of the destination file. This cannot be a directory.</param>
        /// <param name="options">The CopyFile options.</param>
        /// <param name="callback">The callback function.</param>
        /// <param name="state">Custom progress state, passed to the callback function.</param>
        /// <param name="cancel">The adress of the variable that indicates</param>
        public static void CopyFile(FileInfo source, FileInfo destination, CopyFileOptions options, CopyFileCallback callback, object state, IntPtr cancel)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (destination == null)
            {
                throw new ArgumentNullException("destination");
            }

            if ((options & ~(CopyFileOptions.FailIfDestinationExists | CopyFileOptions.Restartable | CopyFileOptions.AllowDecryptedDestination)) != 0)
            {
                throw new ArgumentOutOfRangeException("options");
            }

            new FileIOPermission(FileIOPermissionAccess.Read, source.FullName).Demand();
            new FileIOPermission(FileIOPermissionAccess.Write, destination.FullName).Demand();

            // The cancel argument is a pointer to a 32-bit flag that CopyFileEx checks while
            // copying. Setting it nonzero from another thread cancels the copy. The memory must
            // stay valid until this method returns.
            CopyProgressRoutine _callback = callback == null ? (CopyProgressRoutine)null : new CopyProgressData(source, destination, callback, state).CallbackHandler;
            if (!CopyFileEx(source.FullName, destination.FullName, _callback, IntPtr.Zero, cancel, (int)options))
            {
                throw new IOException(new Win32Exception().Message);
            }
        }

        private class CopyProgressData
        {
            private readonly FileInfo _source;
            private readonly FileInfo _destination;
            private readonly CopyFileCallback _callback;
            private readonly object _state;

            public CopyProgressData(FileInfo source, FileInfo destination, CopyFileCallback callback, object state)
            {
                _source = source;
                _destination = destination;
                _callback = callback;
                _state = state;
            }

            /// <summary>
            /// Called by CopyFileEx as chunks are copied. The stream details and reason are
            /// dropped; only the whole-file totals reach the caller.
            /// </summary>
            public int CallbackHandler(
                long totalFileSize, long totalBytesTransferred,
                long streamSize, long streamBytesTransferred,
                int streamNumber, int callbackReason,
                IntPtr sourceFile, IntPtr destinationFile, IntPtr data)
            {
                // The returned value tells CopyFileEx whether to continue, cancel or stop the
                // copy.
                return (int)_callback(_source, _destination, _state, totalFileSize, totalBytesTransferred);
            }
        }

        private delegate int CopyProgressRoutine(
            long totalFileSize, long totalBytesTransferred,
            long streamSize, long streamBytesTransferred,
            int streamNumber, int callbackReason,
            IntPtr sourceFile, IntPtr destinationFile, IntPtr data);

        /// <summary>
        /// CharSet.Auto selects the Unicode entry point on Windows NT systems. SetLastError keeps
        /// the error code for the exception thrown on failure.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private static extern bool CopyFileEx(
            [In] string lpExistingFileName,
            [In] string lpNewFileName,
            CopyProgressRoutine lpProgressRoutine,
            [In] IntPtr lpData,
            [In] ref Boolean pbCancel,
            Int32 dwCopyFlags
            );

        /// <summary>
        /// This variant takes the cancel flag as a raw pointer, so the caller can own the flag's
        /// memory.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private static extern bool CopyFileEx(
            [In] string lpExistingFileName,
            [In] string lpNewFileName,
            CopyProgressRoutine lpProgressRoutine,
            [In] IntPtr lpData,
            [In] IntPtr pbCancel,
            Int32 dwCopyFlags
            );
    }
}
