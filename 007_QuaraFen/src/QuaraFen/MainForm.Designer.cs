namespace QuaraFen {
	partial class MainForm {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.settingsButton = new System.Windows.Forms.ToolStripButton();
			this.dvdButton = new System.Windows.Forms.ToolStripButton();
			this.clipList = new System.Windows.Forms.ListView();
			this.timeColumn = new System.Windows.Forms.ColumnHeader();
			this.titleColumn = new System.Windows.Forms.ColumnHeader();
			this.videoColumn = new System.Windows.Forms.ColumnHeader();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.settingsButton,
            this.dvdButton});
			resources.ApplyResources(this.toolStrip1, "toolStrip1");
			this.toolStrip1.Name = "toolStrip1";
			// 
			// settingsButton
			// 
			this.settingsButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			resources.ApplyResources(this.settingsButton, "settingsButton");
			this.settingsButton.Name = "settingsButton";
			this.settingsButton.Click += new System.EventHandler(this.settingsButton_Click);
			// 
			// dvdButton
			// 
			this.dvdButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.dvdButton.Name = "dvdButton";
			this.dvdButton.Click += new System.EventHandler(this.dvdButton_Click);
			// 
			// clipList
			// 
			this.clipList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.timeColumn,
            this.titleColumn,
            this.videoColumn});
			resources.ApplyResources(this.clipList, "clipList");
			this.clipList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.clipList.FullRowSelect = true;
			this.clipList.Name = "clipList";
			this.clipList.UseCompatibleStateImageBehavior = false;
			this.clipList.View = System.Windows.Forms.View.Details;
			// 
			// timeColumn
			// 
			resources.ApplyResources(this.timeColumn, "timeColumn");
			// 
			// titleColumn
			// 
			resources.ApplyResources(this.titleColumn, "titleColumn");
			// 
			// videoColumn
			// 
			resources.ApplyResources(this.videoColumn, "videoColumn");
			// 
			// MainForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.clipList);
			this.Controls.Add(this.toolStrip1);
			this.Name = "MainForm";
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton settingsButton;
		private System.Windows.Forms.ToolStripButton dvdButton;
		private System.Windows.Forms.ListView clipList;
		private System.Windows.Forms.ColumnHeader timeColumn;
		private System.Windows.Forms.ColumnHeader titleColumn;
		private System.Windows.Forms.ColumnHeader videoColumn;
	}
}
