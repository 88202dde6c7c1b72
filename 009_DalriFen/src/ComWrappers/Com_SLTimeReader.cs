/*
 * Wraps a COM time-reader object, routing each call through the inherited Do helper and returning
 * every time as a pair of 32-bit halves, low and high. Results go through locals because lambdas
 * cannot capture out parameters. A call that does not assign them leaves zeros in the caller's
 * variables.
 */
using System;
using DrateBex.ComWrappers;
using SLTimeClientLib;

namespace DalriFen.ComWrappers
{
    public class Com_SLTimeReader : ErrInfo
    {
        SLTimeReader Com;
        public Com_SLTimeReader() : base("SLTimeReader") { ECreate(() => Com = new SLTimeReader()); }
        public override object ComObject { get { return Com; } }

        public void GetRefTime(out uint lowFileTime, out uint hiFileTime, out uint cRefTick)
        {
            var lo = (uint)0;
            var hi = (uint)0;
            var tick = (uint)0;
            Do(() => Com.GetRefTime(out lo, out hi, out tick), "GetRefTime");
            lowFileTime = lo;
            hiFileTime = hi;
            cRefTick = tick;
        }

        public void GetTime(out uint lowFileTime, out uint hiFileTime)
        {
            var lo = (uint)0;
            var hi = (uint)0;
            Do(() => Com.GetTime(out lo, out hi), "GetTime");
            lowFileTime = lo;
            hiFileTime = hi;
        }

        /// <summary>
        /// Unlike GetTime, this passes the caller's tick into the COM call and returns the same
        /// low/high pair.
        /// </summary>
        public void GetTimeAdv(uint tick, out uint pLowFileTime, out uint pHiFileTime)
        {
            var lo = (uint)0;
            var hi = (uint)0;
            Do(() => Com.GetTimeAdv(tick, out lo, out hi), "GetTimeAdv");
            pLowFileTime = lo;
            pHiFileTime = hi;
        }
    }
}
