using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace autopilot_control_panel.Tests
{
    public class MadgwickTests
    {
        [Fact]
        public void SettlesToTheAttitudeOfSteadyReadings()
        {
            // Rolled 30° and at rest: gravity and the earth's field (0.5 north, 0.8 down) as the
            // body sees them.
            double roll = 30 * Math.PI / 180;
            float ay = (float)Math.Sin(roll), az = (float)Math.Cos(roll);
            MadgwickAHRS filter = new MadgwickAHRS(0.02f, 0.5f);
            for (int i = 0; i < 3000; i++)
                filter.Update(0, 0, 0, 0, ay, az, 0.5f, 0.8f * ay, 0.8f * az);
            // Each update steps by Beta * SamplePeriod towards the attitude, so it stays within
            // about that of it.
            double[] expected = { Math.Cos(roll / 2), Math.Sin(roll / 2), 0, 0 };
            for (int i = 0; i < 4; i++)
                Assert.InRange(filter.Quaternion[i], expected[i] - 0.015, expected[i] + 0.015);
        }
    }

    [Collection("boards")]
    public class DashboardTests
    {
        public DashboardTests(Boards boards)
        {
        }

        [Fact]
        public void StationLinesFillTheDashboard()
        {
            Hid hid = new Hid();
            hid.SerialPort.PortName = Boards.StationPort;
            groundstation_dashboard_form dashboard = new groundstation_dashboard_form();
            dashboard.uHid = hid;
            dashboard.Show();
            dashboard.StartMonitoringThread();
            // The dashboard's thread draws through the window's own thread: it is kept running.
            for (int i = 0; i < 60; i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            string Label(string name) => dashboard.Controls.Find(name, true).Single().Text;
            try
            {
                Assert.Equal("1.0.5 / 15.06.2012", Label("VersionLabel"));
                Assert.InRange(float.Parse(Label("VoltageLabel").TrimEnd('V')), 10f, 13f);
                Assert.Contains("55,7", Label("DataLabel"));
                Assert.InRange(dashboard.tm_ap_report.gps_curlat / 100000f, 55.7f, 55.8f);
            }
            finally
            {
                dashboard.StopMonitorigThread();
                dashboard.Close();
            }
        }
    }
}
