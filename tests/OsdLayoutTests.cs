using System;
using System.IO;
using System.Linq;
using autopilot_control_panel._settings_pages;
using Xunit;

namespace autopilot_control_panel.Tests
{
    [Collection("boards")]
    public class OsdLayoutTests : IDisposable
    {
        private readonly Form1 form = new Form1();
        private readonly string file = Path.GetTempFileName();

        public OsdLayoutTests(Boards boards)
        {
            form.hid.SerialPort.PortName = Boards.StationPort;
        }

        public void Dispose()
        {
            form.hid.CloseHandles();
            form.Dispose();
            File.Delete(file);
        }

        private pp_telemetry_layout Screen(int number)
        {
            return form.settingsPages.OfType<pp_telemetry_layout>().Single(p => p.screen_num == number);
        }

        [Fact]
        public void MovedItemComesBackFromTheAutopilotAndFromTheSettingsFile()
        {
            Assert.Equal("", form.DownloadSettings());
            byte screen2X = Screen(2).parameters[16].x;
            Screen(1).parameters[16].x = 2;
            Screen(1).parameters[16].y = 17;
            Assert.Equal("", form.UploadSettings());
            Screen(1).parameters[16].x = 0;
            Assert.Equal("", form.DownloadSettings());
            Assert.Equal(2, Screen(1).parameters[16].x);
            Assert.Equal(17, Screen(1).parameters[16].y);
            Assert.Equal(screen2X, Screen(2).parameters[16].x);

            // The file holds every page; the screens' groups must not spoil the others' values.
            // (Loading on_rc_loss = false would ask the user to confirm it.)
            form.settingsPages.OfType<pp_engagement>().Single().on_rc_loss = true;
            form.settingsPages.OfType<pp_horizon>().Single().horizon_pitch_range = "35";
            form.settingsPages.OfType<pp_gs>().Single().tracking_off_distance = "45";
            form.SaveSettings(file);
            form.ResetSettings();
            bool loaded;
            string results = form.LoadSettings(file, out loaded);
            Assert.True(loaded, results);
            Assert.Equal(2, Screen(1).parameters[16].x);
            Assert.Equal(17, Screen(1).parameters[16].y);
            Assert.Equal("35 " + _base_autopilot_property_page_strings.Degrees, form.settingsPages.OfType<pp_horizon>().Single().horizon_pitch_range);
            Assert.Equal("45 " + _base_autopilot_property_page_strings.Meters, form.settingsPages.OfType<pp_gs>().Single().tracking_off_distance);
        }
    }
}
