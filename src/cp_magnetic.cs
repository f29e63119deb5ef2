/*
 * Shows magnetometer data: raw ADC values for three axes, the stored calibration minimum and
 * maximum per axis, compass heading and magnetic inclination, all decoded from reportData. It also
 * computes a renormalization magnitude and tracks new limits while a calibration runs.
 * StartCalibration seeds the running limits from the latest samples, each DoMath then widens them,
 * and CompleteCalibration writes them into reportData as 16-bit pairs and ends calibration.
 * GetScale and GetText show the running limits while calibration_active is set and the stored
 * limits otherwise.
 */
using System;
using System.Linq;
using _monitoring_pages = autopilot_control_panel._settings_pages._monitoring_pages;

namespace autopilot_control_panel
{
    public class cp_magnetic:_base_autopilot_monitoring_page
    {
        /// <summary>
        /// Heading in degrees, decoded from tenths; both outputs show it as 90 minus this value.
        /// </summary>
        private float compass_heading;
        private float autopilot_inclination_angle;//магнитное наклонение
        /// <summary>
        /// Length of the raw vector after each axis is scaled to about -1..1 by the stored limits.
        /// It is near 1 when the stored calibration fits the readings.
        /// </summary>
        private float renorm_value; //коэффициент насыщения.
        private float r_v1;
        private float r_v2;
        private float r_v3;
        private int[] ca_min = new int[3];
        private int[] ca_max = new int[3];
        //CalibrationActive-Min/Max
        int[] cpc_min = new int[3];
        /// <summary>
        /// Running maximum and minimum per axis during calibration, seeded by StartCalibration and
        /// widened by DoMath.
        /// </summary>
        int[] cpc_max = new int[3];
        /// <summary>
        /// Latest raw sample per axis, held as a signed 16-bit value.
        /// </summary>
        int[] adc_rawdata = new int[3];
        public cp_magnetic(string name, byte dataId, byte endCalibrationReportId)
            : base(name, dataId, endCalibrationReportId)
        {
        }

        public override int GetScalesCount()
        {
            return (4);
        }
        /// <summary>
        /// Scale 0 is the compass dial; scales 1..3 are bars for the X, Y and Z axes, reading
        /// adc_rawdata[sn - 1].
        /// </summary>
        public override void GetScale(int sn, ref Scale sc)
        {
            if (sn == 0)
            {
                sc.SetType(scale_type_enum.scale_compass);
                // Converts 90 minus the heading to radians, so a heading of 0 gives pi/2.
                sc.SetValue((90f - this.compass_heading) * 3.1415927f / 180);
                sc.SetPosition(0.3f);
                sc.SetRadius(0.3f);
                sc.SetNameString(_monitoring_pages.cp_magnetic_strings.CompassHeading);
                sc.SetMinString(""); sc.SetMaxString("");
            }
            if (sn > 0)
            {
                sc.SetType(scale_type_enum.scale_simple);
                sc.SetValue(this.adc_rawdata[sn - 1]);
                // Places the three bars side by side at 0.75, 0.85 and 0.95.
                sc.SetPosition(0.75f + (0.1f * (sn - 1)));
                sc.SetMinString(""); sc.SetMaxString("");
                // During calibration the bar limits follow the running range, so the bar shows how
                // far the current sample sits within it.
                if (this.calibration_active == true)
                {
                    sc.SetLimits(this.cpc_min[sn -1], this.cpc_max[sn-1]);
                }
                else
                {
                    sc.SetLimits(this.ca_min[sn-1], this.ca_max[sn-1]);
                }
                if (sn == 1)
                {
                    sc.SetNameString("X");
                }
                if (sn == 2)
                {
                    sc.SetNameString("Y");
                }
                if (sn == 3)
                {
                    sc.SetNameString("Z");
                    sc.SetMinString("0%"); sc.SetMaxString("100%");
                }
            }
        }
        public override string GetText()
        {
            string ret = "";
            if (calibration_active == true)
            {
                ret = _monitoring_pages.cp_magnetic_strings.ADCSamplesCalibrationActive+":";
            }
            else
            {
                ret = _monitoring_pages.cp_magnetic_strings.ADCSamples + ":";
            }
            for (int i = 0; i < 3; i++) //по осям X и Y и Z кмк него.
            {
                if (this.calibration_active==true)
                {
                    ret = ret
                        + "\r\n - " + _monitoring_pages.cp_magnetic_strings.Axis + (i + 1).ToString()
                        + ": " + (this.adc_rawdata[i]).ToString()
                        + ", " + _monitoring_pages.cp_magnetic_strings.Min + ": " + (this.cpc_min[i]).ToString()
                        + ", " + _monitoring_pages.cp_magnetic_strings.Max + ": " + (this.cpc_max[i]).ToString()
                        ;
                }
                else
                {
                    ret = ret
                        + "\r\n - " + _monitoring_pages.cp_magnetic_strings.Axis + (i + 1).ToString()
                        + ": " + (this.adc_rawdata[i]).ToString()
                        + ", " + _monitoring_pages.cp_magnetic_strings.Min + ": " + ((this.ca_min[i])).ToString()
                        + ", " + _monitoring_pages.cp_magnetic_strings.Max + ": " + ((this.ca_max[i])).ToString()
                        ;
                }
            }
            ret = ret
                + "\r\n"+_monitoring_pages.cp_magnetic_strings.MagneticInclinationAngle + ":" + ((float)(this.autopilot_inclination_angle)).ToString("F1") + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Degrees;
            // 90 minus heading wraps into 0..360: a heading of 123.4 gives -33.4, then 326.6.
            float calc_mhd = (90.0f - this.compass_heading);
            if (calc_mhd < 0) calc_mhd += 360.0f;
            ret = ret + "\r\n"+_monitoring_pages.cp_magnetic_strings.CompassHeading + " : " + (calc_mhd).ToString("F1") + " " + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Degrees;
            ret = ret + "\r\n"+_monitoring_pages.cp_magnetic_strings.Renormalization + ": " + ((float)(this.renorm_value)).ToString("F3");
            // A magnitude outside 0.85..1.15 means the stored limits no longer match the readings,
            // so a recalibration note is added.
            if ((renorm_value > 1.15f) || (renorm_value < 0.85))
            {
                ret = ret + "\r\n - " + _monitoring_pages.cp_magnetic_strings.NeedsReCalibration;
            }
            else
            {
                // Adds a blank line instead, so the text has the same number of lines either way.
                ret = ret + "\r\n ";
            }
            return (ret);
        }
        public override void StartCalibration()
        {
            this.calibration_active = true;
            //инициализация
            for (int i = 0; i < 3; i++)
            {
                // Both limits start at the current sample, so the first DoMath during calibration
                // can only widen them.
                this.cpc_max[i] = this.adc_rawdata[i];
                this.cpc_min[i] = this.adc_rawdata[i];
            }
        }
        public override void CompleteCalibration()
        {
            //kompas_calibration_max, min ----------------------sx sy sz --------limit
            for (int i = 0; i < 3; i++)
            {
                // Negative limits become their unsigned 16-bit form before splitting, so -2
                // becomes 65534 and is stored as 254 and 255.
                if (this.cpc_min[i] < 0) this.cpc_min[i] = 65536 + this.cpc_min[i];
                // Minimums go to bytes 1..6 and maximums to bytes 7..12, low byte first.
                this.reportData[1 + i * 2] = (byte)(this.cpc_min[i] % 256);
                this.reportData[2 + i * 2] = (byte)(this.cpc_min[i] / 256);
            }
            for (int i = 0; i < 3; i++)
            {
                if (this.cpc_max[i] < 0) this.cpc_max[i] = 65536 + this.cpc_max[i];
                this.reportData[7 + i * 2] = (byte)(this.cpc_max[i] % 256);
                this.reportData[8 + i * 2] = (byte)(this.cpc_max[i] / 256);
            }
            this.calibration_active = false;
        }
        public override void DoMath()
        {
            // Raw samples sit at bytes 1..6, stored minimums at 7..12 and maximums at 13..18, each
            // a little-endian pair. The short cast makes each pair signed: 0xFE with 0xFF gives
            // -2.
            this.adc_rawdata[0] = (short)(reportData[1] + reportData[2] * 256);
            this.adc_rawdata[1] = (short)(reportData[3] + reportData[4] * 256);
            this.adc_rawdata[2] = (short)(reportData[5] + reportData[6] * 256);
            this.ca_min[0] = (short)(reportData[7] + reportData[8] * 256);
            this.ca_min[1] = (short)(reportData[9] + reportData[10] * 256);
            this.ca_min[2] = (short)(reportData[11] + reportData[12] * 256);
            this.ca_max[0] = (short)(reportData[13] + reportData[14] * 256);
            this.ca_max[1] = (short)(reportData[15] + reportData[16] * 256);
            this.ca_max[2] = (short)(reportData[17] + reportData[18] * 256);
            // Heading arrives as a signed count of tenths, so 1234 becomes 123.4.
            this.compass_heading = (float)(((short)(reportData[19] + reportData[20] * 256)) / 10.0f);//HC-0.1
            // Inclination is one signed byte in whole degrees, so 0xF6 gives -10.
            this.autopilot_inclination_angle = (float)((sbyte)(reportData[21]));//в градусах.
            //разница обрабатывается локально, не в прошивке.
            r_v1 = 2.0f * (this.adc_rawdata[0] - ((ca_max[0] + ca_min[0]) / 2.0f)) / (ca_max[0] - ca_min[0]);
            r_v2 = 2.0f * (this.adc_rawdata[1] - ((ca_max[1] + ca_min[1]) / 2.0f)) / (ca_max[1] - ca_min[1]);
            r_v3 = 2.0f * (this.adc_rawdata[2] - ((ca_max[2] + ca_min[2]) / 2.0f)) / (ca_max[2] - ca_min[2]);
            // Euclidean length of the three scaled axes; an axis exactly at its stored limit
            // contributes 1.
            this.renorm_value = (float)Math.Sqrt(r_v1 * r_v1 + r_v2 * r_v2 + r_v3 * r_v3);
            //случай с обучением.
            if (this.calibration_active == true)
            {
                // Each new sample widens the running range, so the limits only grow until
                // CompleteCalibration.
                for (int i = 0; i < 3; i++)
                {
                    cpc_max[i] = Math.Max(cpc_max[i], adc_rawdata[i]);
                    cpc_min[i] = Math.Min(cpc_min[i], adc_rawdata[i]);
                }
            }
        }
    }
}
