namespace Forward4Skype
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.addSenderButton = new System.Windows.Forms.ToolStripButton();
            this.removeSenderButton = new System.Windows.Forms.ToolStripButton();
            this.startSkypesButton = new System.Windows.Forms.ToolStripButton();
            this.screenButton = new System.Windows.Forms.ToolStripButton();
            this.aboutButton = new System.Windows.Forms.ToolStripButton();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.sendersPage = new System.Windows.Forms.TabPage();
            this.sendersList = new System.Windows.Forms.ListBox();
            this.receiversPage = new System.Windows.Forms.TabPage();
            this.receiversGrid = new System.Windows.Forms.DataGridView();
            this.targetColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.sourceColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.captionColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.settingsPage = new System.Windows.Forms.TabPage();
            this.settingsGrid = new System.Windows.Forms.PropertyGrid();
            this.toolStrip1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.sendersPage.SuspendLayout();
            this.receiversPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.receiversGrid)).BeginInit();
            this.settingsPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addSenderButton,
            this.removeSenderButton,
            this.startSkypesButton,
            this.screenButton,
            this.aboutButton});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(560, 25);
            this.toolStrip1.TabIndex = 0;
            // 
            // addSenderButton
            // 
            this.addSenderButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.addSenderButton.Name = "addSenderButton";
            this.addSenderButton.Text = "Add Sender";
            this.addSenderButton.Click += new System.EventHandler(this.addSenderButton_Click);
            // 
            // removeSenderButton
            // 
            this.removeSenderButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.removeSenderButton.Name = "removeSenderButton";
            this.removeSenderButton.Text = "Remove Sender";
            this.removeSenderButton.Click += new System.EventHandler(this.removeSenderButton_Click);
            // 
            // startSkypesButton
            // 
            this.startSkypesButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.startSkypesButton.Name = "startSkypesButton";
            this.startSkypesButton.Text = "Start Skypes";
            this.startSkypesButton.Click += new System.EventHandler(this.startSkypesButton_Click);
            // 
            // screenButton
            // 
            this.screenButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.screenButton.Name = "screenButton";
            this.screenButton.Text = "Screen";
            this.screenButton.Click += new System.EventHandler(this.screenButton_Click);
            // 
            // aboutButton
            // 
            this.aboutButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.aboutButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.aboutButton.Name = "aboutButton";
            this.aboutButton.Text = "About";
            this.aboutButton.Click += new System.EventHandler(this.aboutButton_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.sendersPage);
            this.tabControl1.Controls.Add(this.receiversPage);
            this.tabControl1.Controls.Add(this.settingsPage);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 25);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(560, 335);
            this.tabControl1.TabIndex = 1;
            // 
            // sendersPage
            // 
            this.sendersPage.Controls.Add(this.sendersList);
            this.sendersPage.Name = "sendersPage";
            this.sendersPage.Padding = new System.Windows.Forms.Padding(3);
            this.sendersPage.Text = "NDI Senders";
            this.sendersPage.UseVisualStyleBackColor = true;
            // 
            // sendersList
            // 
            this.sendersList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sendersList.IntegralHeight = false;
            this.sendersList.Name = "sendersList";
            this.sendersList.TabIndex = 0;
            // 
            // receiversPage
            // 
            this.receiversPage.Controls.Add(this.receiversGrid);
            this.receiversPage.Name = "receiversPage";
            this.receiversPage.Padding = new System.Windows.Forms.Padding(3);
            this.receiversPage.Text = "NDI Receivers";
            this.receiversPage.UseVisualStyleBackColor = true;
            // 
            // receiversGrid
            // 
            this.receiversGrid.AllowUserToAddRows = false;
            this.receiversGrid.AllowUserToDeleteRows = false;
            this.receiversGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.receiversGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.targetColumn,
            this.sourceColumn,
            this.captionColumn});
            this.receiversGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.receiversGrid.Name = "receiversGrid";
            this.receiversGrid.RowHeadersVisible = false;
            this.receiversGrid.TabIndex = 0;
            this.receiversGrid.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.receiversGrid_CellEndEdit);
            // 
            // targetColumn
            // 
            this.targetColumn.HeaderText = "Forward output";
            this.targetColumn.Name = "targetColumn";
            this.targetColumn.ReadOnly = true;
            // 
            // sourceColumn
            // 
            this.sourceColumn.HeaderText = "NDI source";
            this.sourceColumn.Name = "sourceColumn";
            // 
            // captionColumn
            // 
            this.captionColumn.HeaderText = "Caption";
            this.captionColumn.Name = "captionColumn";
            // 
            // settingsPage
            // 
            this.settingsPage.Controls.Add(this.settingsGrid);
            this.settingsPage.Name = "settingsPage";
            this.settingsPage.Padding = new System.Windows.Forms.Padding(3);
            this.settingsPage.Text = "Settings";
            this.settingsPage.UseVisualStyleBackColor = true;
            // 
            // settingsGrid
            // 
            this.settingsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.settingsGrid.Name = "settingsGrid";
            this.settingsGrid.TabIndex = 0;
            this.settingsGrid.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.settingsGrid_PropertyValueChanged);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(560, 360);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.toolStrip1);
            this.MinimumSize = new System.Drawing.Size(400, 240);
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Location = new System.Drawing.Point(10, 10);
            this.Text = "Forward4Skype";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.sendersPage.ResumeLayout(false);
            this.receiversPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.receiversGrid)).EndInit();
            this.settingsPage.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton addSenderButton;
        private System.Windows.Forms.ToolStripButton removeSenderButton;
        private System.Windows.Forms.ToolStripButton startSkypesButton;
        private System.Windows.Forms.ToolStripButton screenButton;
        private System.Windows.Forms.ToolStripButton aboutButton;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage sendersPage;
        private System.Windows.Forms.ListBox sendersList;
        private System.Windows.Forms.TabPage receiversPage;
        private System.Windows.Forms.DataGridView receiversGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn targetColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn sourceColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn captionColumn;
        private System.Windows.Forms.TabPage settingsPage;
        private System.Windows.Forms.PropertyGrid settingsGrid;
    }
}
