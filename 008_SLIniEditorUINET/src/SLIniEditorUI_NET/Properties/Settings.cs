/*
 * Keeps per-user settings: each property reads and writes the base class's value store under its
 * own name and casts the result back to its type. The attributes mark each property as user-scoped
 * and give its default value.
 */
using System.Configuration;
using System.Drawing;

namespace SLIniEditorUI_NET.Properties
{
    /// <summary>
    /// User settings: the main window bounds, the trim editor bounds and the UI language, kept
    /// by PrivaDorSettingsProvider in its users.config.
    /// </summary>
    [SettingsProvider(typeof(PrivaDorSettingsProvider))]
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Default is the one shared instance, wrapped by Synchronized so that access from several
        /// threads goes through the base class's lock.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Default strings are converted to the property type, so "0, 0" gives a Point at the
        /// origin and "900, 300" below gives a Size of 900 by 300.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0, 0")]
        public Point Location
        {
            get => (Point)this[nameof(Location)];
            set => this[nameof(Location)] = value;
        }

        [UserScopedSetting, DefaultSettingValue("900, 300")]
        public Size Size
        {
            get => (Size)this[nameof(Size)];
            set => this[nameof(Size)] = value;
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int TrimPosX
        {
            get => (int)this[nameof(TrimPosX)];
            set => this[nameof(TrimPosX)] = value;
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int TrimPosY
        {
            get => (int)this[nameof(TrimPosY)];
            set => this[nameof(TrimPosY)] = value;
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int TrimSizeX
        {
            get => (int)this[nameof(TrimSizeX)];
            set => this[nameof(TrimSizeX)] = value;
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int TrimSizeY
        {
            get => (int)this[nameof(TrimSizeY)];
            set => this[nameof(TrimSizeY)] = value;
        }

        /// <summary>LCID of the UI language: 1033 English, 1049 Russian.</summary>
        [UserScopedSetting, DefaultSettingValue("1033")]
        public int Language
        {
            get => (int)this[nameof(Language)];
            set => this[nameof(Language)] = value;
        }
    }
}
