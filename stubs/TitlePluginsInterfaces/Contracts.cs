// Stand-in for the titling host's plug-in library (TitlePluginsInterfaces), which is not here: the
// contracts that the host and its plug-ins share. The host finds plug-in classes by
// IsTitlePluginAttribute and hands them its logger, timer object and data object.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace TitlePluginsInterfaces
{
    [AttributeUsage(AttributeTargets.Class)]
    public class IsTitlePluginAttribute : Attribute
    {
    }

    public interface ILogger
    {
        void LogText(string text);
    }

    public enum PluginState
    {
        Ready,
        Closed
    }

    /// <summary>One element that a layout must or may hold, and whether it is there.</summary>
    public class AbsentElementDesc
    {
        public AbsentElementDesc(string description, bool present, bool required)
        {
            Description = description;
            Present = present;
            Required = required;
        }

        public string Description { get; }
        public bool Present { get; }
        public bool Required { get; }
    }

    [Serializable]
    public class TitlePluginException : Exception
    {
        public TitlePluginException() { }
        public TitlePluginException(string message) : base(message) { }
        public TitlePluginException(string format, params object[] args) : base(string.Format(format, args)) { }
        public TitlePluginException(string message, Exception innerException) : base(message, innerException) { }
        protected TitlePluginException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    public static class Constants
    {
        /// <summary>Team ids in the database: team 1 (home) and team 2 (guest).</summary>
        public static readonly string s_team1BaseId = "0";
        public static readonly string s_team2BaseId = "1";
        /// <summary>Team ids in layout element names (Team_1_..., Team_N_... for the selected team).</summary>
        public static readonly string s_team1XamlId = "1";
        public static readonly string s_team2XamlId = "2";
        public static readonly string s_teamNXamlId = "N";
        public static readonly string s_teamXXamlId = "X";
        /// <summary>Frame duration in milliseconds (25 frames a second).</summary>
        public const int s_frameDuration = 40;
    }

    /// <summary>A player that the operator selected in the host.</summary>
    public class PlayerDesc
    {
        public int TeamId { get; set; }
        public int PlayerNumber { get; set; }
    }

    /// <summary>A plug-in type registered for player selection.</summary>
    public class TypeDesc
    {
        public string FriendlyName { get; set; }
        public Type Type { get; set; }
        public int MaxSelectedPlayers { get; set; }
        public Guid TypeId { get; set; }
    }

    /// <summary>The host's player selection, handed to plug-ins through ITitleDataObjectUser.</summary>
    public interface ITitleDataObject
    {
        void GetSelectedPlayers(List<PlayerDesc> players);
        void GetSelectedPlayers(List<PlayerDesc> players, Type pluginType, Guid typeId);
        void RegisterType(TypeDesc type);
    }

    public interface ITitleDataObjectUser
    {
        void SetDataObject(ITitleDataObject obj);
    }

    public interface ITitlePluginWithPreview
    {
        void ShowPreview(UserControl parent);
        void HidePreview();
        bool IsShowPreview();
    }

    public class StoryboardState<T>
    {
        public T SbType;
        public object Tag;
        public int CurrFrame;
        public int DurationInFrames;
        public HandoffBehavior Behavior = HandoffBehavior.SnapshotAndReplace;
    }

    /// <summary>A storyboard of a layout: its resource name, kind, whether the layout must have it, and a key for typed ones.</summary>
    public class StoryboardDesc<T>
    {
        public StoryboardDesc(string name, T sbType, bool required, object key = null)
        {
            Name = name;
            SbType = sbType;
            Required = required;
            Key = key;
        }

        public string Name { get; }
        public T SbType { get; }
        public bool Required { get; }
        public object Key { get; }
        public Storyboard Sb { get; set; }
        public TimeSpan SbDuration { get; set; }
    }
}

namespace TitlePluginsInterfaces.Helpers
{
    public class QueuedStoryboard<T>
    {
        public QueuedStoryboard(T sbType, object tag)
        {
            SbType = sbType;
            Tag = tag;
        }

        public T SbType { get; }
        public object Tag { get; }
    }
}

namespace TitlePluginsInterfaces.Interfaces
{
    public interface ITimerUser
    {
        void SetTimerObject([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object timerObj);
    }

    public interface ITitlePluginWithGUI
    {
        void GetGUIControl(out UserControl guiWnd);
    }

    public interface IXamlChecker
    {
        void CheckXAML(List<AbsentElementDesc> elements, out PluginState state);
    }

    public struct ShortCutKey : IEquatable<ShortCutKey>
    {
        public ShortCutKey(Key key, ModifierKeys modifiers)
        {
            Key = key;
            Modifiers = modifiers;
        }

        public Key Key { get; }
        public ModifierKeys Modifiers { get; }

        public bool Equals(ShortCutKey other) => Key == other.Key && Modifiers == other.Modifiers;
        public override bool Equals(object obj) => obj is ShortCutKey other && Equals(other);
        public override int GetHashCode() => ((int)Key << 8) ^ (int)Modifiers;
        public static bool operator ==(ShortCutKey a, ShortCutKey b) => a.Equals(b);
        public static bool operator !=(ShortCutKey a, ShortCutKey b) => !a.Equals(b);
    }

    public interface ITitlePluginWithShortCut
    {
        void ProcessShortCut(ShortCutKey key);
        void GetSupportedShortCuts(List<Tuple<string, ShortCutKey>> keys);
    }
}
