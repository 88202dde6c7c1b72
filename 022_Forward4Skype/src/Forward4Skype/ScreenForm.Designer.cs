namespace Forward4Skype
{
    partial class ScreenForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScreenForm));
            this.panel1 = new System.Windows.Forms.Panel();
            this.slTitlePreviewControl1 = new SLTitlePreviewCtrl.SLTitlePreviewControl();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.slTitlePreviewControl1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.MinimumSize = new System.Drawing.Size(256, 144);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(256, 144);
            this.panel1.TabIndex = 1;
            // 
            // slTitlePreviewControl1
            // 
            this.slTitlePreviewControl1.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.slTitlePreviewControl1.BackColor = System.Drawing.Color.DarkSlateGray;
            this.slTitlePreviewControl1.CausesValidation = false;
            this.slTitlePreviewControl1.ChessColor1 = System.Drawing.Color.LightGray;
            this.slTitlePreviewControl1.ChessColor2 = System.Drawing.Color.DarkGray;
            this.slTitlePreviewControl1.DirectSoundDevice = new System.Guid("f95f126e-95b5-42db-8e31-d7832b57b140");
            this.slTitlePreviewControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.slTitlePreviewControl1.FieldOrder = SLTitlePreviewCtrl.FieldOrder.Progressive;
            this.slTitlePreviewControl1.FrameRate = 25D;
            this.slTitlePreviewControl1.Location = new System.Drawing.Point(0, 0);
            this.slTitlePreviewControl1.MinimumSize = new System.Drawing.Size(256, 144);
            this.slTitlePreviewControl1.Name = "slTitlePreviewControl1";
            this.slTitlePreviewControl1.ScreenSize = new System.Drawing.Size(720, 576);
            this.slTitlePreviewControl1.Size = new System.Drawing.Size(256, 144);
            this.slTitlePreviewControl1.SoundSampleRate = 48000;
            this.slTitlePreviewControl1.StartTime = null;
            this.slTitlePreviewControl1.TabIndex = 0;
            this.slTitlePreviewControl1.Zoom = 1D;
            // 
            // ScreenForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(256, 144);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(272, 183);
            this.Name = "ScreenForm";
            this.Text = "Screen";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ScreenForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ScreenForm_FormClosed);
            this.Load += new System.EventHandler(this.ScreenForm_Load);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private SLTitlePreviewCtrl.SLTitlePreviewControl slTitlePreviewControl1;
        private System.Windows.Forms.Panel panel1;
    }
}
