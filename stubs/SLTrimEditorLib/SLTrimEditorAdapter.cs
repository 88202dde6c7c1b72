// Stand-in for the native trim editor COM class SLTrimEditorAdapter (a native window, not here):
// a plain dialog that shows the file and lets the mark-in and mark-out points be typed, keeping
// the position and size it is given.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SLTrimEditorLib
{
    /// <summary>Base interface of ISLTrimEditorAdapter8; none of its own members is called.</summary>
    public interface ISLTrimEditorAdapter7
    {
    }

    public class SLTrimEditorAdapter : ISLTrimEditorAdapter8
    {
        Point _position;
        Size _size = new Size(420, 170);

        public int Language { get; private set; }

        public void SetLanguage(int lcid) => Language = lcid;

        public void SetPosition(int x, int y) => _position = new Point(x, y);

        public void GetPosition(out int px, out int py)
        {
            px = _position.X;
            py = _position.Y;
        }

        public void SetSize(int cx, int cy)
        {
            if (cx > 0 && cy > 0)
                _size = new Size(cx, cy);
        }

        public void GetSize(out int pcx, out int pcy)
        {
            pcx = _size.Width;
            pcy = _size.Height;
        }

        public bool ShowTrimEditor5(SLTEFileType nType, int hParentHwnd, string sFileName, ref double pfMarkIn, ref double pfMarkOut, ref double pfPos, string sCaption, int nFlags)
        {
            using (var form = new Form())
            {
                form.Text = string.IsNullOrEmpty(sCaption) ? System.IO.Path.GetFileName(sFileName) : sCaption;
                form.StartPosition = _position.X > 0 && _position.Y > 0 ? FormStartPosition.Manual : FormStartPosition.CenterParent;
                form.Location = _position;
                form.Size = _size;
                form.MinimizeBox = form.ShowInTaskbar = false;

                var markIn = NewField(form, "Mark in, s", 40, pfMarkIn);
                var markOut = NewField(form, "Mark out, s", 70, pfMarkOut);
                form.Controls.Add(new Label { Text = sFileName, Location = new Point(10, 10), AutoSize = true });
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(10, 100) };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(95, 100) };
                form.Controls.Add(ok);
                form.Controls.Add(cancel);
                form.AcceptButton = ok;
                form.CancelButton = cancel;

                var res = form.ShowDialog(Control.FromHandle(new IntPtr(hParentHwnd))) == DialogResult.OK;
                _position = form.Location;
                _size = form.Size;
                if (res)
                {
                    pfMarkIn = (double)markIn.Value;
                    pfMarkOut = (double)markOut.Value;
                }
                return res;
            }
        }

        static NumericUpDown NewField(Form form, string caption, int y, double value)
        {
            var field = new NumericUpDown { Location = new Point(110, y), Width = 120, DecimalPlaces = 3, Maximum = decimal.MaxValue };
            field.Value = (decimal)Math.Max(0, Math.Min(value, (double)field.Maximum));
            form.Controls.Add(new Label { Text = caption, Location = new Point(10, y + 3), AutoSize = true });
            form.Controls.Add(field);
            return field;
        }
    }
}
