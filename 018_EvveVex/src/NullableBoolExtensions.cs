// Nullable<bool> is-true or is-false tests

using System;

namespace Common
{
    public static class NullableBoolExtensions
    {
        public static bool IsTrue(this Nullable<bool> value)
        {
            return value == null ? false : (bool)value;
        }

        /// <summary>
        /// Null counts as neither true nor false, so IsTrue(null) and IsFalse(null) both return
        /// false.
        /// </summary>
        public static bool IsFalse(this Nullable<bool> value)
        {
            return value == null ? false : !(bool)value;
        }
    }
}
