using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace QuaraFen {
	/// <summary>
	/// Главное окно: клипы проекта, настройки программ и вывод DVD
	/// </summary>
	public partial class MainForm : Form {
		/// <summary>
		/// List of clips named on the command line: one clip file a line, as
		/// "time TAB description TAB file", the time in the "per_mm:ss" form that ClipInProject
		/// parses; a relative file name is taken from the list's folder.
		/// </summary>
		public string Argument { get; set; }

		/// <summary>
		/// Working folder of the DVD: BurnDisk takes dvd.iso and dvd\VIDEO_TS from here.
		/// </summary>
		private string tmpPath = Path.Combine(Path.GetTempPath(), "QuaraFen");

		public MainForm() {
			InitializeComponent();
			timeColumn.Text = Properties.Resources.AttrTime;
			titleColumn.Text = Properties.Resources.Descript;
			videoColumn.Text = Properties.Resources.AttrVideo;
			dvdButton.Text = Properties.Resources.CreateDVD;
		}

		private void MainForm_Load(object sender, EventArgs e) {
			if(Argument != null) {
				LoadClips(Argument);
			}
		}

		/// <summary>
		/// Reads the list; files of one moment (same period, time and type) from several cameras
		/// are merged into one clip, and the clips are shown in the comparers' order.
		/// </summary>
		private void LoadClips(string fileName) {
			List<ClipInProject> clips = new List<ClipInProject>();
			List<string> notFound = new List<string>();
			string dir = Path.GetDirectoryName(Path.GetFullPath(fileName));
			foreach(string line in File.ReadAllLines(fileName)) {
				string[] parts = line.Split('\t');
				if(parts.Length < 3) {
					continue;
				}
				string video = Path.Combine(dir, parts[2].Trim());
				if(!File.Exists(video)) {
					notFound.Add(video);
					continue;
				}
				ClipInProject clip = new ClipInProject();
				clip.Title = parts[1].Trim();
				clip.SetTime(parts[0].Trim());
				clip.SetAbsTime(parts[0].Trim());
				clip.ClipAdd(video);
				bool merged = false;
				foreach(ClipInProject c in clips) {
					if(c.Merge(clip)) {
						merged = true;
						break;
					}
				}
				if(!merged) {
					clips.Add(clip);
				}
			}

			ClipInProject[] sorted = clips.ToArray();
			Array.Sort(sorted, new ClipInProjectComparer());
			clipList.Items.Clear();
			foreach(ClipInProject clip in sorted) {
				Array.Sort(clip.Clips, new ClipComparer());
				string[] names = new string[clip.Clips.Length];
				for(int i = 0; i < names.Length; i++) {
					names[i] = Path.GetFileName(clip.Clips[i].FileName);
				}
				clipList.Items.Add(new ListViewItem(new string[] { clip.GetTime(true), clip.Title, string.Join(", ", names) }));
			}

			if(notFound.Count > 0) {
				MessageBox.Show(this, string.Format(Properties.Resources.FileNotFoundList, string.Join("\n", notFound.ToArray())), Properties.Resources.LoadOfClipsList, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			} else if(sorted.Length == 0) {
				MessageBox.Show(this, Properties.Resources.EmptyList, Properties.Resources.LoadOfClipsList, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void settingsButton_Click(object sender, EventArgs e) {
			using(PrgSettings settings = new PrgSettings()) {
				settings.ShowDialog(this);
			}
		}

		/// <summary>
		/// Opens the DVD output over the working folder, once a DVD has been made there.
		/// </summary>
		private void dvdButton_Click(object sender, EventArgs e) {
			if(!File.Exists(Path.Combine(tmpPath, "dvd.iso")) && !Directory.Exists(Path.Combine(tmpPath, "dvd"))) {
				MessageBox.Show(this, string.Format(Properties.Resources.CreateDVDFailure, tmpPath), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			using(BurnDisk burn = new BurnDisk(tmpPath)) {
				burn.ShowDialog(this);
			}
		}
	}
}
