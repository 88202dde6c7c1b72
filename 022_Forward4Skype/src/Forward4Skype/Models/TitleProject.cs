/*
 * Loads a title layout project into a preview engine and wraps each of its runtime objects so they
 * can be started, aborted and released together. The constructor primes the title manager.
 * InitializeTitleProject picks a project file, either the configured one or a temporary copy
 * written from an embedded layout. It reads the file's size and frame rate to set up the preview
 * target, hands the file to the manager and collects the resulting objects into TObjects. StartAll
 * and AbortAll fan out over that list, and Dispose tears down the objects, manager and preview in
 * that order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;

using SLTitlePreviewCtrl;
using SLTMTitleRunTime;
using Forward4Skype.Properties;

namespace Forward4Skype.Models
{
    public class TitleProject : IDisposable
    {
        const string TitleClassId = "9657B01D-9F5E-4018-A5F4-C8FDBD56D685";

        /// <summary>
        /// The TitleMgr property initializer runs before this body, so the manager already exists
        /// here; primary init is skipped when creation returned null or the object lacks that
        /// interface.
        /// </summary>
        public TitleProject(ISLTitlePreview iSLTitlePreview)
        {
            this.iSLTitlePreview = iSLTitlePreview;
            if (TitleMgr is ISLTMTitlePrimaryInit titlePrimaryInit)
                titlePrimaryInit.PrimaryInit(Thread.CurrentThread.CurrentCulture.LCID, DrateBex.GuardEvent.Name);
        }

        #region Public Properties

        public string ProjectFileName { get; set; }

        /// <summary>
        /// The as cast leaves this null if the created object does not expose the version 2
        /// interface.
        /// </summary>
        public ISLTMTitleRunTimeMgr2 TitleMgr { get; private set; } =
            SLTitleProjectMgrCreator.Create(TitleClassId) as ISLTMTitleRunTimeMgr2;

        public List<TitleObject> TObjects { get; } = new List<TitleObject>();

        #endregion

        #region Private Properties

        private ISLTitlePreview iSLTitlePreview { get; set; }

        #endregion

        #region Public Methods

        public void InitializeTitleProject()
        {
            try
            {
                string project = null;

                // With no configured file, the embedded layout is chosen by SkypesCount: 2 or less
                // gives _2x1, 3 or 4 gives square, 5 or more gives _2x3; for example a count of 3
                // writes square.
                if (string.IsNullOrWhiteSpace(Settings.Default.TitleProjectFile))
                {
                    ProjectFileName = Path.GetTempFileName();
                    using (FileStream fs = File.Create(ProjectFileName))
                    {
                        if (Settings.Default.SkypesCount <= 2)
                            fs.Write(Resources._2x1, 0, Resources._2x1.Length);
                        else if (Settings.Default.SkypesCount <= 4)
                            fs.Write(Resources.square, 0, Resources.square.Length);
                        else
                            fs.Write(Resources._2x3, 0, Resources._2x3.Length);
                    }
                    project = ProjectFileName;
                }
                else
                    project = Settings.Default.TitleProjectFile;

                XmlDocument doc = new XmlDocument();
                doc.Load(project);
                String strSize = doc.DocumentElement?.Attributes["size"]?.Value ?? string.Empty;
                SizeConverter sizeConverter = new SizeConverter();
                // A missing or empty size attribute falls back to "1280, 720", parsed with the
                // invariant culture as "width, height"; a parsed 0,0 size is also replaced by
                // 1280x720.
                var size = (Size)sizeConverter.ConvertFromInvariantString(string.IsNullOrEmpty(strSize) ? "1280, 720" : strSize);
                if (size == Size.Empty)
                    size = new Size(1280, 720);
                // A missing or unparsable framerate attribute defaults to 25.
                if (!double.TryParse(doc.DocumentElement?.Attributes["framerate"]?.Value ?? string.Empty, NumberStyles.Float, CultureInfo.InvariantCulture, out double dFramerate))
                    dFramerate = 25;
                iSLTitlePreview.InitTarget(size.Width, size.Height, dFramerate, FieldOrder.LowerFieldFirst);

                // Init2 has to read the project before the finally block deletes a temporary copy.
                if (TitleMgr is ISLTMTitleRunTimeMgr4 titleMgr4)
                    titleMgr4.Init2(project, iSLTitlePreview.GetTitleEngine(), 0);
                iSLTitlePreview.Running = true;
                // The object count and indices come from the manager once it has loaded the
                // project.
                for (int i = 0; i < TitleMgr.NumObjects; i++)
                    TObjects.Add(new TitleObject(TitleMgr.GetRunTimeInterface(i) as ISLTMTitleRunTime4));
            }
            finally
            {
                // Runs even when loading throws; it deletes whatever ProjectFileName names,
                // swallows delete failures, and clears the name only when the file existed.
                if (!string.IsNullOrEmpty(ProjectFileName))
                    if (File.Exists(ProjectFileName))
                    {
                        try
                        {
                            File.Delete(ProjectFileName);
                        }
                        catch { }
                        ProjectFileName = null;
                    }
            }
        }

        public void StartAll()
        {
            foreach (TitleObject obj in TObjects)
                obj.Start(0, 0);
        }

        public void AbortAll()
        {
            foreach (TitleObject obj in TObjects)
                obj.Abort(0);
        }

        #endregion

        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// Objects are aborted before they are disposed, then the manager is uninitialised and the
        /// preview stopped; the file cleanup below also runs from the finalizer, where managed
        /// objects are left alone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    AbortAll();
                    foreach (TitleObject obj in TObjects)
                        obj.Dispose();
                    TObjects.Clear();
                    if (TitleMgr != null)
                    {
                        TitleMgr.Uninit();
                        TitleMgr = null;
                    }
                    if (iSLTitlePreview != null)
                    {
                        iSLTitlePreview.Running = false;
                        iSLTitlePreview = null;
                    }
                }

                if (!string.IsNullOrEmpty(ProjectFileName))
                    if (File.Exists(ProjectFileName))
                    {
                        try
                        {
                            File.Delete(ProjectFileName);
                        }
                        catch { }
                        ProjectFileName = null;
                    }

                disposedValue = true;
            }
        }

        ~TitleProject()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
