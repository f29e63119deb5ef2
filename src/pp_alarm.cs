/*
 * Edits the alarm thresholds held directly in reportData through string properties shown in a
 * property grid. Altitudes, distance, mAh and time are stored as little-endian 16-bit pairs, and
 * three voltages are stored as single bytes in tenths of a volt. Each setter turns free text into
 * a number, clamps it to what its bytes can hold and writes the bytes; each getter rebuilds the
 * number and adds a unit, or shows ZeroStr for zero. UseDefaults fills all eight thresholds
 * through the setters and marks the settings as obtained.
 */
using System;
using System.ComponentModel.Design;
using System.Text.RegularExpressions;
using System.Globalization;
using autopilot_control_panel._settings_pages;

namespace autopilot_control_panel
{
    public class pp_alarm : _base_autopilot_property_page
    {
        public pp_alarm(string pp_name, byte getSettingsId, byte setSettingsId, byte dataId)
            : base(pp_name, getSettingsId, setSettingsId, dataId)
        {
        }
 
       [PropertyOrder(0)]
        [LocalizedDescription("_pp_alarm_common_description")]
        [LocalizedDisplayName("_pp_alarm_on_altitude_lower_name")]
        [LocalizedCategory("_pp_alarm_category_alarm")]
        public string on_altitude_lower
        {
            set
            {
                string w;
                // Keeps only digits, so "1 200 m" becomes "1200" and a minus sign is dropped:
                // "-50" is stored as 50.
                w = Regex.Replace(value, @"\D", "");
                // Text without any digit is taken as zero.
                if (w == "")
                {
                    w = "0";
                }
                // int.Parse throws on a digit run longer than int can hold. Two bytes hold at most
                // 65535, so larger values are stored as 65535.
                int v = int.Parse(w);
                if (v > 65535)
                {
                    v = 65535;
                }
                // Low byte first: 1000 is stored as 232 and 3.
                this.reportData[1] = (byte)(v % 256);
                this.reportData[2] = (byte)(v / 256);
            }
            get
            {
                // A zero threshold is shown as ZeroStr instead of "0" with a unit.
                if (this.reportData[1] + this.reportData[2] * 256 != 0)
                {
                    return ((int)(this.reportData[1] + this.reportData[2] * 256)).ToString() + " " + _base_autopilot_property_page_strings.Meters;
                }
                else
                {
                    return _base_autopilot_property_page_strings.ZeroStr;
                }
            }
        }
        [LocalizedDescription("_pp_alarm_common_description")]
        [LocalizedCategory("_pp_alarm_category_alarm")]
        [PropertyOrder(1)]
        [LocalizedDisplayName("_pp_alarm_on_altitude_higher_name")]
        public string on_altitude_higher
        {
            set
            {
                string w;
                w = Regex.Replace(value, @"\D", "");
                if (w == "")
                {
                    w = "0";
                }
                int v = int.Parse(w);
                // Two bytes hold at most 65535.
                if (v > 65535)
                {
                    v = 65535;
                }
                // Same encoding as on_altitude_lower, at bytes 3 and 4.
                this.reportData[3] = (byte)(v % 256);
                this.reportData[4] = (byte)(v / 256);
            }
            get
            {
                // Zero again maps to ZeroStr; any other value is shown in meters.
                if (this.reportData[3] + this.reportData[4] * 256 != 0)
                {
                    return ((int)(this.reportData[3] + this.reportData[4] * 256)).ToString() + " " + _base_autopilot_property_page_strings.Meters;
                }
                else
                {
                    return _base_autopilot_property_page_strings.ZeroStr;
                }
            }
        }
        [LocalizedDescription("_pp_alarm_common_description")]
        [LocalizedDisplayName("_pp_alarm_on_distance_higher_name")]
        [LocalizedCategory("_pp_alarm_category_alarm")]
        [PropertyOrder(2)]
        public string on_distance_higher
        {
            set
            {
                string w;
                w = Regex.Replace(value, @"\D", "");
                if (w == "")
                {
                    w = "0";
                }
                int v = int.Parse(w);
                // Two bytes hold at most 65535.
                if (v > 65535)
                {
                    v = 65535;
                }
                // Distance threshold at bytes 5 and 6, shown in meters.
                this.reportData[5] = (byte)(v % 256);
                this.reportData[6] = (byte)(v / 256);
            }
            get
            {
                if (this.reportData[5] + this.reportData[6] * 256 != 0)
                {
                    return ((int)(this.reportData[5] + this.reportData[6] * 256)).ToString() + " " + _base_autopilot_property_page_strings.Meters;
                }
                else
                {
                    return _base_autopilot_property_page_strings.ZeroStr;
                }
            }
        }
        [LocalizedDisplayName("_pp_alarm_on_voltage1_lower_name")]
        [PropertyOrder(3)]
        [LocalizedCategory("_pp_alarm_category_alarm")]
        [LocalizedDescription("_pp_alarm_common_description")]
        public string on_v1_lower
        {
            set
            {
                string w;
                // Separator of the current culture, so float.Parse reads the text in that culture.
                string sep = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
                // Keeps digits and punctuation only; the minus sign counts as punctuation, so "-3"
                // survives and is clamped to 0 below.
                w = Regex.Replace(value, @"[^\p{P}\d]", "");
                // Both '.' and ',' become the culture separator, so "9.5" and "9,5" parse alike.
                w = Regex.Replace(w, @"[\.]", sep);
                w = Regex.Replace(w, @"[\,]", sep);
                if (w == "")
                {
                    w = "0";
                }
                // Any other punctuation left in the text, as in "9.5!", makes float.Parse throw
                // and leaves the byte unchanged.
                float v = float.Parse(w);
                // Clamped to 0..15 V so that tenths fit in one byte as 0..150.
                if (v > 15)
                {
                    v = 15;
                }
                if (v < 0)
                {
                    v = 0;
                }
                // Stored as tenths of a volt, held within 0..15 V (0..150). The factor 10.001
                // stops float error from truncating a value down: 9.0 gives 90 and not 89.
                this.reportData[7] = (byte)(v * 10.001f);
            }
            get
            {
                if (this.reportData[7] != 0)
                {
                    // Tenths back to volts: 90 shows as "9.0 v".
                    return ((float)(this.reportData[7] * 0.1f)).ToString("F1") + " v";
                }
                else
                {
                    return _base_autopilot_property_page_strings.ZeroStr;
                }
            }
        }
        [LocalizedDisplayName("_pp_alarm_on_voltage2_lower_name")]
        [PropertyOrder(4)]
        [LocalizedCategory("_pp_alarm_category_alarm")]
        [LocalizedDescription("_pp_alarm_common_description")]
        public string on_v2_lower
        {
            set
            {
                string w;
                string sep = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
                w = Regex.Replace(value, @"[^\p{P}\d]", "");
                w = Regex.Replace(w, @"[\.]", sep);
                w = Regex.Replace(w, @"[\,]", sep);
                if (w == "")
                {
                    w = "0";
                }
                float v = float.Parse(w);
                if (v > 15)
                {
                    v = 15;
                }
                if (v < 0)
                {
                    v = 0;
                }
                // Second voltage threshold, same encoding, in byte 8.
                this.reportData[8] = (byte)(v * 10.001f);
            }
            get
            {
                if (this.reportData[8] != 0)
                {
                    // Shown like on_v1_lower, with one decimal.
                    return ((float)(this.reportData[8] * 0.1f)).ToString("F1") + " v";
                }
                else
                {
                    return _base_autopilot_property_page_strings.ZeroStr;
                }
            }
        }
        [LocalizedDescription("_pp_alarm_common_description")]
        [LocalizedDisplayName("_pp_alarm_on_voltage3_lower_name")]
        [PropertyOrder(5)]
        [LocalizedCategory("_pp_alarm_category_alarm")]
        public string on_v3_lower
        {
            set
            {
                string w;
                string sep = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
                w = Regex.Replace(value, @"[^\p{P}\d]", "");
                w = Regex.Replace(w, @"[\.]", sep);
                w = Regex.Replace(w, @"[\,]", sep);
                if (w == "")
                {
                    w = "0";
                }
                float v = float.Parse(w);
                if (v > 15)
                {
                    v = 15;
                }
                if (v < 0)
                {
                    v = 0;
                }
                // Third voltage threshold, same encoding, in byte 9.
                this.reportData[9] = (byte)(v * 10.001f);
            }
            get
            {
                if (this.reportData[9] != 0)
                {
                    // Shown like on_v1_lower, with one decimal.
                    return ((float)(this.reportData[9] * 0.1f)).ToString("F1") + " v";
                }
                else
                {
                    return _base_autopilot_property_page_strings.ZeroStr;
                }
            }
        }
        [PropertyOrder(6)]
        [LocalizedDescription("_pp_alarm_common_description")]
        [LocalizedDisplayName("_pp_alarm_on_mah_higher_name")]
        [LocalizedCategory("_pp_alarm_category_alarm")]
        public string on_mah_higher
        {
            set
            {
                string w;
                w = Regex.Replace(value, @"\D", "");
                if (w == "")
                {
                    w = "0";
                }
                int v = int.Parse(w);
                // Two bytes hold at most 65535.
                if (v > 65535)
                {
                    v = 65535;
                }
                // mAh threshold at bytes 10 and 11, low byte first.
                this.reportData[10] = (byte)(v % 256);
                this.reportData[11] = (byte)(v / 256);
            }
            get
            {
                if (this.reportData[10] + this.reportData[11] * 256 != 0)
                {
                    // Shown with the Mah unit string.
                    return ((int)(this.reportData[10] + this.reportData[11] * 256)).ToString() + " " + _base_autopilot_property_page_strings.Mah;
                }
                else
                {
                    return _base_autopilot_property_page_strings.ZeroStr;
                }
            }
        }
        [LocalizedDisplayName("_pp_alarm_on_time_higher_name")]
        [PropertyOrder(7)]
        [LocalizedCategory("_pp_alarm_category_alarm")]
        [LocalizedDescription("_pp_alarm_common_description")]
        public string on_time_higher
        {
            set
            {
                string w;
                w = Regex.Replace(value, @"\D", "");//удалить все нецифры.
                if (w == "")
                {
                    w = "0";
                }
                int v = int.Parse(w);
                // Two bytes hold at most 65535.
                if (v > 65535)
                {
                    v = 65535;
                }
                // Time threshold in seconds at bytes 12 and 13: 1800 is stored as 8 and 7.
                this.reportData[12] = (byte)(v % 256);
                this.reportData[13] = (byte)(v / 256);
            }
            get
            {
                if (this.reportData[12] + this.reportData[13] * 256 != 0)
                {
                    // Shown with the Second unit string.
                    return ((int)(this.reportData[12] + this.reportData[13] * 256)).ToString() + " " + _base_autopilot_property_page_strings.Second;
                }
                else
                {
                    return _base_autopilot_property_page_strings.ZeroStr;
                }
            }
        }
        public override void UseDefaults()
        {
            //настройки простые - по умолчанию.
            this.on_altitude_higher = "500";
            this.on_altitude_lower = "100";
            this.on_distance_higher = "1000";
            this.on_mah_higher = "1000";
            this.on_time_higher = "1800";
            this.on_v1_lower = "9.0";
            // "0" stores zero, which the getters show as ZeroStr.
            this.on_v2_lower = "0";
            this.on_v3_lower = "0";
            // Marks the page as holding settings, as if they had been read.
            this.settingsObtained = true;
        }
    }
}
