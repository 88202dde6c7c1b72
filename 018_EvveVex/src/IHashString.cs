/*
 * Declares a settable string paired with an integer hash code.
 */
using System;

namespace Common
{
    public interface IHashString
    {
        Int32 HashCode { get; }

        String Str { get; set; }
    }
}
