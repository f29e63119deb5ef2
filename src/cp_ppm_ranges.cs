/*
 * Decodes monitoring reports for eight PPM receiver channels, shows them as bar scales and a text
 * summary, and runs a range calibration. DoMath reads reportData. When byte 1 is zero, it takes
 * current readings, min, mid and six output values. Otherwise it takes max, the rc-loss toggle
 * bounds, autopilot state flags, control channel states and decoded stick levels. GetScale and
 * GetText only read the fields DoMath fills. StartCalibration sets calibration_active and seeds
 * all bounds from the smoothed values. While the flag is set, DoMath stops loading bounds from
 * reports and widens min and max itself. CompleteCalibration packs min, mid and max into
 * reportData and clears the flag.
 */
using System.Windows.Forms;
using autopilot_control_panel._settings_pages;
using autopilot_control_panel._settings_pages._monitoring_pages;


namespace autopilot_control_panel
{
    public class cp_ppm_ranges : _base_autopilot_monitoring_page
    {
        /// <summary>
        /// Running average in raw units: each report halves the sum of the old value and the new
        /// current one. For example, 3000 and 3400 give 3200; integer division drops odd halves.
        /// </summary>
        short[] ppm_smoothed = new short[8];
        /// <summary>
        /// Raw per-channel readings taken from the reports whose byte 1 is zero, rebuilt from two
        /// bytes with the low byte first.
        /// </summary>
        short[] ppm_current = new short[8];
        /// <summary>
        /// Mid, min and max are loaded from reports only while calibration is off; during
        /// calibration they hold locally collected values.
        /// </summary>
        short[] ppm_mid = new short[8];
        short[] ppm_min = new short[8];
        short[] ppm_max = new short[8];

        /// <summary>
        /// Bounds passed to GetScale as soft min and max; loaded from the reports whose byte 1 is
        /// non-zero.
        /// </summary>
        short[] ppm_rcloss_toggle_min = new short[8];
        short[] ppm_rcloss_toggle_max = new short[8];

        /// <summary>
        /// Only six output values exist, so channels 7 and 8 show a placeholder in both the scales
        /// and the text.
        /// </summary>
        short[] ppm_out = new short[6];

        bool signal_lost;

        /// <summary>
        /// GetText names codes 0 to 4 for the first control channel; any other code prints no
        /// position text.
        /// </summary>
        byte control_channel_position;
        byte control_channel_action;

        byte control_channel_position2;
        byte control_channel_action2;

        /// <summary>
        /// Filled from signed bytes, so each holds a whole number between -128 and 127.
        /// </summary>
        float decoded_throttle;
        float decoded_roll;
        float decoded_pitch;

        /// <summary>
        /// Bit flags tested one by one in GetText; bits with no test there are never shown.
        /// </summary>
        byte ap_state;
        short ap_active_reasons;
        short ap_inactive_reasons;
        byte ap_active_tb_screen;


        public cp_ppm_ranges(string name, byte dataId, byte endCalibrationReportId) : base(name, dataId, endCalibrationReportId) { }

        /// <summary>
        /// Eight channel bars plus throttle, roll and pitch, so GetScale must answer indexes 0 to
        /// 10.
        /// </summary>
        public override int GetScalesCount()
        {
            return 11;
        }

        public override void GetScale(int sn, ref Scale sc)
        {
            // Set first as the default for the channel bars; indexes 8 to 10 replace it with the
            // simple type.
            sc.SetType(scale_type_enum.scale_ppm);

            if (sn < 8)
            {
                sc.SetValue(ppm_current[sn]);
                sc.SetValue2(ppm_smoothed[sn]);
                // Channels 7 and 8 have no output value, so -10000 is passed in its place.
                if (sn < 6)
                {
                    sc.SetValue3(ppm_out[sn]);
                }
                else
                {
                    sc.SetValue3(-10000);
                }

                sc.SetMidpoint(ppm_mid[sn]);
                if (calibration_active == false)
                {
                    sc.SetMinmaxDrawing(true, true);
                }
                else
                {
                    sc.SetMinmaxDrawing(true, false);
                }
                // Limits are in raw units. GetText prints raw values halved, so raw 3000 shows as
                // 1500.
                sc.SetLimits((short)(1500), (short)(4500));
                sc.SetHardMinmax(ppm_min[sn], ppm_max[sn]);
                sc.SetSoftMinmax(ppm_rcloss_toggle_min[sn], ppm_rcloss_toggle_max[sn]);
                // Bars are spaced 0.1 apart, so channel 1 sits at 0 and channel 8 at 0.7.
                // Throttle, roll and pitch follow at 0.85, 0.925 and 1.
                sc.SetPosition((float)(0 + (sn * 0.1)));
                // Bars are labelled 1 to 8 here; the two checks below then relabel indexes 6 and 7
                // as C1 and C2.
                sc.SetNameString((sn + 1).ToString());
                sc.SetMinString("");
                sc.SetMaxString("");
                if (sn == 6)
                {
                    sc.SetNameString("C1");
                }
                if (sn == 7)
                {
                    sc.SetNameString("C2");
                }
            }

            // The decoded levels use a fixed -100 to 100 range instead of the raw PPM range. An
            // index above 10 gets only the type set at the top.
            if (sn == 8)
            {
                sc.SetNameString("T");
                sc.SetPosition((float)(0.85));
                sc.SetLimits((short)(-100), (short)(100));
                sc.SetValue(decoded_throttle);
                sc.SetType(global::autopilot_control_panel.scale_type_enum.scale_simple);
            }
            if (sn == 9)
            {
                sc.SetNameString("R");
                sc.SetPosition((float)(0.925));
                sc.SetLimits((short)(-100), (short)(100));
                sc.SetValue(decoded_roll);
                sc.SetType(global::autopilot_control_panel.scale_type_enum.scale_simple);
            }
            if (sn == 10)
            {
                sc.SetNameString("P");
                sc.SetPosition((float)(1));
                sc.SetLimits((short)(-100), (short)(100));
                sc.SetValue(decoded_pitch);
                sc.SetType(global::autopilot_control_panel.scale_type_enum.scale_simple);
            }
        }

        public override string GetText()
        {
            string str = "";
            int i;

            // Throttle is mapped from -100..100 to 0..100 percent, so a decoded 20 prints as 60%.
            // Roll and pitch print their raw signed value.
            str = cp_ppm_strings.RCLevelThrottle+ ": " + ((decoded_throttle + 100) / 2).ToString() + "%";
            str += ", " + cp_ppm_strings.RCLevelRoll + ": " + decoded_roll.ToString() + "%";
            str += ", " + cp_ppm_strings.RCLevelPitch + ": " + decoded_pitch.ToString() + "%";

            str += "\r\n" + cp_ppm_strings.PPMValuesTitle + ":";
            // A line break is added before every even index, so channels appear two per line.
            for (i = 0; i < 8; ++i)
            {
                if ((i % 2) == 0)
                {
                    str += "\r\n";
                }
                // Each entry reads current / smoothed / min / mid / max / output, all halved with
                // integer division; raw 3001 prints as 1500.
                str += "  " + (i + 1).ToString() + ": " + (ppm_current[i] / 2).ToString() + " / " + (ppm_smoothed[i] / 2).ToString();
                str += " / " + (ppm_min[i] / 2).ToString() + " / " + (ppm_mid[i] / 2).ToString() + " / " + (ppm_max[i] / 2).ToString();
                if (i < 6)
                {
                    str += " / " + (ppm_out[i] / 2).ToString();
                }
                else
                {
                    str += " / " + "----- ";
                }
            }

            str += "\r\n" + cp_ppm_strings.RCSignalStateTitle + ": ";
            if (signal_lost == true)
            {
                str += cp_ppm_strings.RCSignalStateLost;
            }
            else
            {
                str += cp_ppm_strings.RCSignalStateOK;
            }

            str += "\r\n" + cp_ppm_strings.RCControlChannel1Title+ ": ";
            // Position and command are matched by separate checks. An unknown position code adds
            // nothing, not even the comma before the command.
            if (control_channel_position == 0)
            {
                str += cp_ppm_strings.RCChannelPositionMin + ", ";
            }
            if (control_channel_position == 1)
            {
                str += cp_ppm_strings.RCChannelPositionBelowMed + ", ";
            }
            if (control_channel_position == 2)
            {
                str += cp_ppm_strings.RCChannelPositionMed + ", ";
            }
            if (control_channel_position == 3)
            {
                str += cp_ppm_strings.RCChannelPositionAboveMed + ", ";
            }
            if (control_channel_position == 4)
            {
                str += cp_ppm_strings.RCChannelPositionMax + ", ";
            }
            if (control_channel_action == 0)
            {
                str += cp_ppm_strings.RCControlChannelCommandNoCommand;
            }
            if (control_channel_action == 1)
            {
                str += cp_ppm_strings.RCControlChannelCommandOSDScreenSwitch;
            }
            if (control_channel_action == 2)
            {
                str += cp_ppm_strings.RCControlChannelCommandEngageAssist;
            }
            if (control_channel_action == 3)
            {
                str += cp_ppm_strings.RCControlChannelCommandEngageRTH;
            }
            if (control_channel_action == 4)
            {
                str += cp_ppm_strings.RCControlChannelCommandForceManual;
            }
            if (control_channel_action == 5)
            {
                str += cp_ppm_strings.RCControlChannelCommandEngageCC;
            }
            if (control_channel_action == 6)
            {
                str += cp_ppm_strings.RCControlChannelCommandEngageWPFlight;
            }
            if (control_channel_action == 7)
            {
                str += cp_ppm_strings.RCControlChannelCommandWaypointSwitch;
            }

            str += "\r\n" + cp_ppm_strings.RCControlChannel2Title + ": ";
            // The second control channel knows only three positions. Its command code 2 means
            // waypoint switch, while the same code on the first channel means engage assist.
            if (control_channel_position2 == 0)
            {
                str += cp_ppm_strings.RCChannelPositionMin + ", ";
            }
            if (control_channel_position2 == 1)
            {
                str += cp_ppm_strings.RCChannelPositionMed + ", ";
            }
            if (control_channel_position2 == 2)
            {
                str += cp_ppm_strings.RCChannelPositionMax + ", ";
            }
            if (control_channel_action2 == 0)
            {
                str += cp_ppm_strings.RCControlChannelCommandNoCommand;
            }
            if (control_channel_action2 == 1)
            {
                str += cp_ppm_strings.RCControlChannelCommandOSDScreenSwitch;
            }
            if (control_channel_action2 == 2)
            {
                str += cp_ppm_strings.RCControlChannelCommandWaypointSwitch;
            }

            str += "\r\n\r\n----------------------------------------------------------";

            str += "\r\n" + cp_ppm_strings.SAutopilotState+ ":";
            str += "\r\n----------------------------------------------------------";
            // Each line tests one bit of ap_state. The order here does not follow bit order: the
            // CC flag (0x40) is listed between assist (0x02) and RTH (0x04).
            str += "\r\n - " + cp_ppm_strings.SRCLost + ": " + ((ap_state & 0x01) > 0 ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            str += "\r\n - " + cp_ppm_strings.SAssistEngaged + ": " + ((ap_state & 0x02) > 0 ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            str += "\r\n - " + cp_ppm_strings.SCCEngaged + ": " + ((ap_state & 0x40) > 0 ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            str += "\r\n - " + cp_ppm_strings.SRTHEngaged + ": " + ((ap_state & 0x04) > 0 ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            str += "\r\n - " + cp_ppm_strings.SWPEngaged + ": " + ((ap_state & 0x80) > 0 ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            str += "\r\n - " + cp_ppm_strings.SThrottleForced + ": " + ((ap_state & 0x08) > 0 ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            str += "\r\n - " + cp_ppm_strings.SEmergencyLandingEngaged + ": " + ((ap_state & 0x10) > 0 ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            str += "\r\n - " + cp_ppm_strings.SGPSLost + ": " + ((ap_state & 0x20) > 0 ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            // The screen index arrives zero-based and is shown one-based.
            str += "\r\n - " + cp_ppm_strings.SCurrentOSDScreen + ": " + (ap_active_tb_screen + 1);

            str += "\r\n" + cp_ppm_strings.SRTHOnConditionsActive + ":";
            // Bits 0x1 to 0x200 of the active-reasons word give ten RTH-on conditions.
            str += "\r\n - " + cp_ppm_strings.SAltLowOnDistHigh + ": " + ((ap_active_reasons & 0x1) > 0 ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            str += "\r\n - " + cp_ppm_strings.SDistHigh + ": " + ((ap_active_reasons & 0x2) > 0 ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            str += "\r\n - " + cp_ppm_strings.SAltHigh + ": " + ((ap_active_reasons & 0x4) > 0 ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            str += "\r\n - " + cp_ppm_strings.SVoltage1Low + ": " + ((ap_active_reasons & 0x8) > 0 ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            str += "\r\n - " + cp_ppm_strings.SVoltage2Low + ": " + ((ap_active_reasons & 0x10) > 0 ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            str += "\r\n - " + cp_ppm_strings.SVoltage3Low + ": " + ((ap_active_reasons & 0x20) > 0 ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            str += "\r\n - " + cp_ppm_strings.SMahHigh + ": " + ((ap_active_reasons & 0x40) > 0 ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            str += "\r\n - " + cp_ppm_strings.STimeHigh + ": " + ((ap_active_reasons & 0x80) > 0 ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            str += "\r\n - " + cp_ppm_strings.SRCSignalLoss + ": " + ((ap_active_reasons & 0x100) > 0 ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            str += "\r\n - " + cp_ppm_strings.SForcedRTHOn + ": " + ((ap_active_reasons & 0x200) > 0 ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);

            str += "\r\n" + cp_ppm_strings.SRTHOffConditionsActive+ ":";
            // Only the low four bits of the inactive-reasons word are shown.
            str += "\r\n - " + cp_ppm_strings.SDistanceLow + ": " + ((ap_inactive_reasons & 0x1) > 0 ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            str += "\r\n - " + cp_ppm_strings.SRTHActiveTimeHigh + ": " + ((ap_inactive_reasons & 0x2) > 0 ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            str += "\r\n - " + cp_ppm_strings.SRCReturned + ": " + ((ap_inactive_reasons & 0x4) > 0 ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);
            str += "\r\n - " + cp_ppm_strings.SForcedRTHOff + ": " + ((ap_inactive_reasons & 0x8) > 0 ? _base_autopilot_property_page_strings.Yes : _base_autopilot_property_page_strings.No);

            return str;
        }

        /// <summary>
        /// Decodes the latest report in reportData. When calibration is active, it also widens min
        /// and max from the smoothed values.
        /// </summary>
        public override void DoMath()
        {
            int i;

            // Byte 1 selects between the two report layouts. Each call refreshes only the fields
            // its layout carries, so the other half keeps its last values.
            if (reportData[1] == 0)  // current & calibration
            {
                for (i = 0; i < 8; ++i)
                {
                    // Two bytes form one little-endian value: low byte at 2+2i, high byte at 3+2i.
                    // Bytes 0xB8 and 0x0B give 3000. The short cast wraps any sum above 32767 to a
                    // negative number.
                    ppm_current[i] = (short)(((short)reportData[(i * 2) + 2]) + ((short)reportData[(i * 2) + 3] * 256));
                    // Smoothing runs on every report of this layout, whether or not calibration is
                    // active.
                    ppm_smoothed[i] = (short)((ppm_smoothed[i] + ppm_current[i]) / 2);
                }
                // Skipped during calibration so that incoming report values do not overwrite the
                // bounds being collected locally.
                if (calibration_active == false)
                {
                    for (i = 0; i < 8; ++i)
                    {
                        // Min occupies bytes 18 to 33 and mid bytes 34 to 49; the outputs below
                        // occupy 50 to 61.
                        ppm_min[i] = (short)(((short)reportData[(i * 2) + 2 + 16]) + ((short)reportData[(i * 2) + 3 + 16] * 256));
                        ppm_mid[i] = (short)(((short)reportData[(i * 2) + 2 + 32]) + ((short)reportData[(i * 2) + 3 + 32] * 256));
                    }
                }
                for (i = 0; i < 6; ++i)
                {
                    ppm_out[i] = (short)(((short)reportData[(i * 2) + 2 + 48]) + ((short)reportData[(i * 2) + 3 + 48] * 256));
                }
            }
            else // max & status
            {
                // Max and the toggle bounds are held back during calibration for the same reason
                // as min and mid.
                if (calibration_active == false)
                {
                    for (i = 0; i < 8; ++i)
                    {
                        // This layout reuses the same offsets: max at 2 to 17, toggle min at 18 to
                        // 33, toggle max at 34 to 49.
                        ppm_max[i] = (short)(((short)reportData[(i * 2) + 2]) + ((short)reportData[(i * 2) + 3] * 256));
                        ppm_rcloss_toggle_min[i] = (short)(((short)reportData[(i * 2) + 2 + 16]) + ((short)reportData[(i * 2) + 3 + 16] * 256));
                        ppm_rcloss_toggle_max[i] = (short)(((short)reportData[(i * 2) + 2 + 32]) + ((short)reportData[(i * 2) + 3 + 32] * 256));
                    }
                }
                // Status fields follow from byte 50 onward: state flags, two little-endian reason
                // words, then single-byte screen and control channel values.
                ap_state = reportData[50];
                ap_active_reasons = (short)(((short)reportData[51]) + ((short)reportData[52] * 256));
                ap_inactive_reasons = (short)(((short)reportData[53]) + ((short)reportData[54] * 256));
                ap_active_tb_screen = reportData[55];
                control_channel_position = reportData[56];
                control_channel_action = reportData[57];
                // Only an exact 1 counts as lost; any other byte value reads as signal present.
                signal_lost = (reportData[58] == 1);
                // The sbyte cast makes bytes above 127 negative, so 236 becomes -20.
                decoded_throttle = (float)((sbyte)reportData[59]);
                decoded_roll = (float)((sbyte)reportData[60]);
                decoded_pitch = (float)((sbyte)reportData[61]);
                control_channel_position2 = reportData[62];
                control_channel_action2 = reportData[63];
            }

            // During calibration, min and max only ever widen. For example, a min of 2900 with a
            // smoothed value of 2850 becomes 2850. Using the smoothed value halves the effect of a
            // single spike.
            if (calibration_active == true)
            {
                for (i = 0; i < 8; ++i)
                {
                    if (ppm_smoothed[i] < ppm_min[i])
                    {
                        ppm_min[i] = ppm_smoothed[i];
                    }
                    if (ppm_smoothed[i] > ppm_max[i])
                    {
                        ppm_max[i] = ppm_smoothed[i];
                    }
                }
            }
        }

        /// <summary>
        /// Raises the calibration flag first, which stops DoMath from loading bounds from reports.
        /// It then seeds every bound from the smoothed values and walks the user through modal
        /// message boxes.
        /// </summary>
        public override void StartCalibration()
        {
            int i;

            calibration_active = true;
            for (i = 0; i < 8; ++i)
            {
                ppm_mid[i] = ppm_smoothed[i];
            }
            for (i = 0; i < 8; ++i)
            {
                ppm_min[i] = ppm_smoothed[i];
            }
            for (i = 0; i < 8; ++i)
            {
                ppm_max[i] = ppm_smoothed[i];
            }
            for (i = 0; i < 8; ++i)
            {
                ppm_rcloss_toggle_min[i] = ppm_smoothed[i];
            }
            for (i = 0; i < 8; ++i)
            {
                ppm_rcloss_toggle_max[i] = ppm_smoothed[i];
            }
            MessageBox.Show(cp_ppm_strings.MBWarningThrottle, _base_autopilot_property_page_strings.WarningTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);

            MessageBox.Show(cp_ppm_strings.MBRangesSetNeutrals, cp_ppm_strings.MBRangesTitle, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            // The bounds are seeded a second time after the neutrals prompt is closed, so the
            // smoothed values at that moment become mid, min and max.
            for (i = 0; i < 8; ++i)
            {
                ppm_mid[i] = ppm_smoothed[i];
            }
            for (i = 0; i < 8; ++i)
            {
                ppm_min[i] = ppm_smoothed[i];
            }
            for (i = 0; i < 8; ++i)
            {
                ppm_max[i] = ppm_smoothed[i];
            }
            for (i = 0; i < 8; ++i)
            {
                ppm_rcloss_toggle_min[i] = ppm_smoothed[i];
            }
            for (i = 0; i < 8; ++i)
            {
                ppm_rcloss_toggle_max[i] = ppm_smoothed[i];
            }

            // Between these two prompts the code only waits for the user. Any widening of min and
            // max comes from DoMath calls made while calibration_active is still set.
            MessageBox.Show(cp_ppm_strings.MBRangesSetMinMax, cp_ppm_strings.MBRangesTitle, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
            MessageBox.Show(cp_ppm_strings.MBRangesCalibrationComplete, cp_ppm_strings.MBRangesTitle, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Writes min, mid and max into reportData as little-endian pairs starting at index 1: min
        /// at 1 to 16, mid at 17 to 32, max at 33 to 48. This starts one byte earlier than the
        /// layout DoMath reads.
        /// </summary>
        public override void CompleteCalibration()
        {
            int i;

            for (i = 0; i < 8; ++i)
            {
                // Low byte first: 3000 is stored as 184 followed by 11.
                reportData[(i * 2) + 1] = (byte)(ppm_min[i] % 256);
                reportData[(i * 2) + 1 + 1] = (byte)(ppm_min[i] / 256);
            }

            for (i = 0; i < 8; ++i)
            {
                reportData[(i * 2) + 1 + 16] = (byte)(ppm_mid[i] % 256);
                reportData[(i * 2) + 1 + 17] = (byte)(ppm_mid[i] / 256);
            }

            for (i = 0; i < 8; ++i)
            {
                reportData[(i * 2) + 1 + 32] = (byte)(ppm_max[i] % 256);
                reportData[(i * 2) + 1 + 33] = (byte)(ppm_max[i] / 256);
            }

            // Cleared last so DoMath resumes loading bounds from incoming reports only after the
            // calibrated values have been written.
            calibration_active = false;
        }

    }
}
