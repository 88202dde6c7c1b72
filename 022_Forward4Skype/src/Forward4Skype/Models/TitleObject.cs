using System;
using System.Runtime.InteropServices;

using SLTMTitleRunTime;

namespace Forward4Skype.Models
{
    /// <summary>
    /// One object of the title project: shows a board input (its video task) with a caption. The
    /// task loaded into the runtime is the video task followed by the caption line.
    /// </summary>
    public class TitleObject : IDisposable
    {
        private ISLTMTitleRunTime4 runTime;
        private string caption = string.Empty;
        private string videoTask = string.Empty;
        private bool started;

        public TitleObject(ISLTMTitleRunTime4 runTime)
        {
            this.runTime = runTime;
        }

        public string Task => videoTask + "\r\nCaption = " + caption;

        /// <summary>
        /// With apply set, a started object reloads its task at once.
        /// </summary>
        public void SetCaption(string caption, bool apply)
        {
            this.caption = caption ?? string.Empty;
            if (apply)
                Apply();
        }

        public void SetVideoTask(string videoTask, bool apply)
        {
            this.videoTask = videoTask ?? string.Empty;
            if (apply)
                Apply();
        }

        public void Start(int startTime, int duration)
        {
            if (runTime == null)
                return;
            runTime.LoadTask(Task);
            runTime.Start(startTime, duration);
            started = true;
        }

        public void Abort(int abortTime)
        {
            if (runTime == null || !started)
                return;
            runTime.Abort(abortTime);
            started = false;
        }

        private void Apply()
        {
            if (started)
                Start(0, 0);
        }

        public void Dispose()
        {
            Abort(0);
            if (runTime != null && Marshal.IsComObject(runTime))
                Marshal.ReleaseComObject(runTime);
            runTime = null;
        }
    }
}
