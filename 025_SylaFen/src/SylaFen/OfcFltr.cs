/*
 * A dialog for a free-text SQL condition on clips. The constructor shows the current condition in
 * a multiline box. Filter gives the box's text without surrounding white space, whichever button
 * closed the dialog.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SylaFen
{
    /// <summary>
    /// Фильтр клипов ZenleLor: условие SQL, добавляемое к WHERE запроса к таблице Clip
    /// </summary>
    public class OfcFltr : Form
    {
        private TextBox tbFilter = new TextBox();

        public OfcFltr(string filter, MamInfo mam)
        {
            this.Text = "Фильтр: " + mam.MamName;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = this.MaximizeBox = false;
            this.ClientSize = new Size(420, 150);
            Label l = new Label { Text = "Условие SQL (… FROM Clip WHERE virtual=0 AND условие):", Location = new Point(10, 10), AutoSize = true };
            this.tbFilter.SetBounds(10, 32, 400, 60);
            this.tbFilter.Multiline = true;
            this.tbFilter.Text = filter;
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(250, 112) };
            Button cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Location = new Point(335, 112) };
            this.Controls.AddRange(new Control[] { l, this.tbFilter, ok, cancel });
            this.AcceptButton = ok;
            this.CancelButton = cancel;
        }

        /// <summary>
        /// Условие фильтра; пустая строка - все клипы
        /// </summary>
        public string Filter
        {
            // Trimming makes text of only spaces or line breaks count as empty; for example, "
            // \r\n" gives "".
            get { return this.tbFilter.Text.Trim(); }
        }
    }
}
