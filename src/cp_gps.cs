/*
 * Shows a GPS telemetry report as two compass dials and a block of localized text. DoMath copies
 * the raw reportData bytes, minus the first byte, into the gps_report structure through an
 * unmanaged buffer. Every other method reads the fields that call left behind, so DoMath must run
 * on fresh data before the dials, text or coordinate getters reflect it. Latitudes and longitudes
 * are held in minutes and divided by 60 to give degrees. The string getters format the start
 * position with a dot as the decimal separator.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using autopilot_control_panel;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace autopilot_control_panel
{
    public class cp_gps : _base_autopilot_monitoring_page
    {
        /// <summary>
        /// Overwritten as a whole by each DoMath call; its fields are read by all other methods.
        /// </summary>
        public gps_report_type gps_report;
        public String str;

        public cp_gps(String name, Byte dataId, Byte endCalibrationReportId)
            : base(name, dataId, endCalibrationReportId)
        {
        }

        public override int GetScalesCount()
        {
            return 2;
        }

        public override void GetScale(int sn, ref Scale sc)
        {
            sc.SetMinmaxDrawing(false, false);
            sc.SetType(scale_type_enum.scale_compass);
            sc.SetRadius(0.22f);
            // Centers the two dials at 0.25 (sn 0) and 0.75 (sn 1); with radius 0.22 they span
            // 0.03 to 0.47 and 0.53 to 0.97, so they don't overlap.
            sc.SetPosition(0.25f + 0.5f * sn);
            switch (sn)
            {
                case 0: sc.SetValue(gps_report.curheading); sc.SetType(scale_type_enum.scale_compass); break;
                // Replaces the compass type set above, so only the heading dial stays a compass.
                case 1: sc.SetValue(gps_report.bearing_to_base); sc.SetType(scale_type_enum.scale_bearing); break;
                // Reached only for sn outside 0..1, which the count of 2 excludes.
                default: sc.SetNameString(""); break;
            }
        }

        public override String GetText()
        {
            // Any fixmode other than 1 or 2, including 0, keeps this no-fix text.
            String fixmode_str = _settings_pages._monitoring_pages.cp_gps_strings.NoFixString;
            if (gps_report.fixmode == 1)
            {
                fixmode_str = "2D";
            }
            if (gps_report.fixmode == 2)
            {
                fixmode_str = "3D";
            }

            String ret = "";
            ret = _settings_pages._monitoring_pages.cp_gps_strings.GPSModuleData + ":";
            ret += " " + _settings_pages._monitoring_pages.cp_gps_strings.SatellitesUsed + " " + gps_report.numsatellites.ToString() + ", " + _settings_pages._monitoring_pages.cp_gps_strings.FixMode + ": " + fixmode_str;
            // Shows Yes only for a positive flag. A zero flag adds the count of valid GPS data
            // strings received so far, while a negative flag shows No without it.
            ret += "\r\n - " + _settings_pages._monitoring_pages.cp_gps_strings.StartPositionCaptured + ": " + ((gps_report.gps_initialized > 0) ? _settings_pages._base_autopilot_property_page_strings.Yes : _settings_pages._base_autopilot_property_page_strings.No) + ((gps_report.gps_initialized == 0) ? (", " + _settings_pages._monitoring_pages.cp_gps_strings.GPSDataStrings + ": " + gps_report.gps_numvalidstrings.ToString()) : "");
            // Minutes become degrees, with the sign moved into the hemisphere word: startlat -3000
            // gives 50.000000 degrees, South. Zero counts as North.
            ret += "\r\n - " + _settings_pages._monitoring_pages.cp_gps_strings.StartLat + ": " + Math.Abs(gps_report.startlat / 60).ToString("F6") + " " + _settings_pages._base_autopilot_property_page_strings.Degrees + ", " + ((gps_report.startlat >= 0) ? _settings_pages._monitoring_pages.cp_gps_strings.NorthHemisphere : _settings_pages._monitoring_pages.cp_gps_strings.SouthHemisphere);
            ret += "\r\n - " + _settings_pages._monitoring_pages.cp_gps_strings.StartLon + ": " + Math.Abs(gps_report.startlon / 60).ToString("F6") + " " + _settings_pages._base_autopilot_property_page_strings.Degrees + ", " + ((gps_report.startlon >= 0) ? _settings_pages._monitoring_pages.cp_gps_strings.EastHemisphere : _settings_pages._monitoring_pages.cp_gps_strings.WestHemisphere);
            ret += "\r\n - " + _settings_pages._monitoring_pages.cp_gps_strings.StartAlt + ": " + gps_report.startalt.ToString("F1") + " " + _settings_pages._base_autopilot_property_page_strings.Meters + " " + _settings_pages._monitoring_pages.cp_gps_strings.AboveSeaLevel;
            ret += "\r\n - " + _settings_pages._monitoring_pages.cp_gps_strings.CurLat + ": " + Math.Abs(gps_report.curlat / 60).ToString("F6") + " " + _settings_pages._base_autopilot_property_page_strings.Degrees + ", " + ((gps_report.curlat >= 0) ? _settings_pages._monitoring_pages.cp_gps_strings.NorthHemisphere : _settings_pages._monitoring_pages.cp_gps_strings.SouthHemisphere);
            ret += "\r\n - " + _settings_pages._monitoring_pages.cp_gps_strings.CurLon + ": " + Math.Abs(gps_report.curlon / 60).ToString("F6") + " " + _settings_pages._base_autopilot_property_page_strings.Degrees + ", " + ((gps_report.curlon >= 0) ? _settings_pages._monitoring_pages.cp_gps_strings.EastHemisphere : _settings_pages._monitoring_pages.cp_gps_strings.WestHemisphere);
            ret += "\r\n - " + _settings_pages._monitoring_pages.cp_gps_strings.CurAlt + ": " + gps_report.curalt.ToString("F1") + " " + _settings_pages._base_autopilot_property_page_strings.Meters + " " + _settings_pages._monitoring_pages.cp_gps_strings.AboveSeaLevel;
            ret += "\r\n - " + _settings_pages._monitoring_pages.cp_gps_strings.Distance + ": " + gps_report.distance.ToString("F1") + " " + _settings_pages._base_autopilot_property_page_strings.Meters + ", " + _settings_pages._monitoring_pages.cp_gps_strings.AltitudeAboveStartPoint + ": " + gps_report.dz.ToString("F1") + " " + _settings_pages._base_autopilot_property_page_strings.Meters;
            ret += "\r\n - " + _settings_pages._monitoring_pages.cp_gps_strings.CurSpeed + ": " + gps_report.curspeed.ToString("F1") + " " + _settings_pages._base_autopilot_property_page_strings.Kmph;

            // Joins the speed line without a line break.
            ret += " - timestamp: " + gps_report.timestamp.ToString();
            return ret;
        }

        public override void DoMath()
        {
            // The 256-byte buffer must hold at least Marshal.SizeOf(gps_report) bytes.
            IntPtr buf = Marshal.AllocHGlobal(256);

            // Skips reportData[0]; the copy throws if reportData is shorter than one plus the
            // structure size.
            Marshal.Copy(reportData, 1, buf, Marshal.SizeOf(gps_report));
            gps_report = (gps_report_type)Marshal.PtrToStructure(buf, typeof(gps_report_type));

            Marshal.FreeHGlobal(buf);
        }

        public string GetLatForGoogle()
        {
            // Zero means the start position was not captured and yields the bare "0".
            if (gps_report.startlat != 0)
            {
                string gpsc = (gps_report.startlat / 60).ToString("F6");
                // F6 uses the current culture's decimal separator, so "50,123456" under a comma
                // culture becomes "50.123456".
                gpsc = Regex.Replace(gpsc, "[\\,]", ".");
                return gpsc;
            }
            else
                return "0";
        }

        public string GetLonForGoogle()
        {
            // Same rules as GetLatForGoogle, applied to the start longitude.
            if (gps_report.startlon != 0)
            {

                string gpsc = (gps_report.startlon / 60).ToString("F6");

                gpsc = Regex.Replace(gpsc, "[\\,]", ".");
                return gpsc;
            }
            else
                return "0";
        }

        public float GetLat()
        {
            // Converts minutes to radians: startlat * PI / (60 * 180). Southern latitudes are
            // negative; a latitude of zero, not captured, returns 0.
            if (gps_report.startlat != 0)
            {
                // Example: 5400 minutes (90 degrees) gives about 1.5708.
                return (float)(gps_report.startlat * Math.PI / 10800);
            }
            return 0;
        }
    }
}
