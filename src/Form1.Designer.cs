namespace autopilot_control_panel
{
    partial class Form1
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
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.downloadSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uploadSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loadSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.resetSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.logToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.downloadLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.eraseLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.firmwareToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.flashAutopilotToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.flashGroundStationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.flashOsdToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.firmwareVersionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.windowsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.imuMonitorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dashboardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.portToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.noPortsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
            this.treeView1 = new autopilot_control_panel.c_treeView();
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.monitorPanel = new autopilot_control_panel.c_Panel();
            this.startCalibrationButton = new c_button();
            this.completeCalibrationButton = new c_button();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.monitorPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.settingsToolStripMenuItem,
            this.logToolStripMenuItem,
            this.firmwareToolStripMenuItem,
            this.windowsToolStripMenuItem,
            this.portToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(984, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.downloadSettingsToolStripMenuItem,
            this.uploadSettingsToolStripMenuItem,
            this.saveSettingsToolStripMenuItem,
            this.loadSettingsToolStripMenuItem,
            this.resetSettingsToolStripMenuItem});
            this.settingsToolStripMenuItem.Image = global::autopilot_control_panel.Properties.Resources.gear;
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(95, 20);
            this.settingsToolStripMenuItem.Text = "Настройки";
            // 
            // downloadSettingsToolStripMenuItem
            // 
            this.downloadSettingsToolStripMenuItem.Image = global::autopilot_control_panel.Properties.Resources.disk__arrow;
            this.downloadSettingsToolStripMenuItem.Name = "downloadSettingsToolStripMenuItem";
            this.downloadSettingsToolStripMenuItem.Size = new System.Drawing.Size(270, 22);
            this.downloadSettingsToolStripMenuItem.Text = "Считать настройки";
            this.downloadSettingsToolStripMenuItem.Click += new System.EventHandler(this.downloadSettingsToolStripMenuItem_Click);
            // 
            // uploadSettingsToolStripMenuItem
            // 
            this.uploadSettingsToolStripMenuItem.Image = global::autopilot_control_panel.Properties.Resources.disk__pencil;
            this.uploadSettingsToolStripMenuItem.Name = "uploadSettingsToolStripMenuItem";
            this.uploadSettingsToolStripMenuItem.Size = new System.Drawing.Size(270, 22);
            this.uploadSettingsToolStripMenuItem.Text = "Записать настройки";
            this.uploadSettingsToolStripMenuItem.Click += new System.EventHandler(this.uploadSettingsToolStripMenuItem_Click);
            // 
            // saveSettingsToolStripMenuItem
            // 
            this.saveSettingsToolStripMenuItem.Image = global::autopilot_control_panel.Properties.Resources.disk_black;
            this.saveSettingsToolStripMenuItem.Name = "saveSettingsToolStripMenuItem";
            this.saveSettingsToolStripMenuItem.Size = new System.Drawing.Size(270, 22);
            this.saveSettingsToolStripMenuItem.Text = "Сохранить в файл";
            this.saveSettingsToolStripMenuItem.Click += new System.EventHandler(this.saveSettingsToolStripMenuItem_Click);
            // 
            // loadSettingsToolStripMenuItem
            // 
            this.loadSettingsToolStripMenuItem.Image = global::autopilot_control_panel.Properties.Resources.disk__plus;
            this.loadSettingsToolStripMenuItem.Name = "loadSettingsToolStripMenuItem";
            this.loadSettingsToolStripMenuItem.Size = new System.Drawing.Size(270, 22);
            this.loadSettingsToolStripMenuItem.Text = "Загрузить из файла";
            this.loadSettingsToolStripMenuItem.Click += new System.EventHandler(this.loadSettingsToolStripMenuItem_Click);
            // 
            // resetSettingsToolStripMenuItem
            // 
            this.resetSettingsToolStripMenuItem.Image = global::autopilot_control_panel.Properties.Resources.arrow_circle;
            this.resetSettingsToolStripMenuItem.Name = "resetSettingsToolStripMenuItem";
            this.resetSettingsToolStripMenuItem.Size = new System.Drawing.Size(270, 22);
            this.resetSettingsToolStripMenuItem.Text = "Сбросить на значения по умолчанию";
            this.resetSettingsToolStripMenuItem.Click += new System.EventHandler(this.resetSettingsToolStripMenuItem_Click);
            // 
            // logToolStripMenuItem
            // 
            this.logToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.downloadLogToolStripMenuItem,
            this.viewLogToolStripMenuItem,
            this.eraseLogToolStripMenuItem});
            this.logToolStripMenuItem.Image = global::autopilot_control_panel.Properties.Resources.clock;
            this.logToolStripMenuItem.Name = "logToolStripMenuItem";
            this.logToolStripMenuItem.Size = new System.Drawing.Size(80, 20);
            this.logToolStripMenuItem.Text = "Журнал";
            // 
            // downloadLogToolStripMenuItem
            // 
            this.downloadLogToolStripMenuItem.Image = global::autopilot_control_panel.Properties.Resources.disk__arrow;
            this.downloadLogToolStripMenuItem.Name = "downloadLogToolStripMenuItem";
            this.downloadLogToolStripMenuItem.Size = new System.Drawing.Size(230, 22);
            this.downloadLogToolStripMenuItem.Text = "Скачать журнал в файл";
            this.downloadLogToolStripMenuItem.Click += new System.EventHandler(this.downloadLogToolStripMenuItem_Click);
            // 
            // viewLogToolStripMenuItem
            // 
            this.viewLogToolStripMenuItem.Image = global::autopilot_control_panel.Properties.Resources.equalizer;
            this.viewLogToolStripMenuItem.Name = "viewLogToolStripMenuItem";
            this.viewLogToolStripMenuItem.Size = new System.Drawing.Size(230, 22);
            this.viewLogToolStripMenuItem.Text = "Просмотр файла журнала";
            this.viewLogToolStripMenuItem.Click += new System.EventHandler(this.viewLogToolStripMenuItem_Click);
            // 
            // eraseLogToolStripMenuItem
            // 
            this.eraseLogToolStripMenuItem.Image = global::autopilot_control_panel.Properties.Resources.eraser;
            this.eraseLogToolStripMenuItem.Name = "eraseLogToolStripMenuItem";
            this.eraseLogToolStripMenuItem.Size = new System.Drawing.Size(230, 22);
            this.eraseLogToolStripMenuItem.Text = "Стереть журнал";
            this.eraseLogToolStripMenuItem.Click += new System.EventHandler(this.eraseLogToolStripMenuItem_Click);
            // 
            // firmwareToolStripMenuItem
            // 
            this.firmwareToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.flashAutopilotToolStripMenuItem,
            this.flashGroundStationToolStripMenuItem,
            this.flashOsdToolStripMenuItem,
            this.firmwareVersionsToolStripMenuItem});
            this.firmwareToolStripMenuItem.Image = global::autopilot_control_panel.Properties.Resources.lightning;
            this.firmwareToolStripMenuItem.Name = "firmwareToolStripMenuItem";
            this.firmwareToolStripMenuItem.Size = new System.Drawing.Size(90, 20);
            this.firmwareToolStripMenuItem.Text = "Прошивка";
            // 
            // flashAutopilotToolStripMenuItem
            // 
            this.flashAutopilotToolStripMenuItem.Image = global::autopilot_control_panel.Properties.Resources.plane;
            this.flashAutopilotToolStripMenuItem.Name = "flashAutopilotToolStripMenuItem";
            this.flashAutopilotToolStripMenuItem.Size = new System.Drawing.Size(230, 22);
            this.flashAutopilotToolStripMenuItem.Text = "Прошить автопилот";
            this.flashAutopilotToolStripMenuItem.Click += new System.EventHandler(this.flashAutopilotToolStripMenuItem_Click);
            // 
            // flashGroundStationToolStripMenuItem
            // 
            this.flashGroundStationToolStripMenuItem.Image = global::autopilot_control_panel.Properties.Resources.satellite;
            this.flashGroundStationToolStripMenuItem.Name = "flashGroundStationToolStripMenuItem";
            this.flashGroundStationToolStripMenuItem.Size = new System.Drawing.Size(230, 22);
            this.flashGroundStationToolStripMenuItem.Text = "Прошить наземную станцию";
            this.flashGroundStationToolStripMenuItem.Click += new System.EventHandler(this.flashGroundStationToolStripMenuItem_Click);
            // 
            // flashOsdToolStripMenuItem
            // 
            this.flashOsdToolStripMenuItem.Image = global::autopilot_control_panel.Properties.Resources.television;
            this.flashOsdToolStripMenuItem.Name = "flashOsdToolStripMenuItem";
            this.flashOsdToolStripMenuItem.Size = new System.Drawing.Size(230, 22);
            this.flashOsdToolStripMenuItem.Text = "Прошить OSD";
            this.flashOsdToolStripMenuItem.Click += new System.EventHandler(this.flashOsdToolStripMenuItem_Click);
            // 
            // firmwareVersionsToolStripMenuItem
            // 
            this.firmwareVersionsToolStripMenuItem.Image = global::autopilot_control_panel.Properties.Resources.information;
            this.firmwareVersionsToolStripMenuItem.Name = "firmwareVersionsToolStripMenuItem";
            this.firmwareVersionsToolStripMenuItem.Size = new System.Drawing.Size(230, 22);
            this.firmwareVersionsToolStripMenuItem.Text = "Версии прошивок";
            this.firmwareVersionsToolStripMenuItem.Click += new System.EventHandler(this.firmwareVersionsToolStripMenuItem_Click);
            // 
            // windowsToolStripMenuItem
            // 
            this.windowsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.imuMonitorToolStripMenuItem,
            this.dashboardToolStripMenuItem});
            this.windowsToolStripMenuItem.Image = global::autopilot_control_panel.Properties.Resources.monitor;
            this.windowsToolStripMenuItem.Name = "windowsToolStripMenuItem";
            this.windowsToolStripMenuItem.Size = new System.Drawing.Size(70, 20);
            this.windowsToolStripMenuItem.Text = "Окна";
            // 
            // imuMonitorToolStripMenuItem
            // 
            this.imuMonitorToolStripMenuItem.Image = global::autopilot_control_panel.Properties.Resources.compass;
            this.imuMonitorToolStripMenuItem.Name = "imuMonitorToolStripMenuItem";
            this.imuMonitorToolStripMenuItem.Size = new System.Drawing.Size(230, 22);
            this.imuMonitorToolStripMenuItem.Text = "Монитор IMU";
            this.imuMonitorToolStripMenuItem.Click += new System.EventHandler(this.imuMonitorToolStripMenuItem_Click);
            // 
            // dashboardToolStripMenuItem
            // 
            this.dashboardToolStripMenuItem.Image = global::autopilot_control_panel.Properties.Resources.dashboard;
            this.dashboardToolStripMenuItem.Name = "dashboardToolStripMenuItem";
            this.dashboardToolStripMenuItem.Size = new System.Drawing.Size(230, 22);
            this.dashboardToolStripMenuItem.Text = "Панель наземной станции";
            this.dashboardToolStripMenuItem.Click += new System.EventHandler(this.dashboardToolStripMenuItem_Click);
            // 
            // portToolStripMenuItem
            // 
            this.portToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.noPortsToolStripMenuItem});
            this.portToolStripMenuItem.Image = global::autopilot_control_panel.Properties.Resources.plug;
            this.portToolStripMenuItem.Name = "portToolStripMenuItem";
            this.portToolStripMenuItem.Size = new System.Drawing.Size(60, 20);
            this.portToolStripMenuItem.Text = "Порт";
            this.portToolStripMenuItem.DropDownOpening += new System.EventHandler(this.portToolStripMenuItem_DropDownOpening);
            // 
            // noPortsToolStripMenuItem
            // 
            this.noPortsToolStripMenuItem.Enabled = false;
            this.noPortsToolStripMenuItem.Name = "noPortsToolStripMenuItem";
            this.noPortsToolStripMenuItem.Size = new System.Drawing.Size(240, 22);
            this.noPortsToolStripMenuItem.Text = "Нет последовательных портов";
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Image = global::autopilot_control_panel.Properties.Resources.question;
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(81, 20);
            this.helpToolStripMenuItem.Text = "Справка";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Image = global::autopilot_control_panel.Properties.Resources.information;
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.aboutToolStripMenuItem.Text = "О программе";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.toolStripProgressBar1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 616);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(984, 24);
            this.statusStrip1.TabIndex = 3;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(300, 19);
            this.toolStripStatusLabel1.Text = "";
            // 
            // toolStripProgressBar1
            // 
            this.toolStripProgressBar1.Maximum = 1000;
            this.toolStripProgressBar1.Name = "toolStripProgressBar1";
            this.toolStripProgressBar1.Size = new System.Drawing.Size(200, 18);
            this.toolStripProgressBar1.Visible = false;
            // 
            // treeView1
            // 
            this.treeView1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(12)))), ((int)(((byte)(28)))), ((int)(((byte)(70)))));
            this.treeView1.BackgroundImage = global::autopilot_control_panel.Properties.Resources.gradient_background_blue_dark;
            this.treeView1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Left;
            this.treeView1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(12)))), ((int)(((byte)(28)))), ((int)(((byte)(70)))));
            this.treeView1.HideSelection = false;
            this.treeView1.ItemHeight = 20;
            this.treeView1.Location = new System.Drawing.Point(0, 24);
            this.treeView1.Name = "treeView1";
            this.treeView1.ShowLines = false;
            this.treeView1.Size = new System.Drawing.Size(260, 592);
            this.treeView1.TabIndex = 1;
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid1.Location = new System.Drawing.Point(260, 24);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propertyGrid1.Size = new System.Drawing.Size(724, 592);
            this.propertyGrid1.TabIndex = 2;
            this.propertyGrid1.ToolbarVisible = false;
            // 
            // monitorPanel
            // 
            this.monitorPanel.BackgroundImage = global::autopilot_control_panel.Properties.Resources.gradient_background_blue_dark;
            this.monitorPanel.Controls.Add(this.completeCalibrationButton);
            this.monitorPanel.Controls.Add(this.startCalibrationButton);
            this.monitorPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.monitorPanel.Location = new System.Drawing.Point(260, 24);
            this.monitorPanel.Name = "monitorPanel";
            this.monitorPanel.Size = new System.Drawing.Size(724, 592);
            this.monitorPanel.TabIndex = 4;
            this.monitorPanel.Visible = false;
            this.monitorPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.monitorPanel_Paint);
            // 
            // startCalibrationButton
            // 
            this.startCalibrationButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.startCalibrationButton.ForeColor = System.Drawing.Color.White;
            this.startCalibrationButton.Location = new System.Drawing.Point(372, 552);
            this.startCalibrationButton.Name = "startCalibrationButton";
            this.startCalibrationButton.Size = new System.Drawing.Size(170, 28);
            this.startCalibrationButton.TabIndex = 0;
            this.startCalibrationButton.Text = "Начать калибровку";
            this.startCalibrationButton.Click += new System.EventHandler(this.startCalibrationButton_Click);
            // 
            // completeCalibrationButton
            // 
            this.completeCalibrationButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.completeCalibrationButton.Enabled = false;
            this.completeCalibrationButton.ForeColor = System.Drawing.Color.White;
            this.completeCalibrationButton.Location = new System.Drawing.Point(548, 552);
            this.completeCalibrationButton.Name = "completeCalibrationButton";
            this.completeCalibrationButton.Size = new System.Drawing.Size(170, 28);
            this.completeCalibrationButton.TabIndex = 1;
            this.completeCalibrationButton.Text = "Завершить калибровку";
            this.completeCalibrationButton.Click += new System.EventHandler(this.completeCalibrationButton_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(12)))), ((int)(((byte)(28)))), ((int)(((byte)(70)))));
            this.BackgroundImage = global::autopilot_control_panel.Properties.Resources.gradient_background_blue_dark;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(984, 640);
            this.Controls.Add(this.propertyGrid1);
            this.Controls.Add(this.monitorPanel);
            this.Controls.Add(this.treeView1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Панель управления автопилотом";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.monitorPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem downloadSettingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem uploadSettingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveSettingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem loadSettingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem resetSettingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem logToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem downloadLogToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewLogToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem eraseLogToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem firmwareToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem flashAutopilotToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem flashGroundStationToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem flashOsdToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem firmwareVersionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem windowsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem imuMonitorToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dashboardToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem portToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem noPortsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
        private c_treeView treeView1;
        private System.Windows.Forms.PropertyGrid propertyGrid1;
        private c_Panel monitorPanel;
        private c_button startCalibrationButton;
        private c_button completeCalibrationButton;
    }
}
