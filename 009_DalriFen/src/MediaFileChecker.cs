    /*
     * Re-examines a media file and writes the result into the inherited MediaFileInfo fields.
     * Check clears earlier results and runs GetInfo for the file and its satellites. When the file
     * exists and no error was found, it picks one probe: the title object for non-schedule files
     * when one is given, otherwise by type a super list, media, .airx schedule, .spt script or a
     * plain read test. The static helpers read the instance element at the head of a schedule and
     * compare it with this program's variant and configuration name.
     */
    namespace DalriFen
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Linq;
    using Common;
    using EvveVex;
    using DrateBex;

    public class MediaFileChecker : MediaFileInfo
    {
        public MediaFileInfo Info;
        private TObjFace    TObject;
        private TargetParams TParams;
        public bool          NoServer;
        private bool         IsSpt;

        private static TransString ErrScheduleId    = "#ErrScheduleId#The program instance is #{0}\nThe schedule is designed for instance #{1}";
        private static TransString ErrScheduleName  = "#ErrScheduleName#The program configuration is '{0}'\nThe schedule is designed for configuration '{1}'";

        /// <summary>
        /// IsSpt is decided from the extension set by the base copy. Target size and frame rate are
        /// read only for .spt files, since only CheckSpt uses them.
        /// </summary>
        public MediaFileChecker(MediaFileInfo info, TObjFace tobject)
            :base(info)
        {
            Info    = info;
            TObject = tobject;
            IsSpt   = Ext == ".spt";
            if (IsSpt)
                TParams = Settings.Instance.Configuration.LastParams.Val;
        }

        public void Check()
        {
            // Every result field is cleared first, so a rerun on the same object keeps nothing
            // from the previous check.
            Error    = false;
            PartialError = false;
            ErrorText = null;
            Items.Clear();
            List = null;
            Duration = TimeSpan.Zero;
            HasVideo = false;
            HasAudio = false;
            HasAlpha = false;
            ScheduleId = null;
            ScheduleName = null;
            GetInfo();
            // Checked is set even when GetInfo failed or the file is missing; in those cases the
            // check ends with only GetInfo's results.
            Checked  = true;
            if (Error)
                return;
            if (!PInfo.Exist)
                return;
            // When a title object is given, every existing non-schedule file is judged by that
            // object instead of by its type.
            if (TObject != null && Type != FileTypeEnum.Schedule)
            {
                CheckTitle();
                goto Exit;
            }
            switch (Type)
            {
                case FileTypeEnum.Picture:
                case FileTypeEnum.Movie:
                case FileTypeEnum.Sound:
                    if (IsSuper)
                        CheckSuper();
                    else
                        CheckMedia();
                    break;
                case FileTypeEnum.Schedule:
                    if (Ext == ".airx")
                        CheckSchedule();
                    else
                        CheckFile();
                    break;
                case FileTypeEnum.Other:
                    if (IsSpt)
                        CheckSpt();
                    else
                        CheckFile();
                    break;
            }
        Exit:;
        }

        private void CheckTitle()
        {
            Error = !TObject.GetTaskInfo(
                                        File,
                                        out Duration,
                                        out ErrorText,
                                        out PartialError, 
                                        out HasVideo,
                                        out HasAudio,
                                        out HasAlpha);
        }

        /// <summary>
        /// On success, List gets one line per first-level item, holding its file name and either
        /// its duration or its error text. Any failing item sets PartialError without setting
        /// Error. Second-level items are copied into Items, and the video and audio flags follow
        /// the file type rather than the items.
        /// </summary>
        private void CheckSuper()
        {
            SuperInfo sp = new SuperInfo(File);
            if (!sp.Valid)
            {
                Error     = true;
                ErrorText = sp.ErrorReport(true);
            }
            else
            {
                Duration =sp.Duration;
                HasVideo = Type != FileTypeEnum.Sound;
                HasAudio = Type != FileTypeEnum.Picture;
                IsDurationFixed = sp.IsDurationFixed;
                IsListFixed = sp.IsListFixed;
                SM sb = string.Empty;
                foreach (SuperInfo.Item1 sp1 in sp.Items1)
                {
                    sb.SepLine().Add(new PathInfo(sp1.File).FileName);
                    sb = sb + "  " + (sp1.Error == null ? Timecode.MakeTime(sp1.Duration, 0):sp1.Error);
                    PartialError |= sp1.Error != null;
                }
                List = sb;
                foreach (SuperInfo.Item2 sp2 in sp.Items2)
                {
                    Items.Add(new ItemInfo
                    {
                        File     =sp2.File,
                        In       =sp2.In,
                        Out      =sp2.Out,
                        Offset   =sp2.Offset,
                        Duration =sp2.Duration,
                        Mask     =sp2.Mask
                    });
                }
            }
        }

        private void CheckMedia()
        {
            MediaInfo mi = new MediaInfo(File);
            NoServer = mi.NoServer;
            if (!mi.Valid)
            {
                Error     = true;
                ErrorText = mi.ErrorReport(true);
            }
            else
            {
                Duration  = mi.Duration;
                HasVideo  = mi.HasVideo;
                HasAudio  = mi.HasAudio;
                HasAlpha  = mi.HasAlpha;
            }
        }

        private void CheckSpt()
        {
            SptInfo si = new SptInfo(File, TParams.Width, TParams.Height, TParams.FrameRate);
            if (!si.Valid)
            {
                Error     = true;
                ErrorText = si.ErrorReport(true);
            }
            else
            {
                Duration  = si.Duration;
                HasVideo  = true;
                HasAudio  = false;
                HasAlpha  = true;
            }
        }

        private void CheckFile()
        {
            try
            {
                // Opening for shared read and closing at once only proves that the file can be
                // read; the exception message becomes the error text.
                System.IO.FileStream s = System.IO.File.Open(File, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                s.Close();
            }
            catch (Exception e)
            {
                Error     = true;
                ErrorText = e.Message;
            }
        }

        private void CheckSchedule()
        {
            // The instance header is compared only when the file could be read; a read failure
            // leaves ErrorText set but not Error.
            if (GetScheduleInstance())
                ScheduleCompare();
        }

        static public bool CheckScheduleInstance(string id, string name, out TransString error)
        {
            string _id   = AppInfo.Variant;
            string _name = Settings.Instance.Configuration.Name.Str;
            TSM sb = TSM.New;
            // An empty id or name in the schedule matches any instance, and comparison ignores
            // case. For example, with variant "2" and a schedule made for "5", the text says the
            // program instance is #2 and the schedule is for #5.
            if (!id.IsEmpty() && !id.EqualsNoCase(_id))
                sb += ErrScheduleId.Format(_id, id);
            if (!name.IsEmpty() && !name.EqualsNoCase(_name))
                sb = sb.SepLine() + ErrScheduleName.Format(_name, name);
            error = sb;
            // Both mismatches are joined on separate lines, and the result is true only when
            // neither was found.
            return sb.Count == 0;
        }

        static public bool GetScheduleInstance(List<XElement> list, ref string id, ref string name)
        {
            // Only the first element is examined; if it is not named instance, id and name keep
            // the values the caller passed in.
            if (list.Count == 0)
                return false;
            XElement p = list[0];
            if (!p.Name.LocalName.EqualsNoCase("instance"))
                return false;
            foreach (XAttribute a in p.Attributes())
            {
                if (a.Name.LocalName.EqualsNoCase("id"))
                    id = a.Value;
                else
                if (a.Name.LocalName.EqualsNoCase("name"))
                    name = a.Value;
            }
            return true;
        }

        static public bool CheckScheduleInstance(List<XElement> list, out TransString error)
        { 
            string id = null;
            string name = null;
            error = null;
            // A schedule without an instance header passes, and error stays null in that case.
            return
                !GetScheduleInstance(list, ref id, ref name) ||
                    CheckScheduleInstance(id, name, out error);
        }
    }
}
