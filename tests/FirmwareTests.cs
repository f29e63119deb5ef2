/*
 * Checks Form1's firmware flashing and version reading against the boards process and, in one
 * test, a pseudo-terminal station. Each test gets a new Form1 and a temp file holding an 8192-byte
 * image as Intel HEX; flashing tests compare a board's state file with that image. Dispose closes
 * the form's device handles before disposing it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace autopilot_control_panel.Tests
{
    [Collection("boards")]
    public class FirmwareTests : IDisposable
    {
        private readonly Form1 form = new Form1();
        private readonly string file = Path.GetTempFileName();
        /// <summary>
        /// Byte i is (i * 7 + 3) mod 256: 3, 10, 17, and i = 37 gives 262, stored as 6.
        /// </summary>
        private readonly byte[] image = Enumerable.Range(0, 8192).Select(i => (byte)(i * 7 + 3)).ToArray();

        public FirmwareTests(Boards boards)
        {
            // An Intel HEX file of the image: 16-byte data records, then the end record.
            string hex = "";
            // 8192 / 16 = 512 records at addresses 0x0000 to 0x1FF0, all within the 16-bit address
            // field.
            for (int address = 0; address < image.Length; address += 16)
                hex += Record(address, 0, image.Skip(address).Take(16).ToArray());
            File.WriteAllText(file, hex + Record(0, 1, new byte[0]));
        }

        public void Dispose()
        {
            form.hid.CloseHandles();
            form.Dispose();
            File.Delete(file);
        }

        private static string Record(int address, byte type, byte[] data)
        {
            byte[] record = new byte[] { (byte)data.Length, (byte)(address >> 8), (byte)address, type }.Concat(data).ToArray();
            // Negating the byte sum makes every record byte, checksum included, add up to 0 mod
            // 256; the end record 00 00 00 01 gets FF, giving ":00000001FF".
            byte checksum = (byte)(-record.Sum(b => b));
            return ":" + BitConverter.ToString(record.Concat(new[] { checksum }).ToArray()).Replace("-", "") + "\r\n";
        }

        private static byte[] Board(string name)
        {
            // Only the first 8192 bytes are compared, so anything the file holds after them is
            // ignored.
            return File.ReadAllBytes(Path.Combine(Boards.StateDir, name)).Take(8192).ToArray();
        }

        [Fact]
        public void OsdFirmwareIsSentThroughTheAutopilot()
        {
            progress_form pf = form.FlashOsd(file);
            // Waits up to 60 seconds for the progress form's programming thread.
            Assert.True(pf.telemetryprogramming_thread.Join(60000));
            Assert.Equal(image, Board("osd_firmware.bin"));
        }

        [Theory]
        [InlineData("at90usb1287", "autopilot_firmware.bin")]
        [InlineData("at90usb162", "station_firmware.bin")]
        public void BoardIsFlashedThroughDfuProgrammer(string cpu, string board)
        {
            // dfu.cs runs firmware/dfu-programmer.exe next to the program: here the test host.
            string tool = Path.Combine(Application.StartupPath, "firmware", "dfu-programmer.exe");
            Directory.CreateDirectory(Path.Combine(Application.StartupPath, "firmware", "ap_firmware"));
            Directory.CreateDirectory(Path.Combine(Application.StartupPath, "firmware", "ta_firmware"));
            // ln -sf replaces an earlier link, so the theory's second row reuses the same path.
            System.Diagnostics.Process.Start("ln", "-sf \"" + Path.Combine(Boards.StubsDir, "dfu-programmer") + "\" \"" + tool + "\"").WaitForExit();
            // The station gets its bootloader command through the chosen port.
            form.hid.SerialPort.PortName = Boards.StationPort;

            // The thread ends with its result in a message box on the progress window's thread,
            // this one: the test closes it from a timer of this thread.
            string title = null;
            bool ownThread = false;
            System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 100 };
            closer.Tick += (sender, e) =>
            {
                // Polled every 100 ms; any open form whose type is named MessageBoxForm counts as
                // the result box.
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (box == null)
                    return;
                closer.Stop();
                title = box.Text;
                // InvokeRequired is false only when the box was created on this thread.
                ownThread = !box.InvokeRequired;
                box.Close();
            };
            closer.Start();
            progress_form pf = form.FlashThroughDFU(file, cpu);
            // Up to 600 rounds of 100 ms, about 60 seconds; DoEvents lets the timer tick and the
            // box appear.
            for (int i = 0; i < 600 && title == null; i++)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }
            closer.Dispose();
            Assert.Equal(dfu_strings.DFUTitle, title);
            Assert.True(ownThread);
            // With the box closed the thread has only to finish, so 10 seconds are allowed.
            Assert.True(pf.dfu_thread.Join(10000));
            Assert.Equal(image, Board(board));
        }

        [Fact]
        public void StationVersionThatCannotBeReadLeavesThePortClosed()
        {
            // A station whose status line is cut short, so that reading it fails after the port
            // is open.
            string link = Path.Combine(Path.GetTempPath(), "autopilot-test-short-station");
            // Removed first because os.symlink fails when the path already exists.
            File.Delete(link);
            // The script opens a raw pseudo-terminal, links its slave side at the given path,
            // prints ready, then writes the same short $GSSTA line every 50 ms until killed.
            ProcessStartInfo info = new ProcessStartInfo("python3", "-c \"import os,sys,time,tty; m,s=os.openpty(); tty.setraw(s); os.symlink(os.ttyname(s),sys.argv[1]); print('ready',flush=True); [os.write(m,b'$GSSTA,1\\n') and time.sleep(0.05) for _ in iter(int,1)]\" " + link);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.EnvironmentVariables.Remove("LD_PRELOAD");
            using (Process station = Process.Start(info))
            {
                try
                {
                    Assert.Equal("ready", station.StandardOutput.ReadLine());
                    form.hid.SerialPort.PortName = link;
                    pp_versions versions = form.settingsPages.OfType<pp_versions>().Single();
                    Assert.False(versions.DownloadSettingsThroughCOM(form.hid, new ToolStripStatusLabel(), new ToolStripProgressBar(), new StatusStrip()));
                    // Reading failed after the port was opened, and the call must still leave it
                    // closed.
                    Assert.False(form.hid.SerialPort.IsOpen);
                }
                finally
                {
                    // Ends the endless writes; the link goes even when an assertion fails.
                    station.Kill();
                    File.Delete(link);
                }
            }
        }

        [Fact]
        public void VersionsOfBothBoardsAreShown()
        {
            form.hid.SerialPort.PortName = Boards.StationPort;
            string versions = form.FirmwareVersions();
            Assert.Contains(firmware_versions_strings.AutopilotFirmwareVersion + ": 2.1.7", versions);
            Assert.Contains(firmware_versions_strings.GroundStationFirmwareVersion + ": 1.0.5", versions);
            Assert.Contains(firmware_versions_strings.GroundStationFirmwareDate + ": 15.06.2012", versions);
        }
    }
}
