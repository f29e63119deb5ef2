/*
 * Maps bytes 1 to 18 of the inherited reportData buffer onto editable properties for six servo
 * channels. Their attributes group them into slowdown, range expansion and passthrough categories
 * and order them 1 to 18. Bytes 1-6 hold a slowdown value, bytes 7-12 a range percentage and bytes
 * 13-18 a passthrough flag, one per channel, and byte 0 is not touched here. Each accessor
 * converts between the raw byte and the displayed type, and UseDefaults writes all eighteen
 * through those accessors before setting settingsObtained.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace autopilot_control_panel {

    public class pp_servofunc : _base_autopilot_property_page {

        /// <summary>
        /// Hands the page name and the three id bytes to the base class unchanged.
        /// </summary>
        public pp_servofunc(string pp_name, byte getSettingsId, byte setSettingsId, byte dataId) : base(pp_name, getSettingsId, setSettingsId, dataId) { }

        /// <summary>
        /// A raw byte above 4 is overwritten with 0 in reportData before the cast, so merely
        /// reading the property can change the buffer. Values 0 to 4 pass straight through as enum
        /// values.
        /// </summary>
        [PropertyOrder(1), LocalizedCategory("_pp_servofunc_category_slowdown"), LocalizedDescription("_pp_servofunc_channel_x_slowdown_description"), LocalizedDisplayName("_pp_mixers_channel1_name"), TypeConverter(typeof(EnumTypeConverter))]
        public servoslowdown sd1 { get { if (reportData[1] > 4) reportData[1] = 0; return (servoslowdown)reportData[1]; } set { reportData[1] = (byte)value; } }

        /// <summary>
        /// Same check and cast as sd1, applied to byte 2.
        /// </summary>
        [PropertyOrder(2), LocalizedCategory("_pp_servofunc_category_slowdown"), LocalizedDescription("_pp_servofunc_channel_x_slowdown_description"), LocalizedDisplayName("_pp_mixers_channel2_name"), TypeConverter(typeof(EnumTypeConverter))]
        public servoslowdown sd2 { get { if (reportData[2] > 4) reportData[2] = 0; return (servoslowdown)reportData[2]; } set { reportData[2] = (byte)value; } }

        [PropertyOrder(3), LocalizedCategory("_pp_servofunc_category_slowdown"), LocalizedDescription("_pp_servofunc_channel_x_slowdown_description"), LocalizedDisplayName("_pp_mixers_channel3_name"), TypeConverter(typeof(EnumTypeConverter))]
        public servoslowdown sd3 { get { if (reportData[3] > 4) reportData[3] = 0; return (servoslowdown)reportData[3]; } set { reportData[3] = (byte)value; } }

        [PropertyOrder(4), LocalizedCategory("_pp_servofunc_category_slowdown"), LocalizedDescription("_pp_servofunc_channel_x_slowdown_description"), LocalizedDisplayName("_pp_mixers_channel4_name"), TypeConverter(typeof(EnumTypeConverter))]
        public servoslowdown sd4 { get { if (reportData[4] > 4) reportData[4] = 0; return (servoslowdown)reportData[4]; } set { reportData[4] = (byte)value; } }

        [PropertyOrder(5), LocalizedCategory("_pp_servofunc_category_slowdown"), LocalizedDescription("_pp_servofunc_channel_x_slowdown_description"), LocalizedDisplayName("_pp_mixers_channel5_name"), TypeConverter(typeof(EnumTypeConverter))]
        public servoslowdown sd5 { get { if (reportData[5] > 4) reportData[5] = 0; return (servoslowdown)reportData[5]; } set { reportData[5] = (byte)value; } }

        /// <summary>
        /// Byte 6 is the last slowdown byte, and the range scales start at byte 7.
        /// </summary>
        [PropertyOrder(6), LocalizedCategory("_pp_servofunc_category_slowdown"), LocalizedDescription("_pp_servofunc_channel_x_slowdown_description"), LocalizedDisplayName("_pp_mixers_channel6_name"), TypeConverter(typeof(EnumTypeConverter))]
        public servoslowdown sd6 { get { if (reportData[6] > 4) reportData[6] = 0; return (servoslowdown)reportData[6]; } set { reportData[6] = (byte)value; } }

        [PropertyOrder(7), LocalizedCategory("_pp_servofunc_category_range_expansion"), LocalizedDescription("_pp_servofunc_channel_x_range_expansion_description"), LocalizedDisplayName("_pp_mixers_channel1_name")]
        public string range_scale1 {
            // Shows the byte with a trailing " %", which the setter strips again, so the displayed
            // text can be written back unchanged.
            get { return reportData[7].ToString() + " %"; }
            // Keeps only the digits, treating no digits as 0, then clamps to 10..200 so the value
            // fits in a byte. "150 %" stores 150; "-5" loses its sign and becomes 10; "12.5%"
            // becomes 125 because the point is dropped too. A null value makes Regex.Replace
            // throw, and more digits than an int holds make int.Parse throw OverflowException.
            set { string vClean = Regex.Replace(value, @"\D", ""); if ((vClean==null)||(vClean=="")) vClean="0";int v=int.Parse(vClean); if (v>200) v=200; if (v<10) v=10; reportData[7] = (byte)v; }
        }

        [PropertyOrder(8), LocalizedCategory("_pp_servofunc_category_range_expansion"), LocalizedDescription("_pp_servofunc_channel_x_range_expansion_description"), LocalizedDisplayName("_pp_mixers_channel2_name")]
        public string range_scale2 {
            get { return reportData[8].ToString() + " %"; }
            // Same digit stripping and 10..200 clamp as range_scale1, stored in byte 8.
            set { string vClean = Regex.Replace(value, @"\D", ""); if ((vClean==null)||(vClean=="")) vClean="0";int v=int.Parse(vClean); if (v>200) v=200; if (v<10) v=10; reportData[8] = (byte)v; }
        }
    
        [PropertyOrder(9), LocalizedCategory("_pp_servofunc_category_range_expansion"), LocalizedDescription("_pp_servofunc_channel_x_range_expansion_description"), LocalizedDisplayName("_pp_mixers_channel3_name")]
        public string range_scale3 {
            get { return reportData[9].ToString() + " %"; }
            set { string vClean = Regex.Replace(value, @"\D", ""); if ((vClean==null)||(vClean=="")) vClean="0";int v=int.Parse(vClean); if (v>200) v=200; if (v<10) v=10; reportData[9] = (byte)v; }
        }

        [PropertyOrder(10), LocalizedCategory("_pp_servofunc_category_range_expansion"), LocalizedDescription("_pp_servofunc_channel_x_range_expansion_description"), LocalizedDisplayName("_pp_mixers_channel4_name")]
        public string range_scale4 {
            get { return reportData[10].ToString() + " %"; }
            // Byte 10 uses the same parsing, so text like "abc" has no digits, becomes 0 and is
            // clamped to 10.
            set { string vClean = Regex.Replace(value, @"\D", ""); if ((vClean==null)||(vClean=="")) vClean="0";int v=int.Parse(vClean); if (v>200) v=200; if (v<10) v=10; reportData[10] = (byte)v; }
        }

        [PropertyOrder(11), LocalizedCategory("_pp_servofunc_category_range_expansion"), LocalizedDescription("_pp_servofunc_channel_x_range_expansion_description"), LocalizedDisplayName("_pp_mixers_channel5_name")]
        public string range_scale5 {
            get { return reportData[11].ToString() + " %"; }
            // Clamped like the others, so byte 11 holds 10 to 200 whenever it is set through this
            // property.
            set { string vClean = Regex.Replace(value, @"\D", ""); if ((vClean==null)||(vClean=="")) vClean="0";int v=int.Parse(vClean); if (v>200) v=200; if (v<10) v=10; reportData[11] = (byte)v; }
        }

        [PropertyOrder(12), LocalizedCategory("_pp_servofunc_category_range_expansion"), LocalizedDescription("_pp_servofunc_channel_x_range_expansion_description"), LocalizedDisplayName("_pp_mixers_channel6_name")]
        public string range_scale6 {
            get { return reportData[12].ToString() + " %"; }
            // Byte 12 is the last range byte, and the passthrough flags begin at byte 13.
            set { string vClean = Regex.Replace(value, @"\D", ""); if ((vClean==null)||(vClean=="")) vClean="0";int v=int.Parse(vClean); if (v>200) v=200; if (v<10) v=10; reportData[12] = (byte)v; }
        }

        /// <summary>
        /// Any nonzero byte reads as true, while the setter writes only 1 or 0.
        /// </summary>
        [PropertyOrder(13), LocalizedCategory("_pp_servofunc_category_passthrough"), LocalizedDescription("_pp_servofunc_channel_x_passthrough_description"), LocalizedDisplayName("_pp_mixers_channel1_name"), TypeConverter(typeof(BooleanTypeConverter))]
        public bool passthrough1 { get { return (reportData[13] < 1) ? false : true; } set { reportData[13] = value ? (byte)1 : (byte)0; } }

        [PropertyOrder(14), LocalizedCategory("_pp_servofunc_category_passthrough"), LocalizedDescription("_pp_servofunc_channel_x_passthrough_description"), LocalizedDisplayName("_pp_mixers_channel2_name"), TypeConverter(typeof(BooleanTypeConverter))]
        public bool passthrough2 { get { return (reportData[14] < 1) ? false : true; } set { reportData[14] = value ? (byte)1 : (byte)0; } }

        [PropertyOrder(15), LocalizedCategory("_pp_servofunc_category_passthrough"), LocalizedDescription("_pp_servofunc_channel_x_passthrough_description"), LocalizedDisplayName("_pp_mixers_channel3_name"), TypeConverter(typeof(BooleanTypeConverter))]
        public bool passthrough3 { get { return (reportData[15] < 1) ? false : true; } set { reportData[15] = value ? (byte)1 : (byte)0; } }

        [PropertyOrder(16), LocalizedCategory("_pp_servofunc_category_passthrough"), LocalizedDescription("_pp_servofunc_channel_x_passthrough_description"), LocalizedDisplayName("_pp_mixers_channel4_name"), TypeConverter(typeof(BooleanTypeConverter))]
        public bool passthrough4 { get { return (reportData[16] < 1) ? false : true; } set { reportData[16] = value ? (byte)1 : (byte)0; } }

        [PropertyOrder(17), LocalizedCategory("_pp_servofunc_category_passthrough"), LocalizedDescription("_pp_servofunc_channel_x_passthrough_description"), LocalizedDisplayName("_pp_mixers_channel5_name"), TypeConverter(typeof(BooleanTypeConverter))]
        public bool passthrough5 { get { return (reportData[17] < 1) ? false : true; } set { reportData[17] = value ? (byte)1 : (byte)0; } }

        /// <summary>
        /// Byte 18 is the highest index this page maps.
        /// </summary>
        [PropertyOrder(18), LocalizedCategory("_pp_servofunc_category_passthrough"), LocalizedDescription("_pp_servofunc_channel_x_passthrough_description"), LocalizedDisplayName("_pp_mixers_channel6_name"), TypeConverter(typeof(BooleanTypeConverter))]
        public bool passthrough6 { get { return (reportData[18] < 1) ? false : true; } set { reportData[18] = value ? (byte)1 : (byte)0; } }

        /// <summary>
        /// Sets each channel's slowdown to turnedoff, its range to 100 and its passthrough off, all
        /// through the property setters, then sets settingsObtained.
        /// </summary>
        public override void UseDefaults() {
            sd1 = servoslowdown.turnedoff;
            sd2 = servoslowdown.turnedoff;
            sd3 = servoslowdown.turnedoff;
            sd4 = servoslowdown.turnedoff;
            sd5 = servoslowdown.turnedoff;
            sd6 = servoslowdown.turnedoff;

            // The setter drops the % sign, so this stores 100.
            range_scale1 = "100%";
            range_scale2 = "100%";
            range_scale3 = "100%";
            range_scale4 = "100%";
            range_scale5 = "100%";
            range_scale6 = "100%";

            // These six assignments write 0 to bytes 13 through 18.
            passthrough1 = false;
            passthrough2 = false;
            passthrough3 = false;
            passthrough4 = false;
            passthrough5 = false;
            passthrough6 = false;

            // Set only after all eighteen bytes hold their defaults.
            settingsObtained = true;
        }
    }
}
