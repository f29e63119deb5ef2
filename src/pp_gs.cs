/*
 * Exposes ground-station ("gs") settings in a property grid. Each property maps one byte or one
 * little-endian byte pair of the inherited reportData array to a formatted string or to a
 * gs_sound_types value, and setters parse text back into those bytes. DownloadSettingsThroughUSB
 * reads text lines from the serial port until it finds a $GSSTG record and assigns its fields
 * through the setters. UploadSettingsThroughUSB splits reportData[1..30] into nibbles inside a
 * 64-byte frame with a 255 header and a 254, 250 trailer. UpdateServo sends a single pulse width
 * in the same frame format, and UseDefaults fills every field through the setters.
 */
using System;
using System.IO.Ports;
using System.Globalization;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using autopilot_control_panel._settings_pages;



namespace autopilot_control_panel
{
    public class pp_gs : _base_autopilot_property_page
    {
        /// <summary>
        /// Selects the command byte UpdateServo sends: 0 gives 2, and any other value gives 3.
        /// </summary>
        public int servo_type = 0;
		
        public pp_gs(string pp_name, byte getSettingsId, byte setSettingsId, byte dataId)
            : base(pp_name, getSettingsId, setSettingsId, dataId)
        {
        }
		

        public override string GetPropertyPageType()
        {
            return "gs";        
        }


        /// <summary>
        /// Pan maximum pulse width in microseconds, stored low byte first in reportData[1..2]. For
        /// example, bytes 208 and 7 give 2000 and display as "2.000" plus the localized msec unit.
        /// </summary>
        [LocalizedCategory("_pp_gs_category_pan_calibration")]
        [LocalizedDisplayName("_pp_gs_180deg_ccw_name")]
        [LocalizedDescription("_pp_gs_180deg_ccw_description")]
        [PropertyOrder(0)]        
        [Editor(typeof(PPMWidthEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string horz_ppm_max
        {
            get
            {
                int t = (int)reportData[1] + (int)reportData[2] * 256;
                // Only the displayed value is clamped to 750..2500 µs; the stored bytes keep
                // whatever was written.
                if (t < 750) t = 750; if (t > 2500) t = 2500;
                return ((float)t / 1000.0f).ToString("F3")+ " "+_base_autopilot_property_page_strings.Msec;
            }
            set
            {
                // Every non-digit is stripped, so "2.000 ms" becomes 2000 µs; the text must carry
                // exactly three decimals to land in microseconds, and text with no digits makes
                // int.Parse throw.
                string vv = Regex.Replace(value, @"\D", "");
                int tmp = int.Parse(vv);
                reportData[1] = (byte)(tmp % 256);
                reportData[2] = (byte)(tmp / 256);
            }
        }

    

        /// <summary>
        /// Pan centre width in reportData[3..4], encoded, clamped and parsed exactly like
        /// horz_ppm_max.
        /// </summary>
        [LocalizedCategory("_pp_gs_category_pan_calibration")]
        [LocalizedDescription("_pp_gs_0deg_description")]
        [LocalizedDisplayName("_pp_gs_0deg_name")]
        [PropertyOrder(1)]        
        [Editor(typeof(PPMWidthEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string horz_ppm_med
        {
            get
            {
                int t = (int)reportData[3] + (int)reportData[4] * 256;
                if (t < 750) t = 750; if (t > 2500) t = 2500;
                return ((float)t / 1000.0f).ToString("F3")  + " " + _base_autopilot_property_page_strings.Msec;
            }
            set
            {
                string vv = Regex.Replace(value, @"\D", "");
                int tmp = int.Parse(vv);
                reportData[3] = (byte)(tmp % 256);
                reportData[4] = (byte)(tmp / 256);
            }
        }

        /// <summary>
        /// Pan minimum width in reportData[5..6], handled the same way.
        /// </summary>
        [LocalizedCategory("_pp_gs_category_pan_calibration")]
        [LocalizedDescription("_pp_gs_180deg_cw_description")]
        [LocalizedDisplayName("_pp_gs_180deg_cw_name")]
        [PropertyOrder(2)]        
        [Editor(typeof(PPMWidthEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string horz_ppm_min
        {
            get
            {
                int t = (int)reportData[5] + (int)reportData[6] * 256;
                if (t < 750) t = 750; if (t > 2500) t = 2500;
                return ((float)t / 1000.0f).ToString("F3")+ " " + _base_autopilot_property_page_strings.Msec;
            }
            set
            {
                string vv = Regex.Replace(value, @"\D", "");
                int tmp = int.Parse(vv);
                reportData[5] = (byte)(tmp % 256);
                reportData[6] = (byte)(tmp / 256);
            }
        }

        /// <summary>
        /// First tilt width in reportData[7..8], handled the same way.
        /// </summary>
        [LocalizedCategory("_pp_gs_category_tilt_calibration")]
        [LocalizedDescription("_pp_gs_horz_description")]
        [LocalizedDisplayName("_pp_gs_horz_name")]
        [PropertyOrder(3)]        
        [Editor(typeof(PPMWidthEditor), typeof(System.Drawing.Design.UITypeEditor))]        
        public string vert_ppm_min
        {
            get
            {
                int t = (int)reportData[7] + (int)reportData[8] * 256;
                if (t < 750) t = 750; if (t > 2500) t = 2500;
                return ((float)t / 1000.0f).ToString("F3")+ " " + _base_autopilot_property_page_strings.Msec;
            }
            set
            {
                string vv = Regex.Replace(value, @"\D", "");
                int tmp = int.Parse(vv);
                reportData[7] = (byte)(tmp % 256);
                reportData[8] = (byte)(tmp / 256);
            }
        }

        /// <summary>
        /// Second tilt width in reportData[9..10], handled the same way.
        /// </summary>
        [LocalizedCategory("_pp_gs_category_tilt_calibration")]
        [LocalizedDescription("_pp_gs_vert_description")]
        [LocalizedDisplayName("_pp_gs_vert_name")]
        [PropertyOrder(4)]
        [Editor(typeof(PPMWidthEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string vert_ppm_max
        {
            get
            {
                int t = (int)reportData[9] + (int)reportData[10] * 256;
                if (t < 750) t = 750; if (t > 2500) t = 2500;
                return ((float)t / 1000.0f).ToString("F3")+ " " + _base_autopilot_property_page_strings.Msec;
            }
            set
            {
                string vv = Regex.Replace(value, @"\D", "");
                int tmp = int.Parse(vv);
                reportData[9] = (byte)(tmp % 256);
                reportData[10] = (byte)(tmp / 256);
            }
        }

        /// <summary>
        /// Distance in metres held in reportData[15]; 0 displays as the localized zero string.
        /// </summary>
        [LocalizedDisplayName("_pp_gs_disable_at_distance_lower_name")]
        [LocalizedDescription("_pp_gs_disable_at_distance_lower_description")]
        [LocalizedCategory("_pp_gs_category_tracking")]
        [PropertyOrder(5)]        
        public string tracking_off_distance
        {
            get
            {
                if (reportData[15] == 0) return _base_autopilot_property_page_strings.ZeroStr;
                return reportData[15].ToString()+ " "+_base_autopilot_property_page_strings.Meters;
            }
            set
            {
                // Digits and punctuation are kept, so "20 m" parses as 20, and "-5" parses as -5
                // and is raised to 0. Empty text becomes 0, and values above 250 are capped so
                // they fit the byte.
                string vv = Regex.Replace(value, @"[^\p{P}\d]", "");
                if (vv == "") vv = "0";
                Int16 tmp = Int16.Parse(vv);
                if (tmp > 250) tmp = 250;
                if (tmp < 0) tmp = 0;
                reportData[15] = (byte)(tmp);
            }
        }

        /// <summary>
        /// The sound choices are raw enum values in reportData[11], [12] and [14], cast directly
        /// with no range check.
        /// </summary>
        [LocalizedCategory("_pp_gs_category_sounds")]
        [LocalizedDisplayName("_pp_gs_sound_data_bad_name")]
        [LocalizedDescription("_pp_gs_sound_x_description")]
        [PropertyOrder(6)]        
        [TypeConverter(typeof(EnumTypeConverter))]         
        public gs_sound_types sound_data_bad
        {
            get
            {
                return (gs_sound_types)reportData[11];
            }
            set
            {
                reportData[11] = (byte)value;
            }
        }
		
        [LocalizedCategory("_pp_gs_category_sounds")]
        [LocalizedDisplayName("_pp_gs_sound_battery_low_name")]
        [LocalizedDescription("_pp_gs_sound_x_description")]
        [PropertyOrder(7)]        
        [TypeConverter(typeof(EnumTypeConverter))]         
        public gs_sound_types sound_battery_out
        {
            get
            {
                return (gs_sound_types)reportData[12];
            }
            set
            {
                reportData[12] = (byte)value;
            }
        }

        /// <summary>
        /// Battery threshold stored in tenths of a volt in reportData[13]; for example, 90 displays
        /// as "9.0 v", using the current culture's decimal separator.
        /// </summary>
        [LocalizedCategory("_pp_gs_category_sounds")]
        [LocalizedDisplayName("_pp_gs_sound_battery_low_value_name")]
        [LocalizedDescription("_pp_gs_sound_battery_low_value_description")]
        [PropertyOrder(8)]        
        public string voltage_battery_out
        {
            get
            {
                { return ((float)(reportData[13] * 0.1f)).ToString("F1") + " v"; }
            }
            set
            {
                string vv;
                float tmp;

                string DecimalSeparator = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
                vv = Regex.Replace(value, @"[^\p{P}\d]", "");
                // Both '.' and ',' become the culture's separator, so "9.0" and "9,0" parse the
                // same in any locale.
                vv = Regex.Replace(vv, @"[\.]", DecimalSeparator);
                vv = Regex.Replace(vv, @"[\,]", DecimalSeparator);

                if (vv == "") vv = "0";
                tmp = float.Parse(vv);
                if (tmp > 15.0f) tmp = 15.0f;
                // Values are capped at 15 V. The 10.001 factor keeps a product that lands just
                // below a whole number from truncating one tenth low; for example, 9.0 gives
                // 90.009 and stores 90.
                reportData[13] = (byte)(tmp * 10.001f);
            }
        }

        [LocalizedCategory("_pp_gs_category_sounds")]
        [LocalizedDisplayName("_pp_gs_sound_rc_signal_lost_name")]
        [LocalizedDescription("_pp_gs_sound_x_description")]
        [PropertyOrder(9)]        
        [TypeConverter(typeof(EnumTypeConverter))]         
        public gs_sound_types sound_rcsignal_lost
        {
            get
            {
                return (gs_sound_types)reportData[14];
            }
            set
            {
                reportData[14] = (byte)value;
            }
        }
		

        /// <summary>
        /// Reads settings as text from the serial port and returns true only if a $GSSTG line
        /// arrived within 150 lines. A read that exceeds the 10-second timeout throws and ends in
        /// the catch with false.
        /// </summary>
        public override bool DownloadSettingsThroughUSB(Hid uHid, ToolStripStatusLabel uLabel, ToolStripProgressBar uBar, ToolStrip uStrip)
        {

            bool result = false;

            string recdata = "";
            int i = 0;

            try
            {
                uLabel.Visible = true; uBar.Visible = true;
                uLabel.Text = _base_autopilot_property_page_strings.OpeningPort;
                uBar.Value = 0; uStrip.Update();

                if (uHid.SerialPort.IsOpen == true)
                    uHid.SerialPort.Close();

                uHid.SerialPort.Open();
                uHid.SerialPort.ReadTimeout = 10000;

                uLabel.Text = _base_autopilot_property_page_strings.ReadingDataFromGS;
                uBar.Value = 50; uStrip.Update();

                // Bytes already buffered are dropped so the read starts from fresh output.
                uHid.SerialPort.DiscardInBuffer();
                for (i = 0; i < 150; i++)
                {
                    System.Threading.Thread.Sleep(10);
                    // The bar advances 5 per line read, reaching 745 if all 150 lines are read.
                    uBar.Value = i * 5; uStrip.Update();

                    recdata = uHid.SerialPort.ReadLine();

                    string[] splitstring = recdata.Split(',');
                    // Lines whose first comma-separated field is anything else are skipped.
                    if (splitstring[0] == "$GSSTG")
                    {
                        // The widths arrive as whole microseconds such as "1500", which the
                        // digit-stripping setters store unchanged.
                        horz_ppm_min = splitstring[1];
                        horz_ppm_med = splitstring[2];
                        horz_ppm_max = splitstring[3];
                        vert_ppm_min = splitstring[4];
                        vert_ppm_max = splitstring[5];

                        sound_data_bad =(gs_sound_types)(byte)(short.Parse(splitstring[6]));
                        sound_battery_out = (gs_sound_types)(byte)(short.Parse(splitstring[7]));
                        // Field 8 is in tenths of a volt; it is turned into a volt string here and
                        // converted back to tenths by the setter, so 90 becomes "9.0" and is
                        // stored as 90.
                        voltage_battery_out = (((float)short.Parse(splitstring[8])) * 0.1f).ToString("F1");
                        sound_rcsignal_lost = (gs_sound_types)(byte)(short.Parse(splitstring[9]));
                        tracking_off_distance = splitstring[10];
                        settingsObtained = true;
                        // Setting i to 200 stops the loop; the increment makes it 201, and the i <
                        // 200 and i >= 200 checks below read this as success. Without a match, i
                        // ends at 150.
                        i=200;
                    }

                }


                uLabel.Text = _base_autopilot_property_page_strings.ClosingPort;
                uBar.Value = 75; uStrip.Update();

                uHid.SerialPort.Close();
                // If no settings line was found, the error box is shown and the method reports
                // failure.
                if (i < 200) {
                    MessageBox.Show(_base_autopilot_property_page_strings.ReadingDataFromGSError, _base_autopilot_property_page_strings.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                uLabel.Text = _base_autopilot_property_page_strings.Successful;
                uBar.Value = 0; uStrip.Update();
                result = (i >= 200);
                uBar.Visible = false; uLabel.Visible = false;
            }
            catch (Exception ex1)
            {
                // The port was closed before it was opened here, so it is closed again.
                if (uHid.SerialPort.IsOpen)
                    uHid.SerialPort.Close();
                MessageBox.Show(_base_autopilot_property_page_strings.ReadingDataFromGSError, _base_autopilot_property_page_strings.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                uBar.Visible = false; uLabel.Visible = false;
            };

            return result;
        }

        /// <summary>
        /// Sends reportData[1..30] as one 64-byte frame and returns true once the writes complete,
        /// or false after showing an error.
        /// </summary>
        public override bool UploadSettingsThroughUSB(Hid uHid, ToolStripStatusLabel uLabel, ToolStripProgressBar uBar, ToolStrip uStrip)
        {

            bool result = false;
            byte[] outReportBuffer = new byte[64];
            int tmpsum = 0;

            try
            {
                uLabel.Visible = true; uBar.Visible = true;
                outReportBuffer[0] = 255;
                outReportBuffer[1] = setSettingsReportId;
                for (int i = 0; i < 30; i++)
                {
                    // Each settings byte becomes two frame bytes, low nibble first: reportData[1]
                    // = 208 gives 0 and 13. The 30 bytes fill positions 2 to 61, leaving 62 and 63
                    // for the trailer.
                    outReportBuffer[i * 2 + 2] = (byte)(reportData[i + 1] % 16);
                    outReportBuffer[i * 2 + 2 + 1] = (byte)(reportData[i + 1] / 16);
                    tmpsum += reportData[i];
                }
                outReportBuffer[62] = (byte)(254);
                outReportBuffer[63] = (byte)(250);

                if (uHid.SerialPort.IsOpen == true)
                    uHid.SerialPort.Close();
				
				uLabel.Text = _base_autopilot_property_page_strings.OpeningPort;
				uBar.Value = 25; uHid.SerialPort.WriteTimeout = 10000; uStrip.Update(); 
				uHid.SerialPort.Open();
				
				uLabel.Text = _base_autopilot_property_page_strings.WritingData;
				uBar.Value = 50; uStrip.Update();
				// The same frame is written twice within a single open of the port.
				uHid.SerialPort.Write(outReportBuffer, 0, 64);
				uHid.SerialPort.Write(outReportBuffer, 0, 64);
				
				uLabel.Text = _base_autopilot_property_page_strings.ClosingPort;
				uBar.Value = 75; uStrip.Update();
				uHid.SerialPort.Close();
				
				uBar.Visible = false; uLabel.Visible = false;
                result = true;
			}
			catch (Exception ex1)
			{
				if (uHid.SerialPort.IsOpen)
					uHid.SerialPort.Close();
				MessageBox.Show(_base_autopilot_property_page_strings.WritingDataToGSError1, _base_autopilot_property_page_strings.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                uBar.Visible = false; uLabel.Visible = false;
			};

            return result;
		}		
		
				
		/// <summary>
		/// Sends one servo pulse width to the ground station. It writes to the inherited _hid port
		/// without opening or closing it, and any exception is swallowed.
		/// </summary>
		public void UpdateServo(int usec)
		{
			byte[] tmpsettings = new byte[64];
			byte[] outReportBuffer = new byte[64];

			// The value is doubled and stored low byte first. For example, usec = 1500 gives 3000,
			// which splits into 184 and 11, and after nibble encoding into 8, 11, 11, 0; every
			// other payload byte is zero.
			tmpsettings[1] = (byte)(((int)(usec * 2) % 256));
			tmpsettings[2] = (byte)(((int)(usec * 2) / 256));
			
			try
			{
				outReportBuffer[0] = 255;
				if (servo_type == 0)
				{
					outReportBuffer[1] = (byte)2;
				}
				else
				{
					outReportBuffer[1] = (byte)3;
				}
				for (int i = 0; i < 30; i++)
				{
					outReportBuffer[i * 2 + 2] = (byte)(tmpsettings[i + 1] % 16);
					outReportBuffer[i * 2 + 2 + 1] = (byte)(tmpsettings[i + 1] / 16);
				}
				outReportBuffer[62] = (byte)(254);
				outReportBuffer[63] = (byte)(250);

                _hid.SerialPort.DiscardInBuffer();
                _hid.SerialPort.DiscardOutBuffer();
                _hid.SerialPort.Write(outReportBuffer, 0, 64);
			}
			catch (Exception ex1) { };    
		}		

        /// <summary>
        /// Every value goes through its setter. "2.000" becomes 2000 µs, "9,0" becomes 90 tenths of
        /// a volt through the separator normalisation, and the sounds become type0. The page is
        /// then marked as holding settings.
        /// </summary>
        public override void UseDefaults()
        {
            horz_ppm_max = "2.000";
            horz_ppm_med = "1.500";
            horz_ppm_min = "1.000";
            vert_ppm_min = "1.000";
            vert_ppm_max = "2.000";
            sound_battery_out = autopilot_control_panel.gs_sound_types.type0;
            sound_data_bad = autopilot_control_panel.gs_sound_types.type0;
            sound_rcsignal_lost = autopilot_control_panel.gs_sound_types.type0;
            voltage_battery_out = "9,0";
            tracking_off_distance = "20";
            settingsObtained = true;
        }

    }


  }
