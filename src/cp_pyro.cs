/*
 * Decodes one monitoring report of pyro and IMU attitude data and shows it on the monitoring page
 * as gauges and a text summary. DoMath parses the latest reportData bytes into the fields,
 * including imu_connected. GetScalesCount, GetScale and GetText read only those fields, so they
 * show whatever DoMath last decoded. The imu_connected flag switches all three display methods
 * between two layouts. Without an IMU there are four scales for pyro roll, pitch and their
 * differences, and the text adds raw ADC counts. With an IMU there are six scales for IMU attitude
 * and rates.
 */
using System;
using System.Windows.Forms;

namespace autopilot_control_panel {
    /// <summary>
    /// Monitoring page for containing and graphically displaying sensor data related to pyro nick/roll dynamics.
    /// </summary>
    public class cp_pyro : _base_autopilot_monitoring_page {
        // Private member variables for purely internal usage
        private bool imu_connected;
        /// <summary>
        /// Pyro attitude in degrees, decoded from tenths of a degree.
        /// </summary>
        private float pyro_roll;
        private float pyro_pitch;
        /// <summary>
        /// Pyro differences in degrees; GetScale multiplies them by 15 before drawing them on a bar
        /// limited to -180..180.
        /// </summary>
        private float pyro_d_roll;
        private float pyro_d_pitch;
        /// <summary>
        /// Each correction arrives as one signed byte, so it ranges over -128..127 and is shown
        /// without scaling.
        /// </summary>
        private float pyro_roll_correction;
        private float pyro_pitch_correction;
        private int nn;
        /// <summary>
        /// IMU attitude in degrees (tenths in the report); it is converted to radians only when
        /// handed to a gauge.
        /// </summary>
        private float imu_roll;
        private float imu_pitch;
        private float imu_yaw;
        /// <summary>
        /// IMU rates, labelled as degrees per second in GetText and drawn unscaled on bars limited
        /// to -2000..2000.
        /// </summary>
        private float imu_d_roll;
        private float imu_d_pitch;
        private float imu_d_yaw;
        private string dumpString = "";
        /// <summary>
        /// Five unsigned 16-bit ADC counts (0..65535) in report order; GetText prints them in a
        /// different order.
        /// </summary>
        private int[] adc_rawdata = new int[5];
        /// <summary>
        /// Constructor for the cp_pyro class. Performs the basic constructor operations.
        /// </summary>
        public cp_pyro(string name, byte dataId, byte endCalibrationReportId)
            : base(name, dataId, endCalibrationReportId) { }


        /// <summary>
        /// Public method to return the number scales related to this type of ViewModel. (Mainly related to the GUI representation.)
        /// </summary>
        /// <returns>Number of scales related to this type of ViewModel.</returns>
        public override int GetScalesCount() {
            // The count must match the branches of GetScale: scale numbers 0..5 exist only with an
            // IMU and 0..3 without one.
            if (this.imu_connected) {
                return 6;
            }

            return 4;
        }

        /// <summary>
        /// Method to return the required scaling related information.
        /// </summary>
        /// <param name="sn">Scale number (0..5) to be used for the information returned with this call.</param>
        /// <param name="sc">Reference to the Scale object to be used with information of this call.</param>
        public override void GetScale(int sn, ref Scale sc) {
            // An sn outside the current layout's range matches no branch and leaves sc as the
            // caller passed it.
            if (!this.imu_connected) {
                if (sn == 0) {
                    sc.SetType(scale_type_enum.scale_roll);
                    // Gauges take radians: 30.0 degrees becomes 30 * pi / 180, about 0.524.
                    sc.SetValue(pyro_roll * (float)(Math.PI / 180.0));
                    sc.SetPosition(0.2f);
                    sc.SetRadius(0.2f);
                    sc.SetNameString("");
                }
                if (sn == 1) {
                    sc.SetType(scale_type_enum.scale_pitch);
                    sc.SetValue(pyro_pitch * (float)(Math.PI / 180.0));
                    sc.SetPosition(0.69f);
                    sc.SetRadius(0.2f);
                    sc.SetNameString("");
                }
                if (sn == 2) {
                    sc.SetMinmaxDrawing(false, false);
                    sc.SetType(scale_type_enum.scale_simple);
                    // A difference of 2.5 degrees is drawn as 37.5, so the -180..180 limits span
                    // differences of about -12..12 degrees.
                    sc.SetValue(pyro_d_roll * 15.0f);
                    // The second and third values are set to -1000, which lies below the -180
                    // lower limit.
                    sc.SetValue2(-1000.0f);
                    sc.SetLimits(-180.0f, 180.0f);
                    sc.SetPosition(0.96f);
                    sc.SetNameString("DIFF");
                    sc.SetMinString("");
                    sc.SetMaxString("");
                    sc.SetValue2(-1000.0f);
                    sc.SetValue3(-1000.0f);
                }
                if (sn == 3) {
                    sc.SetMinmaxDrawing(false, false);
                    sc.SetType(scale_type_enum.scale_simple);
                    sc.SetValue(pyro_d_pitch * 15.0f);
                    sc.SetValue2(-1000.0f);
                    sc.SetLimits(-180.0f, 180.0f);
                    sc.SetPosition(1.0f);
                    sc.SetNameString("");
                    sc.SetMinString("");
                    sc.SetMaxString("");
                    sc.SetValue2(-1000.0f);
                    sc.SetValue3(-1000.0f);
                }
            } else {
                // IMU layout: the same two attitude gauges as above, fed from the IMU fields.
                if (sn == 0) {
                    sc.SetType(scale_type_enum.scale_roll);
                    sc.SetValue(imu_roll * (float)(Math.PI / 180.0));
                    sc.SetPosition(0.2f);
                    sc.SetRadius(0.2f);
                    sc.SetNameString("");
                }
                if (sn == 1) {
                    sc.SetType(scale_type_enum.scale_pitch);
                    sc.SetValue(imu_pitch * (float)(Math.PI / 180.0));
                    sc.SetPosition(0.69f);
                    sc.SetRadius(0.2f);
                    sc.SetNameString("");
                }
                if (sn == 2) {
                    // One orientation gauge takes all three IMU angles at once, each in radians,
                    // passing roll, pitch and yaw through SetValue, SetValue2 and SetValue3.
                    sc.SetType(scale_type_enum.scale_orientation);
                    sc.SetValue(imu_roll * (float)Math.PI / 180.0f);
                    sc.SetValue2(imu_pitch * (float)Math.PI / 180.0f);
                    sc.SetValue3(imu_yaw * (float)Math.PI / 180.0f);
                    sc.SetMidpoint(0.85f);
                    sc.SetPosition(0.445f);
                    sc.SetRadius(0.1f);
                    sc.SetNameString("");
                }
                if (sn == 3) {
                    sc.SetMinmaxDrawing(false, false);
                    sc.SetType(scale_type_enum.scale_simple);
                    // Rates are passed without scaling, so 150.0 degrees per second sits at 150 on
                    // the -2000..2000 bar.
                    sc.SetValue(imu_d_roll);
                    sc.SetLimits(-2000.0f, 2000.0f);
                    sc.SetPosition(0.94f);
                    // Of the three rate bars, only this first one carries the GYRO label.
                    sc.SetNameString("GYRO");
                    sc.SetMinString("");
                    sc.SetMaxString("");
                }
                if (sn == 4) {
                    sc.SetMinmaxDrawing(false, false);
                    sc.SetType(scale_type_enum.scale_simple);
                    sc.SetValue(imu_d_pitch);
                    sc.SetLimits(-2000.0f, 2000.0f);
                    sc.SetPosition(0.97f);
                    sc.SetNameString("");
                    sc.SetMinString("");
                    sc.SetMaxString("");
                    sc.SetValue2(-1000.0f);
                    sc.SetValue3(-1000.0f);
                }
                if (sn == 5) {
                    sc.SetMinmaxDrawing(false, false);
                    sc.SetType(scale_type_enum.scale_simple);
                    sc.SetValue(imu_d_yaw);
                    sc.SetLimits(-2000.0f, 2000.0f);
                    sc.SetPosition(1.0f);
                    sc.SetNameString("");
                    sc.SetMinString("");
                    sc.SetMaxString("");
                    sc.SetValue2(-1000.0f);
                    sc.SetValue3(-1000.0f);
                }
            }
        }

        public override string GetText() {
            string outString = "";
            // Pyro text: a roll line and a pitch line, each with angle, difference and correction
            // to one decimal, followed by the five ADC counts.
            if (!this.imu_connected) {
                outString = autopilot_control_panel._settings_pages._monitoring_pages.cp_pyro_strings.RollAngle + ": " + pyro_roll.ToString("F1") + " " + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Degrees + ", " + autopilot_control_panel._settings_pages._monitoring_pages.cp_pyro_strings.Difference + ": " + pyro_d_roll.ToString("F1") + " " + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Degrees + ", " + autopilot_control_panel._settings_pages._monitoring_pages.cp_pyro_strings.Correction + ": " + pyro_roll_correction.ToString("F1") + " " + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Degrees;
                outString = outString + "\r\n" + autopilot_control_panel._settings_pages._monitoring_pages.cp_pyro_strings.PitchAngle + ": " + pyro_pitch.ToString("F1") + " " + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Degrees + ", " + autopilot_control_panel._settings_pages._monitoring_pages.cp_pyro_strings.Difference + ": " + pyro_d_pitch.ToString("F1") + " " + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Degrees + ", " + autopilot_control_panel._settings_pages._monitoring_pages.cp_pyro_strings.Correction + ": " + pyro_pitch_correction.ToString("F1") + " " + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Degrees;

                outString = outString + "\r\n" + autopilot_control_panel._settings_pages._monitoring_pages.cp_pyro_strings.ADCSamples + ":";
                // The channels are listed as neutral XY, neutral Z, axis X, Y and Z, which reads
                // adc_rawdata at indices 2, 0, 4, 3 and 1 in that order.
                outString = outString + "\r\n - " + autopilot_control_panel._settings_pages._monitoring_pages.cp_pyro_strings.Neutral + " XY: " + this.adc_rawdata[2].ToString();
                outString = outString + "\r\n - " + autopilot_control_panel._settings_pages._monitoring_pages.cp_pyro_strings.Neutral + " Z : " + this.adc_rawdata[0].ToString();
                outString = outString + "\r\n - " + autopilot_control_panel._settings_pages._monitoring_pages.cp_pyro_strings.Axis + " X: " + this.adc_rawdata[4].ToString();
                outString = outString + "\r\n - " + autopilot_control_panel._settings_pages._monitoring_pages.cp_pyro_strings.Axis + " Y: " + this.adc_rawdata[3].ToString();
                outString = outString + "\r\n - " + autopilot_control_panel._settings_pages._monitoring_pages.cp_pyro_strings.Axis + " Z: " + this.adc_rawdata[1].ToString();

            } else {
                // The IMU text starts with the connected notice and has no ADC section.
                outString = outString + autopilot_control_panel._settings_pages._monitoring_pages.cp_pyro_strings.IMUConnected;
                outString = outString + "\r\n" + autopilot_control_panel._settings_pages._monitoring_pages.cp_pyro_strings.RollAngle + ": " + imu_roll.ToString("F1") + " " + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Degrees + ", " + autopilot_control_panel._settings_pages._monitoring_pages.cp_pyro_strings.RollD + ": " + imu_d_roll.ToString("F1") + " " + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Degrees + "/" + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Second;
                outString = outString + "\r\n" + autopilot_control_panel._settings_pages._monitoring_pages.cp_pyro_strings.PitchAngle + ": " + imu_pitch.ToString("F1") + " " + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Degrees + ", " + autopilot_control_panel._settings_pages._monitoring_pages.cp_pyro_strings.PitchD + ": " + imu_d_pitch.ToString("F1") + " " + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Degrees + "/" + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Second;
                outString = outString + "\r\n" + autopilot_control_panel._settings_pages._monitoring_pages.cp_pyro_strings.YawAngle + ": " + imu_yaw.ToString("F1") + " " + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Degrees + ", " + autopilot_control_panel._settings_pages._monitoring_pages.cp_pyro_strings.YawD + ": " + imu_d_yaw.ToString("F1") + " " + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Degrees + "/" + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Second;
            }
            return outString;

        }



        /// <summary>
        /// Perform the required math operations (unit conversion, mostly) for valid display of the received data.
        /// </summary>
        public override void DoMath() {
            // Every angle field is a little-endian signed 16-bit value in tenths, read from
            // reportData starting at index 1. The low byte is added to the high byte * 256 and
            // cast to Int16, so high bytes of 128 or more give negatives. For example, bytes 0x2C,
            // 0x01 give 300, i.e. 30.0, and bytes 0xF6, 0xFF give -10, i.e. -1.0.
            imu_roll =
                (((Int16)((Int16)reportData[1 + 0] +
                (Int16)(reportData[1 + 1] * 256))) / (float)10.0);
            imu_pitch =
                (((Int16)((Int16)reportData[1 + 2] +
                (Int16)(reportData[1 + 3] * 256))) / (float)10.0);
            imu_yaw =
                (((Int16)((Int16)reportData[1 + 4] +
                (Int16)(reportData[1 + 5] * 256))) / (float)10.0);
            // ADC counts are unsigned 16-bit little-endian values with no Int16 cast, so they stay
            // within 0..65535.
            adc_rawdata[0] = reportData[1 + 6] + reportData[1 + 7] * 256;
            adc_rawdata[1] = reportData[1 + 8] + reportData[1 + 9] * 256;
            adc_rawdata[2] = reportData[1 + 10] + reportData[1 + 11] * 256;
            adc_rawdata[3] = reportData[1 + 12] + reportData[1 + 13] * 256;
            adc_rawdata[4] = reportData[1 + 14] + reportData[1 + 15] * 256;
            pyro_roll =
                (((Int16)((Int16)reportData[1 + 16] +
                (Int16)(reportData[1 + 17] * 256))) / (float)10.0);
            pyro_pitch =
                (((Int16)((Int16)reportData[1 + 18] +
                (Int16)(reportData[1 + 19] * 256))) / (float)10.0);
            pyro_d_roll =
                (((Int16)((Int16)reportData[1 + 20] +
                (Int16)(reportData[1 + 21] * 256))) / (float)10.0);
            pyro_d_pitch =
                (((Int16)((Int16)reportData[1 + 22] +
                (Int16)(reportData[1 + 23] * 256))) / (float)10.0);
            // A single byte is reinterpreted as sbyte, so 0xFB becomes -5.
            pyro_roll_correction = (sbyte)(reportData[1 + 24]);
            pyro_pitch_correction = (sbyte)reportData[1 + 25];
            // Only a byte value of exactly 1 counts as connected; any other value selects the pyro
            // layout.
            this.imu_connected = (reportData[1 + 50] == 1) ? true : false;
            // IMU rates use the same tenths encoding at offsets 51..56; offsets 26..49 are not
            // read by this method.
            imu_d_roll =
                (((Int16)((Int16)reportData[1 + 51] +
                (Int16)(reportData[1 + 52] * 256))) / (float)10.0);
            imu_d_pitch =
                (((Int16)((Int16)reportData[1 + 53] +
                (Int16)(reportData[1 + 54] * 256))) / (float)10.0);
            imu_d_yaw =
                (((Int16)((Int16)reportData[1 + 55] +
                (Int16)(reportData[1 + 56] * 256))) / (float)10.0);
        }
    }
}
