/*
 * Reads a ground station's telemetry from a serial port and shows it on this form.
 * StartMonitoringThread reopens the port and starts a background loop. About every 20 ms that loop
 * reads every waiting line: "$GSSTA" lines fill the gs* fields, and "$GSTR1"/"$GSTR2" hex lines
 * fill the two halves of a 64-byte buffer that is then unpacked into tm_ap_report. Each pass then
 * switches to the form's thread to fill the labels and paint the roll, pitch and compass gauges on
 * the upper panel. Closing the form aborts the loop and closes the port.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.Runtime.InteropServices;
using autopilot_control_panel._settings_pages;
using autopilot_control_panel.Properties;
using System.Globalization;
using autopilot_control_panel.Data.Languages;

namespace autopilot_control_panel
{
    public partial class groundstation_dashboard_form : Form
    {
        /// <summary>
        /// Must be assigned before StartMonitoringThread; this form reopens, reads and closes its
        /// SerialPort.
        /// </summary>
        public Hid uHid;
        public Thread gsMonitoringThread;
        public FontFamily ff;
        /// <summary>
        /// Adds the length of each string ReadLine returns, which excludes the line terminator, so
        /// it counts characters received without newlines; it is shown in kilobytes.
        /// </summary>
        public int gs_bytes_received=0;    
        Single ticks=0;

        /// <summary>
        /// Rebuilt from rawdata after each received line; every field is zero until the first
        /// unpack.
        /// </summary>
        public tm_ap_report_type tm_ap_report;

        /// <summary>
        /// The gs* fields hold the latest $GSSTA values; the loop writes them and the form's thread
        /// reads them inside Invoke, and because Invoke blocks the loop until the delegate returns,
        /// the two never overlap.
        /// </summary>
        Single gsVoltage;
        Single gsHorzDegrees;
        Single gsVertDegrees;
        int gsDataPacketsTotal;
        int gsDataPacketsCorrect;
        Int32 gsVideoLines;
        Int32 gsVideoFPS;
        Single gsFullDataPackets;
        Single gsKbps;
        string gsFirmwareVersion;
        string gsFirmwareDate;
        Int32 gsDataType;
        /// <summary>
        /// One 64-byte report: bytes 0–31 come from $GSTR1 and 32–63 from $GSTR2; it is never
        /// cleared, so each half keeps its last value until replaced.
        /// </summary>
        byte[] rawdata = new byte[64];

        public groundstation_dashboard_form()
        {
            // The culture is set before InitializeComponent because ApplyResources picks localized
            // resources by the current UI culture; setting it afterwards would leave the designer
            // texts in the default language.
            string culture = Properties.Settings.Default.DefaultCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(culture);
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(culture);
            InitializeComponent();
        }

        /// <summary>
        /// Lines with any other tag are ignored; a $GSSTA line with fewer than 18 fields or a
        /// non-numeric field throws out of here, and the caller's catch ends that pass's reading
        /// with the fields set so far already updated.
        /// </summary>
        private void ParseStatus(string s)
        {
            string[] sl = s.Split(','); ;
            if (sl[0] == "$GSSTA")
            {
                gsDataPacketsCorrect = Int16.Parse(sl[1]);
                gsDataPacketsTotal = Int16.Parse(sl[2]);
                gsFullDataPackets = Int16.Parse(sl[3]);
                gsDataType = Int16.Parse(sl[4]);
                gsVideoLines = Int16.Parse(sl[5]);
                gsVideoFPS = Int16.Parse(sl[6]);
                // Each correct chunk counts as 4; the display divides by 1024, so 256 correct
                // chunks give 1024 and show as "1.0".
                gsKbps = ((Single)gsDataPacketsCorrect) * 4;
                // Parsed as Int32 because Int16.Parse would throw above 32767; the unsigned 16-bit
                // value is then wrapped to signed, e.g. 65535 becomes -1 and 32768 becomes -32768.
                Int32 t = Int32.Parse(sl[7]);
                gsHorzDegrees = (Single)(t <= 32767 ? t : (t - 65536));
                gsVertDegrees = (Single)Int16.Parse(sl[8]);
                // Arrives in tenths of a volt: 123 gives 12.3.
                gsVoltage = ((Single)Int16.Parse(sl[11])) / 10;
                // Joined as text without parsing, e.g. fields "1","2","3" give "1.2.3".
                gsFirmwareVersion = sl[12] + "." + sl[13] + "." + sl[14];
                gsFirmwareDate = sl[15] + "." + sl[16] + "." + sl[17];
            }
        }
        /// <summary>
        /// Turns the first 64 hex characters after the tag into rawdata[0..31], two characters per
        /// byte ("0A" gives 10); anything past 64 characters is ignored. Short or non-hex text
        /// throws, the exception is swallowed, and bytes already written stay, so the half can mix
        /// old and new data.
        /// </summary>
        private void ParseRawDataPart1(string s)
        {
            try
            {
                string[] sl = s.Split(','); ;
                if (sl[0] == "$GSTR1")
                {
                    for (int i = 0; i < 64; i += 2)
                    {
                        rawdata[i / 2] = Convert.ToByte(sl[1].Substring(i, 2), 16);
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Same decoding as ParseRawDataPart1 but into rawdata[32..63], so the two lines together
        /// make one 64-byte report.
        /// </summary>
        private void ParseRawDataPart2(string s)
        {
            try
            {
                string[] sl = s.Split(','); ;
                if (sl[0] == "$GSTR2")
                {
                    for (int i = 0; i < 64; i += 2)
                    {
                        rawdata[32 + i / 2] = Convert.ToByte(sl[1].Substring(i, 2), 16);
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Copies rawdata into unmanaged memory and reads it back as tm_ap_report; the packed
        /// struct is exactly 64 bytes, so the whole buffer is used. It runs after every line,
        /// whatever its tag, so the report changes as soon as either half does.
        /// </summary>
        public void ParseRawDataAll()
        {
            IntPtr p = Marshal.AllocHGlobal(256);
            Marshal.Copy(rawdata, 0, p, Marshal.SizeOf(tm_ap_report));
            tm_ap_report = (tm_ap_report_type)Marshal.PtrToStructure(
                    p, typeof(tm_ap_report_type)); //переставляем байты
            Marshal.FreeHGlobal(p);
        }
        /// <summary>
        /// Forces 115200 baud and a 10 s read timeout and drops anything already buffered, so the
        /// first line read is fresh. Errors are swallowed and the thread starts anyway, since the
        /// loop retries Open on each pass. Each call starts another thread without stopping an
        /// earlier one.
        /// </summary>
        public void StartMonitoringThread()       {
            try
            {
                if (uHid.SerialPort != null)
                {
                    if (uHid.SerialPort.IsOpen)
                    {
                        uHid.SerialPort.Close();
                    }
                    uHid.SerialPort.BaudRate = 115200;
                    uHid.SerialPort.ReadTimeout = 10000;
                    uHid.SerialPort.Open();
                    uHid.SerialPort.DiscardInBuffer();
                }
            }
            catch (Exception)
            {
            }

            gsMonitoringThread = new Thread(gsMonitoringThreadFunc);
            //копируем языковые настройки            
            gsMonitoringThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            gsMonitoringThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            gsMonitoringThread.Start();
        }
        private void gsMonitoringThreadFunc()
        {
            Graphics gr;
            BufferedGraphicsContext current = BufferedGraphicsManager.Current;
            BufferedGraphics bg = null;
            Scale scale = new Scale();
            Rectangle cr= new Rectangle();
            Rectangle r= new Rectangle();
            string s = "";             
            string astateString="";

            while (true)
            {
                // The 20 ms sleep limits the loop to about 50 passes per second, and every pass
                // both drains the port and repaints.
                System.Threading.Thread.Sleep(20);
                ticks+=0.01f;
                try
                {
                    if (!uHid.SerialPort.IsOpen)
                    {
                        uHid.SerialPort.Open();
                    }
                    // ReadLine waits for a newline, so a partly received line can block for up to
                    // the 10 s ReadTimeout; the TimeoutException is caught below and ends this
                    // pass's reading.
                    while (uHid.SerialPort.BytesToRead > 0) //если в буфере есть данные
                    {
                        s = uHid.SerialPort.ReadLine();
                        // Every line goes to all three parsers and each one acts only on its own
                        // tag.
                        ParseStatus(s);
                        ParseRawDataPart1(s);
                        ParseRawDataPart2(s);
                        ParseRawDataAll();
                        gs_bytes_received += s.Length;
                    }
                }
                catch (Exception)
                {
                }   
                try
                {
                    // The labels and the gauges are drawn on the form's own thread: Mono's text
                    // drawing must not run on two threads at once.
                    Invoke((MethodInvoker)delegate
                    {
                    // Any data type other than the two known enum values is shown as unknown.
                    string datatype = groundstation_dashboard_strings.DataTypeUnknown;
                    if (gsDataType == (Int32)uart.DATA_CHUNK_TYPE_ENUM.DATA_CHUNK_TYPE__OSD_AP)
                        datatype = groundstation_dashboard_strings.DataTypeOSDAP;
                    if (gsDataType == (Int32)uart.DATA_CHUNK_TYPE_ENUM.DATA_CHUNK_TYPE__OSD)
                        datatype = groundstation_dashboard_strings.DataTypeOSD;

                    // Readings below 5.0 V show as "5V USB": 4.8 gives "5V USB" and 12.3 gives
                    // "12.3V".
                    VoltageLabel.Text = gsVoltage >= 5.0f ? gsVoltage.ToString("F1") + "V" : "5V USB";
                    VideoDataLabel.Text = groundstation_dashboard_strings.CorrectChunksPerSec + gsDataPacketsCorrect.ToString() +"\n"+
                        groundstation_dashboard_strings.DataSpeed + (gsKbps / 1024.0f).ToString("F1") + "\n" +
                        groundstation_dashboard_strings.DataRefreshesPerSec + gsFullDataPackets.ToString() + "\n" +
                        groundstation_dashboard_strings.TVLines + gsVideoLines.ToString() + "\n" +
                        groundstation_dashboard_strings.TVFPS+ gsVideoFPS.ToString() + "\n" +
                        groundstation_dashboard_strings.DataType +" "+ datatype; //как считанное из данных

                    HorzAngleLabel.Text = gsHorzDegrees.ToString();
                    VertAngleLabel.Text = gsVertDegrees.ToString();

                    VersionLabel.Text = gsFirmwareVersion + " / " + gsFirmwareDate;

                    // 2048 counted characters show as "2.0 K" followed by the localized unit.
                    GsDataLabel.Text = ((Single)gs_bytes_received / 1024.0f).ToString("F1") + " K"+ _base_autopilot_property_page_strings.Bytes;


                    // Bit value 2 starts the string and bit values 4 to 128 append their texts
                    // with no separator, so status 6 gives the Stabilization text followed
                    // directly by the RTH text; bit 0 is read below as the RC-signal flag.
                    astateString = "";
                    if ((tm_ap_report.autopilot_status & 2) > 0) astateString = groundstation_dashboard_strings.Stabilization;
                    if ((tm_ap_report.autopilot_status & 4) > 0) astateString += groundstation_dashboard_strings.RTH;
                    if ((tm_ap_report.autopilot_status & 8) > 0) astateString += groundstation_dashboard_strings.ThrottleForced;
                    if ((tm_ap_report.autopilot_status & 16) > 0) astateString += groundstation_dashboard_strings.Emergency1;
                    if ((tm_ap_report.autopilot_status & 32) > 0) astateString += groundstation_dashboard_strings.Emergency2;
                    if ((tm_ap_report.autopilot_status & 64) > 0) astateString += groundstation_dashboard_strings.CruiseControl;
                    if ((tm_ap_report.autopilot_status & 128) > 0) astateString += groundstation_dashboard_strings.WaypointsFlight;

                    // Coordinates are divided by 100000, shown to 5 decimals, and their sign
                    // becomes N/S or E/W (latitude -5575000 gives "55.75000S"). Voltages are in
                    // hundredths (1234 gives 12.34), temperature is in tenths (235 gives 23.5),
                    // and the satellite count is the low 4 bits of its byte (0x3A gives 10).
                    DataLabel.Text = groundstation_dashboard_strings.GPSDistance + " " + tm_ap_report.gps_distance + " "+ _base_autopilot_property_page_strings.Meters + ", "+
                    groundstation_dashboard_strings.GPSCoords + (Math.Abs(tm_ap_report.gps_curlat) / 100000f).ToString("F5") +
                    (tm_ap_report.gps_curlat >= 0 ? "N / " : "S / ") + (Math.Abs(tm_ap_report.gps_curlon) / 100000f).ToString("F5") +
                    (tm_ap_report.gps_curlon >= 0 ? "E" : "W") + "\r\n" +
                    groundstation_dashboard_strings.BaroAlt + " " + tm_ap_report.baro_curalt.ToString() + " "+ _base_autopilot_property_page_strings.Meters + ", GPS: " + tm_ap_report.gps_dz + " " + _base_autopilot_property_page_strings.Meters + "\r\n" +
                    groundstation_dashboard_strings.BaroSpeed +" "+ tm_ap_report.baro_curspeed.ToString() +" "+ _base_autopilot_property_page_strings.Kmph + ", GPS: " + tm_ap_report.gps_curspeed + " "+ _base_autopilot_property_page_strings.Kmph + "\r\n" + 
                    groundstation_dashboard_strings.GPSHeading + " " + tm_ap_report.gps_heading.ToString() +" "+ _base_autopilot_property_page_strings.Degrees + ", " +
                    groundstation_dashboard_strings.BearingToBase + tm_ap_report.gps_bearing_to_base.ToString() + " " + _base_autopilot_property_page_strings.Degrees + "\r\n" +
                    groundstation_dashboard_strings.Voltage + " 1: " + ((Single)tm_ap_report.voltage1 / 100.0f).ToString("F2") + " " + _base_autopilot_property_page_strings.Volts + ", " +
                    groundstation_dashboard_strings.Voltage + " 2: " + ((Single)tm_ap_report.voltage2 / 100.0f).ToString("F2") + " " + _base_autopilot_property_page_strings.Volts + ", " +
                    groundstation_dashboard_strings.Voltage + " 3: " + ((Single)tm_ap_report.voltage3 / 100.0f).ToString("F2") + " " + _base_autopilot_property_page_strings.Volts + ", " +
                    groundstation_dashboard_strings.Current + tm_ap_report.current.ToString("F2") + " " + _base_autopilot_property_page_strings.Amperes + ", " +
                    groundstation_dashboard_strings.BatteryConsumption + tm_ap_report.mah.ToString() + " " + _base_autopilot_property_page_strings.Mah + "\r\n" +
                    groundstation_dashboard_strings.Temperature + ((Single)tm_ap_report.temperature / 10.0f).ToString("F1") + " " + _base_autopilot_property_page_strings.Degrees + "\r\n" +
                    groundstation_dashboard_strings.RCSignal + ((tm_ap_report.autopilot_status & 1) == 0 ? "ОК" : groundstation_dashboard_strings.RCLost) + 
                            ", " + groundstation_dashboard_strings.NumSatellites+(tm_ap_report.gps_numsatellites_batteryindicator & 15) + ", " +
                    groundstation_dashboard_strings.AutopilotState + astateString;


                    // A new Graphics and buffer are made on each pass, so they follow the panel's
                    // current size. All three gauges draw into the buffer and reach the screen in
                    // one Render, which avoids flicker.
                    gr = gs_panel_up.CreateGraphics();
                    bg = current.Allocate(gr, this.gs_panel_up.DisplayRectangle);

                    scale.Assign_without_text(bg.Graphics, this.gs_panel_up.DisplayRectangle, 30, 20);


                    // cr is the client area minus the menu and status strips, and r is the panel's
                    // rectangle shifted by its own location and its parent's; both go to
                    // PaintBackground together with the same image the designer gives the panels.
                    cr = this.ClientRectangle;
                    cr.Height = cr.Height - this.menuStrip1.Height - this.statusStrip1.Height;
                    r = this.gs_panel_up.DisplayRectangle;
                    r.Location = gs_panel_up.Location;
                    r.Offset(gs_panel_up.Parent.Location);

                    scale.SetType(scale_type_enum.scale_roll);
                    scale.SetPosition(1.0f / 6.0f);
                    scale.SetRadius((1.0f / 7.0f));
                    // The report holds degrees and the gauge is given radians, so 90 becomes about
                    // 1.5708.
                    scale.SetValue((tm_ap_report.cur_roll * (Single)Math.PI) / 180.0f);
                    // The background is painted once, before the first gauge, so the pitch and
                    // compass gauges draw onto the same buffer over it.
                    scale.PaintBackground(Resources.gradient_background_blue_dark, r, cr, bg.Graphics);
                    scale.Draw();

                    scale.SetType(scale_type_enum.scale_pitch);
                    scale.SetPosition(1.0f / 2.0f);
                    scale.SetRadius((1.0f / 7.0f));
                    scale.SetValue((tm_ap_report.cur_pitch * (Single)Math.PI) / 180.0f);
                    scale.Draw();

                    scale.SetType(scale_type_enum.scale_compass);
                    scale.SetPosition(5.0f / 6.0f);
                    scale.SetRadius((1.0f / 7.0f));
                    scale.SetRadius((1.0f / 7.0f));
                    scale.SetValue((tm_ap_report.gps_heading * (Single)Math.PI) / 180.0f);
                    scale.Draw();

                    bg.Render(gr);

                    if (bg != null) bg.Dispose();
                    if (gr != null) gr.Dispose();
                    });
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Aborts the loop, gives it 300 ms to end, then closes the port and swallows any error
        /// from closing; when no thread was started, only the port is handled.
        /// </summary>
        public void StopMonitorigThread()
        {
            if (gsMonitoringThread != null)
            {
                gsMonitoringThread.Abort();
            }
            Thread.Sleep(300);
            try
            {
                if (uHid.SerialPort.IsOpen)
                {
                    uHid.SerialPort.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The loop has to stop before the form's controls are disposed, because every pass calls
        /// Invoke on this form.
        /// </summary>
        private void groundstation_dashboard_form_FormClosing(object sender, FormClosingEventArgs e)
        {
            StopMonitorigThread();
        }

        /// <summary>
        /// Opens the editor modeless and keeps no reference to it.
        /// </summary>
        private void редактированиеДиапазоновToolStripMenuItem_Click(object sender, EventArgs e)
        {
            range_selection_uieditor f = new range_selection_uieditor();
            f.Show();                
        }

        /// <summary>
        /// ShowDialog blocks here until the dialog closes, and a modal form is not disposed on
        /// close, so it is disposed explicitly. The form's thread keeps pumping messages meanwhile,
        /// so the loop's Invoke calls still run.
        /// </summary>
        private void googleEarthToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EarthForm f = new EarthForm();
            f.ShowDialog();
            f.Dispose();
        }

        /// <summary>
        /// Sequential layout with Pack = 1 leaves no gaps, so the fields add up to exactly 64
        /// bytes, the size of rawdata. Their order and widths must match the incoming bytes one for
        /// one, and multi-byte fields are read in the machine's byte order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct tm_ap_report_type
        {
            public int gps_curlat;
            public int gps_curlon;
            public int gps_startlat;
            public int gps_startlon;
            public UInt16 gps_curspeed;
            public Int16 gps_startalt;
            public Int16 gps_dz;
            public Int16 gps_heading;
            public UInt16 baro_curspeed;
            public Int16 baro_curalt;
            public Int16 compass_curheading;
            public Int16 compass_bearing_to_base;
            /// <summary>
            /// Bit 0 is shown as RC-signal loss and bits 1–7 as the autopilot mode texts.
            /// </summary>
            public byte autopilot_status;
            public byte gps_numsatellites_batteryindicator;
            public Int16 gps_bearing_to_base;
            public UInt16 current;
            public UInt16 mah;
            public UInt16 voltage1;
            public UInt16 voltage2;
            public UInt16 voltage3;
            /// <summary>
            /// A single signed byte, so pitch ranges from -128 to 127 before the conversion to
            /// radians.
            /// </summary>
            public sbyte cur_pitch;
            public Int16 cur_roll;
            public UInt16 gps_distance;
            public byte variometers;
            public byte rc_signal_voltage_value_bitmask;
            public UInt16 flight_time_seconds;
            public Int16 temperature;
            /// <summary>
            /// The seven trailing bytes bring the layout to 64 bytes, and the form shows none of
            /// them.
            /// </summary>
            public byte nonsense0;
            public byte nonsense1;
            public byte nonsense2;
            public byte nonsense3;
            public byte nonsense4;
            public byte nonsense5;
            public byte nonsense6;
        }
    }
}
