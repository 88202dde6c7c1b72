/*
 * Loads media clips and playlists from one of two asset sources, chosen by the profile's MamType:
 * a SQL Server database read directly, or a Metus service reached through a WCF BasicHttpBinding
 * client. GetClips and GetPlayLists are the public entry points. For Metus they read a folder id
 * and a subfolder flag from the XML Filter, call MetusConnect to prepare the client and session
 * id, and then walk the bins recursively. GetInfo builds each clip from metadata fields and
 * converts timecodes to seconds through Time2Double, and playlists become movie command lines. The
 * client, binding, project info and session id live in fields and are reused between calls, and
 * ShowSettingsForm edits Filter with the form that matches the profile type.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.ServiceModel;

using System.Xml;
using MetusLibraryAPI.MetusAPI;

namespace SylaFen
{
    public class SylaFenFolder : ISylaFenFolder
    {
        /// <summary>
        /// Профиль соединения
        /// </summary>
        public MamInfo Mam { get; set; }
        /// <summary>
        /// Фильтр коллекции
        /// </summary>
        public string Filter { get; set; }

        //Данные для подключения к Metus
        private string sessionID = "";
        /// <summary>
        /// Filled by MetusConnect with the server, credentials and matching project; an empty
        /// Server here is one of the conditions that makes MetusConnect build a new client.
        /// </summary>
        private ProjectInfo prjInfo = new ProjectInfo();
        /// <summary>
        /// Built once in the constructor and shared by every client that MetusConnect creates.
        /// </summary>
        private BasicHttpBinding bnd;
        /// <summary>
        /// Stays null until the first MetusConnect call, so Metus helpers must only run after it.
        /// </summary>
        private MetusServiceClient msc;

        public SylaFenFolder(MamInfo Mam)
        {
            this.Mam = Mam;
            this.bnd = new BasicHttpBinding();
            // Sets the largest reply the client will accept, which bounds the size of object lists
            // and metadata arrays the service can return.
            this.bnd.MaxReceivedMessageSize = 6553500;
        }
        /// <summary>
        /// Создает через System.Data.SqlClient подключение и SqlCommand для выполнения sql-команд
        /// В выполняемой команде используются введенный в настройках (свойство Filter) sqlфильтр
        /// и функция БД dbo.id2path
        /// Для Metus фильтр задается в виде XML с атрибутами Folder и WithSubfolders
        /// </summary>
        /// <returns>Коллекция клипов на основе Filter</returns>
        public ClipCollection GetClips()
        {
            // Returned as-is when Mam is null or its type matches neither branch, so callers get
            // an empty collection, not null.
            ClipCollection list = new ClipCollection();
            if (Mam != null)
            {
                if (Mam.MamType == MamTypes.ZenleLor)
                {
                    using (SqlConnection conn = new SqlConnection(Mam.ConnectionString))
                    {
                        conn.Open();
                        using (SqlCommand cmd = conn.CreateCommand())
                        {
                            // Filter is appended after AND exactly as entered, so it must be a
                            // valid WHERE condition over Clip columns; virtual rows are always
                            // excluded, and the path column comes from dbo.id2path for each row.
                            cmd.CommandText =
                                "SELECT *, dbo.id2path(id) AS 'path' FROM Clip WHERE virtual=0" +
                                    (string.IsNullOrEmpty(this.Filter) ? "" : " AND " + this.Filter);
                            SqlDataReader rd = cmd.ExecuteReader();
                            while (rd.Read())
                            {
                                Clip clip = new Clip();
                                clip.Name = rd["Name"].ToString();
                                clip.SrcFileName = rd["FileName"].ToString() + rd["ext"].ToString();
                                // Leading backslashes, spaces and tabs are trimmed so Path.Combine
                                // does not treat the stored path as rooted and discard the storage
                                // root; e.g. PathToStorage "D:\mam", path "\a\b", ext ".mxf" gives
                                // "D:\mam\video\a\b.mxf".
                                clip.PathToFile = Path.Combine(
                                    Path.Combine(Mam.PathToStorage, "video"),
                                    rd["path"].ToString().TrimStart("\\ \t".ToCharArray())) +
                                    rd["ext"].ToString();
                                // Each field is cast in its own try, so a NULL or differently
                                // typed column zeroes only that field while the row is still
                                // added.
                                try
                                {
                                    clip.FrameRate = (double)rd["vfps"];
                                }
                                catch
                                {
                                    clip.FrameRate = 0;
                                }
                                try
                                {
                                    // The stored value is divided by 1000, so 90500 becomes 90.5.
                                    clip.MarkIn = (long)rd["MarkIn"] / 1000d;
                                }
                                catch
                                {
                                    clip.MarkIn = 0;
                                }
                                try
                                {
                                    clip.MarkOut = (long)rd["MarkOut"] / 1000d;
                                }
                                catch
                                {
                                    clip.MarkOut = 0;
                                }
                                try
                                {
                                    clip.Duration = (long)rd["Duration"] / 1000d;
                                }
                                catch
                                {
                                    clip.Duration = 0;
                                }
                                list.Add(clip);
                            }
                        }
                    }
                }
                else if (Mam.MamType == MamTypes.Metus)
                {
                    // Connects first so the client and session id exist before the recursive walk.
                    MetusConnect();
                    // Folder 0 with subfolders on is used when Filter is null, not XML, or lacks
                    // the attributes; the outer try absorbs LoadXml failures, and the inner ones
                    // let one attribute survive when the other is missing or not a number. E.g.
                    // <Filter Folder="12" WithSubfolders="False"/> gives folder 12 with no
                    // recursion.
                    int Folder = 0;
                    bool WithSubFolders = true;
                    try
                    {
                        XmlDocument xml = new XmlDocument();
                        xml.LoadXml(Filter);
                        try
                        {
                            Folder = Convert.ToInt32(xml["Filter"].Attributes["Folder"].Value);
                        }
                        catch { }
                        try
                        {
                            // Any present value other than "True" (any case) gives false; only a
                            // missing attribute leaves true.
                            WithSubFolders =
                                xml["Filter"].Attributes["WithSubfolders"].Value.Equals("True", StringComparison.CurrentCultureIgnoreCase);
                        }
                        catch { }
                    }
                    catch { }

                    this.GetClipsFromMetus(Folder, list, WithSubFolders);
                }
            }
            return list;
        }
        /// <summary>
        /// Получает плейлисты из Metus. Фильтр задается в виде XML с атрибутами Folder и WithSubfolders.
        /// Для каждого плейлиста формируются команды на основе входящих в него клипов.
        /// </summary>
        /// <returns>Коллекция плейлистов на основе Filter</returns>
        public PlayListCollection GetPlayLists()
        {
            PlayListCollection list = new PlayListCollection();
            if (Mam != null)
            {
                if (Mam.MamType == MamTypes.Metus)
                {
                    MetusConnect();
                    int Folder = 0;
                    bool WithSubFolders = true;
                    try
                    {
                        XmlDocument xml = new XmlDocument();
                        xml.LoadXml(Filter);
                        try
                        {
                            Folder = Convert.ToInt32(xml["Filter"].Attributes["Folder"].Value);
                        }
                        catch { }
                        try
                        {
                            WithSubFolders =
                                xml["Filter"].Attributes["WithSubfolders"].Value.Equals("True", StringComparison.CurrentCultureIgnoreCase);
                        }
                        catch { }
                    }
                    catch { }

                    this.GetPlayListsFromMetus(Folder, list, WithSubFolders);
                }
            }
            return list;
        }
        /// <summary>
        /// Подключается к Metus с параметрами профиля Mam и получает идентификатор сессии
        /// </summary>
        private void MetusConnect()
        {
            // A new client is made only when none exists, the project info has no server, or there
            // is no session id; the project lookup and Connect below run on every call, so each
            // call gets a new session id.
            if (this.msc == null || string.IsNullOrEmpty(this.prjInfo.Server) || this.sessionID == "")
            {
                this.msc = new MetusServiceClient(
                    this.bnd,
                    new EndpointAddress("http://" + this.Mam.Server +
                        (this.Mam.Server.Contains(":") ? "" : ":8191") + "/MetusService"));
            }
            
                Project[] prjs = this.msc.GetProjects();
                this.prjInfo.Server = this.Mam.Server;

                this.prjInfo.UserName = this.Mam.User;
                this.prjInfo.Password = this.Mam.Password;
                for (int i = 0; i < prjs.Length; i++)
                {
                    // PathToStorage holds the project GUID for Metus profiles; the first match
                    // wins, and with no match MAMProject keeps its earlier value.
                    if (prjs[i].GUID == this.Mam.PathToStorage)
                    {
                        this.prjInfo.MAMProject = prjs[i];
                        break;
                    }
                }
                // Every later service call in this class passes this session id.
                this.sessionID = this.msc.Connect(this.Mam.PathToStorage, this.Mam.User, this.Mam.Password);
            
        }
        /// <summary>
        /// Depth-first walk from ObjectID that descends into bins only when WithSubFolder is true;
        /// videos are added through GetInfo in the order met, and other object types are ignored.
        /// </summary>
        private void GetClipsFromMetus(int ObjectID, ClipCollection Clips, bool WithSubFolder)
        {
            MLObject[] objs = this.msc.GetChildObjects(this.sessionID, ObjectID);
            foreach (MLObject i in objs)
            {
                if ((i.Type == ObjectType.Bin) && (WithSubFolder))
                {
                    this.GetClipsFromMetus(i.ObjectID, Clips, WithSubFolder);
                }
                if (i.Type == ObjectType.Video)
                {
                    Clips.Add(this.GetInfo(i.ObjectID));
                }
            }

        }
        /// <summary>
        /// Получение информации о клипе объекта по его id и возврщение в виде экземпляра Clip
        /// </summary>
        /// <param name="ObjectID">ID объекта</param>
        /// <returns>Новый экземпляр Clip</returns>
        private Clip GetInfo(int ObjectID)
        {
            Clip clip = new Clip();
            // Metadata is fetched once, and the frame rate is found in a separate first pass
            // because the timecode fields need it whatever their position in the array; without it
            // FrameRate keeps the value a new Clip holds.
            MLMetadata[] md = this.msc.GetMetadata(this.sessionID, ObjectID, 0);
            for (int j = 0; j < md.Length; j++)
            {
                if (md[j].FieldName.Equals("Video Frame Rate", StringComparison.CurrentCultureIgnoreCase))
                {
                    // Invariant culture makes "25.00" parse the same under any system locale; this
                    // match ignores case, unlike the exact switch below.
                    clip.FrameRate = Convert.ToDouble(md[j].Value, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                }
            }

            for (int j = 0; j < md.Length; j++)
            {
                switch (md[j].FieldName)
                {

                    case "Computer Name":
                        break;
                    case "Name":
                        // The Metus name serves as both the display name and the source file name.
                        clip.Name = clip.SrcFileName = md[j].Value;
                        break;
                    case "File Path":
                        clip.PathToFile = md[j].Value;
                        break;
                    case "Mark In":
                        clip.MarkIn = this.Time2Double(md[j].Value, clip.FrameRate);
                        break;
                    case "Mark Out":
                        clip.MarkOut = this.Time2Double(md[j].Value, clip.FrameRate);
                        break;
                    case "Duration":
                        clip.Duration = this.Time2Double(md[j].Value, clip.FrameRate);
                        break;
                }
            }
            return clip;
        }
        /// <summary>
        /// Преобразует строку с таймкодом в секунды
        /// </summary>
        /// <param name="time">Таймкод</param>
        /// <param name="FrameRate">Кол-во кадров в секунду</param>
        /// <returns>Количество секунд</returns>
        private double Time2Double(string time, double FrameRate)
        {
            Double d = 0;
            // Splits on colons and dots, so hh:mm:ss:ff and hh:mm:ss.ff both work; anything other
            // than four parts, or a non-numeric part, returns 0. E.g. "00:01:30:12" at 25 fps
            // gives 60 + 30 + 12/25 = 90.48.
            string[] a = time.Split(":.".ToCharArray());
            Int32[] nums = new Int32[4];
            if (a.Length == 4)
            {
                try
                {
                    for (int i = 0; i < 4; i++)
                    {
                        nums[i] = Convert.ToInt32(a[i]);
                    }
                    d = nums[0] * 3600 + nums[1] * 60 + nums[2] + nums[3] / FrameRate;
                }
                catch
                {
                }
            }
            return d;
        }

        /// <summary>
        /// Same walk as GetClipsFromMetus but collecting playlists, each with its name, id and
        /// command text built from its items.
        /// </summary>
        private void GetPlayListsFromMetus(int ObjectID, PlayListCollection Playlists, bool WithSubFolder)
        {
            MLObject[] objs = this.msc.GetChildObjects(this.sessionID, ObjectID);
            foreach (MLObject i in objs)
            {
                if ((i.Type == ObjectType.Bin) && (WithSubFolder))
                {
                    this.GetPlayListsFromMetus(i.ObjectID, Playlists, WithSubFolder);
                }
                if (i.Type == ObjectType.Playlist)
                {
                    PlayList pl = new PlayList();
                    pl.Name = i.Name;
                    pl.Commands = GetScheduleFromPlayList(i.ObjectID);
                    pl.PlayListID = i.ObjectID;
                    Playlists.Add(pl);
                }
            }
        }
        /// <summary>
        /// Формирует команды на основе данных о плейлисте полученного из Metus
        /// </summary>
        /// <param name="PlayListID">ID плейлиста</param>
        /// <returns>Команды</returns>
        private string GetScheduleFromPlayList(int PlayListID)
        {
            // Reconnects for each playlist, so the item fetch runs with a fresh session id.
            this.MetusConnect();
            string res = "";
            MLPlaylistItem[] videos = this.msc.GetPlaylist(this.sessionID, PlayListID);
            // Only video items with a non-zero id become commands; other items are skipped.
            for (int j = 0; j < videos.Length; j++)
                if (videos[j].ObjectType == ObjectType.Video && videos[j].ObjectID != 0)
                {
                    Clip c = this.GetInfo(videos[j].ObjectID);
                    // In и Out - таймкоды меток клипа; команда берёт markin и длину (duration) как
                    // "чч:мм:сс.сс", а markin - только при actual_duration_from_file="0"
                    TimeSpan markIn = TimeSpan.FromSeconds(this.Time2Double(videos[j].In, c.FrameRate));
                    // Length is Out minus In; e.g. In "00:00:10:00" and Out "00:00:25:12" at 25
                    // fps give markin 00:00:10.00 and duration 00:00:15.48.
                    TimeSpan length = TimeSpan.FromSeconds(this.Time2Double(videos[j].Out, c.FrameRate)) - markIn;
                    // One command line per item, ending in CRLF; the ff specifier writes
                    // hundredths of a second.
                    res +=
                        string.Format("<movie file=\"{0}\" markin=\"{1:hh\\:mm\\:ss\\.ff}\" duration=\"{2:hh\\:mm\\:ss\\.ff}\" actual_duration_from_file=\"0\" title=\"{3}\" />\r\n",
                        c.PathToFile, markIn, length, c.Name);
                }
            return res;
        }

        /// <summary>
        /// Does nothing; the client and session fields are left as they are.
        /// </summary>
        public void Close()
        {
            
        }
        /// <summary>
        /// Отображает Windows.Form для выбора фильтра
        /// </summary>
        /// <param name="Owner">Дескриптор окна-владельца</param>
        public void ShowSettingsForm(IntPtr Owner)
        {
            // The settings form is chosen by profile type, and Filter changes only when the dialog
            // returns OK, so Cancel keeps the previous filter.
            if (this.Mam.MamType == MamTypes.ZenleLor)
            {
                OfcFltr of = new OfcFltr(this.Filter,this.Mam);
                if (of.ShowDialog(System.Windows.Forms.Control.FromHandle(Owner)) == System.Windows.Forms.DialogResult.OK)
                {
                    this.Filter = of.Filter;
                }
            }
            else if (this.Mam.MamType == MamTypes.Metus)
            {
                MetusFlt mf = new MetusFlt(this.Filter,this.Mam);
                if (mf.ShowDialog(System.Windows.Forms.Control.FromHandle(Owner)) == System.Windows.Forms.DialogResult.OK)
                {
                    this.Filter = mf.Filter;
                }
            }
        }

    }
}
