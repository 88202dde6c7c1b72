using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common;
using EvveVex;
namespace GalbeTo
{
    /// <summary> Handles writing the EDL file. </summary>
    public class EdlWriter
    {
        /// <summary> Saves edl file under specified name. </summary>
        /// <param name="start">    The time of recording start. </param>
        /// <param name="duration"> The total duration of all recordings. </param>
        public static void WriteEdl(DateTime start, TimeSpan duration)
        {
            // Get or create a geometrical list of capture files.
            var general = SettingsSaveInfo.Instance.General.Files;
            // wavmode is read here but nothing below uses it.
            var wavmode = general.WavMode.Val;
            var edlFile = general.EdlFileName(start) + ".edl";
            var edlPath = (PathInfo)edlFile;
            // Get or create list of clips.
            var clips = new List<Clip>(); Clip firstClip = null; var frameRate = ChannelsView.CaptureViews[0].RunInfo.Format.FrameRate;
            // Must be set before any Clip is built, because the constructor cuts this many
            // characters off the path.
            Clip.RootLength = general.CommonRootLength();
            foreach(var ch in ChannelsView.CaptureViews)
            {
                var file = ch.RunInfo.Files[0].File;
                // Only the first channel's whole file is kept as the fallback clip for when no
                // tally ranges exist.
                if (firstClip == null) firstClip = new Clip(file, TimeSpan.Zero, duration);
                var tallyHist = ch.TallyHistory;
                // The tally history holds start and finish times in pairs; an odd last entry, an
                // open range, is ignored.
                for(int n = tallyHist.Count/2, i = 0; i < n; i++) clips.Add(new Clip(file, tallyHist[i*2+0], tallyHist[i*2+1]));
            }
            // If no clips at all, write only the whole first file.
            if(firstClip == null) return; if(clips.Count == 0) clips.Add(firstClip);
            // Sort by start, remove when one covers the next completely.
            clips.InsertionSortBy(t => t.Start);
            // Eliminate overlapping (vertically, if you think of the timeline axis horicontal), add clips from the better sources for the gaps.
            clips[0].SetStart(TimeSpan.Zero);
            // After sorting, a clip that ends inside the previous one is dropped. Otherwise its
            // start is moved to the previous finish, so the clips tile the timeline without
            // overlap. For example [0,10] and [5,20] become [0,10] and [10,20].
            for(int n = 0; n + 1 < clips.Count; )
            {
                // n is not advanced here, so the next clip is compared against the same clip n.
                if(clips[n+1].Finish <= clips[n].Finish) { clips.RemoveAt(n+1); continue; };
                clips[n+1].SetStart(clips[n].Finish); n++;
            }
            // The last clip is stretched or cut so that the list ends exactly at the total
            // duration.
            clips[clips.Count-1].SetFinish(duration);
            // Split total list by subtimes.
            if(general.SplitByTime.Val)
            {
                long maxTickTime = general.SplitDuration.Val.Ticks;
                var resClips = new List<Clip>();
                foreach(var clip in clips)
                {
                    var nfile = new NumberedFile(clip.Full);
                    long mix = clip.Start.Ticks, mlength = clip.Length.Ticks;
                    // The index of the split file comes from the clip start. For example, with
                    // 10-minute parts and a start at 25 min, the clip goes to part 2 at offset 5
                    // min, and the first piece is at most 5 min long.
                    long mbegin = mix / maxTickTime, otime = mix - maxTickTime * mbegin, rest = (maxTickTime - otime).Minv(mlength);
                    resClips.Add(new Clip(nfile.WithNum((int)mbegin), TimeSpan.FromTicks(mix), TimeSpan.FromTicks(otime), TimeSpan.FromTicks(rest)));
                    mix += rest; mlength -= rest; mbegin++;
                    // Whole middle parts are added from offset 0, and any remainder goes into the
                    // next numbered file.
                    while(mlength >= maxTickTime)
                    {
                        resClips.Add(new Clip(nfile.WithNum((int)mbegin), TimeSpan.FromTicks(mix), TimeSpan.FromTicks(0), TimeSpan.FromTicks(maxTickTime)));
                        mix += maxTickTime; mlength -= maxTickTime; mbegin++;
                    }
                    if(mlength > 0) resClips.Add(new Clip(nfile.WithNum((int)mbegin), TimeSpan.FromTicks(mix), TimeSpan.FromTicks(0), TimeSpan.FromTicks(mlength)));
                }
                clips = resClips;
            }
            // Write into file.
            var sb = new StringBuilder(); sb.AppendFormat("TITLE:{0}", edlPath.FileName); sb.AppendLine();
            for(int n=0;n<clips.Count;n++) clips[n].AddEdl(sb, n+1, frameRate);
            // Encoding.Default is the system ANSI code page, so names outside it may be lost.
            System.IO.File.WriteAllText(edlFile, sb.ToString(), Encoding.Default);
            // Edl file for write table.
            var txtFile = general.EdlFileName(start) + ".txt";
            sb = new StringBuilder();
            sb.AppendLine("\"ID\";\"Track\";\"StartTime\";\"Length\";\"PlayRate\";\"Locked\";\"Normalized\";\"StretchMethod\";\"Looped\";\"OnRuler\";\"MediaType\";\"FileName\";\"Stream\";\"StreamStart\";\"StreamLength\";\"FadeTimeIn\";\"FadeTimeOut\";\"SustainGain\";\"CurveIn\";\"GainIn\";\"CurveOut\";\"GainOut\";\"Layer\";\"Color\";\"CurveInR\";\"CurveOutR\";\"PlayPitch\";\"LockPitch\";\"FirstChannel\";\"Channels\"");
            // Each clip writes two rows, video then audio, with IDs 2n+1 and 2n+2.
            for(int n=0;n<clips.Count;n++) clips[n].AddTxt(sb, n);
            System.IO.File.WriteAllText(txtFile, sb.ToString(), Encoding.Default);
        }

        /// <summary> Clip contains data for one composer clip. </summary>
        public class Clip
        {
            /// <summary> Time of start. </summary> <value> The start time. </value>
            public TimeSpan Start;

            /// <summary> Time of finish. </summary> <value> The finish time. </value>
            public TimeSpan Finish;

            /// <summary> Legth of the clip. </summary>
            /// <value> The length of the clip. </value>
            public TimeSpan Length;

            /// <summary> Start time in the file in the clip, nonzero when started after beginning. </summary>
            /// <value> The start time in the file in the clip. </value>
            public TimeSpan StartInFile;

            /// <summary> Finish time in the file in the clip, nonzero when finished before end. </summary>
            /// <value> The finish time in the file in the clip. </value>
            public TimeSpan FinishInFile;

            /// <summary> Common part of the path, removed in display. </summary> <value> The root to be removed in display or edl. </value>
            public static int RootLength;

            /// <summary> The file name, i.e. the part of the path after root. </summary> <value> The file name after removing the root. </value>
            public string File;

            /// <summary> The full file path. </summary> <value> The full path. </value>
            public string Full;

            /// <summary> The cross frames. </summary> <value> The cross frames. </value>
            public int CrossFrames; // 'D';

            /// <summary> Initializes a new instance of the EdlWriter.Clip class. </summary>
            /// <param name="start">  The start. </param>
            /// <param name="finish"> The finish. </param>
            public Clip(string full, TimeSpan start, TimeSpan finish): this(full, start, start, finish - start) { }

            /// <summary> Initializes a new instance of the EdlWriter.Clip class. </summary>
            /// <param name="start">  The start. </param>
            /// <param name="finish"> The finish. </param>
            public Clip(string full, TimeSpan start, TimeSpan startinfile, TimeSpan length)
            {
                Full = full;
                // The path must be at least RootLength characters long, or Substring throws.
                File = full.Substring(RootLength);
                Start = start; Finish = start + length; StartInFile = startinfile;
                FinishInFile = startinfile + length; Length = length;
            }

            /// <summary> Set start. Also move start in file by the same difference and shorten the length. </summary> <param name="start"> The time of start. </param>
            public void SetStart(TimeSpan start) { var dStart = start - this.Start; Start += dStart; StartInFile += dStart; Length -= dStart; }

            /// <summary> Set finish. Also change beginnings and lengths. </summary> <param name="finish"> The time of finish. </param>
            public void SetFinish(TimeSpan finish) { var dFinish = finish - Finish; Finish += dFinish; FinishInFile += dFinish; Length += dFinish; }

            /// <summary> Times to string (Time within EDL file). </summary> <param name="time"> The time in milliseconds. </param> <returns> The string. </returns>
            private static string Time(TimeSpan time, double rate) { return string.Format(" {0:d2}:{1:d2}:{2:d2}:{3:d2}", time.Hours, time.Minutes, time.Seconds, (int)(time.Milliseconds * rate) / 1000); }

            /// <summary> Times to string (Time within EDL file). </summary> <param name="time"> The time in milliseconds. </param> <returns> The string. </returns>
            private static string Time(TimeSpan time) { return string.Format("{0:d}.0000", (int)time.TotalMilliseconds); }

            // Properties to use in text, they are constant anyway.
            private static string Time0 = "0.0000", Time10 = "10.0000"; private static string Rate0 = "0.000000", Rate1 = "1.000000";

            /// <summary> Adds an Edl to 'rate'. </summary>
            /// <param name="sb">   The StringBuilder to which a clip is appended. </param>
            /// <param name="num">  Number of the clip in the whole list of clips. </param>
            /// <param name="rate"> Frame rate for printing frame numbers. </param>
            public void AddEdl(StringBuilder sb, int num, double rate)
            {
                sb.AppendLine();
                // Line type 1.
                sb.AppendFormat("{0:d3} {1:d3} {2,-4} {3,-4} {4,-3} {5,12} {6,12} {7,12} {8,12}", num, 1, "AA/V", CrossFrames == 0 ? ("C") : "D",
                CrossFrames == 0 ? "" : CrossFrames.ToString("d3"), Time(StartInFile, rate), Time(FinishInFile, rate), Time(Start, rate), Time(Length, rate));
                sb.AppendLine();
                // Line type 2.
                sb.AppendFormat("* FROM CLIP NAME:{0}", File);
                sb.AppendLine();
            }

            /// <summary> Add a sequence of tuple to 'numarg'. </summary> <param name="numarg"> The numarg. </param> <param name="args"> A variable-length parameters list containing arguments. </param>
            private void Add(StringBuilder sb, int numarg, params object[] args)
            {
                sb.Append(numarg);
                // Fields are joined with "; " and every argument must be non-null.
                foreach(var a in args) sb.Append("; ").Append(a.ToString());
                sb.AppendLine();
            }

            /// <summary> Add one clip to a list of text strings. </summary>
            /// <param name="sb"> The StringBuilder to which text clips will be appended. </param>
            /// <param name="num"> Number of the clip in the whole list of clips. </param>
            public void AddTxt(StringBuilder sb, int num)
            {
                Add(sb, num * 2 + 1, 1, Time(Start), Time(Length), Rate1, "FALSE", "FALSE", 0, "TRUE", "FALSE", "VIDEO", File.Quoted(), 0, Time(StartInFile),
                    Time(Length), Time0, Time0, Rate1, 4, Rate0, 4, Rate0, 0, -1, 4, 4, Rate0, "FALSE", 0, 0);
                Add(sb, num * 2 + 2, 0, Time(Start), Time(Length), Rate1, "FALSE", "FALSE", 2, "TRUE", "FALSE", "AUDIO", File.Quoted(), 0, Time(StartInFile),
                    Time(Length), Time10, Time10, Rate1, 2, Rate0, -2, Rate0, 0, -1, -2, 2, Rate0, "FALSE", 0, 2);
            }

        }
    }
}
