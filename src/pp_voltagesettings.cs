/*
 * Exposes battery and signal-level settings as a property grid page over the inherited reportData
 * buffer. Bytes 1–2 hold battery capacity as a little-endian 16-bit number, byte 3 a per-cell
 * monitoring flag, and bytes 4 and 5 two levels in tenths of a volt. The setters parse free text
 * into these bytes, and UseDefaults writes a full set through them before setting
 * settingsObtained.
 */
using System;
using System.Globalization;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using autopilot_control_panel._settings_pages;

namespace autopilot_control_panel
{
    public class pp_voltagesettings : _base_autopilot_property_page
    {
        public pp_voltagesettings(string pp_name, byte getSettingsId, byte setSettingsId, byte dataId)
            : base(pp_name, getSettingsId, setSettingsId, dataId)
        {
        }

        [LocalizedDisplayName("_pp_voltagesettings_battery_capacity_name")]
        [LocalizedCategory("_pp_voltagesettings_category_main_battery_monitoring")]
        [PropertyOrder(1)]
        [LocalizedDescription("_pp_voltagesettings_battery_capacity_description")]
        public string battery_capacity
        {
            get
            {
                // Adds the low byte to the high byte times 256, so bytes 232 and 3 read as 1000.
                return (this.reportData[1] + this.reportData[2] * 256).ToString() + " " + _base_autopilot_property_page_strings.Mah;
            }
            set
            {
                string t = Regex.Replace(value, @"\D", "");
                if (t == "") t = "0";

                int i = int.Parse(t);

                // No clamp is applied, so values above 65535 lose their upper bits: 70000 is
                // stored as 112 and 17 and reads back as 4464.
                this.reportData[1] = (byte)(i % 256);
                this.reportData[2] = (byte)(i / 256);
            }
        }


        [PropertyOrder(2)]
        [System.ComponentModel.TypeConverter(typeof(BooleanTypeConverter))]
        [LocalizedDisplayName("_pp_voltagesettings_use_per_cell_monitoring_name")]
        [LocalizedCategory("_pp_voltagesettings_category_voltage_monitoring")]
        [LocalizedDescription("_pp_voltagesettings_use_per_cell_monitoring_description")]
        public bool use_cell_voltage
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

        [PropertyOrder(5)]
        [LocalizedDescription("_pp_voltagesettings_rssi_x_description")]
        [LocalizedDisplayName("_pp_voltagesettings_rssi_worst_name")]
        [LocalizedCategory("_pp_voltagesettings_category_rssi_levels")]
        public string rssi_low
        {
            get
            {
                return ((float)((float)(this.reportData[4]) * 0.1f)).ToString("F1") + " v";
            }
            set
            {
                // Keeps digits and punctuation only, so the unit text "v" and spaces drop out
                // while a minus sign or separator survives.
                string t = Regex.Replace(value, @"[^\p{P}\d]", "");
                string ss = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
                // Both '.' and ',' are mapped to the current culture's decimal separator, so "2.5"
                // and "2,5" parse the same under any culture.
                t = Regex.Replace(t, @"[\.]", ss);
                t = Regex.Replace(t, @"[\,]", ss);

                if (t == "") t = "0";

                float i = float.Parse(t);

                if (i > 5) i = 5;
                // Clamps to 0.1–5, so "-1" becomes 0.1 and is stored as 1, while "9" becomes 5 and
                // is stored as 50.
                if (i < 0.1f) i = 0.1f;

                // The value is stored in tenths. The extra 0.001 lifts a product that float
                // rounding leaves just below a whole number, so the truncating byte cast keeps the
                // intended tenth. For 2.5 the product is 25.0025 and the byte is 25, which the
                // getter shows as "2.5 v".
                this.reportData[4] = (byte)((float)(i) * (10.0f + 0.001f));
            }
        }

        [LocalizedDescription("_pp_voltagesettings_rssi_x_description")]
        [PropertyOrder(6)]
        [LocalizedDisplayName("_pp_voltagesettings_rssi_best_name")]
        [LocalizedCategory("_pp_voltagesettings_category_rssi_levels")]
        public string rssi_high
        {
            get
            {
                return ((float)((float)(this.reportData[5]) * 0.1f)).ToString("F1") + " v";
            }
            set
            {
                string t = Regex.Replace(value, @"[^\p{P}\d]", "");
                string ss = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
                t = Regex.Replace(t, @"[\.]", ss);
                t = Regex.Replace(t, @"[\,]", ss);

                if (t == "") t = "0";

                float i = float.Parse(t);

                if (i > 5) i = 5;
                if (i < 0.1f) i = 0.1f;

                this.reportData[5] = (byte)((float)(i) * (10.0f + 0.001f));
            }
        }

        public override void UseDefaults()
        {
            this.use_cell_voltage = false;
            this.battery_capacity = "1000";
            this.rssi_low = "0.1";
            this.rssi_high = "5.0";

            settingsObtained = true;
        }

    }

}
