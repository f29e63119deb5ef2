/*
 * Monitors an autopilot's RC receiver channels and calibrates how six of them map onto throttle,
 * roll and pitch. DoMath decodes two report layouts, chosen by reportData[1], into raw, smoothed,
 * range and output values for each channel, plus the autopilot's state flags. GetScale and GetText
 * then show that shared state as eleven gauges and a text summary. StartCalibration sets
 * calibration_active, which makes DoMath stop taking ranges from the device and widen them from
 * live readings, and it walks the user through stick positions to capture vectors for each
 * channel. CompleteCalibration then packs those vectors into reportData and clears the flag, so
 * the two calls must run in that order.
 */
using System;
using autopilot_control_panel._settings_pages;
using autopilot_control_panel._settings_pages._monitoring_pages;

namespace autopilot_control_panel
{
    /// <summary>
    /// Holds the state that DoMath fills from reportData and that the display and calibration
    /// methods read; calibration_active and reportData are inherited members.
    /// </summary>
    public class cp_ppm_vectors : _base_autopilot_monitoring_page
    {

        /// <summary>
        /// Stick positions that StartCalibration captures for channels 1 to 6. The min array holds
        /// the reading at the first prompted position and the max array holds the second. A channel
        /// not recognised as moving with that control gets its midpoint in both arrays, so its
        /// difference is zero.
        /// </summary>
        short[] ppm_vector_throttle_min = new short[6], ppm_vector_throttle_max = new short[6],
                ppm_vector_roll_min = new short[6], ppm_vector_roll_max = new short[6],
                ppm_vector_pitch_min = new short[6], ppm_vector_pitch_max = new short[6];


        /// <summary>
        /// Set from the report whose selector byte is nonzero; signal_lost is true only when its
        /// byte equals exactly 1.
        /// </summary>
        bool signal_lost;
        /// <summary>
        /// Raw position and command codes for the first control channel. GetText knows positions 0
        /// to 4 and commands 0 to 7, and prints nothing for any other code.
        /// </summary>
        byte control_channel_position, control_channel_action;
        /// <summary>
        /// Second control channel codes; GetText knows only positions 0 to 2 and commands 0 to 2
        /// here.
        /// </summary>
        byte control_channel_position2, control_channel_action2;
        /// <summary>
        /// Signed values read from one byte each, so they span -128 to 127; the gauges and GetText
        /// use a -100 to 100 scale for them.
        /// </summary>
        float decoded_throttle, decoded_roll, decoded_pitch;
        /// <summary>
        /// Eight channels: the raw reading, the device-reported midpoint, and the range, which
        /// DoMath widens itself while calibration is active.
        /// </summary>
        short[] ppm_current = new short[8], ppm_mid = new short[8], ppm_min = new short[8], ppm_max = new short[8];
        /// <summary>
        /// Bit fields that GetText decodes: flags in the eight bits of ap_state, active reasons in
        /// bits 0 to 9 and inactive reasons in bits 0 to 3.
        /// </summary>
        byte ap_state = 0;
        short ap_active_reasons = 0;
        short ap_inactive_reasons = 0;
        /// <summary>
        /// Zero-based screen index; GetText shows it one higher.
        /// </summary>
        byte ap_active_tb_screen = 0;
        
        /// <summary>
        /// Second range for each channel, taken from the nonzero-selector report and drawn as the
        /// gauge's soft limits.
        /// </summary>
        short[] ppm_rcloss_toggle_min = new short[8];
        short[] ppm_rcloss_toggle_max = new short[8];

        public cp_ppm_vectors(string name, byte dataId, byte endCalibrationReportId) :
            base(name, dataId, endCalibrationReportId) 
        { }

        /// <summary>
        /// Eight channel gauges followed by three gauges for throttle, roll and pitch; GetScale
        /// handles indices 0 to 10, which must match this count.
        /// </summary>
        public override int GetScalesCount()
        {
            return 11;
        }
        /// <summary>
        /// Running average of ppm_current; each report moves it halfway to the new reading.
        /// </summary>
        short[] ppm_smoothed = new short[8];
        /// <summary>
        /// Output values for channels 1 to 6 from the zero-selector report; channels 7 and 8 have
        /// none.
        /// </summary>
        short[] ppm_out = new short[6];

        bool[] ppm_inverted = new bool[8]; 
        /// <summary>
        /// Fills gauge sn from the fields DoMath last stored; it never reads reportData itself.
        /// </summary>
        public override void GetScale(int sn, ref Scale sc)
        {
            sc.SetType(scale_type_enum.scale_ppm);

            if (sn < 8)
            {

                // One gauge draws three values: raw, smoothed and output. The -10000 used as
                // value3 for channels 7 and 8 lies outside the 1500 to 4500 limits set below.
                sc.SetValue(ppm_current[sn]);
                sc.SetValue2((float)(ppm_smoothed[sn]));
                if (sn < 6)
                    sc.SetValue3((float)(ppm_out[sn]));
                else
                    sc.SetValue3(-10000.0f);
                sc.SetMidpoint(ppm_mid[sn]);
                // The second drawing flag is cleared while calibrating, when ppm_min and ppm_max
                // hold the locally widened envelope rather than device values.
                if (!calibration_active)
                    sc.SetMinmaxDrawing(true, true);
                else
                    sc.SetMinmaxDrawing(true, false);
                sc.SetLimits(1500.0f, 4500.0f);
                sc.SetHardMinmax(ppm_min[sn], ppm_max[sn]);
                sc.SetSoftMinmax(ppm_rcloss_toggle_min[sn], ppm_rcloss_toggle_max[sn]);
                // Channels sit a tenth apart, from 0.0 to 0.7, which leaves 0.85 to 1.0 for the
                // three decoded gauges.
                sc.SetPosition(0.0f + (float)sn * (1.0f / 10.0f));
                sc.SetNameString((sn + 1).ToString());
                sc.SetMinString("");
                sc.SetMaxString("");
                // Channels 7 and 8 are labelled C1 and C2; this overwrites the numeric name set
                // above.
                if (sn == 6) 
                    sc.SetNameString("C1");

                if (sn == 7)
                    sc.SetNameString("C2");
                    
            }

            // The decoded gauges switch to the simple type after the ppm type was set at the top,
            // and use a -100 to 100 range.
            if (sn == 8)
            { 
                sc.SetNameString("T");
                sc.SetPosition(0.85f);
                sc.SetLimits(-100, 100);
                sc.SetValue((float)decoded_throttle);
                sc.SetType(scale_type_enum.scale_simple);

            }
            if (sn == 9)
            {
                sc.SetNameString("R");
                sc.SetPosition(0.925f);
                sc.SetLimits(-100, 100);
                sc.SetValue((float)decoded_roll);
                sc.SetType(scale_type_enum.scale_simple);
            }
            if (sn == 10)
            {
                sc.SetNameString("P");
                sc.SetPosition(1.0f);
                sc.SetLimits(-100, 100);
                sc.SetValue((float)decoded_pitch);
                sc.SetType(scale_type_enum.scale_simple);
            }
                
        }

        /// <summary>
        /// Builds a multi-line status text from the same fields the gauges use.
        /// </summary>
        public override string GetText()
        {
            string picon = "";
            int i;
            // Throttle is moved from -100..100 to 0..100: -100 gives 0%, 0 gives 50% and 100 gives
            // 100%. Roll and pitch print their signed values unchanged.
            picon = cp_ppm_strings.RCLevelThrottle + ": " + ((float)(decoded_throttle + 100.0f) / 2.0f).ToString() + "%";
            picon += ", " + cp_ppm_strings.RCLevelRoll + ": " + decoded_roll.ToString() + "%";
            picon += ", " + cp_ppm_strings.RCLevelPitch + ": " + decoded_pitch.ToString() + "%";
            picon += "\r\n" + cp_ppm_strings.PPMValuesTitle + ":";
            // Puts two channels on each line, because a line break goes before each even index.
            // Each entry lists current, smoothed, min, mid, max and output, halved with integer
            // division, so 3001 shows as 1500.
            for (i = 0; i < 8; i++)
            {
                if (i % 2 == 0)
                    picon += "\r\n";
                picon += "  " + (i + 1).ToString() + ": "; 
                picon += (this.ppm_current[i] / 2).ToString();
                picon += " / " + (this.ppm_smoothed[i] / 2).ToString();
                picon += " / " + (this.ppm_min[i] / 2).ToString();
                picon += " / " + (this.ppm_mid[i] / 2).ToString();
                picon += " / " + (this.ppm_max[i] / 2).ToString();
                // Channels 7 and 8 have no output value, so a dash placeholder keeps the column
                // count.
                if (i < 6)
                    picon += " / " + (this.ppm_out[i] / 2).ToString();
                else
                    picon += " / ----- ";

            }
            picon += "\r\n" + cp_ppm_strings.RCSignalStateTitle + ": ";
            if (signal_lost)
                picon += cp_ppm_strings.RCSignalStateLost;
            else
                picon += cp_ppm_strings.RCSignalStateOK;
            picon += "\r\n" + cp_ppm_strings.RCControlChannel1Title + ": ";
            // The position and command tests are separate ifs on one code each. An unknown code
            // adds no text, and the command text follows the position's trailing comma.
            if (control_channel_position == 0)
                picon += cp_ppm_strings.RCChannelPositionMin + ", ";
            if (control_channel_position == 1)
                picon += cp_ppm_strings.RCChannelPositionBelowMed + ", ";
            if (control_channel_position == 2)
                picon += cp_ppm_strings.RCChannelPositionMed + ", ";
            if (control_channel_position == 3)
                picon += cp_ppm_strings.RCChannelPositionAboveMed + ", ";
            if (control_channel_position == 4)
                picon += cp_ppm_strings.RCChannelPositionMax + ", ";

            if (control_channel_action == 0)
                picon += cp_ppm_strings.RCControlChannelCommandNoCommand;
            if (control_channel_action == 1)
                picon += cp_ppm_strings.RCControlChannelCommandOSDScreenSwitch;
            if (control_channel_action == 2)
                picon += cp_ppm_strings.RCControlChannelCommandEngageAssist;
            if (control_channel_action == 3)
                picon += cp_ppm_strings.RCControlChannelCommandEngageRTH;
            if (control_channel_action == 4)
                picon += cp_ppm_strings.RCControlChannelCommandForceManual;
            if (control_channel_action == 5)
                picon += cp_ppm_strings.RCControlChannelCommandEngageCC;
            if (control_channel_action == 6)
                picon += cp_ppm_strings.RCControlChannelCommandEngageWPFlight;
            if (control_channel_action == 7)
                picon += cp_ppm_strings.RCControlChannelCommandWaypointSwitch;
            picon += "\r\n" + cp_ppm_strings.RCControlChannel2Title + ": ";
            // The second control channel has only three positions, so code 1 means the middle
            // here, while on the first channel it means below the middle.
            if (control_channel_position2 == 0)
                picon += cp_ppm_strings.RCChannelPositionMin + ", ";
            if (control_channel_position2 == 1)
                picon += cp_ppm_strings.RCChannelPositionMed + ", ";
            if (control_channel_position2 == 2)
                picon += cp_ppm_strings.RCChannelPositionMax + ", ";
            
            if (control_channel_action2 == 0)
                picon += cp_ppm_strings.RCControlChannelCommandNoCommand;
            if (control_channel_action2 == 1)
                picon += cp_ppm_strings.RCControlChannelCommandOSDScreenSwitch;
            if (control_channel_action2 == 2)
                picon += cp_ppm_strings.RCControlChannelCommandWaypointSwitch;

            picon += "\r\n\r\n----------------------------------------------------------";
            picon += "\r\n" + cp_ppm_strings.SAutopilotState + ":";
            picon += "\r\n----------------------------------------------------------";
            // Each flag is one bit of ap_state, shifted down and masked. The lines are not printed
            // in bit order; for example, bit 6 (SCCEngaged) is printed right after bit 1.
            picon += "\r\n - " + cp_ppm_strings.SRCLost + ": " + ((((this.ap_state >> 0) & 0x01) > 0) ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            picon += "\r\n - " + cp_ppm_strings.SAssistEngaged + ": " + ((((this.ap_state >> 1) & 0x01) > 0) ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            picon += "\r\n - " + cp_ppm_strings.SCCEngaged + ": " + ((((this.ap_state >> 6) & 0x01) > 0) ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            picon += "\r\n - " + cp_ppm_strings.SRTHEngaged + ": " + ((((this.ap_state >> 2) & 0x01) > 0) ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            picon += "\r\n - " + cp_ppm_strings.SWPEngaged + ": " + ((((this.ap_state >> 7) & 0x01) > 0) ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            picon += "\r\n - " + cp_ppm_strings.SThrottleForced + ": " + ((((this.ap_state >> 3) & 0x01) > 0) ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            picon += "\r\n - " + cp_ppm_strings.SEmergencyLandingEngaged + ": " + ((((this.ap_state >> 4) & 0x01) > 0) ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            picon += "\r\n - " + cp_ppm_strings.SGPSLost + ": " + ((((this.ap_state >> 5) & 0x01) > 0) ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            // The zero-based index is shown one higher, so 0 prints as 1.
            picon += "\r\n - " + cp_ppm_strings.SCurrentOSDScreen + ": " + ((int)(this.ap_active_tb_screen + 1)).ToString();

            picon += "\r\n" + cp_ppm_strings.SRTHOnConditionsActive + ":";
            // Ten reason bits, 0 to 9, come from the 16-bit ap_active_reasons; bits 10 to 15 are
            // not shown.
            picon += "\r\n - " + cp_ppm_strings.SAltLowOnDistHigh + ": " + ((((this.ap_active_reasons >> 0) & 0x01) > 0) ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            picon += "\r\n - " + cp_ppm_strings.SDistHigh + ": " + ((((this.ap_active_reasons >> 1) & 0x01) > 0) ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            picon += "\r\n - " + cp_ppm_strings.SAltHigh + ": " +  ((((this.ap_active_reasons >> 2) & 0x01) > 0) ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            picon += "\r\n - " + cp_ppm_strings.SVoltage1Low + ": " + ((((this.ap_active_reasons >> 3) & 0x01) > 0) ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            picon += "\r\n - " + cp_ppm_strings.SVoltage2Low + ": " + ((((this.ap_active_reasons >> 4) & 0x01) > 0) ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            picon += "\r\n - " + cp_ppm_strings.SVoltage3Low + ": " + ((((this.ap_active_reasons >> 5) & 0x01) > 0) ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            picon += "\r\n - " + cp_ppm_strings.SMahHigh + ": " + ((((this.ap_active_reasons >> 6) & 0x01) > 0) ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            picon += "\r\n - " + cp_ppm_strings.STimeHigh + ": " + ((((this.ap_active_reasons >> 7) & 0x01) > 0) ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            picon += "\r\n - " + cp_ppm_strings.SRCSignalLoss + ": " + ((((this.ap_active_reasons >> 8) & 0x01) > 0) ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);

            picon += "\r\n - " + cp_ppm_strings.SForcedRTHOn + ": " + ((((this.ap_active_reasons >> 9) & 0x01) > 0) ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);

            picon += "\r\n" + cp_ppm_strings.SRTHOffConditionsActive + ":";
            // Only bits 0 to 3 of ap_inactive_reasons are shown.
            picon += "\r\n - " + cp_ppm_strings.SDistanceLow + ": " + ((((this.ap_inactive_reasons >> 0) & 0x01) > 0) ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            picon += "\r\n - " + cp_ppm_strings.SRTHActiveTimeHigh + ": " + ((((this.ap_inactive_reasons >> 1) & 0x01) > 0) ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            picon += "\r\n - " + cp_ppm_strings.SRCReturned + ": " + ((((this.ap_inactive_reasons >> 2) & 0x01) > 0) ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            picon += "\r\n - " + cp_ppm_strings.SForcedRTHOff + ": " + ((((this.ap_inactive_reasons >> 3) & 0x01) > 0) ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);

            return picon;
        }

        /// <summary>
        /// Decodes the current reportData. reportData[1] selects one of two layouts, and each call
        /// refreshes only that layout's fields, so both layouts must arrive before every field is
        /// current. Every 16-bit value is little-endian: the low byte first, then the high byte
        /// times 256.
        /// </summary>
        public override void DoMath()
        {
            int i;
            if (reportData[1] == 0)
            {
                for (i = 0; i < 8; i++)
                {
                    // Channels occupy bytes 2 to 17 in pairs. For example, bytes 184 and 11 give
                    // 184 + 11*256 = 3000.
                    this.ppm_current[i] = (short)(reportData[i * 2 + 2] + reportData[i * 2 + 3] * 256);
                    // Averages the previous smoothed value with the new reading, using integer
                    // division. For example, 2000 and 3000 give 2500, and 2750 if 3000 repeats.
                    // The array starts at zero, so the first values lag behind the input.
                    this.ppm_smoothed[i] = (short)((this.ppm_smoothed[i] + this.ppm_current[i]) / 2);

                }



                // While calibrating, the device's min and mid are not copied, so the local
                // envelope built at the end of this method is not overwritten.
                if (!this.calibration_active)
                {

                    for (i = 0; i < 8; i++)
                    {
                        // Min sits at bytes 18 to 33 and mid at bytes 34 to 49, in the same
                        // little-endian pairs.
                        this.ppm_min[i] = (short)(reportData[i * 2 + 2 + 16] + reportData[i * 2 + 3 + 16] * 256);
                        this.ppm_mid[i] = (short)(reportData[i * 2 + 2 + 32] + reportData[i * 2 + 3 + 32] * 256);

                    }
                }
                for (i = 0; i < 6; i++)
                {
                    // Outputs for six channels sit at bytes 50 to 61 and are read in both
                    // calibration states.
                    this.ppm_out[i] = (short)(reportData[i * 2 + 2 + 48] + reportData[i * 2 + 3 + 48] * 256);

                }
            }
            else
            {
                // In the second layout, max and the two rcloss toggle arrays sit at the same
                // offsets as current, min and mid in the first. They are skipped while calibrating
                // for the same reason.
                if (!calibration_active)  for (i = 0; i < 8; i++)
                    {
                        this.ppm_max[i] = (short)(reportData[i * 2 + 2] + reportData[i * 2 + 3] * 256);
                        this.ppm_rcloss_toggle_min[i] = (short)(reportData[i * 2 + 2 + 16] + reportData[i * 2 + 3 + 16] * 256);
                        this.ppm_rcloss_toggle_max[i] = (short)(reportData[i * 2 + 2 + 32] + reportData[i * 2 + 3 + 32] * 256);
                    }
                // Autopilot state follows as single bytes from byte 50, except the two 16-bit
                // reason masks at bytes 51-52 and 53-54.
                this.ap_state = reportData[50];
                this.ap_active_reasons = (short)(reportData[51] + reportData[52] * 256);
                this.ap_inactive_reasons = (short)(reportData[53] + reportData[54] * 256);
                this.ap_active_tb_screen = reportData[55];
                this.control_channel_position = reportData[56];
                this.control_channel_action = reportData[57];
                this.signal_lost = ((reportData[58] == (byte)(1)) ? true : false);
                // The cast through sbyte keeps the sign, so byte 246 becomes -10.
                this.decoded_throttle = (float)((sbyte)reportData[59]);
                this.decoded_roll = (float)((sbyte)reportData[60]);
                this.decoded_pitch = (float)((sbyte)reportData[61]);
                this.control_channel_position2 = reportData[62];
                this.control_channel_action2 = reportData[63];
            }
            // While calibrating, each channel's min and max are widened to include the smoothed
            // reading. They start from the last values the device sent, so the range can only grow
            // until calibration ends.
            if (calibration_active)
            { 
                for (i = 0; i < 8; i++)
                {
                    if (ppm_smoothed[i] < ppm_min[i])
                        ppm_min[i] = ppm_smoothed[i];
                    if (ppm_smoothed[i] > ppm_max[i])
                        ppm_max[i] = ppm_smoothed[i];

                }
            }
        }

        /// <summary>
        /// Guides the user through six stick positions with modal message boxes. It samples
        /// ppm_smoothed for channels 1 to 6 each time a box closes, then decides which channels
        /// respond to throttle, roll and pitch. It leaves calibration_active set;
        /// CompleteCalibration clears it.
        /// </summary>
        public override void StartCalibration()
        {
            int i;
            // Marks the throttle channels so that roll and pitch detection can skip them.
            int[] throttle_detected_channels = new int[6];
            // Set first so that DoMath widens ppm_min and ppm_max from live readings; the
            // detection thresholds below use those widened ranges.
            calibration_active = true;
            System.Windows.Forms.MessageBox.Show(
                                    cp_ppm_strings.MBWarningThrottle,
                                    _base_autopilot_property_page_strings.WarningTitle,
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Exclamation,
                                    System.Windows.Forms.MessageBoxDefaultButton.Button1);

            System.Windows.Forms.MessageBox.Show(
                                    cp_ppm_strings.MBSetThrottleToMin,
                                    cp_ppm_strings.MBCommandsCalibrationTitle,
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk,
                                    System.Windows.Forms.MessageBoxDefaultButton.Button1);
            // The sample is taken after the box is closed, so the stick must still be at the
            // prompted position at that moment.
            for (i = 0; i < 6; i++)
            {
                ppm_vector_throttle_min[i] = (short)(ppm_smoothed[i]);
            }

            System.Windows.Forms.MessageBox.Show(
                                    cp_ppm_strings.MBSetThrottleToMax,
                                    cp_ppm_strings.MBCommandsCalibrationTitle,
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk,
                                    System.Windows.Forms.MessageBoxDefaultButton.Button1);
            for (i = 0; i < 6; i++)
            {
                ppm_vector_throttle_max[i] = (short)(ppm_smoothed[i]);
            }
            string str = "";
            for (i = 0; i < 6; i++)
            {
                // A channel counts as throttle when its two samples differ by more than a third of
                // its range. For example, min 2000 and max 4000 give a threshold of 666 by integer
                // division, and samples of 2100 and 3900 differ by 1800 and pass. A channel that
                // fails gets its midpoint as both samples.
                if (Math.Abs(ppm_vector_throttle_max[i] - ppm_vector_throttle_min[i]) > (ppm_max[i] - ppm_min[i]) / 3)
                {
                    throttle_detected_channels[i] = 1;
                    // Detected channels are listed one-based in the message.
                    str += " " + (i + 1).ToString();
                }
                else
                {
                    ppm_vector_throttle_max[i] = ppm_mid[i];
                    ppm_vector_throttle_min[i] = ppm_mid[i];
                    throttle_detected_channels[i] = 0;
                }
            }

            System.Windows.Forms.MessageBox.Show(
                                    cp_ppm_strings.MBThrottleDetectedAtChannelNo + ": " + str,
                                    cp_ppm_strings.MBCommandsCalibrationTitle,
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk,
                                    System.Windows.Forms.MessageBoxDefaultButton.Button1);


            System.Windows.Forms.MessageBox.Show(
                                    cp_ppm_strings.MBSetRollToRight,
                                    cp_ppm_strings.MBCommandsCalibrationTitle,
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk,
                                    System.Windows.Forms.MessageBoxDefaultButton.Button1);
            for (i = 0; i < 6; i++)
            {
                // The roll sample taken at the right position goes into the min array and the one
                // at the left goes into max; the packed order follows the arrays.
                ppm_vector_roll_min[i] = (short)(ppm_smoothed[i]);
            }

            System.Windows.Forms.MessageBox.Show(
                                    cp_ppm_strings.MBSetRollToLeft,
                                    cp_ppm_strings.MBCommandsCalibrationTitle,
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk,
                                    System.Windows.Forms.MessageBoxDefaultButton.Button1);
            for (i = 0; i < 6; i++)
            {
                ppm_vector_roll_max[i] = (short)(ppm_smoothed[i]);
            }
            str = "";
            for (i = 0; i < 6; i++)
            {
                // Roll uses the same threshold but never claims a channel already taken by
                // throttle. A channel can still pass for both roll and pitch, since neither check
                // excludes the other.
                if (Math.Abs(ppm_vector_roll_max[i] - ppm_vector_roll_min[i]) > (ppm_max[i] - ppm_min[i]) / 3 && throttle_detected_channels[i] != 1)
                {
                    str += " " + (i + 1).ToString();
                }
                else
                {
                    ppm_vector_roll_max[i] = ppm_mid[i];
                    ppm_vector_roll_min[i] = ppm_mid[i];
                }
            }

            System.Windows.Forms.MessageBox.Show(
                                    cp_ppm_strings.MBRollDetectedAtChannelNo + ": " + str,
                                    cp_ppm_strings.MBCommandsCalibrationTitle,
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk,
                                    System.Windows.Forms.MessageBoxDefaultButton.Button1);


            System.Windows.Forms.MessageBox.Show(
                                    cp_ppm_strings.MBSetPitchToDown,
                                    cp_ppm_strings.MBCommandsCalibrationTitle,
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk,
                                    System.Windows.Forms.MessageBoxDefaultButton.Button1);
            for (i = 0; i < 6; i++)
            {
                // The down position is stored as pitch min and the up position as pitch max.
                ppm_vector_pitch_min[i] = (short)(ppm_smoothed[i]);
            }

            System.Windows.Forms.MessageBox.Show(
                                    cp_ppm_strings.MBSetPitchToUp,
                                    cp_ppm_strings.MBCommandsCalibrationTitle,
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk,
                                    System.Windows.Forms.MessageBoxDefaultButton.Button1);
            for (i = 0; i < 6; i++)
            {
                ppm_vector_pitch_max[i] = (short)(ppm_smoothed[i]);
            }

            str = "";
            for (i = 0; i < 6; i++)
            {
                // Same rule as roll: a third of the range, with throttle channels excluded.
                if (Math.Abs(ppm_vector_pitch_max[i] - ppm_vector_pitch_min[i]) > (ppm_max[i] - ppm_min[i]) / 3 && throttle_detected_channels[i] != 1)
                {
                    str += " " + (i + 1).ToString();
                }
                else
                {
                    ppm_vector_pitch_max[i] = ppm_mid[i];
                    ppm_vector_pitch_min[i] = ppm_mid[i];
                }
            }
            System.Windows.Forms.MessageBox.Show(
                                    cp_ppm_strings.MBPitchDetectedAtChannelNo + ": " + str,
                                    cp_ppm_strings.MBCommandsCalibrationTitle,
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk,
                                    System.Windows.Forms.MessageBoxDefaultButton.Button1);
            // This box only reports completion; CompleteCalibration writes the vectors out.
            System.Windows.Forms.MessageBox.Show(
                    cp_ppm_strings.MBVectorCalibrationComplete,
                                    cp_ppm_strings.MBCommandsCalibrationTitle,
                                    System.Windows.Forms.MessageBoxButtons.OK,
                                    System.Windows.Forms.MessageBoxIcon.Asterisk,
                                    System.Windows.Forms.MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Packs the six calibration vectors, 36 values in all, into twelve 32-bit words of three
        /// 10-bit fields each. It writes them to bytes 1 to 48 of reportData and then ends
        /// calibration. The word order is roll min, roll max, pitch min, pitch max, throttle min
        /// and throttle max, two words each.
        /// </summary>
        public override void CompleteCalibration()
        {
            int i, offset;
            UInt32[] reportData4bytes = new UInt32[12];
            // Each word must start at zero, because values are added into its low bits and then
            // shifted up.
            for (i = 0; i < 12; i++)
            {
                reportData4bytes[i] = 0x00;
            }
            for (i = 0; i < 6; i++)
            {
                // Values outside 1000 to 5000 are replaced by 3000 in the field itself. This keeps
                // (v - 1000) / 4 within 0 to 1000, which fits in 10 bits; for example, 3000
                // encodes as 500 and 5000 as 1000.
                if (ppm_vector_roll_min[i] < 1000) ppm_vector_roll_min[i] = 3000;
                if (ppm_vector_roll_min[i] > 5000) ppm_vector_roll_min[i] = 3000;
                // Channels 1-3 fill word 0 and channels 4-6 fill word 1. The word shifts left by
                // 10 after the first and second value, so channel 1 ends in bits 20-29, channel 2
                // in bits 10-19 and channel 3 in bits 0-9. For example, 3000, 2000 and 4000 encode
                // as 500, 250 and 750, giving a word of 500*1048576 + 250*1024 + 750.
                reportData4bytes[i / 3] += (UInt32)((ppm_vector_roll_min[i] - 1000) / 4);
                if (i % 3 < 2)
                    reportData4bytes[i / 3] <<= 10;

            }
            // Each later vector advances the word index by two, through an offset of six values.
            offset = 6;
            for (i = 0; i < 6; i++)
            {
                if (ppm_vector_roll_max[i] < 1000) ppm_vector_roll_max[i] = 3000;
                if (ppm_vector_roll_max[i] > 5000) ppm_vector_roll_max[i] = 3000;
                reportData4bytes[(i + offset) / 3] += (UInt32)((ppm_vector_roll_max[i] - 1000) / 4);
                if (i % 3 < 2)
                    reportData4bytes[(i + offset) / 3] <<= 10;

            }
            offset = 12;
            for (i = 0; i < 6; i++)
            {
                if (ppm_vector_pitch_min[i] < 1000) ppm_vector_pitch_min[i] = 3000;
                if (ppm_vector_pitch_min[i] > 5000) ppm_vector_pitch_min[i] = 3000;
                reportData4bytes[(i + offset) / 3] += (UInt32)((ppm_vector_pitch_min[i] - 1000) / 4);
                if (i % 3 < 2)
                    reportData4bytes[(i + offset) / 3] <<= 10;

            }
            offset = 18;
            for (i = 0; i < 6; i++)
            {
                if (ppm_vector_pitch_max[i] < 1000) ppm_vector_pitch_max[i] = 3000;
                if (ppm_vector_pitch_max[i] > 5000) ppm_vector_pitch_max[i] = 3000;
                reportData4bytes[(i + offset) / 3] += (UInt32)((ppm_vector_pitch_max[i] - 1000) / 4);
                if (i % 3 < 2)
                    reportData4bytes[(i + offset) / 3] <<= 10;
            }
            offset = 24;
            for (i = 0; i < 6; i++)
            {
                if (ppm_vector_throttle_min[i] < 1000) ppm_vector_throttle_min[i] = 3000;
                if (ppm_vector_throttle_min[i] > 5000) ppm_vector_throttle_min[i] = 3000;
                reportData4bytes[(i + offset) / 3] += (UInt32)((ppm_vector_throttle_min[i] - 1000) / 4);
                if (i % 3 < 2)
                    reportData4bytes[(i + offset) / 3] <<= 10;

            }
            offset = 30;
            for (i = 0; i < 6; i++)
            {
                if (ppm_vector_throttle_max[i] < 1000) ppm_vector_throttle_max[i] = 3000;
                if (ppm_vector_throttle_max[i] > 5000) ppm_vector_throttle_max[i] = 3000;
                reportData4bytes[(i + offset) / 3] += (UInt32)((ppm_vector_throttle_max[i] - 1000) / 4);
                if (i % 3 < 2)
                    reportData4bytes[(i + offset) / 3] <<= 10;
            }
            // Each word is written little-endian from byte 1, so word 0 goes to bytes 1-4 and word
            // 11 to bytes 45-48.
            for (i = 0; i < 12; i++)
            {
                reportData[i * 4 + 1] = (byte)((reportData4bytes[i] % 256));
                reportData[i * 4 + 1 + 1] = (byte)((reportData4bytes[i] % 65536) / 256);
                reportData[i * 4 + 1 + 2] = (byte)((reportData4bytes[i] % 16777216) / 65536);
                reportData[i * 4 + 1 + 3] = (byte)((reportData4bytes[i] / 16777216));
            }
            // Clearing the flag lets DoMath take min, mid, max and the rcloss ranges from the
            // device again.
            calibration_active = false;
        }
    }
}
