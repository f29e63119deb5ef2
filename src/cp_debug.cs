/*
 * Turns the latest debug report in reportData into counters and formats them as text. The counters
 * are per-channel PPM interrupts, pulses and in-range pulses, NMEA string counts, telemetry
 * requests and cycles per second. DoMath must run on a fresh report before GetText, because
 * GetText only reads the fields DoMath fills. The page offers no scales, so GetText is its only
 * output.
 */
namespace autopilot_control_panel
{
    public class cp_debug : _base_autopilot_monitoring_page
    {
        short[] in_ppm_invocations = new short[7];
        short[] in_ppm_pulses = new short[7];
        short[] in_ppm_pulses_inrange = new short[7];
        short gps_strings_received;
        short gps_strings_correct_received;
        short gps_strings_parsed;
        short telemetry_communications;
        short cps;
        short ap_active_reasons;
        short ap_inactive_reasons;
        byte ap_state;

        public cp_debug(string name, byte dataId, byte endCalibrationReportId)
            : base(name, dataId, endCalibrationReportId)
        {
        }

        /// <summary>
        /// Zero scales, so this page is shown through GetText alone.
        /// </summary>
        public override int GetScalesCount()
        {
            return (0);
        }
        public override string GetText()
        {
            string ret = "";
            ret = "Cycles per second: " + this.cps.ToString();
            ret = ret + "\r\nNMEA strings per second: " + this.gps_strings_received.ToString()
                + ", correct : " + this.gps_strings_correct_received.ToString()
                + ", processed: " + this.gps_strings_parsed.ToString();
            ret = ret + "\r\nOSD communication requests done per second: " + this.telemetry_communications.ToString();
            //PPM
            for (int i = 0; i < 7; i++)
            {
                ret = ret + "\r\nPPM channel " + i.ToString()
                    + "- interrupts: " + this.in_ppm_invocations[i].ToString()
                    + ", pulses: " + this.in_ppm_pulses[i].ToString() +
                    ", in calibrated range: " + this.in_ppm_pulses_inrange[i].ToString()+"  ";
            }
            return (ret);
        }
        public override void DoMath()
        {
            for (int i = 0; i < 7; i++)
            {
                // Bytes 22..28 hold one pulse count per channel, one byte each.
                in_ppm_pulses[i] = this.reportData[22 + i];
            }
            for (int i = 0; i < 7; i++)
            {
                // Bytes 29..35 hold the in-range counts, again one byte per channel.
                this.in_ppm_pulses_inrange[i] = this.reportData[22+7+i];
            }
            for (int i = 0; i < 7; i++)
            {
                // Bytes 36..49 hold seven 16-bit interrupt counts, low byte first. Channel 2 reads
                // bytes 40 and 41, and 0x34 with 0x12 gives 0x1234 = 4660.
                this.in_ppm_invocations[i] = (short)(this.reportData[22 + 14 + i * 2] + this.reportData[22 + 14 + i * 2 + 1] * 256);
            }
            // The GPS counters follow the interrupt counts as three little-endian pairs at bytes
            // 50..55.
            this.gps_strings_received = (short)(this.reportData[50] + this.reportData[51] * 256);
            this.gps_strings_correct_received = (short)(this.reportData[52] + this.reportData[53] * 256);
            this.gps_strings_parsed = (short)(this.reportData[54] + this.reportData[55] * 256);
            // The telemetry count is a single byte at 56, so it stays within 0..255.
            this.telemetry_communications =(short)(this.reportData[56]);
            // Cycles per second closes the block as a pair at bytes 57 and 58.
            this.cps = (short)(this.reportData[57] + this.reportData[58] * 256);
        }
    }
}
