// Stand-in for the RaldaRex About-box COM server (coclass ShowAboutDlg): the native About dialog
// is not here, so a plain Windows Forms dialog shows the strings the caller set, by index
// (0 caption, then the lines below it), over the parent window. Additional information set by
// ISLAboutAddInfo opens from a button of its own.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace RaldaRex
{
	/// <summary>Additional information behind a button of the About dialog.</summary>
	public interface ISLAboutAddInfo
	{
		void SetAddInfo(string bstrAddInfo, string bstrButton, string bstrCaption);
	}

	/// <summary>Coclass interface: <c>new ShowAboutDlg()</c> creates a <see cref="ShowAboutDlgClass"/>.</summary>
	[ComImport]
	[Guid("8D1E7F25-64C2-4A55-9C0B-5B2F6A3E9D41")]
	[CoClass(typeof(ShowAboutDlgClass))]
	public interface ShowAboutDlg : IShowAboutDlgDispatch
	{
	}

	public class ShowAboutDlgClass : ShowAboutDlg, IShowAboutDlgDispatch, ISLAboutSetString, ISLAboutAddInfo
	{
		readonly SortedDictionary<int, string> strings = new SortedDictionary<int, string>();
		string addInfo, addButton, addCaption;

		public void SetAddInfo(string bstrAddInfo, string bstrButton, string bstrCaption)
		{
			addInfo = bstrAddInfo;
			addButton = bstrButton;
			addCaption = bstrCaption;
		}

		public void SetString(int lIndex, string bstrString)
		{
			strings[lIndex] = bstrString;
		}

		/// <summary>The icon, module and locale are the native dialog's; this one shows text only.</summary>
		public void ShowAboutDlg2(long lParentHwnd, long lModuleHandle, int lIconID, int lUserLicenseRequire, int lLocale)
		{
			string caption;
			strings.TryGetValue(0, out caption);
			using (var form = new Form())
			{
				form.Text = caption ?? "About";
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.MinimizeBox = form.MaximizeBox = form.ShowInTaskbar = false;
				form.StartPosition = FormStartPosition.CenterParent;
				form.AutoSize = true;
				form.AutoSizeMode = AutoSizeMode.GrowAndShrink;
				var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Right };
				var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(12) };
				foreach (string line in strings.Where(s => s.Key > 0).Select(s => s.Value))
					panel.Controls.Add(new Label { Text = line, AutoSize = true, Margin = new Padding(3) });
				if (addInfo != null)
				{
					var more = new Button { Text = addButton ?? "...", AutoSize = true };
					more.Click += (s, e) => MessageBox.Show(form, addInfo, addCaption ?? "");
					panel.Controls.Add(more);
				}
				panel.Controls.Add(ok);
				form.Controls.Add(panel);
				form.AcceptButton = form.CancelButton = ok;
				form.ShowDialog(Control.FromHandle(new IntPtr(lParentHwnd)));
			}
		}
	}
}
