/*
 * Exposes six channel mixes in a property grid, each a row of six signed values kept in the page's
 * reportData buffer. Each chN property decodes or encodes its own six-byte block at offset
 * (N-1)*6+1, so the six blocks fill bytes 1 to 36 without overlap and leave byte 0 untouched. The
 * channelmix struct carries a mix between the grid, its editor and the buffer; its channelnum is
 * set by the property and is not stored. UseDefaults builds an identity mix with SetDefault and
 * writes it through the same setters.
 */
using System;
using System.ComponentModel;

namespace autopilot_control_panel
{
    /// <summary>
    /// Value copy of one channel's mix; being a struct, changes to a returned copy reach reportData
    /// only when the copy is assigned back through a chN setter.
    /// </summary>
    public struct channelmix
    {
        /// <summary>
        /// m1 to m6 are filled from bytes read as signed, so a stored 0xFF comes back as -1.
        /// </summary>
        public int m1;
        public int m2;
        public int m3;
        public int m4;
        public int m5;
        public int m6;
        /// <summary>
        /// Set by each chN getter and setter to pick the byte block; ToString and SetDefault do not
        /// use it.
        /// </summary>
        public int channelnum;
        /// <summary>
        /// Joins the six values in order with "; ", e.g. "100; 0; -50; 0; 0; 0", which is the text
        /// the grid row shows; channelnum is left out.
        /// </summary>
        public override string ToString()
        {
            string s = "";
            s = s + m1.ToString() + "; ";
            s = s + m2.ToString() + "; ";
            s = s + m3.ToString() + "; ";
            s = s + m4.ToString() + "; ";
            s = s + m5.ToString() + "; ";
            s = s + m6.ToString();
            return s;
        }

        /// <summary>
        /// Sets the field numbered cn to 100 and the other five to 0, so SetDefault(3) gives 0; 0;
        /// 100; 0; 0; 0, and a cn outside 1 to 6 zeroes all six. Every call writes all six fields,
        /// so one instance can be reused without leftovers.
        /// </summary>
        public void SetDefault(int cn)
        {
            if(cn==1) m1 = 100; else m1 = 0;
            if(cn==2) m2 = 100; else m2 = 0;
            if(cn==3) m3 = 100; else m3 = 0;
            if(cn==4) m4 = 100; else m4 = 0;
            if(cn==5) m5 = 100; else m5 = 0;
            if(cn==6) m6 = 100; else m6 = 0;
        }

    }
    
    public class pp_mixers : _base_autopilot_property_page
    {
        public pp_mixers(string pp_name, byte getSettingsId, byte setSettingsId, byte dataId)
            : base(pp_name, getSettingsId, setSettingsId, dataId)
        { }

        /// <summary>
        /// Channel 1's block is reportData[1] to [6]; MixersEditor is registered as its drop-down
        /// editor, and PropertyOrder 1 puts it first in the category.
        /// </summary>
        [LocalizedCategory("_pp_mixers_category_mixing")]
        [LocalizedDescription("_pp_mixers_channel_x_description")]
        [PropertyOrder(1)]
        [LocalizedDisplayName("_pp_mixers_channel1_name")]
        [Editor(typeof(MixersEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public channelmix ch1
        {
            get
            {
                channelmix cm = new channelmix();
                cm.channelnum = 1;
                // Each byte is cast to SByte before widening to int, so 0 to 127 read unchanged
                // and 128 to 255 become -128 to -1; for example, 200 reads as -56.
                cm.m1 = (SByte)reportData[(cm.channelnum - 1) * 6 + 1];
                cm.m2 = (SByte)reportData[(cm.channelnum - 1) * 6 + 2];
                cm.m3 = (SByte)reportData[(cm.channelnum - 1) * 6 + 3];
                cm.m4 = (SByte)reportData[(cm.channelnum - 1) * 6 + 4];
                cm.m5 = (SByte)reportData[(cm.channelnum - 1) * 6 + 5];
                cm.m6 = (SByte)reportData[(cm.channelnum - 1) * 6 + 6];
                return cm;
            }
            set
            {
                // The incoming channelnum is overwritten, so a mix built for another channel still
                // lands in this block.
                channelmix cm = (channelmix)value;
                cm.channelnum = 1;
                // The int goes through SByte and then byte, so -1 is stored as 255. In an
                // unchecked context, a value outside -128 to 127 keeps only its low eight bits, so
                // 300 stores 44 and reads back as 44.
                reportData[(cm.channelnum - 1) * 6 + 1] = (byte)(SByte)cm.m1;
                reportData[(cm.channelnum - 1) * 6 + 2] = (byte)(SByte)cm.m2;
                reportData[(cm.channelnum - 1) * 6 + 3] = (byte)(SByte)cm.m3;
                reportData[(cm.channelnum - 1) * 6 + 4] = (byte)(SByte)cm.m4;
                reportData[(cm.channelnum - 1) * 6 + 5] = (byte)(SByte)cm.m5;
                reportData[(cm.channelnum - 1) * 6 + 6] = (byte)(SByte)cm.m6;
            }
        }
        /// <summary>
        /// Channel 2 uses reportData[7] to [12]: (2-1)*6+1 = 7 through (2-1)*6+6 = 12, with the
        /// same signed decoding and encoding as ch1.
        /// </summary>
        [LocalizedCategory("_pp_mixers_category_mixing")]
        [LocalizedDescription("_pp_mixers_channel_x_description")]
        [PropertyOrder(2)]
        [LocalizedDisplayName("_pp_mixers_channel2_name")]
        [Editor(typeof(MixersEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public channelmix ch2
        {
            get
            {
                channelmix cm = new channelmix();
                cm.channelnum = 2;
                cm.m1 = (SByte)reportData[(cm.channelnum - 1) * 6 + 1];
                cm.m2 = (SByte)reportData[(cm.channelnum - 1) * 6 + 2];
                cm.m3 = (SByte)reportData[(cm.channelnum - 1) * 6 + 3];
                cm.m4 = (SByte)reportData[(cm.channelnum - 1) * 6 + 4];
                cm.m5 = (SByte)reportData[(cm.channelnum - 1) * 6 + 5];
                cm.m6 = (SByte)reportData[(cm.channelnum - 1) * 6 + 6];
                return cm;
            }
            set
            {
                channelmix cm = (channelmix)value;
                cm.channelnum = 2;
                reportData[(cm.channelnum - 1) * 6 + 1] = (byte)(SByte)cm.m1;
                reportData[(cm.channelnum - 1) * 6 + 2] = (byte)(SByte)cm.m2;
                reportData[(cm.channelnum - 1) * 6 + 3] = (byte)(SByte)cm.m3;
                reportData[(cm.channelnum - 1) * 6 + 4] = (byte)(SByte)cm.m4;
                reportData[(cm.channelnum - 1) * 6 + 5] = (byte)(SByte)cm.m5;
                reportData[(cm.channelnum - 1) * 6 + 6] = (byte)(SByte)cm.m6;
            }
        }
        /// <summary>
        /// Channel 3 uses reportData[13] to [18], with the same signed byte handling as ch1.
        /// </summary>
        [LocalizedCategory("_pp_mixers_category_mixing")]
        [LocalizedDescription("_pp_mixers_channel_x_description")]
        [PropertyOrder(3)]
        [LocalizedDisplayName("_pp_mixers_channel3_name")]
        [Editor(typeof(MixersEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public channelmix ch3
        {
            get
            {
                channelmix cm = new channelmix();
                cm.channelnum = 3;
                cm.m1 = (SByte)reportData[(cm.channelnum - 1) * 6 + 1];
                cm.m2 = (SByte)reportData[(cm.channelnum - 1) * 6 + 2];
                cm.m3 = (SByte)reportData[(cm.channelnum - 1) * 6 + 3];
                cm.m4 = (SByte)reportData[(cm.channelnum - 1) * 6 + 4];
                cm.m5 = (SByte)reportData[(cm.channelnum - 1) * 6 + 5];
                cm.m6 = (SByte)reportData[(cm.channelnum - 1) * 6 + 6];
                return cm;
            }
            set
            {
                channelmix cm = (channelmix)value;
                cm.channelnum = 3;
                reportData[(cm.channelnum - 1) * 6 + 1] = (byte)(SByte)cm.m1;
                reportData[(cm.channelnum - 1) * 6 + 2] = (byte)(SByte)cm.m2;
                reportData[(cm.channelnum - 1) * 6 + 3] = (byte)(SByte)cm.m3;
                reportData[(cm.channelnum - 1) * 6 + 4] = (byte)(SByte)cm.m4;
                reportData[(cm.channelnum - 1) * 6 + 5] = (byte)(SByte)cm.m5;
                reportData[(cm.channelnum - 1) * 6 + 6] = (byte)(SByte)cm.m6;
            }
        }
        /// <summary>
        /// Channel 4 uses reportData[19] to [24]: (4-1)*6+1 = 19 through 24.
        /// </summary>
        [LocalizedCategory("_pp_mixers_category_mixing")]
        [LocalizedDescription("_pp_mixers_channel_x_description")]
        [PropertyOrder(4)]
        [LocalizedDisplayName("_pp_mixers_channel4_name")]
        [Editor(typeof(MixersEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public channelmix ch4
        {
            get
            {
                channelmix cm = new channelmix();
                cm.channelnum = 4;
                cm.m1 = (SByte)reportData[(cm.channelnum - 1) * 6 + 1];
                cm.m2 = (SByte)reportData[(cm.channelnum - 1) * 6 + 2];
                cm.m3 = (SByte)reportData[(cm.channelnum - 1) * 6 + 3];
                cm.m4 = (SByte)reportData[(cm.channelnum - 1) * 6 + 4];
                cm.m5 = (SByte)reportData[(cm.channelnum - 1) * 6 + 5];
                cm.m6 = (SByte)reportData[(cm.channelnum - 1) * 6 + 6];
                return cm;
            }
            set
            {
                channelmix cm = (channelmix)value;
                cm.channelnum = 4;
                reportData[(cm.channelnum - 1) * 6 + 1] = (byte)(SByte)cm.m1;
                reportData[(cm.channelnum - 1) * 6 + 2] = (byte)(SByte)cm.m2;
                reportData[(cm.channelnum - 1) * 6 + 3] = (byte)(SByte)cm.m3;
                reportData[(cm.channelnum - 1) * 6 + 4] = (byte)(SByte)cm.m4;
                reportData[(cm.channelnum - 1) * 6 + 5] = (byte)(SByte)cm.m5;
                reportData[(cm.channelnum - 1) * 6 + 6] = (byte)(SByte)cm.m6;
            }
        }
        /// <summary>
        /// Channel 5 uses reportData[25] to [30].
        /// </summary>
        [LocalizedCategory("_pp_mixers_category_mixing")]
        [LocalizedDescription("_pp_mixers_channel_x_description")]
        [PropertyOrder(5)]
        [LocalizedDisplayName("_pp_mixers_channel5_name")]
        [Editor(typeof(MixersEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public channelmix ch5
        {
            get
            {
                channelmix cm = new channelmix();
                cm.channelnum = 5;
                cm.m1 = (SByte)reportData[(cm.channelnum - 1) * 6 + 1];
                cm.m2 = (SByte)reportData[(cm.channelnum - 1) * 6 + 2];
                cm.m3 = (SByte)reportData[(cm.channelnum - 1) * 6 + 3];
                cm.m4 = (SByte)reportData[(cm.channelnum - 1) * 6 + 4];
                cm.m5 = (SByte)reportData[(cm.channelnum - 1) * 6 + 5];
                cm.m6 = (SByte)reportData[(cm.channelnum - 1) * 6 + 6];
                return cm;
            }
            set
            {
                channelmix cm = (channelmix)value;
                cm.channelnum = 5;
                reportData[(cm.channelnum - 1) * 6 + 1] = (byte)(SByte)cm.m1;
                reportData[(cm.channelnum - 1) * 6 + 2] = (byte)(SByte)cm.m2;
                reportData[(cm.channelnum - 1) * 6 + 3] = (byte)(SByte)cm.m3;
                reportData[(cm.channelnum - 1) * 6 + 4] = (byte)(SByte)cm.m4;
                reportData[(cm.channelnum - 1) * 6 + 5] = (byte)(SByte)cm.m5;
                reportData[(cm.channelnum - 1) * 6 + 6] = (byte)(SByte)cm.m6;
            }
        }
        /// <summary>
        /// Channel 6 uses reportData[31] to [36], the highest index on this page, so reportData
        /// needs at least 37 bytes for these properties.
        /// </summary>
        [LocalizedCategory("_pp_mixers_category_mixing")]
        [LocalizedDescription("_pp_mixers_channel_x_description")]
        [PropertyOrder(6)]
        [LocalizedDisplayName("_pp_mixers_channel6_name")]
        [Editor(typeof(MixersEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public channelmix ch6
        {
            get
            {
                channelmix cm = new channelmix();
                cm.channelnum = 6;
                cm.m1 = (SByte)reportData[(cm.channelnum - 1) * 6 + 1];
                cm.m2 = (SByte)reportData[(cm.channelnum - 1) * 6 + 2];
                cm.m3 = (SByte)reportData[(cm.channelnum - 1) * 6 + 3];
                cm.m4 = (SByte)reportData[(cm.channelnum - 1) * 6 + 4];
                cm.m5 = (SByte)reportData[(cm.channelnum - 1) * 6 + 5];
                cm.m6 = (SByte)reportData[(cm.channelnum - 1) * 6 + 6];
                return cm;
            }
            set
            {
                channelmix cm = (channelmix)value;
                cm.channelnum = 6;
                reportData[(cm.channelnum - 1) * 6 + 1] = (byte)(SByte)cm.m1;
                reportData[(cm.channelnum - 1) * 6 + 2] = (byte)(SByte)cm.m2;
                reportData[(cm.channelnum - 1) * 6 + 3] = (byte)(SByte)cm.m3;
                reportData[(cm.channelnum - 1) * 6 + 4] = (byte)(SByte)cm.m4;
                reportData[(cm.channelnum - 1) * 6 + 5] = (byte)(SByte)cm.m5;
                reportData[(cm.channelnum - 1) * 6 + 6] = (byte)(SByte)cm.m6;
            }
        }
       

        /// <summary>
        /// Writes an identity mix to all six blocks through the setters: channel N gets 100 on its
        /// own position and 0 elsewhere. It then sets the base settingsObtained flag. Reusing cm
        /// works because SetDefault rewrites all six fields and each setter receives its own copy
        /// of the struct.
        /// </summary>
        public override void UseDefaults()
        {
            channelmix cm = new channelmix();
            cm.SetDefault(1); this.ch1 = cm;
            cm.SetDefault(2); this.ch2 = cm;
            cm.SetDefault(3); this.ch3 = cm;
            cm.SetDefault(4); this.ch4 = cm;
            cm.SetDefault(5); this.ch5 = cm;
            cm.SetDefault(6); this.ch6 = cm;
            base.settingsObtained = true;
        }

    }
    
}
