/*
 * Checks the link to the board at the lowest level. One test writes a raw request through Hid and
 * waits for its answer. The other builds the main window while the boards are stopped, then checks
 * that the window connects at the next settings download once the boards run again.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace autopilot_control_panel.Tests
{
    [Collection("boards")]
    public class HidTests
    {
        private readonly Boards boards;

        public HidTests(Boards boards)
        {
            this.boards = boards;
        }

        [Fact]
        public void FindsTheBoardAndReadsTheAnswerToARequest()
        {
            Hid hid = new Hid();
            Assert.True(hid.FindTheHid());
            Assert.Equal(65, hid.Capabilities.InputReportByteLength);
            byte[] request = new byte[65];
            // The payload starts at index 1 and index 0 stays zero; byte 5 carries the request
            // code 20.
            request[1] = 0x55; request[2] = 0xAA; request[3] = 0x55; request[4] = 0xAA;
            request[5] = 20;
            Assert.True(hid.WriteOutputReportBlocking(request));
            byte[] report = new byte[65];
            // Other reports can arrive first, so up to 100 are read until one with 22 in byte 1,
            // the answer's code, turns up.
            for (int i = 0; i < 100 && report[1] != 22; i++)
                hid.ReadInputReportWithTimeout(ref report);
            Assert.Equal(22, report[1]);
            Assert.NotEqual(0, report[2] + report[3] + report[4]);
            hid.CloseHandles();
        }

        [Fact]
        public void MainWindowFindsTheBoardAtTheNextExchangeOnceItRuns()
        {
            boards.Stop();
            try
            {
                using (Form1 form = new Form1())
                {
                    ToolStripStatusLabel label = form.Controls.OfType<StatusStrip>().Single().Items.OfType<ToolStripStatusLabel>().Single();
                    Assert.False(form.hid.myDeviceDetected);
                    string notConnected = label.Text;
                    form.hid.SerialPort.PortName = Boards.StationPort;
                    boards.Start();
                    Assert.DoesNotContain("pp_versions", form.DownloadSettings());
                    Assert.True(form.hid.myDeviceDetected);
                    Assert.NotEqual(notConnected, label.Text);
                    form.hid.CloseHandles();
                }
            }
            finally
            {
                // Runs even when an assertion fails, so the tests after this one find the boards
                // running.
                boards.Start();
            }
        }
    }
}
