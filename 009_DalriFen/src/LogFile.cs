/*
 * Buffers log lines and appends them to a per-day file whose name is built from Pi and the current
 * date. Write keeps the last Limit lines in memory and queues lines for disk only when IsEnabled
 * is set. Save flushes the queue; when the file can't be opened it tries the next numbered file,
 * then FallbackFolder.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Common;
using System.IO;
using EvveVex;

namespace DalriFen {
	public class LogFile {
		public PathInfo Pi;
		public DateTime LastDate;
		public string DateName;
		public string Name;
		public string FileStart;
		public string FallbackFolder;
		public int Limit;
		public List<string> LastStrings; //strings to be displayed later
		public List<string> Changes;
		public bool IsEnabled;
		public bool FolderChanged;
		public bool Error;

		public ITransNotify Notify;

		public LogFile() {
			LastStrings = new List<string>();
			Changes = new List<string>();
			Notify = TransNotify.Dummy;
		}

		//++++++++

		public void SetName(string name) {
			// Pending lines are flushed under the old name before switching, then a test save
			// checks that the new file can be opened.
			Save(false);
			Pi = name;
			FolderChanged = false;
			LastDate = DateTime.Now.Date;
			MakeDateName();
			Save(true);
		}

		//write to variable only
		public void Write(string s) {
			LastStrings.Add(s);
			// LastStrings is filled even when logging is disabled and is trimmed from the front,
			// keeping the most recent lines.
			if (LastStrings.Count > Limit)
				LastStrings.RemoveAt(0);

			if (!IsEnabled) return;
			DateTime d = DateTime.Now.Date;
			// On a day change the queued lines are written to the previous day's file before the
			// name moves to the new date.
			if (d != LastDate) {
				Save(false);
				LastDate = d;
				MakeDateName();
			}
			Changes.Add(s);
		}

		void MakeDateName() {
			DateName = SM.New + Pi.Directory + "\\" + Pi.FileNameOnly + '_' + LastDate.ToString("yyyyMMdd");
		}

		int MaxVersion() {
			return NumberedFile.MaxNumber(SM.New + DateName + '_' + Pi.Extension);
		}

		/// <summary>
		/// Version 0 is the plain dated name; any other number adds an underscore and the number,
		/// e.g. 2 gives DateName_2 plus the extension.
		/// </summary>
		string MakeName(int num) {
			return num == 0 ? SM.New + DateName + Pi.Extension : SM.New + DateName + '_' + num + Pi.Extension;
		}

		public void Save(bool test) {
			if (!IsEnabled) return;
			// A test save runs even with nothing queued, only to open the file.
			if (!test && Changes.Count == 0) return;

			int max = MaxVersion();
			string name;
			FileStream f;
			name = MakeName(max);
			try {
				if (!Pi.DirectoryPart.IsEmpty() && !Directory.Exists(Pi.Directory))
					Directory.CreateDirectory(Pi.Directory);
				f = new FileStream(name, FileMode.Append);
			} catch (Exception e) {
				Error = true;
				TransNotify.Error(Notify, TSM.New + "Cannot write log file " + name + TSM.NL + e.Message);
				// Once the folder has been switched, a further failure drops the queued lines and
				// stops, which ends the recursion started below.
				if (FolderChanged) {
					Changes.Clear();
					return; //to escape loop
				}

				// The first retry uses the number after the highest existing version.
				name = MakeName(max + 1);
				Notify.Message(TSM.New + "Log file name changed to " + name);
				try {
					f = new FileStream(name, FileMode.Append);
				} catch (Exception e2) {
					TransNotify.Error(Notify, TSM.New + "Cannot write log file " + name + TSM.NL + e2.Message);
					Notify.Message(TSM.New + "Log folder changed to " + FallbackFolder);
					// As a last resort the log moves to FallbackFolder with the same file name and
					// saves again from there.
					Pi = FallbackFolder + "\\" + Pi.FileName;
					MakeDateName();
					FolderChanged = true;
					Save(false);
					return;
				}
			}

			if (!test && Changes.Count > 0) {
				StreamWriter s = new StreamWriter(f, Encoding.Default);
				// FileStart is written only into a new, empty file.
				if (f.Length == 0 && FileStart != null)
					s.Write(FileStart);
				foreach (string s1 in Changes)
					s.WriteLine(s1);
				s.Dispose();
				Changes.Clear();
			}

			// A test save that left the file empty deletes it again.
			bool del = test && f.Length == 0;
			f.Close();
			if (del)
				File.Delete(name);

			Error = false;
		}
	}
}
