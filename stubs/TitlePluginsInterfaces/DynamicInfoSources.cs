// Stand-in for the titling host's dynamic value framework (TitlePluginsInterfaces.DynamicInfoSources):
// sources publish named values of the game, a team or a player; the manager loads them on Reload
// and, once started, polls them and reports each value that changed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace TitlePluginsInterfaces.DynamicInfoSources
{
    public interface IDynamicInfoVisitor
    {
        void Visit(DynamicInfo info);
        void Visit(TeamDynamicInfo info);
        void Visit(PlayerDynamicInfo info);
    }

    public class DynamicInfo
    {
        public DynamicInfo(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public string Value { get; }

        public virtual void AcceptVisitor(IDynamicInfoVisitor visitor) => visitor.Visit(this);
        internal virtual string Key => "G\n" + Name;
    }

    public class TeamDynamicInfo : DynamicInfo
    {
        public TeamDynamicInfo(string teamId, string name, string value) : base(name, value)
        {
            TeamId = teamId;
        }

        public string TeamId { get; }
        public override void AcceptVisitor(IDynamicInfoVisitor visitor) => visitor.Visit(this);
        internal override string Key => "T\n" + TeamId + "\n" + Name;
    }

    public class PlayerDynamicInfo : DynamicInfo
    {
        public PlayerDynamicInfo(string teamId, string playerId, string name, string value) : base(name, value)
        {
            TeamId = teamId;
            PlayerId = playerId;
        }

        public string TeamId { get; }
        public string PlayerId { get; }
        public override void AcceptVisitor(IDynamicInfoVisitor visitor) => visitor.Visit(this);
        internal override string Key => "P\n" + TeamId + "\n" + PlayerId + "\n" + Name;
    }

    public interface IDynamicInfoSource
    {
        /// <summary>Reads the current values into Infos.</summary>
        void Load();
    }

    public interface IDynamicInfoSource<T> : IDynamicInfoSource where T : DynamicInfo
    {
        IEnumerable<T> Infos { get; }
    }

    public class DynamicInfoChangedEventArgs<T> : EventArgs where T : DynamicInfo
    {
        public DynamicInfoChangedEventArgs(T info)
        {
            Info = info;
        }

        public T Info { get; }
    }

    public class DynamicInfoSourceManager
    {
        static readonly int s_pollPeriodMs = 1000;

        readonly List<IDynamicInfoSource<DynamicInfo>> _sources = new List<IDynamicInfoSource<DynamicInfo>>();
        readonly List<IDynamicInfoSource<DynamicInfo>> _polled = new List<IDynamicInfoSource<DynamicInfo>>();
        readonly Dictionary<string, string> _known = new Dictionary<string, string>();
        Timer _timer;

        /// <summary>Raised after a source loaded its values; the sender is the source.</summary>
        public event EventHandler InfoLoaded;
        public event EventHandler<DynamicInfoChangedEventArgs<DynamicInfo>> InfoChanged;

        /// <summary>Adds a source; with <paramref name="loadOnly"/> it is loaded on Reload but not polled.</summary>
        public void RegisterSource(IDynamicInfoSource<DynamicInfo> source, bool loadOnly)
        {
            lock (_sources)
            {
                _sources.Add(source);
                if (!loadOnly)
                    _polled.Add(source);
            }
        }

        public void UnregisterAll()
        {
            lock (_sources)
            {
                _sources.Clear();
                _polled.Clear();
                _known.Clear();
            }
        }

        /// <summary>Loads every source and reports its values through InfoLoaded.</summary>
        public void Reload()
        {
            IDynamicInfoSource<DynamicInfo>[] sources;
            lock (_sources)
                sources = _sources.ToArray();
            foreach (var source in sources)
            {
                source.Load();
                lock (_sources)
                    foreach (var info in source.Infos)
                        _known[info.Key] = info.Value;
                InfoLoaded?.Invoke(source, EventArgs.Empty);
            }
        }

        public void Start()
        {
            Reload();
            _timer = new Timer(_ => Poll(), null, s_pollPeriodMs, s_pollPeriodMs);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }

        void Poll()
        {
            IDynamicInfoSource<DynamicInfo>[] sources;
            lock (_sources)
                sources = _polled.ToArray();
            foreach (var source in sources)
            {
                source.Load();
                foreach (var info in source.Infos.ToList())
                {
                    bool changed;
                    lock (_sources)
                    {
                        string known;
                        changed = !_known.TryGetValue(info.Key, out known) || known != info.Value;
                        _known[info.Key] = info.Value;
                    }
                    if (changed)
                        InfoChanged?.Invoke(this, new DynamicInfoChangedEventArgs<DynamicInfo>(info));
                }
            }
        }
    }
}
