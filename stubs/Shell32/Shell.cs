// Stand-in for the Windows shell automation COM library (coclass Shell, IShellDispatch6.BrowseForFolder,
// Folder.Title). Browsing goes through the Windows Forms folder dialog: the chosen path's last part
// is the folder's title, and for a network path \\NAME that is the computer name.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Shell32
{
	public interface Folder
	{
		string Title { get; }
	}

	public interface IShellDispatch6
	{
		Folder BrowseForFolder(int Hwnd, string Title, int Options, object RootFolder);
	}

	[ComImport, Guid("D8F015C0-C278-11CE-A49E-444553540000"), CoClass(typeof(ShellClass))]
	public interface Shell : IShellDispatch6
	{
	}

	public class ShellClass : Shell
	{
		class ChosenFolder : Folder
		{
			public string Path;
			public string Title
			{
				get
				{
					string p = Path.TrimEnd('\\', '/');
					string name = System.IO.Path.GetFileName(p);
					return string.IsNullOrEmpty(name) ? p : name;
				}
			}
		}

		/// <summary>The chosen folder, or null where the user cancels.</summary>
		public Folder BrowseForFolder(int Hwnd, string Title, int Options, object RootFolder)
		{
			using (var dialog = new FolderBrowserDialog { Description = Title ?? "", SelectedPath = RootFolder as string ?? "" })
				return dialog.ShowDialog() == DialogResult.OK ? new ChosenFolder { Path = dialog.SelectedPath } : null;
		}
	}
}
