/*
 * Offers three ways to output a DVD prepared under the temporary folder passed to the constructor.
 * It can hand tmpPath\dvd.iso to an external burner program, copy that image to a chosen .iso
 * file, or rebuild a folder with empty AUDIO_TS and VIDEO_TS trees and copy the temporary VIDEO_TS
 * files into it. The burner path comes from a per-user registry setting with a fixed default, and
 * whether that file exists decides if burning can be chosen. The radio buttons pick the mode, the
 * browse buttons edit the two target paths, and the start button runs the chosen mode while the
 * form is disabled.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using CynoRa;

namespace QuaraFen {
	public partial class BurnDisk : Form {
		/// <summary>
		/// Path of the burner executable; read from the registry in the constructor and replaced
		/// and saved by button5_Click.
		/// </summary>
		private string astroburnPath;
		/// <summary>
		/// Temporary folder holding dvd.iso and dvd\VIDEO_TS, the sources of every output mode.
		/// </summary>
		private string tmpPath;

		public BurnDisk(string TmpPath) {
			InitializeComponent();
			button5.Visible = false;
			this.tmpPath = TmpPath;
			// CreateSubKey opens the key or creates it if absent, so the read below also works on
			// first run; a missing value falls back to the given default path.
			RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\BelnoTia\QuaraFen\Settings");
			this.astroburnPath = key.GetValue("astroburnPath", @"C:\Program Files\Astroburn Lite\AstroburnLite.exe").ToString();
			key.Close();
			// Burner present: select burning. Otherwise the option is disabled and folder output
			// is selected, which BurnDisk_Load then changes to ISO output.
			if(File.Exists(this.astroburnPath)) {
				DVDBurn.Enabled = true;
				DVDBurn.Checked = true;
				return;
			}
			DVDBurn.Enabled = false;
			SaveToFolder.Checked = true;
		}

		private void button4_Click(object sender, EventArgs e) {
			this.Close();
		}

		private void BurnDisk_Load(object sender, EventArgs e) {
			// Repeats the constructor's check; when the burner is missing this selects ISO output,
			// overriding the folder choice made there.
			if(!File.Exists(this.astroburnPath)) {
				DVDBurn.Enabled = false;
				SaveISO.Checked = true;
			}
			DVDPath.Text = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "HOCKEY_DVD");
			ISOFile.Text = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "hockey_dvd.iso");

			// The default directory from BravoNiaClass replaces the Personal-folder paths set just
			// above, so those act only as a fallback if this call throws.
			BravoNia dr = new BravoNiaClass();
			string defdirpath = dr.GetDefaultDirectory();
			DVDPath.Text = Path.Combine(defdirpath, "HOCKEY_DVD");
			ISOFile.Text = Path.Combine(defdirpath, "hockey_dvd.iso");
		}

		/// <summary>
		/// Shared by all three radio buttons: each browse button is enabled only while its own mode
		/// is selected, so choosing burning disables both.
		/// </summary>
		private void radioButton3_CheckedChanged(object sender, EventArgs e) {
			button1.Enabled = SaveToFolder.Checked;
			button2.Enabled = SaveISO.Checked;
		}

		private void button3_Click(object sender, EventArgs e) {
			// The form stays disabled for the whole operation; every exit path below sets Enabled
			// back to true.
			this.Enabled = false;
			byte[] Buffer;
			Process proc;

			// The three blocks are independent, but the radio buttons sit in one container, so
			// only one is checked and only one block runs.
			if(DVDBurn.Checked) {
				if(!File.Exists(this.astroburnPath)) {
					MessageBox.Show(this, Properties.Resources.AstroBurnNotFound, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					DVDBurn.Enabled = false;
					SaveToFolder.Checked = true;
					this.Enabled = true;
					return;
				}
				proc = new Process();
				// The image path is quoted so a temp folder containing spaces stays one argument.
				// WaitForExit blocks the UI thread until the burner closes.
				proc.StartInfo = new ProcessStartInfo(this.astroburnPath, "-i \"" + Path.Combine(tmpPath, "dvd.iso") + "\"");
				proc.Start();
				proc.WaitForExit();
				proc.Close();
				// Briefly making the form topmost while pumping messages brings it back in front
				// of other windows after the burner exits.
				TopMost = true;
				Application.DoEvents();
				TopMost = false;
				Application.DoEvents();
			}

			if(SaveISO.Checked) {
				string DirectoryPath = Path.GetDirectoryName(ISOFile.Text);
				if(!Directory.Exists(DirectoryPath)) {
					try {
						Directory.CreateDirectory(DirectoryPath);
					} catch {
						MessageBox.Show(this, Properties.Resources.ImpSaveISO, Properties.Resources.SaveOfFileISO, MessageBoxButtons.OK, MessageBoxIcon.Error);
						this.Enabled = true;
						return;
					}
				}
				// The progress bar is laid over the ISO text box, taking its size and position,
				// and the box is hidden while copying.
				progressBar1.Size = new Size(ISOFile.Size.Width, ISOFile.Size.Height);
				progressBar1.Location = new Point(ISOFile.Location.X, ISOFile.Location.Y);
				ISOFile.Visible = false;
				progressBar1.Value = 0;
				FileStream to = null;
				FileStream from = null;
				try {
				to = new FileStream(ISOFile.Text, FileMode.Create, FileAccess.Write);
				from = new FileStream(Path.Combine(tmpPath, "dvd.iso"), FileMode.Open, FileAccess.Read);
				Buffer = new byte[0x6400000];
				// One step per 1 MiB chunk (0x100000) plus one: a 2.5 MiB image gives ceil(2.5)+1
				// = 4, and the loop below makes three reads.
				progressBar1.Maximum = (int)Math.Ceiling(from.Length / (double)0x100000) + 1;
				progressBar1.Visible = true;
				// Read may return fewer bytes than asked; the loop runs until the source position
				// reaches its length, writing exactly the bytes read.
				while(from.Position < from.Length) {
					int size = from.Read(Buffer, 0, (int)0x100000);
					to.Write(Buffer, 0, size);
					// Value++ throws once past Maximum; the empty catch keeps the copy going, and
					// DoEvents lets the bar repaint on this thread.
					try {
						progressBar1.Value++;
					} catch {
					}
					Application.DoEvents();
				}
				to.Close();
				from.Close();
				} catch {
					// Either stream may still be null if its constructor threw, so each is closed
					// only when it was opened.
					if(from != null) {
						from.Close();
					}
					try {
						if(to != null) {
							to.Close();
						}
					} catch {
					}
					MessageBox.Show(this, Properties.Resources.ImpSaveISO, Properties.Resources.SaveOfFileISO, MessageBoxButtons.OK, MessageBoxIcon.Error);
					progressBar1.Visible = false;
					ISOFile.Visible = true;
					this.Enabled = true;
					return;
				}
				progressBar1.Visible = false;
				ISOFile.Visible = true;
				// OK opens Explorer with the new file selected; a failure to start Explorer is
				// ignored.
				if(MessageBox.Show(this, string.Format(Properties.Resources.DvdIsoWasBeSaved, ISOFile.Text), Properties.Resources.DvdSaving, MessageBoxButtons.OKCancel) == DialogResult.OK) {
					try {
						Process.Start("explorer.exe", "/select, " + ISOFile.Text);
					} catch {
					}
				}
			}

			if(SaveToFolder.Checked) {
				string DirectoryPath = DVDPath.Text;
				try {
					if(!Directory.Exists(DirectoryPath)) {
						Directory.CreateDirectory(DirectoryPath);
					}
					// Existing AUDIO_TS and VIDEO_TS trees are deleted with their contents and
					// recreated empty, so no files from an earlier run remain.
					if(Directory.Exists(Path.Combine(DirectoryPath, "AUDIO_TS"))) {
						Directory.Delete(Path.Combine(DirectoryPath, "AUDIO_TS"), true);
					}
					if(Directory.Exists(Path.Combine(DirectoryPath, "VIDEO_TS"))) {
						Directory.Delete(Path.Combine(DirectoryPath, "VIDEO_TS"), true);
					}
					Directory.CreateDirectory(Path.Combine(DirectoryPath, "AUDIO_TS"));
					Directory.CreateDirectory(Path.Combine(DirectoryPath, "VIDEO_TS"));
				} catch {
					MessageBox.Show(this, Properties.Resources.ImpSaveStructure, Properties.Resources.SaveOfDVDStructure, MessageBoxButtons.OK, MessageBoxIcon.Error);
					this.Enabled = true;
					return;
				}
				try {
					DirectoryPath = Path.Combine(DirectoryPath, "VIDEO_TS");
					// Only the top-level files of the temporary VIDEO_TS are copied; AUDIO_TS
					// stays empty.
					string[] files = Directory.GetFiles(Path.Combine(tmpPath, "dvd\\VIDEO_TS"));
					int csize = 0;
					Buffer = new byte[0x6400000];
					for(int i = 0; i < files.Length; i++) {
						FileInfo fi = new FileInfo(files[i]);
						// Progress counts one step per 100 MiB (0x6400000) chunk of each file,
						// matching the read size below: files of 250 MiB and 10 MiB give 3 + 1 = 4
						// steps, so Maximum is 5.
						csize += (int)Math.Ceiling(fi.Length / (double)0x6400000);
					}
					progressBar1.Value = 0;
					progressBar1.Maximum = csize + 1;
					progressBar1.Size = new Size(DVDPath.Size.Width, DVDPath.Size.Height);
					progressBar1.Location = new Point(DVDPath.Location.X, DVDPath.Location.Y);
					DVDPath.Visible = false;
					progressBar1.Visible = true;
					for(int i = 0; i < files.Length; i++) {
						// Each file keeps its name under the target VIDEO_TS and overwrites any
						// file already there.
						FileStream to = new FileStream(Path.Combine(DirectoryPath, Path.GetFileName(files[i])), FileMode.Create, FileAccess.Write);
						FileStream from = new FileStream(files[i], FileMode.Open, FileAccess.Read);
						while(from.Position < from.Length) {
							int size = from.Read(Buffer, 0, (int)0x6400000);
							to.Write(Buffer, 0, size);
							try {
								progressBar1.Value++;
							} catch {
							}
							Application.DoEvents();
						}
						to.Close();
						from.Close();
					}
					progressBar1.Visible = false;
					DVDPath.Visible = true;
					if(MessageBox.Show(this, string.Format(Properties.Resources.DvdStructWasBeSaved, DVDPath.Text), Properties.Resources.DvdSaving, MessageBoxButtons.OKCancel) == DialogResult.OK) {
						try {
							Process.Start("explorer.exe", "/select, " + DVDPath.Text);
						} catch {
						}
					}
				} catch {
					// Restores both text boxes, since the bar may be covering either one.
					MessageBox.Show(this, Properties.Resources.ImpSaveStructure, Properties.Resources.SaveOfDVDStructure, MessageBoxButtons.OK, MessageBoxIcon.Error);
					progressBar1.Visible = false;
					ISOFile.Visible = true;
					DVDPath.Visible = true;
					this.Enabled = true;
					return;
				}
			}
			this.Enabled = true;
		}

		private void button1_Click(object sender, EventArgs e) {
			FolderBrowserDialogEx fbd = new FolderBrowserDialogEx();
			fbd.ShowEditBox = true;
			fbd.ShowNewFolderButton = true;
			string DirectoryPath = DVDPath.Text;
			// Walks up to the nearest existing ancestor so the dialog opens somewhere real:
			// C:\a\b\c with only C:\a present gives C:\a. GetDirectoryName returns null at a root,
			// which ends the loop.
			while(!Directory.Exists(DirectoryPath) && !string.IsNullOrEmpty(DirectoryPath)) {
				DirectoryPath = Path.GetDirectoryName(DirectoryPath);
			}
			fbd.SelectedPath = DirectoryPath;
			if(fbd.ShowDialog(this) == DialogResult.OK) {
				DVDPath.Text = fbd.SelectedPath;

			}
		}

		private void button2_Click(object sender, EventArgs e) {
			// A new dialog is made per click, separate from the designer field of the same name;
			// its initial folder and file name come from the current text.
			using(SaveFileDialog sfd = new SaveFileDialog()) {
				sfd.Filter = "Image of DVD (*.iso)|*.iso||";
				sfd.InitialDirectory = Path.GetDirectoryName(ISOFile.Text);
				sfd.FileName = Path.GetFileName(ISOFile.Text);
				if(sfd.ShowDialog(this) == DialogResult.OK) {
					// FileNames[0] is the single chosen file.
					ISOFile.Text = sfd.FileNames[0];
				}
			}
		}

		private void BurnDisk_FormClosing(object sender, FormClosingEventArgs e) {
			// Any close, including through button4, reports DialogResult.OK to the caller.
			DialogResult = DialogResult.OK;
		}

		private void button5_Click(object sender, EventArgs e) {
			using(OpenFileDialog ofd = new OpenFileDialog()) {
				ofd.Filter = Properties.Resources.SelAB;
				ofd.Multiselect = false;
				ofd.InitialDirectory = Path.GetDirectoryName(this.astroburnPath);
				ofd.FileName = Path.GetFileName(this.astroburnPath);
				if(ofd.ShowDialog(this) == DialogResult.OK) {
					// The choice replaces astroburnPath in memory even if the file does not exist,
					// but it enables burning and is saved to the registry only when it does.
					this.astroburnPath = ofd.FileNames[0];
					if(File.Exists(this.astroburnPath)) {
						DVDBurn.Enabled = true;
						DVDBurn.Checked = true;
						using(RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\BelnoTia\QuaraFen\Settings")) {
							key.SetValue("astroburnPath", astroburnPath, RegistryValueKind.String);
						}
					}
				}
			}
		}
	}
}
