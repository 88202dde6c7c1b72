// Stand-in for the native trim editor COM class SLTrimEditorAdapter (a native window, not here):
// a plain dialog that shows the file and lets the mark-in and mark-out points be typed, keeping
// the position and size it is given. Called with no marks of the caller's own (mark in 0, mark out
// NoMarkOut: the whole file, as the SLIni editor calls it), it edits the file's own marks: those of
// the ".slini" beside the file (MarkIn, MarkOut in seconds, 0 where missing), written back on OK.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace SLTrimEditorLib
{
    /// <summary>Base interface of ISLTrimEditorAdapter8; none of its own members is called.</summary>
    public interface ISLTrimEditorAdapter7
    {
    }

    public class SLTrimEditorAdapter : ISLTrimEditorAdapter8
    {
        /// <summary>The mark out the SLIni editor gives for none of its own: beyond any clip, so up to the end of the file.</summary>
        public const double NoMarkOut = 10737418.235;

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
            var slini = Path.ChangeExtension(sFileName, ".slini");
            var lines = pfMarkIn == 0 && pfMarkOut >= NoMarkOut ? (File.Exists(slini) ? File.ReadAllLines(slini).ToList() : new List<string>()) : null;
            double markInValue = lines == null ? pfMarkIn : ReadMark(lines, "MarkIn");
            double markOutValue = lines == null ? pfMarkOut : ReadMark(lines, "MarkOut");
            using (var form = new Form())
            {
                form.Text = string.IsNullOrEmpty(sCaption) ? System.IO.Path.GetFileName(sFileName) : sCaption;
                form.StartPosition = _position.X > 0 && _position.Y > 0 ? FormStartPosition.Manual : FormStartPosition.CenterParent;
                form.Location = _position;
                form.Size = _size;
                form.MinimizeBox = form.ShowInTaskbar = false;

                var markIn = NewField(form, "Mark in, s", 40, markInValue);
                var markOut = NewField(form, "Mark out, s", 70, markOutValue);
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
                    if (lines != null)
                    {
                        WriteMark(lines, "MarkIn", pfMarkIn);
                        WriteMark(lines, "MarkOut", pfMarkOut);
                        File.WriteAllLines(slini, lines, Encoding.Unicode);
                    }
                }
                return res;
            }
        }

        static int FindMark(List<string> lines, string key) =>
            lines.FindIndex(l => l.IndexOf('=') > 0 && string.Equals(l.Substring(0, l.IndexOf('=')).Trim(), key, StringComparison.OrdinalIgnoreCase));

        static double ReadMark(List<string> lines, string key)
        {
            var i = FindMark(lines, key);
            return i >= 0 && double.TryParse(lines[i].Substring(lines[i].IndexOf('=') + 1).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0;
        }

        static void WriteMark(List<string> lines, string key, double value)
        {
            var line = key + "=" + value.ToString("R", CultureInfo.InvariantCulture);
            var i = FindMark(lines, key);
            if (i >= 0)
                lines[i] = line;
            else
                lines.Add(line);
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
