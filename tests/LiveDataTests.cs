/*
 * Drives the main window's report loop against the running boards and checks what reaches the
 * monitoring pages. It covers GPS fix and position, the ADC and current-sensor texts, a southern
 * latitude in radians, and a compass calibration whose limits must appear in the board's
 * calibration.json. xUnit builds a new instance, and so a new Form1, for every test.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace autopilot_control_panel.Tests
{
    [Collection("boards")]
    public class LiveDataTests : IDisposable
    {
        private readonly Form1 form = new Form1();

        /// <summary>
        /// The Boards argument only ties the class to the collection fixture; it is not kept.
        /// </summary>
        public LiveDataTests(Boards boards)
        {
        }

        public void Dispose()
        {
            form.hid.CloseHandles();
            form.Dispose();
        }

        private T Page<T>()
        {
            return form.monitoringPages.OfType<T>().Single();
        }

        [Fact]
        public void StreamedReportsReachThePagesWaitingForThem()
        {
            string adcBefore = Page<cp_tb_adc>().GetText();
            string currentBefore = Page<cp_currentsensor>().GetText();
            for (int i = 0; i < 60; i++)
                form.ReadAndDispatchReport();
            // curlat is in minutes, so dividing by 60 gives degrees in the 55.7 to 55.8 band.
            Assert.Equal(2, Page<cp_gps>().gps_report.fixmode);
            Assert.InRange(Page<cp_gps>().gps_report.curlat / 60, 55.7, 55.8);
            Assert.NotEqual(adcBefore, Page<cp_tb_adc>().GetText());
            Assert.NotEqual(currentBefore, Page<cp_currentsensor>().GetText());
        }

        [Fact]
        public void SouthernStartLatitudeGivesNegativeRadians()
        {
            cp_gps gps = Page<cp_gps>();
            byte[] report = new byte[65];
            report[1] = 172;
            // startlat, in minutes: 33.525° S.
            BitConverter.GetBytes(-2011.5f).CopyTo(report, 6);
            gps.SetReportData(report);
            gps.DoMath();
            // -2011.5 minutes is -33.525°, and -2011.5 × π / 10800 ≈ -0.58512 rad, compared to
            // five decimals.
            Assert.Equal(-2011.5 * Math.PI / 10800, gps.GetLat(), 5);
        }

        [Fact]
        public void CompassCalibrationReportIsTakenByTheAutopilot()
        {
            cp_magnetic compass = Page<cp_magnetic>();
            for (int i = 0; i < 20; i++)
                form.ReadAndDispatchReport();
            compass.StartCalibration();
            for (int i = 0; i < 100; i++)
                form.ReadAndDispatchReport();
            Assert.True(form.SendCalibration(compass));
            byte[] sent = new byte[65];
            compass.GetReportData(ref sent);
            Assert.Equal(121, sent[5]);
            // Six signed little-endian 16-bit values from bytes 6 to 17: bytes 0x38, 0xFF give
            // 65336, which the short cast turns into -200. The first three are the minimums, the
            // last three the maximums.
            int[] expected = Enumerable.Range(0, 6).Select(i => (int)(short)(sent[6 + 2 * i] + sent[7 + 2 * i] * 256)).ToArray();

            string file = Path.Combine(Boards.StateDir, "calibration.json");
            string taken = "";
            // The board writes the file in its own time, so it is reread every 100 ms for up to 5
            // s, with whitespace removed, until the first minimum appears.
            for (int i = 0; i < 50 && !taken.Contains("[" + expected[0] + ","); i++)
            {
                Thread.Sleep(100);
                taken = Regex.Replace(File.ReadAllText(file), "\\s", "");
            }
            Assert.Contains("\"compass_min\":[" + string.Join(",", expected.Take(3)) + "]", taken);
            Assert.Contains("\"compass_max\":[" + string.Join(",", expected.Skip(3)) + "]", taken);
        }
    }
}
