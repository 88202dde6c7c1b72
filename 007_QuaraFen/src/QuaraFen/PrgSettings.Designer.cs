namespace QuaraFen
{
	partial class PrgSettings
	{
		/// <summary>
		/// Контейнер компонентов формы
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Освобождает используемые ресурсы
		/// </summary>
		/// <param name="disposing">Освободить управляемые ресурсы</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrgSettings));
			this.ofd = new System.Windows.Forms.OpenFileDialog();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.spumuxBtn = new System.Windows.Forms.Button();
			this.spumuxPath = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.mplexBtn = new System.Windows.Forms.Button();
			this.mplexPath = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.mkisofsBtn = new System.Windows.Forms.Button();
			this.astroburnBtn = new System.Windows.Forms.Button();
			this.mkisofsPath = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.astroburnPath = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.dvdauthorBtn = new System.Windows.Forms.Button();
			this.dvdauthorPath = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// ofd
			// 
			resources.ApplyResources(this.ofd, "ofd");
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.spumuxBtn);
			this.groupBox1.Controls.Add(this.spumuxPath);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.mplexBtn);
			this.groupBox1.Controls.Add(this.mplexPath);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.mkisofsBtn);
			this.groupBox1.Controls.Add(this.astroburnBtn);
			this.groupBox1.Controls.Add(this.mkisofsPath);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.astroburnPath);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.dvdauthorBtn);
			this.groupBox1.Controls.Add(this.dvdauthorPath);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// spumuxBtn
			// 
			resources.ApplyResources(this.spumuxBtn, "spumuxBtn");
			this.spumuxBtn.Name = "spumuxBtn";
			this.spumuxBtn.UseVisualStyleBackColor = true;
			this.spumuxBtn.Click += new System.EventHandler(this.dvdauthorBtn_Click);
			// 
			// spumuxPath
			// 
			resources.ApplyResources(this.spumuxPath, "spumuxPath");
			this.spumuxPath.Name = "spumuxPath";
			this.spumuxPath.ReadOnly = true;
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// mplexBtn
			// 
			resources.ApplyResources(this.mplexBtn, "mplexBtn");
			this.mplexBtn.Name = "mplexBtn";
			this.mplexBtn.UseVisualStyleBackColor = true;
			this.mplexBtn.Click += new System.EventHandler(this.dvdauthorBtn_Click);
			// 
			// mplexPath
			// 
			resources.ApplyResources(this.mplexPath, "mplexPath");
			this.mplexPath.Name = "mplexPath";
			this.mplexPath.ReadOnly = true;
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// mkisofsBtn
			// 
			resources.ApplyResources(this.mkisofsBtn, "mkisofsBtn");
			this.mkisofsBtn.Name = "mkisofsBtn";
			this.mkisofsBtn.UseVisualStyleBackColor = true;
			this.mkisofsBtn.Click += new System.EventHandler(this.dvdauthorBtn_Click);
			// 
			// astroburnBtn
			// 
			resources.ApplyResources(this.astroburnBtn, "astroburnBtn");
			this.astroburnBtn.Name = "astroburnBtn";
			this.astroburnBtn.UseVisualStyleBackColor = true;
			this.astroburnBtn.Click += new System.EventHandler(this.dvdauthorBtn_Click);
			// 
			// mkisofsPath
			// 
			resources.ApplyResources(this.mkisofsPath, "mkisofsPath");
			this.mkisofsPath.Name = "mkisofsPath";
			this.mkisofsPath.ReadOnly = true;
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// astroburnPath
			// 
			resources.ApplyResources(this.astroburnPath, "astroburnPath");
			this.astroburnPath.Name = "astroburnPath";
			this.astroburnPath.ReadOnly = true;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// dvdauthorBtn
			// 
			resources.ApplyResources(this.dvdauthorBtn, "dvdauthorBtn");
			this.dvdauthorBtn.Name = "dvdauthorBtn";
			this.dvdauthorBtn.UseVisualStyleBackColor = true;
			this.dvdauthorBtn.Click += new System.EventHandler(this.dvdauthorBtn_Click);
			// 
			// dvdauthorPath
			// 
			resources.ApplyResources(this.dvdauthorPath, "dvdauthorPath");
			this.dvdauthorPath.Name = "dvdauthorPath";
			this.dvdauthorPath.ReadOnly = true;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// button1
			// 
			resources.ApplyResources(this.button1, "button1");
			this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			resources.ApplyResources(this.button2, "button2");
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.Name = "button2";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// PrgSettings
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.button2;
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PrgSettings";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PrgSettings_FormClosing);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.OpenFileDialog ofd;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button spumuxBtn;
		private System.Windows.Forms.TextBox spumuxPath;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button mplexBtn;
		private System.Windows.Forms.TextBox mplexPath;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button astroburnBtn;
		private System.Windows.Forms.TextBox astroburnPath;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button dvdauthorBtn;
		private System.Windows.Forms.TextBox dvdauthorPath;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button mkisofsBtn;
		private System.Windows.Forms.TextBox mkisofsPath;
		private System.Windows.Forms.Label label5;
	}
}
