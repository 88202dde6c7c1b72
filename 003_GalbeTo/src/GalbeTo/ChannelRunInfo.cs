/*
 * Keeps the run-time side of one capture channel: it binds the channel's saved settings to a
 * capture device and to one output-file object per file entry in the channel's group. The
 * constructor picks the inputs, and SetInput rebuilds the file list. PrepareFiles or
 * PrepareFilesExt name the files, PrepareCapture arms the device, StartCapture and StopCapture run
 * it, and Tick is called repeatedly to read state and statistics. InCapture and InHotWait are set
 * when a request is issued but cleared in Tick once State confirms the stop. The Show methods turn
 * State, errors and statistics into WPF colours, text and tooltips.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using EvveVex;
using DrateBex;
using Common;

namespace GalbeTo
{
	/// <summary>
	/// The capture calls (FDPrepare, FDStart, HotStart, FDStop and others), State, CaptureOk and
	/// the Video and Audio device fields are inherited from FDExtCaptureFace.
	/// </summary>
	public class ChannelRunInfo: FDExtCaptureFace
	{
		#region run-time 

		/// <summary>
		/// Group and Files are derived from these settings and must be rebuilt through UpdateFiles
		/// when the group changes.
		/// </summary>
		public ChannelSaveInfo SaveInfo;
		public GroupSaveInfo Group;
		/// <summary>
		/// Holds one entry per FileSaveInfo in Group, in the group's order; ShowFile,
		/// OpenFileFolder and the Ext naming counter all index by this order.
		/// </summary>
		public List<FileRunInfo> Files;
		/// <summary>
		/// Device status texts filled by CheckInputOpened and CheckInputValid in SetInput, and
		/// replaced by the device error when the device cannot be set.
		/// </summary>
		public TransString VideoInfo, AudioInfo;

		public bool NoSettings { get { return InCapture || InHotWait; } } // to enable/disable capture settings

		/// <summary>
		/// Set when capture starts, or in PrepareCapture when hot-prepared; cleared only by Tick,
		/// after State reaches stopped or waiting, or when CaptureOk drops.
		/// </summary>
		public bool InCapture;
		/// <summary>
		/// Set from CaptureOk by HotPrepare; cleared by Tick once State is stopped after
		/// HotUnprepare or AbortCapture.
		/// </summary>
		public bool InHotWait;
		/// <summary>
		/// Time used to build output file names; it is updated at prepare and at stop, so names
		/// read after a stop use the stop time.
		/// </summary>
		public DateTime FileNameTime;
		/// <summary>
		/// Pending-stop flags: a stop request sets them, and Tick clears the matching In flag once
		/// State confirms the stop.
		/// </summary>
		bool InCaptureStopping;
		bool InHotWaitStopping;

		#endregion

		#region construction, destruction

		/// <summary>
		/// Files is created empty first because SetInput ends with UpdateFiles, which deletes any
		/// existing entries and fills the list from Group.
		/// </summary>
		public ChannelRunInfo(ChannelSaveInfo saveinfo)
		{
			SaveInfo = saveinfo;
			Group = SaveInfo.GetGroup();
			Files = new List<FileRunInfo>();
			// Gives file names a time to use before the first prepare.
			FileNameTime = DateTime.Now;
			Create(SaveInfo.Str);
			// A null input id means no device has been chosen yet; the least used input is stored
			// back into the settings, so later runs reuse it.
			if (SaveInfo.Input.Id.Str == null)
			{
				FDExtPreview.EntryInput input = FDExtPreview.Instance.FindLeastUsedInput();
				SaveInfo.Input.Id.Str = input.Info.UniqueName;
				SaveInfo.Input.Name.Str = input.Info.FriendlyName;
			}

			// set channel
			SetInput();
			SetPriority(SaveInfo.CPU.Priority.Val);
			if (IsCaptureEx)
			{
				// With the extended interface a 64-bit mask is used, and a stored Affinity64 of 0
				// falls back to the older value: Affinity64 0 with Affinity 3 gives mask 3.
				long affinity = SaveInfo.CPU.Affinity64.Val;
				if (affinity == 0)
					affinity = SaveInfo.CPU.Affinity.Val;
				
				SetCPUAffinity64(affinity);
			}
			else
			{
				// old version
				if (DrateBex.CPUAffinity.CPUCount < 32)
					SetCPUAffinity((uint)SaveInfo.CPU.Affinity.Actual);
			}
		}

		/// <summary>
		/// Every existing file is deleted on the driver side before Group is read again; each new
		/// FileRunInfo applies its format in its constructor.
		/// </summary>
		public void UpdateFiles()
		{
			// clear files
			foreach (FileRunInfo file in Files)
				file.Delete();
			Files.Clear();
			Group = SaveInfo.GetGroup();
			// fill and send to driver
			foreach (FileSaveInfo file in Group)
				Files.Add(new FileRunInfo(this, file));
		}
		/// <summary>
		/// Re-applies settings only to the first file whose FormatInfo equals info; the loop stops
		/// there.
		/// </summary>
		public void UpdateFile(FileFormatInfo info)
		{
			foreach (FileRunInfo file in Files)
				if (file.FormatInfo == info)
				{
					file.ApplyInfo();
					break;
				}
		}
		public void AddFile(FileAndFormat ff)
		{ 
			// Changes that belong to a group other than the current one are ignored.
			if (Group != ff.Group)
				return;
			Files.Add(new FileRunInfo(this, ff.File));
		}
		public void DeleteFile(FileAndFormat ff) // call before removing from the equivalent FilesSaveInfo
		{
			if (Group != ff.Group)
				return;
			// The loop breaks right after Remove, so the list is not enumerated again after it has
			// been changed.
			foreach (FileRunInfo file in Files)
				if (file.SaveInfo == ff.File)
				{
					file.Delete(); // send to driver
					Files.Remove(file);
					break;
				}
		}

		/// <summary>
		/// This hides the base Close rather than overriding it, so it runs only when called through
		/// a ChannelRunInfo reference. A running capture is stopped, or a hot preparation undone,
		/// before the files and then the base are closed.
		/// </summary>
		public new void Close()
		{
			if (InCapture)
				FDStop();
			else if (InHotWait)
				FDHotUnprepare();
			foreach (FileRunInfo file in Files)
				file.Close();
			base.Close();
		}

		#endregion

		#region inputs

		public void SetInput()
		{
			// Both flags start false, so a device that cannot be set stays in error.
			Video.Ok = false;
			Audio.Ok = false;

			// check video input
			Video.Name = SaveInfo.Input.Name.Str;
			string vuid = SaveInfo.Input.Id.Str; // unique name of video input
			string auid = SaveInfo.AudioInput.Id.Str;

			bool onOff = SaveInfo.UseAudioInput.Val;
			// An empty audio input id falls back to the video input, and the saved audio input is
			// copied from the video input so the settings match.
			if (auid.IsEmpty())
			{
				auid = vuid;
				SaveInfo.AudioInput.SetFrom(SaveInfo.Input);
			}
			Audio.Name = SaveInfo.AudioInput.Name.Str;

			// The video device is set only when the preview reports the input as opened; otherwise
			// Video.Ok stays false and VideoInfo keeps the text from the check.
			if (FDExtPreview.Instance.CheckInputOpened(vuid, ref VideoInfo, ref AudioInfo))
			{
				// input exists
				SetVideoDevice(vuid);
				if (!Video.Ok)
					VideoInfo = Video.Error;
			}

			TransString invalid = null;
			// With separate audio off, SetAudioDevice is still called, with false as its second
			// argument.
			if (onOff)
			{
				if (FDExtPreview.Instance.CheckInputValid(auid, ref invalid, ref AudioInfo))
				{
					// audio input exists
					SetAudioDevice(auid, true);
					if (!Audio.Ok)
						AudioInfo = Audio.Error;
				}
				else // audio input does not exists
					AudioInfo = invalid;
			}
			else
				SetAudioDevice(auid, false);

			// File formats depend on the device format, so the files are rebuilt after the inputs
			// change.
			UpdateFiles();
		}

		/// <summary>
		/// An invalid channel reports the base error report first. Otherwise VideoInfo is used,
		/// replaced by the not-found text when the saved input id is missing from Inputs.
		/// </summary>
		public bool IsVideoError(out TransString text)
		{
			if (!Valid)
			{
				text = ErrorReport(false);
				return true;
			}
			text = VideoInfo;
			if (Video.Ok)
				return false;
			if (!Inputs.Contains(SaveInfo.Input.Id.Str))
				text = FDExtPreview.NotFound;
			return true;
		}
		/// <summary>
		/// Audio errors count only with the extended interface and a separate audio input; in other
		/// cases false is returned, but text still carries AudioInfo.
		/// </summary>
		public bool IsAudioError(out TransString text)
		{
			text = AudioInfo;
			if (!IsCaptureEx || !UseAudio)
				return false;
			if (Audio.Ok)
				return false;
			if (!Inputs.Contains(SaveInfo.AudioInput.Id.Str))
				text = FDExtPreview.NotFound;
			return true;
		}
		/// <summary>
		/// Builds one text from the device names and their messages; the audio lines are left out
		/// when no separate audio is used.
		/// </summary>
		public bool IsError(out TransString text)
		{
			TransString va, aa;
			bool v = IsVideoError(out va);
			if (!UseAudio)
			{
				text = TransString.JoinLines(Video.Name, va);
				return v;
			}
			bool a = IsAudioError(out aa);
			text = TransString.JoinLines(Video.Name, va, Audio.Name, aa);
			return v || a;
		}

		// viewer
		public void ShowVideoInfo(ContentControl ctl)
		{
			if (IsVideoError(out TransString text))
				ctl.ShowText(true, text);
			else
				ctl.ShowText(false, FDExtPreview.VideoInfo(Video.Format.Width, Video.Format.Height, Video.Format.FrameRate, Video.Format.FDFields));
		}
		/// <summary>
		/// Without a separate audio input, the audio description is taken from the video format,
		/// and nothing is shown while the video is in error.
		/// </summary>
		public void ShowAudioInfo(ContentControl ctl)
		{
			if (!IsCaptureEx || !UseAudio)
			{
				if (IsVideoError(out TransString verr))
					ctl.ShowText(false, (TransString)null);
				else
					ctl.ShowText(false, FDExtPreview.AudioInfo(Video.Format.AudioSamples, Video.Format.AudioChannels));
				return;
			}
			if (IsAudioError(out TransString text))
				ctl.ShowText(true, text);
			else
				ctl.ShowText(false, FDExtPreview.AudioInfo(Audio.Format.AudioSamples, Audio.Format.AudioChannels));
		}

		// for old alerts
		public TransString DeviceInfoString()
		{
			// Without separate audio, the video name is followed by either the error or both info
			// texts. With it, both checks run and an empty entry separates the video lines from
			// the audio lines.
			if (!UseAudio)
			{
				if (IsVideoError(out TransString verr))
					return TransString.JoinLines(Video.Name, verr);
				else
					return TransString.JoinLines(Video.Name, VideoInfo, AudioInfo);
			}
			IsVideoError(out TransString vtext);
			IsAudioError(out TransString atext);
			return TransString.JoinLines(Video.Name, vtext, "", Audio.Name, atext);
		}

		#endregion

		#region view info

		/// <summary>
		/// GetReport fills {0} with Dropped and {1} with Fullness.
		/// </summary>
		static TransString ReportCapture = "#ReportCapture#Dropped frames {0},  {1}% buffer fullness";
		static TransString ReportIdle = "#ReportIdle#Dropped frames {0}";

		public TransString GetReport()
		{
			// Buffer fullness is reported only while capturing.
			return InCapture ? ReportCapture.Format(Dropped, Fullness) : ReportIdle.Format(Dropped);
		}
		public void ShowViewInfo(FrameworkElement elem)
		{
			// On a device error the element turns orange and the error goes into the tooltip,
			// while the text keeps the dropped-frames report.
			if (IsError(out TransString verr))
			{
				elem.Trans().Background = Brushes.Orange;
				elem.Trans().Text = GetReport();
				elem.Trans().ToolTip = verr; // report device error as tooltip
			}
			else
			{
				// Any dropped count above zero turns the element yellow; zero or less leaves no
				// background.
				elem.Trans().Background = (Dropped <= 0) ? null : Brushes.Yellow; // new frame drops
				elem.Trans().Text = GetReport(); // ready for capture OR capture in progress
				elem.Trans().ToolTip = null;
			}
		}
		#endregion

		#region capture state

		/// <summary>
		/// Tick ends a stop request on stopped (0) or waiting (3), and ShowState maps each code to
		/// a colour and caption.
		/// </summary>
		const int StateStopped = 0;
		const int StatePreparing = 1;
		const int StatePrepared = 2;
		const int StateWaiting = 3;
		const int StateRunning = 4;
		const int StateFailed = 5;
		const int StateStopOnError = 6;
		const int StateCatastrophic = 7;

		public bool IsCatastrophic(out string err)
		{
			// err always receives CaptureError, whether or not the state is catastrophic.
			err = CaptureError;
			return State == StateCatastrophic;
		}
		public bool IsRunning()
		{
			// Preparing and prepared also count as running, not only StateRunning.
			return State == StateRunning || State == StatePreparing || State == StatePrepared;
		}
		public bool CanRestart()
		{
			return State == StateStopOnError;
		}
		public bool IsStopped()
		{
			return State == StateStopped;
		}
		public bool IsWaiting()
		{
			return State == StateWaiting;
		}
		public void SetCatastrophic(string err)
		{
			CaptureError = err;
			State = StateCatastrophic;
		}

		public void ShowState(Border bar, TextBlock title)
		{
			// A device error takes precedence over every capture state, and the method returns
			// before State is looked at.
			if (IsError(out TransString err))
			{
				bar.Background = Brushes.Orange;
				bar.Trans().ToolTip = err;
				title.Trans().Text = TransString.Join("  ", SaveInfo.Str, CapError);
				return;
			}

			Brush brush;
			TransString text;
			switch (State)
			{
				// Catastrophic is the only red state, but it shares the stop-on-error caption.
				case StateCatastrophic:
					brush = Brushes.Red;
					text = CapStopOnError;
					break;
				case StateFailed:
					brush = Brushes.Orange;
					text = CapFailed;
					break;
				case StatePrepared:
					brush = Brushes.Yellow;
					text = CapPrepared;
					break;
				case StatePreparing:
					brush = Brushes.Yellow;
					text = CapPreparing;
					break;
				case StateWaiting:
					brush = Brushes.Cyan;
					text = CapWaiting;
					break;
				case StateRunning:
					brush = Brushes.Lime;
					text = CapRunning;
					break;
				case StateStopOnError:
					brush = Brushes.Orange;
					text = CapStopOnError;
					break;
				case StateStopped:
					brush = Brushes.Transparent;
					text = CapStopped;
					break;
				default:
					// Unknown state values clear both the brush and the text.
					brush = null;
					text = null;
					break;
			}
			bar.Background = brush;
			// With no capture error the title is just the channel name; otherwise the error joins
			// the tooltip and the title gets the error mark.
			if (CaptureError == null)
			{
				bar.Trans().ToolTip = text;
				title.Trans().Text = (TransString)SaveInfo.Str;
				return;
			}
			bar.Trans().ToolTip = TransString.JoinLines(text, CaptureError);
			title.Trans().Text = TransString.Join("  ", SaveInfo.Str, CapError);
		}

		public void ShowFile(int index, ContentControl ctl)
		{
			// An index past the end of Files hides the control, so a fixed set of controls can
			// show a shorter list.
			if (index >= Files.Count)
			{
				ctl.Visibility = Visibility.Collapsed;
				return;
			}
			ctl.Visibility = Visibility.Visible;
			// The tooltip is the output file name, built from FileNameTime unless a name is
			// already set, followed by the statistics legend.
			ctl.ToolTip = Files[index].GetFileName(FileNameTime) + "\n" + (string)CapStats;
			Files[index].ShowViewInfo(ctl);
		}
		public void ShowFileCapture(int index, ContentControl ctl)
		{
			// Unlike ShowFile, an index past the end leaves the control untouched.
			if (index >= Files.Count)
				return;
			ctl.ToolTip = Files[index].GetFileName(FileNameTime) + "\n" + (string)CapStats;
			Files[index].ShowViewCaptureInfo(ctl);
		}
		public void OpenFileFolder(int index)
		{
			if (index >= Files.Count)
				return;
			PathInfo.OpenFolder(SettingsSaveInfo.Instance.General.Files.FileFolder(SaveInfo, Files[index].SaveInfo));
		}
		public void FileNamesChanged()
		{
			// Clearing OutputFile makes GetFileName build each name from the current naming
			// settings on its next call.
			foreach (FileRunInfo file in Files)
				file.OutputFile = null;
		}

		public static TransString CapError = "#ERROR";
		public static TransString CapStats = "#File size, current data rate, (average data rate)";
		public static TransString CapWarnFields = "#WarnFields#WARNING: field order of selected capture device differs from default field order of selected video codec.\nThere can be problems with playback of captured files in SolreTia application.\nPossibly the 'Change fields order' option should be turned on in the video compression settings";

		public static TransString CapFailed = "#Capture failed";
		public static TransString CapPrepared = "#Capture prepared";
		public static TransString CapPreparing = "#Capture preparing";
		public static TransString CapWaiting = "#Capture waiting";
		public static TransString CapRunning = "#Capture running";
		public static TransString CapStopOnError = "#Capture stopped on error";
		public static TransString CapStopped = "#Capture stopped";

		/// <summary>
		/// One output file of the channel. It shares the channel's device through FileInfoBase and
		/// keeps the saved file entry, the format settings for the current input format, and
		/// running size and rate statistics.
		/// </summary>
		public class FileRunInfo: FileInfoBase
		{
			public ChannelRunInfo Channel;
			public FileSaveInfo SaveInfo;
			public FileFormatInfo FormatInfo;
			public FileStats Stats;

			public string ErrorText; // plugin loading error, unsupported format

			public FileRunInfo(ChannelRunInfo channel, FileSaveInfo saveinfo): base(channel)
			{
				Channel = channel;
				SaveInfo = saveinfo;
				// Statistics use a one-second interval; ApplyInfo then configures the file from
				// the saved settings.
				Stats.Interval = TimeSpan.FromSeconds(1);
				ApplyInfo();
			}

			/// <summary>
			/// Closes the file and, only when the device is ok, looks up the saved format for the
			/// device's current input format. A new input format gets a default entry, which is
			/// added to the saved file and queued for the files view. A known format has its plugin
			/// refreshed from the loaded plugins. Output format, plugin, codec parameters (only
			/// when non-empty), fcc and audio mode are then sent in that order.
			/// </summary>
			public void ApplyInfo()
			{
				Close();
				if (!Face.DeviceOk)
					return;
				// get format info from save info ( <=> AVFormat )
				FormatInfo = SaveInfo.GetFormat(InputFormat.From(Face.Format));
				// device changed or new: if no settings are available, create default settings
				if (FormatInfo == null)
				{
					FormatInfo = GetDefaultFormat(Face.Format);
					SaveInfo.AddFormat(FormatInfo);
					FilesView.Update.Include(SaveInfo);
				}
				else
					UpdatePlugin(FormatInfo);
				// use the old or new format as output
				Format = FormatInfo.Format.Val;
				// set the plugin
				SetPlugin(FormatInfo.Plugin.Val.Id);
				// set the codec and parameters
				if (FormatInfo.Params.Val != null && FormatInfo.Params.Val.Length > 0)
					SetParams(FormatInfo.Params.Val);
				// set fcc and audio mode
				SetFcc(FormatInfo.Fcc.Val);
				SetAudioMode(FormatInfo.AudioMode.Val);
				// update format text, params title, fcc title
				UpdateText();
			}

			/// <summary>
			/// The device format becomes the output unchanged, with the first loaded plugin;
			/// Plugins[0] needs at least one plugin loaded.
			/// </summary>
			FileFormatInfo GetDefaultFormat(AVFormat input)
			{
				return new FileFormatInfo()  
				{ 
					Input = { Val = InputFormat.From(input) },
					Format = { Val = input },
					Plugin = { Val = Plugins[0] } // first plugin is default
				};
			}

			public void ShowSettingsDialog(Window parent)
			{
				// After the base dialog, the parameters and output format are copied back into
				// FormatInfo, so the saved settings follow the dialog.
				base.ShowSettingsDialog(parent);
				byte[] @params;
				GetParams(out @params);
				FormatInfo.Params.Val = @params;
				FormatInfo.Format.Val = Format;
			}

			void UpdatePlugin(FileFormatInfo info) // take the saved plugin from the loaded plugins
			{
				// Matching is by Id; when no loaded plugin has that id, the saved value is kept.
				foreach (PluginInfo plugin in Plugins)
					if (plugin.Id == info.Plugin.Val.Id)
					{
						info.Plugin.Val = plugin;
						break;
					}
			}
			void UpdateText()
			{
				// Texts and the plugin extension and filter are copied into the saved format only
				// when both the plugin and the video format are ok.
				if (PluginOk && VideoFormatOk)
				{
					FormatInfo.FormatText.Str = VideoFormatText;
					FormatInfo.ParamsText.Str = ParamsText();
					FormatInfo.FccText.Str = FccText;
					FormatInfo.AudioModeText.Str = AudioModeText;

					// The plugin value is changed as a local and then stored back through
					// Plugin.Val.
					PluginInfo pli = FormatInfo.Plugin.Val;
					pli.Ext = PluginExt;
					pli.Filter = PluginFilter;
					FormatInfo.Plugin.Val = pli;
				}
				
				// A plugin error takes precedence over a format error; null means neither.
				ErrorText = !PluginOk ? PluginText : (!VideoFormatOk ? VideoFormatText : null);
			}

			public bool IsError { get { return !ErrorText.IsEmpty(); } }

			// view info
			public void AddWarning(TextBlock t)
			{
				// Nothing is added unless the output format's field-order check against the device
				// format reports a mismatch.
				if (!Format.FieldsWarning(Face.Format))
					return;
				Run warning = new Run("!!!")
				{
					Background = Brushes.Yellow
				};
				warning.Trans().ToolTip = CapWarnFields;
				t.Inlines.Add(warning);
				t.Inlines.Add(new Run("   "));
			}
			public void ShowViewInfo(ContentControl ctl)
			{
				// Reuses the TextBlock already in the control, or creates one, and clears it so
				// each call starts fresh.
				TextBlock t = ctl.Content as TextBlock ?? new TextBlock();
				t.Inlines.Clear();
				 
				Run filenum = new Run(SaveInfo.Str+"   ") { FontWeight = FontWeights.Bold }; 
				t.Inlines.Add(filenum);
				// Plugin, format and file errors are collected into one tooltip, each on its own
				// line; any of them switches the view to the error item.
				SM tip = ""; // notes
				if (!PluginOk)
					tip.SepLine().Add(PluginText); // this is TransString
				if (!VideoFormatOk)
					tip.SepLine().Add(VideoFormatText); // this is TransString
				if (!FileOk)
					tip.SepLine().Add(FileError);

				if (tip.Length > 0)
				{
					// error
					Run erroritem = new Run();
					erroritem.Trans().ToolTip = tip.ToString();
					erroritem.Trans().Text = CapError;
					t.Background = Brushes.Orange; // <==== ERROR
					t.Inlines.Add(erroritem);
				}
				else
				{
					// ok
					t.Background = null;
					AddWarning(t);

					Run stats = new Run();
					stats.Trans().Text = Stats.GetText();
					
					t.Inlines.Add(stats);
				}
				ctl.Content = t;
			}
			public void GetCaptureInfo(DateTime time)
			{
				// Reads capture info first, then feeds the file size at time into the statistics,
				// which supply Rate and LastRate to Tick.
				GetCaptureInfo();
				Stats.Tick(time, FileSize);
			}
			public void ShowViewCaptureInfo(ContentControl ctl)
			{
				if (!FileOk)
					return; // file error detected above in ShowViewInfo

				// Unlike ShowViewInfo, this shows no error item and no background.
				TextBlock t = ctl.Content as TextBlock ?? new TextBlock();
				t.Inlines.Clear();

				Run filenum = new Run(SaveInfo.Str+"   ") { FontWeight = FontWeights.Bold }; 
				t.Inlines.Add(filenum);

				AddWarning(t);

				Run stats = new Run();
				stats.Trans().Text = Stats.GetText();
				t.Inlines.Add(stats);

				ctl.Content = t;
			}

			// file naming
			public string GetFileName(DateTime time)
			{
				// A name already in OutputFile is used as it is; otherwise one is built from the
				// naming settings for this channel, file, format and time.
				return OutputFile ?? SettingsSaveInfo.Instance.General.Files.FileName(Channel.SaveInfo, SaveInfo, FormatInfo, time);
			}
			public void SetFileName(DateTime time)
			{
				// Cleared first so the name is built fresh from time instead of being reused.
				OutputFile = null;
				string file = GetFileName(time);
				Trace.WriteLine((string)(SM.New + "SetFile" - file));
				SetFile(file);
			}

			// Ext control support
			static ExternalControlInfo ExtInfo = SettingsSaveInfo.Instance.General.ExtControl;

			// extctl - get file name
			string ExtFileName(int period, int channel, int n, int part)
			{
				// Example: period 3, channel 2, n 1 and part 2 give 3_2_1__2, while n 0 and part 1
				// give 3_2. With substitution on, period 0 becomes ZeroPeriodNumber, and a channel
				// equal to CommonChannelNumber becomes 0.
				if (ExtInfo.ZeroPeriodSubstitute.Val && period == 0)
					period = ExtInfo.ZeroPeriodNumber.Val;
				if (ExtInfo.CommonChannelSubstitute.Val && channel == ExtInfo.CommonChannelNumber.Val)
					channel = 0;
				SM file = SM.New + period + '_' + channel;
				if (n > 0)
					file = file + '_' + n;
				if (part > 1)
					file = file + "__" + part;
				return (string)file;
			}
			// extctl - set file name
			public void SetFileNameExt(string folder, int period, int index, int n, int part)
			{
				OutputFile = null;
				// The numbered name and the plugin's extension are joined to folder; a period
				// number replaces the time in the name.
				SM file = SM.New + folder.With('\\') + ExtFileName(period, index, n, part) + FormatInfo.Plugin.Val.Ext; // use period instead of time
				Trace.WriteLine((string)(SM.New + "Channel" - index - "period" - period - "SetFile" - file));
				SetFile((string)file);
			}
			// extctl - split
			public void SplitAtTime(string folder, int period, int index, int n, long time)
			{
				// Part 0 is passed, so split names carry no part suffix.
				SM file = SM.New + folder.With('\\') + ExtFileName(period, index, n, 0) + FormatInfo.Plugin.Val.Ext; // use period instead of time
				Trace.WriteLine((string)(SM.New + "Channel" - index - "period" - period - "SplitAtTime" - file));
				SplitAtTime(time, (string)file);
			}
			// fds - split
			public void SplitAtTime(DateTime dtime, long ltime)
			{
				// Cleared so the split name is built from dtime.
				OutputFile = null;
				string file = GetFileName(dtime);
				Trace.WriteLine((string)(SM.New + "SplitAtTime" - file));
				SplitAtTime(ltime, file);
			}
		}

		// create files and prepare
		public bool PrepareFiles(DateTime time)
		{
			FileNameTime = time;
			// CaptureOk starts as InHotWait, so a hot-prepared channel stays ready unless a file
			// fails; the method returns false without naming files when the device is not ok.
			CaptureOk = InHotWait;
			if (!DeviceOk)
				return false;
			bool splitByTime = SettingsSaveInfo.Instance.General.Files.SplitByTime.Val;
			double splitDuration = SettingsSaveInfo.Instance.General.Files.SplitDuration.Val.TotalSeconds;
			int wavMode = SettingsSaveInfo.Instance.General.Files.WavMode.Val;

			string error = null;
			// Each file is named, given its split and wav modes, and has its statistics restarted.
			// A failing file does not stop the loop, and only the last error found is kept.
			foreach (FileRunInfo file in Files)
			{
				file.SetFileName(time); 
				if (!file.FileOk)
					error = file.FileError;
				file.SetSplitting(splitByTime, splitDuration);
				file.SetWriteWav(wavMode);
				file.Stats.Start(time, TimeSpan.FromSeconds(1));
			}
			// Any file error marks the channel failed with that error and clears CaptureOk, so a
			// later StartCapture does nothing.
			if (error != null)
			{
				State = StateFailed;
				CaptureError = error;
				CaptureOk = false;
				return false;
			}
			return true;
		}

		public void PrepareCapture(DateTime time)
		{
			// Without hot wait the device is prepared now. In hot wait it is already prepared, and
			// InCapture follows CaptureOk; Tick runs once at the end.
			if (!InHotWait)
				FDPrepare();
			else
				InCapture = CaptureOk;
			
			InCaptureStopping = false;
			Tick(time);
		}


		// ext control preparation
		public bool PrepareFilesExt(DateTime time, string folder, int period, int index, int part)
		{
			FileNameTime = time;
			CaptureOk = InHotWait;
			if (!DeviceOk)
				return false;
			bool splitByTime = SettingsSaveInfo.Instance.General.Files.SplitByTime.Val;
			double splitDuration = SettingsSaveInfo.Instance.General.Files.SplitDuration.Val.TotalSeconds;
			int wavMode = SettingsSaveInfo.Instance.General.Files.WavMode.Val;

			string error = null;
			// n counts files in list order, so the first file gets no number and the following
			// ones _1, _2 and so on.
			int n = 0;
			foreach (FileRunInfo file in Files)
			{
				file.SetFileNameExt(folder, period, index, n++, part);
				if (!file.FileOk)
					error = file.FileError;
				file.SetSplitting(splitByTime, splitDuration);
				file.SetWriteWav(wavMode);
				file.Stats.Start(time, TimeSpan.FromSeconds(1));
			}
			if (error != null)
			{
				State = StateFailed;
				CaptureError = error;
				CaptureOk = false;
				return false;
			}
			return true;
		}
		public void SplitAtTime(string folder, int period, int index, long time)
		{
			// Numbers files the same way as PrepareFilesExt, so split names follow the same
			// pattern.
			int n = 0;
			foreach (FileRunInfo file in Files)
				file.SplitAtTime(folder, period, index, n++, time); 
		}
		public void SplitAtTime(DateTime dtime, long ltime)
		{
			foreach (FileRunInfo file in Files)
				file.SplitAtTime(dtime, ltime);
		}

		// hot prepare/capture support
		public void HotPrepare()
		{
			// A repeated call while in hot wait does nothing.
			if (InHotWait) 
				return;
			FDHotPrepare();
			InHotWait = CaptureOk; // other calls are checking CaptureOk
			InHotWaitStopping = false;
		}
		public void HotUnprepare()
		{
			if (!InHotWait) 
				return;

			// While capturing, FDStop is called alone, covering the hot stop as well; Tick settles
			// both stopping flags.
			if (InCapture)
			{
				// hotstop too
				FDStop();
				InCaptureStopping = true;
			}
			else
				FDHotUnprepare();
			InHotWaitStopping = true;
		}
		public void StartCapture(ulong t)
		{
			// Does nothing unless preparation left CaptureOk true; InCapture is set at once,
			// before the device confirms running.
			if (!CaptureOk) 
				return;
			if (InHotWait) 
			{ 
				HotStart(t);
			}
			else
				FDStart(t);
			InCapture = true;
		}
		public void StartCapture()
		{
			if (!CaptureOk) 
				return;
			if (InHotWait) 
			{ 
				HotStart();// immediate start
			}
			else
				FDStart();
			InCapture = true;
		}
		public void StopCapture(DateTime time, ulong t)
		{
			// t goes to the device as the stop time, while FileNameTime is set so names read
			// afterwards use time.
			FileNameTime = time;
			if (InHotWait) 
				HotStop(t);
			else
				FDStop(t);
			InCaptureStopping = true; // Tick is responsive
		}
		public void StopCapture(DateTime time)  // no timing support
		{
			FileNameTime = time;
			if (InHotWait) 
				HotStop();
			else
				FDStop();
			InCaptureStopping = true; // Tick is responsive
		}

		public void AbortCapture(DateTime time)
		{
			// Stops at once without timing; a hot wait is unprepared separately only when no
			// capture was running.
			FileNameTime = time;

			if (InCapture) 
			{ 
				FDStop(); 
				InCaptureStopping = true; 
			} 

			if (InHotWait)
			{
				if (!InCapture)
					FDHotUnprepare();
				InHotWaitStopping = true;
			}
		}


		// get report support
		public void Tick(DateTime time)
		{
			// Idle channels are not polled.
			if (!InCapture && !InHotWait)
				return;

			// Device info is read first; the checks below use the values it leaves.
			GetCaptureInfo(InCapture);

			// device failed on capture/preview
			if (!CaptureOk)
			{
				InCapture = InHotWait = false;
				return;
			}

			// stop
			if (InCaptureStopping)
			{
				// Stopped or waiting both end a capture stop request.
				if (IsStopped() || IsWaiting())
				{
					InCapture = false;
					InCaptureStopping = false;
				}
			}
			if (InHotWaitStopping)
			{
				// A hot wait ends only when State reaches stopped.
				if (IsStopped())
				{
					InHotWait = false;
					InHotWaitStopping = false;
				}
			}
			if (!InCapture)
				return;

			// s sums each file's Rate and last sums its LastRate; two files at 5 and 7 give 12,
			// which is reported for the channel's folder.
			long s = 0;

			// read stats
			long last = 0;
			foreach (FileRunInfo file in Files)
			{
				file.GetCaptureInfo(time);
				s += file.Stats.Rate;
				last += file.Stats.LastRate;
			}

			DrivesView.AddRate(
				SettingsSaveInfo.Instance.General.Files.GetFolder(SaveInfo),
				last, s);
		}
		#endregion
	}
}
