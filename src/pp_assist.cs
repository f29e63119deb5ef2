/*
 * Presents bytes 1 to 14 of reportData as typed properties. Attributes give each property its
 * order, category, localized name and description, plus converters for the enum and boolean ones.
 * Numeric settings are strings: setters strip unwanted characters, fall back to 0 when nothing is
 * left, parse, clamp to the field's range and store one byte, and getters append a unit. Enum and
 * boolean properties map the byte directly. UseDefaults fills every field through those setters
 * and then sets settingsObtained.
 */
using autopilot_control_panel._settings_pages;

namespace autopilot_control_panel
{
    #region Using directives

    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Text.RegularExpressions;
    using System.Resources;

    #endregion

    public class pp_assist : _base_autopilot_property_page
    {
        [PropertyOrder(1)]
        [LocalizedCategory("_pp_assist_category_sensitivity_settings")]
        [LocalizedDisplayName("_pp_assist_roll_p_name")]
        [LocalizedDescription("_pp_assist_roll_p_description")]
        public string roll_p
        {
            // Reads the stored byte back as a percentage, for example "50 %".
            get { return reportData[1] + " %"; }
            set
            {
                // Removes every non-digit, so minus signs and decimal points are dropped too: "-5"
                // becomes "5" and "1.5" becomes "15".
                string s = Regex.Replace(value, "\\D", "");

                // Input with no digits at all, such as "abc", parses as 0 and is then raised to
                // the minimum.
                if (s == "")
                {
                    s = "0";
                }

                // Only digits reach Parse here, so v is never negative.
                int v = Int32.Parse(s);

                // Kept within 10 to 200, which fits a byte without wrapping: "250 %" stores 200,
                // while "5" and "-5" both store 10.
                if (v > 200)
                {
                    v = 200;
                }
                if (v < 10)
                {
                    v = 10;
                }
                reportData[1] = (byte)v;
            }
        }

        /// <summary>
        /// Same parsing and 10 to 200 range as roll_p, stored in byte 2.
        /// </summary>
        [PropertyOrder(2)]
        [LocalizedCategory("_pp_assist_category_sensitivity_settings")]
        [LocalizedDisplayName("_pp_assist_pitch_p_name")]
        [LocalizedDescription("_pp_assist_pitch_p_description")]
        public string pitch_p
        {
            get { return reportData[2] + " %"; }
            set
            {
                string s = Regex.Replace(value, "\\D", "");

                if (s == "")
                {
                    s = "0";
                }

                int v = Int32.Parse(s);

                if (v > 200)
                {
                    v = 200;
                }
                if (v < 10)
                {
                    v = 10;
                }
                reportData[2] = (byte)v;
            }
        }

        /// <summary>
        /// Same rules as roll_p, stored in byte 3.
        /// </summary>
        [PropertyOrder(3)]
        [LocalizedCategory("_pp_assist_category_sensitivity_settings")]
        [LocalizedDisplayName("_pp_assist_roll_d_name")]
        [LocalizedDescription("_pp_assist_roll_d_description")]
        public string roll_d
        {
            get { return reportData[3] + " %"; }
            set
            {
                string s = Regex.Replace(value, "\\D", "");

                if (s == "")
                {
                    s = "0";
                }

                int v = Int32.Parse(s);

                if (v > 200)
                {
                    v = 200;
                }
                if (v < 10)
                {
                    v = 10;
                }
                reportData[3] = (byte)v;
            }
        }

        /// <summary>
        /// Same rules as roll_p, stored in byte 4.
        /// </summary>
        [PropertyOrder(4)]
        [LocalizedCategory("_pp_assist_category_sensitivity_settings")]
        [LocalizedDisplayName("_pp_assist_pitch_d_name")]
        [LocalizedDescription("_pp_assist_pitch_d_description")]
        public string pitch_d
        {
            get { return reportData[4] + " %"; }
            set
            {
                string s = Regex.Replace(value, "\\D", "");

                if (s == "")
                {
                    s = "0";
                }

                int v = Int32.Parse(s);

                if (v > 200)
                {
                    v = 200;
                }
                if (v < 10)
                {
                    v = 10;
                }
                reportData[4] = (byte)v;
            }
        }

        /// <summary>
        /// Whole degrees from 15 to 90 in byte 5. Because only digits are kept, "22.5" becomes
        /// "225" and is capped at 90.
        /// </summary>
        [PropertyOrder(5)]
        [LocalizedCategory("_pp_assist_category_flybywire_settings")]
        [LocalizedDisplayName("_pp_assist_assist_maxroll_name")]
        [LocalizedDescription("_pp_assist_assist_maxroll_description")]
        public string assist_maxroll
        {
            get { return reportData[5] + " " + _base_autopilot_property_page_strings.Degrees; }
            set
            {
                string s = Regex.Replace(value, "\\D", "");

                if (s == "")
                {
                    s = "0";
                }

                int v = Int32.Parse(s);

                if (v > 90)
                {
                    v = 90;
                }
                if (v < 15)
                {
                    v = 15;
                }
                reportData[5] = (byte)v;
            }
        }

        /// <summary>
        /// Same 15 to 90 degree range as assist_maxroll, stored in byte 6.
        /// </summary>
        [PropertyOrder(6)]
        [LocalizedCategory("_pp_assist_category_flybywire_settings")]
        [LocalizedDisplayName("_pp_assist_assist_maxpitch_name")]
        [LocalizedDescription("_pp_assist_assist_maxpitch_description")]
        public string assist_maxpitch
        {
            get { return reportData[6] + " " + _base_autopilot_property_page_strings.Degrees; }
            set
            {
                string s = Regex.Replace(value, "\\D", "");

                if (s == "")
                {
                    s = "0";
                }

                int v = Int32.Parse(s);

                if (v > 90)
                {
                    v = 90;
                }
                if (v < 15)
                {
                    v = 15;
                }
                reportData[6] = (byte)v;
            }
        }


        /// <summary>
        /// Signed offset of -15 to 15 degrees, stored in byte 7.
        /// </summary>
        [PropertyOrder(7)]
        [LocalizedCategory("_pp_assist_category_horizon_sensor_correction")]
        [LocalizedDisplayName("_pp_assist_horizon_sensor_correction_roll_name")]
        [LocalizedDescription("_pp_assist_horizon_sensor_correction_roll_description")]
        public string correction_roll
        {
            // Casting the byte back to sbyte restores the sign, so a stored 241 reads as -15
            // degrees.
            get { return ((sbyte)reportData[7]) + " " + _base_autopilot_property_page_strings.Degrees; }
            set
            {
                // Keeps digits and minus signs; a lone "-" has no number and is treated as 0.
                string s = Regex.Replace(value, "[^\\d\\-]", "");

                if (s == "" || s == "-")
                {
                    s = "0";
                }

                int v = Int32.Parse(s);

                if (v > 15)
                {
                    v = 15;
                }
                if (v < -15)
                {
                    v = -15;
                }
                // Casting through sbyte stores a negative value in two's complement: -15 becomes
                // 241, while 15 stays 15.
                reportData[7] = (byte)(sbyte)v;
            }
        }

        /// <summary>
        /// Same signed handling and -15 to 15 range as correction_roll, stored in byte 8.
        /// </summary>
        [PropertyOrder(8)]
        [LocalizedCategory("_pp_assist_category_horizon_sensor_correction")]
        [LocalizedDisplayName("_pp_assist_horizon_sensor_correction_pitch_name")]
        [LocalizedDescription("_pp_assist_horizon_sensor_correction_pitch_description")]
        public string correction_pitch
        {
            get { return ((sbyte)reportData[8]) + " " + _base_autopilot_property_page_strings.Degrees; }
            set
            {
                string s = Regex.Replace(value, "[^\\d\\-]", "");

                if (s == "" || s == "-")
                {
                    s = "0";
                }
                int v = Int32.Parse(s);

                if (v > 15)
                {
                    v = 15;
                }
                if (v < -15)
                {
                    v = -15;
                }
                reportData[8] = (byte)(sbyte)v;
            }
        }


        /// <summary>
        /// The raw byte in position 9 is cast to and from the enum with no range check, so a byte
        /// that matches no member still reads back as that number.
        /// </summary>
        [PropertyOrder(9)]
        [LocalizedCategory("_pp_assist_category_horizon_sensor_installation_mode")]
        [LocalizedDisplayName("_pp_assist_horizon_sensor_installation_mode_name")]
        [LocalizedDescription("_pp_assist_horizon_sensor_installation_mode_description")]
        [TypeConverter(typeof(EnumTypeConverter))]
        public XY_board_enum pyro_XY_mode
        {
            get
            {
                return (XY_board_enum)reportData[9];
            }
            set
            {
                reportData[9] = (byte)value;
            }
        }

        /// <summary>
        /// Any nonzero byte reads as true; writing stores exactly 0 or 1 in byte 10.
        /// </summary>
        [PropertyOrder(10)]
        [LocalizedCategory("_pp_assist_category_imu_settings")]
        [LocalizedDisplayName("_pp_assist_imu_connected_name")]
        [LocalizedDescription("_pp_assist_imu_connected_description")]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool imu_connected
        {
            get { return (reportData[10] == 0) ? false : true; }
            set { reportData[10] = (byte)((value == false) ? 0 : 1); }
        }

        /// <summary>
        /// Raw cast of byte 11, as with pyro_XY_mode.
        /// </summary>
        [PropertyOrder(11)]
        [LocalizedCategory("_pp_assist_category_imu_settings")]
        [LocalizedDisplayName("_pp_assist_imu_gyro_sensitivity_name")]
        [LocalizedDescription("_pp_assist_imu_gyro_sensitivity_description")]
        [TypeConverter(typeof(EnumTypeConverter))]
        public gyro_sensitivity_enum gyro_sensitivity
        {
            get
            {
                return (gyro_sensitivity_enum)reportData[11];
            }
            set
            {
                reportData[11] = (byte)value;
            }
        }

        /// <summary>
        /// Raw cast of byte 12, as with pyro_XY_mode.
        /// </summary>
        [PropertyOrder(12)]
        [LocalizedCategory("_pp_assist_category_imu_settings")]
        [LocalizedDisplayName("_pp_assist_imu_centripetal_correction_type_name")]
        [LocalizedDescription("_pp_assist_imu_centripetal_correction_type_description")]
        [TypeConverter(typeof(EnumTypeConverter))]
        public centripetal_correction_enum centripetal_correction_type
        {
            get
            {
                return (centripetal_correction_enum)reportData[12];
            }
            set
            {
                reportData[12] = (byte)value;
            }
        }

        /// <summary>
        /// Plain number with no unit, kept within 1 to 100 in byte 13, so "0" stores 1 and "150"
        /// stores 100.
        /// </summary>
        [PropertyOrder(13)]
        [LocalizedCategory("_pp_assist_category_imu_settings")]
        [LocalizedDisplayName("_pp_assist_imu_beta_name")]
        [LocalizedDescription("_pp_assist_imu_beta_description")]
        public string imu_beta
        {
            get
            {
                return reportData[13].ToString();
            }
            set
            {
                string s = Regex.Replace(value, "\\D", "");

                if (s == "")
                {
                    s = "0";
                }

                int v = Int32.Parse(s);

                if (v > 100)
                {
                    v = 100;
                }
                
                if (v < 1)
                {
                    v = 1;
                }

                reportData[13] = (byte)v;
            }
        }

        /// <summary>
        /// Percentage in byte 14, capped at 200 with no lower bound, so "0" or text with no digits
        /// stores 0.
        /// </summary>
        [PropertyOrder(14)]
        [LocalizedCategory("_pp_assist_category_coordinated_turn")]
        [LocalizedDisplayName("_pp_assist_coordinated_turn_elevator_rise_name")]
        [LocalizedDescription("_pp_assist_coordinated_turn_elevator_rise_description")]
        public string coordinated_turn_elevator_rise
        {
            get { return reportData[14] + " %"; }
            set
            {
                string s = Regex.Replace(value, "\\D", "");

                if (s == "")
                {
                    s = "0";
                }

                int v = Int32.Parse(s);

                if (v > 200)
                {
                    v = 200;
                }

                reportData[14] = (byte)v;
            }

        }

        /// <summary>
        /// Assigns through the property setters, so each default goes through the same parsing and
        /// clamping as user input. Every value here lies inside its range and is stored unchanged.
        /// settingsObtained is set only after every field has a value.
        /// </summary>
        public override void UseDefaults()
        {
            assist_maxpitch = "30";
            assist_maxroll = "45";
            correction_pitch = "0";
            correction_roll = "0";
            pitch_p = "50";
            roll_p = "50";
            pitch_d = "50";
            roll_d = "50";
            imu_connected = true;
            imu_beta = "20";
            coordinated_turn_elevator_rise = "30";
            centripetal_correction_type = centripetal_correction_enum.type1;
            gyro_sensitivity = gyro_sensitivity_enum.type0;
            pyro_XY_mode = XY_board_enum.type1;
            settingsObtained = true;
        }
        
        /// <summary>
        /// Passes the page name and the three ids unchanged to the base page.
        /// </summary>
        public pp_assist(string pp_name, byte getSettingsId, byte setSettingsId, byte dataId) : base(pp_name, getSettingsId, setSettingsId, dataId) { }
    }
}
