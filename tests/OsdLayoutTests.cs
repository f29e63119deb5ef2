/*
 * Checks the on-screen display layout pages against the running boards. An item moved on screen 1
 * must survive an upload and download, and a save and load of the settings file, without touching
 * screen 2. The layout editor must change its check boxes on the window's thread, and the early
 * preview must draw inside its margins. Each board test gets a new Form1 pointed at the station
 * port and a temporary file, both cleaned up in Dispose.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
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
            // Each screen number is expected on exactly one pp_telemetry_layout page.
            return form.settingsPages.OfType<pp_telemetry_layout>().Single(p => p.screen_num == number);
        }

        [Fact]
        public void MovedItemComesBackFromTheAutopilotAndFromTheSettingsFile()
        {
            // An empty result string means the download reported no errors.
            Assert.Equal("", form.DownloadSettings());
            byte screen2X = Screen(2).parameters[16].x;
            Screen(1).parameters[16].x = 2;
            Screen(1).parameters[16].y = 17;
            Assert.Equal("", form.UploadSettings());
            Screen(1).parameters[16].x = 0;
            Assert.Equal("", form.DownloadSettings());
            Assert.Equal(2, Screen(1).parameters[16].x);
            Assert.Equal(17, Screen(1).parameters[16].y);
            // Screen 2's item 16 keeps its first value, so writing screen 1 did not spill into
            // screen 2.
            Assert.Equal(screen2X, Screen(2).parameters[16].x);

            // The file holds every page; the screens' groups must not spoil the others' values.
            // (Loading on_rc_loss = false would ask the user to confirm it.)
            form.settingsPages.OfType<pp_engagement>().Single().on_rc_loss = true;
            form.settingsPages.OfType<pp_horizon>().Single().horizon_pitch_range = "35";
            form.settingsPages.OfType<pp_gs>().Single().tracking_off_distance = "45";
            form.SaveSettings(file);
            form.ResetSettings();
            bool loaded;
            // The results text is passed as the assertion's message, so a failed load shows why.
            string results = form.LoadSettings(file, out loaded);
            Assert.True(loaded, results);
            Assert.Equal(2, Screen(1).parameters[16].x);
            Assert.Equal(17, Screen(1).parameters[16].y);
            Assert.Equal("35 " + _base_autopilot_property_page_strings.Degrees, form.settingsPages.OfType<pp_horizon>().Single().horizon_pitch_range);
            Assert.Equal("45 " + _base_autopilot_property_page_strings.Meters, form.settingsPages.OfType<pp_gs>().Single().tracking_off_distance);
        }

        [Fact]
        public void EditorSetsItsCheckBoxesOnItsOwnThread()
        {
            telemetry_layout_form editor = new telemetry_layout_form(Screen(1));
            editor.Show();
            // Waits up to 2 s, pumping messages, for the editor to start its worker thread.
            for (int i = 0; i < 40 && editor.TelemetryLayoutThread == null; i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            // The worker marks the hovered item's check box.
            ConcurrentQueue<int> threads = new ConcurrentQueue<int>();
            foreach (Control box in editor.Controls.Find("vcb", true))
                box.BackColorChanged += (sender, e) => threads.Enqueue(Thread.CurrentThread.ManagedThreadId);
            lock (editor)
            {
                // Both coordinates are set inside lock (editor), so code that reads them under the
                // same lock sees them together; with item 1 at x = 3, mouse_x is 3 × 18 + 9 = 63.
                Screen(1).mouse_x = Screen(1).parameters[1].x * 18 + 9;
                Screen(1).mouse_y = 8;
            }
            for (int i = 0; i < 40 && threads.IsEmpty; i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            editor.Close();
            Assert.NotEmpty(threads);
            // The test thread created the editor, so every recorded change must have been made on
            // the window's thread, not on the worker.
            Assert.All(threads, id => Assert.Equal(Thread.CurrentThread.ManagedThreadId, id));
        }
    }

    public class EarlyOsdPreviewTests
    {
        [Fact]
        public void PreviewIsDrawnInsideItsMarginsAndDoesNotGrow()
        {
            using (Bitmap bitmap = new Bitmap(1200, 40))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                telemetry_screen screen = new telemetry_screen();
                // Wider than the preview's own 1000 px picture.
                screen.Assign(g, new Rectangle(0, 0, 1200, 40), 10, 5);
                screen.draw();
                float[] transform = g.Transform.Elements;
                screen.draw();
                // The second draw must leave the transform as the first did, so drawing does not
                // stack its scaling or offset.
                Assert.Equal(transform, g.Transform.Elements);
                // The corner at the margins, (10, 5), is opaque blue, while (5, 2) inside the
                // margin stays fully transparent, as the new bitmap started.
                Assert.Equal(Color.FromArgb(255, 0, 0, 255).ToArgb(), bitmap.GetPixel(10, 5).ToArgb());
                Assert.Equal(0, bitmap.GetPixel(5, 2).A);
            }
        }
    }
}
