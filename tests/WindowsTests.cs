/*
 * Gathers smaller tests: an attitude filter fed steady readings, and three windows against the
 * running boards. The first window is the IMU monitor, reading a serial link named by the
 * BOARDS_IMU_LINK environment variable. The others are a ground-station servo command that the
 * board writes into station_settings.json, and the ground-station dashboard filled by its
 * monitoring thread. The board tests' constructors take the fixture only to join the "boards"
 * collection.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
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
            // 3000 steady updates with no rotation give the filter time to settle.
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
    public class ImuMonitorTests
    {
        public ImuMonitorTests(Boards boards)
        {
        }

        [Fact]
        public void ImuLinesAreShown()
        {
            IMUMonitorForm monitor = new IMUMonitorForm();
            monitor.Show();
            // The port menu lists /dev ports; the test's board is elsewhere, so its item is made
            // here and handed to the menu's own handler.
            MethodInfo select = typeof(IMUMonitorForm).GetMethod("selectComPort_Click", BindingFlags.NonPublic | BindingFlags.Instance);
            object[] item = { new ToolStripMenuItem(Environment.GetEnvironmentVariable("BOARDS_IMU_LINK")), EventArgs.Empty };
            select.Invoke(monitor, item);
            // Choosing a port again closes the one chosen before.
            FieldInfo port = typeof(IMUMonitorForm).GetField("serialPort", BindingFlags.NonPublic | BindingFlags.Instance);
            SerialPort first = (SerialPort)port.GetValue(monitor);
            select.Invoke(monitor, item);
            Assert.False(first.IsOpen);
            // Pumps messages for about 3 s so lines from the port reach the label.
            for (int i = 0; i < 60; i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            try
            {
                string text = monitor.Controls.Find("label1", true).Single().Text;
                Assert.Contains("Gyro:", text);
                Assert.Contains("Roll:", text);
            }
            finally
            {
                monitor.Close();
            }
        }
    }

    [Collection("boards")]
    public class GroundStationServoTests
    {
        public GroundStationServoTests(Boards boards)
        {
        }

        [Fact]
        public void ServoEditorMovesThePan()
        {
            pp_gs station = new pp_gs("pp_gs", 0, 1, 0);
            station.SetHid(new Hid());
            station._hid.SerialPort.PortName = Boards.StationPort;
            // The port is opened before UpdateServo and closed after it, so the command goes out
            // on this one connection.
            station._hid.SerialPort.Open();
            station.servo_type = 0;
            station.UpdateServo(1810);
            station._hid.SerialPort.Close();
            string state = "";
            // Polls for up to 5 s, since the board writes its state file in its own time; the text
            // is matched with the space after the colon, as written in the file.
            for (int i = 0; i < 50 && !state.Contains("\"pan_us\": 1810"); i++)
            {
                Thread.Sleep(100);
                state = System.IO.File.ReadAllText(System.IO.Path.Combine(Boards.StateDir, "station_settings.json"));
            }
            Assert.Contains("\"pan_us\": 1810", state);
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
            // The Hid with the station port is handed over before the monitoring thread starts.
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
                // The voltage label ends in V, which is trimmed before parsing with the current
                // culture.
                Assert.InRange(float.Parse(Label("VoltageLabel").TrimEnd('V')), 10f, 13f);
                Assert.Contains("55,7", Label("DataLabel"));
                // Here gps_curlat holds degrees times 100000, so dividing gives the 55.7 to 55.8
                // band.
                Assert.InRange(dashboard.tm_ap_report.gps_curlat / 100000f, 55.7f, 55.8f);
            }
            finally
            {
                // The monitoring thread is stopped before the window closes.
                dashboard.StopMonitorigThread();
                dashboard.Close();
            }
        }
    }
}
