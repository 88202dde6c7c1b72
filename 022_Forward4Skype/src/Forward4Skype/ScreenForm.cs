/*
 * Hosts the title preview control and builds a TitleProject on it when the form loads. It then
 * raises ProjectInitialized, so subscribers can use TitleProject. Window position and size are
 * restored from settings on load and saved on close and on dispose, but only in the normal window
 * state. A user close is cancelled, so the form closes only for other reasons, such as application
 * exit.
 */
using Forward4Skype.Models;
using Forward4Skype.Properties;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Forward4Skype
{
    public partial class ScreenForm : Form
    {

        private bool disposed = false;

        public TitleProject TitleProject { get; private set; }
        public Form ParentForm1 { get; private set; }

        public ScreenForm()
        {
            InitializeComponent();
        }
        public ScreenForm(Form parentForm1)
        {
            InitializeComponent();
            ParentForm1 = parentForm1;
        }

        protected override void Dispose(bool disposing)
        {
            if(!disposed)
            {
                if(disposing)
                {
                    // A minimized or maximized window's bounds are not saved, so the last normal
                    // placement is kept.
                    if(WindowState == FormWindowState.Normal)
                    {
                        Settings.Default.ScreenLocation = DesktopLocation;
                        Settings.Default.ScreenSize = Size;
                    }
                    if(TitleProject != null)
                    {
                        TitleProject.Dispose();
                        TitleProject = null;
                    }
                    if(components != null)
                    {
                        components.Dispose();
                    }
                }
                disposed = true;
            }
            base.Dispose(disposing);
        }

        private void ScreenForm_Load(object sender, EventArgs e)
        {
            // The saved location is used only if it is on screen and has been set. Otherwise the
            // form opens beside the parent: a parent at (100,50) that is 400 wide gives (500,50).
            if(Form1.IsOnScreen(Settings.Default.ScreenLocation) && Settings.Default.ScreenLocation != Point.Empty)
            {
                DesktopLocation = Settings.Default.ScreenLocation;
            }
            else if(ParentForm1 != null)
            {
                DesktopLocation = new Point(ParentForm1.DesktopLocation.X + ParentForm1.Width, ParentForm1.DesktopLocation.Y);
            }
            // A saved size is used only if both width and height reach the form's minimum size.
            if(Settings.Default.ScreenSize.Width >= this.MinimumSize.Width && Settings.Default.ScreenSize.Height >= this.MinimumSize.Height)
            {
                Size = Settings.Default.ScreenSize;
            }
            InitializeTitleProject();
            // Raised after TitleProject exists, so handlers can read it safely.
            ProjectInitialized?.Invoke(this, new EventArgs());
        }

        public event EventHandler ProjectInitialized;
        private void InitializeTitleProject()
        {
            TitleProject = new TitleProject(slTitlePreviewControl1);
            TitleProject.InitializeTitleProject();
        }

        private void ScreenForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if(WindowState == FormWindowState.Normal)
            {
                Settings.Default.ScreenLocation = DesktopLocation;
                Settings.Default.ScreenSize = Size;
            }
        }

        private void ScreenForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if(e.CloseReason == CloseReason.UserClosing)
            {
                // Cancelling turns the close button into a no-op.
                e.Cancel = true;
            }
        }
    }
}
