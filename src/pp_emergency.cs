/*
 * Exposes emergency settings as editable text properties, each stored in one byte of reportData:
 * bytes 1-3 hold signed roll, pitch and throttle hold values for when GPS is lost, and bytes 4-6
 * hold the speed, time and distance limits for the engine-off rule. Each setter strips the typed
 * text down to digits and separators, parses it and clamps it into range before storing, and each
 * getter formats the stored byte back with a unit. UseDefaults writes its defaults through those
 * same setters.
 */
using System;
using System.Drawing.Design;
using System.Text.RegularExpressions;

namespace autopilot_control_panel
{
    public class pp_emergency : _base_autopilot_property_page
    {

        public pp_emergency(string pp_name, byte getSettingsId, byte setSettingsId, byte dataId)
            : base(pp_name, getSettingsId, setSettingsId, dataId)
        {
        }

        [LocalizedCategory("_pp_emergency_category_gps_lost")]
        [PropertyOrder(0)]
        [LocalizedDescription("_pp_emergency_hold_x_description")]
        [LocalizedDisplayName("_pp_emergency_hold_roll_name")]
        public string emergency_GPS_down_roll
        {
            get
            {
                // The byte is read as signed, so a stored 226 shows as -30.
                return ((sbyte)reportData[1]).ToString() + " " + _settings_pages._base_autopilot_property_page_strings.Degrees;
            }
            set
            {
                // Keeps only digits and minus signs, so '25 degrees' becomes '25'; an empty result
                // or a bare '-' falls back to 0.
                string result = System.Text.RegularExpressions.Regex.Replace(value, @"[^\d\-]", "");
                if (result == "" || result == "-") result = "0";
                int res = int.Parse(result);
                // Range is -30..30; e.g. '-45' clamps to -30, stored as byte 226 through the sbyte
                // cast.
                if (res > 30) res = 30;
                if (res < -30) res = -30;
                reportData[1] = (byte)(sbyte)res;
            }
        }

        [LocalizedCategory("_pp_emergency_category_gps_lost")]
        [PropertyOrder(1)]
        [LocalizedDisplayName("_pp_emergency_hold_pitch_name")]
        [LocalizedDescription("_pp_emergency_hold_x_description")]
        public string emergency_GPS_down_pitch
        {
            get
            {
                return ((sbyte)reportData[2]).ToString() + " " + _settings_pages._base_autopilot_property_page_strings.Degrees;
            }
            set
            {
                string result = System.Text.RegularExpressions.Regex.Replace(value, @"[^\d\-]", "");
                if (result == "" || result == "-") result = "0";
                int res = int.Parse(result);
                if (res > 30) res = 30;
                if (res < -30) res = -30;
                reportData[2] = (byte)(sbyte)res;
            }
        }

        [LocalizedCategory("_pp_emergency_category_gps_lost")]
        [LocalizedDescription("_pp_emergency_hold_x_description")]
        [LocalizedDisplayName("_pp_emergency_hold_throttle_name")]
        [PropertyOrder(2)]
        public string emergency_GPS_down_throttle
        {
            get
            {
                return ((sbyte)reportData[3]).ToString() + " %";
            }
            set
            {
                string result = System.Text.RegularExpressions.Regex.Replace(value, @"[^\d\-]", "");
                if (result == "" || result == "-") result = "0";
                int res = int.Parse(result);
                if (res > 30) res = 30;
                if (res < -30) res = -30;
                // Same ±30 clamp and signed storage as roll and pitch, though shown with a percent
                // sign.
                reportData[3] = (byte)(sbyte)res;
            }
        }

        [LocalizedDescription("_pp_emergency_set_throttle_0_if_description")]
        [PropertyOrder(3)]
        [LocalizedCategory("_pp_emergency_category_emergency_landing")]
        [LocalizedDisplayName("_pp_emergency_set_throttle_0_if_name")]
        public string emergency_engine_off_on_GPS_speed_lower_and_time_higher
        {
            get
            {
                // A speed byte of 0 shows the ZeroStr text instead of the three limits.
                if (reportData[4] == 0) return _settings_pages._base_autopilot_property_page_strings.ZeroStr;
                else return _settings_pages._base_autopilot_property_page_strings.Speed + " < " + reportData[4].ToString() + " " + _settings_pages._base_autopilot_property_page_strings.Kmph + ", " +
                            _settings_pages._base_autopilot_property_page_strings.Time + " > " + reportData[5].ToString() + " " + _settings_pages._base_autopilot_property_page_strings.Second + ", " +
                            _settings_pages._base_autopilot_property_page_strings.Distance + " > " + reportData[6].ToString() + " " + _settings_pages._base_autopilot_property_page_strings.Meters;
            }
            set
            {
                // Only digits and commas survive, so minus signs are dropped and no value can be
                // negative.
                string result = System.Text.RegularExpressions.Regex.Replace(value, @"[^\d\,]", "");
                string[] resv = result.Split(',');
                int res;
                // With three or more parts, empty parts get 3, 20 and 50 and parts past the third
                // are ignored; fewer parts reset all three to 0, 20, 50, so a single '0' clears
                // the speed.
                if (resv.Length > 2)
                {
                    if (resv[0] == "") resv[0] = "3";
                    if (resv[1] == "") resv[1] = "20";
                    if (resv[2] == "") resv[2] = "50";
                }
                else
                {
                    resv = new string[3];
                    resv[0] = "0";
                    resv[1] = "20";
                    resv[2] = "50";
                }
                
                // Speed 0..10, time 5..180, distance 20..200; e.g. '15,2,300' is stored as 10, 5,
                // 200.
                res = int.Parse(resv[0]);
                if (res < 0) res = 0;
                if (res > 10) res = 10;
                reportData[4] = (byte)res;

                res = int.Parse(resv[1]);
                if (res < 5) res = 5;
                if (res > 180) res = 180;
                reportData[5] = (byte)res;

                res = int.Parse(resv[2]);
                if (res < 20) res = 20;
                if (res > 200) res = 200;
                reportData[6] = (byte)res;
            }
        }

        public override void UseDefaults()
        {
            // Goes through the setters, so the same parsing and clamping apply; '0%' parses to 0.
            emergency_GPS_down_pitch = "-20";
            emergency_GPS_down_roll = "20";
            emergency_GPS_down_throttle = "0%";
            emergency_engine_off_on_GPS_speed_lower_and_time_higher = "3,20,50";
            // settingsObtained comes from the base class and is set only after all four bytes are
            // filled.
            settingsObtained = true;
        }
    }
}
