/*
 * Checks one playlist item's media file in the background and writes the result back onto the
 * item. The constructor snapshots the list, index and item, builds a MediaFileChecker and passes
 * itself to BackWorker with a ten-second span. Execute runs the checker, and Notify reads its
 * outcome. Notify then flags a missing server, switches to a same-named file with another
 * extension, or stores the new file info, state and durations, marking the item and bumping the
 * player's change count.
 */
using Common;
using EvveVex;
using DrateBex;
using System;
using System.IO;
using System.Windows.Controls;
using static EvveVex.TransStringExtensions;
using static System.UI;

namespace DalriFen {

	public class AirCheckTask : BackWorkerTask {

		static TransString mChange = "#FileExtChanged#Item {0} {1} {2}, extension changed to ({3})";

		AirItemList			List;
		int 				Index;
		AirItem 			Item;
		MediaFileChecker	Checker;
		bool				IsLooped;

		public AirCheckTask(AirItemList list, int index, TObjFace tobj) {
			List  = list;
			Index = index;
			Item  = List[Index];
			// An item without a file gets no checker and is never scheduled.
			if (Item.File == null)
				return;
			IsLooped = tobj != null && tobj.Loop;
			Checker  = new MediaFileChecker(Item.File, tobj);
			Action	 = "Schedule check " + Item.File.File;
			BackWorker.SetTask(this, TimeSpan.FromSeconds(10));
		}

		public override void Execute() {
			Checker.Check();
		}

		public override void Notify() {
			// The list may be edited while the check runs, so results are dropped unless the same
			// item object, with the same file path, still sits at Index.
			if (!(Index < List.Count))
				return;
			if (List[Index] != Item)
				return;
			if (Item.File.File != Checker.File)
				return;

			if (Checker.NoServer) {
				Item.IsChecked = false;
				List.MarkItem(Index);
				List.Player.ChangeCount++;
				MediaInfoCreator.Instance.Invalidate();
				return;
			}

			// The extension swap is tried at most once per item, because success sets Original.
			// Example: a missing clip.mov with clip.mp4 beside it, and mp4 accepted by the type
			// filter, makes the item point at clip.mp4 and remember clip.mov.
			if (Checker.Error && Checker.Directory.Info.IsValid && !Checker.PInfo.Exist && Item.Original == null) {
				FilterList	filter = Item.File.TypeFilterList();
				SetsPrepare prep   = Settings.Instance.Prepare;
				if (filter != null && prep.AllowChangeExtension.Val) {
					Common.PathInfo pi = new(Item.File.File);
					DirectoryPool.File  noext = Checker.Directory.Files.GetFileNamesake(pi.FileNameOnly);
					if (noext != null)
						foreach (DirectoryPool.File file in Checker.Directory.Files.GetNamesakes(noext, true)) {
							if (filter.CheckExt(file.Info.Extension)) {
								TransString s = mChange.Format(Common.NumericExtensions.ToInt(List.Second), Index, Item.ItemString(null, false), file.Info.Extension);
								Log.Mess(s.Default);
								if (prep.ChangeExtensionReport.Val) {
									EvveVex.NotifyWindow.Warning(s);
								}
								Item.SetFile(file.Info.FullName);
								Item.Original = pi.Path;
								Item.IsChecked = false;
								List.MarkItem(Index);
								List.Player.ChangeCount++;
								return;
							}
						}
				}
			}

			// The snapshot is taken before File is replaced so Changed can compare old values
			// against new ones.
			AirItemCheckStruct oldinfo = new(Item);

			Item.File = new MediaFileInfo(Checker);
			Item.File.WavCompare(Settings.Instance.Prepare.GetWavDifference());
			Item.IsChecked  = true;
			Item.CheckState = Item.File.Error ? StateEnum.Fatal : (Item.IsFore() ? StateEnum.Fore : StateEnum.Normal);
			Item.ErrorText  = Item.File.ErrorText;
			if (!Item.EditDuration() && !Item.File.Error) {
				// With NoChangeDuration on and a duration already set, the item keeps its duration
				// and only FileDuration follows the file. Looped title objects record a zero file
				// duration.
				if (Settings.Instance.Prepare.NoChangeDuration.Val && Item.Duration != TimeSpan.Zero) {
					if (Item.WarningCondition())
						Item.CheckState = StateEnum.Warning;
					Item.FileDuration = IsLooped ? TimeSpan.Zero : Item.File.Duration;
				} else
					Item.SetFileDuration(IsLooped ? TimeSpan.Zero : Item.File.Duration);
			}

			if (oldinfo.Changed())
				List.ErrSignal(Item, oldinfo.ChangeString(false));
			List.MarkItem(Index);
			List.Player.ChangeCount++;
		}

	}

}
