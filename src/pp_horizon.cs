/*
 * Exposes the attitude-indicator settings as property-grid entries that read and write bytes 1 to
 * 4 of the inherited reportData buffer. Byte 1 holds the pitch range in degrees as a signed byte,
 * bytes 2 and 3 hold two blink flags, and byte 4 holds the display mode. A converter shows that
 * display mode as the skyline or plane string. UseDefaults fills all four entries through their
 * setters and then sets settingsObtained.
 */
using System;
using System.ComponentModel;
using autopilot_control_panel._settings_pages;
using System.Text.RegularExpressions;
using System.Globalization;

namespace autopilot_control_panel
{
	internal class HorizonLineOrPlaneBooleanTypeConverter : BooleanConverter
	{
		/// <summary>
		/// False shows as the skyline string and true as the plane string; the value is cast to
		/// bool, so it must be a boolean.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
		{
			if (false == (bool)value)
			{
				return _base_autopilot_property_page_strings._pp_ahi_skyline;
			}
			else
			{
				return _base_autopilot_property_page_strings._pp_ahi_plane;
			}
		}

		// Overrides the ConvertFrom method of TypeConverter.
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// Only text equal to the plane string maps to true; any other text, the skyline string
			// included, gives false.
			return ((string)value == _base_autopilot_property_page_strings._pp_ahi_plane);
		}
	}



    public class pp_horizon : _base_autopilot_property_page
    {
        public pp_horizon(string pp_name, byte getSettingsId, byte setSettingsId, byte dataId)
            : base(pp_name, getSettingsId, setSettingsId, dataId)
        {
        }

        [LocalizedCategory("_pp_ahi_category_ahi")]
        [LocalizedDescription("_pp_ahi_pitch_angle_description")]
        [PropertyOrder(1)]
		[LocalizedDisplayName("_pp_ahi_pitch_angle_name")]
        public string horizon_pitch_range
        {
            get
            {
                return ((sbyte)reportData[1]).ToString() + " " + _base_autopilot_property_page_strings.Degrees;
            }

            set
            {
                // Keeps only digits and minus signs, so "45 degrees" becomes "45"; empty text or a
                // lone minus becomes 0, which the clamp below then raises to 10.
                string _tmp = Regex.Replace(value, @"[^\d\-]", "");
                if (_tmp == "" || _tmp == "-") _tmp = "0";
                int _value = int.Parse(_tmp);
                // Clamped to 10..90: "120" is stored as 90 and "-30" as 10, so this setter never
                // stores a negative byte.
                if (_value > 90)
                    _value = 90;
                if (_value < 10)
                    _value = 10;

                reportData[1] = (byte)((sbyte)_value);
            }
        }

        [LocalizedDescription("_pp_ahi_blink_while_pitch_out_of_range_description")]
		[LocalizedDisplayName("_pp_ahi_blink_while_pitch_out_of_range_name")]
        [System.ComponentModel.TypeConverter(typeof(BooleanTypeConverter))]
        [LocalizedCategory("_pp_ahi_category_ahi")]
        [PropertyOrder(2)]
        public bool horizon_pitch_outofrange_blink
        {
            get
            {
                // Only a byte of exactly 1 reads as true; 0 and any other value read as false.
                if (reportData[2] == 1)
                    return true;
                else
                    return false;
            }
            set
            {
                reportData[2] = value ? (byte)1 : (byte)0;
            }

        }

        [LocalizedDescription("_pp_ahi_blink_while_inverted_fly_description")]
		[LocalizedDisplayName("_pp_ahi_blink_while_inverted_fly_name")]
        [System.ComponentModel.TypeConverter(typeof(BooleanTypeConverter))]
        [LocalizedCategory("_pp_ahi_category_ahi")]
        [PropertyOrder(3)]
        public bool horizon_inverted_flight_blink
        {
            get
            {
                if (reportData[3] == 1)
                    return true;
                else
                    return false;
            }
            set
            {
                reportData[3] = value ? (byte)1 : (byte)0;
            }
        }

        public override void UseDefaults()
        {
            // The text goes through the pitch setter, so it is parsed and clamped like user input.
            this.horizon_pitch_range = "90";
            this.horizon_pitch_outofrange_blink = true;
            this.horizon_inverted_flight_blink = true;
            settingsObtained = true;

        }

        [LocalizedDescription("_pp_ahi_display_mode_description")]
        [LocalizedCategory("_pp_ahi_category_ahi")]
        [PropertyOrder(4)]
        [System.ComponentModel.TypeConverter(typeof(HorizonLineOrPlaneBooleanTypeConverter))]
		[LocalizedDisplayName("_pp_ahi_display_mode_name")]
        public bool horizonORplane
        {
            get
            {
                // Unlike the blink flags, any nonzero byte here reads as true, which the converter
                // shows as the plane string.
                if (reportData[4] == 0)
                    return false;
                else
                    return true;
            }
            set
            {
                reportData[4] = value ? (byte)1 : (byte)0;
            }
        }

    }
}
