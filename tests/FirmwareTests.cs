using System;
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
        private readonly byte[] image = Enumerable.Range(0, 8192).Select(i => (byte)(i * 7 + 3)).ToArray();

        public FirmwareTests(Boards boards)
        {
            // An Intel HEX file of the image: 16-byte data records, then the end record.
            string hex = "";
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
            byte checksum = (byte)(-record.Sum(b => b));
            return ":" + BitConverter.ToString(record.Concat(new[] { checksum }).ToArray()).Replace("-", "") + "\r\n";
        }

        private static byte[] Board(string name)
        {
            return File.ReadAllBytes(Path.Combine(Boards.StateDir, name)).Take(8192).ToArray();
        }

        [Fact]
        public void OsdFirmwareIsSentThroughTheAutopilot()
        {
            progress_form pf = form.FlashOsd(file);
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
            System.Diagnostics.Process.Start("ln", "-sf \"" + Path.Combine(Boards.StubsDir, "dfu-programmer") + "\" \"" + tool + "\"").WaitForExit();
            // The station gets its bootloader command through the chosen port.
            form.hid.SerialPort.PortName = Boards.StationPort;

            progress_form pf = form.FlashThroughDFU(file, cpu);
            // The thread ends with its result in a message box of its own: the test closes it.
            Form box = null;
            for (int i = 0; i < 600 && box == null; i++)
            {
                Thread.Sleep(100);
                box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
            }
            Assert.NotNull(box);
            Assert.Equal(dfu_strings.DFUTitle, box.Text);
            box.BeginInvoke(new MethodInvoker(box.Close));
            Assert.True(pf.dfu_thread.Join(10000));
            Assert.Equal(image, Board(board));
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
