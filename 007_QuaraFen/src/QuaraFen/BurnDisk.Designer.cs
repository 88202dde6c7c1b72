namespace QuaraFen {
	partial class BurnDisk {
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BurnDisk));
			this.SaveToFolder = new System.Windows.Forms.RadioButton();
			this.DVDPath = new System.Windows.Forms.TextBox();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.ISOFile = new System.Windows.Forms.TextBox();
			this.SaveISO = new System.Windows.Forms.RadioButton();
			this.DVDBurn = new System.Windows.Forms.RadioButton();
			this.button3 = new System.Windows.Forms.Button();
			this.button4 = new System.Windows.Forms.Button();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.button5 = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.sfd = new System.Windows.Forms.SaveFileDialog();
			this.sdd = new System.Windows.Forms.SaveFileDialog();
			this.SuspendLayout();
			// 
			// SaveToFolder
			// 
			resources.ApplyResources(this.SaveToFolder, "SaveToFolder");
			this.SaveToFolder.Name = "SaveToFolder";
			this.SaveToFolder.UseVisualStyleBackColor = true;
			this.SaveToFolder.CheckedChanged += new System.EventHandler(this.radioButton3_CheckedChanged);
			// 
			// DVDPath
			// 
			resources.ApplyResources(this.DVDPath, "DVDPath");
			this.DVDPath.Name = "DVDPath";
			this.DVDPath.ReadOnly = true;
			// 
			// button1
			// 
			resources.ApplyResources(this.button1, "button1");
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			resources.ApplyResources(this.button2, "button2");
			this.button2.Name = "button2";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// ISOFile
			// 
			resources.ApplyResources(this.ISOFile, "ISOFile");
			this.ISOFile.Name = "ISOFile";
			this.ISOFile.ReadOnly = true;
			// 
			// SaveISO
			// 
			resources.ApplyResources(this.SaveISO, "SaveISO");
			this.SaveISO.Name = "SaveISO";
			this.SaveISO.UseVisualStyleBackColor = true;
			this.SaveISO.CheckedChanged += new System.EventHandler(this.radioButton3_CheckedChanged);
			// 
			// DVDBurn
			// 
			resources.ApplyResources(this.DVDBurn, "DVDBurn");
			this.DVDBurn.Checked = true;
			this.DVDBurn.Name = "DVDBurn";
			this.DVDBurn.TabStop = true;
			this.DVDBurn.UseVisualStyleBackColor = true;
			this.DVDBurn.CheckedChanged += new System.EventHandler(this.radioButton3_CheckedChanged);
			// 
			// button3
			// 
			resources.ApplyResources(this.button3, "button3");
			this.button3.Name = "button3";
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// button4
			// 
			resources.ApplyResources(this.button4, "button4");
			this.button4.Name = "button4";
			this.button4.UseVisualStyleBackColor = true;
			this.button4.Click += new System.EventHandler(this.button4_Click);
			// 
			// progressBar1
			// 
			resources.ApplyResources(this.progressBar1, "progressBar1");
			this.progressBar1.Name = "progressBar1";
			// 
			// button5
			// 
			resources.ApplyResources(this.button5, "button5");
			this.button5.Name = "button5";
			this.toolTip1.SetToolTip(this.button5, resources.GetString("button5.ToolTip"));
			this.button5.UseVisualStyleBackColor = true;
			this.button5.Click += new System.EventHandler(this.button5_Click);
			// 
			// sfd
			// 
			resources.ApplyResources(this.sfd, "sfd");
			// 
			// BurnDisk
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.button5);
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.button4);
			this.Controls.Add(this.button3);
			this.Controls.Add(this.DVDBurn);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.ISOFile);
			this.Controls.Add(this.SaveISO);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.DVDPath);
			this.Controls.Add(this.SaveToFolder);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "BurnDisk";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BurnDisk_FormClosing);
			this.Load += new System.EventHandler(this.BurnDisk_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.RadioButton SaveToFolder;
		private System.Windows.Forms.TextBox DVDPath;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.TextBox ISOFile;
		private System.Windows.Forms.RadioButton SaveISO;
		private System.Windows.Forms.RadioButton DVDBurn;
		private System.Windows.Forms.Button button3;
		private System.Windows.Forms.Button button4;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Button button5;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.SaveFileDialog sfd;
		private System.Windows.Forms.SaveFileDialog sdd;
	}
}
