/*
 * Describes one scan request: a folder plus flags that combine depth with forced file processing.
 * Equality compares the folder name and the mode.
 */
using System;

namespace BelleNex
{
    /// <summary>
    /// Flags combine. Flat is the zero value, meaning a non-recursive scan with no forcing.
    /// </summary>
    [Flags]
    internal enum FSTaskMode : byte
    {
        Flat = 0,
        Deep = 1,
        ForceFileProcessing = 2,
        ForceFileProcessingOnError = 4,
    }

    internal class FSTask : IEquatable<FSTask>
    {
        public static readonly FSTask Empty = new FSTask();

        public readonly FSFolder folder;
        public readonly FSTaskMode mode;

        private FSTask()
        {
            folder = null;
            mode = FSTaskMode.Flat;
        }

        public FSTask(FSFolder folder, FSTaskMode mode)
        {
            this.folder = folder;
            this.mode = mode;
        }

        /// <summary>
        /// Two null folders are equal regardless of mode. Otherwise full names must match, ignoring
        /// case under the current culture, and the modes must be identical.
        /// </summary>
        public bool Equals(FSTask other)
        {
            if (folder == null && other.folder == null)
            {
                return true;
            }

            if (folder != null && other.folder != null)
            {
                if (folder.FullName != null && folder.FullName.Equals(other.folder.FullName, StringComparison.CurrentCultureIgnoreCase))
                {
                    if (mode == other.mode) return true;
                }
            }

            return false;
        }
    }
}
