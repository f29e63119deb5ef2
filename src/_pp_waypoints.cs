/*
 * Maps the waypoint flight rules and a waypoint list onto the page's reportData buffer for a
 * property grid. Bytes 1 and 2 hold two mode enums, byte 3 holds a radius clamped to 5..100, and
 * byte 4 holds the waypoint count. From byte 5 on, each waypoint takes six bytes: DX, DY and DZ as
 * 16-bit little-endian two's-complement words. us2s and s2us convert between the unsigned word and
 * its signed value. UseDefaults writes fixed values through the same setters.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using autopilot_control_panel._settings_pages;

namespace autopilot_control_panel
{
    public struct waypoints_struct_type
    {
        public waypoint_type[] waypoints;
        public int num_waypoints;
        
        /// <summary>
        /// Gives the count followed by ";DX,DY,DZ" for each waypoint, so two points (10,-5,3) and
        /// (0,0,0) give "2;10,-5,3;0,0,0". A count of zero or less gives only the localized No
        /// string.
        /// </summary>
        public override string ToString()
        {
            string s;
            int i;
            if (num_waypoints>0)
            {
                s = num_waypoints.ToString();
            }
            else
            {
                s = _base_autopilot_property_page_strings.No;
            }
            for(i=0; i<num_waypoints; i++)
            {
                s = s + ";" + waypoints[i].DX.ToString() + "," + waypoints[i].DY.ToString() + "," + waypoints[i].DZ.ToString();
            }
            return s;
        }
    }


    public class pp_waypoints : _base_autopilot_property_page
    {
        public pp_waypoints(string pp_name, byte getSettingsId, byte setSettingsId, byte dataId)
            : base(pp_name, getSettingsId, setSettingsId, dataId)
        { }

        /// <summary>
        /// Reads a 16-bit word as two's complement: 65535 gives -1, 32768 gives -32768, and 32767
        /// stays 32767.
        /// </summary>
        private Int16 us2s(UInt16 value)
        {
            if (value > 32767)
                return (Int16) (value - 65536);
            return (Int16) value;
        }

        /// <summary>
        /// Inverse of us2s: -1 gives 65535 and -200 gives 65336, so the word can then be split into
        /// bytes with % 256 and / 256.
        /// </summary>
        private UInt16 s2us(Int16 value)
        {
            if (value < 0)
                return (UInt16)(65536 + value);
            return (UInt16)value;
        }
        
        [LocalizedDescription("_pp_waypoints_action_in_a_point_description")]
        [LocalizedDisplayName("_pp_waypoints_action_in_a_point_name")]
        [LocalizedCategory("_pp_waypoints_category_waypoint_flight_rules")]
        [TypeConverter(typeof(EnumTypeConverter))]
        [PropertyOrder(1)]
        public waypoint_autoincrement_mode_enum waypoint_autoincrement_mode
        {
            get
            {
                return (waypoint_autoincrement_mode_enum)reportData[1];
            }
            set
            {
                reportData[1] = (byte)value;
            }
        }


        [LocalizedDisplayName("_pp_waypoints_action_in_last_point_name")]
        [PropertyOrder(2)]
        [LocalizedCategory("_pp_waypoints_category_waypoint_flight_rules")]
        [LocalizedDescription("_pp_waypoints_action_in_last_point_description")]
        [TypeConverter(typeof(EnumTypeConverter))]
        public waypoint_cycling_mode_enum waypoint_cycling_mode
        { 
            get 
            {
                return (waypoint_cycling_mode_enum)reportData[2];
            }
            set 
            {
                reportData[2] = (byte)value;
            }
        }


        [LocalizedCategory("_pp_waypoints_category_waypoint_flight_rules")]
        [LocalizedDescription("_pp_waypoints_waypoint_radius_description")]
        [LocalizedDisplayName("_pp_waypoints_waypoint_radius_name")]
        [PropertyOrder(3)]
        public string waypoint_radius 
        {
            get 
            {
                return reportData[3].ToString() + " " + _base_autopilot_property_page_strings.Meters;
            }
            set 
            {
                // Non-digits are dropped before clamping, so "35 m" gives 35, "-7" gives 7, and
                // "12.5" gives 125, which is then clamped to 100. Empty text falls back to 20, and
                // a digit run beyond Int32 range makes Int32.Parse throw.
                string newValue = Regex.Replace(value, @"\D", "");
                if (newValue == "") newValue = "20";
                int r = Int32.Parse(newValue);
                if (r < 5) r = 5;
                if (r > 100) r = 100;
                reportData[3] = (byte)r;
            }
        }
        
        [PropertyOrder(4)]
        [LocalizedCategory("_pp_waypoints_category_waypoints_list")]
        [Description("")]
        [LocalizedDisplayName("_pp_waypoints_waypoints_list_name")]
        [Editor(typeof(WaypointsEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public waypoints_struct_type waypoints
        {
            get 
            {
                waypoints_struct_type ret = new waypoints_struct_type();
                // The count byte sizes the array, so it ranges from 0 to 255; waypoint i starts at
                // byte 5 + 6i, so i = 2 uses bytes 17 to 22.
                ret.num_waypoints = reportData[4];
                ret.waypoints = new waypoint_type[ret.num_waypoints];
                for (int i = 0; i < ret.num_waypoints; i++)
                {
                    // Each word is low byte first: bytes 0x38 and 0xFF form 65336, which us2s
                    // turns into -200.
                    ret.waypoints[i].DX = us2s((UInt16)(reportData[5 + i * 6] + reportData[6 + i * 6] * 256));
                    ret.waypoints[i].DY = us2s((UInt16)(reportData[7 + i * 6] + reportData[8 + i * 6] * 256));
                    ret.waypoints[i].DZ = us2s((UInt16)(reportData[9 + i * 6] + reportData[10 + i * 6] * 256));
                }
                return ret;
            }
            set 
            {
                waypoints_struct_type wpt = value;
                // Writes only the count byte and the first num_waypoints six-byte slots; slots
                // past the new count keep their old bytes. In an unchecked context, a count of 256
                // would store 0.
                reportData[4] = (byte)wpt.num_waypoints; 
                for (int i = 0; i < wpt.num_waypoints; i++)
                {
                    // DX -200 becomes 65336 through s2us and is stored as 56 in the low byte, then
                    // 255 in the high byte, which is the order the getter reads back.
                    reportData[5 + i * 6] = (byte)(s2us((Int16)wpt.waypoints[i].DX) % 256);
                    reportData[6 + i * 6] = (byte)(s2us((Int16)wpt.waypoints[i].DX) / 256);
                    reportData[7 + i * 6] = (byte)(s2us((Int16)wpt.waypoints[i].DY) % 256);
                    reportData[8 + i * 6] = (byte)(s2us((Int16)wpt.waypoints[i].DY) / 256);
                    reportData[9 + i * 6] = (byte)(s2us((Int16)wpt.waypoints[i].DZ) % 256);
                    reportData[10 + i * 6] = (byte)(s2us((Int16)wpt.waypoints[i].DZ) / 256);
                }
            }
        }

        public override void UseDefaults()
        {
            this.waypoint_cycling_mode = waypoint_cycling_mode_enum.mode1;
            this.waypoint_autoincrement_mode = waypoint_autoincrement_mode_enum.mode1;
          
            this.waypoint_radius = "20";

            // Zero waypoints with a null array is accepted because the setter's loop never runs
            // and never touches the array.
            waypoints_struct_type wa;
            wa.num_waypoints = 0;
            wa.waypoints = null;
            this.waypoints = wa;
            base.settingsObtained = true;
        }

    }

}
