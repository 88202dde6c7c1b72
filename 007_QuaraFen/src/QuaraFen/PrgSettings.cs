/*
 * Lets the user choose the executable paths of five external tools, stored under a per-user
 * registry key. The constructor fills read-only text boxes from the registry, one shared handler
 * serves every browse button, and a change flag set after any pick makes closing ask whether to
 * save. Saving writes all five values back and clears the flag.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;

namespace QuaraFen
{
	/// <summary>
	/// Диалоговое окно настроек
	/// </summary>
	public partial class PrgSettings : Form
	{
		/// <summary>
		/// Были ли выполнены изменения
		/// </summary>
		private bool change = false;

		/// <summary>
		/// Последний использованный каталог
		/// </summary>
		private string lastDir = Microsoft.VisualBasic.FileIO.SpecialDirectories.ProgramFiles;

		public PrgSettings()
		{
			InitializeComponent();

            // CreateSubKey opens the key or creates it, so the reads always have a key; absent
            // values fall back to the given defaults.
            RegistryKey rEditSet = Registry.CurrentUser.CreateSubKey(@"Software\BelnoTia\QuaraFen\Settings");

            dvdauthorPath.Text = rEditSet.GetValue("dvdauthorPath", "dvdauthor.exe").ToString();
            mplexPath.Text = rEditSet.GetValue("mplexPath", "mplex.exe").ToString();
            spumuxPath.Text = rEditSet.GetValue("spumuxPath", "spumux.exe").ToString();
            mkisofsPath.Text = rEditSet.GetValue("mkisofsPath", "mkisofs.exe").ToString();
            astroburnPath.Text = rEditSet.GetValue("astroburnPath", @"C:\Program Files\Astroburn Lite\AstroburnLite.exe").ToString();

            rEditSet.Close();
		}

		/// <summary>
		/// Событие при нажатии кнопки выбора файла программы
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void dvdauthorBtn_Click(object sender, EventArgs e)
		{
			TextBox tb = null;
			string defaultFile = null;

			// The lower-cased button Name selects the text box and default file name; an unmatched
			// name leaves tb null and nothing happens.
			switch ((sender as Button).Name.ToLower())
			{
				case "dvdauthorbtn":
					tb = dvdauthorPath;
					defaultFile = "dvdauthor.exe";
					break;

				case "astroburnbtn":
					tb = astroburnPath;
					defaultFile = "astroburnlite.exe";
					break;

				case "mplexbtn":
					tb = mplexPath;
					defaultFile = "mplex.exe";
					break;

				case "spumuxbtn":
					tb = spumuxPath;
					defaultFile = "spumux.exe";
					break;

				case "mkisofsbtn":
					tb = mkisofsPath;
					defaultFile = "mkisofs.exe";
					break;
			}

			if (tb != null)
			{
				// If the current path's folder exists the dialog starts there, preselecting the
				// file when it exists; otherwise lastDir is used only if no start folder was set
				// before.
				if (!string.IsNullOrEmpty(tb.Text) && Directory.Exists(Path.GetDirectoryName(tb.Text)))
				{
					ofd.InitialDirectory = Path.GetDirectoryName(tb.Text);

					if (File.Exists(tb.Text))
					{
						ofd.FileName = Path.GetFileName(tb.Text);
					}
					else
					{
						ofd.FileName = defaultFile;
					}
				}
				else
				{
					if (string.IsNullOrEmpty((ofd.InitialDirectory)))
					{
						ofd.InitialDirectory = this.lastDir;
					}

					ofd.FileName = defaultFile;
				}

				if (ofd.ShowDialog() == DialogResult.OK)
				{
					// The folder becomes lastDir for the next browse, and change marks unsaved
					// edits for FormClosing.
					tb.Text = ofd.FileNames[0];
					this.lastDir = Path.GetDirectoryName(ofd.FileNames[0]);
					change = true;
				}
			}
		}

		private void button1_Click(object sender, EventArgs e)		//	Нажат кнопка Сохранить
		{
			SavePaths();
			DialogResult = DialogResult.OK;
			Close();
		}

		private void button2_Click(object sender, EventArgs e)		//	Нажат кнопка Отмена
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void PrgSettings_FormClosing(object sender, FormClosingEventArgs e)
		{
			// After Save this is already false because SavePaths cleared it; otherwise Yes saves,
			// No discards and Cancel keeps the form open.
			if (this.change)
			{
				DialogResult result = MessageBox.Show("Данные не сохранены.\r\nСохранить?", "Настройки", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

				if (result == DialogResult.Yes)
				{
					SavePaths();
					DialogResult = DialogResult.OK;
				}
				else if (result == DialogResult.Cancel)
				{
					e.Cancel = true;
				}
			}

			// Makes a close without any chosen result report Cancel.
			if (DialogResult == DialogResult.None)
			{
				DialogResult = DialogResult.Cancel;
			}
		}

		private void SavePaths()
		{
			RegistryKey rEditSet = Registry.CurrentUser.CreateSubKey(@"Software\BelnoTia\QuaraFen\Settings");

            rEditSet.SetValue("dvdauthorPath", dvdauthorPath.Text, RegistryValueKind.String);
            rEditSet.SetValue("mplexPath", mplexPath.Text, RegistryValueKind.String);
            rEditSet.SetValue("spumuxPath", spumuxPath.Text, RegistryValueKind.String);
            rEditSet.SetValue("mkisofsPath", mkisofsPath.Text, RegistryValueKind.String);
            rEditSet.SetValue("astroburnPath", astroburnPath.Text, RegistryValueKind.String);
			
			rEditSet.Close();
			this.change = false;
		}
	}
}
