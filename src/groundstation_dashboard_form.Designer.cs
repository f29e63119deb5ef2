namespace autopilot_control_panel
{
    partial class groundstation_dashboard_form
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(groundstation_dashboard_form));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.c_Panel4 = new autopilot_control_panel.c_Panel();
            this.HorzAngleLabel = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.VertAngleLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.VideoDataLabel = new System.Windows.Forms.Label();
            this.VoltageLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.c_Panel6 = new autopilot_control_panel.c_Panel();
            this.GsDataLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.VersionLabel = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.c_Panel5 = new autopilot_control_panel.c_Panel();
            this.DataLabel = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.c_Panel3 = new autopilot_control_panel.c_Panel();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.c_Panel2 = new autopilot_control_panel.c_Panel();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.gs_panel_up = new autopilot_control_panel.c_Panel();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.видToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.стандартныйToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.googleEarthToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tableLayoutPanel1.SuspendLayout();
            this.c_Panel4.SuspendLayout();
            this.c_Panel6.SuspendLayout();
            this.c_Panel5.SuspendLayout();
            this.c_Panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.c_Panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AccessibleDescription = null;
            this.tableLayoutPanel1.AccessibleName = null;
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.BackgroundImage = null;
            this.tableLayoutPanel1.Controls.Add(this.c_Panel4, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.c_Panel6, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.c_Panel5, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.c_Panel3, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.c_Panel2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.gs_panel_up, 0, 1);
            this.tableLayoutPanel1.Font = null;
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // c_Panel4
            // 
            this.c_Panel4.AccessibleDescription = null;
            this.c_Panel4.AccessibleName = null;
            resources.ApplyResources(this.c_Panel4, "c_Panel4");
            this.c_Panel4.BackgroundImage = global::autopilot_control_panel.Properties.Resources.gradient_background_blue_dark;
            this.c_Panel4.Controls.Add(this.HorzAngleLabel);
            this.c_Panel4.Controls.Add(this.label4);
            this.c_Panel4.Controls.Add(this.VertAngleLabel);
            this.c_Panel4.Controls.Add(this.label3);
            this.c_Panel4.Controls.Add(this.VideoDataLabel);
            this.c_Panel4.Controls.Add(this.VoltageLabel);
            this.c_Panel4.Controls.Add(this.label2);
            this.c_Panel4.Font = null;
            this.c_Panel4.Name = "c_Panel4";
            // 
            // HorzAngleLabel
            // 
            this.HorzAngleLabel.AccessibleDescription = null;
            this.HorzAngleLabel.AccessibleName = null;
            resources.ApplyResources(this.HorzAngleLabel, "HorzAngleLabel");
            this.HorzAngleLabel.BackColor = System.Drawing.Color.Transparent;
            this.HorzAngleLabel.ForeColor = System.Drawing.Color.White;
            this.HorzAngleLabel.Name = "HorzAngleLabel";
            // 
            // label4
            // 
            this.label4.AccessibleDescription = null;
            this.label4.AccessibleName = null;
            resources.ApplyResources(this.label4, "label4");
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.Font = null;
            this.label4.ForeColor = System.Drawing.Color.White;
            this.label4.Name = "label4";
            // 
            // VertAngleLabel
            // 
            this.VertAngleLabel.AccessibleDescription = null;
            this.VertAngleLabel.AccessibleName = null;
            resources.ApplyResources(this.VertAngleLabel, "VertAngleLabel");
            this.VertAngleLabel.BackColor = System.Drawing.Color.Transparent;
            this.VertAngleLabel.ForeColor = System.Drawing.Color.White;
            this.VertAngleLabel.Name = "VertAngleLabel";
            // 
            // label3
            // 
            this.label3.AccessibleDescription = null;
            this.label3.AccessibleName = null;
            resources.ApplyResources(this.label3, "label3");
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Font = null;
            this.label3.ForeColor = System.Drawing.Color.White;
            this.label3.Name = "label3";
            // 
            // VideoDataLabel
            // 
            this.VideoDataLabel.AccessibleDescription = null;
            this.VideoDataLabel.AccessibleName = null;
            resources.ApplyResources(this.VideoDataLabel, "VideoDataLabel");
            this.VideoDataLabel.BackColor = System.Drawing.Color.Transparent;
            this.VideoDataLabel.Font = null;
            this.VideoDataLabel.ForeColor = System.Drawing.Color.White;
            this.VideoDataLabel.Name = "VideoDataLabel";
            // 
            // VoltageLabel
            // 
            this.VoltageLabel.AccessibleDescription = null;
            this.VoltageLabel.AccessibleName = null;
            resources.ApplyResources(this.VoltageLabel, "VoltageLabel");
            this.VoltageLabel.BackColor = System.Drawing.Color.Transparent;
            this.VoltageLabel.ForeColor = System.Drawing.Color.White;
            this.VoltageLabel.Name = "VoltageLabel";
            // 
            // label2
            // 
            this.label2.AccessibleDescription = null;
            this.label2.AccessibleName = null;
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Font = null;
            this.label2.ForeColor = System.Drawing.Color.White;
            this.label2.Name = "label2";
            // 
            // c_Panel6
            // 
            this.c_Panel6.AccessibleDescription = null;
            this.c_Panel6.AccessibleName = null;
            resources.ApplyResources(this.c_Panel6, "c_Panel6");
            this.c_Panel6.BackgroundImage = global::autopilot_control_panel.Properties.Resources.gradient_background_blue_dark;
            this.c_Panel6.Controls.Add(this.GsDataLabel);
            this.c_Panel6.Controls.Add(this.label1);
            this.c_Panel6.Controls.Add(this.VersionLabel);
            this.c_Panel6.Controls.Add(this.label5);
            this.c_Panel6.Font = null;
            this.c_Panel6.Name = "c_Panel6";
            // 
            // GsDataLabel
            // 
            this.GsDataLabel.AccessibleDescription = null;
            this.GsDataLabel.AccessibleName = null;
            resources.ApplyResources(this.GsDataLabel, "GsDataLabel");
            this.GsDataLabel.BackColor = System.Drawing.Color.Transparent;
            this.GsDataLabel.Font = null;
            this.GsDataLabel.ForeColor = System.Drawing.Color.White;
            this.GsDataLabel.Name = "GsDataLabel";
            // 
            // label1
            // 
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = null;
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Name = "label1";
            // 
            // VersionLabel
            // 
            this.VersionLabel.AccessibleDescription = null;
            this.VersionLabel.AccessibleName = null;
            resources.ApplyResources(this.VersionLabel, "VersionLabel");
            this.VersionLabel.BackColor = System.Drawing.Color.Transparent;
            this.VersionLabel.Font = null;
            this.VersionLabel.ForeColor = System.Drawing.Color.White;
            this.VersionLabel.Name = "VersionLabel";
            // 
            // label5
            // 
            this.label5.AccessibleDescription = null;
            this.label5.AccessibleName = null;
            resources.ApplyResources(this.label5, "label5");
            this.label5.BackColor = System.Drawing.Color.Transparent;
            this.label5.Font = null;
            this.label5.ForeColor = System.Drawing.Color.White;
            this.label5.Name = "label5";
            // 
            // c_Panel5
            // 
            this.c_Panel5.AccessibleDescription = null;
            this.c_Panel5.AccessibleName = null;
            resources.ApplyResources(this.c_Panel5, "c_Panel5");
            this.c_Panel5.BackgroundImage = global::autopilot_control_panel.Properties.Resources.gradient_background_blue_dark;
            this.c_Panel5.Controls.Add(this.DataLabel);
            this.c_Panel5.Controls.Add(this.label6);
            this.c_Panel5.Font = null;
            this.c_Panel5.Name = "c_Panel5";
            // 
            // DataLabel
            // 
            this.DataLabel.AccessibleDescription = null;
            this.DataLabel.AccessibleName = null;
            resources.ApplyResources(this.DataLabel, "DataLabel");
            this.DataLabel.BackColor = System.Drawing.Color.Transparent;
            this.DataLabel.Font = null;
            this.DataLabel.ForeColor = System.Drawing.Color.White;
            this.DataLabel.Name = "DataLabel";
            // 
            // label6
            // 
            this.label6.AccessibleDescription = null;
            this.label6.AccessibleName = null;
            resources.ApplyResources(this.label6, "label6");
            this.label6.BackColor = System.Drawing.Color.Transparent;
            this.label6.Font = null;
            this.label6.ForeColor = System.Drawing.Color.White;
            this.label6.Name = "label6";
            // 
            // c_Panel3
            // 
            this.c_Panel3.AccessibleDescription = null;
            this.c_Panel3.AccessibleName = null;
            resources.ApplyResources(this.c_Panel3, "c_Panel3");
            this.c_Panel3.BackgroundImage = global::autopilot_control_panel.Properties.Resources.gradient_background_blue_dark;
            this.c_Panel3.Controls.Add(this.pictureBox2);
            this.c_Panel3.Font = null;
            this.c_Panel3.Name = "c_Panel3";
            // 
            // pictureBox2
            // 
            this.pictureBox2.AccessibleDescription = null;
            this.pictureBox2.AccessibleName = null;
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox2.BackgroundImage = null;
            this.pictureBox2.Font = null;
            this.pictureBox2.Image = global::autopilot_control_panel.Properties.Resources.flag_white;
            this.pictureBox2.ImageLocation = null;
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // c_Panel2
            // 
            this.c_Panel2.AccessibleDescription = null;
            this.c_Panel2.AccessibleName = null;
            resources.ApplyResources(this.c_Panel2, "c_Panel2");
            this.c_Panel2.BackgroundImage = global::autopilot_control_panel.Properties.Resources.gradient_background_blue_dark;
            this.c_Panel2.Controls.Add(this.pictureBox3);
            this.c_Panel2.Font = null;
            this.c_Panel2.Name = "c_Panel2";
            // 
            // pictureBox3
            // 
            this.pictureBox3.AccessibleDescription = null;
            this.pictureBox3.AccessibleName = null;
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox3.BackgroundImage = null;
            this.pictureBox3.Font = null;
            this.pictureBox3.Image = global::autopilot_control_panel.Properties.Resources.plane_white;
            this.pictureBox3.ImageLocation = null;
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            // 
            // gs_panel_up
            // 
            this.gs_panel_up.AccessibleDescription = null;
            this.gs_panel_up.AccessibleName = null;
            resources.ApplyResources(this.gs_panel_up, "gs_panel_up");
            this.gs_panel_up.BackgroundImage = global::autopilot_control_panel.Properties.Resources.gradient_background_blue_dark;
            this.gs_panel_up.Font = null;
            this.gs_panel_up.Name = "gs_panel_up";
            // 
            // menuStrip1
            // 
            this.menuStrip1.AccessibleDescription = null;
            this.menuStrip1.AccessibleName = null;
            resources.ApplyResources(this.menuStrip1, "menuStrip1");
            this.menuStrip1.BackgroundImage = null;
            this.menuStrip1.Font = null;
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.видToolStripMenuItem});
            this.menuStrip1.Name = "menuStrip1";
            // 
            // видToolStripMenuItem
            // 
            this.видToolStripMenuItem.AccessibleDescription = null;
            this.видToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.видToolStripMenuItem, "видToolStripMenuItem");
            this.видToolStripMenuItem.BackgroundImage = null;
            this.видToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.стандартныйToolStripMenuItem,
            this.googleEarthToolStripMenuItem});
            this.видToolStripMenuItem.Name = "видToolStripMenuItem";
            this.видToolStripMenuItem.ShortcutKeyDisplayString = null;
            // 
            // стандартныйToolStripMenuItem
            // 
            this.стандартныйToolStripMenuItem.AccessibleDescription = null;
            this.стандартныйToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.стандартныйToolStripMenuItem, "стандартныйToolStripMenuItem");
            this.стандартныйToolStripMenuItem.BackgroundImage = null;
            this.стандартныйToolStripMenuItem.Name = "стандартныйToolStripMenuItem";
            this.стандартныйToolStripMenuItem.ShortcutKeyDisplayString = null;
            // 
            // googleEarthToolStripMenuItem
            // 
            this.googleEarthToolStripMenuItem.AccessibleDescription = null;
            this.googleEarthToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.googleEarthToolStripMenuItem, "googleEarthToolStripMenuItem");
            this.googleEarthToolStripMenuItem.BackgroundImage = null;
            this.googleEarthToolStripMenuItem.Name = "googleEarthToolStripMenuItem";
            this.googleEarthToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.googleEarthToolStripMenuItem.Click += new System.EventHandler(this.googleEarthToolStripMenuItem_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.AccessibleDescription = null;
            this.statusStrip1.AccessibleName = null;
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.BackgroundImage = null;
            this.statusStrip1.Font = null;
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            // 
            // groundstation_dashboard_form
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImage = null;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.Font = null;
            this.Name = "groundstation_dashboard_form";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.groundstation_dashboard_form_FormClosing);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.c_Panel4.ResumeLayout(false);
            this.c_Panel4.PerformLayout();
            this.c_Panel6.ResumeLayout(false);
            this.c_Panel6.PerformLayout();
            this.c_Panel5.ResumeLayout(false);
            this.c_Panel5.PerformLayout();
            this.c_Panel3.ResumeLayout(false);
            this.c_Panel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.c_Panel2.ResumeLayout(false);
            this.c_Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private c_Panel c_Panel3;
        private c_Panel c_Panel2;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private c_Panel c_Panel6;
        private c_Panel c_Panel5;
        private c_Panel c_Panel4;
        private System.Windows.Forms.Label label2;
        public System.Windows.Forms.Label VoltageLabel;
        private System.Windows.Forms.Label VideoDataLabel;
        private System.Windows.Forms.Label label4;
        public System.Windows.Forms.Label VertAngleLabel;
        private System.Windows.Forms.Label label3;
        public System.Windows.Forms.Label HorzAngleLabel;
        private System.Windows.Forms.Label VersionLabel;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private c_Panel gs_panel_up;
        private System.Windows.Forms.Label DataLabel;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label GsDataLabel;
        private System.Windows.Forms.ToolStripMenuItem видToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem стандартныйToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem googleEarthToolStripMenuItem;
    }
}
