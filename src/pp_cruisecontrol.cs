/*
 * Exposes the cruise-control settings report as a property grid page. Each public property reads
 * or writes one byte of the reportData buffer inherited from _base_autopilot_property_page, at
 * indexes 1 through 13. Boolean flags store 1 or 0, and enums are cast straight to and from their
 * byte. Numeric fields accept free text, keep only its digits, clamp them to a per-field range and
 * store the result as one byte. Three read-only properties show fixed limits and touch no byte,
 * and UseDefaults writes every stored field through the same setters before setting
 * settingsObtained.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using autopilot_control_panel._settings_pages;

namespace autopilot_control_panel
{
    public class pp_cruisecontrol : _base_autopilot_property_page
    {
        /// <summary>
        /// All four arguments pass unchanged to the base constructor; this class adds no state of
        /// its own, so every value lives in reportData.
        /// </summary>
        public pp_cruisecontrol(string pp_name, byte getSettingsId, byte setSettingsId, byte dataId)
            : base(pp_name, getSettingsId, setSettingsId, dataId)
        {
        }

        [PropertyOrder(0)]
        [LocalizedDescription("_pp_cruiseconrol_auto_on_description")]
        [System.ComponentModel.TypeConverter(typeof(BooleanTypeConverter))]
        [LocalizedCategory("_pp_cruiseconrol_category_global")]
        [LocalizedDisplayName("_pp_cruiseconrol_auto_on_name")]
        public bool cruisecontrol_auto_enabled
        {
            get
            {
                // Only a byte of exactly 1 reads as true; 0 and any other value, such as 2 or 255,
                // read as false. The flags at bytes 2, 3 and 4 follow the same rule.
                if (this.reportData[1] != 1) return false;
                else return true;
            }
            set
            {
                this.reportData[1] = (value == true) ? (byte)(1) : (byte)(0);
            }
        }

        [LocalizedDescription("_pp_cruiseconrol_enable_speed_hold_description")]
        [LocalizedDisplayName("_pp_cruiseconrol_enable_speed_hold_name")]
        [System.ComponentModel.TypeConverter(typeof(BooleanTypeConverter))]
        [PropertyOrder(1)]
        [LocalizedCategory("_pp_cruiseconrol_category_global")]
        public bool cruisecontrol_speed_hold
        {
            get
            {
                if (this.reportData[2] != 1) return false;
                else return true;
            }
            set
            {
                this.reportData[2] = (value == true) ? (byte)(1) : (byte)(0);
            }
        }

        [System.ComponentModel.TypeConverter(typeof(BooleanTypeConverter))]
        [LocalizedDescription("_pp_cruiseconrol_enable_altitude_hold_description")]
        [LocalizedDisplayName("_pp_cruiseconrol_enable_altitude_hold_name")]
        [PropertyOrder(2)]
        [LocalizedCategory("_pp_cruiseconrol_category_global")]
        public bool cruisecontrol_altitude_hold
        {
            get
            {
                if (this.reportData[3] != 1) return false;
                else return true;
            }
            set
            {
                this.reportData[3] = (value == true) ? (byte)(1) : (byte)(0);
            }
        }

        [System.ComponentModel.TypeConverter(typeof(BooleanTypeConverter))]
        [LocalizedCategory("_pp_cruiseconrol_category_global")]
        [LocalizedDisplayName("_pp_cruiseconrol_enable_heading_hold_name")]
        [LocalizedDescription("_pp_cruiseconrol_enable_heading_hold_description")]
        [PropertyOrder(3)]
        public bool cruisecontrol_heading_hold
        {
            get
            {
                if (this.reportData[4] != 1) return false;
                else return true;
            }
            set
            {
                this.reportData[4] = (value == true) ? (byte)(1) : (byte)(0);
            }
        }

        [LocalizedDescription("_pp_cruiseconrol_roll_stick_threshold_description")]
        [LocalizedDisplayName("_pp_cruiseconrol_roll_stick_threshold_name")]
        [PropertyOrder(4)]
        [LocalizedCategory("_pp_cruiseconrol_category_auto_on_off")]
        public string cruisecontrol_roll_threshold
        {
            get
            {
                // The getter appends a percent suffix and the setter strips it again, so the shown
                // text round-trips: "10 %" is stored as 10 and shown again as "10 %".
                return this.reportData[5].ToString() + " %";
            }
            set
            {
                // \D removes every non-digit, including a minus sign or decimal point, so "-7"
                // becomes 7 and "12.5" becomes 125 before clamping. A digit run past the int range
                // makes int.Parse throw.
                string t = Regex.Replace(value, @"\D", "");
                // Text with no digits at all becomes 0, which the clamp below then raises to the 5
                // % minimum.
                if (t == "") t = "0";

                int i = int.Parse(t);

                // Clamps to 5–50, so "3" is stored as 5 and "80" as 50. The pitch threshold at
                // byte 6 uses the same range.
                if (i < 5) i = 5;
                if (i > 50) i = 50;

                // The byte cast is lossless because the clamp has already bounded i to 5–50.
                this.reportData[5] = (byte)i;
            }
        }

        [PropertyOrder(5)]
        [LocalizedDisplayName("_pp_cruiseconrol_pitch_stick_threshold_name")]
        [LocalizedCategory("_pp_cruiseconrol_category_auto_on_off")]
        [LocalizedDescription("_pp_cruiseconrol_pitch_stick_threshold_description")]
        public string cruisecontrol_pitch_threshold
        {
            get
            {
                return this.reportData[6].ToString() + " %";
            }
            set
            {
                string t = Regex.Replace(value, @"\D", "");
                if (t == "") t = "0";

                int i = int.Parse(t);

                if (i < 5) i = 5;
                if (i > 50) i = 50;

                this.reportData[6] = (byte)i;
            }
        }

        [PropertyOrder(6)]
        [LocalizedCategory("_pp_cruiseconrol_category_auto_on_off")]
        [LocalizedDisplayName("_pp_cruiseconrol_disable_autoon_low_altitude_name")]
        [LocalizedDescription("_pp_cruiseconrol_disable_autoon_low_altitude_description")]
        public string cruisecontrol_disable_on_altitude_lower
        {
            get
            {
                // A zero byte shows the shared ZeroStr text instead of "0 m"; any other value is
                // shown in meters.
                if (this.reportData[7] == 0) return _base_autopilot_property_page_strings.ZeroStr;
                else return this.reportData[7].ToString() + " " + _base_autopilot_property_page_strings.Meters;
            }
            set
            {
                string t = Regex.Replace(value, @"\D", "");
                if (t == "") t = "0";

                int i = int.Parse(t);

                if (i < 0) i = 0;
                // The 250 ceiling keeps the value inside a byte, so "300" is stored as 250.
                if (i > 250) i = 250;

                this.reportData[7] = (byte)i;
            }
        }

        [PropertyOrder(7)]
        [System.ComponentModel.TypeConverter(typeof(EnumTypeConverter))]
        [LocalizedCategory("_pp_cruiseconrol_category_speed_hold")]
        [LocalizedDescription("_pp_cruiseconrol_baro_gps_speed_description")]
        [LocalizedDisplayName("_pp_cruiseconrol_baro_gps_speed_name")]
        public baro_gps_control_advanced cruisecontrol_baro_gps_speed
        {
            get
            {
                // The byte is cast without a range check, so a byte that matches no named member
                // yields an unnamed enum value rather than an error. The same holds for bytes 10
                // and 12.
                return (baro_gps_control_advanced)this.reportData[8];
            }
            set
            {
                this.reportData[8] = (byte)value;
            }
        }

        [LocalizedDisplayName("_pp_cruiseconrol_min_throttle_name")]
        [LocalizedDescription("_pp_cruiseconrol_min_throttle_description")]
        [PropertyOrder(8)]
        [LocalizedCategory("_pp_cruiseconrol_category_speed_hold")]
        public string cruisecontrol_min_throttle
        {
            get
            {
                // As with the altitude field, a zero byte shows ZeroStr rather than "0 %".
                if (this.reportData[9] == 0) return _base_autopilot_property_page_strings.ZeroStr;
                else return this.reportData[9].ToString() + " %";
            }
            set
            {
                string t = Regex.Replace(value, @"\D", "");
                if (t == "") t = "0";

                int i = int.Parse(t);

                // Only an upper bound applies, so 0 through 100 pass unchanged and "150" is stored
                // as 100.
                if (i > 100) i = 100;

                this.reportData[9] = (byte)i;
            }
        }

        [System.ComponentModel.TypeConverter(typeof(EnumTypeConverter))]
        [LocalizedDisplayName("_pp_cruiseconrol_baro_gps_altitude_name")]
        [LocalizedCategory("_pp_cruiseconrol_category_altitude_hold")]
        [LocalizedDescription("_pp_cruiseconrol_baro_gps_altitude_description")]
        [PropertyOrder(9)]
        public baro_gps_control cruisecontrol_baro_gps_altitude
        {
            get
            {
                return (baro_gps_control)this.reportData[10];
            }
            set
            {
                this.reportData[10] = (byte)value;
            }
        }

        [LocalizedDisplayName("_pp_cruiseconrol_altitude_p_name")]
        [PropertyOrder(10)]
        [LocalizedCategory("_pp_cruiseconrol_category_altitude_hold")]
        [LocalizedDescription("_pp_cruiseconrol_altitude_p_description")]
        public string cruisecontrol_altitude_p
        {
            get
            {
                return this.reportData[11].ToString() + " %";
            }
            set
            {
                string t = Regex.Replace(value, @"\D", "");
                if (t == "") t = "0";

                int i = int.Parse(t);

                // Clamps to 10–200 percent, so "250" becomes 200 and "5" becomes 10. The heading
                // gain at byte 13 uses the same range.
                if (i > 200) i = 200;
                if (i < 10) i = 10;

                this.reportData[11] = (byte)i;
            }
        }

        [LocalizedCategory("_pp_cruiseconrol_category_heading_hold")]
        [PropertyOrder(11)]
        [LocalizedDescription("_pp_cruiseconrol_gps_compass_heading_description")]
        [LocalizedDisplayName("_pp_cruiseconrol_gps_compass_heading_name")]
        [System.ComponentModel.TypeConverter(typeof(EnumTypeConverter))]
        public headingtype cruisecontrol_heading_type
        {
            get
            {
                return (headingtype)this.reportData[12];
            }
            set
            {
                this.reportData[12] = (byte)(value);
            }
        }

        [PropertyOrder(12)]
        [LocalizedDisplayName("_pp_cruiseconrol_heading_p_name")]
        [LocalizedCategory("_pp_cruiseconrol_category_heading_hold")]
        [LocalizedDescription("_pp_cruiseconrol_heading_p_description")]
        public string cruisecontrol_heading_p
        {
            get
            {
                return this.reportData[13].ToString() + " %";
            }
            set
            {
                string t = Regex.Replace(value, @"\D", "");
                if (t == "") t = "0";

                int i = int.Parse(t);

                if (i > 200) i = 200;
                if (i < 10) i = 10;

                this.reportData[13] = (byte)i;
            }
        }

        [LocalizedDisplayName("_pp_cruiseconrol_maxroll_name")]
        [PropertyOrder(13)]
        [LocalizedCategory("_pp_cruiseconrol_category_restrictions")]
        [LocalizedDescription("")]
        public string cruisecontrol_roll_limit
        {
            // These three properties have only getters and read no byte, so the grid shows them as
            // fixed text and they add nothing to reportData.
            get
            {
                return "+/- 30 " + _base_autopilot_property_page_strings.Degrees;
            }
        }

        [PropertyOrder(14)]
        [LocalizedDisplayName("_pp_cruiseconrol_maxpitch_name")]
        [LocalizedCategory("_pp_cruiseconrol_category_restrictions")]
        [LocalizedDescription("")]
        public string cruisecontrol_pitch_limit
        {
            get
            {
                return "+/- 30 " + _base_autopilot_property_page_strings.Degrees;
            }
        }

        [LocalizedDisplayName("_pp_cruiseconrol_heading_prediction_name")]
        [PropertyOrder(15)]
        [LocalizedCategory("_pp_cruiseconrol_category_restrictions")]
        [LocalizedDescription("")]
        public string cruisecontrol_heading_d
        {
            get
            {
                return "1 " + _base_autopilot_property_page_strings.Second;
            }
        }

        /// <summary>
        /// Fills the report with defaults without reading a device. String values go through the
        /// same setters as typed input, so "15 %" parses to 15 and "50" to 50 meters.
        /// </summary>
        public override void UseDefaults()
        {
            this.cruisecontrol_altitude_hold = true;
            this.cruisecontrol_altitude_p = "15 %";
            this.cruisecontrol_auto_enabled = true;
            this.cruisecontrol_baro_gps_altitude = baro_gps_control.GPS;
            // The speed source takes the three-way baro_gps_control_advanced.
            this.cruisecontrol_baro_gps_speed = baro_gps_control_advanced.min_baro_GPS;
            this.cruisecontrol_disable_on_altitude_lower = "50";
            this.cruisecontrol_heading_hold = true;
            this.cruisecontrol_heading_p = "15 %";
            this.cruisecontrol_heading_type = headingtype.GPS;
            this.cruisecontrol_min_throttle = "30 %";
            this.cruisecontrol_pitch_threshold = "10 %";
            this.cruisecontrol_roll_threshold = "10 %";
            this.cruisecontrol_speed_hold = false;

            // settingsObtained is set only after every default above has been written into
            // reportData.
            settingsObtained = true;
        }
    }
}
