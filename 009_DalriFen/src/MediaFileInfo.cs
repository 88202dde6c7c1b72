/*
 * Describes one media, schedule or script file together with the satellite files beside it: .slm
 * index, .wav tracks, language wavs, subtitles and a .SLIni file. The constructor classifies the
 * file by extension and names its satellites. GetInfo reads their state through the shared
 * Directory pool, and Changed polls the same set for updates. The Wav and Schedule compare methods
 * turn the gathered data into error flags, while Icon, FileIcon, TypeStr and Tooltip map those
 * flags to display values.
 */
namespace DalriFen
{
    using System;
    using System.Collections.Generic;
    using Common;
    using EvveVex;
    using DrateBex;
    using SLOnAirIcons;
    using System.Xml.Linq;

    public class MediaFileInfo
    {
        public string File;
        public string Ext;
        public string Name;
        public string Path;
        public string ErrorText;
        public string List;
        public string Wavs;
        public string ScheduleId;
        public string ScheduleName;
        public TimeSpan Duration;
        public bool   Checked;
        public bool   IsSuper;
        public bool   IsMpeg;
        public bool   HasVideo;
        public bool   HasAudio;
        public bool   HasAlpha;
        public bool   Error;
        public bool   PartialError;
        public bool   NoIndex;
        public bool   IsDurationFixed;
        public bool   IsListFixed;
        public FileTypeEnum Type;
        public WavModeEnum  WavMode;
        public WavInfo W;
        public WavInfo W1;
        public WavInfo W2;
        public LangsInfo Langs;
        public SrtsInfo  Srts;
        public SliniInfo Slini;
        public ItemsInfo Items;
        public DirectoryPoolInfo Directory;
        public FilePoolInfo      PInfo;    // этот файл
        public FilePoolInfo      IInfo;    // для mpeg - slm

        public MediaFileInfo()
        {
            Items = new ItemsInfo();
            Langs = new LangsInfo();
            Srts  = new SrtsInfo();
            Slini = new SliniInfo();
        }

        /// <summary>
        /// Extension lists are tried in a fixed order and the first match wins: schedules, MPEG,
        /// super lists, movies, images, sounds, else Other. MPEG and super files keep Type Movie,
        /// so an extension found in several lists takes the earlier kind.
        /// </summary>
        public MediaFileInfo(string file)
            :this()
        {
            File = file;
            PathInfo pi = file;
            Ext  = pi.Extension.ToLowerInvariant();
            Name = pi.FileName;
            PInfo.SetFile(Name);
            Path = pi.Directory;
            // Defaults assume a movie with both tracks; the branches below only switch off what a
            // kind lacks.
            HasVideo = true;
            HasAudio = true;
            Type = FileTypeEnum.Movie;
            OnAirFileTypes t = OnAirFileTypes.Instance;
            if (t.Schedules.CheckExt(Ext))
            {
                Type = FileTypeEnum.Schedule;
                HasVideo = HasAudio = false;
                goto Exit;
            }
            if (t.Mpegs.CheckExt(Ext))
            {
                IsMpeg = true;
                // The index name is the file name with .slm appended.
                IInfo.SetFile(Name + ".slm");
                goto Exit;
            }
            if (t.Supers.CheckExt(Ext))
            {
                IsSuper = true;
                goto Exit;
            }
            if (t.Movies.CheckExt(Ext))
                goto  Exit;
            if (t.Images.CheckExt(Ext))
            {
                Type = FileTypeEnum.Picture;
                HasAudio = false;
                goto Exit;
            }
            if (t.Sounds.CheckExt(Ext))
            {
                Type = FileTypeEnum.Sound;
                HasVideo = false;
                goto Exit;
            }
            Type = FileTypeEnum.Other;
            Exit:
            string sb = pi.FileNameOnly;
            // Satellite names are built from pi.FileNameOnly. For "clip" they are clip.wav,
            // clip.a1.wav and clip.a2.wav, language tracks clip_*?.wav, subtitles clip_*?.srt and
            // clip.SLIni. Super lists get no satellites, and sounds get only the .SLIni.
            if ((Type == FileTypeEnum.Movie) && !IsSuper)
            {
                W.  SetFile(sb + ".wav");
                W1. SetFile(sb + ".a1.wav");
                W2. SetFile(sb + ".a2.wav");
                Langs.Filter = sb + "_*?.wav";
                Srts.Filter  = sb + "_*?.srt";
                Slini.SetFile(sb + ".SLIni");
            }
            else
            if (Type == FileTypeEnum.Sound)
            {
                Slini.SetFile(sb + ".SLIni");
            }
            // Both flags start true; in the shown code only CheckSuper in MediaFileChecker sets
            // them from a parsed list.
            IsDurationFixed = IsListFixed = true;
        }

        // для создания копии
        public MediaFileInfo(MediaFileInfo other)
            :this()
        {
            // Copies every field. Slini, Items, Langs and Srts are filled through From into the
            // fresh containers made by the parameterless constructor.
            Directory   = other.Directory;
            PInfo       = other.PInfo;
            IInfo       = other.IInfo;
            Checked     = other.Checked;
            File        = other.File;
            Ext         = other.Ext;
            Name        = other.Name;
            Path        = other.Path;
            ErrorText   = other.ErrorText;
            List        = other.List;
            Wavs        = other.Wavs;
            ScheduleId  = other.ScheduleId;
            ScheduleName = other.ScheduleName;
            Slini.From(other.Slini);
            Duration    = other.Duration;
            IsSuper     = other.IsSuper;
            IsMpeg      = other.IsMpeg;
            HasVideo    = other.HasVideo;
            HasAudio    = other.HasAudio;
            HasAlpha    = other.HasAlpha;
            Error       = other.Error;
            PartialError= other.PartialError;
            NoIndex     = other.NoIndex;
            Type        = other.Type;
            WavMode     = other.WavMode;
            W           = other.W;
            W1          = other.W1;
            W2          = other.W2;
            Items.From(other.Items);
            Langs.From(other.Langs);
            Srts.From(other.Srts);
            IsDurationFixed=other.IsDurationFixed;
            IsListFixed    =other.IsListFixed;
        }

        public bool  Exist
        {
            get { return PInfo.Exist; }
        }

        public bool IsDirectoryConnected()
        {
            return Directory.IsConnected(new PathInfo(File));
        }

        /// <summary>
        /// A directory-level error becomes a file error and PInfo.LastUpdate is reset to 0; a true
        /// return tells the caller to stop.
        /// </summary>
        public bool CheckDirectoryError()
        {
            if (Directory.Info.IsError)
            {
                Error     = true;
                ErrorText = Directory.Info.ErrorText;
                PInfo.LastUpdate = 0;
                return true;
            }
            return false;
        }

        public bool CheckFileNotExist()
        {
            if (Exist)
                return false;
            Error = true;
            // A new FileNotFoundException is built only for its text, which carries no file name.
            ErrorText = (new System.IO.FileNotFoundException()).ToString();
            return true;
        }

        public void Invalidate()
        {
            Checked = false;
        }

        /// <summary>
        /// Returns true at the first change found, leaving its reason in why. It checks the main
        /// file first, then the MPEG index, then for plain movies the .SLIni, wav tracks and
        /// subtitles, or for sounds the .SLIni alone. A disconnected directory reports no change,
        /// and satellites are polled only while the main file exists.
        /// </summary>
        public bool Changed(ref string why)
        {
            if (!IsDirectoryConnected())
                return false;
            if (PInfo.IsChangedWhy(ref Directory, ref why))
                return true;
            if (!PInfo.Exist)
                return false;
            if (IsMpeg && IInfo.IsChangedWhy(ref Directory, ref why))
                return true;
            if ((Type == FileTypeEnum.Movie) && !IsSuper)
            {
                if (Slini.Changed(ref Directory, ref why))
                    return true;
                if (WavChanged(ref why))
                    return true;
                if (Srts.Changed(ref Directory, ref PInfo, ref why))
                    return true;
            }
            else
            if (Type == FileTypeEnum.Sound)
            {
                if (Slini.Changed(ref Directory, ref why))
                    return true;
            }
            return false;
        }

        public bool CheckChanged(DirectoryPool.Directory dir, ref string why)
        {
            // The file is polled only when dir.CheckUse accepts this file's directory info.
            if (!dir.CheckUse(Directory.Info))
                return false;
            return Changed(ref why);
        }

        private bool WavChanged(ref string why)
        {
            // The three fixed tracks are checked before the language tracks; short-circuiting
            // stops at the first change, so why holds a single reason.
            if (W.Changed(ref Directory, ref why) ||
                W1.Changed(ref Directory, ref why) ||
                W2.Changed(ref Directory, ref why))
                return true;
            if (Langs.Changed(ref Directory, ref PInfo, ref why))
                return true;
            return false;
        }

        public void GetInfo()
        {
            // A directory error or a missing main file stops here before any satellite is read, so
            // the satellites keep their earlier state.
            if (CheckDirectoryError())
                return;
            PInfo.GetInfo(ref Directory);
            if (CheckFileNotExist())
                return;
            if (IsMpeg)
            {
                IInfo.GetInfo(ref Directory);
                // NoIndex marks an MPEG file whose .slm index is absent.
                NoIndex = !IInfo.Exist;
            }
            if ((Type == FileTypeEnum.Movie) && !IsSuper)
            {
                Slini.GetInfo(ref Directory);
                WavGetInfo();
                Srts.GetInfo(ref Directory, ref PInfo);
                CollectSatelliteInfo();
            }
            else
            if (Type == FileTypeEnum.Sound)
            {
                Slini.GetInfo(ref Directory);
            }
        }

        private void WavGetInfo()
        {
            W. GetInfo(ref Directory);
            W1.GetInfo(ref Directory);
            W2.GetInfo(ref Directory);
            Langs.GetInfo(ref Directory, ref PInfo);
            // A plain .wav wins over numbered tracks. Without .a1.wav there is no wav mode, even
            // if .a2.wav exists. With .a1.wav, the mode is A1A2 when .a2.wav also exists and A1
            // otherwise.
            WavMode = W.Info.Exist ? WavModeEnum.Wav :
                        !W1.Info.Exist ? WavModeEnum.No :
                       W2.Info.Exist ? WavModeEnum.A1A2 : WavModeEnum.A1;
        }

        public static   TransString ErrDurationDiff = "#ErrDurationDiff#{0} {1}, difference {2} (allowed {3})";

        // общий список сателлитов
        private void CollectSatelliteInfo()
        {
            SM string_builder = string.Empty;
            // len is the name length minus the extension length plus one; a 12-character Name with
            // a 4-character Ext gives 9.
            int len = Name.SafeLength() - Ext.SafeLength() + 1;
            if (IInfo.Exist)
                string_builder.Add("slm");
            if (W.Info.Exist)
                string_builder.SepLine().Add(W.TextInfo(len));
            if (W1.Info.Exist)
                string_builder.SepLine().Add(W1.TextInfo(len));
            if (W2.Info.Exist)
                string_builder.SepLine().Add(W2.TextInfo(len));
            foreach (WavInfo w in Langs)
                    string_builder.SepLine().Add(w.TextInfo(len));
            // Each wav gets its own line, while all subtitles share one line separated by two
            // spaces.
            if (Srts.Count > 0)
            {
                string_builder.SepLine();
                foreach (SrtInfo s in Srts)
                    string_builder.Add(s.TextInfo(len)) .Add("  ");
            }
            // An empty list leaves Wavs null so that Tooltip can fall through.
            Wavs = string_builder.Length > 0 ? (string) string_builder : null;
        }

        public void WavCompare(WavInfo w, TimeSpan diff)
        {
            // A track that failed to read passes on its error; otherwise a zero tolerance turns
            // the duration check off. For a 10 s file, a 9.5 s track and a 0.2 s tolerance, the
            // absolute difference of 0.5 s exceeds it and sets Error. Each failure overwrites
            // ErrorText, so after several compares only the last failing track is described.
            if (w.Error)
            {
                Error     = true;
                ErrorText = w.ErrorText;
            }
            else
            if (diff != TimeSpan.Zero)
            {
                TimeSpan wd = (Duration - w.Duration).Duration();
                if (wd > diff)
                {
                    Error     = true;
                    ErrorText = ErrDurationDiff.
                                    Format(new object[] {
                                           w.Info.Name,
                                           Timecode.MakeTime(w.Duration, 100),
                                           Timecode.MakeFade(wd, 100),
                                           Timecode.MakeFade(diff, 100)
                                           });
                }
            }
        }

        public void WavCompare(TimeSpan diff)
        {
            // WavMode No compares none of the fixed tracks, while language tracks are compared in
            // every mode.
            switch (WavMode)
            {
                case WavModeEnum.Wav:
                    WavCompare(W, diff);
                    break;
                case WavModeEnum.A1:
                    WavCompare(W1, diff);
                    break;
                case WavModeEnum.A1A2:
                    WavCompare(W1, diff);
                    WavCompare(W2, diff);
                    break;
            }
            foreach (WavInfo w in Langs)
                WavCompare(w, diff);
        }

        //--------------------------------------------------
        // проверка .airx

        public bool GetScheduleInstance()
        {
            // Only the first XML fragment is loaded. A load failure stores its message in
            // ErrorText and returns false without setting Error. A file with no instance header
            // still returns true, with both fields left null.
            ScheduleId = null;
            ScheduleName = null;
            try
            {
                List<XElement> list = XmlFragments.Load(File, 1);   //слишком много - только первый Instance
                MediaFileChecker.GetScheduleInstance(list, ref ScheduleId, ref ScheduleName);
                return true;
            }
            catch (Exception e)
            {
                ErrorText = e.Message;
            }
            return false;
        }

        public void ScheduleCompare()
        {
            TransString ts;
            // A mismatch marks the schedule with PartialError, not Error.
            if (!MediaFileChecker.CheckScheduleInstance(ScheduleId, ScheduleName, out ts))
            {
                PartialError = true;
                ErrorText = ts;
            }
        }

        //--------------------------------------------------

        public object Icon()
        {
            // Schedules have no case here and get null, unlike in FileIcon. For movies, a super
            // list wins, then language tracks, then any wav mode.
            switch (Type)
            {
                case FileTypeEnum.Picture:
                    return Icons.Picture;
                case FileTypeEnum.Sound:
                    return Icons.Wav;
                case FileTypeEnum.Movie:
                        return IsSuper ? Icons.FilmList :
                                Langs.Count > 0 ? Icons.FilmLang :
                                  WavMode != WavModeEnum.No ? Icons.FilmWav :
                                     Icons.Film;
                case FileTypeEnum.Other:
                    return Icons.Script;
            }
            return null;
        }

        public object FileIcon(bool allowalpha = false)
        {
            // Alpha icons appear only when the caller allows them and the file has alpha.
            bool alpha = HasAlpha & allowalpha;
            switch(Type)
            {
            case FileTypeEnum.Schedule:
                    return (Error || PartialError) ? Icons.G_ScriptErr : Icons.Script;
            case FileTypeEnum.Picture:
                    return alpha ? Icons.AlphaPicture : Icons.Picture;
            case FileTypeEnum.Sound:
                    return Icons.Wav;
            case FileTypeEnum.Movie:
                    // Error takes precedence over every other movie state, then partial error,
                    // super list, alpha, language tracks, wav mode and embedded audio. The _N
                    // variants are chosen when Slini reports Normalized, and a movie with none of
                    // these gets the no-wav icon.
                    return Error ? Icons.G_FilmErr :
                         PartialError ? Icons.G_FilmErrGreen :
                            IsSuper ? Icons.FilmList :
                              alpha ? Icons.AlphaFilm :
                                Langs.Count > 0 ?
                                  Slini.Normalized ? Icons.G_FilmLang_N : Icons.FilmLang :
                                WavMode != WavModeEnum.No ?
                                  Slini.Normalized ? Icons.G_FilmWav_N : Icons.FilmWav :
                              HasAudio ?
                                  Slini.Normalized ? Icons.G_Film_N : Icons.Film :
                              Icons.G_FilmNoWav;
            case FileTypeEnum.Other:
                   // .clc files always get the time icon, whatever their error state.
                   return
                        Ext == ".clc" ? Icons.Time :
                           Error ? Icons.G_TScriptErr :
                             PartialError ? Icons.G_TScriptErrGreen : Icons.G_TScript;
            }
            return null;
        }

        public string TypeStr()
        {
            switch (Type)
            {
                case FileTypeEnum.Schedule:
                    return "shedule";
                case FileTypeEnum.Picture:
                    return HasAlpha ? "titlePicture" : "picture";
                case FileTypeEnum.Movie:
                    return HasAlpha ? "titleMovie" : "movie";
                case FileTypeEnum.Sound:
                    return "sound";
                case FileTypeEnum.Other:
                    // Every file of kind Other that is not .spt reports titleObject.
                    return Ext == ".spt" ? "titleScript" : "titleObject";
            }
            return null;
        }

        public FilterList   TypeFilterList()
        {
            switch (Type)
            {
                case FileTypeEnum.Schedule:
                    return OnAirFileTypes.Instance.Schedules;
                case FileTypeEnum.Picture:
                    return OnAirFileTypes.Instance.Images;
                case FileTypeEnum.Movie:
                    return OnAirFileTypes.Instance.Movies;
                case FileTypeEnum.Sound:
                    return OnAirFileTypes.Instance.Sounds;
            }
            // Other returns null because it has no filter list here.
            return null;
        }

        public string       Tooltip
        {
            // An error text hides the super list, which in turn hides the satellite list.
            get { return ErrorText ?? List ?? Wavs; }
        }

        public IEnumerable<string> ExTooltip()
        {
            // Tooltip is null when none of its three texts was gathered.
            yield return  Tooltip;
            yield return  Slini.InfoTip();
            yield return  Slini.DefInfoTip();
        }
    }
}
