using System;
using System.Windows.Forms;

namespace QuaraFen {
	/// <summary>
	/// Folder choice dialog with the members BurnDisk uses, over the standard FolderBrowserDialog
	/// (which is sealed, so it is wrapped rather than derived from).
	/// </summary>
	public class FolderBrowserDialogEx : IDisposable {
		private FolderBrowserDialog dialog = new FolderBrowserDialog();

		/// <summary>
		/// Asks for a box to type the path in; the standard dialog has none, so it is only kept.
		/// </summary>
		public bool ShowEditBox { get; set; }

		public bool ShowNewFolderButton {
			get {
				return dialog.ShowNewFolderButton;
			}
			set {
				dialog.ShowNewFolderButton = value;
			}
		}

		public string SelectedPath {
			get {
				return dialog.SelectedPath;
			}
			set {
				dialog.SelectedPath = value;
			}
		}

		public DialogResult ShowDialog(IWin32Window owner) {
			return dialog.ShowDialog(owner);
		}

		public void Dispose() {
			dialog.Dispose();
		}
	}
}
