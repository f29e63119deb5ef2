namespace autopilot_control_panel
{
    partial class telemetry_layout_form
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
            // FormClosing has already stopped the page's worker; this only covers a form that is
            // disposed without being closed.
            if ((TelemetryLayoutThread != null) && TelemetryLayoutThread.IsAlive)
            {
                TelemetryLayoutThread.Abort();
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
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label_smallfont = new System.Windows.Forms.Label();
            this.label_units = new System.Windows.Forms.Label();
            this.label_icon = new System.Windows.Forms.Label();
            this.label_visible = new System.Windows.Forms.Label();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Black;
            this.panel1.BackgroundImage = global::autopilot_control_panel.Properties.Resources.telemetry_back_day;
            this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panel1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.panel1.Location = new System.Drawing.Point(6, 6);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(720, 576);
            this.panel1.TabIndex = 0;
            this.panel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseDown);
            this.panel1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseMove);
            this.panel1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseUp);
            // 
            // panel2
            // 
            this.panel2.AutoScroll = true;
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.label_smallfont);
            this.panel2.Controls.Add(this.label_units);
            this.panel2.Controls.Add(this.label_icon);
            this.panel2.Controls.Add(this.label_visible);
            this.panel2.Location = new System.Drawing.Point(732, 6);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(350, 596);
            this.panel2.TabIndex = 1;
            // 
            // label_smallfont
            // 
            this.label_smallfont.Location = new System.Drawing.Point(306, 4);
            this.label_smallfont.Name = "label_smallfont";
            this.label_smallfont.Size = new System.Drawing.Size(40, 18);
            this.label_smallfont.TabIndex = 3;
            this.label_smallfont.Text = "Мелк.";
            this.label_smallfont.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label_units
            // 
            this.label_units.Location = new System.Drawing.Point(254, 4);
            this.label_units.Name = "label_units";
            this.label_units.Size = new System.Drawing.Size(50, 18);
            this.label_units.TabIndex = 2;
            this.label_units.Text = "Ед.изм.";
            this.label_units.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label_icon
            // 
            this.label_icon.Location = new System.Drawing.Point(200, 4);
            this.label_icon.Name = "label_icon";
            this.label_icon.Size = new System.Drawing.Size(52, 18);
            this.label_icon.TabIndex = 1;
            this.label_icon.Text = "Значок";
            this.label_icon.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label_visible
            // 
            this.label_visible.Location = new System.Drawing.Point(4, 4);
            this.label_visible.Name = "label_visible";
            this.label_visible.Size = new System.Drawing.Size(190, 18);
            this.label_visible.TabIndex = 0;
            this.label_visible.Text = "Показывать на экране";
            this.label_visible.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // telemetry_layout_form
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(1088, 608);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "telemetry_layout_form";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Раскладка экрана OSD";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.telemetry_layout_form_FormClosing);
            this.Shown += new System.EventHandler(this.telemetry_layout_form_Shown);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// The preview; pp_telemetry_layout.DrawScreen draws into it from its worker thread.
        /// </summary>
        public System.Windows.Forms.Panel panel1;
        /// <summary>
        /// Holds the check boxes pp_telemetry_layout.CreateControls adds (rows from y = 25).
        /// </summary>
        public System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label_visible;
        private System.Windows.Forms.Label label_icon;
        private System.Windows.Forms.Label label_units;
        private System.Windows.Forms.Label label_smallfont;
        /// <summary>
        /// Set and started by pp_telemetry_layout.StartLayoutControlThread, aborted by
        /// StopLayoutControlThread.
        /// </summary>
        public System.Threading.Thread TelemetryLayoutThread;
    }
}
