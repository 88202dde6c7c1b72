/*
 * Defines the data model for MAM connection profiles, clips and playlists, plus list types backed
 * by plain arrays that grow or shrink through Array.Resize on each insert and physical removal.
 * ServerList loads profiles from the registry subkeys under SylaFen\Connects, where each subkey
 * name is a profile ID and the user name and password pass through Simple3Des. Save writes the
 * profiles back. Each MamInfo carries a flag State that the code keeps up to date: its setters add
 * Edited, Add and Insert set New for a record without an ID, and RemoveAt marks saved records
 * Deleted. Save acts on these flags, then clears them or purges the record. ClipCollection and
 * PlayListCollection are plain lists whose Add skips items already present by Equals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using MetusLibraryAPI.MetusAPI;

namespace SylaFen
{
    /// <summary>
    /// Groups a server name, a Metus API Project and a user name and password; it has no logic of
    /// its own.
    /// </summary>
    public class ProjectInfo
    {
        public string Server{ get; set; }
        public Project MAMProject{ get; set; }
        public string UserName{ get; set; }
        public string Password{get; set; }

    }        
    /// <summary>
    /// Класс описывающий клип (файл видео)
    /// </summary>
    public class Clip : IComparable
    {
        /// <summary>
        /// Имя клипа (видеофайла) в системе MAM
        /// </summary>
        public string Name;
        /// <summary>
        /// Имя файла
        /// </summary>
        public string SrcFileName;
        /// <summary>
        /// Путь к файлу
        /// </summary>
        public string PathToFile;
        /// <summary>
        /// кадров в секунду
        /// </summary>
        public double FrameRate;
        /// <summary>
        /// Начало клипа (от начала файла) в секундах
        /// </summary>
        public double MarkIn;
        /// <summary>
        /// Конец клипа (от начала файла) в секундах
        /// </summary>
        public double MarkOut;
        /// <summary>
        /// длительность клипа в секундах
        /// </summary>
        public double Duration;
        /// <summary>
        /// Идентичен ли Object с Clip по значениям Name, SrcFileName и PathToFile
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Matches only an object whose runtime type is exactly Clip, so a subclass instance
            // never compares equal. Name is compared ignoring case, while SrcFileName and
            // PathToFile must also match in case, under the current culture. ClipCollection's Add,
            // Contains, IndexOf and Remove all rely on this test.
            return obj.GetType().Equals(typeof(Clip)) &&
                ((Clip)obj).Name.Equals(this.Name, StringComparison.CurrentCultureIgnoreCase) &&
                ((Clip)obj).SrcFileName.Equals(this.SrcFileName, StringComparison.CurrentCulture) &&
                ((Clip)obj).PathToFile.Equals(this.PathToFile, StringComparison.CurrentCulture);
        }
        /// <summary>
        /// Orders clips by Name with culture-sensitive String.CompareTo, so sorting clips sorts
        /// them by name. A null argument or any type other than Clip raises ArgumentException.
        /// </summary>
        public int CompareTo(Object obj)
        {
            if (obj == null || !obj.GetType().Equals(typeof(Clip)))
            {
                throw new ArgumentException();
            }
            return (this.Name.CompareTo(((Clip)obj).Name));
        }
        public override string ToString()
        {
            return this.Name;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
    /// <summary>
    /// Класс описывающий плейлист
    /// 
    /// </summary>
    public class PlayList : IComparable
    {
        /// <summary>
        /// имя плейлиста
        /// </summary>
        public string Name;
        /// <summary>
        /// команды GYD плейлиста
        /// </summary>
        public string Commands;
        /// <summary>
        /// ID плейлиста для внутренних целей
        /// </summary>
        public int PlayListID;
        /// <summary>
        /// Идентичен ли Object с PlayList по значению PlayListID
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Two playlists are equal when both are exactly PlayList and share PlayListID. Name
            // and Commands are not compared, so PlayListCollection.Add rejects a second playlist
            // with the same ID even if its name differs.
            return (obj.GetType().Equals(typeof(PlayList)) && ((PlayList)obj).PlayListID == this.PlayListID);
        }
        /// <summary>
        /// Sorts by Name, not by PlayListID, so two playlists can sort as equal while Equals says
        /// they differ, or the other way round.
        /// </summary>
        public int CompareTo(Object obj)
        {
            if (obj == null || !obj.GetType().Equals(typeof(PlayList)))
            {
                throw new ArgumentException();
            }
            return (this.Name.CompareTo(((PlayList)obj).Name));
        }
        public override string ToString()
        {
            return this.Name;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
    
    /// <summary>
    /// описывает информацию о подключении к mam серверу
    /// </summary>
    public class MamInfo : IComparable
    {
        /// <summary>
        /// _id and _mamtype are write-once through their properties; the other backing fields can
        /// change freely until the record is marked Deleted.
        /// </summary>
        private Int32 _id;
        private MamTypes _mamtype;
        private String _name;
        private String _server;
        private String _database;
        private String _user;
        private String _password;
        private String _path;
        /// <summary>
        /// _mrs holds the record's flag state. The setters below read it to refuse changes after
        /// deletion and OR Edited into it.
        /// </summary>
        private MamRecordSatate _mrs;

        /// <summary>
        /// Starts as an unsaved, unedited record: ID 0 and MamType Unknown leave both write-once
        /// properties open, and State is Normal. _path is not set here, so PathToStorage reads null
        /// until it is assigned.
        /// </summary>
        public MamInfo()
        {
            this._id = 0;
            this._mamtype = MamTypes.Unknown;
            this._name = "";
            this._server = "";
            this._database = "";
            this._user = "";
            this._password = "";
            this._mrs = MamRecordSatate.Normal;
        }
        /// <summary>
        /// Возвращает или задает номер профиля
        /// </summary>
        public Int32 ID
        {
            get{ return this._id; }
            set
            {
                // The ID can be set only while it is still 0 and the record is not Deleted; later
                // writes are silently ignored. ServerList.Add relies on this: it always assigns
                // FreeID, and that assignment takes effect only for a record that has no ID yet.
                if (this._id == 0 && (this.State & MamRecordSatate.Deleted)!= MamRecordSatate.Deleted)
                    {
                        this._id = value;
                    }
            }
        }
        /// <summary>
        /// Возвращает или задает тип профиля
        /// </summary>
        public MamTypes MamType
        {
            get { return this._mamtype; }
            set
            {
                // Like ID, the type is set once: only a record whose type is still Unknown and not
                // Deleted accepts a value. Setting it does not mark the record Edited. A type left
                // Unknown makes ServerList.Save turn a New or Edited record into Deleted instead
                // of writing it.
                if (this._mamtype == MamTypes.Unknown && (this.State & MamRecordSatate.Deleted) != MamRecordSatate.Deleted)
                {
                    this._mamtype = value;
                }
            }
        }
        /// <summary>
        /// Возвращает или задает имя профиля
        /// </summary>
        public String MamName
        {
            get { return this._name; }
            set
            {
                // Each editable setter below follows this pattern: a Deleted record ignores the
                // write, otherwise the value is stored and Edited is ORed into State so that
                // ServerList.Save writes the record back.
                if ((this.State & MamRecordSatate.Deleted) != MamRecordSatate.Deleted)
                {
                    this._name = value;
                    this.State |= MamRecordSatate.Edited;
                }
            }
        }
        /// <summary>
        /// Возвращает или задает адрес или имя сервера (без порта)
        /// </summary>
        public String Server
        {
            get { return this._server; }
            set
            {
                if ((this.State & MamRecordSatate.Deleted) != MamRecordSatate.Deleted)
                {
                    this._server = value;
                    this.State |= MamRecordSatate.Edited;
                }
            }
        }
        /// <summary>
        /// Возвращает или задает путь к локальному хранилищу файлов
        /// </summary>
        public String PathToStorage
        {
            get { return this._path; }
            set
            {
                if ((this.State & MamRecordSatate.Deleted) != MamRecordSatate.Deleted)
                {
                    this._path = value;
                    this.State |= MamRecordSatate.Edited;
                }
            }
        }
        /// <summary>
        /// лиоо VideoBase - название базы (для MSSQL), либо Project (для Metus) для подключения к БД
        /// </summary>
        public String Database
        {
            get { return this._database; }
            set
            {
                if ((this.State & MamRecordSatate.Deleted) != MamRecordSatate.Deleted)
                {
                    this._database = value;
                    this.State |= MamRecordSatate.Edited;
                }
            }
        }
        /// <summary>
        /// Возвращает или задает имя пользователя
        /// </summary>
        public String User
        {
            get { return this._user; }
            set
            {
                if ((this.State & MamRecordSatate.Deleted) != MamRecordSatate.Deleted)
                {
                    this._user = value;
                    this.State |= MamRecordSatate.Edited;
                }
            }
        }
        /// <summary>
        /// Возвращает или задает пароль пользователя
        /// </summary>
        public String Password
        {
            get { return this._password; }
            set
            {
                if ((this.State & MamRecordSatate.Deleted) != MamRecordSatate.Deleted)
                {
                    this._password = value;
                    this.State |= MamRecordSatate.Edited;
                }
            }
        }
        /// <summary>
        /// Возвращает или задает статус записи профиля
        /// </summary>
        public MamRecordSatate State
        {
            // State is assigned without checks, so it can clear Deleted or any other flag.
            // ServerList.Load uses this to reset a freshly read record to Normal after its setters
            // have marked it Edited.
            get { return this._mrs; }
            set { _mrs = value; }
        }
        /// <summary>
        /// Строка подключения к БД (только для MSSQL)
        /// </summary>
        public string ConnectionString
        {
            get
            {
                // Only a ZenleLor profile yields a connection string, built as an MSSQL Data
                // Source/Initial Catalog string from Server, Database, User and Password; any
                // other type returns the empty string.
                if (this.MamType != MamTypes.ZenleLor) return "";
                return String.Format("Data Source={0};Initial Catalog={1};User ID={2};Password={3}",
                    this.Server, this.Database, this.User, this.Password);
            }
        }
        public override bool Equals(object obj)
        {
            // Profiles are equal when both are exactly MamInfo with the same MamType and the same
            // Server, Database and User, ignoring case. MamName, Password, PathToStorage, ID and
            // State are not compared, so ServerList.IndexOf and Remove find the first profile that
            // points at the same server, database and user.
            return
                obj.GetType().Equals(typeof(MamInfo)) &&
                ((MamInfo)obj).MamType == this.MamType &&
                ((MamInfo)obj).Server.Equals(this.Server, StringComparison.CurrentCultureIgnoreCase) &&
                ((MamInfo)obj).Database.Equals(this.Database, StringComparison.CurrentCultureIgnoreCase) &&
                ((MamInfo)obj).User.Equals(this.User, StringComparison.CurrentCultureIgnoreCase);
        }
        /// <summary>
        /// Sorts profiles by their display name MamName; a null or non-MamInfo argument raises
        /// ArgumentException.
        /// </summary>
        public int CompareTo(Object obj)
        {
            if (obj == null || !obj.GetType().Equals(typeof(MamInfo)))
            {
                throw new ArgumentException();
            }
            return (this.MamName.CompareTo(((MamInfo)obj).MamName));
        }
        public override string ToString()
        {
            return this.MamName;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
    /// <summary>
    /// Описывает коллекцию профилей
    /// </summary>
    public class ServerList : IList<MamInfo>
    {
        /// <summary>
        /// _srv is the backing array. Records marked Deleted stay in it, and are counted, until
        /// Save purges them.
        /// </summary>
        private MamInfo[] _srv = new MamInfo[0];
        /// <summary>
        /// maxID is the highest ID the list has seen. GetNewMamInfo increments it, and Save writes
        /// it to the registry as Num.
        /// </summary>
        private int maxID = 0;
        /// <summary>
        /// Считывает список профилей из реестра
        /// </summary>
        public void Load()
        {
            // Load starts from an empty list and maxID 0 each time, so repeated calls do not
            // duplicate profiles.
            this.Clear();
            Simple3Des cr = new Simple3Des();
            HKEY_LOCAL_MACHINE rm = new HKEY_LOCAL_MACHINE();
            rm.Create("SylaFen\\Connects");
            // Each subkey under SylaFen\Connects is one profile, named by its numeric ID.
            string[] keys = rm.GetSubKeys();
            foreach (string k in keys)
            {
                rm.Open(@"SylaFen\Connects\" + k);
                MamInfo mi = new MamInfo();

                // A numeric subkey name such as 7 sets ID 7 and raises maxID to at least 7. A name
                // that is not a number leaves the ID at 0, so Add below treats the record as new
                // and gives it FreeID.
                try { mi.ID = Convert.ToInt32(k); this.maxID = (this.maxID > mi.ID) ? this.maxID : mi.ID; }
                catch { mi.ID = 0; }

                mi.MamName = rm.GetStringValue("Name", "");

                // The DWORD is cast to MamTypes. A read or conversion failure leaves the type
                // Unknown, which makes Save drop the record if it is later marked New or Edited.
                try { mi.MamType = (MamTypes)(uint)rm.GetDWORDValue("MAMType", 0); }
                catch { mi.MamType = MamTypes.Unknown; }

                mi.Server = rm.GetStringValue("Server", "");
                mi.Database = rm.GetStringValue("Database", "");
                mi.PathToStorage=rm.GetStringValue("PathToStorage","");

                // User and Password are stored encrypted through Simple3Des; a value that cannot
                // be decoded or decrypted becomes empty.
                try { mi.User = cr.DecryptData(rm.GetStringValue("User", "")); }
                catch { mi.User = ""; }

                try { mi.Password = cr.DecryptData(rm.GetStringValue("Password", "")); }
                catch { mi.Password = ""; }
                // Add must come before the State reset. The setters above flagged the record
                // Edited, and Add flags it New when its ID is still 0; setting Normal afterwards
                // keeps the next Save from rewriting a profile that was only loaded.
                this.Add(mi);
                mi.State = MamRecordSatate.Normal;
                rm.Close();
            }
        }
        /// <summary>
        /// Возвращает доступный ID
        /// </summary>
        public int FreeID
        {
            get
            {
                // Returns the smallest positive ID that no record in _srv uses, scanning from 1
                // upward and skipping null slots; for IDs 1, 2 and 4 it returns 3. Null slots
                // matter because Add reads FreeID after enlarging the array and before filling the
                // new last slot.
                Int32 i = 0;
                bool b = false;
                if (this._srv == null) i = 1; else
                do
                {
                    i++;
                    b = false;
                    for (int j = 0; j < this._srv.Length; j++)
                    {
                        if (this._srv[j] != null && this._srv[j].ID == i)
                        {
                            b = true;
                            break;
                        }
                    }
                } while (b);
                return i;
            }
        }
        /// <summary>
        /// Сохраняет изменения в реестре.
        /// </summary>
        public void Save()
        {
            Simple3Des cr = new Simple3Des();
            HKEY_LOCAL_MACHINE rm = new HKEY_LOCAL_MACHINE();
            // Each record is handled by its flags. A New or Edited record with a known type is
            // written under Connects\{ID} and loses those flags; one whose type is Unknown becomes
            // Deleted; a Deleted record has its registry key removed.
            for (int i = 0; i < this._srv.Length; i++)
            {
                if (((this._srv[i].State & MamRecordSatate.New) == MamRecordSatate.New) ||
                 (((this._srv[i].State & MamRecordSatate.Edited) == MamRecordSatate.Edited)))
                {

                    if (this._srv[i].MamType != MamTypes.Unknown)
                    {
                        rm.Create(String.Format(@"SylaFen\Connects\{0}", this._srv[i].ID));
                        rm.SetValue("Name", this._srv[i].MamName, Microsoft.Win32.RegistryValueKind.String);
                        rm.SetValue("MAMType", (int)this._srv[i].MamType, Microsoft.Win32.RegistryValueKind.DWord);
                        rm.SetValue("Server", this._srv[i].Server, Microsoft.Win32.RegistryValueKind.String);
                        rm.SetValue("Database", this._srv[i].Database, Microsoft.Win32.RegistryValueKind.String);
                        rm.SetValue("PathToStorage", this._srv[i].PathToStorage, Microsoft.Win32.RegistryValueKind.String);
                        // User and Password are written through Simple3Des.EncryptData, matching
                        // the DecryptData calls in Load.
                        rm.SetValue("User", cr.EncryptData(this._srv[i].User), Microsoft.Win32.RegistryValueKind.String);
                        rm.SetValue("Password", cr.EncryptData(this._srv[i].Password), Microsoft.Win32.RegistryValueKind.String);
                        rm.Flush();
                        rm.Close();
                    }
                    else
                    {
                        // State becomes exactly Deleted, which the final pass removes from the
                        // list. The continue skips the registry deletion below for this record in
                        // this call.
                        this._srv[i].State = MamRecordSatate.Deleted;
                        continue;
                    }
                    // Clearing New and Edited means a second Save without further edits writes
                    // nothing for this record.
                    this._srv[i].State = this._srv[i].State & ~(MamRecordSatate.New | MamRecordSatate.Edited);
                }
                if ((this._srv[i].State & MamRecordSatate.Deleted) == MamRecordSatate.Deleted)
                {
                    // Deletion opens the parent key and removes the ID subkey with everything
                    // under it. Any exception is swallowed, so the remaining records are still
                    // processed.
                    try
                    {
                        rm.Open(@"SylaFen\Connects");
                        rm.RecurseDeleteKey(this._srv[i].ID.ToString());
                        rm.Flush();
                        rm.Close();
                    }
                    catch { }
                }
            }
            rm.Create(@"SylaFen\Connects");
            // Num records maxID, the highest ID the list has seen, not the number of profiles.
            rm.SetValue("Num", this.maxID, Microsoft.Win32.RegistryValueKind.DWord);
            rm.Flush();
            rm.Close();
            // Runs backward so that RemoveAt, which shifts later records left, does not skip any.
            // Only records whose State is exactly Deleted are removed, and that state makes
            // RemoveAt drop them from the array.
            for (int i = this._srv.Length - 1; i >= 0; i--)
            {
                if (this._srv[i].State == MamRecordSatate.Deleted)
                {
                    this.RemoveAt(i);
                }
            }
        }
        /// <summary>
        /// Создает новый экземпляр класса MamInfo с ID = maxID+1
        /// </summary>
        public MamInfo GetNewMamInfo()
        {
            // Creates a profile already flagged New with ID ++maxID, but does not add it, so each
            // call uses up an ID even if the result is discarded. Passing the result to Add keeps
            // that ID and the New flag, because the ID is no longer 0.
            MamInfo mi = new MamInfo();
            mi.State=MamRecordSatate.New;
            mi.ID=++this.maxID;
            return mi;
        }
        #region IList<MamInfo> Members

        /// <summary>
        /// Returns the index of the first record equal under MamInfo.Equals, or -1. Records marked
        /// Deleted are still searched.
        /// </summary>
        public int IndexOf(MamInfo item)
        {
            int i = -1;
            for (int j = 0; j < this._srv.Length; j++)
            {
                if (this._srv[j].Equals(item))
                {
                    i = j;
                    break;
                }
            }
            return i;
        }

        public void Insert(int index, MamInfo item)
        {
            // The index may equal Count to append at the end; anything outside 0..Count raises
            // IndexOutOfRangeException.
            if(index<0||index>this._srv.Length)
                throw new IndexOutOfRangeException();
            Array.Resize<MamInfo>(ref this._srv, this._srv.Length + 1);
            // Shifts from the end toward index so that no slot is overwritten before it has moved.
            for (int i = this._srv.Length - 1; i > index; i--)
            {
                this._srv[i] = this._srv[i - 1];
            }
            this._srv[index] = item;
            // A record without an ID is flagged New and given the lowest free ID. A record that
            // already has one is inserted with its ID and State unchanged, and maxID is not
            // updated for it.
            if (this._srv[index].ID == 0)
            {
                this._srv[index].State = MamRecordSatate.New;
                this._srv[index].ID = this.FreeID;
                this.maxID = (this.maxID > this._srv[index].ID) ? this.maxID : this._srv[index].ID;
            }
        }

        public void RemoveAt(int index)
        {
            if (index >= 0 && index < this._srv.Length)
            {
                // A record in exactly the New or Deleted state is removed from the array at once,
                // with later records shifted left. Any other record, including Normal or
                // New|Edited ones, is only marked Deleted so that Save can remove its registry key
                // first. For a saved record, the first call marks it and a second call removes it.
                if (_srv[index].State == MamRecordSatate.Deleted || _srv[index].State == MamRecordSatate.New)
                {
                    for (int i = index + 1; i < this._srv.Length; i++)
                    {
                        this._srv[i - 1] = this._srv[i];
                    }
                    Array.Resize<MamInfo>(ref this._srv, this._srv.Length - 1);
                }
                else
                {
                    this._srv[index].State = MamRecordSatate.Deleted;
                }
            }
            else throw new IndexOutOfRangeException();
        }

        public MamInfo this[int index]
        {
            get
            {
                return this._srv[index];
            }
            // The setter replaces the slot as it is, without assigning an ID or touching State or
            // maxID.
            set
            {
                this._srv[index] = value;
            }
        }

        #endregion

        #region ICollection<MamInfo> Members

        public void Add(MamInfo item)
        {
            // The array grows before FreeID is read, so the still-empty last slot is null, and
            // FreeID skips it. No duplicate check is made.
            Array.Resize<MamInfo>(ref this._srv, this._srv.Length + 1);
            if (item.ID == 0)
            {
                item.State = MamRecordSatate.New;
            }
            // FreeID is always assigned, but the ID setter ignores it unless the ID is still 0. On
            // an empty list, an item with ID 0 becomes New with ID 1 and maxID 1, while an item
            // with ID 5 keeps 5, keeps its State, and maxID becomes 5.
            item.ID = this.FreeID;
            this.maxID = (this.maxID > item.ID) ? this.maxID : item.ID;
            this._srv[this._srv.Length - 1] = item;
        }

        public void Clear()
        {
            // Drops all records without touching the registry and resets maxID, so GetNewMamInfo
            // starts again from 1.
            this._srv = new MamInfo[0];
            this.maxID = 0;
        }

        public bool Contains(MamInfo item)
        {
            // LINQ Contains with default equality, so records match by MamInfo.Equals.
            return (((IEnumerable<MamInfo>)this._srv).Contains(item));
        }

        public void CopyTo(MamInfo[] array, int arrayIndex)
        {

            this._srv.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            // Includes records marked Deleted that Save has not yet purged.
            get {return this._srv.Length; }
        }

        public bool IsReadOnly
        {
           get { return false; }
        }

        public bool Remove(MamInfo item)
        {
            // Goes through IndexOf and RemoveAt, so true may mean the record was only marked
            // Deleted and is still counted.
            bool b = false;
            int i = this.IndexOf(item);
            if (i >= 0)
            {
                this.RemoveAt(i);
                b = true;
            }
            return b;
        }

        #endregion

        #region IEnumerable<MamInfo> Members

        public IEnumerator<MamInfo> GetEnumerator()
        {
            return new Enumerator<MamInfo>(this._srv);
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Both explicit interface versions return the same Enumerator&lt;MamInfo&gt; over _srv as
        /// the public GetEnumerator.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new Enumerator<MamInfo>(this._srv);
        }
        System.Collections.Generic.IEnumerator<MamInfo> System.Collections.Generic.IEnumerable<MamInfo>.GetEnumerator()
        {
            return new Enumerator<MamInfo>(this._srv);
        }
        #endregion


    }

    /// <summary>
    /// Описывает к0оллекцию клипов (видефайлов)
    /// </summary>
    public class ClipCollection : IList<Clip>
    {
        /// <summary>
        /// An array-backed list of clips with no state flags: removals are physical, and Add
        /// ignores clips already present by Clip.Equals.
        /// </summary>
        private Clip[] _clips = new Clip[0];

        #region IList<Clip> Members

        public int IndexOf(Clip item)
        {
            int i = -1;
            for (int j = 0; j < this._clips.Length; j++)
            {
                if (this._clips[j].Equals(item))
                {
                    i = j;
                    break;
                }
            }
            return i;
        }

        public void Insert(int index, Clip item)
        {
            // Unlike Add, Insert does not check for duplicates, so it can place a clip equal to
            // one already in the list. The index may equal Count to append.
            if (index < 0 || index > this._clips.Length)
                throw new IndexOutOfRangeException();
            Array.Resize<Clip>(ref this._clips, this._clips.Length + 1);
            for (int i = this._clips.Length - 1; i > index; i--)
            {
                this._clips[i] = this._clips[i - 1];
            }
            this._clips[index] = item;
        }

        public void RemoveAt(int index)
        {
            // Removes physically, shifting later clips left and shrinking the array by one; an
            // index outside the list raises IndexOutOfRangeException.
            if (index >= 0 && index < this._clips.Length)
            {
                for (int i = index + 1; i < this._clips.Length; i++)
                {
                    this._clips[i - 1] = this._clips[i];
                }
                Array.Resize<Clip>(ref this._clips, this._clips.Length - 1);
            }
            else throw new IndexOutOfRangeException();
        }

        public Clip this[int index]
        {
            get
            {
                return this._clips[index];
            }
            // The setter replaces the slot without a duplicate check.
            set
            {
                this._clips[index] = value;
            }
        }

        #endregion

        #region ICollection<Clip> Members

        public void Add(Clip item)
        {
            // Uses LINQ Contains on the array, and so Clip.Equals. A clip whose Name differs only
            // in case but whose file name and path match counts as present and is silently not
            // added.
            if (!this._clips.Contains(item))
            {
                Array.Resize<Clip>(ref this._clips, this._clips.Length + 1);
                this._clips[this._clips.Length - 1] = item;
            }
        }

        public void Clear()
        {
            _clips = new Clip[0];
        }

        public bool Contains(Clip item)
        {
            return (((IEnumerable<Clip>)this._clips).Contains(item));
        }

        public void CopyTo(Clip[] array, int arrayIndex)
        {
            this._clips.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                return this._clips.Length;
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(Clip item)
        {
            bool b = false;
            // Removes only the first clip equal to item and returns whether one was found.
            for (int i = 0; i < this._clips.Length; i++)
            {
                if (_clips[i].Equals(item))
                {
                    for (int j = i + 1; j < this._clips.Length; j++)
                    {
                        this._clips[j - 1] = this._clips[j];
                    }
                    Array.Resize<Clip>(ref this._clips, this._clips.Length - 1);
                    b = true;

                    break;
                }
            }
            return b;
        }

        #endregion

        #region IEnumerable<Clip> Members

        public IEnumerator<Clip> GetEnumerator()
        {
            return new Enumerator<Clip>(this._clips);
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new Enumerator<Clip>(this._clips);
        }
        System.Collections.Generic.IEnumerator<Clip> System.Collections.Generic.IEnumerable<Clip>.GetEnumerator()
        {
            return new Enumerator<Clip>(this._clips);
        }

        #endregion
    }
    /// <summary>
    /// Описывает коллекцию плейлистов
    /// </summary>
    public class PlayListCollection : IList<PlayList>
    {
        /// <summary>
        /// Uses the same array-backed scheme as ClipCollection, with equality by PlayListID.
        /// </summary>
        private PlayList[] _playlists = new PlayList[0];

        #region IList<Clip> Members

        public int IndexOf(PlayList item)
        {
            int i = -1;
            for (int j = 0; j < this._playlists.Length; j++)
            {
                if (this._playlists[j].Equals(item))
                {
                    i = j;
                    break;
                }
            }
            return i;
        }

        public void Insert(int index, PlayList item)
        {
            // No duplicate check here, unlike Add; the index may equal Count to append.
            if (index < 0 || index > this._playlists.Length)
                throw new IndexOutOfRangeException();
            Array.Resize<PlayList>(ref this._playlists, this._playlists.Length + 1);
            for (int i = this._playlists.Length - 1; i > index; i--)
            {
                this._playlists[i] = this._playlists[i - 1];
            }
            this._playlists[index] = item;
        }

        public void RemoveAt(int index)
        {
            if (index >= 0 && index < this._playlists.Length)
            {
                for (int i = index + 1; i < this._playlists.Length; i++)
                {
                    this._playlists[i - 1] = this._playlists[i];
                }
                Array.Resize<PlayList>(ref this._playlists, this._playlists.Length - 1);
            }
            else throw new IndexOutOfRangeException();
        }

        public PlayList this[int index]
        {
            get
            {
                return this._playlists[index];
            }
            set
            {
                this._playlists[index] = value;
            }
        }

        #endregion

        #region ICollection<PlayList> Members

        public void Add(PlayList item)
        {
            // A playlist whose PlayListID is already in the list is not added, whatever its name.
            if (!this._playlists.Contains(item))
            {
                Array.Resize<PlayList>(ref this._playlists, this._playlists.Length + 1);
                this._playlists[this._playlists.Length - 1] = item;
            }
        }

        public void Clear()
        {
            _playlists = new PlayList[0];
        }

        public bool Contains(PlayList item)
        {
            return (((IEnumerable<PlayList>)this._playlists).Contains(item));
        }

        public void CopyTo(PlayList[] array, int arrayIndex)
        {
            this._playlists.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                return this._playlists.Length;
            }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(PlayList item)
        {
            bool b = false;
            // Removes only the first playlist with the same PlayListID and returns whether one was
            // found.
            for (int i = 0; i < this._playlists.Length; i++)
            {
                if (_playlists[i].Equals(item))
                {
                    for (int j = i + 1; j < this._playlists.Length; j++)
                    {
                        this._playlists[j - 1] = this._playlists[j];
                    }
                    Array.Resize<PlayList>(ref this._playlists, this._playlists.Length - 1);
                    b = true;

                    break;
                }
            }
            return b;
        }

        #endregion

        #region IEnumerable<Clip> Members

        public IEnumerator<PlayList> GetEnumerator()
        {
            return new Enumerator<PlayList>(this._playlists);
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new Enumerator<PlayList>(this._playlists);
        }
        System.Collections.Generic.IEnumerator<PlayList> System.Collections.Generic.IEnumerable<PlayList>.GetEnumerator()
        {
            return new Enumerator<PlayList>(this._playlists);
        }

        #endregion
    }
}
