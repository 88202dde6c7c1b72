// Stand-in for the time client COM library (coclass SLTimeReader). No time server is here: the
// time is this machine's clock, as a UTC FILETIME split into its low and high halves, and the
// reference tick is the millisecond tick count.
using System;
using System.Runtime.InteropServices;

namespace SLTimeClientLib
{
	[ComImport, Guid("8A1D3E52-6B0C-4F77-9E0D-2C1B7A6F4E10"), CoClass(typeof(SLTimeReaderClass))]
	public interface SLTimeReader
	{
		void GetTime(out uint lowFileTime, out uint hiFileTime);
		void GetRefTime(out uint lowFileTime, out uint hiFileTime, out uint cRefTick);
		void GetTimeAdv(uint tick, out uint lowFileTime, out uint hiFileTime);
	}

	public class SLTimeReaderClass : SLTimeReader
	{
		static void Split(DateTime utc, out uint lo, out uint hi)
		{
			long ft = utc.ToFileTimeUtc();
			lo = (uint)(ft & 0xFFFFFFFF);
			hi = (uint)(ft >> 32);
		}

		public void GetTime(out uint lowFileTime, out uint hiFileTime)
			=> Split(DateTime.UtcNow, out lowFileTime, out hiFileTime);

		public void GetRefTime(out uint lowFileTime, out uint hiFileTime, out uint cRefTick)
		{
			cRefTick = (uint)Environment.TickCount;
			Split(DateTime.UtcNow, out lowFileTime, out hiFileTime);
		}

		/// <summary>The time at the given tick: now, moved by the ticks between then and now.</summary>
		public void GetTimeAdv(uint tick, out uint lowFileTime, out uint hiFileTime)
		{
			int diff = unchecked((int)(tick - (uint)Environment.TickCount));
			Split(DateTime.UtcNow.AddMilliseconds(diff), out lowFileTime, out hiFileTime);
		}
	}
}
