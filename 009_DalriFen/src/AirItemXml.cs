/*
 * Maps playlist items to and from XML elements, one element per command. AllAttributes holds a
 * table from each command to its element name and allowed attributes, plus one reusable Attr
 * object per known attribute, whose Text acts as scratch space. ItemFromXml clears that scratch,
 * fills it from an element, then parses it into an AirItem. ItemToXml clears it, fills it from an
 * item and emits the non-empty attributes the command allows. Attributes the table does not know
 * are kept on the item and written back unchanged, so they survive a round trip.
 */
using Common;
using SylaFen;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using static DalriFen.CmdEnum;
using static System.UI;

namespace DalriFen {
	//////////////////////////////////////////////////////////////////////////////

	public class AirItemXml {

		/// <summary>
		/// Single shared instance. Its Attr fields are scratch state reused by every call, so each
		/// public method starts with Clear.
		/// </summary>
		public static AllAttributes Instance = new();

		public class Attr {
			public XName  Name;
			public string Text;
		}

		public class CommandInfo {
			public XName	Name;
			public List<Attr>	Attributes;

			public CommandInfo(XName name, params Attr[] attrs) {
				Name	   = name;
				Attributes = new List<Attr>(attrs);
			}
		}

		public class AllAttributes {
			public AllAttributes() {
				// Known lists every recognised attribute. An element attribute found here but not
				// allowed for the element's command is dropped rather than kept on the item.
				Known = new Attr[] {
					Title, Color,
					NoBlocking, Logo, Titles, Crossfade, Duration, FileDuration, ActualDuration,
					MarkIn, Channel, DefaultId, File, RpmId, Server, Target, Value,
					Mark, MarkId, Offset, Start, Time, Date, Preload, Text, GpiId, GpiState, SkipBlock, Machine, Queue, Subject,
					ComplexTask
				};
				// Slots are indexed by casting CmdEnum to int, so every command value placed here
				// must be below 40.
				Commands = new CommandInfo[40];
				Commands[(int)Comment]			= new CommandInfo("comment");
				Commands[(int)Pause]			= new CommandInfo("pause",				Duration, Logo, Titles);
				Commands[(int)Video]			= new CommandInfo("live",				Channel, Crossfade, Duration, Logo, Titles);
				Commands[(int)Def]				= new CommandInfo("defaultpicture",		DefaultId, Crossfade, Duration, Logo, Titles);
				Commands[(int)Picture]			= new CommandInfo("picture",			File, Crossfade, Duration, Logo, Titles);
				Commands[(int)Movie]			= new CommandInfo("movie",				File, Crossfade, Duration, FileDuration, Logo, Titles, MarkIn, ActualDuration, NoBlocking);
				Commands[(int)RPM]				= new CommandInfo("rpmfragment",		RpmId, Server, File, Crossfade, Duration, Logo, Titles, MarkIn, ActualDuration, NoBlocking);
				Commands[(int)Sound]			= new CommandInfo("sound",				File, Crossfade, Duration, FileDuration, Logo, Titles, MarkIn, ActualDuration, NoBlocking);
				Commands[(int)SoundStop]		= new CommandInfo("soundstop",			Crossfade, Duration, Logo, Titles);
				Commands[(int)AuxOn]			= new CommandInfo("auxon",				Duration, Logo, Titles);
				Commands[(int)AuxOff]			= new CommandInfo("auxoff",				Duration, Logo, Titles);
				Commands[(int)FullTitlePicture]	= new CommandInfo("fulltitlepicture",	File, Crossfade, Duration);
				Commands[(int)FullTitleMovie]	= new CommandInfo("fulltitlemovie",		File, Crossfade, Duration, FileDuration, MarkIn, ActualDuration, NoBlocking);
				Commands[(int)FullTitleOff]		= new CommandInfo("fulltitleoff",		Crossfade, Duration);
				Commands[(int)FullTitleScript]	= new CommandInfo("fulltitlescript",	File, Crossfade, Duration, NoBlocking);
				Commands[(int)TObjLoad]			= new CommandInfo("titleload",			Target,  Value, Crossfade, Duration, NoBlocking);
				Commands[(int)TObjReset]		= new CommandInfo("titlereset",			Target, Duration);
				Commands[(int)TObjOn]			= new CommandInfo("titleon",			Target, Crossfade, Duration);
				Commands[(int)TObjOff]			= new CommandInfo("titleoff",			Target, Crossfade, Duration);
				Commands[(int)TObjWait]			= new CommandInfo("titlewait",			Target, Duration, Offset);
				Commands[(int)TObjAbort]		= new CommandInfo("titleabort",			Target, Crossfade, Duration);
				Commands[(int)TObjGroupOn]		= new CommandInfo("titlegroupon",		Target, Crossfade, Duration);
				Commands[(int)TObjGroupOff]		= new CommandInfo("titlegroupoff",		Target, Crossfade, Duration);
				Commands[(int)TObjGroupAbort]	= new CommandInfo("titlegroupabort",	Target, Crossfade, Duration);
				Commands[(int)WaitManual]		= new CommandInfo("wait",				Start, Date, Time, Preload);
				// The three wait kinds share the element name "wait", and the three jump kinds
				// share "jump". Reading resolves the exact kind from the start or value attribute.
				Commands[(int)WaitTime]			= new CommandInfo("wait",				Start, Date, Time, Preload);
				Commands[(int)WaitFollow]		= new CommandInfo("wait",				Start, Date, Time, Preload);
				Commands[(int)Shout]			= new CommandInfo("shout",				Text, Logo, Titles);
				Commands[(int)WaitShout]		= new CommandInfo("shoutwait",			Text, Logo, Titles);
				Commands[(int)GpiShout]			= new CommandInfo("gpi",				GpiId, GpiState, Logo, Titles);
				Commands[(int)GpiWaitShout]		= new CommandInfo("gpiwait",			GpiId, SkipBlock, Logo, Titles);
				Commands[(int)MessageShout]		= new CommandInfo("message",			Machine, Queue, Subject, Text, Logo, Titles);
				Commands[(int)PauseAllFinish]	= new CommandInfo("pauseallfinish",		Offset, Logo, Titles);
				Commands[(int)RepeatBlock]		= new CommandInfo("jump",				Value);
				Commands[(int)RepeatScript]		= new CommandInfo("jump",				Value);
				Commands[(int)SwitchShedule]	= new CommandInfo("jump",				Value);
				Commands[(int)MarkStart]		= new CommandInfo("markstart",			Mark, MarkId);
				Commands[(int)MarkStop]			= new CommandInfo("markstop",			Mark);

				// Empty slots get a nameless entry, so the lookups below never meet a null entry.
				// Every named command also accepts title and color.
				for (int i = 0; i < Commands.Length; i++)
					if (Commands[i] == null)
						Commands[i] = new CommandInfo(null);
					else {
						Commands[i].				Attributes.Add(Title);
						Commands[i].				Attributes.Add(Color);
					}
			}

			public void Clear() {
				foreach (Attr attr in Known)
					attr.Text = null;
			}

			// data from xml
			Attr[]		Known;
			Attr		Title		= new Attr() { Name = "title"				};
			Attr		Color		= new Attr() {	Name = "color"				};
			Attr		NoBlocking	= new Attr() {	Name = "no_blocking"		};
			Attr		Logo		= new Attr() {	Name = "logo"				};
			Attr		Titles		= new Attr() {	Name = "titles"				};
			Attr		Crossfade	= new Attr() {	Name = "crossfade"			};
			Attr		Duration	= new Attr() {	Name = "duration"			};
			Attr		FileDuration= new Attr() {	Name = "file_duration"		};
			Attr		ActualDuration= new Attr() { Name = "actual_duration_from_file" };
			Attr		MarkIn		= new Attr() {	Name = "markin"				};
			Attr		Channel		= new Attr() {	Name = "channel"			};
			Attr		DefaultId	= new Attr() {	Name = "defaultid"			};
			Attr		File		= new Attr() {	Name = "file"				};
			Attr		RpmId		= new Attr() {	Name = "rpmid"				};
			Attr		Server		= new Attr() {  Name = "server"				};
			Attr		Target		= new Attr() {	Name = "target"				};
			Attr		Value		= new Attr() {	Name = "value"				};
			Attr		Mark		= new Attr() {	Name = "mark"				};
			Attr		MarkId		= new Attr() {	Name = "markid"				};
			Attr		Offset		= new Attr() {	Name = "offset"				};
			Attr		Start		= new Attr() {	Name = "start"				};
			Attr		Time		= new Attr() {	Name = "time"				};
			Attr		Date		= new Attr() {	Name = "date"				};
			Attr		Preload		= new Attr() {	Name = "preload"			};
			Attr		Text		= new Attr() {	Name = "text"				};
			Attr		GpiId		= new Attr() {	Name = "gpiid"				};
			Attr		GpiState	= new Attr() {	Name = "state"				};
			Attr		SkipBlock	= new Attr() {	Name = "skipblock"			};
			Attr		Machine		= new Attr() {	Name = "machine"			};
			Attr		Queue		= new Attr() {	Name = "queue"				};
			Attr		Subject		= new Attr() {	Name = "subject"			};
			Attr		ComplexTask = new Attr() {	Name = "complex_task"		};

			private CommandInfo[]	Commands;

			/// <summary>
			/// Only "1" or "on" and "0" or "off" count. Any other text, null included, is neither,
			/// which leaves tri-state fields such as Logo untouched.
			/// </summary>
			bool IsOn(string text) {
				return text == "1" || text == "on";
			}

			bool IsOff(string text) {
				return text == "0" || text == "off";
			}

			public bool ItemFromXml(XElement elem, AirItem item, string relative) {
				CmdEnum				cmd;
				CommandInfo			info;
				Clear();
				// FindIndex returns the first slot with this name, so for "wait" or "jump" cmd is
				// provisional until the switch below settles it.
				int id = Array.FindIndex(Commands, t => t.Name == elem.Name);
				if (id < 0 || Commands[id].Name == null)
					return false;
				cmd = (CmdEnum)id;
				info = Commands[id];
				foreach (XAttribute attr in elem.Attributes()) {
					Attr inf = Array.Find(Known, t => t.Name == attr.Name);
					if (inf == null)
						item.Attributes.Add(new XAttribute(attr.Name, attr.Value));
					else
						if (info.Attributes.Contains(inf))
							inf.Text = attr.Value;
				}

				item.Cmd   = cmd;
				item.Title = Title.Text;
				// A missing color reads as transparent, and ItemToXml writes transparent as no
				// attribute, so the two round-trip.
				item.Color = Color.Text.IsEmpty() ? Colors.Transparent : Color.Text.ToHexColor();
				item.Mark  = Mark.Text;
				item.Text  = Text.Text;
				item.Value = Value.Text;
				// titleload keeps its path in the value attribute instead of file.
				string path = cmd == TObjLoad ? Value.Text : File.Text;
				if (item.IsFileRelative()) {
					// The path is combined with the base only when both are present; otherwise it
					// is used as given.
					if (relative != null && !path.IsEmpty()) {
						path = AirItem.PathCombine(relative, path);
					}
					item.SetCmd(cmd, 0, path);
				} else
					if (item.Cmd == RPM) {
						item.SetCmd(cmd, 0, path, RpmId.Text);
						item.Rpm.Server = Server.Text;
					}
				item.SetTarget(Target.Text);
				item.GpiId = GpiId.Text;
				switch (cmd) {
				case		GpiWaitShout:
					item.SkipBlock = IsOn(SkipBlock.Text);
					break;
				case		Video:
					item.Channel = Channel.Text.ToIInt();
					break;
				case		Def:
					item.DefaultId = DefaultId.Text.ToIInt();
					break;
				case		MessageShout:
					item.Machine = Machine.Text;
					item.Queue   = Queue.Text;
					item.Subject = Subject.Text;
					break;
				case		WaitManual:
				case		WaitTime:
				case		WaitFollow:
					// "time active" and "time" both give WaitTime and differ only in WaitActive.
					// "operator" gives WaitManual, and any other start text, missing included,
					// gives WaitFollow.
					if (Start.Text == "time active") {
						// The time of day is stored as an offset from DateTimeOffset.MinValue.
						// ItemToXml writes back only its TimeOfDay.
						item.StartTime	= DateTimeOffset.MinValue + Timecode.ScanTime(Time.Text);
						item.Preload	= Timecode.ScanFade(Preload.Text, 100, 9);
						item.WaitActive	= true;
						item.Cmd		= CmdEnum.WaitTime;
					} else if (Start.Text == "time") {
						item.StartTime	= DateTimeOffset.MinValue + Timecode.ScanTime(Time.Text);
						item.Preload	= Timecode.ScanFade(Preload.Text, 100, 9);
						item.WaitActive	= false;
						item.Cmd		= CmdEnum.WaitTime;
					} else if (Start.Text == "operator")
						item.Cmd = CmdEnum.WaitManual; else
						item.Cmd = CmdEnum.WaitFollow;
							break;
				case	RepeatBlock:
				case	RepeatScript:
				case	SwitchShedule:
					// An unrecognised jump value makes the read return false, though the fields
					// already copied onto item stay set.
					if (Value.Text == "switch schedule")
						item.Cmd = CmdEnum.SwitchShedule; else
					if (Value.Text == "repeat block")
						item.Cmd = CmdEnum.RepeatBlock; else
					if (Value.Text == "repeat script")
						item.Cmd = CmdEnum.RepeatScript; else
						return false;
					break;
				case	MarkStart:
					item.MarkId = MarkId.Text.ToIInt();
					break;
				}
				if (!Duration.Text.IsEmpty())
					item.Duration = Timecode.ScanTime(Duration.Text);
				if (!FileDuration.Text.IsEmpty())
					item.FileDuration = Timecode.ScanTime(FileDuration.Text);
				if (!Crossfade.Text.IsEmpty())
					item.FadeDuration = Timecode.ScanFade(Crossfade.Text, 100, 10);
				if (!MarkIn.Text.IsEmpty())
					item.In = Timecode.ScanTime(MarkIn.Text, 100);
				if (IsOn(NoBlocking.Text))
					item.WaitDuration = false;
				// actual_duration_from_file="0" marks the item as having its own in/out points
				// instead of taking them from the file.
				if (IsOff(ActualDuration.Text))
					item.InOutSetted = true;
				if (IsOff(Logo.Text))
					item.Logo = false; else
				if (IsOn(Logo.Text))
					item.Logo = true;
				if (IsOff(Titles.Text))
					item.Titles = false; else
				if (IsOn(Titles.Text))
					item.Titles = true;
				if (IsOff(GpiState.Text))
					item.GpiWhat = GpiEnum.Off; else
				if (IsOn(GpiState.Text))
					item.GpiWhat = GpiEnum.On;
				if (!Offset.Text.IsEmpty())
					item.WaitAllDecrease = Timecode.ScanTime(Offset.Text);

				// With InOutSetted, Out is In plus Duration: markin 10 s and duration 30 s give In
				// 10 s and Out 40 s. Otherwise markin is discarded and the item runs from zero to
				// Duration.
				if (item.InOutSetted)
					item.SetInOut(item.In, item.In + item.Duration, false); else {
						item.In  = TimeSpan.Zero;
						item.Out = item.Duration;
					}

				item.SetFade(item.FadeDuration);

				// A titleload with no duration is made blocking.
				if (cmd == TObjLoad && item.Duration == TimeSpan.Zero)
					item.WaitDuration = true;
				// Each wait item takes the next value of the static BlockIdCount, so ids grow in
				// load order across every item read.
				if (item.IsWait()) {
					AirItem.BlockIdCount++;
					item.BlockId = AirItem.BlockIdCount;
				}
				return true;
			}

			public XElement ItemToXml(AirItem item, string relative, bool up, string prefix = null) {
				CommandInfo			info = Commands[(int)item.Cmd];
				XName				name = info.Name;
				// Commands without a table entry produce null, and the caller gets no element.
				if (name == null)
					return null;
				// The prefix is joined to the local name only.
				if (prefix != null)
					name = prefix + name.LocalName;
				Clear();
				// Zero timings and unset flags leave Text null, so those attributes are left out
				// of the element.
				if (item.Duration		!= TimeSpan.Zero)
					Duration.Text		= item.Duration			.MakeTime();
				if (item.FileDuration	!= TimeSpan.Zero)
					FileDuration.Text	= item.FileDuration		.MakeTime();
				if (item.FadeDuration	!= TimeSpan.Zero)
					Crossfade.Text		= item.FadeDuration		.MakeFade();
				if (item.In				!= TimeSpan.Zero)
					MarkIn.Text			= item.In				.MakeTime();
				if (!item.WaitDuration)
					NoBlocking.Text		= "1";
				if (item.InOutSetted)
					ActualDuration.Text = "0";
				if (item.Logo == true)
					Logo.Text			= "1"; else
				if (item.Logo == false)
					Logo.Text			= "0";
				if (item.Titles == true)
					Titles.Text			= "1"; else
				if (item.Titles == false)
					Titles.Text			= "0";
				if (item.GpiWhat == GpiEnum.On)
					GpiState.Text		= "1"; else
				if (item.GpiWhat == GpiEnum.Off)
					GpiState.Text		= "0";
				if (item.WaitAllDecrease != TimeSpan.Zero)
					Offset.Text			= item.WaitAllDecrease.MakeTime();

				switch (item.Cmd) {
				case GpiWaitShout:
					if (item.SkipBlock)
						SkipBlock.Text	= "1";
					break;
				case WaitTime:
					Time.Text			= item.StartTime.TimeOfDay.MakeTime();
					if (item.Preload	!= TimeSpan.Zero)
						Preload.Text	= item.Preload.MakeFade();
					Start.Text			= item.WaitActive ? "time active" : "time";
					break;
				case WaitFollow:
					Start.Text			= "follow";
					break;
				case WaitManual:
					Start.Text			= "operator";
					break;
				case MessageShout:
					Machine.Text		= item.Machine;
					Queue.Text			= item.Queue;
					Subject.Text		= item.Subject;
					break;
				// These cases write the jump kind into item.Value itself, which is copied into the
				// value attribute further down, so this step must stay before that copy.
				case RepeatBlock:
					item.Value			= "repeat block";
					break;
				case RepeatScript:
					item.Value			= "repeat script";
					break;
				case SwitchShedule:
					item.Value			= "switch schedule";
					break;
				case Video:
					Channel.Text		= item.Channel			.ToString();
					break;
				case Def:
					DefaultId.Text		= item.DefaultId		.ToString();
					break;
				case MarkStart:
					if (item.IsAdMark())
						MarkId.Text		= item.MarkId			.ToString();
					break;
				}
				ComplexTask.Text		= item.File != null && item.File.IsSuper ? "1" : "";
				Title.Text				= item.Title;
				Color.Text				= item.Color == Colors.Transparent ? null : item.Color.ToHexString();
				Mark.Text				= item.Mark;
				Text.Text				= item.Text;
				Value.Text				= item.Value;
				// The RPM path is set first; a non-null File overwrites the file attribute below.
				if (item.Rpm != null) {
					RpmId.Text			= item.Rpm				.IdStr;
					Server.Text			= item.Rpm				.Server;
					File.Text			= item.Rpm				.FullName;
				}
				GpiId.Text				= item.GpiId;
				Target.Text				= item.Target;
				if (item.File != null) {
					// With a base directory, the path is reduced relative to it, and up is passed
					// through to PathReduce.
					if (relative != null)
						File.Text		= AirItem.PathReduce(relative, item.File.File, up); else
						File.Text		= item.File.File;
					// titleload moves the path from file into value, mirroring how it is read.
					if (item.Cmd == TObjLoad) {
						Value.Text		= File.Text;
						File.Text		= null;
					}
				}
				XElement xet			= new XElement(name);
				// Only attributes the command allows and that have non-empty text are written, in
				// table order. The kept foreign attributes follow.
				foreach (Attr inf in info.Attributes) {
					if (!inf.Text.IsEmpty())
						xet.AddAttribute(inf.Name, inf.Text);
				}
				foreach (XAttribute attr in item.Attributes)
					xet.AddAttribute(attr.Name, attr.Value);
				return xet;
			}
		}

	}


}
