/*
 * Keeps the program's user-scoped settings. Each property reads and writes the base indexer under
 * its own name, and the key must match the property name for the lookup to succeed.
 * DefaultSettingValue strings are converted to the property type when nothing is stored.
 * Browsable(false) hides a property from the main form's property grid; the hidden ones are the
 * screen geometry and the sender and receiver XML. Values are persisted only when Save is called.
 */
using System.ComponentModel;
using System.Configuration;
using System.Drawing;

namespace Forward4Skype.Properties
{
    /// <summary>
    /// User settings of the program, edited in the main form's settings page and saved on exit.
    /// </summary>
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// One shared instance, wrapped by Synchronized so that access from several threads is
        /// serialized.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// "0, 0" is converted to Point.Empty by the Point type converter.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0, 0"), Browsable(false)]
        public Point ScreenLocation { get { return (Point)this["ScreenLocation"]; } set { this["ScreenLocation"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0, 0"), Browsable(false)]
        public Size ScreenSize { get { return (Size)this["ScreenSize"]; } set { this["ScreenSize"] = value; } }

        /// <summary>
        /// Empty: the built-in template chosen by SkypesCount.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string TitleProjectFile { get { return (string)this["TitleProjectFile"]; } set { this["TitleProjectFile"] = value; } }

        /// <summary>
        /// With StartSkypes off, or with this at 0, the main form keeps its designer position.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("2")]
        public int SkypesCount { get { return (int)this["SkypesCount"]; } set { this["SkypesCount"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool StartSkypes { get { return (bool)this["StartSkypes"]; } set { this["StartSkypes"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string OutRegionName { get { return (string)this["OutRegionName"]; } set { this["OutRegionName"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int OutRegionLayer { get { return (int)this["OutRegionLayer"]; } set { this["OutRegionLayer"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool OutPrecise { get { return (bool)this["OutPrecise"]; } set { this["OutPrecise"] = value; } }

        /// <summary>
        /// The four crop values share the "CropFrom" prefix, which the main form checks to push new
        /// crops to the receivers.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public decimal CropFromLeft { get { return (decimal)this["CropFromLeft"]; } set { this["CropFromLeft"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public decimal CropFromTop { get { return (decimal)this["CropFromTop"]; } set { this["CropFromTop"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public decimal CropFromRight { get { return (decimal)this["CropFromRight"]; } set { this["CropFromRight"] = value; } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public decimal CropFromBottom { get { return (decimal)this["CropFromBottom"]; } set { this["CropFromBottom"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool OutDrawDebugCounters { get { return (bool)this["OutDrawDebugCounters"]; } set { this["OutDrawDebugCounters"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool OutTraceDebug { get { return (bool)this["OutTraceDebug"]; } set { this["OutTraceDebug"] = value; } }

        /// <summary>
        /// The NDI senders, as XML.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue(""), Browsable(false)]
        public string Senders { get { return (string)this["Senders"]; } set { this["Senders"] = value; } }

        /// <summary>
        /// The NDI receivers (NDIReceiver.Info), as XML.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue(""), Browsable(false)]
        public string Receivers { get { return (string)this["Receivers"]; } set { this["Receivers"] = value; } }
    }
}
