using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace autopilot_control_panel
{
    /// <summary>
    /// Main window: the pages in the tree on the left, a settings page in the property grid or a
    /// live-data page on the drawing panel on the right, the status strip at the bottom.
    /// </summary>
    public partial class Form1 : Form
    {
        /// <summary>
        /// The one connection to the autopilot (and the ground station's port) that every page
        /// uses.
        /// </summary>
        public Hid hid = new Hid();
        private DeviceManagement MyDeviceManagement = new DeviceManagement();
        private IntPtr deviceNotificationHandle = IntPtr.Zero;
        /// <summary>
        /// The settings pages, in the order of the tree, with the ids of ../shared/protocol.md.
        /// </summary>
        internal _base_autopilot_property_page[] settingsPages;
        /// <summary>
        /// The live-data pages, each with its own Scale, and those that can be calibrated.
        /// </summary>
        internal _base_autopilot_monitoring_page[] monitoringPages;
        private Dictionary<_base_autopilot_monitoring_page, Scale> scales = new Dictionary<_base_autopilot_monitoring_page, Scale>();
        private HashSet<_base_autopilot_monitoring_page> calibratedPages = new HashSet<_base_autopilot_monitoring_page>();
        /// <summary>
        /// The live page on the drawing panel, and the thread that reads the autopilot's reports
        /// while it is shown.
        /// </summary>
        private _base_autopilot_monitoring_page shownPage;
        /// <summary>
        /// The log column on the drawing panel.
        /// </summary>
        private log_dataset shownDataset;
        private Thread monitoringThread;
        private volatile bool monitoringStopped;
        private Font monitoringFont = new Font(FontFamily.GenericSansSerif, 8.25f);

        public Form1()
        {
            string culture = Properties.Settings.Default.DefaultCulture;
            // The culture is set before InitializeComponent so that the localized resources load
            // in this language.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(culture);
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(culture);
            // The pages' and the log's worker threads draw on controls directly.
            Control.CheckForIllegalCrossThreadCalls = false;
            InitializeComponent();
            CreatePages();
            FindAutopilot();
        }

        /// <summary>
        /// Creates every page, hands it the connection and gives it a node in the tree.
        /// </summary>
        private void CreatePages()
        {
            settingsPages = new _base_autopilot_property_page[] {
                new pp_versions("pp_versions", 20, 21, 22),
                new pp_rcsystem("pp_rcsystem", 23, 24, 25),
                new pp_lostppm("pp_lostppm", 26, 27, 28),
                new pp_engagement("pp_engagement", 29, 30, 31),
                new pp_pcontrol("pp_pcontrol", 32, 33, 34),
                new pp_assist("pp_assist", 35, 36, 37),
                new pp_cruisecontrol("pp_cruisecontrol", 38, 39, 40),
                new pp_emergency("pp_emergency", 41, 42, 43),
                new pp_horizon("pp_horizon", 44, 45, 46),
                new pp_voltagesettings("pp_voltagesettings", 47, 48, 49),
                new pp_alarm("pp_alarm", 50, 51, 52),
                new pp_servofunc("pp_servofunc", 53, 54, 55),
                new pp_mixers("pp_mixers", 56, 57, 58),
                new pp_waypoints("pp_waypoints", 59, 60, 61),
                new pp_logging("pp_logging", 62, 63, 64),
                new pp_telemetry_layout("pp_telemetry_layout1", 65, 66, 67) { screen_num = 1 },
                new pp_telemetry_layout("pp_telemetry_layout2", 68, 69, 70) { screen_num = 2 },
                new pp_gs("pp_gs", 0, 1, 0) };
            TreeNode settingsNode = treeView1.Nodes.Add("Настройки");
            foreach (_base_autopilot_property_page page in settingsPages)
            {
                page.SetHid(hid);
                settingsNode.Nodes.Add(new TreeNode(page.GetName()) { Tag = page });
            }

            cp_magnetic magnetic = new cp_magnetic("cp_magnetic", 120, 121);
            cp_currentsensor currentsensor = new cp_currentsensor("cp_currentsensor", 122, 123);
            cp_ppm_ranges ppm_ranges = new cp_ppm_ranges("cp_ppm_ranges", 125, 126);
            cp_ppm_vectors ppm_vectors = new cp_ppm_vectors("cp_ppm_vectors", 125, 127);
            monitoringPages = new _base_autopilot_monitoring_page[] {
                new cp_gps("cp_gps", 172, 0),
                magnetic,
                new cp_tb_adc("cp_tb_adc", 122, 0),
                currentsensor,
                new cp_pyro("cp_pyro", 124, 0),
                ppm_ranges,
                ppm_vectors,
                new cp_debug("cp_debug", 128, 0) };
            calibratedPages.UnionWith(new _base_autopilot_monitoring_page[] { magnetic, currentsensor, ppm_ranges, ppm_vectors });
            TreeNode monitoringNode = treeView1.Nodes.Add("Данные в реальном времени");
            foreach (_base_autopilot_monitoring_page page in monitoringPages)
            {
                scales[page] = new Scale();
                monitoringNode.Nodes.Add(new TreeNode(page.GetName()) { Tag = page });
            }
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Tag is pp_telemetry_layout)
            {
                // The grid has nothing to show for an OSD screen: its layout window opens, and
                // the node's parent is selected again so that the screen can be chosen anew.
                new telemetry_layout_form((pp_telemetry_layout)e.Node.Tag).ShowDialog(this);
                treeView1.SelectedNode = e.Node.Parent;
            }
            else if (e.Node.Tag is _base_autopilot_property_page)
            {
                StopMonitoring();
                shownPage = null;
                shownDataset = null;
                propertyGrid1.SelectedObject = e.Node.Tag;
                propertyGrid1.Visible = true;
                monitorPanel.Visible = false;
            }
            else if (e.Node.Tag is log_dataset)
            {
                StopMonitoring();
                shownPage = null;
                shownDataset = (log_dataset)e.Node.Tag;
                startCalibrationButton.Visible = completeCalibrationButton.Visible = false;
                monitorPanel.Visible = true;
                propertyGrid1.Visible = false;
                monitorPanel.Invalidate();
            }
            else if (e.Node.Tag is _base_autopilot_monitoring_page)
            {
                shownDataset = null;
                shownPage = (_base_autopilot_monitoring_page)e.Node.Tag;
                startCalibrationButton.Visible = completeCalibrationButton.Visible = calibratedPages.Contains(shownPage);
                startCalibrationButton.Enabled = !shownPage.IsCalibrationActive();
                completeCalibrationButton.Enabled = shownPage.IsCalibrationActive();
                monitorPanel.Visible = true;
                propertyGrid1.Visible = false;
                StartMonitoring();
            }
        }

        // ***** Live data *****

        /// <summary>
        /// Reads input reports while a live page is shown; exchanges stop it first.
        /// </summary>
        private void StartMonitoring()
        {
            if (monitoringThread != null || shownPage == null)
                return;
            monitoringStopped = false;
            monitoringThread = new Thread(MonitoringThreadFunc);
            monitoringThread.IsBackground = true;
            monitoringThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            monitoringThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            monitoringThread.Start();
        }

        /// <summary>
        /// Returns whether the reading was running, so that an exchange can start it again.
        /// </summary>
        private bool StopMonitoring()
        {
            if (monitoringThread == null)
                return false;
            monitoringStopped = true;
            monitoringThread.Join();
            monitoringThread = null;
            return true;
        }

        private void MonitoringThreadFunc()
        {
            DateTime drawn = DateTime.MinValue;
            while (!monitoringStopped)
            {
                if (!hid.myDeviceDetected)
                {
                    FindAutopilot();
                    if (!hid.myDeviceDetected)
                        Thread.Sleep(500);
                }
                else
                    ReadAndDispatchReport();
                // The page is drawn on the window's own thread.
                if ((DateTime.Now - drawn).TotalMilliseconds >= 50)
                {
                    BeginInvoke(new MethodInvoker(DrawMonitoringPage));
                    drawn = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Reads one input report and hands it to every live page that waits for its id.
        /// </summary>
        internal void ReadAndDispatchReport()
        {
            byte[] report = new byte[65];
            hid.ReadInputReportWithTimeout(ref report);
            if (report[1] == 0)
                return;
            foreach (_base_autopilot_monitoring_page page in monitoringPages)
            {
                if (page.GetDataReportId() == report[1])
                {
                    page.SetReportData(report);
                    page.DoMath();
                }
            }
        }

        /// <summary>
        /// Draws the shown page's gauges over the gradient, then its text, as the ground-station
        /// dashboard draws its gauges: into a buffer, rendered at once.
        /// </summary>
        private void DrawMonitoringPage()
        {
            _base_autopilot_monitoring_page page = shownPage;
            if (page == null || !monitorPanel.Visible || monitorPanel.Width <= 0 || monitorPanel.Height <= 0)
                return;
            try
            {
                using (Graphics gr = monitorPanel.CreateGraphics())
                using (BufferedGraphics bg = BufferedGraphicsManager.Current.Allocate(gr, monitorPanel.DisplayRectangle))
                {
                    Scale scale = scales[page];
                    Rectangle gauges = new Rectangle(0, 0, monitorPanel.Width, page.GetScalesCount() > 0 ? monitorPanel.Height * 2 / 5 : 0);
                    // The panel's place on the form, against the gradient between the menu and
                    // the status strip, as c_Panel paints it.
                    Rectangle panelRect = new Rectangle(monitorPanel.Location, monitorPanel.Size);
                    Rectangle backgroundRect = new Rectangle(0, 24, ClientRectangle.Width, ClientRectangle.Height - 24 - 24);
                    scale.Assign(bg.Graphics, gauges, 30, 20);
                    scale.PaintBackground(Properties.Resources.gradient_background_blue_dark, panelRect, backgroundRect, bg.Graphics);
                    for (int i = 0; i < page.GetScalesCount(); i++)
                    {
                        page.GetScale(i, ref scale);
                        scale.Draw();
                    }
                    DrawText(bg.Graphics, page.GetText(), new Rectangle(20, gauges.Bottom + 10, monitorPanel.Width - 40, monitorPanel.Height - gauges.Bottom - 60));
                    bg.Render(gr);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The page's text, in as many columns as its lines need, each as wide as its longest line.
        /// </summary>
        private void DrawText(Graphics g, string text, Rectangle area)
        {
            string[] lines = text.Replace("\r\n", "\n").Split('\n');
            float lineHeight = monitoringFont.GetHeight(g);
            int perColumn = Math.Max(1, (int)(area.Height / lineHeight));
            float x = area.Left, width = 0;
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0 && i % perColumn == 0)
                {
                    x += width + 20;
                    width = 0;
                }
                width = Math.Max(width, g.MeasureString(lines[i], monitoringFont).Width);
                g.DrawString(lines[i], monitoringFont, Brushes.White, x, area.Top + (i % perColumn) * lineHeight);
            }
        }

        private void monitorPanel_Paint(object sender, PaintEventArgs e)
        {
            if (shownDataset != null)
                DrawLogDataset(e.Graphics);
        }

        private void startCalibrationButton_Click(object sender, EventArgs e)
        {
            _base_autopilot_monitoring_page page = shownPage;
            startCalibrationButton.Enabled = false;
            page.StartCalibration();
            completeCalibrationButton.Enabled = true;
        }

        private void completeCalibrationButton_Click(object sender, EventArgs e)
        {
            SendCalibration(shownPage);
            completeCalibrationButton.Enabled = false;
            startCalibrationButton.Enabled = true;
        }

        /// <summary>
        /// Ends the page's calibration and sends its calibration report to the autopilot.
        /// </summary>
        internal bool SendCalibration(_base_autopilot_monitoring_page page)
        {
            byte[] report = new byte[65];
            page.CompleteCalibration();
            page.GetReportData(ref report);
            return hid.WriteOutputReportBlocking(report);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            RegisterForDeviceNotifications();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            StopMonitoring();
            if (deviceNotificationHandle != IntPtr.Zero)
                DeviceManagement.UnregisterDeviceNotification(deviceNotificationHandle);
            hid.CloseHandles();
            base.OnFormClosed(e);
        }

        // ***** The autopilot's connection *****

        /// <summary>
        /// Asks Windows for WM_DEVICECHANGE messages about HID interfaces, so that plugging the
        /// autopilot in or out is noticed.
        /// </summary>
        private void RegisterForDeviceNotifications()
        {
            DeviceManagement.DEV_BROADCAST_DEVICEINTERFACE devBroadcastDeviceInterface = new DeviceManagement.DEV_BROADCAST_DEVICEINTERFACE();
            Int32 size = Marshal.SizeOf(devBroadcastDeviceInterface);
            devBroadcastDeviceInterface.dbcc_size = size;
            devBroadcastDeviceInterface.dbcc_devicetype = DeviceManagement.DBT_DEVTYP_DEVICEINTERFACE;
            devBroadcastDeviceInterface.dbcc_reserved = 0;
            devBroadcastDeviceInterface.dbcc_classguid = hid.hidGuid;
            IntPtr devBroadcastDeviceInterfaceBuffer = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(devBroadcastDeviceInterface, devBroadcastDeviceInterfaceBuffer, true);
            deviceNotificationHandle = DeviceManagement.RegisterDeviceNotification(Handle, devBroadcastDeviceInterfaceBuffer, DeviceManagement.DEVICE_NOTIFY_WINDOW_HANDLE);
            Marshal.FreeHGlobal(devBroadcastDeviceInterfaceBuffer);
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == DeviceManagement.WM_DEVICECHANGE)
            {
                if (m.WParam.ToInt32() == DeviceManagement.DBT_DEVICEARRIVAL && !hid.myDeviceDetected)
                    FindAutopilot();
                else if (m.WParam.ToInt32() == DeviceManagement.DBT_DEVICEREMOVECOMPLETE && hid.myDeviceDetected
                    && MyDeviceManagement.DeviceNameMatch(m, hid.myDevicePathName))
                {
                    hid.CloseHandles();
                    UpdateConnectionStatus();
                }
            }
            base.WndProc(ref m);
        }

        private void FindAutopilot()
        {
            hid.FindTheHid();
            UpdateConnectionStatus();
        }

        /// <summary>
        /// Called before every exchange: looks for the autopilot again while it is not found.
        /// </summary>
        private Boolean EnsureAutopilot()
        {
            if (!hid.myDeviceDetected)
                FindAutopilot();
            return hid.myDeviceDetected;
        }

        /// <summary>
        /// The status label shows the pages' progress during an exchange and the connection
        /// otherwise.
        /// </summary>
        private void UpdateConnectionStatus()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(UpdateConnectionStatus));
                return;
            }
            toolStripStatusLabel1.Visible = true;
            toolStripProgressBar1.Visible = false;
            if (hid.myDeviceDetected)
            {
                toolStripStatusLabel1.Text = "Автопилот подключён";
                toolStripStatusLabel1.Image = Properties.Resources.plug;
            }
            else
            {
                toolStripStatusLabel1.Text = "Автопилот не подключён";
                toolStripStatusLabel1.Image = Properties.Resources.plug__exclamation;
            }
        }

        // ***** The ground station's serial port *****

        /// <summary>
        /// Lists the serial ports by their friendly names, e.g. "USB Serial Device (COM5)".
        /// </summary>
        private void portToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
        {
            portToolStripMenuItem.DropDownItems.Clear();
            foreach (Guid guid in DeviceManagement.GetClassGUIDs("Ports"))
            {
                foreach (string friendlyName in DeviceManagement.GetFriendlyNames(guid))
                {
                    ToolStripMenuItem item = new ToolStripMenuItem(friendlyName, Properties.Resources.gear, new EventHandler(selectPort_Click));
                    item.Checked = PortNameOf(friendlyName) == hid.SerialPort.PortName;
                    portToolStripMenuItem.DropDownItems.Add(item);
                }
            }
            if (portToolStripMenuItem.DropDownItems.Count == 0)
                portToolStripMenuItem.DropDownItems.Add(noPortsToolStripMenuItem);
        }

        /// <summary>
        /// The port name is the text inside the friendly name's last parentheses.
        /// </summary>
        internal static string PortNameOf(string friendlyName)
        {
            int open = friendlyName.LastIndexOf('(');
            int close = friendlyName.LastIndexOf(')');
            if (open < 0 || close < open)
                return friendlyName;
            return friendlyName.Substring(open + 1, close - open - 1);
        }

        private void selectPort_Click(object sender, EventArgs e)
        {
            if (hid.SerialPort.IsOpen)
                hid.SerialPort.Close();
            hid.SerialPort.PortName = PortNameOf(((ToolStripMenuItem)sender).Text);
        }

        // ***** Settings: download, upload, save, load, reset *****

        /// <summary>
        /// Reads every page from its board (pp_gs from the ground station's port); returns the
        /// names of the pages that failed, one per line.
        /// </summary>
        internal string DownloadSettings()
        {
            string failed = "";
            bool monitoring = StopMonitoring();
            EnsureAutopilot();
            foreach (_base_autopilot_property_page page in settingsPages)
            {
                if (!page.DownloadSettingsThroughUSB(hid, toolStripStatusLabel1, toolStripProgressBar1, statusStrip1))
                    failed += "\r\n - " + page.GetName();
            }
            UpdateConnectionStatus();
            propertyGrid1.Refresh();
            if (monitoring)
                StartMonitoring();
            return failed;
        }

        /// <summary>
        /// Writes the pages that hold valid settings, each read back by the page; returns the
        /// names of the pages that failed.
        /// </summary>
        internal string UploadSettings()
        {
            string failed = "";
            bool monitoring = StopMonitoring();
            EnsureAutopilot();
            foreach (_base_autopilot_property_page page in settingsPages)
            {
                if (page.settingsValid && !page.UploadSettingsThroughUSB(hid, toolStripStatusLabel1, toolStripProgressBar1, statusStrip1))
                    failed += "\r\n - " + page.GetName();
            }
            UpdateConnectionStatus();
            propertyGrid1.Refresh();
            if (monitoring)
                StartMonitoring();
            return failed;
        }

        /// <summary>
        /// The valid pages' settings, one group after another, make the settings file. The OSD
        /// screens' groups ("<group #n>") come first: the other pages' loader splits the file on
        /// "<group>" and ignores what stands before the first one, while a screen group after
        /// another page's group would run into that page's last value.
        /// </summary>
        internal void SaveSettings(string filename)
        {
            string layouts = "", others = "";
            foreach (_base_autopilot_property_page page in settingsPages)
            {
                if (page.settingsValid && page is pp_telemetry_layout)
                    layouts += page.GenerateSettingsString();
                else if (page.settingsValid)
                    others += page.GenerateSettingsString();
            }
            File.WriteAllText(filename, layouts + others);
        }

        /// <summary>
        /// Every page takes its group from the file; returns each page's result, one per line.
        /// allLoaded tells that some page loaded and none found the file damaged or incomplete.
        /// </summary>
        internal string LoadSettings(string filename, out bool allLoaded)
        {
            string results = "";
            bool loadedAny = false, failedAny = false;
            foreach (_base_autopilot_property_page page in settingsPages)
            {
                string result = page.LoadSettingsFromFile(filename);
                loadedAny |= result == _settings_pages._base_autopilot_property_page_strings.Successful;
                failedAny |= result == _settings_pages._base_autopilot_property_page_strings.IncorrectOrDamagedData
                    || result.StartsWith(_settings_pages._base_autopilot_property_page_strings.NumOfParametersNotLoaded);
                results += "\r\n - " + page.GetName() + ": " + result;
            }
            allLoaded = loadedAny && !failedAny;
            propertyGrid1.Refresh();
            return results;
        }

        internal void ResetSettings()
        {
            foreach (_base_autopilot_property_page page in settingsPages)
                page.UseDefaults();
            propertyGrid1.Refresh();
        }

        /// <summary>
        /// The names of the pages whose settings are valid (or not), one per line.
        /// </summary>
        private string PageNames(bool valid)
        {
            string names = "";
            foreach (_base_autopilot_property_page page in settingsPages)
            {
                if (page.settingsValid == valid)
                    names += "\r\n - " + page.GetName();
            }
            return names;
        }

        private void downloadSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string failed = DownloadSettings();
            string submessage = failed == "" ? "" : settings_save_load_reset_strings.ErrorReadingTheSettings + failed + "\r\n\r\n";
            MessageBox.Show(this, settings_save_load_reset_strings.MBDownloadSettingsFromAutopilotResult.Replace("%submessage%", submessage),
                settings_save_load_reset_strings.MBDownloadingSettingsFromAutopilotTitle, MessageBoxButtons.OK, failed == "" ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
        }

        private void uploadSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UploadSettingsAfterConfirmation();
        }

        private void UploadSettingsAfterConfirmation()
        {
            string text = settings_save_load_reset_strings.MBSettingsToBeUploaded + PageNames(true);
            if (PageNames(false) != "")
                text += "\r\n\r\n" + settings_save_load_reset_strings.MBSettingsNotToBeUploaded + PageNames(false);
            if (MessageBox.Show(this, text, settings_save_load_reset_strings.Uploading, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                return;
            string failed = UploadSettings();
            string submessage = failed == "" ? "" : settings_save_load_reset_strings.ErrorUploadingSettings + failed;
            MessageBox.Show(this, settings_save_load_reset_strings.MBUploadSettingsToAutopilotResult.Replace("%submessage%", submessage).Trim(),
                settings_save_load_reset_strings.PFUploadingTitle, MessageBoxButtons.OK, failed == "" ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
        }

        private void saveSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string text = settings_save_load_reset_strings.MBSettingsNotToBeSaved
                .Replace("%header%", settings_save_load_reset_strings.MBSettingsToBeSaved + PageNames(true) + "\r\n")
                .Replace("%EndOfItem%", PageNames(false));
            if (MessageBox.Show(this, text, settings_save_load_reset_strings.MBSavingSettingsTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                return;
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.Title = settings_save_load_reset_strings.SaveSettingsToFile;
            saveDialog.Filter = settings_save_load_reset_strings.SettingsFileFilter;
            saveDialog.DefaultExt = "txt";
            if (saveDialog.ShowDialog(this) == DialogResult.OK)
                SaveSettings(saveDialog.FileName);
        }

        private void loadSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog openDialog = new OpenFileDialog();
            openDialog.Title = settings_save_load_reset_strings.OpenSettingsFile;
            openDialog.Filter = settings_save_load_reset_strings.SettingsFileFilter;
            if (openDialog.ShowDialog(this) != DialogResult.OK)
                return;
            bool loaded;
            string results = LoadSettings(openDialog.FileName, out loaded);
            MessageBox.Show(this, ((loaded ? settings_save_load_reset_strings.MBLoadingResultsText + "\r\n" : "") + results).Trim(), settings_save_load_reset_strings.MBLoadingSettingTitle,
                MessageBoxButtons.OK, loaded ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
        }

        private void resetSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(this, settings_save_load_reset_strings.MBResetSettingsText, resetSettingsToolStripMenuItem.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            ResetSettings();
            if (MessageBox.Show(this, settings_save_load_reset_strings.MBUploadDefaultSettingsText, resetSettingsToolStripMenuItem.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                UploadSettingsAfterConfirmation();
        }

        // ***** Flight log *****

        /// <summary>
        /// Sends the erase command and shows the erase progress; returns the progress window,
        /// which the log's thread closes when the autopilot reports the end.
        /// </summary>
        internal progress_form EraseLog()
        {
            byte[] command = new byte[65];
            progress_form pf = StartProgress();
            command[1] = 0x55; command[2] = 0xAA; command[3] = 0x55; command[4] = 0xAA;
            command[5] = 0xFE;
            hid.WriteOutputReportBlocking(command);
            new log_class().EraseLog(ref pf, ref hid);
            return pf;
        }

        /// <summary>
        /// While a log or firmware thread talks to the autopilot, nothing else reads it: the live
        /// data stop until the thread's progress window closes.
        /// </summary>
        private progress_form StartProgress()
        {
            bool monitoring = StopMonitoring();
            EnsureAutopilot();
            progress_form pf = new progress_form();
            // Closing the window ends its thread (progress_form.Dispose).
            pf.FormClosed += (sender, e) =>
            {
                if (monitoring)
                    StartMonitoring();
            };
            pf.Show(this);
            return pf;
        }

        private void eraseLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EraseLog();
        }

        private void downloadLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            progress_form pf = StartProgress();
            new log_class().DownloadLog(ref pf, ref hid);
        }

        /// <summary>
        /// The columns of a log file, parsed by log_parser; each becomes a node under the file's
        /// node in the tree, and choosing one draws it.
        /// </summary>
        internal log_dataset[] OpenLogFile(string filename)
        {
            log_dataset[] datasets = null;
            if (!new log_parser().parse_log_file(filename, ref datasets))
                return null;
            TreeNode fileNode = treeView1.Nodes.Add(Path.GetFileName(filename));
            foreach (log_dataset dataset in datasets)
            {
                if (dataset.Name.Trim() == "")
                    continue;
                // The autopilot's state is a set of flags, drawn one lane per bit.
                if (dataset.Name == "ap_status")
                    dataset.SetType(log_dataset_type.bitfield_dataset);
                fileNode.Nodes.Add(new TreeNode(dataset.Name) { Tag = dataset });
            }
            treeView1.SelectedNode = fileNode;
            return datasets;
        }

        private void viewLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog openDialog = new OpenFileDialog();
            openDialog.Title = viewLogToolStripMenuItem.Text;
            openDialog.Filter = log_strings.LogFileFilter;
            if (openDialog.ShowDialog(this) == DialogResult.OK)
                OpenLogFile(openDialog.FileName);
        }

        /// <summary>
        /// Draws the chosen log column over the whole drawing panel, with log_dataset's own calls.
        /// </summary>
        private void DrawLogDataset(Graphics gr)
        {
            log_dataset dataset = shownDataset;
            if (dataset == null || monitorPanel.Width <= 0 || monitorPanel.Height <= 0)
                return;
            BufferedGraphics bg = BufferedGraphicsManager.Current.Allocate(gr, monitorPanel.DisplayRectangle);
            dataset.SetDisplayRect(monitorPanel.DisplayRectangle);
            dataset.SetTimeLineSpan(0.0f, 1.0f);
            dataset.FindMinmaxX();
            dataset.FindMinmaxY();
            dataset.ProjectDataToScreen();
            dataset.ClearGraphics(ref bg, Color.White);
            dataset.DisplayFrame(ref bg);
            dataset.DisplayGraph(ref bg, Color.Blue);
            dataset.DisplayName(ref bg, Color.Blue, 0);
            bg.Render(gr);
            bg.Dispose();
        }

        // ***** Firmware *****

        /// <summary>
        /// Asks for an Intel HEX file; null when none is chosen.
        /// </summary>
        private string AskForFirmwareFile(string title)
        {
            OpenFileDialog openDialog = new OpenFileDialog();
            openDialog.Title = title;
            openDialog.Filter = "Intel HEX (*.hex)|*.hex|*.*|*.*";
            return openDialog.ShowDialog(this) == DialogResult.OK ? openDialog.FileName : null;
        }

        /// <summary>
        /// Flashes a board through dfu-programmer: "at90usb1287" is the autopilot, "at90usb162"
        /// the ground station (its bootloader command goes through the chosen serial port).
        /// </summary>
        internal progress_form FlashThroughDFU(string filename, string cpu)
        {
            progress_form pf = StartProgress();
            pf.Text = dfu_strings.DFUTitle;
            // The autopilot leaves HID for its bootloader and comes back as a new device.
            if (cpu == "at90usb1287")
                pf.FormClosed += (sender, e) =>
                {
                    hid.CloseHandles();
                    UpdateConnectionStatus();
                };
            dfu programmer = new dfu();
            programmer.filename = filename;
            programmer.ReprogramThroughDFU(ref pf, ref hid, cpu);
            return pf;
        }

        private void flashAutopilotToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string filename = AskForFirmwareFile(flashAutopilotToolStripMenuItem.Text);
            if (filename != null)
                FlashThroughDFU(filename, "at90usb1287");
        }

        private void flashGroundStationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string filename = AskForFirmwareFile(flashGroundStationToolStripMenuItem.Text);
            if (filename != null)
                FlashThroughDFU(filename, "at90usb162");
        }

        /// <summary>
        /// Sends the OSD firmware of an Intel HEX file through the autopilot; null when the file
        /// does not parse (the parser has said so).
        /// </summary>
        internal progress_form FlashOsd(string filename)
        {
            telemetry_firmware firmware = new telemetry_firmware();
            firmware.HexSource = File.ReadAllText(filename);
            if (!firmware.ParseHexSource())
                return null;
            progress_form pf = StartProgress();
            pf.Text = dfu_strings.DFUTitle;
            firmware.UploadFirmware(ref pf, ref hid);
            return pf;
        }

        private void flashOsdToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string filename = AskForFirmwareFile(flashOsdToolStripMenuItem.Text);
            if (filename != null)
                FlashOsd(filename);
        }

        /// <summary>
        /// The autopilot's firmware version (pp_versions, over HID) and the ground station's (its
        /// $GSSTA line, over the chosen port), with the firmware_versions_strings labels.
        /// </summary>
        internal string FirmwareVersions()
        {
            pp_versions versions = null;
            foreach (_base_autopilot_property_page page in settingsPages)
            {
                if (page is pp_versions)
                    versions = (pp_versions)page;
            }
            bool monitoring = StopMonitoring();
            EnsureAutopilot();
            versions.DownloadSettingsThroughUSB(hid, toolStripStatusLabel1, toolStripProgressBar1, statusStrip1);
            if (!versions.DownloadSettingsThroughCOM(hid, toolStripStatusLabel1, toolStripProgressBar1, statusStrip1))
                versions.gs_version_string = versions.gs_date_string = _settings_pages._base_autopilot_property_page_strings.Unknown;
            UpdateConnectionStatus();
            if (monitoring)
                StartMonitoring();
            return firmware_versions_strings.AutopilotFirmwareVersion + ": " + versions.autopilot_version_string + "\r\n" +
                firmware_versions_strings.AutopilotFirmwareDate + ": " + versions.autopilot_date_string + "\r\n\r\n" +
                firmware_versions_strings.GroundStationFirmwareVersion + ": " + versions.gs_version_string + "\r\n" +
                firmware_versions_strings.GroundStationFirmwareDate + ": " + versions.gs_date_string;
        }

        private void firmwareVersionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MessageBox.Show(this, FirmwareVersions(), firmware_versions_strings.FirmwareVersions, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        // ***** Windows *****

        private void imuMonitorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            new IMUMonitorForm().Show();
        }

        /// <summary>
        /// The ground station's dashboard reads the station over the chosen port.
        /// </summary>
        private void dashboardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            groundstation_dashboard_form dashboard = new groundstation_dashboard_form();
            dashboard.uHid = hid;
            dashboard.Show();
            dashboard.StartMonitoringThread();
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            new AboutBox1().ShowDialog(this);
        }
    }
}
