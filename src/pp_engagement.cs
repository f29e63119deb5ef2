/*
 * Exposes the engagement settings as property grid entries that read and write the reportData byte
 * buffer held by the base page. Most values are 16-bit numbers stored low byte first in two
 * adjacent bytes. Three are thresholds kept in tenths of a volt in one byte each, and two are
 * flags stored as 1 or 0. Getters turn the bytes into localized text with a unit and show ZeroStr
 * when the value is zero. Setters strip typed text back to numbers and re-encode it, and
 * UseDefaults writes a full set through those same setters.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace autopilot_control_panel
{
    public class pp_engagement : _base_autopilot_property_page
    {
        public pp_engagement(string pp_name, byte getSettingsId, byte setSettingsId, byte dataId) : base(pp_name, getSettingsId, setSettingsId, dataId) 
        {}



        /// <summary>
        /// Pairs a distance in bytes 7 and 8 with an altitude in bytes 5 and 6, each low byte
        /// first. The getter shows ZeroStr if either one is zero, so the pair only reads as set
        /// when both are nonzero.
        /// </summary>
        [PropertyOrder(0)]
        [LocalizedDescription("_pp_engagement_on_dist_higher_alt_lower_description")]
        [LocalizedCategory("_pp_engagement_category_auto_on")]
        [LocalizedDisplayName("_pp_engagement_on_dist_higher_alt_lower_name")]
        public string on_distance_higher_altitude_lower
        {
            get
            {
                if (this.reportData[5] + (this.reportData[6] << 8) == 0 || reportData[7] + (reportData[8] << 8) == 0)
                {
                    return _settings_pages._base_autopilot_property_page_strings.ZeroStr;
                }
                else
                {
                    // Distance is printed first, in the order the setter reads it back. The shown
                    // text therefore parses to the same pair as long as the localized labels hold
                    // no digits or commas.
                    return _settings_pages._base_autopilot_property_page_strings.Distance + " > " + (reportData[7] + (reportData[8] << 8)).ToString() + " " + 
                        _settings_pages._base_autopilot_property_page_strings.Meters + ", " +
                        _settings_pages._base_autopilot_property_page_strings.Altitude + " < " + (reportData[5] + (reportData[6] << 8)).ToString() + " " + _settings_pages._base_autopilot_property_page_strings.Meters;
                }
            }
            set
            {
                int d;
                string[] valuesArray;
                string tmp;

                // Only digits and commas survive, so "Distance > 500 m, Altitude < 100 m" reduces
                // to "500,100".
                tmp = Regex.Replace(value, @"[^\d\,]", "");               
                valuesArray = tmp.Split(','); 

                // With two or more parts, an empty part becomes 0 and parts past the second are
                // ignored. With no comma at all, both values are cleared to 0 even if a number was
                // typed.
                if (valuesArray.Length > 1)
                {
                    if (valuesArray[0] == "") valuesArray[0] = "0";
                    if (valuesArray[1] == "") valuesArray[1] = "0";
                }
                else
                {
                    valuesArray = new string[] { "0", "0"};
                }

    

                // A digit run outside int range makes int.Parse throw to the caller.
                d = int.Parse(valuesArray[0]);

                // Low byte first: 1000 is stored as 232 in byte 7 and 3 in byte 8, since 3*256+232
                // = 1000. Values above 65535 do not fit in the two bytes.
                this.reportData[7] = (byte)(d % 256);
                this.reportData[8] = (byte)(d / 256);

                
                d = int.Parse(valuesArray[1]);

                this.reportData[5] = (byte)(d % 256);
                this.reportData[6] = (byte)(d / 256);


            }
        }


        /// <summary>
        /// A single 16-bit distance in bytes 1 (low) and 2 (high).
        /// </summary>
        [PropertyOrder(1)]
        [LocalizedDescription("_pp_engagement_on_dist_higher_description")]
        [LocalizedCategory("_pp_engagement_category_auto_on")]
        [LocalizedDisplayName("_pp_engagement_on_dist_higher_name")]
        public string on_distance_higher
        {
            get
            {
                if (this.reportData[1] + (this.reportData[2] << 8) == 0)
                {
                    return _settings_pages._base_autopilot_property_page_strings.ZeroStr;
                }
                else
                {
                    return (this.reportData[1] + (this.reportData[2] << 8)).ToString() + " " + _settings_pages._base_autopilot_property_page_strings.Meters;
                }
            }
            set
            {
                string numbersOnly;
                int d;

                // Every non-digit is dropped, so "1 000 m" gives 1000. "12.5" gives 125 because
                // the decimal point is dropped as well.
                numbersOnly = Regex.Replace(value, @"\D", "");

                // Empty or digit-free input clears the setting to zero instead of throwing.
                if (numbersOnly == "") numbersOnly = "0";

                d = int.Parse(numbersOnly);

                this.reportData[1] = (byte)(d % 256);
                this.reportData[2] = (byte)(d / 256);
            }
        }


        /// <summary>
        /// Same encoding as on_distance_higher, using bytes 3 and 4.
        /// </summary>
        [PropertyOrder(2)]
        [LocalizedDescription("_pp_engagement_on_alt_higher_description")]
        [LocalizedCategory("_pp_engagement_category_auto_on")]
        [LocalizedDisplayName("_pp_engagement_on_alt_higher_name")]
        public string on_altitude_higher
        {
            get
            {
                if (this.reportData[3] + (this.reportData[4] << 8) == 0)
                {
                    return _settings_pages._base_autopilot_property_page_strings.ZeroStr;
                }
                else
                {
                    return (this.reportData[3] + (this.reportData[4] << 8)).ToString() + " " + _settings_pages._base_autopilot_property_page_strings.Meters;
                }
            }
            set
            {
                string numbersOnly;
                int d;

                numbersOnly = Regex.Replace(value, @"\D", "");

                if (numbersOnly == "") numbersOnly = "0";

                d = int.Parse(numbersOnly);

                this.reportData[3] = (byte)(d % 256);
                this.reportData[4] = (byte)(d / 256);
            }
        }

        /// <summary>
        /// A threshold kept in byte 9 as tenths of a volt: 126 reads back as "12.6 v", with the
        /// current culture's separator. Zero shows ZeroStr.
        /// </summary>
        [PropertyOrder(3)]
        [LocalizedDescription("_pp_engagement_on_voltage1_lower_description")]
        [LocalizedCategory("_pp_engagement_category_auto_on")]
        [LocalizedDisplayName("_pp_engagement_on_voltage1_lower_name")]
        public string on_v1_lower
        {
            get
            {
                if (this.reportData[9] != 0)
                {
                    return (this.reportData[9] * 0.1f).ToString("F1") + " v";
                }
                else
                {
                    return _settings_pages._base_autopilot_property_page_strings.ZeroStr;
                }
            }
            set
            {
                string withoutComa;
                float d;
                string sNumberDecimalSeparator;

                sNumberDecimalSeparator = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;

                // Digits and punctuation are kept, then '.' and ',' both become the culture
                // separator, so "12.6" and "12,6" parse alike. Two separators, as in "1.2.3", make
                // Single.Parse throw.
                withoutComa = Regex.Replace(value, @"[^\p{P}\d]", "");
                    withoutComa = Regex.Replace(withoutComa, @"[\.]", sNumberDecimalSeparator);
                    withoutComa = Regex.Replace(withoutComa, @"[\,]", sNumberDecimalSeparator);

                if (withoutComa == "") withoutComa = "0";
                
                

                d = Single.Parse(withoutComa);

                // Clamping to 15 keeps the tenths, at most 150, inside one byte.
                if (d > 15) d = 15;

                // Truncates after scaling: 12.6 gives about 126.0126 and stores 126. The factor
                // just above 10 lifts products that would land a hair under a whole number.
                this.reportData[9] = (byte)(d * 10.001f);

            }
        }

        /// <summary>
        /// Same scheme as on_v1_lower, using byte 10.
        /// </summary>
        [PropertyOrder(4)]
        [LocalizedDescription("_pp_engagement_on_voltage2_lower_description")]
        [LocalizedCategory("_pp_engagement_category_auto_on")]
        [LocalizedDisplayName("_pp_engagement_on_voltage2_lower_name")]
        public string on_v2_lower
        {
            get
            {
                if (this.reportData[10] != 0)
                {
                    return (this.reportData[10] * 0.1f).ToString("F1") + " v";
                }
                else
                {
                    return _settings_pages._base_autopilot_property_page_strings.ZeroStr;
                }
            }
            set
            {
                string withoutComa;
                float d;
                string sNumberDecimalSeparator;

                sNumberDecimalSeparator = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;

                withoutComa = Regex.Replace(value, @"[^\p{P}\d]", "");
                    withoutComa = Regex.Replace(withoutComa, @"[\.]", sNumberDecimalSeparator);
                    withoutComa = Regex.Replace(withoutComa, @"[\,]", sNumberDecimalSeparator);

                if (withoutComa == "") withoutComa = "0";


                d = Single.Parse(withoutComa);

                if (d > 15) d = 15;

                this.reportData[10] = (byte)(d * 10.001f);

            }
        }

        /// <summary>
        /// Same scheme as on_v1_lower, using byte 11.
        /// </summary>
        [PropertyOrder(5)]
        [LocalizedDescription("_pp_engagement_on_voltage3_lower_description")]
        [LocalizedCategory("_pp_engagement_category_auto_on")]
        [LocalizedDisplayName("_pp_engagement_on_voltage3_lower_name")]
        public string on_v3_lower
        {
            get
            {
                if (this.reportData[11] != 0)
                {
                    return (this.reportData[11] * 0.1f).ToString("F1") + " v";
                }
                else
                {
                    return _settings_pages._base_autopilot_property_page_strings.ZeroStr;
                }
            }
            set
            {
                string withoutComa;
                float d;
                string sNumberDecimalSeparator;

                sNumberDecimalSeparator = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;

                withoutComa = Regex.Replace(value, @"[^\p{P}\d]", "");
                    withoutComa = Regex.Replace(withoutComa, @"[\.]", sNumberDecimalSeparator);
                    withoutComa = Regex.Replace(withoutComa, @"[\,]", sNumberDecimalSeparator);

                if (withoutComa == "") withoutComa = "0";


                d = Single.Parse(withoutComa);

                if (d > 15) d = 15;

                this.reportData[11] = (byte)(d * 10.001f);

            }
        }

        /// <summary>
        /// A 16-bit count in bytes 13 and 14, low byte first, shown with the Mah unit.
        /// </summary>
        [PropertyOrder(6)]
        [LocalizedDescription("_pp_engagement_on_mah_higher_description")]
        [LocalizedCategory("_pp_engagement_category_auto_on")]
        [LocalizedDisplayName("_pp_engagement_on_mah_higher_name")]
        public string on_mah_higher
        {
            get
            {
                if (this.reportData[13] + (this.reportData[14] << 8) == 0)
                {
                    return _settings_pages._base_autopilot_property_page_strings.ZeroStr;
                }
                else
                {
                    return (this.reportData[13] + (this.reportData[14] << 8)).ToString() + " " + _settings_pages._base_autopilot_property_page_strings.Mah;
                }



            }
            set
            {
                string numbersOnly;
                int d;

                numbersOnly = Regex.Replace(value, @"\D", "");

                if (numbersOnly == "") numbersOnly = "0";

                d = int.Parse(numbersOnly);

                this.reportData[13] = (byte)(d % 256);
                this.reportData[14] = (byte)(d / 256);
            }
        }

        /// <summary>
        /// A 16-bit count of seconds in bytes 17 and 18: 3600 is stored as 16 low and 14 high.
        /// </summary>
        [PropertyOrder(7)]
        [LocalizedDescription("_pp_engagement_on_time_higher_description")]
        [LocalizedCategory("_pp_engagement_category_auto_on")]
        [LocalizedDisplayName("_pp_engagement_on_time_higher_name")]
        public string on_time_higher
        {
            get
            {
                if (this.reportData[17] + (this.reportData[18] << 8) == 0)
                {
                    return _settings_pages._base_autopilot_property_page_strings.ZeroStr;
                }
                else
                {
                    return (this.reportData[17] + (this.reportData[18] << 8)).ToString() + " " + _settings_pages._base_autopilot_property_page_strings.Second;
                }



            }
            set
            {
                string numbersOnly;
                int d;

                numbersOnly = Regex.Replace(value, @"\D", "");

                if (numbersOnly == "") numbersOnly = "0";

                d = int.Parse(numbersOnly);

                this.reportData[17] = (byte)(d % 256);
                this.reportData[18] = (byte)(d / 256);
            }
        }

        /// <summary>
        /// A flag in byte 19. The getter reports true only for exactly 1, so any other stored value
        /// reads as false.
        /// </summary>
        [PropertyOrder(8)]
        [LocalizedDescription("_pp_engagement_on_rc_loss_description")]
        [LocalizedCategory("_pp_engagement_category_auto_on")]
        [LocalizedDisplayName("_pp_engagement_on_rc_loss_name")]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool on_rc_loss
        {
            get
            {
                if (this.reportData[19] != 1)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            set
            {
                // Clearing the flag asks for confirmation first. Answering Yes sets value back to
                // true and stores 1; answering No stores 0. Setting true never shows the dialog.
                if (value == false)
                {
                    if (MessageBox.Show(_settings_pages._base_autopilot_property_page_strings._pp_engagement_on_rcloss_off_warning_text,
                                        _settings_pages._base_autopilot_property_page_strings.WarningTitle,
                                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                    {
                        value = true;
                    }
                }
                this.reportData[19] = (byte)(value ? 1 : 0);
            }
        }

        /// <summary>
        /// A 16-bit distance in bytes 20 and 21. This entry and the next two sit in the auto-off
        /// category.
        /// </summary>
        [PropertyOrder(9)]
        [LocalizedDescription("_pp_engagement_off_dist_lower_description")]
        [LocalizedCategory("_pp_engagement_category_auto_off")]
        [LocalizedDisplayName("_pp_engagement_off_dist_lower_name")]
        public string off_distance_lower
        {
            get
            {
                if (this.reportData[20] + (this.reportData[21] << 8) == 0)
                {
                    return _settings_pages._base_autopilot_property_page_strings.ZeroStr;
                }
                else
                {
                    return (this.reportData[20] + (this.reportData[21] << 8)).ToString() + " " + _settings_pages._base_autopilot_property_page_strings.Meters;
                }
            }
            set
            {
                string numbersOnly;
                int d;

                numbersOnly = Regex.Replace(value, @"\D", "");

                if (numbersOnly == "") numbersOnly = "0";

                d = int.Parse(numbersOnly);

                this.reportData[20] = (byte)(d % 256);
                this.reportData[21] = (byte)(d / 256);
            }
        }

        /// <summary>
        /// A 16-bit count of seconds in bytes 22 and 23.
        /// </summary>
        [PropertyOrder(10)]
        [LocalizedDescription("_pp_engagement_off_time_higher_description")]
        [LocalizedCategory("_pp_engagement_category_auto_off")]
        [LocalizedDisplayName("_pp_engagement_off_time_higher_name")]
        public string off_time_higher
        {
            get
            {
                if (this.reportData[22] + (this.reportData[23] << 8) == 0)
                {
                    return _settings_pages._base_autopilot_property_page_strings.ZeroStr;
                }
                else
                {
                    return (this.reportData[22] + (this.reportData[23] << 8)).ToString() + " " + _settings_pages._base_autopilot_property_page_strings.Second;
                }         
            }
            set
            {
                string numbersOnly;
                int d;

                numbersOnly = Regex.Replace(value, @"\D", "");

                if (numbersOnly == "") numbersOnly = "0";

                d = int.Parse(numbersOnly);

                this.reportData[22] = (byte)(d % 256);
                this.reportData[23] = (byte)(d / 256);
            }
        }

        /// <summary>
        /// A flag in byte 24, read as true only for 1. Unlike on_rc_loss, it is written without a
        /// prompt.
        /// </summary>
        [PropertyOrder(11)]
        [LocalizedDescription("_pp_engagement_off_rc_returned_description")]
        [LocalizedCategory("_pp_engagement_category_auto_off")]
        [LocalizedDisplayName("_pp_engagement_off_rc_returned_name")]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool off_rc_pickup
        {
            get
            {
                if (this.reportData[24] != 1)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            set
            {
                this.reportData[24] = (byte)(value ? 1 : 0);
            }
        }


        /// <summary>
        /// Fills every setting through its own setter, so the same parsing and byte encoding apply,
        /// then marks the settings as obtained.
        /// </summary>
        public override void UseDefaults()
        {
            this.on_altitude_higher = "500";
            this.on_distance_higher = "1000";
            // Distance 500 goes to bytes 7 and 8, and altitude 100 goes to bytes 5 and 6.
            this.on_distance_higher_altitude_lower = "500,100";
            this.on_mah_higher = "1500";
            this.on_time_higher = "3600";
            // Zero voltages store 0 and display as ZeroStr.
            this.on_v1_lower = "0";
            this.on_v2_lower = "0";
            this.on_v3_lower = "0";

            // Setting true skips the confirmation dialog, so the defaults apply without a prompt.
            this.on_rc_loss = true;

            this.off_distance_lower = "0";
            this.off_time_higher = "3600";
            this.off_rc_pickup = true;

            // Sets the base page's settingsObtained flag after every value above has been written.
            this.settingsObtained = true;
        }



    }


}
