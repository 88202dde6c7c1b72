/*
 * Copies a snapshot of registry keys and values under the current user into typed settings groups.
 * The constructor reads the whole subtree into a tree of Node objects held in Variants, and no
 * registry handle stays open afterwards. Each Set overload takes a Node, looks up a child key such
 * as "Settings", "LogForm" or "SplitEditorForm", and converts its text values into flags,
 * integers, millisecond spans, nullable flags or list items. A missing key or value never throws:
 * it reads as false, 0, null or an empty list. Set(Settings, Node) runs every group overload
 * against the same node.
 */
using Common;
using Microsoft.Win32;
using static DalriFen.ProgramGuide;
using EvveVex;
using DrateBex;
using SoundIndicator = DrateBex.SoundIndicator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace DalriFen
{
	public class OnAir1Registry
	{
		/// <summary>
		/// Root of the snapshot. The Set methods look up child keys such as "Settings" under the
		/// node they are given, so the caller must pass the node that holds those keys.
		/// </summary>
		public OnAir1Registry.Node Variants;

		public OnAir1Registry()
		{
			// OpenSubKey returns null when the key does not exist: a machine without the older
			// application then has no variants to import.
			using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\PrivaDor-NSK\\OnAir"))
			{
				// Node(registryKey) copies the whole subtree recursively before the using block
				// disposes the key.
				this.Variants = registryKey == null ? new OnAir1Registry.Node() : new OnAir1Registry.Node(registryKey);
			}
		}

		public void Set(SetsGeneral sets, OnAir1Registry.Node var)
		{
			// When "Settings" is missing, GetKey returns the shared empty node, so every flag
			// below becomes false. Registry names differ from property names, for example
			// Input1OnExit comes from "Input1OnFinish".
			OnAir1Registry.Node key = var.GetKey("Settings");
			sets.Input1OnStart.Val = key.GetBool("Input1OnStart");
			sets.Input1OnExit.Val = key.GetBool("Input1OnFinish");
			sets.ShowFirst.Val = key.GetBool("ShowFirstFrame");
			sets.SwitchDoubleClick.Val = key.GetBool("ActiveByDblClick");
			sets.MoveEditToActive.Val = key.GetBool("MoveEditToActive");
			sets.ClearTitlesOnSwitch.Val = key.GetBool("ClearWhenSwitch");
			sets.UnpauseOnWaitTime.Val = key.GetBool("UnpauseWaitTime");
			sets.AddWaitAll.Val = key.GetBool("ManageWaitAll");
			sets.NoStoragePrefix.Val = key.GetBool("ShortRpmName");
			sets.ConfirmExit.Val = key.GetBool("ConfirmExit");
			sets.ScaleImages.Val = key.GetBool("ScaleImages");
			sets.SkipErrors.Val = key.GetBool("SkipErrors");
			sets.ConfirmClearReload.Val = key.GetBool("ConfirmClearScript");
			sets.EnableEnterHotkey.Val = key.GetBool("EnterHotkey");
			sets.StopSoundOnInput.Val = key.GetBool("StopSoundLive");
			sets.StopSoundOnMovie.Val = key.GetBool("StopSoundMovie");
			sets.SkipDisabledTitles.Val = key.GetBool("SkipDisabledTitles");
			sets.AutoRestore.Val = key.GetBool("Autorestore");
			sets.KeepWaitOnStart.Val = key.GetBool("KeepWaitFinish");
			sets.UseDoubleClickForStart.Val = key.GetBool("DoubleStart");
			sets.IgnorePartial.Val = key.GetBool("IgnorePartErrors");
			sets.ConfirmTrimEditor.Val = key.GetBool("ConfirmTrimCall");
			sets.EnableUpRelativePaths.Val = key.GetBool("UpFoldersRelative");
			sets.UseLastLoadedFilename.Val = key.GetBool("ScriptPathFromLoad");
			sets.UseBrowseForFolder.Val = key.GetBool("FilesBrowseFolders");
			sets.EnableNumdivHotkey.Val = key.GetBool("NumDivShowFirst");
		}

		public void Set(SetsConfiguration sets, OnAir1Registry.Node var)
		{
			OnAir1Registry.Node key = var.GetKey("Settings");
			sets.Name.Str = key.GetValue("ConfigurationName");
			sets.Picture.Str = key.GetValue("ConfigurationPicture");
			sets.TaskbarIcon.Str = key.GetValue("ConfigurationIcon");
			// Compared as text. A stored "5" selects "FDExt"; any other value, including a missing
			// one, gives "Videoprocessor".
			sets.Category.Str = (key.GetValue("DeviceCategory") == "5") ? "FDExt" : "Videoprocessor";
			sets.Device.Str = key.GetValue("DeviceName");
			sets.DeviceName.Str = key.GetValue("DeviceUserName");
			sets.BackMemory.Val = key.GetInt("BackMemory");
			sets.ReadBuffer.Val = key.GetInt("FifoMemory");
			sets.ForeMemory.Val = key.GetInt("ForeMemory");
			sets.UseAsBack.Val = key.GetBool("BackServer");
			sets.UseAsFore.Val = key.GetBool("ForeServer");
			sets.Reconnect.Val = key.GetBool("Reconnect");
			var targetParams = default(TargetParams);
			targetParams.Width = key.GetInt("LastWidth");
			targetParams.Height = key.GetInt("LastHeight");
			targetParams.AspectX = key.GetInt("LastAspectX");
			targetParams.AspectY = key.GetInt("LastAspectY");
			// The rate is stored as an integer in hundredths: 2500 gives 25.0 and 2997 gives
			// 29.97. A missing value gives 0.
			targetParams.FrameRate = (double)key.GetInt("LastRate") * 0.01;
			sets.LastParams.Val = targetParams;
		}

		public void Set(SetsMisc sets, OnAir1Registry.Node var)
		{
			OnAir1Registry.Node key = var.GetKey("Settings");
			sets.DefPict1.Str = key.GetValue("DefaultPicture1");
			sets.DefPict2.Str = key.GetValue("DefaultPicture2");
			sets.Schedule1Path.Str = key.GetValue("SaveScript");
			sets.Schedule2Path.Str = key.GetValue("SaveScript1");
			sets.InsertMode.Val = key.GetBool("InsertMode");
			sets.KeepStartLineVisible.Val = key.GetBool("KeepStartLineVisible");
			sets.FindVisible.Val = key.GetBool("FindVisible");
			// The stored flag is inverted. MixerExpanded "1" gives MixerCollapsed false, and a
			// missing value gives true.
			sets.MixerCollapsed.Val = !key.GetBool("MixerExpanded");
			sets.ReplaceDeleteBoth.Val = key.GetBool("ReplaceBoth");
			sets.BackFadeDuration.Val = key.GetMSec("BackFadeDuration");
			sets.LogoFadeDuration.Val = key.GetMSec("LogoFadeDuration");
			// Starts from the indicator defaults and overwrites only LowBound. Verify runs before
			// the value is stored.
			var parameters = SoundIndicator.Parameters.Default;
			parameters.LowBound = key.GetInt("SoundBound");
			parameters.Verify();
			sets.MixerParameters.Val = parameters;
			sets.MinimalWatchDogTimeoutSec.Val = key.GetInt("WatchDogTimeout");
		}

		/// <summary>
		/// Reads the element at index as an integer. An index past the end yields null from
		/// ElementAtOrDefault, and ToIInt receives 0 as its fallback.
		/// </summary>
		private int ival(string[] arr, int index)
		{
			return arr.ElementAtOrDefault(index).NotNull().ToIInt(0);
		}

		public void Set(SetsInputs sets, OnAir1Registry.Node var)
		{
			OnAir1Registry.Node key = var.GetKey("Settings");
			// Split with an empty separator array splits on white space. Index 0 is Playback, 1 to
			// 6 are Input1 to Input6 and 7 is Aux. For example "80 100 90" gives Playback 80,
			// Input1 100, Input2 90 and 0 for the rest.
			string[] array = key.GetValue("SoundVolume").NotNull().Split(new char[0]);
			string[] array2 = key.GetValue("SoundMute").NotNull().Split(new char[0]);
			sets.Input1.Enabled.Val = key.GetBool("Input1Enable");
			sets.Input1.Audio.Str = key.GetValue("Input1Audio");
			// Only an element equal to 1 counts as muted. A missing element or any other number
			// leaves the input unmuted.
			sets.Input1.Mute.Val = (this.ival(array2, 1) == 1);
			sets.Input1.Volume.Val = this.ival(array, 1);
			sets.Input2.Enabled.Val = key.GetBool("Input2Enable");
			sets.Input2.Audio.Str = key.GetValue("Input2Audio");
			sets.Input2.Mute.Val = (this.ival(array2, 2) == 1);
			sets.Input2.Volume.Val = this.ival(array, 2);
			sets.Input3.Enabled.Val = key.GetBool("Input3Enable");
			sets.Input3.Audio.Str = key.GetValue("Input3Audio");
			sets.Input3.Mute.Val = (this.ival(array2, 3) == 1);
			sets.Input3.Volume.Val = this.ival(array, 3);
			sets.Input4.Enabled.Val = key.GetBool("Input4Enable");
			sets.Input4.Audio.Str = key.GetValue("Input4Audio");
			sets.Input4.Mute.Val = (this.ival(array2, 4) == 1);
			sets.Input4.Volume.Val = this.ival(array, 4);
			sets.Input5.Enabled.Val = key.GetBool("Input5Enable");
			sets.Input5.Audio.Str = key.GetValue("Input5Audio");
			sets.Input5.Mute.Val = (this.ival(array2, 5) == 1);
			sets.Input5.Volume.Val = this.ival(array, 5);
			sets.Input6.Enabled.Val = key.GetBool("Input6Enable");
			sets.Input6.Audio.Str = key.GetValue("Input6Audio");
			sets.Input6.Mute.Val = (this.ival(array2, 6) == 1);
			sets.Input6.Volume.Val = this.ival(array, 6);
			sets.Aux.Enabled.Val = key.GetBool("Aux1Enable");
			sets.Aux.Audio.Str = key.GetValue("Aux1Audio");
			sets.Aux.Mute.Val = (this.ival(array2, 7) == 1);
			sets.Aux.Volume.Val = this.ival(array, 7);
			sets.Playback.Mute.Val = (this.ival(array2, 0) == 1);
			sets.Playback.Volume.Val = this.ival(array, 0);
			// Each line's values live in the "InputsBag" subkey under names formed as line name
			// plus a suffix, such as "Live1_VideoID".
			OnAir1Registry.Node key2 = key.GetKey("InputsBag");
			this.SetLine(sets.LiveSet, key2, "Live1");
			this.SetLine(sets.LiveSet, key2, "Live2");
			this.SetLine(sets.LiveSet, key2, "Live3");
			this.SetLine(sets.LiveSet, key2, "Live4");
			this.SetLine(sets.LiveSet, key2, "Live5");
			this.SetLine(sets.LiveSet, key2, "Live6");
			this.SetLine(sets.LiveSet, key2, "LiveAux");
		}

		private void SetLine(SetsInputsLive sets, OnAir1Registry.Node bag, string name)
		{
			// The six values are copied as raw strings with no conversion, so a missing value
			// stores null.
			ItemCarry itemCarry = sets.FindOrCreateMember(name);
			((HashString)itemCarry.FindOrCreateMember("VideoID")).Str = bag.GetValue(name + "_VideoID");
			((HashString)itemCarry.FindOrCreateMember("AudioID")).Str = bag.GetValue(name + "_AudioID");
			((HashString)itemCarry.FindOrCreateMember("Used")).Str = bag.GetValue(name + "_Used");
			((HashString)itemCarry.FindOrCreateMember("TallyName")).Str = bag.GetValue(name + "_TallyName");
			((HashString)itemCarry.FindOrCreateMember("RegionName")).Str = bag.GetValue(name + "_RegionName");
			((HashString)itemCarry.FindOrCreateMember("RegionName2")).Str = bag.GetValue(name + "_RegionName2");
		}

		public void Set(SetsPages sets, OnAir1Registry.Node var)
		{
			OnAir1Registry.Node key = var.GetKey("Settings");
			OnAir1Registry.Node key2 = key.GetKey("FilePages");

			// Each subkey of "FilePages" becomes one SetsPage. It is appended to the list chosen
			// by its "Type" value.
			foreach (OnAir1Registry.Node node in key2.SubKeys.Values)
			{
				ItemList<SetsPage> itemList;
				switch (node.GetInt("Type"))
				{
				case 1:
					itemList = sets.Pict;
					break;
				case 2:
					itemList = sets.AlphaPict;
					break;
				case 3:
					itemList = sets.Film;
					break;
				case 4:
					itemList = sets.AlphaFilm;
					break;
				case 5:
					itemList = sets.Sound;
					break;
				case 6:
					itemList = sets.TitleScript;
					break;
				case 7:
					itemList = sets.Schedule;
					break;
				case 8:
					itemList = sets.Rpm;
					break;
				// A missing Type reads as 0, so it lands here together with any number outside 1
				// to 8.
				default:
					itemList = sets.TitleObj;
					break;
				}
				ItemList<SetsPage> itemList2 = itemList;
				SetsPage item = new SetsPage();
				((HashString)item).Str = node.GetValue("Name");
				((HashString)item.Path).Str = node.GetValue("Path");
				((HashString)item.Filter).Str = node.GetValue("Filter");
				((HashString)item.Object).Str = node.GetValue("Object");
				// "Defaults" holds space-separated numbers: 0 duration ms, 1 fade ms, 2 add mode,
				// 3 off duration ms, 4 off fade ms, 5 logo, 6 title. For example "5000 500 1 0 0 1
				// 2" gives a 5 s duration, a 0.5 s fade, AddAfter true, Replace false, Logo true
				// and Title false.
				string[] array = node.GetValue("Defaults").NotNull().Split(new char[0]);
				item.DefDuration.Val = TimeSpan.FromMilliseconds((double)this.ival(array, 0));
				item.DefFade.Val = TimeSpan.FromMilliseconds((double)this.ival(array, 1));
				item.DefOffDuration.Val = TimeSpan.FromMilliseconds((double)this.ival(array, 3));
				item.DefOffFade.Val = TimeSpan.FromMilliseconds((double)this.ival(array, 4));
				// Tri-state mapping: 1 gives true, 2 gives false, and anything else, including a
				// missing element, gives null. Node.GetNBool(name, 1, 2) uses the same mapping for
				// single values.
				int num = this.ival(array, 5);
				if (num != 1)
				{
					if (num != 2)
					{
						item.Logo.Val = null;
					}
					else
					{
						item.Logo.Val = new bool?(false);
					}
				}
				else
				{
					item.Logo.Val = new bool?(true);
				}
				int num2 = this.ival(array, 6);
				if (num2 != 1)
				{
					if (num2 != 2)
					{
						item.Title.Val = null;
					}
					else
					{
						item.Title.Val = new bool?(false);
					}
				}
				else
				{
					item.Title.Val = new bool?(true);
				}
				// Add mode 1 sets AddAfter and 0 sets Replace. Any other number leaves both false.
				// A missing element reads as 0, so Replace becomes true.
				int num3 = this.ival(array, 2);
				item.AddAfter.Val = (num3 == 1);
				item.Replace.Val = (num3 == 0);
				itemList2.Add(item);
			}
			// Each non-empty line of "CustomCommands" is read by its first character. "(", ")",
			// "+", "-" and "=" keep the rest verbatim, "*" prefixes "messageshout ", "?" prefixes
			// "waitshout ", and any other line gets "shout " before the whole line. For example
			// "?Ready" gives "waitshout Ready" and "Go" gives "shout Go".
			string[] array2 = key.GetValue("CustomCommands").NotNull().SplitLines();

			foreach (string text in array2)
			{
				if (!text.IsEmpty())
				{
					// Empty lines are skipped above, so text[0] and Substring(1) cannot fail here.
					// A one-character line yields an empty scmd.
					string scmd = text.Substring(1);
					char c = text[0];
					if (c != '(' && c != ')' && c != '+' && c != '-' && c != '=')
					{
						if (c != '*')
						{
							if (c != '?')
							{
								sets.Custom.Add(new Item
								{
									Str = "shout " + text
								});
							}
							else
							{
								sets.Custom.Add(new Item
								{
									Str = "waitshout " + scmd
								});
							}
						}
						else
						{
							sets.Custom.Add(new Item
							{
								Str = "messageshout " + scmd
							});
						}
					}
					else
					{
						sets.Custom.Add(new Item
						{
							Str = scmd
						});
					}
				}
			}
		}

		public void Set(SetsPrepare sets, OnAir1Registry.Node var)
		{
			OnAir1Registry.Node key = var.GetKey("Settings");
			sets.ReprepMpeg.Val = key.GetBool("ReloadMpeg");
			sets.ReprepAvi.Val = key.GetBool("ReloadAvi");
			sets.GlueFiles.Val = key.GetBool("GlueFiles");
			sets.CheckSchedule.Val = key.GetBool("CheckSheduleItems");
			sets.CheckScheduleTitles.Val = key.GetBool("CheckSheduleTitleItems");
			sets.RunMpegIndexator.Val = key.GetBool("AutoIndexerEnable");
			sets.NoChangeDuration.Val = key.GetBool("DisableAutoDuration");
			sets.CheckWavDifference.Val = key.GetBool("CheckWavDifference");
			sets.LoadReset.Val = key.GetBool("LoadReset");
			sets.ReprepGuardSeconds.Val = key.GetInt("MpegStartTime");
			sets.ReprepIntervalMinutes.Val = key.GetInt("MpegReloadTime");
			sets.IndexatorBandWidth.Val = key.GetInt("AutoIndexerRate");
			sets.LoadResetTimeoutSec.Val = key.GetInt("LoadResetTimeout");
			sets.GlueDuration.Val = key.GetMSec("GlueMinDuration");
			sets.WavDifference.Val = key.GetMSec("MaxWavDifference");
		}

		public void Set(SetsTime sets, OnAir1Registry.Node var)
		{
			OnAir1Registry.Node key = var.GetKey("Settings");
			sets.ShowBlockRemains.Val = key.GetBool("ShowTimeBlock");
			sets.UseTimeServer.Val = key.GetBool("TimeSource");
			sets.DurationRate.Val = key.GetInt("TimecodeRate");
			sets.FadeRate.Val = key.GetInt("CrossFadeRate");
			sets.LateHours.Val = key.GetInt("WaitTimeLate");
		}

		public void Set(SetsMirror sets, OnAir1Registry.Node var)
		{
			OnAir1Registry.Node key = var.GetKey("Settings");
			sets.Send.Val = key.GetBool("MirrorSend");
			sets.Listen.Val = key.GetBool("MirrorListen");
			sets.SendDisable.Val = key.GetBool("MirrorSendDisable");
			sets.ListenDisable.Val = key.GetBool("MirrorListenDisable");
			sets.SyncSchedules.Val = key.GetBool("MirrorSyncSchedules");
			sets.SyncSettings.Val = key.GetBool("MirrorSyncSettings");
			sets.SyncName.Str = key.GetValue("MirrorSyncName");

			// Each non-empty line of "MirrorMachine" becomes one entry in the send list.
			foreach (string text in key.GetValue("MirrorMachine").NotNull().SplitLines())
			{
				if (!text.IsEmpty())
				{
					sets.SendList.Add(new Item
					{
						Str = text
					});
				}
			}
		}

		public void Set(SetsLog sets, OnAir1Registry.Node var)
		{
			OnAir1Registry.Node key = var.GetKey("LogForm");
			// Only the first character of "Categories" matters. Logging is enabled when the text
			// begins with "1".
			sets.EnLog.Val = key.GetValue("Categories").NotNull().StartsWith("1");
			sets.EnReport.Val = key.GetBool("Reports");
			sets.EnDebugInfo.Val = key.GetBool("DebugInfo");
			// Only the Directory part of each stored path is kept.
			sets.LogFolder.Str = new PathInfo(key.GetValue("Folder")).Directory;
			sets.ReportFolder.Str = new PathInfo(key.GetValue("ReportsFolder")).Directory;
		}

		public void Set(SetsTitles sets, OnAir1Registry.Node var)
		{
			OnAir1Registry.Node key = var.GetKey("Settings");
			sets.Project.Str = key.GetValue("TitleConfig");
			sets.Logotype.Str = key.GetValue("TitleLogo");
			sets.ZOffset.Str = key.GetValue("TitleZBase");
			sets.AutoAssign.Val = key.GetBool("TitleAutoAssign");
			sets.Object1.Name.Str = key.GetValue("TitleObj1");
			sets.Object2.Name.Str = key.GetValue("TitleObj2");
			sets.Object3.Name.Str = key.GetValue("TitleObj3");
			sets.Object4.Name.Str = key.GetValue("TitleObj4");
			sets.Object5.Name.Str = key.GetValue("TitleObj5");
			sets.Object6.Name.Str = key.GetValue("TitleObj6");
			sets.Object7.Name.Str = key.GetValue("TitleObj7");
			sets.Object8.Name.Str = key.GetValue("TitleObj8");
			sets.Object1.Next.Val = key.GetInt("TitleObjNext1");
			sets.Object2.Next.Val = key.GetInt("TitleObjNext2");
			sets.Object3.Next.Val = key.GetInt("TitleObjNext3");
			sets.Object4.Next.Val = key.GetInt("TitleObjNext4");
			sets.Object5.Next.Val = key.GetInt("TitleObjNext5");
			sets.Object6.Next.Val = key.GetInt("TitleObjNext6");
			sets.Object7.Next.Val = key.GetInt("TitleObjNext7");
			sets.Object8.Next.Val = key.GetInt("TitleObjNext8");
		}

		public void Set(SetsRPM sets, OnAir1Registry.Node var)
		{
			OnAir1Registry.Node key = var.GetKey("Settings");
			sets.InitOnStart.Val = key.GetBool("InitRpmsOnStart");
			sets.RepeatHighlight.Val = key.GetBool("RpmRepeatHighlight");
			sets.PlayedHighlight.Val = key.GetBool("RpmPlayedHighlight");
			sets.RepeatWarning.Val = key.GetBool("RpmRepeatWarning");
			sets.PlayedWarning.Val = key.GetBool("RpmPlayedWarning");
			string[] array = key.GetValue("RPMServers").NotNull().SplitLines();

			foreach (string text in array)
			{
				if (!text.IsEmpty())
				{
					// Each non-empty line of "RPMServers" becomes one server, created with false
					// as its second argument.
					sets.Servers.Add(new SetsRPMServer(text, false));
				}
			}
		}

		/// <summary>
		/// Value names are built as "Def" plus the given name plus a suffix, such as
		/// "DefV1Duration" or "DefMicLogo". Set5 fills Duration, Cross, Logo, Titles and Title.
		/// Set3 skips Cross and Title, so Pause, AuxOn and AuxOff keep whatever those members
		/// already hold.
		/// </summary>
		public void Set(SetsDefParams sets, OnAir1Registry.Node var)
		{
			OnAir1Registry.Node key = var.GetKey("Settings");
			sets.WaitTime.Cross.Val = key.GetMSec("DefWaittimeCross");
			this.Set3(sets.Pause, key, "Pause");
			this.Set5(sets.Video1, key, "V1");
			this.Set5(sets.Video2, key, "V2");
			this.Set5(sets.Video3, key, "V3");
			this.Set5(sets.Video4, key, "V4");
			this.Set5(sets.Video5, key, "V5");
			this.Set5(sets.Video6, key, "V6");
			this.Set5(sets.Default1, key, "P1");
			this.Set5(sets.Default2, key, "P2");
			this.Set3(sets.AuxOn, key, "Mic");
			this.Set3(sets.AuxOff, key, "Nomic");
		}

		private void Set5(SetsCmdParams sets, OnAir1Registry.Node r, string name)
		{
			sets.Duration.Val = r.GetMSec("Def" + name + "Duration");
			sets.Cross.Val = r.GetMSec("Def" + name + "Cross");
			// Stored 1 gives true and 2 gives false. A missing value reads as 0 and gives null.
			sets.Logo.Val = r.GetNBool("Def" + name + "Logo", 1, 2);
			sets.Titles.Val = r.GetNBool("Def" + name + "Title", 1, 2);
			sets.Title.Str = r.GetValue("Def" + name + "Text");
		}

		private void Set3(SetsCmdParams sets, OnAir1Registry.Node r, string name)
		{
			sets.Duration.Val = r.GetMSec("Def" + name + "Duration");
			sets.Logo.Val = r.GetNBool("Def" + name + "Logo", 1, 2);
			sets.Titles.Val = r.GetNBool("Def" + name + "Title", 1, 2);
		}

		public void Set(SetsProgGuide sets, OnAir1Registry.Node var)
		{
			OnAir1Registry.Node key = var.GetKey("Settings");
			// Only 0, which includes a missing value, selects ByTime. Every other number selects
			// ByPrograms.
			sets.LimitBy.Val = ((key.GetInt("GuideLimitBy") == 0) ? LimitEnum.ByTime : LimitEnum.ByPrograms);
			sets.TimeBefore.Val = TimeSpan.FromMinutes((double)key.GetInt("GuideTimeBefore"));
			sets.TimeAfter.Val = TimeSpan.FromMinutes((double)key.GetInt("GuideTimeAfter"));
			// Stored in minutes, so 180 gives three hours. A negative number gives a negative
			// offset.
			sets.TimeZone.Val = TimeSpan.FromMinutes((double)key.GetInt("GuideXmlTimeZone"));
			sets.ProgramsBefore.Val = key.GetInt("GuideProgramsBefore");
			sets.ProgramsAfter.Val = key.GetInt("GuideProgramsAfter");
			// 0 and 1 map directly. Any other value becomes 2, so an unexpected number cannot
			// produce an enum value outside 0 to 2.
			int @int = key.GetInt("GuideNameFrom");
			ItemEnum<NameEnum> nameFrom = sets.NameFrom;
			int num;
			if (@int != 0)
			{
				if (@int != 1)
				{
					num = 2;
				}
				else
				{
					num = 1;
				}
			}
			else
			{
				num = 0;
			}
			nameFrom.Val = (NameEnum)num;
			sets.CommentPrefix.Str = key.GetValue("GuideCommentPrefix");
			sets.SLIniDescriptionName.Str = key.GetValue("GuidXmlDescParam");
			sets.FileTxt.Str = key.GetValue("GuideFile");
			sets.FileXml.Str = key.GetValue("GuideXmlFile");
			sets.XmlIconUrl.Str = key.GetValue("GuideXmlChIconUrl");
			sets.XmlChId.Str = key.GetValue("XmlChId");
			sets.XmlChName.Str = key.GetValue("XmlChName");
			sets.XmlLang.Str = key.GetValue("XmlLang");
			sets.WriteTxt.Val = key.GetBool("GuideEnable");
			sets.WriteXml.Val = key.GetBool("GuideXmlEnable");
			sets.XmlIcon.Val = key.GetBool("GuideXmlChIcon");
		}

		public void Set(SetsGpi sets, OnAir1Registry.Node var)
		{
			OnAir1Registry.Node key = var.GetKey("Settings");
			// Lines of "GPIActions" are taken in pairs: the first line is the title and the next
			// is the command. Empty lines are not skipped, so they still count in the pairing. An
			// unpaired last line is dropped.
			string[] array = key.GetValue("GPIActions").NotNull().SplitLines();
			string text = null;

			foreach (string text2 in array)
			{
				if (text == null)
				{
					text = text2;
				}
				else
				{
					SetsGpiAction setsGpiAction = new SetsGpiAction();
					// The action name comes from FreeName with the base "Action1". Events read
					// below link to actions by position in this list, so the actions must be
					// filled first.
					setsGpiAction.Str = sets.Actions.FreeName("Action1", Incrementor.None);
					((HashString)setsGpiAction.Title).Str = text;
					((HashString)setsGpiAction.Command).Str = text2;
					sets.Actions.Add(setsGpiAction);
					text = null;
				}
			}
			string[] array2 = key.GetValue("GPIEvents").NotNull().SplitLines();

			foreach (string value in array2)
			{
				if (!value.IsEmpty())
				{
					SetsGpiEvent setsGpiEvent = new SetsGpiEvent();
					StringParser stringParser = new StringParser(value);
					// The first number does two jobs. 100 makes the event an output and anything
					// else an input. The same number is also an index into Actions, and an
					// action's name is linked only when the index is below the action count.
					int num = stringParser.GetInt(0);
					setsGpiEvent.Type.Val = ((num == 100) ? SLGPIFace.Types.Output : SLGPIFace.Types.Input);
					if (num < sets.Actions.Count)
					{
						((HashString)setsGpiEvent.Action).Str = ((HashString)sets.Actions[num]).Str;
					}
					setsGpiEvent.ActiveState.Val = stringParser.GetBOOL();
					// One stored number fills both PulseMs and TimeoutSec.
					int int2 = stringParser.GetInt(0);
					setsGpiEvent.PulseMs.Val = int2;
					setsGpiEvent.TimeoutSec.Val = int2;
					((HashString)setsGpiEvent).Str = stringParser.GetSplitted('|');
					((HashString)setsGpiEvent.Title).Str = stringParser.GetTail();
					sets.Events.Add(setsGpiEvent);
				}
			}
			// Lines of "GPIEvents1" extend events already created above. The name before "|"
			// selects the event, and lines naming no known event are ignored. Next come three
			// flags, then the on and off titles split at a tab.
			string[] array3 = key.GetValue("GPIEvents1").NotNull().SplitLines();

			foreach (string value2 in array3)
			{
				if (!value2.IsEmpty())
				{
					StringParser stringParser2 = new StringParser(value2);
					SetsGpiEvent setsGpiEvent2 = sets.Events.Find(stringParser2.GetSplitted('|'));
					if (setsGpiEvent2 != null)
					{
						setsGpiEvent2.CmdPulse.Val = stringParser2.GetBOOL();
						setsGpiEvent2.CmdOn.Val = stringParser2.GetBOOL();
						setsGpiEvent2.CmdOff.Val = stringParser2.GetBOOL();
						((HashString)setsGpiEvent2.TitleOn).Str = stringParser2.GetSplitted('\t');
						((HashString)setsGpiEvent2.TitleOff).Str = stringParser2.GetTail();
					}
				}
			}
			// Lines of "GPIEvents2" refine the type set from "GPIEvents". Code 2 picks the contact
			// kind that keeps the input or output direction, code 3 picks relay, and any other
			// code leaves the type unchanged.
			string[] array4 = key.GetValue("GPIEvents2").NotNull().SplitLines();

			foreach (string value3 in array4)
			{
				if (!value3.IsEmpty())
				{
					StringParser stringParser3 = new StringParser(value3);
					SetsGpiEvent setsGpiEvent3 = sets.Events.Find(stringParser3.GetSplitted('|'));
					if (setsGpiEvent3 != null)
					{
						switch (stringParser3.GetInt(0))
						{
						case 2:
							setsGpiEvent3.Type.Val = (setsGpiEvent3.Type.Val.IsInput() ? SLGPIFace.Types.ContactIn : SLGPIFace.Types.ContactOut);
							break;
						case 3:
							setsGpiEvent3.Type.Val = SLGPIFace.Types.Relay;
							break;
						}
					}
				}
			}
		}

		public void Set(SetsSplitEditor sets, OnAir1Registry.Node var)
		{
			OnAir1Registry.Node key = var.GetKey("SplitEditorForm");
			sets.PartHeader.Str = key.GetValue("PartHeader");
			sets.InsertHeader.Str = key.GetValue("InsertionHeader");
			sets.DoPart.Val = key.GetBool("CommentPart");
			sets.DoInsert.Val = key.GetBool("CommentInsert");
			sets.CommentsAsBlocks.Val = key.GetBool("CommentsBlock");
		}

		public void Set(SetsAutoloader sets, OnAir1Registry.Node var)
		{
			OnAir1Registry.Node key = var.GetKey("Settings");
			sets.Enable.Val = key.GetBool("Autoload");
			sets.SwitchImmediately.Val = key.GetBool("AutoloadSwitchImmediately");
			sets.Folder.Str = key.GetValue("AutoloadFolder");
			sets.CustomSuffix.Str = key.GetValue("AutoloadSuffixCustom");
			sets.PreloadHours.Val = key.GetInt("AutoloadLoadHours");
			sets.PreloadMinutes.Val = key.GetInt("AutoloadLoad");
			sets.PreswitchSeconds.Val = key.GetInt("AutoloadSwitch");
			// Same clamping as GuideNameFrom: 0 and 1 map directly and any other value becomes 2.
			int @int = key.GetInt("AutoloadSuffixUse");
			ItemEnum<SetsAutoloader.SuffixEnum> suffix = sets.Suffix;
			int num;
			if (@int != 0)
			{
				if (@int != 1)
				{
					num = 2;
				}
				else
				{
					num = 1;
				}
			}
			else
			{
				num = 0;
			}
			suffix.Val = (SetsAutoloader.SuffixEnum)num;
		}

		public void Set(SetsCPU sets, OnAir1Registry.Node var)
		{
			OnAir1Registry.Node key = var.GetKey("Settings");
			// The integer is widened to long, so a stored mask with its top bit set becomes a
			// negative long.
			sets.Affinity.Val = (long)key.GetInt("CPUMask");
			// A zero or missing mask is replaced by -1L, which has every bit set.
			if (sets.Affinity.Val == 0L)
			{
				sets.Affinity.Val = -1L;
			}
		}

		/// <summary>
		/// Every group reads only its own values from the same node and none uses another group's
		/// result. The order of these calls therefore affects nothing but the order of side
		/// effects.
		/// </summary>
		public void Set(Settings sets, OnAir1Registry.Node var)
		{
			this.Set(sets.General, var);
			this.Set(sets.Configuration, var);
			this.Set(sets.Misc, var);
			this.Set(sets.Inputs, var);
			this.Set(sets.Pages, var);
			this.Set(sets.Prepare, var);
			this.Set(sets.Time, var);
			this.Set(sets.Mirror, var);
			this.Set(sets.Log, var);
			this.Set(sets.Titles, var);
			this.Set(sets.RPM, var);
			this.Set(sets.DefParams, var);
			this.Set(sets.ProgGuide, var);
			this.Set(sets.GPI, var);
			this.Set(sets.SplitEditor, var);
			this.Set(sets.Autoloader, var);
			this.Set(sets.CPU, var);
		}

		public class Node
		{
			/// <summary>
			/// Returned by GetKey for missing subkeys, so chained lookups such as
			/// GetKey("Settings").GetBool(...) never meet null.
			/// </summary>
			private static Node Empty = new Node();

			public Dictionary<string, Node> SubKeys;

			public Dictionary<string, string> Values;

			public Node()
			{
				this.SubKeys = new Dictionary<string, Node>();
				this.Values = new Dictionary<string, string>();
			}

			/// <summary>
			/// Copies one key recursively. Each subkey is opened, copied into a child Node and
			/// disposed before the next one. The dictionaries use the default case-sensitive
			/// comparer, so lookups must match the stored spelling exactly.
			/// </summary>
			public Node(RegistryKey key) : this()
			{
				string[] subKeyNames = key.GetSubKeyNames();

				foreach (string text in subKeyNames)
				{
					using (RegistryKey registryKey = key.OpenSubKey(text))
					{
						this.SubKeys.Add(text, new Node(registryKey));
					}
				}

				string[] valueNames = key.GetValueNames();

				foreach (string text2 in valueNames)
				{
					// Only String and DWord values are kept, with DWords stored as text. Values of
					// any other kind are skipped, and GetValue returns null for them.
					switch (key.GetValueKind(text2))
					{
					case RegistryValueKind.String:
						this.Values.Add(text2, (string)key.GetValue(text2));
						break;
					case RegistryValueKind.DWord:
						this.Values.Add(text2, ((int)key.GetValue(text2)).ToIString());
						break;
					}
				}
			}

			public Node GetKey(string name)
			{
				Node result;
				// A missing subkey yields the shared empty node instead of null.
				return this.SubKeys.TryGetValue(name, out result) ? result : Empty;
			}

			public string GetValue(string name)
			{
				// Returns null for a name that is absent or whose value was skipped during
				// copying.
				string result = null;
				this.Values.TryGetValue(name, out result);
				return result;
			}

			public bool GetBool(string name)
			{
				// True only for the text "1", which a DWord of 1 also becomes during copying.
				// "true", "2" and a missing value all give false.
				return this.GetValue(name) == "1";
			}

			public bool? GetNBool(string name, int t, int f)
			{
				// Maps value t to true and f to false. Anything else gives null, including a
				// missing value, which GetInt turns into 0.
				int @int = this.GetInt(name);
				bool? result;
				if (@int != t)
				{
					if (@int != f)
					{
						result = null;
						return result;
					}
					result = new bool?(false);
				}
				else
				{
					result = new bool?(true);
				}
				return result;
			}

			public int GetInt(string name)
			{
				// A missing or unparsable value gives 0, the fallback passed to ToIInt.
				return this.GetValue(name).NotNull().ToIInt(0);
			}

			public TimeSpan GetMSec(string name)
			{
				// Treats the integer as milliseconds: 1500 gives 1.5 seconds and a missing value
				// gives zero.
				return TimeSpan.FromMilliseconds((double)this.GetInt(name));
			}
		}
	}
}
