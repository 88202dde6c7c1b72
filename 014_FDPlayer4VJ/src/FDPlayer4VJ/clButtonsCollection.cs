/*
 * Keeps the program's list of smart buttons, runs a background loop that loads their media files,
 * and converts buttons, tabs, settings and pseudo clicks to and from one shared workspace XML
 * document. The Add...ToXML methods each build an element and either replace the matching node
 * under the Workspace root or append it. SaveXML then writes the document to a given path or to
 * the default configuration file. ReadXML goes the other way: it loads the file into the shared
 * document, applies settings to the main window, appends buttons and tabs, and binds hotkeys, MIDI
 * controls and GPI names to them. The background thread also reads Buttons, so adds and indexed
 * reads take CollectionLock, and each button's fields are read under the button's own lock.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;
using System.Windows;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Reflection;

using Microsoft.Win32;

using MivaRia;

namespace FDPlayer4VJ
{
    public class clButtonsCollection
    {
		#region declarations


		/// <summary>
		/// All buttons of every tab; TabHeader and Position tell them apart. The update thread
		/// walks this list while the UI thread adds to it, which is why additions go through
		/// CollectionLock.
		/// </summary>
		public List<clSmartButton> Buttons = new List<clSmartButton>();
		public MainWindow w_Main;

        /// <summary>
        /// Proxy to the application-wide document, so every XML method here reads and writes the
        /// same XDocument that other code can also see or replace.
        /// </summary>
        private XDocument xdoc { get { return MyApp.xdoc; } set { MyApp.xdoc = value; } }
        
        private string _DefaultConfFile;
		/// <summary>
		/// Starts as an empty document so the LoadedConfFile setter can test FirstNode without a
		/// null check.
		/// </summary>
		private XDocument _LoadedConfFile = new XDocument();
        /// <summary>
        /// Static, so it guards Buttons against the update thread regardless of which collection
        /// instance is used.
        /// </summary>
        internal static object CollectionLock = new object();

        public clButtonsCollection(MainWindow _w_Main)
        {
            w_Main = _w_Main;
        }

        #endregion

        #region public members

        /// <summary>
        /// Starts an endless background loop that opens the file of every button flagged
        /// NeedsToBeUpdated. Call it once; each call starts another loop over the same list.
        /// </summary>
        public void StartUpdatingButtons()
        {
            MyApp.RunInBackground(() =>
            {
                 // Each pass scans the whole list; the loop never exits, so the thread lives as
                 // long as the application.
                 while (true)
                 {
                     // Counts buttons that did work this pass; when it stays 0 the thread sleeps
                     // 100 ms instead of spinning.
                     int RemainingButtons = 0;
                     // The bound is read without the lock, so the list can shrink between this
                     // check and the indexed read below.
                     for (int i = 0; i < Buttons.Count; i++)
                     {
                         clSmartButton b = null;

                         lock (CollectionLock)
                         {
                             if (i < Buttons.Count) // Needed again if no Button was found in the previous loop
                             {
                                 b = Buttons[i];
                             }
                         }

                         if (b != null && b.NeedsToBeUpdated)
                         {
                             RemainingButtons++;
                             string FileName;
                             int ShotNum;
                             SmartContentType ContentType;
                             // Snapshot the three fields that define what to load, so OpenFile can
                             // run outside the lock without blocking the UI thread.
                             lock (b.thisLock)
                             {
                                 FileName = b.FileName;
                                 ShotNum = b.ShotNum;
                                 ContentType = b.ContentType;
                             }

                             // An empty file name skips the open step, but the movie is still
                             // released and the flag can still be cleared.
                             if (FileName != "")
                             {
                                 b.OpenFile(FileName);
                             }
                             b.TryToReleaseMovie();

                             lock (b.thisLock)
                             {
                                 // The flag is cleared only if nothing changed while the file was
                                 // opening; if the UI set a new file, shot or content type
                                 // meanwhile, the button stays flagged and is loaded again next
                                 // pass.
                                 if (b.ContentType == ContentType && b.ShotNum == ShotNum && b.FileName == FileName)
                                 {
                                     b.NeedsToBeUpdated = false;
                                 }

                                 // A shot that has not been updated yet keeps the button flagged
                                 // but is not counted as work. Example: three flagged buttons, one
                                 // still waiting on its shot, leave RemainingButtons at 2 and no
                                 // sleep. If only the waiting one is flagged, the count is 0 and
                                 // the thread sleeps.
                                 if (!b.IsShotUpdated)
                                 {
                                     b.NeedsToBeUpdated = true;
                                     RemainingButtons--;
                                 }
                             }
                         }
                     }
                     if (RemainingButtons == 0) Thread.Sleep(100);

                 }
            });
        }

        /// <summary>
        /// Adds a button once and gives it a fresh GUID; a button already in the list is ignored
        /// and keeps its existing GUID.
        /// </summary>
        public void AddButton(clSmartButton b)
        {
            if (!Buttons.Contains(b))
            {
                lock (CollectionLock)
                {
                    Buttons.Add(b);
                }
                // The GUID is what later links the button to its Button node in the XML, so it is
                // assigned only on first add.
                b.guid = Guid.NewGuid().ToString();
            }
        }

        /// <summary>
        /// Returns the first button whose guid matches, or null; reads the list without taking
        /// CollectionLock.
        /// </summary>
        public clSmartButton GetButtonPropertyByID(string guid)
        {
            return Buttons.FirstOrDefault(b => b.guid == guid);
        }

        /// <summary>
        /// Serializes one button to a Button element; returns null for a null button and creates an
        /// empty Workspace document if none exists yet.
        /// </summary>
        public XElement AddButtonToXML(clSmartButton b)
        {
            if (b == null) return null;

            if (xdoc == null)
            {
                xdoc = new XDocument(new XElement("Workspace"));
            }

            // Numbers go out in invariant culture so ReadXML can parse them on any locale. State
            // is written as Inactive or Active only, so any other state is saved as Active.
            XElement xThisB = new XElement("Button",
                            new XElement("GUID", b.guid),
                            new XElement("Text", b.Text),
                            new XElement("ToolTip", b.ToolTip),
                            new XElement("IsToolTipEnabled", b.IsToolTipEnabled),
                            new XElement("FileName", b.FileName),
                            new XElement("ImageFile", b.ImageFile),
							new XElement("PositionX", b.Position.X.ToString(System.Globalization.CultureInfo.InvariantCulture)),
							new XElement("PositionY", b.Position.Y.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                            new XElement("ContentType", b.ContentType),
                            new XElement("State", b.State == ButtonState.Inactive ? ButtonState.Inactive : ButtonState.Active),
                            new XElement("ShotNum", b.ShotNum),
                            new XElement("ShowImage", b.ShowImage),
                            new XElement("ShowText", b.ShowText),
                            new XElement("ShowCustomText", b.ShowCustomText),
                            new XElement("ShowHotkey", b.ShowHotKey),
							new XElement("ImageShowDuration", b.ImageShowDuration),
							new XElement("Volume", b.VolumeDb.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                            new XElement("MarkIn", b.Marks.In.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                            new XElement("MarkOut", b.Marks.Out.ToString(System.Globalization.CultureInfo.InvariantCulture))
                            );
            // If the collection knows this GUID and a Button node with it sits directly under
            // Workspace, that node is replaced in place. Otherwise the returned element is
            // detached and the caller must add it, as AddTabItemToXML does.
            XElement xOldB = null;
            clSmartButton bp = GetButtonPropertyByID(b.guid);
            if (bp != null)
            {
                xOldB = GetButtonNode(bp);
            }
            if (xOldB != null)
                xOldB.ReplaceWith(xThisB);

            return xThisB;
        }

        /// <summary>
        /// Looks up the Button element for a button's GUID; null if there is no document, no
        /// Workspace root or no match.
        /// </summary>
        public XElement GetButtonNode(clSmartButton bp)
        {
            if (xdoc == null)
            {
                return null;
            }

            string guid = bp.guid;

            var xWorkspace = xdoc.Element("Workspace");
            if (xWorkspace == null)
            {
                return null;
            }
            // Only Button elements that are direct children of Workspace are searched, not those
            // nested under TabItem elements.
            var xButton = from x in xWorkspace.Elements("Button")
                          where x.Element("GUID").Value == guid
                          select x;
            return xButton.FirstOrDefault();
        }

        /// <summary>
        /// Resolved lazily from MyApp on first read and cached. The error text is discarded, and a
        /// null result is fetched again on the next read. The setter overrides the cached path.
        /// </summary>
        public string DefaultConfFile
        {
            get
            {
                if (_DefaultConfFile != null) 
                    return _DefaultConfFile;

                string error;
                _DefaultConfFile = MyApp.GetDefaultConfFile(out error);
                return _DefaultConfFile;
            }
            set { _DefaultConfFile = value; }
        }

        /// <summary>
        /// Writes the shared document; an empty name means the default configuration file. Returns
        /// false when there is no document or when any exception occurs while saving.
        /// </summary>
        public bool SaveXML(string FileName = "")
        {
            if (xdoc == null)
            {
                return false;
            }

          try
          {
            if (FileName == "")
            {
                // The directory of the default file is created first so the first save on a clean
                // machine does not fail.
                FileInfo fi = new FileInfo(DefaultConfFile);
                Directory.CreateDirectory(fi.Directory.FullName);
                xdoc.Save(fi.FullName);
            }
            else
            {
                xdoc.Save(FileName);
            }
          }
          catch
          {
              return false;
          }
          return true;
        }

        /// <summary>
        /// Invariant-culture formatting so the decimal separator is always a dot, e.g. 0.5 gives
        /// "0.5" on every locale.
        /// </summary>
        static string Num2String(double num)
        {
            return Convert.ToString(num, System.Globalization.CultureInfo.InvariantCulture);
        }

        static string Num2String(long num)
        {
            return Convert.ToString(num, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Joins the elements with commas in invariant culture, e.g. {1.5, 2} gives "1.5,2"; an
        /// empty array gives "".
        /// </summary>
        string CreateStringFromArr<T>(T[] Arr)
        {
            int Count = Arr.Count();
            string Str = "";
            for (int i = 0; i < Count; i++)
            {
                if (i != 0) Str += ",";
                Str += Convert.ToString(Arr[i], System.Globalization.CultureInfo.InvariantCulture);
            }
            return Str;
        }

        /// <summary>
        /// Builds the Settings element from the main window, the take/stop buttons, the current
        /// board and the MIDI output devices, then replaces the old Settings node or appends a new
        /// one.
        /// </summary>
        public void AddSettingsToXML()
        {
            // A document without a Workspace root is replaced outright, so any other content it
            // held is lost.
            if (xdoc == null || xdoc.Element("Workspace") == null)
            {
                xdoc = new XDocument(new XElement("Workspace"));
            }

            // The stop button's GPI element is named StopPlayBPI here and in ReadXML; renaming one
            // side alone breaks loading of that setting.
            XElement xSettings =
                    new XElement("Settings",
                            new XElement("Language", Translator.CurrentLanguage.Name),
                            new XElement("AutoTake", w_Main.AutoTake),
                            new XElement("ButtonsPerChain", MainWindow.ButtonsPerChain.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                            new XElement("ButtonsChainsCount", MainWindow.ButtonsChainsCount.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                            new XElement("FontSize", MainWindow.ButtonFontSize.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                            new XElement("WindowLeft", MainWindow.w_Main.Left.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                            new XElement("WindowTop", MainWindow.w_Main.Top.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                            new XElement("WindowWidth", MainWindow.w_Main.Width.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                            new XElement("WindowHeight", MainWindow.w_Main.Height.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                            new XElement("StartPlayHotkey", MainWindow.w_Main.b_Take.HotKey.sKeys),
                            new XElement("StopPlayHotkey", MainWindow.w_Main.b_Stop.HotKey.sKeys),
                            new XElement("StartPlayGPI", MainWindow.w_Main.b_Take.GPIObjName),
                            new XElement("StopPlayBPI", MainWindow.w_Main.b_Stop.GPIObjName)
                        );

            clSmartButton b = MainWindow.w_Main.b_Take;
            // MIDI bindings are written only when set, as "code,channel"; ReadXML treats the
            // element as optional and splits on the comma.
            if (!b.MidiControl.IsEmpty) xSettings.Add(new XElement("StartPlayMidi", String.Format("{0},{1}", b.MidiControl.Code, b.MidiControl.Channel)));
            b = MainWindow.w_Main.b_Stop;
            if (!b.MidiControl.IsEmpty) xSettings.Add(new XElement("StopPlayMidi", String.Format("{0},{1}", b.MidiControl.Code, b.MidiControl.Channel)));

            if (w_Main.CurBoard != null)
            {
                xSettings.Add(new XElement("CurrentBoard", w_Main.CurBoard.RegName));
            }

            // One MidiDevice per output device, keyed by its caps name. Each child holds
            // "code,channel" built from three content parts, e.g. code 60 and channel 1 give
            // "60,1".
            foreach (var dev in clMidi.OutDevices)
            {
                XElement xDev = new XElement("MidiDevice");
                xDev.SetAttributeValue("Name", dev.Caps.name);
                xDev.Add(new XElement("Off", dev.Off.Code, ',', dev.Off.Channel));
                xDev.Add(new XElement("Activated", dev.Activated.Code, ',', dev.Activated.Channel));
                xDev.Add(new XElement("Prepared", dev.Prepared.Code, ',', dev.Prepared.Channel));
                xDev.Add(new XElement("Playing", dev.Playing.Code, ',', dev.Playing.Channel));
                xSettings.Add(xDev);
            }

            var xOldSettings = xdoc.Element("Workspace").Element("Settings");
            if (xOldSettings == null)
            {
                xdoc.Element("Workspace").Add(xSettings);
            }
            else
            {
                xOldSettings.ReplaceWith(xSettings);
            }
        }

        /// <summary>
        /// Writes the hotkey, MIDI and GPI bindings of the pseudo clicks to a PseudoClicks element
        /// and replaces the old one or appends it. When the document already exists, it expects a
        /// Workspace root.
        /// </summary>
        public void AddPseudoClicksToXML()
        {
            if (xdoc == null)
            {
                xdoc = new XDocument(new XElement("Workspace"));
            }
            
            XElement xPseudoClicks = new XElement("PseudoClicks");
            foreach (var pc in MainWindow.PseudoClicks.Items)
            {
                // Empty pseudo clicks and those with a negative X position are left out.
                if (!pc.IsEmpty && (!pc.Position.HasValue || pc.Position.Value.X >= 0))
                {
                    XElement xPseudoClick = null;
                    // A tab name takes precedence: such an entry is saved as a Tab element even if
                    // it also has a position. An entry with neither a tab name nor a position is
                    // not saved.
                    if (pc.TabName != "")
                    {
                        xPseudoClick = new XElement("Tab");
                        xPseudoClick.SetAttributeValue("TabName", pc.TabName);
                    }
                    else if (pc.Position.HasValue)
                    {
                        xPseudoClick = new XElement("Button");
                        xPseudoClick.SetAttributeValue("PosX", pc.Position.Value.X.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        xPseudoClick.SetAttributeValue("PosY", pc.Position.Value.Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }

                    if (xPseudoClick != null)
                    {
                        if (!pc.Hotkey.IsEmpty)
                        {
                            xPseudoClick.Add(new XElement("Hotkey", pc.Hotkey.sKeys));
                        }

                        if (!pc.MidiControl.IsEmpty)
                        {
                            xPseudoClick.Add(new XElement("MidiControl", String.Format("{0},{1}", pc.MidiControl.Code, pc.MidiControl.Channel)));
                        }

                        if (pc.GPIName != "")
                        {
                            xPseudoClick.Add(new XElement("GPIName", pc.GPIName));
                        }

                        xPseudoClicks.Add(xPseudoClick);
                    }
                }
            }

            var xOldPseudoClicks = xdoc.Element("Workspace").Element("PseudoClicks");
            if (xOldPseudoClicks == null)
            {
                xdoc.Element("Workspace").Add(xPseudoClicks);
            }
            else
            {
                xOldPseudoClicks.ReplaceWith(xPseudoClicks);
            }
        }

        /// <summary>
        /// Parses "#AARRGGBB"-style text: the first character is dropped and the rest read as hex,
        /// then split into bytes. Example: "#FF102030" gives A=255, R=16, G=32, B=48.
        /// </summary>
        Brush String2Brush(string sNum)
        {
            int Num = Convert.ToInt32(sNum.Remove(0, 1), 16);

            byte A = (byte)(Num >> 24);
            byte R = (byte)((Num >> 16) & 0xff);
            byte G = (byte)((Num >> 8) & 0xff);
            byte B = (byte)(Num & 0xff);
            return new SolidColorBrush(Color.FromArgb(A, R, G, B));
        }

        /// <summary>
        /// Parses an invariant-culture double; the text "-Infinity" is mapped explicitly to
        /// negative infinity. Volume and the marks are read through this.
        /// </summary>
        double String2Double(string sNum)
        {
            if (sNum == "-Infinity")
                return Double.NegativeInfinity;
            return Convert.ToDouble(sNum, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The held XDocument instance is never replaced. The setter swaps its first top-level node
        /// for the first node of the given document, so a null value or one with no nodes is not
        /// supported.
        /// </summary>
        public XDocument LoadedConfFile
        {
            get
            {
                return _LoadedConfFile;
            }
            set
            {
                if (_LoadedConfFile.FirstNode != null)
                {
                    _LoadedConfFile.FirstNode.Remove();
                }
                _LoadedConfFile.AddFirst(value.FirstNode);
            }
        }

        /// <summary>
        /// Loads a workspace file into the shared document and rebuilds settings, buttons, tabs and
        /// pseudo clicks from it. Returns FileNotFound, BadFormat or ElemNotFound on failure, or
        /// OK.
        /// </summary>
        public OpenXMLResult ReadXML(string ConfigFileName = "")
        {
            // An empty argument means the default configuration file; the trace messages below
            // still log the argument as given.
            string fName = (ConfigFileName == "")?DefaultConfFile:ConfigFileName;
            XElement xWorkspace = null;
            if (!File.Exists(fName))
            {
                return OpenXMLResult.FileNotFound;
            }
            try
            {
              // The shared document is replaced before validation, so even a file without a
              // Workspace root becomes the current document.
              xdoc = XDocument.Load(fName);
              xWorkspace = xdoc.Element("Workspace");
              if (xWorkspace == null)
              {
                  MainWindow.Trace("ReadXML({0}) - xWorkspace == null", ConfigFileName);
                  return OpenXMLResult.BadFormat;
              }
            }
            catch (Exception ex)
            {
                MainWindow.Trace("ReadXML({0}) - Load error: {1}", ConfigFileName, ex.Message);
                return OpenXMLResult.BadFormat;
            }

            XElement xSet = xWorkspace.Element("Settings");
            if (xSet != null)
            {
                try
                {
                    XElement xLanguage = xSet.Element("Language");
                    if (xLanguage != null)
                    {
                        // Language names are compared case-insensitively. With no match the
                        // default language is used, and it is applied by invoking the handler of
                        // the menu item whose Tag is that same CultureInfo object.
                        CultureInfo ci = Translator.DefaultLanguage;
                        foreach (CultureInfo cic in Translator.AvilableLanguages)
                        {
                            if (cic.Name.ToLower() == xLanguage.Value.ToLower())
                            {
                                ci = cic;
                                break;
                            }
                        }
                        foreach (System.Windows.Controls.MenuItem mi in MainWindow.w_Main.mi_Lang.Items)
                        {
                            if (mi.Tag == ci)
                            {
                                MainWindow.w_Main.mi_LanguageClick(mi, null);
                            }
                        }
                    }
                    // These settings are required: a missing element throws and the method returns
                    // BadFormat. Values assigned before the failing one stay applied.
                    MainWindow.ButtonsPerChain = Convert.ToInt32(xSet.Element("ButtonsPerChain").Value, System.Globalization.CultureInfo.InvariantCulture);
                    MainWindow.ButtonsChainsCount = Convert.ToInt32(xSet.Element("ButtonsChainsCount").Value, System.Globalization.CultureInfo.InvariantCulture);
                    MainWindow.ButtonFontSize = Convert.ToInt32(xSet.Element("FontSize").Value, System.Globalization.CultureInfo.InvariantCulture);
                    MainWindow.w_Main.Left = Convert.ToDouble(xSet.Element("WindowLeft").Value, System.Globalization.CultureInfo.InvariantCulture);
                    MainWindow.w_Main.Top = Convert.ToDouble(xSet.Element("WindowTop").Value, System.Globalization.CultureInfo.InvariantCulture);
                    MainWindow.w_Main.Width = Convert.ToDouble(xSet.Element("WindowWidth").Value, System.Globalization.CultureInfo.InvariantCulture);
                    MainWindow.w_Main.Height = Convert.ToDouble(xSet.Element("WindowHeight").Value, System.Globalization.CultureInfo.InvariantCulture);
                    MainWindow.w_Main.AutoTake = Convert.ToBoolean(xSet.Element("AutoTake").Value, System.Globalization.CultureInfo.InvariantCulture);
                    MainWindow.w_Main.b_Take.HotKey.sKeys = xSet.Element("StartPlayHotkey").Value;
                    MainWindow.w_Main.b_Stop.HotKey.sKeys = xSet.Element("StopPlayHotkey").Value;

                    MainWindow.w_Main.b_Take.GPIObjName = xSet.Element("StartPlayGPI").Value;
                    MainWindow.w_Main.b_Stop.GPIObjName = xSet.Element("StopPlayBPI").Value;

                    XElement xStartPlayMidi = xSet.Element("StartPlayMidi");
                    XElement xStopPlayMidi = xSet.Element("StopPlayMidi");

                    // Index 0 handles the take button and index 1 the stop button. The text is
                    // "code,channel" as written by AddSettingsToXML, and a missing channel leaves
                    // the current channel unchanged.
                    for (int i = 0; i < 2; i++)
                    {
                        XElement xSPM = (i == 0 ? xStartPlayMidi : xStopPlayMidi);
                        if (xSPM != null)
                        {
                            clSmartButton b = (i == 0 ? MainWindow.w_Main.b_Take : MainWindow.w_Main.b_Stop);

                            string[] ChannelAndCode = xSPM.Value.Split(',');
                            if (ChannelAndCode.Count() > 0)
                                b.MidiControl.Code = int.Parse(ChannelAndCode[0], CultureInfo.InvariantCulture);
                            if (ChannelAndCode.Count() > 1)
                                b.MidiControl.Channel = int.Parse(ChannelAndCode[1], CultureInfo.InvariantCulture);
                        }
                    }

                    // The saved board is matched by RegName against the loaded boards.
                    XElement xCurBoard = xSet.Element("CurrentBoard");
                    if (xCurBoard != null)
                    {
                        foreach (var brd in w_Main.Boards)
                        {
                            if (xCurBoard.Value == brd.RegName)
                            {
                                w_Main.CurBoard = brd;
                                break;
                            }
                            w_Main.CurBoard = null;
                        }
                    }

                    // Errors in the MIDI device section are swallowed, so a bad or partial
                    // MidiDevice entry never fails the load. Devices are enumerated first if none
                    // are known yet.
                    try
                    {
                        if (clMidi.OutDevices.Count == 0)
                        {
                            clMidi.FindDevices();
                        }
                        foreach (XElement xmd in xSet.Elements("MidiDevice"))
                        {
                            foreach (var dev in clMidi.OutDevices)
                            {
                                // Entries are matched to devices by caps name; saved devices that
                                // are not present now are skipped.
                                if (xmd.Attribute("Name").Value == dev.Caps.name)
                                {
                                    string[] ChannelAndCode = xmd.Element("Off").Value.Split(',');
                                    dev.Off.Code = int.Parse(ChannelAndCode[0]);
                                    if (ChannelAndCode.Length > 1) dev.Off.Channel = int.Parse(ChannelAndCode[1]);

                                    ChannelAndCode = xmd.Element("Activated").Value.Split(',');
                                    dev.Activated.Code = int.Parse(ChannelAndCode[0]);
                                    if (ChannelAndCode.Length > 1) dev.Activated.Channel = int.Parse(ChannelAndCode[1]);
                                    
                                    ChannelAndCode = xmd.Element("Prepared").Value.Split(',');
                                    dev.Prepared.Code = int.Parse(ChannelAndCode[0]);
                                    if (ChannelAndCode.Length > 1) dev.Prepared.Channel = int.Parse(ChannelAndCode[1]);

                                    ChannelAndCode = xmd.Element("Playing").Value.Split(',');
                                    dev.Playing.Code = int.Parse(ChannelAndCode[0]);
                                    if (ChannelAndCode.Length > 1) dev.Playing.Channel = int.Parse(ChannelAndCode[1]);
                                }
                            }
                        }
                    }
                    catch
                    { }

                    // Window state is set to Normal after the saved position and size are applied.
                    MainWindow.w_Main.WindowState = System.Windows.WindowState.Normal;

                }
                catch (Exception ex)
                {
                    MainWindow.Trace("ReadXML({0}) - Parse settings error: {1}", ConfigFileName, ex.Message);
                    return OpenXMLResult.BadFormat;
                }
            }
 
            // Each TabItem yields new buttons appended to Buttons, which is not cleared here. A
            // tab is then added to the tab control after its buttons are in the list.
            try
            {
                foreach (XElement xTabItem in xWorkspace.Elements("TabItem"))
                {
                    string TabName = xTabItem.Attribute("TabName").Value;
                    foreach (XElement xSelTab in xTabItem.Elements("Button"))
                    {
                        clSmartButton b = new clSmartButton();

						b.Text = xSelTab.Element("Text").Value;
                        
                        // ShowCustomText, ImageShowDuration and the marks are optional, so files
                        // written without them still load. Every other element is required, and a
                        // missing one ends in BadFormat.
                        XElement certain_tag = xSelTab.Element("ShowCustomText");
                        if (certain_tag != null) {
                            b.ShowCustomText = Convert.ToBoolean(certain_tag.Value);
                        }

                        b.TabHeader = TabName;
                        // Position is parsed in the current culture, unlike the invariant-culture
                        // numbers below.
                        b.Position.X = Convert.ToInt32(xSelTab.Element("PositionX").Value);
                        b.Position.Y = Convert.ToInt32(xSelTab.Element("PositionY").Value);
                        b.ToolTip = xSelTab.Element("ToolTip").Value;
                        b.guid = xSelTab.Element("GUID").Value;
                        b.VolumeDb = String2Double(xSelTab.Element("Volume").Value);
                        string sCT = xSelTab.Element("ContentType").Value;
                        // The enum value is found by comparing the saved name with the enum's
                        // public fields. An unknown name leaves the button's current ContentType.
                        foreach (FieldInfo fi in typeof(SmartContentType).GetFields())
                        {
                            if (fi.Name == sCT)
                            {
                                SmartContentType ct = (SmartContentType)fi.GetValue(b.ContentType);
                                b.ContentType = ct;
                            }
                        }
                        string sBS = xSelTab.Element("State").Value;
                        // Same name lookup for State; an unknown name keeps the default state.
                        foreach (FieldInfo fi in typeof(ButtonState).GetFields())
                        {
                            if (fi.Name == sBS)
                            {
                                ButtonState bs = (ButtonState)fi.GetValue(b.State);
                                b.State = bs;
                            }
                        }
                        b.ShowImage = Convert.ToBoolean(xSelTab.Element("ShowImage").Value);
                        b.ShowText = Convert.ToBoolean(xSelTab.Element("ShowText").Value);
                        b.ShowHotKey = Convert.ToBoolean(xSelTab.Element("ShowHotkey").Value);
						XElement xImageShowDuration = xSelTab.Element("ImageShowDuration");
						if (xImageShowDuration != null)
						{
							b.ImageShowDuration = Convert.ToDouble(xImageShowDuration.Value, System.Globalization.CultureInfo.InvariantCulture);
						}
                        XElement xMarkIn = xSelTab.Element("MarkIn");
                        XElement xMarkOut = xSelTab.Element("MarkOut");
                        if (xMarkIn != null && xMarkOut != null)
                        {
                            // Marks are replaced only when both ends are present; either end may
                            // be -Infinity.
                            b.Marks = new MainWindow.clFileMarks(String2Double(xMarkIn.Value), String2Double(xMarkOut.Value));
                        }
                        b.ShotNum = Convert.ToInt32(xSelTab.Element("ShotNum").Value, System.Globalization.CultureInfo.InvariantCulture);
                        b.FileName = xSelTab.Element("FileName").Value;
                        b.ImageFile = xSelTab.Element("ImageFile").Value;
                        
                        // The lock is needed because the update thread may already be walking
                        // Buttons.
                        lock (CollectionLock)
                        {
                            Buttons.Add(b);
                        }
                    }
                    MainWindow.clTab ti = new MainWindow.clTab(TabName);
                    w_Main.tc_Buttons.Items.Add(ti);
                    // The presence of the Selected attribute, not its value, selects the tab just
                    // added, i.e. the last one in the control.
                    if (xTabItem.Attribute("Selected") != null)
                    {
                        w_Main.tc_Buttons.SelectedIndex = w_Main.tc_Buttons.Items.Count - 1;
                    }
                }
            }
            catch (Exception ex)
            {
                MainWindow.Trace("ReadXML({0}) - Parse elements error: {1}", ConfigFileName, ex.Message);
                return OpenXMLResult.BadFormat;
            }

            // Pseudo clicks are read last because they bind to the buttons and tabs created above.
            try
            {
                XElement xPseudoClicks = xWorkspace.Element("PseudoClicks");
                if (xPseudoClicks != null)
                {
                    foreach (XElement xPC in xPseudoClicks.Elements())
                    {
                        clHotKey hk = new clHotKey();
                        clMidiControl mc = new clMidiControl();
                        string GPIObjName = "";
                        XElement xHk = xPC.Element("Hotkey");
                        XElement xGPIN = xPC.Element("GPIName");
                        XElement xMidi = xPC.Element("MidiControl");

                        if (xHk != null)
                        {
                            hk.sKeys = xHk.Value;
                        }

                        if (xGPIN != null)
                        {
                            GPIObjName = xGPIN.Value;
                        }

                        if (xMidi != null)
                        {
                            string[] ChannelAndCode = xMidi.Value.Split(',');
                            if (ChannelAndCode.Count() > 0)
                                mc.Code = int.Parse(ChannelAndCode[0], CultureInfo.InvariantCulture);
                            if (ChannelAndCode.Count() > 1)
                                mc.Channel = int.Parse(ChannelAndCode[1], CultureInfo.InvariantCulture);
                        }

                        // A Button entry binds to every button returned by GetButtonsAtPos for
                        // that position. All of them get the same hotkey object, while MIDI
                        // settings are copied into each.
                        if (xPC.Name == "Button")
                        {
                            Point Pos = new Point(Convert.ToInt32(xPC.Attribute("PosX").Value, System.Globalization.CultureInfo.InvariantCulture), Convert.ToInt32(xPC.Attribute("PosY").Value, System.Globalization.CultureInfo.InvariantCulture));
                            foreach (clSmartButton b in MainWindow.GetButtonsAtPos(Pos))
                            {
                                b.HotKey = hk;
                                b.GPIObjName = GPIObjName;
                                b.MidiControl.CopyFrom(mc);
                            }
                        }

                        // A Tab entry binds to the first tab whose header equals the saved name;
                        // an unknown name binds nothing.
                        if (xPC.Name == "Tab")
                        {
                            string TabHeader = xPC.Attribute("TabName").Value;
                            foreach (MainWindow.clTab ti in MainWindow.w_Main.tc_Buttons.Items)
                            {
                                if (ti.Header as string == TabHeader)
                                {
                                    ti.Hotkey = hk;
                                    ti.GPIObjName = GPIObjName;
                                    ti.MidiControl.CopyFrom(mc);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MainWindow.Trace("ReadXML({0}) - Parse PseudoClicks error: {1}", ConfigFileName, ex.Message);
                // A null reference, e.g. a missing PosX or TabName attribute, is reported as
                // ElemNotFound; other errors as BadFormat.
                return ex is NullReferenceException ? OpenXMLResult.ElemNotFound : OpenXMLResult.BadFormat;
            }

            MainWindow.Trace("ReadXML({0}) - success", ConfigFileName);
            return OpenXMLResult.OK;
        }

        /// <summary>
        /// Appends a TabItem for the given tab, holding its buttons that have a file. Calling it
        /// twice for the same tab adds two TabItem elements, so the Workspace is expected to be
        /// rebuilt before saving.
        /// </summary>
        public void AddTabItemToXML(MainWindow.clTab ti)
        {
            if (xdoc == null)
            {
                xdoc = new XDocument(new XElement("Workspace"));
            }
            XElement xti = new XElement("TabItem");
            xti.SetAttributeValue("TabName", ti.Header);
            if (w_Main.tc_Buttons.SelectedItem == ti)
            {
                xti.SetAttributeValue("Selected", true);
            }
            foreach (clSmartButton b in ti.Buttons)
            {
                // Buttons without a file name are not saved, so empty slots are absent from the
                // file.
                if (b.FileName != "")
                {
                    xti.Add(AddButtonToXML(b));
                }
            }
            xdoc.Element("Workspace").Add(xti);
        }

		/// <summary>
		/// Finds the button at column w and row h on the given tab, or null; tabs are matched by
		/// header text.
		/// </summary>
		public clSmartButton GetButtonByPosition(MainWindow.clTab Tab, int w, int h)
		{
			return Buttons.FirstOrDefault(b => b.Position.X == w && b.Position.Y == h && b.TabHeader == (Tab.Header as string));
		}

		/// <summary>
		/// Collects the buttons at a position across all tabs, in list order; an empty list if
		/// there are none.
		/// </summary>
		public List<clSmartButton> GetAllButtonsByPosition(Point pos)
		{
			List<clSmartButton> clsbs = new List<clSmartButton>();
			foreach (var b in Buttons)
			{
				if (b.Position.X == pos.X && b.Position.Y == pos.Y)
				{
					clsbs.Add(b);
				}
			}
			return clsbs;
		}

        /// <summary>
        /// True if any button at this position, on any tab, has a state other than Inactive.
        /// </summary>
        internal bool GetActiveButtonPresent(Point pos)
        {
            foreach (clSmartButton b in Buttons)
            {
                if (b.Position.X == pos.X && b.Position.Y == pos.Y)
                {
                    if (b.State != ButtonState.Inactive)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

		private static MivaRia.TransString ts_Favorites = "#Favorites";

		#endregion
	}
}
