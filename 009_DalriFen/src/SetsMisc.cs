/*
 * Holds miscellaneous interface and playback settings: default pictures, schedule save paths,
 * panel visibility switches, fade durations, sound indicator parameters, the trim editor window
 * position, the minimal watchdog timeout and the file page header placement. The constructor
 * assigns defaults first and then descriptive texts.
 */
using EvveVex;
using DrateBex.SoundIndicator;
using SLTrimEditor;
using System;
using System.Windows.Controls;

namespace DalriFen
{
    public class SetsMisc : Item
    {
        [AutoInit] public Item DefPict1;
        [AutoInit] public Item DefPict2;
        [AutoInit] public Item Schedule1Path;
        [AutoInit] public Item Schedule2Path;
        /// <summary>
        /// True inserts a new schedule command after the current one; false replaces the current
        /// one.
        /// </summary>
        [AutoInit] public Item<bool> InsertMode;
        [AutoInit] public Item<bool> KeepStartLineVisible;
        [AutoInit] public Item<bool> FindVisible;
        [AutoInit] public Item<bool> MixerCollapsed;
        [AutoInit] public Item<bool> ReplaceDeleteBoth;
        /// <summary>
        /// Both fades default to 0.1 second: BackFadeDuration for the video and default picture
        /// buttons, LogoFadeDuration for the Logo and Titles buttons.
        /// </summary>
        [AutoInit] public Item<TimeSpan> BackFadeDuration;
        [AutoInit] public Item<TimeSpan> LogoFadeDuration;
        /// <summary>
        /// MixerParameters and TrimEditorPosition each hold a whole structured value;
        /// MixerParameters starts from Parameters.Default, while TrimEditorPosition gets no default
        /// here.
        /// </summary>
        [AutoInit] public ItemFields<Parameters> MixerParameters;
        [AutoInit] public ItemFields<CWindowPosition> TrimEditorPosition;
        /// <summary>
        /// In whole seconds; the constructor sets 1.
        /// </summary>
        [AutoInit] public Item<int> MinimalWatchDogTimeoutSec;
        /// <summary>
        /// Uses the WPF Dock enum (Left, Top, Right, Bottom); the constructor sets Top.
        /// </summary>
        [AutoInit] public ItemEnum<Dock> FilePageHeadersPlacement;

        public SetsMisc()
        {
            BackFadeDuration.Val = TimeSpan.FromSeconds(0.1);
            LogoFadeDuration.Val = TimeSpan.FromSeconds(0.1);
            MixerParameters.Val = Parameters.Default;
            InsertMode.Val = true;
            KeepStartLineVisible.Val = true;
            MinimalWatchDogTimeoutSec.Val = 1;
            FilePageHeadersPlacement.Val = Dock.Top;

            Comment = "Miscellaneous settings";
            DefPict1.Comment = "Default picture 1";
            DefPict2.Comment = "Default picture 2";
            Schedule1Path.Comment = "Schedule 1 save path";
            Schedule2Path.Comment = "Schedule 2 save path";
            InsertMode.Comment = "New command in schedule is inserted after current else replacing it";
            KeepStartLineVisible.Comment = "Keep Start line visible";
            FindVisible.Comment = "Search panel in FilePages is visible";
            MixerCollapsed.Comment = "Mixer panel is collapsed";
            ReplaceDeleteBoth.Comment = "Replace/Delete work in both schedules";
            BackFadeDuration.Comment = "Crossfade duration for video/default pictures buttons";
            LogoFadeDuration.Comment = "Fade duration for Logo/Titles buttons";
            MixerParameters.Comment = "Sound level indicator parameters";
            TrimEditorPosition.Comment = "TrimEditor position";
            MinimalWatchDogTimeoutSec.Comment = "Minimal WatchDog timeout, sec";
            FilePageHeadersPlacement.Comment = "File page headers placement";
        }
    }
}
