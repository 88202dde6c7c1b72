using EvveVex;
using Common;
using System;

namespace GalbeTo
{
    /// <summary> File statistics is a structure that contains statistics for one file, as it is written into the file when
    /// recording is in progress. Updating of statistics should be done in the same thread where file is written, so that
    /// the numbers displayed in 'grabber' reflect the real condition. <c>FileStats</c> advances in evidence of statistics
    /// up to some <c>Interval</c> in advance of the real moment. File statistics is appropriate
    /// when capturing from live video. </summary>
    public struct FileStats
    {
        /// <summary> The time of start of recording a file. </summary>
        public DateTime StartTime;

        /// <summary> The last time. </summary>
        public DateTime LastTime;

        /// <summary> Required update period, like 500 ms. </summary>
        public TimeSpan Interval;

        /// <summary> The frozen duration, when it is near to the last <c>LastTime</c>. </summary>
        public TimeSpan Duration;

        /// <summary> The frozen size. </summary>
        public long FileSize;

        /// <summary> The last frozen size. </summary>
        public long LastSize;

        /// <summary> The average ass frozen. </summary>
        public long Rate;

        /// <summary> The last rate. </summary>
        public long LastRate;

        /// <summary>
        /// Resets all counters to begin a new file at the given time.
        /// </summary>
        public void Start(DateTime time, TimeSpan interval)
        {
            StartTime = time;
            LastTime = time;
            Interval = interval;
            Duration = TimeSpan.Zero;
            FileSize = 0;
            LastSize = 0;
            Rate = 0;
            LastRate = 0;
        }

        /// <summary> Tick the time. </summary>
        /// <param name="time"> The time. </param> <param name="size"> The size. </param>
        public void Tick(DateTime time, long size)
        {
            // A size smaller than the last one means a new file has started, so the statistics
            // restart from this moment.
            if(size < FileSize) { Start(time, Interval); }
            FileSize = size;
            Duration = time - StartTime;
            var curDuration = time - LastTime;
            // Rates are recomputed only once at least Interval has passed; size and duration are
            // updated on every tick.
            if(curDuration >= Interval)
            {
                // Durations under one second are counted as one second, which avoids huge or
                // infinite rates just after the start.
                Rate = (long)(size / Math.Max(Duration.TotalSeconds, 1.0));
                LastRate = (long)((size - LastSize) / Math.Max(curDuration.TotalSeconds, 1.0));
                LastSize = size;
                LastTime = time;
            }
        }

        /// <summary> Gets formatted text. </summary> <returns> The text. </returns>
        public TransString GetText()
        {
            return Format.Format(Short(FileSize), Short(LastRate, true), Short(Rate, true));
        }

        /// <summary> Returns shortened size Just Bytes, KB, MB, GB or TB in floating point. </summary> <param name="size"> The size. </param>
        /// <param name="sec">  True @ add postfix "/sec". </param> <returns> A string. </returns>
        public static TransString Short(long size, bool sec = false)
        {
            // Set base to 1024.
            const long B = 1024;
            // Bytes if less B.
            long scale = B; if(size < scale) { return FSize(size.ToString(), Bytes, sec); }
            // Kbytes if non-fractional < B, or <B*B
            scale *= B; if(size < scale) { return FSize(Short(size, scale), Kb, sec); }
            // Mbytes
            scale *= B; if(size < scale) { return FSize(Short(size, scale), Mb, sec); }
            // Gbytes
            scale *= B; if(size < scale) { return FSize(Short(size, scale), Gb, sec); }
            // Everything from 1024^4 upward is shown in TB, with no larger unit.
            scale *= B;
            // Tbytes
            return FSize(Short(size, scale), Tb, sec);
        }

        private static TransString FSize(string value, TransString bb, bool sec) { return !sec? TSM.New + value - bb: TSM.New + value - bb + "/" + Sec; }

        private static string Short(long value, long Base)
        {
            // Three significant digits of value in units of Base/1024 are shown. For example
            // 1,258,291 bytes against 1 GB gives "1.20" (MB), and 130,000 against 1 MB gives "126"
            // (KB). The value times 102400 overflows long only near 90 TB.
            if (value * 10 >= Base)        return ((value *1024/Base)).ToString();      //123
            if (value * 100 >= Base)       return ((value *1024/Base)).ToString()+"." + (value * 10240 / Base % 10).ToString();       //12.3
            // Below a tenth of Base the value would be shown as "0.xx", but Short only calls this
            // when the value is at least Base/1024.
            return ((value * 1024 / Base)).ToString() + "." + (value * 102400 / Base % 100).ToString("D2");                //1.23
        }

        // Translatable strings values.
        private static TransString Bytes = "#Bytes", Kb = "#KB", Mb = "#MB", Gb = "#GB", Tb = "#TB", Sec = "#Sec", Format = "{0}   {1}   ({2})";
    }
}
