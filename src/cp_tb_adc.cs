/*
 * Decodes one telemetry report into eight 16-bit ADC samples, three stored offsets and two RSSI
 * bytes, converts them to readings, and shows them both as eight bar scales and as a multi-line
 * text block. DoMath must run on a filled reportData before GetScale or GetText are useful, since
 * both only read the fields it sets; until then every reading is zero. The scales show raw counts,
 * while the text pairs each raw count with its converted value and localized units.
 */
using System;
using System.Windows.Forms;

namespace autopilot_control_panel
{
	public class cp_tb_adc : _base_autopilot_monitoring_page
	{
		/// <summary>
		/// Converted readings written by DoMath; current is clamped at zero, and barospeed is a
		/// square root of a clamped value, so neither goes negative.
		/// </summary>
		private float  current;
		private float  voltage1;
		private float  voltage2;
		private float  voltage3;
		private float  barospeed;
		private float  baroalt;
		private float  temperature;
		private float  rssi_voltage;
		private int	   rssi_numsticks;
		
		/// <summary>
		/// Offsets read from report bytes 43–48: baro_speed_base is subtracted from AD4,
		/// current_base from AD6, and baro_alt_base is the reference that AD5 is compared against
		/// for altitude.
		/// </summary>
		private ushort baro_speed_base;
		private ushort baro_alt_base;
		private ushort current_base;
		
		/// <summary>
		/// One unsigned sample per channel AD0–AD7, indexed by channel number and shared by the
		/// scales and the text.
		/// </summary>
		private ushort[] tb_adc_rawdata = new ushort[8];
		


		public cp_tb_adc(string name, byte dataId, byte endCalibrationReportId) : base(name, dataId, endCalibrationReportId)
		{
		}

		/// <summary>
		/// Matches the eight entries of tb_adc_rawdata, so sn values 0 to 7 index it directly.
		/// </summary>
		public override int GetScalesCount() { return 8; }
		
		/// <summary>
		/// Configures scale sn to show the raw count of channel sn over the whole unsigned 16-bit
		/// range.
		/// </summary>
		public override void GetScale(int sn, ref Scale sc)
		{
			sc.SetMinmaxDrawing(false, false);
			sc.SetType(scale_type_enum.scale_simple);
			sc.SetValue(tb_adc_rawdata[sn]);
			sc.SetLimits(0.0f, 65536.0f);
			// Spreads the eight scales evenly between 0.1 and 0.9: sn 0 sits at 0.1, and sn 7 at
			// 0.1 + 7·(0.8/7) = 0.9.
			sc.SetPosition(0.1f + sn * ((1.0f - 0.2f) / 7.0f));
			sc.SetNameString("ad" + sn.ToString());
			// The end labels are cleared on every call, so only channel 7 ends up with percentage
			// labels.
			sc.SetMaxString("");
			sc.SetMinString("");

			if (sn == 7)
			{
				sc.SetMinString("0%");
				sc.SetMaxString("100%");
			}
		}
		/// <summary>
		/// Builds one line per channel with the raw count and its converted value; AD4–AD6 also
		/// show their offset, and AD7 shows the RSSI level against a maximum of 4.
		/// </summary>
		public override string GetText() 
		{ 
			string text = "";
			
			text = _settings_pages._monitoring_pages.cp_tb_adc_strings.TelemetryData + ":";
			
			text += "\r\nAD0: " + 
					tb_adc_rawdata[0] + " " + 
					_settings_pages._monitoring_pages.cp_tb_adc_strings.ADCSamples + ", " + 
					_settings_pages._monitoring_pages.cp_tb_adc_strings.Temperature + ": " +
					temperature.ToString("F1") + _settings_pages._base_autopilot_property_page_strings.CelsiusDegrees;
					
			text += "\r\nAD1: " + 
					tb_adc_rawdata[1] + " " + 
					_settings_pages._monitoring_pages.cp_tb_adc_strings.ADCSamples + ", " + 
					_settings_pages._monitoring_pages.cp_tb_adc_strings.Voltage1 + ": " +
					voltage1.ToString("F2") + _settings_pages._base_autopilot_property_page_strings.Volts;

			text += "\r\nAD2: " + 
					tb_adc_rawdata[2] + " " + 
					_settings_pages._monitoring_pages.cp_tb_adc_strings.ADCSamples + ", " + 
					_settings_pages._monitoring_pages.cp_tb_adc_strings.Voltage2 + ": " +
					voltage2.ToString("F2") + _settings_pages._base_autopilot_property_page_strings.Volts;

			text += "\r\nAD3: " + 
					tb_adc_rawdata[3] + " " + 
					_settings_pages._monitoring_pages.cp_tb_adc_strings.ADCSamples + ", " + 
					_settings_pages._monitoring_pages.cp_tb_adc_strings.Voltage3 + ": " +
					voltage3.ToString("F2") + _settings_pages._base_autopilot_property_page_strings.Volts;


			text += "\r\nAD4: " + 
					tb_adc_rawdata[4] + " " + 
					_settings_pages._monitoring_pages.cp_tb_adc_strings.ADCSamples + ", " + 
					_settings_pages._monitoring_pages.cp_tb_adc_strings.Offset + ": " +
					baro_speed_base + ", " +
					_settings_pages._monitoring_pages.cp_tb_adc_strings.BaroSpeed + ": " +
					barospeed.ToString("F2") + " " + _settings_pages._base_autopilot_property_page_strings.Kmph;

			text += "\r\nAD5: " + 
					tb_adc_rawdata[5] + " " + 
					_settings_pages._monitoring_pages.cp_tb_adc_strings.ADCSamples + ", " + 
					_settings_pages._monitoring_pages.cp_tb_adc_strings.Offset + ": " +
					baro_alt_base + ", " +
					_settings_pages._monitoring_pages.cp_tb_adc_strings.BaroAlt + ": " +
					baroalt.ToString("F2") + " " + _settings_pages._base_autopilot_property_page_strings.Meters;

			text += "\r\nAD6: " + 
					tb_adc_rawdata[6] + " " + 
					_settings_pages._monitoring_pages.cp_tb_adc_strings.ADCSamples + ", " + 
					_settings_pages._monitoring_pages.cp_tb_adc_strings.Offset + ": " +
					current_base + ", " +
					_settings_pages._monitoring_pages.cp_tb_adc_strings.Current + ": " +
					this.current.ToString("F2") + " " + _settings_pages._base_autopilot_property_page_strings.Amperes;

			text += "\r\nAD7: " + 
					tb_adc_rawdata[7] + " " + 
					_settings_pages._monitoring_pages.cp_tb_adc_strings.ADCSamples + ", " + 
					_settings_pages._monitoring_pages.cp_tb_adc_strings.RSSIVoltage + ": " +
					rssi_voltage.ToString("F2") + _settings_pages._base_autopilot_property_page_strings.Volts + ", " +
					_settings_pages._monitoring_pages.cp_tb_adc_strings.RSSILevel + ": " +
					rssi_numsticks + " " + 
					_settings_pages._monitoring_pages.cp_tb_adc_strings.OutOf +
					" 4";
					
			return text;
		}

		/// <summary>
		/// Order matters: the offsets must be parsed before current, altitude and speed, and
		/// temperature must be known before altitude and speed.
		/// </summary>
		public override void DoMath()
		{
			int i;
			
			for (i=0; i<8; i++)
			{
				// Each channel is a little-endian byte pair starting at offset 27: channel i uses
				// bytes 27+2i and 28+2i, so channel 7 ends at byte 42. For example, bytes 0x10,
				// 0x27 give 10000.
				tb_adc_rawdata[i]  = (ushort)(reportData[27 + i*2 + 0] + reportData[27 + i * 2 + 1] *256);
			}
			
			baro_speed_base = (ushort)(reportData[43 + 0] + reportData[43 + 1] *256);
			baro_alt_base = (ushort)(reportData[45 + 0] + reportData[45 + 1] *256);
			current_base  = (ushort)(reportData[47 + 0] + reportData[47 + 1] *256);
			
			
			// These are linear conversions. A raw 18000 gives 18000·0.00339 − 61.111 ≈ −0.09
			// degrees, and a full-scale 65535 on AD1 gives about 15.0 V.
			temperature = tb_adc_rawdata[0] * 0.00339f - 61.111f;
			voltage1 = tb_adc_rawdata[1] * (30.0f / 131072.0f);
			voltage2 = tb_adc_rawdata[2] * (30.0f / 131072.0f);
			voltage3 = tb_adc_rawdata[3] * (30.0f / 131072.0f);
			
			
			// Current grows with how far AD6 is above its offset: 1100 against a base of 1000
			// gives 100·0.003814 ≈ 0.38 A, and readings below the base become 0.
			current = ((float)tb_adc_rawdata[6] - current_base) * 0.003814f;
			if (current < 0)
				current = 0;

			
			// Temperature correction shared by altitude and speed; at 0 degrees it is exactly 1.
			float t_factor = 1.0f + temperature / 273.0f;
			// The reference and the current AD5 samples go through the same linear mapping.
			// Altitude is therefore 0 when AD5 equals baro_alt_base, and positive when AD5 drops
			// below it, because hd/h then exceeds 1.
			float hd = 111111.0f * (baro_alt_base / 65536.0f) + 10555.555f;
			float h = 111111.0f * (tb_adc_rawdata[5] / 65536.0f) + 10555.555f;
			baroalt = 18400.0f * t_factor * (float)Math.Log10(hd / h);
			
			
			// P is clamped at 0 so the square root below never sees a negative value; the result
			// is multiplied by 3.6 and shown as km/h in GetText.
			float P  = 11111.111f * ((float)tb_adc_rawdata[4] - baro_speed_base) / 65536.0f;
			if (P < 0)
				P = 0;
			
			barospeed = (float)Math.Sqrt(2.0f * P * t_factor / 1.293f) * 3.6f;
			
			
			// RSSI voltage arrives as a single byte in hundredths of a volt, so 250 gives 2.50 V;
			// byte 50 is the stick count that is shown out of 4.
			rssi_voltage = 0.01f * (float)reportData[49];
			rssi_numsticks = reportData[50];
		}
	}
}
