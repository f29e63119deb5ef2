/*
 * Encodes two channel selections and a percentage into the page's reportData buffer. Each
 * selection takes an enable byte and an index byte: outofrangeppm_channelnum uses bytes 1 and 2,
 * lostppm_channelnum uses bytes 4 and 5, and range_expansion sits between them at byte 3. Both
 * selections use the same index table in their getters and setters, so a change to that table has
 * to be made in all four places. UseDefaults writes fixed values through the setters.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace autopilot_control_panel
{
    public class pp_lostppm : _base_autopilot_property_page
    {
        public pp_lostppm(string pp_name, byte getSettingsId, byte setSettingsId, byte dataId)
            : base(pp_name, getSettingsId, setSettingsId, dataId)
        { }

        [LocalizedCategory("_pp_lostppm_category_rcloss_detection")]
        [LocalizedDescription("_pp_lostppm_lostppm_description")]
        [LocalizedDisplayName("_pp_lostppm_lostppm_name")]
        [TypeConverter(typeof(EnumTypeConverter))]
        [PropertyOrder(1)]
        public channelnumenum lostppm_channelnum
        {
            get
            {
                // An enable byte of 0 means turnedoff whatever the index byte holds, so bytes 0
                // and 3 still read as turnedoff.
                if (reportData[4] == 0)
                    return channelnumenum.turnedoff;
                else
                {
                    // Indexes 0 to 6 map to channel1 through channel7, and 7 maps to anychannel.
                    // Any other index, such as 9, reads as turnedoff while the bytes stay as
                    // stored.
                    switch (reportData[5])
                    {
                        case 0:
                            return channelnumenum.channel1;
                        case 1:
                            return channelnumenum.channel2;
                        case 2:
                            return channelnumenum.channel3;
                        case 3:
                            return channelnumenum.channel4;
                        case 4:
                            return channelnumenum.channel5;
                        case 5:
                            return channelnumenum.channel6;
                        case 6:
                            return channelnumenum.channel7;
                        case 7:
                            return channelnumenum.anychannel;
                        default:
                            return channelnumenum.turnedoff;
                    }
                }
            }
            set
            {
                channelnumenum chnum = (channelnumenum)value;
                // Each named channel writes enable 1 and its index, so channel4 gives bytes 1 and
                // 3; turnedoff writes 0 and 0, clearing the index as well. An enum value outside
                // the listed cases matches no case and leaves both bytes unchanged.
                switch (chnum)
                {
                    case channelnumenum.turnedoff:
                        reportData[4] = 0;
                        reportData[5] = 0;
                        break;
                    case channelnumenum.channel1:
                        reportData[4] = 1;
                        reportData[5] = 0;
                        break;
                    case channelnumenum.channel2:
                        reportData[4] = 1;
                        reportData[5] = 1;
                        break;
                    case channelnumenum.channel3:
                        reportData[4] = 1;
                        reportData[5] = 2;
                        break;
                    case channelnumenum.channel4:
                        reportData[4] = 1;
                        reportData[5] = 3;
                        break;
                    case channelnumenum.channel5:
                        reportData[4] = 1;
                        reportData[5] = 4;
                        break;
                    case channelnumenum.channel6:
                        reportData[4] = 1;
                        reportData[5] = 5;
                        break;
                    case channelnumenum.channel7:
                        reportData[4] = 1;
                        reportData[5] = 6;
                        break;
                    case channelnumenum.anychannel:
                        reportData[4] = 1;
                        reportData[5] = 7;
                        break;
                }
            }
        }



        [LocalizedCategory("_pp_lostppm_category_rcloss_detection")]
        [LocalizedDescription("_pp_lostppm_lostppm_description")]
        [LocalizedDisplayName("_pp_lostppm_out_of_calibrated_range_name")]
        [TypeConverter(typeof(EnumTypeConverter))]
        [PropertyOrder(2)]
        public channelnumenum outofrangeppm_channelnum
        {
            get
            {
                // Same decoding as lostppm_channelnum but on bytes 1 and 2: bytes 1 and 7 give
                // anychannel, and a 0 enable byte gives turnedoff whatever follows.
                if (reportData[1] == 0)
                    return channelnumenum.turnedoff;
                else
                {
                    switch (reportData[2])
                    {
                        case 0:
                            return channelnumenum.channel1;
                        case 1:
                            return channelnumenum.channel2;
                        case 2:
                            return channelnumenum.channel3;
                        case 3:
                            return channelnumenum.channel4;
                        case 4:
                            return channelnumenum.channel5;
                        case 5:
                            return channelnumenum.channel6;
                        case 6:
                            return channelnumenum.channel7;
                        case 7:
                            return channelnumenum.anychannel;
                        default:
                            return channelnumenum.turnedoff;
                    }
                }
            }
            set
            {
                channelnumenum chnum = (channelnumenum)value;
                // Mirror of the lostppm setter on bytes 1 and 2; channel7 stores 1 and 6, and
                // reading it back through the getter returns channel7.
                switch (chnum)
                {
                    case channelnumenum.turnedoff:
                        reportData[1] = 0;
                        reportData[2] = 0;
                        break;
                    case channelnumenum.channel1:
                        reportData[1] = 1;
                        reportData[2] = 0;
                        break;
                    case channelnumenum.channel2:
                        reportData[1] = 1;
                        reportData[2] = 1;
                        break;
                    case channelnumenum.channel3:
                        reportData[1] = 1;
                        reportData[2] = 2;
                        break;
                    case channelnumenum.channel4:
                        reportData[1] = 1;
                        reportData[2] = 3;
                        break;
                    case channelnumenum.channel5:
                        reportData[1] = 1;
                        reportData[2] = 4;
                        break;
                    case channelnumenum.channel6:
                        reportData[1] = 1;
                        reportData[2] = 5;
                        break;
                    case channelnumenum.channel7:
                        reportData[1] = 1;
                        reportData[2] = 6;
                        break;
                    case channelnumenum.anychannel:
                        reportData[1] = 1;
                        reportData[2] = 7;
                        break;
                }
            }
        }
        


        [LocalizedCategory("_pp_lostppm_category_rcloss_detection")]
        [LocalizedDescription("_pp_lostppm_range_expansion_description")]
        [LocalizedDisplayName("_pp_lostppm_range_expansion_name")]
        [PropertyOrder(3)]
        public string range_expansion
        {
            set
            {
                // Only digits are kept, so "12 %" gives 12, "-3" gives 3, and "2.5" gives 25,
                // which is capped at 20; empty text means 0. There is no lower clamp because
                // stripping the minus sign leaves no negative value. A digit run beyond Int32
                // range makes Int32.Parse throw.
                string newValue = Regex.Replace(value, @"\D", "");
                if (newValue == "") newValue = "0";
                int r = Int32.Parse(newValue);
                if (r > 20) r = 20;
                reportData[3] = (byte)r;
            }
            get
            {
                // Shown with a " %" suffix, so 5 reads as "5 %", which the setter parses back to
                // 5.
                return reportData[3].ToString() + " %";
            }
        }



        /// <summary>
        /// Both selections default to channel1, which means enable 1 with index 0 in bytes 1-2 and
        /// 4-5. range_expansion defaults to 5 through its text setter, and then the base
        /// settingsObtained flag is set.
        /// </summary>
        public override void UseDefaults()
        {
            this.lostppm_channelnum = channelnumenum.channel1;
            this.outofrangeppm_channelnum = channelnumenum.channel1;
            this.range_expansion = "5";

            base.settingsObtained = true;
        }

    }
}
