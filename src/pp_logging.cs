/*
 * Presents a device's logging settings and statistics as property-grid entries, reading and
 * writing them directly in the reportData byte buffer inherited from
 * _base_autopilot_property_page. The logging interval is stored as a 16-bit little-endian value in
 * bytes 1–2, with a matching choice index in byte 3. The statistics are read-only strings decoded
 * from bytes 7–16. The capacity entry combines the interval with the record size to estimate
 * logging time.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Resources;
using autopilot_control_panel;
using autopilot_control_panel._settings_pages;


namespace autopilot_control_panel
{
    public class pp_logging : _base_autopilot_property_page
    {
        dumpsampletype dumpsample;

        /// <summary>
        /// Forwards the page name and the three ids to the base page unchanged.
        /// </summary>
        public pp_logging(String pp_name, byte getSettingsId, byte setSettingsId, byte dataId)
            : base(pp_name, getSettingsId, setSettingsId, dataId)
        {
        }

        [LocalizedCategory("_pp_logging_category_logging")]
        [LocalizedDisplayName("_pp_logging_interval_name")]
        [LocalizedDescription("_pp_logging_interval_description")]
        [PropertyOrder(1)]
        [TypeConverter(typeof(EnumTypeConverter))]
        public loggingintervalenum logging_interval
        {
            get
            {
                // Rebuilds the 16-bit interval from bytes 1 (low) and 2 (high); for example 0xF4,
                // 0x01 gives 500 and maps to type4.
                switch (reportData[1] + (reportData[2] * 256))
                {
                    case 50: return loggingintervalenum.type1;
                    case 125: return loggingintervalenum.type2;
                    case 250: return loggingintervalenum.type3;
                    case 500: return loggingintervalenum.type4;
                    case 1250: return loggingintervalenum.type5;
                    case 2500: return loggingintervalenum.type6;
                    // 10000 and any value outside the list both come back as type0.
                    case 10000: return loggingintervalenum.type0;
                    default: return loggingintervalenum.type0;
                }
            }
            set
            {
                // Each case keeps bytes 1–2 equal to the value the getter expects for that choice,
                // so a set followed by a get returns the same entry; an enum value not listed
                // leaves the buffer untouched.
                switch (value)
                {
                    case loggingintervalenum.type0:
                        // 0x2710 is 10000, the value the getter and logtime treat as type0.
                        reportData[1] = 0x10; // Interval time, low byte
                        reportData[2] = 0x27; // Interval time, high byte
                        reportData[3] = 0x0; // setting index
                        break;
                    case loggingintervalenum.type1:
                        reportData[1] = 0x32; // Interval time, low byte
                        reportData[2] = 0x0; // Interval time, high byte
                        reportData[3] = 0x1; // setting index
                        break;
                    case loggingintervalenum.type2:
                        reportData[1] = 0x7d; // Interval time, low byte
                        reportData[2] = 0x0; // Interval time, high byte
                        reportData[3] = 0x2; // setting index
                        break;
                    case loggingintervalenum.type3:
                        reportData[1] = 0xfa; // Interval time, low byte
                        reportData[2] = 0x0; // Interval time, high byte
                        reportData[3] = 0x3; // setting index
                        break;
                    case loggingintervalenum.type4:
                        reportData[1] = 0xf4; // Interval time, low byte
                        reportData[2] = 0x1; // Interval time, high byte
                        reportData[3] = 0x4; // setting index
                        break;
                    case loggingintervalenum.type5:
                        reportData[1] = 0xe2; // Interval time, low byte
                        reportData[2] = 0x4; // Interval time, high byte
                        reportData[3] = 0x5; // setting index
                        break;
                    case loggingintervalenum.type6:
                        reportData[1] = 0xc4; // Interval time, low byte
                        reportData[2] = 0x9; // Interval time, high byte
                        reportData[3] = 0x6; // setting index
                        break;
                }
            }
        }
        [LocalizedCategory("_pp_logging_category_stats")]
        [LocalizedDisplayName("_pp_logging_number_name")]
        [Description("")]
        [ReadOnly(true)]
        [PropertyOrder(3)]
        public String recordnum
        {
            get
            {
                // Bytes 11–14 form a little-endian 32-bit number; the two shifts on byte 14 add up
                // to 24 bits.
                return ((Int32)reportData[11] + (Int32)(reportData[12] << 8) + (Int32)(reportData[13] << 16) + (Int32)(reportData[14] << 16 << 8)).ToString();
            }
        }
        [LocalizedCategory("_pp_logging_category_stats")]
        [LocalizedDisplayName("_pp_logging_address_name")]
        [Description("")]
        [ReadOnly(true)]
        [PropertyOrder(4)]
        public String recordaddress
        {
            get
            {
                // Same little-endian 32-bit layout as recordnum, taken from bytes 7–10.
                return ((Int32)reportData[7] + (Int32)(reportData[8] << 8) + (Int32)(reportData[9] << 16) + (Int32)(((Int32)reportData[10]) << 16 << 8)).ToString();
            }
        }
        [LocalizedCategory("_pp_logging_category_stats")]
        [LocalizedDisplayName("_pp_logging_recordsize_name")]
        [Description("")]
        [ReadOnly(true)]
        [PropertyOrder(5)]
        public String recordsize
        {
            get
            {
                // Only two bytes, 15 (low) and 16 (high), so the size is at most 65535.
                return ((Int32)reportData[15] + (Int32)(reportData[16] << 8)).ToString() + " " + _base_autopilot_property_page_strings.Bytes;
            }
        }
        [LocalizedCategory("_pp_logging_category_stats")]
        [LocalizedDisplayName("_pp_logging_capacity_name")]
        [Description("")]
        [ReadOnly(true)]
        [PropertyOrder(6)]
        public String logtime
        {
            get
            {
                // Example: interval 250 gives speed 15000 / 251 ≈ 59.76; with record size 32,
                // timeim ≈ 1912.35 and showmin ≈ 1045.83, shown as "1045.83" minutes "(~17.4"
                // hours.
                double speed = 15000.0 / (Convert.ToDouble(reportData[1] + (reportData[2] * 256)) + 1.0);
                double timeim = ((Convert.ToDouble(reportData[15] + (reportData[16] * 256)) * speed));
                // A zero timeim gives infinity here instead of an exception, and the check below
                // replaces that result with Unknown.
                double showmin = 2000000.0 / timeim;
                // The type0 interval of 10000 is also reported as Unknown, whatever the record
                // size.
                if ((timeim == 0) || ((reportData[1] + (reportData[2] * 256)) == 10000))
                    return _base_autopilot_property_page_strings.Unknown;
                else
                {
                    return showmin.ToString("F2") + " " + _base_autopilot_property_page_strings.Minutes + " (~" + (showmin/60).ToString("F1") + " " + _base_autopilot_property_page_strings.Hours + ")";
                }
            }
        }
        /// <summary>
        /// Picks type3, which writes interval 250 and index 3 into the buffer.
        /// </summary>
        public override void UseDefaults()
        {
            this.logging_interval = loggingintervalenum.type3;
            // Marks the settings as obtained even though they were set locally.
            settingsObtained = true;
        }
    }
}
