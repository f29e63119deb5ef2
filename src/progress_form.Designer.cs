namespace autopilot_control_panel
{
	partial class progress_form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (downloading_thread != null)
			{
				downloading_thread.Abort();
			}

			if (telemetryprogramming_thread != null)
			{
				telemetryprogramming_thread.Abort();
			}

			if (dfu_thread != null)
			{
				dfu_thread.Abort();
			}

			if (erasing_thread != null)
			{
				erasing_thread.Abort();
			}

			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(autopilot_control_panel.progress_form));
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.label1 = new autopilot_control_panel.progress_form.ProgressLabel();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// progressBar1
			// 
			this.progressBar1.AccessibleDescription = null;
			this.progressBar1.AccessibleName = null;
			resources.ApplyResources(this.progressBar1, "progressBar1");
			this.progressBar1.BackColor = System.Drawing.Color.MidnightBlue;
			this.progressBar1.BackgroundImage = null;
			this.progressBar1.Font = null;
			this.progressBar1.ForeColor = System.Drawing.Color.RoyalBlue;
			this.progressBar1.Maximum = 1000;
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			// 
			// label1
			// 
			this.label1.AccessibleDescription = null;
			this.label1.AccessibleName = null;
			resources.ApplyResources(this.label1, "label1");
			this.label1.BackColor = System.Drawing.SystemColors.Control;
			this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label1.Name = "label1";
			// 
			// button1
			// 
			this.button1.AccessibleDescription = null;
			this.button1.AccessibleName = null;
			resources.ApplyResources(this.button1, "button1");
			this.button1.BackgroundImage = null;
			this.button1.DialogResult = System.Windows.Forms.DialogResult.Abort;
			this.button1.Font = null;
			this.button1.Name = "button1";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// progress_form
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = null;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.progressBar1);
			this.DoubleBuffered = true;
			this.Font = null;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "progress_form";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.TopMost = true;
			this.ResumeLayout(false);

		}

		#endregion

		public autopilot_control_panel.progress_form.ProgressLabel label1;
		public System.Windows.Forms.ProgressBar progressBar1;
		public System.Windows.Forms.Button button1;
		public System.Threading.Thread downloading_thread;
		public System.Threading.Thread erasing_thread;
		public System.Threading.Thread telemetryprogramming_thread;
		public System.Threading.Thread dfu_thread;
	}
}
