/*
 * Defines one autopilot settings page whose nineteen properties each map to fixed bytes of
 * reportData: single bytes at 1 to 7 and 10 to 19, and two-byte little-endian values at 8–9 and
 * 20–21. String setters keep only the digits of their input, use 0 when none remain, clamp to a
 * range and store the result. Getters append a unit, so the property grid and saved files show
 * readable text. Enum properties cast the byte directly. UseDefaults gives every mapped byte a
 * value and runs from the base constructor.
 */
using System;
using System.ComponentModel;
using System.Resources;

namespace autopilot_control_panel
{
    /// <summary>
    /// Report IDs and the page name come from the caller. This page reads and writes only bytes 1
    /// to 21 of reportData; byte 0 holds the incoming report ID, and bytes 22 to 63 are never
    /// touched here.
    /// </summary>
    public class pp_pcontrol : _base_autopilot_property_page
    {
        /// <summary>
        /// Needs no body: the base constructor already calls this class's UseDefaults.
        /// </summary>
        public pp_pcontrol(string pp_name, byte getSettingsId, byte setSettingsId, byte dataId)
            : base(pp_name, getSettingsId, setSettingsId, dataId)
        {
        }

        // Max Roll
        [LocalizedDisplayName("_pp_pcontrol_maxroll_name")]
        [LocalizedCategory("_pp_pcontrol_categoty_roll_pitch_limits")]
        [LocalizedDescription("_pp_pcontrol_maxroll_description")]
        [PropertyOrder(1)]
        public string roll_limit
        {
            // Byte 1, which GetReportData sends at rd[6].
            get { return reportData[1].ToString() + " " + _settings_pages._base_autopilot_property_page_strings.Degrees;}
            set
            {
                // Dropping every non-digit also drops signs and decimal points, so "-30" stores
                // 30, and "22.5" becomes 225 and then clamps to 60.
                String temp = System.Text.RegularExpressions.Regex.Replace(value, @"\D", "");
                if (temp == "")
                    temp = "0";
                // int.Parse throws OverflowException for a digit string beyond int range; during a
                // file load that exception ends the load.
                int temps = int.Parse(temp);
                // Clamped to 15..60. For example, 70 stores 60 and 5 stores 15, and the 0 from
                // digitless input also becomes 15.
                if (temps < 15)
                    temps = 15;
                if (temps > 60)
                    temps = 60;
                reportData[1] = (byte)temps;
            }
        }
        // Max Pitch positive 
        [LocalizedDisplayName("_pp_pcontrol_maxpitch_positive_name")]
        [LocalizedCategory("_pp_pcontrol_categoty_roll_pitch_limits")]
        [LocalizedDescription("_pp_pcontrol_maxpitch_description")]
        [PropertyOrder(2)]
        public string pitch_limit_positive
        {
            // Byte 2, with the same 15..60 clamp as the roll limit.
            get { return reportData[2].ToString() + " " + _settings_pages._base_autopilot_property_page_strings.Degrees; }
            set
            {
                String temp = System.Text.RegularExpressions.Regex.Replace(value, @"\D", "");
                if (temp == "")
                    temp = "0";
                int temps = int.Parse(temp);
                if (temps < 15)
                    temps = 15;
                if (temps > 60)
                    temps = 60;
                reportData[2] = (byte)temps;
            }
        }
        // Max Pitch negative 
        [LocalizedDisplayName("_pp_pcontrol_maxpitch_negative_name")]
        [LocalizedCategory("_pp_pcontrol_categoty_roll_pitch_limits")]
        [LocalizedDescription("_pp_pcontrol_maxpitch_description")]
        [PropertyOrder(3)]
        public string pitch_limit_negative
        {
            // Byte 3 holds a positive magnitude that is shown with a leading minus. The setter
            // strips that minus, so a saved "-35 Degrees" loads back as 35.
            get { return "-" +reportData[3].ToString() + " " + _settings_pages._base_autopilot_property_page_strings.Degrees; }
            set
            {
                String temp = System.Text.RegularExpressions.Regex.Replace(value, @"\D", "");
                if (temp == "")
                    temp = "0";
                int temps = int.Parse(temp);
                if (temps < 15)
                    temps = 15;
                if (temps > 60)
                    temps = 60;
                reportData[3] = (byte)temps;
            }
        }
        // Heading P 
        [LocalizedDisplayName("_pp_pcontrol_heading_p_name")]
        [LocalizedCategory("_pp_pcontrol_category_course_control")]
        [LocalizedDescription("_pp_pcontrol_heading_p_description")]
        [PropertyOrder(4)]
        public string heading_p
        {
            // Byte 4 as a percentage, clamped to 25..200; 200 still fits in a byte.
            get { return reportData[4].ToString() + " %"; }
            set
            {
                String temp = System.Text.RegularExpressions.Regex.Replace(value, @"\D", "");
                if (temp == "")
                    temp = "0";
                int temps = int.Parse(temp);
                if (temps > 200)
                    temps = 200;
                if (temps < 25)
                    temps = 25;
                reportData[4] = (byte)temps;
            }
        }
        // Turn Rate Limit 
        [LocalizedDisplayName("_pp_pcontrol_turnrate_limit_name")]
        [LocalizedCategory("_pp_pcontrol_category_course_control")]
        [LocalizedDescription("_pp_pcontrol_turnrate_limit_description")]
        [PropertyOrder(5)]
        public string heading_change_speed_limit
        {
            // Byte 5, clamped to 45..250 degrees per second.
            get { return reportData[5].ToString() + " " + _settings_pages._base_autopilot_property_page_strings.DegressPerSec; }
            set
            {
                String temp = System.Text.RegularExpressions.Regex.Replace(value, @"\D", "");
                if (temp == "")
                    temp = "0";
                int temps = int.Parse(temp);
                if (temps > 250)
                    temps = 250;
                if (temps < 45)
                    temps = 45;
                reportData[5] = (byte)temps;
            }
        }
    
        // Heading Type
        [LocalizedDisplayName("_pp_pcontrol_heading_type_name")]
        [LocalizedCategory("_pp_pcontrol_category_course_control")]
        [LocalizedDescription("_pp_pcontrol_heading_type_description")]
        [TypeConverter(typeof(EnumTypeConverter))]
        [PropertyOrder(6)]
        public headingtype heading_type
        {
            // Byte 6 is cast straight to headingtype with no range check, so a byte no member
            // matches still yields an enum value. Saved files hold the member name, which
            // LoadSettingsFromFile reads back with Enum.Parse.
            get { return (headingtype)reportData[6]; }
            set { reportData[6] = (byte)value; }
        }
        // Heading Prediction 
        [LocalizedDisplayName("_pp_pcontrol_heading_prediction_name")]
        [LocalizedCategory("_pp_pcontrol_category_course_control")]
        [LocalizedDescription("_pp_pcontrol_heading_prediction_description")]
        [PropertyOrder(7)]
        public string heading_prediction
        {
            // Byte 7, from 0 to 2 seconds. Only the upper bound needs clamping, because
            // digits-only text is never negative.
            get { return reportData[7].ToString() + " " + _settings_pages._base_autopilot_property_page_strings.Second; }
            set
            {
                String temp = System.Text.RegularExpressions.Regex.Replace(value, @"\D", "");
                if (temp == "")
                    temp = "0";
                int temps = int.Parse(temp);
                if (temps > 2)
                    temps = 2;
                reportData[7] = (byte)temps;
            }
        }
        // Target Altitude 
        [LocalizedDisplayName("_pp_pcontrol_target_altitude_name")]
        [LocalizedCategory("_pp_pcontrol_category_altitude_control")]
        [LocalizedDescription("_pp_pcontrol_target_altitude_description")]
        [PropertyOrder(8)]
        public string target_altitude
        {
            // Little-endian: byte 8 holds the low part and byte 9 the high part.
            get { return (reportData[8] + reportData[9] * 256).ToString() + " " + _settings_pages._base_autopilot_property_page_strings.Meters; }
            set
            {
                String temp = System.Text.RegularExpressions.Regex.Replace(value, @"\D", "");
                if (temp == "")
                    temp = "0";
                int temps = int.Parse(temp);
                // Clamped to 100..1000. For example, 1000 stores 232 in byte 8 and 3 in byte 9,
                // and 232 + 3 * 256 reads back as 1000.
                if (temps < 100)
                    temps = 100;
                if (temps > 1000)
                    temps = 1000;
                reportData[8] = (byte)(temps % 256);
                reportData[9] = (byte)(temps / 256);
            }
        }
        // Baro/GPS 
        [LocalizedDisplayName("_pp_pcontrol_baro_gps_altitude_name")]
        [LocalizedCategory("_pp_pcontrol_category_altitude_control")]
        [LocalizedDescription("_pp_pcontrol_baro_gps_altitude_description")]
        [TypeConverter(typeof(EnumTypeConverter))]
        [PropertyOrder(9)]
        public baro_gps_control baro_gps_altitude
        {
            // Byte 10, cast without a range check, like heading_type.
            get { return (baro_gps_control)reportData[10]; }
            set { reportData[10] = (byte)value; }
        }
        // Altitude Control Mode
        [LocalizedDisplayName("_pp_pcontrol_altitude_control_name")]
        [LocalizedCategory("_pp_pcontrol_category_altitude_control")]
        [LocalizedDescription("_pp_pcontrol_altitude_control_description")]
        [TypeConverter(typeof(EnumTypeConverter))]
        [PropertyOrder(10)]
        public altitude_control_mode altitude_control
        {
            // Byte 11, cast without a range check.
            get { return (altitude_control_mode)reportData[11]; }
            set { reportData[11] = (byte)value; }
        }
        // Altitude P 
        [LocalizedDisplayName("_pp_pcontrol_altitude_p_name")]
        [LocalizedCategory("_pp_pcontrol_category_altitude_control")]
        [LocalizedDescription("_pp_pcontrol_altitude_p_description")]
        [PropertyOrder(11)]
        public string altitude_p
        {
            // Byte 12 as a percentage, clamped to 10..200.
            get { return reportData[12].ToString() + " %"; }
            set
            {
                String temp = System.Text.RegularExpressions.Regex.Replace(value, @"\D", "");
                if (temp == "")
                    temp = "0";
                int temps = int.Parse(temp);
                if (temps < 10)
                    temps = 10;
                if (temps > 200)
                    temps = 200;
                reportData[12] = (byte)temps;
            }
        }

        
        // throttle Speed Control 
        [LocalizedDisplayName("_pp_pcontrol_throttle_speed_control_name")]
        [LocalizedCategory("_pp_pcontrol_category_throttle_control")]
        [LocalizedDescription("_pp_pcontrol_throttle_speed_control_description")]
        [TypeConverter(typeof(EnumTypeConverter))]
        [PropertyOrder(12)]
        public throttlecontrol throttle_speed_control
        {
            // Byte 13, cast without a range check.
            get { return (throttlecontrol)reportData[13]; }
            set { reportData[13] = (byte)value; }
        }
        // Initial throttle 
        [LocalizedDisplayName("_pp_pcontrol_target_throttle_name")]
        [LocalizedCategory("_pp_pcontrol_category_throttle_control")]
        [LocalizedDescription("_pp_pcontrol_target_throttle_description")]
        [PropertyOrder(13)]
        public string throttle
        {
            // Byte 14, clamped to 20..100 percent.
            get { return reportData[14].ToString() + " %"; }
            set
            {
                String temp = System.Text.RegularExpressions.Regex.Replace(value, @"\D", "");
                if (temp == "")
                    temp = "0";
                int temps = int.Parse(temp);
                if (temps > 100)
                    temps = 100;
                if (temps < 20)
                    temps = 20;
                reportData[14] = (byte)temps;
            }
        }
        // Target Speed 
        [LocalizedDisplayName("_pp_pcontrol_target_speed_name")]
        [LocalizedCategory("_pp_pcontrol_category_throttle_control")]
        [LocalizedDescription("_pp_pcontrol_target_speed_description")]
        [PropertyOrder(14)]
        public string target_speed
        {
            // Byte 15, clamped to 30..200.
            get { return reportData[15].ToString() + " " + _settings_pages._base_autopilot_property_page_strings.Kmph; }
            set
            {
                String temp = System.Text.RegularExpressions.Regex.Replace(value, @"\D", "");
                if (temp == "")
                    temp = "0";
                int temps = int.Parse(temp);
                if (temps > 200)
                    temps = 200;
                if (temps < 30)
                    temps = 30;
                reportData[15] = (byte)temps;
            }
        }
        // Baro/GPS 
        [LocalizedDisplayName("_pp_pcontrol_baro_gps_speed_name")]
        [LocalizedCategory("_pp_pcontrol_category_throttle_control")]
        [LocalizedDescription("_pp_pcontrol_baro_gps_speed_description")]
        [TypeConverter(typeof(EnumTypeConverter))]
        [PropertyOrder(15)]
        public baro_gps_control_advanced baro_gps_speed
        {
            // Byte 16, cast without a range check.
            get { return (baro_gps_control_advanced)reportData[16]; }
            set { reportData[16] = (byte)value; }
        }
        // Minimal throttle 
        [LocalizedDisplayName("_pp_pcontrol_min_throttle_name")]
        [LocalizedCategory("_pp_pcontrol_category_min_throttle")]
        [LocalizedDescription("_pp_pcontrol_min_throttle_description")]
        [PropertyOrder(16)]
        public string min_throttle
        {
            get 
            { 
                // Byte 17. A stored 0 shows the localized zero text instead of "0 %".
                if (reportData[17] == 0) 
                    return autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.ZeroStr;
                else 
                    return reportData[17].ToString() + " %"; 
            }
            set
            {
                String temp = System.Text.RegularExpressions.Regex.Replace(value, @"\D", "");
                if (temp == "")
                    temp = "0";
                int temps = int.Parse(temp);
                // Clamped only from above, so 0 through 100 are stored, and any digitless text
                // stores 0.
                if (temps > 100)
                    temps = 100;
                reportData[17] = (byte)temps;
            }
        }
        // Throttle Boosted 
        [LocalizedDisplayName("_pp_pcontrol_throttle_boosted_name")]
        [LocalizedCategory("_pp_pcontrol_category_throttle_boost")]
        [LocalizedDescription("_pp_pcontrol_throttle_boosted_description")]
        [PropertyOrder(17)]
        public string throttle_boosted
        {
            // Byte 18, clamped to 50..100 percent.
            get { return reportData[18].ToString() + " %"; }
            set
            {
                String temp = System.Text.RegularExpressions.Regex.Replace(value, @"\D", "");
                if (temp == "")
                    temp = "0";
                int temps = int.Parse(temp);
                if (temps > 100)
                    temps = 100;
                if (temps < 50)
                    temps = 50;
                reportData[18] = (byte)temps;
            }
        }
        // Throttle Boosted Time 
        [LocalizedDisplayName("_pp_pcontrol_throttle_boosted_time_name")]
        [LocalizedCategory("_pp_pcontrol_category_throttle_boost")]
        [LocalizedDescription("_pp_pcontrol_throttle_boosted_time_description")]
        [PropertyOrder(18)]
        public string throttle_boosted_time
        {
            // Byte 19, clamped to 5..60 seconds.
            get { return reportData[19].ToString() + " " + _settings_pages._base_autopilot_property_page_strings.Second; }
            set
            {
                String temp = System.Text.RegularExpressions.Regex.Replace(value, @"\D", "");
                if (temp == "")
                    temp = "0";
                int temps = int.Parse(temp);
                if (temps > 60)
                    temps = 60;
                if (temps < 5)
                    temps = 5;
                reportData[19] = (byte)temps;
            }
        }
        // Throttle Boosted Denial Radius 
        [LocalizedDisplayName("_pp_pcontrol_throttle_boosted_denial_radius_name")]
        [LocalizedCategory("_pp_pcontrol_category_throttle_boost")]
        [LocalizedDescription("_pp_pcontrol_throttle_boosted_denial_radius_description")]
        [PropertyOrder(19)]
        public string throttle_boosted_denial_radius
        {
            // Little-endian: byte 20 holds the low part and byte 21 the high part.
            get { return (reportData[20] + reportData[21] * 256).ToString() + " " + _settings_pages._base_autopilot_property_page_strings.Meters; }
            set
            {
                String temp = System.Text.RegularExpressions.Regex.Replace(value, @"\D", "");
                if (temp == "")
                    temp = "0";
                int temps = int.Parse(temp);
                // Clamped to 50..500. For example, 500 stores 244 in byte 20 and 1 in byte 21, and
                // 244 + 256 reads back as 500.
                if (temps > 500)
                    temps = 500;
                if (temps < 50)
                    temps = 50;
                reportData[20] = (byte)(temps % 256);
                reportData[21] = (byte)(temps / 256);
            }
        }

        //Use Default value
        public override void UseDefaults()
        {
            // Goes through the setters, so each default is cleaned and clamped like user input;
            // every value given here lies inside its range. Order does not matter because each
            // property owns separate bytes.
            roll_limit = "30";
            pitch_limit_positive = "20";
            pitch_limit_negative = "35";
            heading_p = "50";
            heading_change_speed_limit = "180";
            // Enum defaults are cast straight into bytes 6, 10, 11, 13 and 16.
            heading_type = headingtype.GPS;
            heading_prediction = "1";

            target_altitude = "100";
            baro_gps_altitude = baro_gps_control.GPS;
            
            throttle_speed_control = throttlecontrol.throttle;
            throttle = "30";

            throttle_boosted = "100";
            throttle_boosted_time = "15"; 
            throttle_boosted_denial_radius = "100";

            min_throttle = "20";

            target_speed = "45";
            baro_gps_speed = baro_gps_control_advanced.GPS;

            altitude_p = "30";
            altitude_control = altitude_control_mode.mode0;
            // When this runs from the base constructor, the base clears the flag right afterwards;
            // only a later direct call leaves the page marked valid.
            settingsObtained = true;
        }
    }
}
