/*
 * Maps the rc_system selection and an eight-entry channel remapping table onto the page's
 * reportData buffer for a property grid. rc_system is translated through an explicit table at byte
 * 1, while channel1 to channel8 cast their enum straight to and from bytes 2 to 9. UseDefaults
 * writes ppm_default and an identity table, channelN to channelN, through the same setters.
 */
using System.ComponentModel;

namespace autopilot_control_panel
{
    public class pp_rcsystem : _base_autopilot_property_page
    {
        public pp_rcsystem(string pp_name, byte getSettingsId, byte setSettingsId, byte dataId)
            : base(pp_name, getSettingsId, setSettingsId, dataId)
        { }


        [LocalizedCategory("_pp_rcsystem_category_rc_system")]
        [LocalizedDescription("_pp_rcsystem_rc_system_description")]
        [LocalizedDisplayName("_pp_rcsystem_rc_system_name")]
        [TypeConverter(typeof(EnumTypeConverter))]
        [PropertyOrder(1)]
        public rcsystemenum rc_system 
        { 
            get 
            {
                // Byte values 0, 1 and 2 give ppm_default, ppm_complex and i2c. Any other byte,
                // such as 5, also reads as ppm_default, and the byte itself is left unchanged.
                switch (reportData[1])
                {
                    case 0:
                       return rcsystemenum.ppm_default;
                    case 1:
                       return rcsystemenum.ppm_complex;
                    case 2:
                       return rcsystemenum.i2c;
                    default:
                       return rcsystemenum.ppm_default;
                }
            }
            set 
            {
                rcsystemenum sel = (rcsystemenum)value;
                // Only the three listed values write a byte; any other enum value leaves byte 1 as
                // it was, so a later read returns the earlier choice.
                switch (sel)
                {
                    case rcsystemenum.ppm_default:
                        reportData[1] = 0;
                        break;
                    case rcsystemenum.ppm_complex:
                        reportData[1] = 1;
                        break;
                    case rcsystemenum.i2c:
                        reportData[1] = 2;
                        break;
                }
            }
        }

        /// <summary>
        /// The channelN properties use no lookup table: the stored byte is the enum's numeric
        /// value, so getter and setter round-trip only values that fit in one byte.
        /// </summary>
        [LocalizedCategory("_pp_rcsystem_category_sequential_ppm_remapping")]
        [LocalizedDisplayName("_pp_rcsystem_remapping_channel1_name")]
        [LocalizedDescription("_pp_rcsystem_remapping_channels_description")]
        [TypeConverter(typeof(EnumTypeConverter))]
        [PropertyOrder(2)]
        public ppmremappingenum channel1
        {
            get
            {
                // A byte with no matching enum member still casts, giving an enum value with no
                // name; no range check is made here.
                return (ppmremappingenum)reportData[2];
            }
            set
            {
                // In an unchecked context, (byte) keeps only the low eight bits of the enum's
                // numeric value.
                reportData[2] = (byte)value;
            }
        }


        [LocalizedDescription("_pp_rcsystem_remapping_channels_description")]
        [LocalizedDisplayName("_pp_rcsystem_remapping_channel2_name")]
        [LocalizedCategory("_pp_rcsystem_category_sequential_ppm_remapping")]
        [TypeConverter(typeof(EnumTypeConverter))]
        [PropertyOrder(3)]
        public ppmremappingenum channel2
        {
            get
            {
                // Byte 3; each later channel takes the next byte, ending with channel8 at byte 9.
                return (ppmremappingenum)reportData[3];
            }
            set
            {
                reportData[3] = (byte)value;
            }
        }


        [LocalizedCategory("_pp_rcsystem_category_sequential_ppm_remapping")]
        [LocalizedDisplayName("_pp_rcsystem_remapping_channel3_name")]
        [LocalizedDescription("_pp_rcsystem_remapping_channels_description")]
        [TypeConverter(typeof(EnumTypeConverter))]
        [PropertyOrder(4)]
        public ppmremappingenum channel3
        {
            get
            {
                return (ppmremappingenum)reportData[4];
            }
            set
            {
                reportData[4] = (byte)value;
            }
        }

        [LocalizedCategory("_pp_rcsystem_category_sequential_ppm_remapping")]
        [LocalizedDisplayName("_pp_rcsystem_remapping_channel4_name")]
        [LocalizedDescription("_pp_rcsystem_remapping_channels_description")]
        [TypeConverter(typeof(EnumTypeConverter))]
        [PropertyOrder(5)]
        public ppmremappingenum channel4
        {
            get
            {
                return (ppmremappingenum)reportData[5];
            }
            set
            {
                reportData[5] = (byte)value;
            }
        }


        [LocalizedCategory("_pp_rcsystem_category_sequential_ppm_remapping")]
        [LocalizedDisplayName("_pp_rcsystem_remapping_channel5_name")]
        [LocalizedDescription("_pp_rcsystem_remapping_channels_description")]
        [TypeConverter(typeof(EnumTypeConverter))]
        [PropertyOrder(6)]
        public ppmremappingenum channel5
        {
            get
            {
                return (ppmremappingenum)reportData[6];
            }
            set
            {
                reportData[6] = (byte)value;
            }
        }


        [LocalizedCategory("_pp_rcsystem_category_sequential_ppm_remapping")]
        [LocalizedDisplayName("_pp_rcsystem_remapping_channel6_name")]
        [LocalizedDescription("_pp_rcsystem_remapping_channels_description")]
        [TypeConverter(typeof(EnumTypeConverter))]
        [PropertyOrder(7)]
        public ppmremappingenum channel6
        {
            get
            {
                return (ppmremappingenum)reportData[7];
            }
            set
            {
                reportData[7] = (byte)value;
            }
        }

        [LocalizedDescription("_pp_rcsystem_remapping_channels_description")]
        [LocalizedCategory("_pp_rcsystem_category_sequential_ppm_remapping")]
        [LocalizedDisplayName("_pp_rcsystem_remapping_channel7_name")]
        [TypeConverter(typeof(EnumTypeConverter))]
        [PropertyOrder(8)]
        public ppmremappingenum channel7
        {
            get
            {
                return (ppmremappingenum)reportData[8];
            }
            set
            {
                reportData[8] = (byte)value;
            }
        }

        [LocalizedDisplayName("_pp_rcsystem_remapping_channel8_name")]
        [LocalizedDescription("_pp_rcsystem_remapping_channels_description")]
        [LocalizedCategory("_pp_rcsystem_category_sequential_ppm_remapping")]
        [TypeConverter(typeof(EnumTypeConverter))]
        [PropertyOrder(9)]
        public ppmremappingenum channel8
        {
            get
            {
                // Byte 9 is the highest index this page touches, so reportData needs at least 10
                // bytes.
                return (ppmremappingenum)reportData[9];
            }
            set
            {
                reportData[9] = (byte)value;
            }
        }
        /// <summary>
        /// The default table sends each channel to its same-named entry, such as channel3 to
        /// ppmremappingenum.channel3, and sets rc_system to ppm_default (byte 0). The base
        /// settingsObtained flag is set afterwards.
        /// </summary>
        public override void UseDefaults()
        {
            this.rc_system = rcsystemenum.ppm_default;
            this.channel1 = ppmremappingenum.channel1;
            this.channel2 = ppmremappingenum.channel2;
            this.channel3 = ppmremappingenum.channel3;
            this.channel4 = ppmremappingenum.channel4;
            this.channel5 = ppmremappingenum.channel5;
            this.channel6 = ppmremappingenum.channel6;
            this.channel7 = ppmremappingenum.channel7;
            this.channel8 = ppmremappingenum.channel8;
            base.settingsObtained = true;
        }

    }
    
}
