/*
 * Connects each checkbox on the general settings page to a matching flag in the shared general
 * settings. Some bindings get a handler that pushes the change to other parts of the program: the
 * file list, image scaling, list display, the main window's buttons and auto-restore. Two
 * checkboxes depend on a parent flag. ScaleImagesAdvanced and AlarmWatchDogErrors are enabled only
 * while their parent allows them. They are shown unchecked, without losing their stored value,
 * while the parent blocks them. AlarmWatchDogErrors has no binding; its click handler writes the
 * setting directly.
 */
using System.Windows.Controls;

namespace DalriFen
	{
	/// <summary>
	/// Interaction logic for SetsPartGeneral.xaml
	/// </summary>
	public partial class SetsPartGeneral : UserControl
		{
		#region CFG

		/// <summary>
		/// Static, so it is read once when the class is first used and every instance of this page
		/// edits the same general settings object.
		/// </summary>
		static SetsGeneral Sets = Settings.Instance.General;

		#endregion

		#region Init

		public SetsPartGeneral ()
			{
			InitializeComponent ();

			new CheckBoxBinding ( Input1OnStart , Sets.Input1OnStart );
			new CheckBoxBinding ( Input1OnExit , Sets.Input1OnExit );
			new CheckBoxBinding ( ConfirmExit , Sets.ConfirmExit );
			// The third argument is a method of this control. It passes the change on to
			// components outside the page; bindings without it only store the flag.
			new CheckBoxBinding ( AutoRestore , Sets.AutoRestore , AutoRestoreChanged );
			new CheckBoxBinding ( ShowFirst , Sets.ShowFirst , ShowFirstChanged );
			new CheckBoxBinding ( UseDoubleClickForShowFirst , Sets.UseDoubleClickForShowFirst );
			new CheckBoxBinding ( EnableNumdivHotkey , Sets.EnableNumdivHotkey );
			new CheckBoxBinding ( UseDoubleClickForStart , Sets.UseDoubleClickForStart );
			new CheckBoxBinding ( EnableEnterHotkey , Sets.EnableEnterHotkey );
			new CheckBoxBinding ( SwitchDoubleClick , Sets.SwitchDoubleClick );
			new CheckBoxBinding ( MoveEditToActive , Sets.MoveEditToActive );
			new CheckBoxBinding ( ClearTitlesOnSwitch , Sets.ClearTitlesOnSwitch );
			new CheckBoxBinding ( UnpauseOnWaitTime , Sets.UnpauseOnWaitTime );
			new CheckBoxBinding ( AddWaitAll , Sets.AddWaitAll );
			new CheckBoxBinding ( ConfirmClearReload , Sets.ConfirmClearReload );
			new CheckBoxBinding ( KeepWaitOnStart , Sets.KeepWaitOnStart );
			new CheckBoxBinding ( ConfirmTrimEditor , Sets.ConfirmTrimEditor );
			new CheckBoxBinding ( ScheduleTimeTrimEditor , Sets.ScheduleTimeTrimEditor );
			new CheckBoxBinding ( EnableUpRelativePaths , Sets.EnableUpRelativePaths );
			new CheckBoxBinding ( UseLastLoadedFilename , Sets.UseLastLoadedFilename );
			new CheckBoxBinding ( NoStoragePrefix , Sets.NoStoragePrefix , NoStoragePrefixChanged );
			// Both scaling checkboxes share ScaleChanged, so toggling either one updates the
			// player and refreshes the enabled state of the advanced option.
			new CheckBoxBinding ( ScaleImages , Sets.ScaleImages , ScaleChanged );
			new CheckBoxBinding ( ScaleImagesAdvanced , Sets.ScaleImagesAdvanced , ScaleChanged );
			new CheckBoxBinding ( SkipErrors , Sets.SkipErrors , SkipErrorsChanged );
			new CheckBoxBinding ( StopSoundOnInput , Sets.StopSoundOnInput );
			new CheckBoxBinding ( StopSoundOnMovie , Sets.StopSoundOnMovie );
			new CheckBoxBinding ( SkipDisabledTitles , Sets.SkipDisabledTitles );
			new CheckBoxBinding ( IgnorePartial , Sets.IgnorePartial );
			new CheckBoxBinding ( ShowDefOnSound , Sets.ShowDefOnSound );
			new CheckBoxBinding ( UseBrowseForFolder , Sets.UseBrowseForFolder , UseBrowseForFolderChanged );
			new CheckBoxBinding ( EnableNumplusHotkey , Sets.EnableNumplusHotkey );
			new CheckBoxBinding ( ShowHiddenFiles , Sets.ShowHiddenFiles , ShowHiddenCanged );

			// Runs the dependent-checkbox logic once so both dependent boxes match the stored
			// settings as soon as the page opens.
			SkipErrorsChanged ();
			ShowScaleAdvanced ();
			}

		#endregion

		#region Implementation

		void UseBrowseForFolderChanged ()
			{
			MainWindow.Info.Instance.partFiles.SetPropFolder ();
			}

		void ScaleChanged ()
			{
			AirPlayerSets.Instance.ScaleChanged ();
			ShowScaleAdvanced ();
			}

		void NoStoragePrefixChanged ()
			{
			AirListManager.Instance.UpdateAll ();
			}

		void ShowFirstChanged ()
			{
			MainWindow.Info.Instance.partButtons.Show ();
			AirListManager.Instance.EnShowFirst ();
			}

		void AutoRestoreChanged ()
			{
			DalriFen.AutoRestore.Set ( Sets.AutoRestore.Val );
			}

		void ShowHiddenCanged ()
			{
			MainPartFiles.Instance.RefreshAll ( false , true );
			}

		/// <summary>
		/// The stored AlarmWatchDogErrors value is left alone here. If SkipErrors is on, the box is
		/// disabled and shows unchecked; turning SkipErrors off again shows the previous stored
		/// choice.
		/// </summary>
		void SkipErrorsChanged ()
			{
			AlarmWatchDogErrors.IsEnabled = !Sets.SkipErrors.Val;
			AlarmWatchDogErrors.IsChecked = !Sets.SkipErrors.Val && Sets.AlarmWatchDogErrors.Val;
			}

		void ShowScaleAdvanced ()
			{
			// Same pattern as SkipErrorsChanged: with ScaleImages off, the advanced box is
			// disabled and unchecked, while Sets.ScaleImagesAdvanced keeps its value.
			ScaleImagesAdvanced.IsEnabled = Sets.ScaleImages.Val;
			ScaleImagesAdvanced.IsChecked = Sets.ScaleImages.Val && Sets.ScaleImagesAdvanced.Val;
			}

		private void AlarmWatchDogErrors_Click ( object sender , System.Windows.RoutedEventArgs e )
			{
			// IsChecked is a nullable bool; comparing with true maps both false and null to false.
			Sets.AlarmWatchDogErrors.Val = AlarmWatchDogErrors.IsChecked==true;
			}

		#endregion
		}
	}
