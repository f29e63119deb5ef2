/*
 * Turns a telemetry report into eight raw ADC readings and the values derived from them:
 * temperature, three voltages, current, barometric altitude, airspeed and RSSI. DoMath fills every
 * field from reportData, and GetScale and GetText only read those fields, so they show zeros until
 * DoMath has run once. The calibration pair brackets a zero-current measurement. StartCalibration
 * raises the shared calibration_active flag, and CompleteCalibration copies the live AD6 sample
 * into reportData and lowers it.
 */
using System;

namespace autopilot_control_panel
{
    public class cp_currentsensor : _base_autopilot_monitoring_page
    {
        float current;
        float voltage1;
        float voltage2;
        float voltage3;
        float barospeed;
        float baroalt;
        float temperature;
        float rssi_voltage = 0;
        int   rssi_numsticks = 0;

        ushort baro_speed_base;
        ushort baro_alt_base;
        ushort current_base;
        /// <summary>
        /// Holds one ushort sample per channel AD0–AD7. GetScale and GetText index it directly, so
        /// it must stay at eight entries.
        /// </summary>
        ushort[] tb_adc_rawdata = new ushort[8];

        public cp_currentsensor(string name, byte dataId, byte endCalibrationReportId):
            base(name, dataId, endCalibrationReportId)
        {

        }

        public override int GetScalesCount()
        {
            return 8;
        }

        /// <summary>
        /// Callers must pass sn from 0 to 7. A larger value overruns tb_adc_rawdata.
        /// </summary>
        public override void GetScale(int sn, ref Scale sc)
        {
            sc.SetMinmaxDrawing(false, false);
            sc.SetType(scale_type_enum.scale_simple);
            sc.SetValue(tb_adc_rawdata[sn]);
            sc.SetLimits(0, 65536);
            // Spreads the eight bars evenly: sn 0 sits at 0.1 and sn 7 at 0.1 + 0.8 = 0.9.
            sc.SetPosition(0.1f + sn * (8.0f / 70.0f));

            sc.SetNameString("ad" + sn.ToString());
            // Both end labels are cleared on every call, so that only scale 7 keeps the percent
            // labels.
            sc.SetMaxString("");
            sc.SetMinString("");

            if (sn == 7)
            {
                sc.SetMinString("0%");
                sc.SetMaxString("100%");
            }
            
        }

        public override string GetText()
        {
            string text="";
            // Builds one line per channel, pairing the raw count with the value DoMath derived
            // from it.
            text = (autopilot_control_panel._settings_pages._monitoring_pages.cp_tb_adc_strings.TelemetryData + ":");
            text = (text + "\r\nAD0: " + tb_adc_rawdata[0].ToString() + " " + autopilot_control_panel._settings_pages._monitoring_pages.cp_tb_adc_strings.ADCSamples + ", " + autopilot_control_panel._settings_pages._monitoring_pages.cp_tb_adc_strings.Temperature + ": " + temperature.ToString("F1") + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.CelsiusDegrees);
            text = (text + "\r\nAD1: " + tb_adc_rawdata[1].ToString() + " " + autopilot_control_panel._settings_pages._monitoring_pages.cp_tb_adc_strings.ADCSamples + ", " + autopilot_control_panel._settings_pages._monitoring_pages.cp_tb_adc_strings.Voltage1 + ": " + voltage1.ToString("F2") + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Volts);
            text = (text + "\r\nAD2: " + tb_adc_rawdata[2].ToString() + " " + autopilot_control_panel._settings_pages._monitoring_pages.cp_tb_adc_strings.ADCSamples + ", " + autopilot_control_panel._settings_pages._monitoring_pages.cp_tb_adc_strings.Voltage2 + ": " + voltage2.ToString("F2") + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Volts);
            text = (text + "\r\nAD3: " + tb_adc_rawdata[3].ToString() + " " + autopilot_control_panel._settings_pages._monitoring_pages.cp_tb_adc_strings.ADCSamples + ", " + autopilot_control_panel._settings_pages._monitoring_pages.cp_tb_adc_strings.Voltage3 + ": " + voltage3.ToString("F2") + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Volts);
            text = (text + "\r\nAD4: " + tb_adc_rawdata[4].ToString() + " " + autopilot_control_panel._settings_pages._monitoring_pages.cp_tb_adc_strings.ADCSamples + ", " + autopilot_control_panel._settings_pages._monitoring_pages.cp_tb_adc_strings.Offset + ": " + baro_speed_base.ToString() + ", " + autopilot_control_panel._settings_pages._monitoring_pages.cp_tb_adc_strings.BaroSpeed + ": " + barospeed.ToString("F2") + " " + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Kmph);
            text = (text + "\r\nAD5: " + tb_adc_rawdata[5].ToString() + " " + autopilot_control_panel._settings_pages._monitoring_pages.cp_tb_adc_strings.ADCSamples + ", " + autopilot_control_panel._settings_pages._monitoring_pages.cp_tb_adc_strings.Offset + ": " + baro_alt_base.ToString() + ", " + autopilot_control_panel._settings_pages._monitoring_pages.cp_tb_adc_strings.BaroAlt + ": " + baroalt.ToString("F2") + " " + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Meters);
            text = (text + "\r\nAD6: " + tb_adc_rawdata[6].ToString() + " " + autopilot_control_panel._settings_pages._monitoring_pages.cp_tb_adc_strings.ADCSamples + ", " + autopilot_control_panel._settings_pages._monitoring_pages.cp_tb_adc_strings.Offset + ": " + current_base.ToString() + ", " + autopilot_control_panel._settings_pages._monitoring_pages.cp_tb_adc_strings.Current + ": " + current.ToString("F2") + " " + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Amperes);
            text = (text + "\r\nAD7: " + tb_adc_rawdata[7].ToString() + " " + autopilot_control_panel._settings_pages._monitoring_pages.cp_tb_adc_strings.ADCSamples + ", " + autopilot_control_panel._settings_pages._monitoring_pages.cp_tb_adc_strings.RSSIVoltage + ": " + rssi_voltage.ToString("F2") + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Volts + ", " + autopilot_control_panel._settings_pages._monitoring_pages.cp_tb_adc_strings.RSSILevel + ": " + rssi_numsticks.ToString() + " " + autopilot_control_panel._settings_pages._monitoring_pages.cp_tb_adc_strings.OutOf + " 4");

            return text;
        }

        public override void DoMath()
        {
            for(int i=0; i<8; i++)
            {
                // Each sample is a little-endian byte pair starting at byte 27. AD7 ends at byte
                // 42, and the stored offsets follow from byte 43.
                tb_adc_rawdata[i] = (ushort)(reportData[27+i*2] + reportData[28+i*2] * 256);
            }
            baro_speed_base = (ushort)(reportData[43] + reportData[44] * 256);
            baro_alt_base = (ushort)(reportData[45] + reportData[46] * 256);
            current_base = (ushort)(reportData[47] + reportData[48] * 256);
            // For example, a raw 20000 gives 67.8 − 61.111 ≈ 6.69 °C.
            temperature = tb_adc_rawdata[0] * 0.00339f - 61.111f;
            // Full scale maps to 15 V, so a raw 32768 gives 7.5 V.
            voltage1 = tb_adc_rawdata[1] * (15.0f / 65536);
            voltage2 = tb_adc_rawdata[2] * (15.0f / 65536);
            voltage3 = tb_adc_rawdata[3] * (15.0f / 65536);
            // Current is counted above the calibrated zero offset. With a raw 12000 and a base of
            // 10000, the result is 2000 × 0.003814 ≈ 7.63 A. Readings below the base clamp to 0.
            current = Math.Max(0f, (float)tb_adc_rawdata[6] - (float)current_base) * 0.003814f;

            // Scales the air-density terms by temperature. At 0 °C the factor is exactly 1.
            float tk = 1f + temperature / 273f;
            // Maps a raw pressure sample linearly from 10555.555 (raw 0) up to 121666.555 (raw
            // 65536). The same mapping is applied to the stored base and to the live AD5 sample.
            float p1 = 111111 * ((float)baro_alt_base / 65536f) + 10555.555f;
            float p0 = 111111 * ((float)tb_adc_rawdata[5] / 65536f) + 10555.555f;

            // Altitude is measured relative to the base pressure. It is 0 when the two samples are
            // equal and positive when the live pressure is lower.
            baroalt = 18400 * tk * (float)(Math.Log10(p1 / p0));
            // Both operands promote to int, so the difference can go negative instead of wrapping.
            // For example, 6554 counts above the base give about 1111.1.
            float speed = 11111f * (tb_adc_rawdata[4] - baro_speed_base) / 65536;
            if (speed < 0)
            {
                // Clamping keeps the square root below from returning NaN.
                speed = 0;
            }
            // Converts pressure to speed and then m/s to km/h. With 1111.1 and tk = 1, the result
            // is √(2222.2 / 1.293) ≈ 41.5 m/s, or about 149 km/h.
            barospeed = (float)Math.Sqrt(2f * speed * tk / 1.293f) * 3.6f;

            // Byte 49 counts hundredths of a volt, so 250 gives 2.5 V.
            rssi_voltage = reportData[49] * .01f;
            rssi_numsticks = reportData[50];
        }

        public override void StartCalibration()
        {
            calibration_active = true;
            // The message box is modal, so this call returns only after the user confirms it. The
            // flag is already set by then.
            System.Windows.Forms.MessageBox.Show(autopilot_control_panel._settings_pages._monitoring_pages.cp_tb_adc_strings.CurrentCalibrationString, _settings_pages._base_autopilot_property_page_strings.WarningTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxDefaultButton.Button1);
        }

        public override void CompleteCalibration()
        {
            // Takes the live AD6 sample as the new zero-current offset.
            ushort cur = tb_adc_rawdata[6];
            // Writes it little-endian into bytes 1–2. For example, 10000 becomes 16 and 39, since
            // 39 × 256 + 16 = 10000.
            reportData[1] = (byte)(cur % 256);
            reportData[2] = (byte)(cur / 256);

            calibration_active = false;
        }
    }
}
