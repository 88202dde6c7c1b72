/*
 * Holds the application's general on/off preferences as boolean items, covering schedule
 * switching, confirmations, hotkeys, image scaling, error handling, sound stopping and file page
 * behaviour. The constructor first switches on the flags it wants as defaults and then gives every
 * item its descriptive text. Items it never assigns keep whatever starting value Item<bool> gives
 * them.
 */
using Common;
using EvveVex;

namespace DalriFen
{
    public class SetsGeneral : Item
    {
        /// <summary>
        /// Input1OnStart and Input1OnExit are independent, choosing whether input 1 is shown at
        /// application start and at exit respectively.
        /// </summary>
        [AutoInit] public Item<bool> Input1OnStart;
        [AutoInit] public Item<bool> Input1OnExit;
        [AutoInit] public Item<bool> ShowFirst;
        /// <summary>
        /// SwitchDoubleClick, UseDoubleClickForStart and UseDoubleClickForShowFirst are separate
        /// items, so each double-click behaviour is set on its own; only SwitchDoubleClick is
        /// switched on by the constructor.
        /// </summary>
        [AutoInit] public Item<bool> SwitchDoubleClick;
        [AutoInit] public Item<bool> MoveEditToActive;
        [AutoInit] public Item<bool> ClearTitlesOnSwitch;
        [AutoInit] public Item<bool> UnpauseOnWaitTime;
        [AutoInit] public Item<bool> AddWaitAll;
        [AutoInit] public Item<bool> NoStoragePrefix;
        /// <summary>
        /// ConfirmExit, ConfirmClearReload and ConfirmTrimEditor each cover a confirmation for a
        /// different action; of the three, the constructor switches on only ConfirmExit.
        /// </summary>
        [AutoInit] public Item<bool> ConfirmExit;
        /// <summary>
        /// ScaleImagesAdvanced is a separate flag from ScaleImages, and its text marks it as slow.
        /// </summary>
        [AutoInit] public Item<bool> ScaleImages;
        [AutoInit] public Item<bool> ScaleImagesAdvanced;
        /// <summary>
        /// SkipErrors covers bad schedule items, AlarmWatchDogErrors (on by default) covers the
        /// WatchDog alarm when a bad item should run, and IgnorePartial covers partial errors in
        /// .tml, .slblock and .sshow files.
        /// </summary>
        [AutoInit] public Item<bool> SkipErrors;
        [AutoInit] public Item<bool> AlarmWatchDogErrors;
        [AutoInit] public Item<bool> ConfirmClearReload;
        /// <summary>
        /// Three keyboard shortcuts follow this pattern: Enter for the Start button, keypad slash
        /// for Show 1st frame and keypad plus for adding a page item to the schedule.
        /// </summary>
        [AutoInit] public Item<bool> EnableEnterHotkey;
        /// <summary>
        /// StopSoundOnInput and StopSoundOnMovie both start on; per their texts, they stop a sound
        /// file when input video or a video file starts.
        /// </summary>
        [AutoInit] public Item<bool> StopSoundOnInput;
        [AutoInit] public Item<bool> StopSoundOnMovie;
        [AutoInit] public Item<bool> SkipDisabledTitles;
        /// <summary>
        /// AutoRestore is the one general flag that Settings.ParseSettings keeps at its local value
        /// when importing a settings document.
        /// </summary>
        [AutoInit] public Item<bool> AutoRestore;
        [AutoInit] public Item<bool> KeepWaitOnStart;
        [AutoInit] public Item<bool> UseDoubleClickForStart;
        [AutoInit] public Item<bool> IgnorePartial;
        [AutoInit] public Item<bool> ConfirmTrimEditor;
        [AutoInit] public Item<bool> ScheduleTimeTrimEditor;
        [AutoInit] public Item<bool> EnableUpRelativePaths;
        [AutoInit] public Item<bool> UseLastLoadedFilename;
        [AutoInit] public Item<bool> UseBrowseForFolder;
        [AutoInit] public Item<bool> EnableNumdivHotkey;
        [AutoInit] public Item<bool> EnableNumplusHotkey;
        [AutoInit] public Item<bool> ShowHiddenFiles;
        [AutoInit] public Item<bool> UseDoubleClickForShowFirst;
        [AutoInit] public Item<bool> ShowDefOnSound;

        public SetsGeneral()
        {
            SwitchDoubleClick.Val = true;
            UnpauseOnWaitTime.Val = true;
            ConfirmExit.Val = true;
            EnableEnterHotkey.Val = true;
            StopSoundOnInput.Val = true;
            StopSoundOnMovie.Val = true;
            EnableNumdivHotkey.Val = true;
            // EnableNumplusHotkey is the only flag the constructor sets to false, so keypad plus
            // starts off while keypad slash starts on.
            EnableNumplusHotkey.Val = false;
            ScheduleTimeTrimEditor.Val = true;
            ShowHiddenFiles.Val = true;
            AlarmWatchDogErrors.Val = true;

            Comment = "General settings";
            Input1OnStart.Comment = "Show input 1 on start";
            Input1OnExit.Comment = "Show input 1 on exit";
            ShowFirst.Comment = "Show 1st frame of the item ready to start";
            SwitchDoubleClick.Comment = "Switch active schedule by double click";
            MoveEditToActive.Comment = "Move edit position to active schedule";
            ClearTitlesOnSwitch.Comment = "Clear logotype/titles when switch schedule";
            UnpauseOnWaitTime.Comment = "Unpause schedule when start set to Wait time";
            AddWaitAll.Comment = "Add/remove Wait all finished commands for asynchronous items";
            NoStoragePrefix.Comment = "No storage/stream prefix in PostPlay clips names in schedule";
            ConfirmExit.Comment = "Confirm exit from application";
            ScaleImages.Comment = "Scale images to screen size";
            ScaleImagesAdvanced.Comment = "Scale images advanced (slow)";
            SkipErrors.Comment = "Skip bad schedule items";
            ConfirmClearReload.Comment = "Confirm clear or reload schedule";
            EnableEnterHotkey.Comment = "Enable <Enter> key as hotkey for Start button";
            StopSoundOnInput.Comment = "Stop sound file on start of input video";
            StopSoundOnMovie.Comment = "Stop sound file on start of video file";
            SkipDisabledTitles.Comment = "Skip title tasks at disabled titles";
            AutoRestore.Comment = "Restore state on system startup after abnormal program termination";
            KeepWaitOnStart.Comment = "Keep \"Wait finish\" on the Start button";
            UseDoubleClickForStart.Comment = "Use double click for Start button";
            IgnorePartial.Comment = "Ignore partial errors (*.tml, *.slblock, *.sshow)";
            ConfirmTrimEditor.Comment = "Confirm Trim editor call";
            ScheduleTimeTrimEditor.Comment = "Show schedule time in Trim editor";
            EnableUpRelativePaths.Comment = "Enable \"..\\\" in relative paths when save schedule";
            UseLastLoadedFilename.Comment = "Use file name of last loaded schedule when save schedule";
            UseBrowseForFolder.Comment = "Use \"Browse For Folder\" dialog in file pages";
            EnableNumdivHotkey.Comment = "Enable </> key on numeric keypad as hotkey for Show 1st frame button";
            EnableNumplusHotkey.Comment = "Enable <+> key on numeric keypad as hotkey for adding page item to schedule";
            ShowHiddenFiles.Comment = "Show hidden files in file pages";
            AlarmWatchDogErrors.Comment = "Alarm WatchDog when should execute bad item";
            UseDoubleClickForShowFirst.Comment = "Use double click for Show 1st frame button";
            ShowDefOnSound.Comment = "Show default picture on start of sound file";
        }
    }   
}
