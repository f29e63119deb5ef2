/*
 * Downloads the autopilot's flight log into a temporary file and checks it against the board's
 * memory image, log.bin, then parses it into datasets; a second test checks that erasing leaves no
 * records. Dispose closes the handles and deletes the file. LogDatasetTests checks one dataset's
 * vertical range without any board.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;

namespace autopilot_control_panel.Tests
{
    [Collection("boards")]
    public class LogTests : IDisposable
    {
        private readonly Form1 form;
        private readonly string file = Path.GetTempFileName();

        public LogTests(Boards boards)
        {
            // Each test starts with a fresh log: the stand-in records a few minutes at its start.
            boards.Stop();
            boards.Start();
            form = new Form1();
        }

        public void Dispose()
        {
            form.hid.CloseHandles();
            form.Dispose();
            File.Delete(file);
        }

        /// <summary>
        /// log_class.DownloadLog asks for the file in a dialog and then runs DownloadThreadFunc;
        /// the test gives the file name itself and runs the thread function.
        /// </summary>
        private void DownloadLog()
        {
            // Invoking DownloadThreadFunc directly runs the whole download on the test thread, so
            // the file is complete when this method returns. Before that, the private progress and
            // hidDevice fields are filled in by reflection, and FindTheHid has to succeed.
            log_class log = new log_class();
            log.filename = file;
            typeof(log_class).GetField("progress", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(log, new progress_form());
            typeof(log_class).GetField("hidDevice", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(log, form.hid);
            Assert.True(form.hid.FindTheHid());
            typeof(log_class).GetMethod("DownloadThreadFunc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(log, null);
        }

        private static dumpsampletype RecordedSample(byte[] memory, int n)
        {
            // Copies the 72-byte record n from offset 65536 + 72 × n and marshals it into a
            // dumpsampletype; record 2, for example, starts at 65680.
            IntPtr buffer = Marshal.AllocHGlobal(256);
            Marshal.Copy(memory, 65536 + 72 * n, buffer, 72);
            dumpsampletype sample = (dumpsampletype)Marshal.PtrToStructure(buffer, typeof(dumpsampletype));
            Marshal.FreeHGlobal(buffer);
            return sample;
        }

        [Fact]
        public void DownloadedFileHoldsTheRecordedSamplesAndParsesIntoColumns()
        {
            DownloadLog();
            byte[] memory = File.ReadAllBytes(Path.Combine(Boards.StateDir, "log.bin"));
            string[] lines = File.ReadAllText(file).Split(new[] { "\r\n" }, StringSplitOptions.None);
            string[] header = lines[0].Split(';');
            for (int n = 0; n < 100; n++)
            {
                dumpsampletype sample = RecordedSample(memory, n);
                Assert.Equal(123, sample.controlbyte);
                string[] row = lines[1 + n].Split(';');
                Assert.Equal(sample.samplenumber.ToString(), row[Array.IndexOf(header, "samplenumber")]);
                // voltage1 is shown scaled by 0.1 with one decimal: a raw 120 is expected as 12.0
                // in the current culture's format.
                Assert.Equal((sample.voltage1 * 0.1f).ToString("F1"), row[Array.IndexOf(header, "voltage1")]);
                Assert.Equal(sample.gps_curlat.ToString("F4"), row[Array.IndexOf(header, "gps_curlat")]);
            }

            log_dataset[] datasets = form.OpenLogFile(file);
            // OpenLogFile must return one dataset per header column.
            Assert.Equal(header.Length, datasets.Length);
            log_dataset samplenumber = datasets.Single(d => d.Name == "samplenumber");
            Assert.Equal(Enumerable.Range(0, 100).Select(i => (float)i), samplenumber.raw_data_y.Take(100));
            Assert.Equal(log_dataset_type.bitfield_dataset, datasets.Single(d => d.Name == "ap_status").raw_data_type);
            Assert.InRange(datasets.Single(d => d.Name == "voltage1").raw_data_y.Average(), 10f, 13f);
        }

        [Fact]
        public void EraseEndsAndLeavesNoRecords()
        {
            progress_form pf = form.EraseLog();
            // Erasing runs on the progress form's thread; the test waits up to 30 s for it to end.
            Assert.True(pf.erasing_thread.Join(30000));
            DownloadLog();
            // 123 is the control byte every recorded sample carries in the first test, so no row
            // may end with it.
            Assert.DoesNotContain(File.ReadAllText(file).Split(new[] { "\r\n" }, StringSplitOptions.None), line => line.EndsWith(";123;"));
        }
    }

    public class LogDatasetTests
    {
        [Fact]
        public void TimeLinePastTheEndShowsTheLastSample()
        {
            log_dataset dataset = new log_dataset();
            dataset.SetData(new float[] { 1, 2, 3, 4, 5 }, 5);
            dataset.SetTimeLineSpan(1.5f, 2.0f);
            dataset.FindMinmaxX();
            // The span starts past the last of the five samples, so the range is built around that
            // sample's value, 5, and its midpoint must equal 5 to three decimals.
            dataset.FindMinmaxY();
            // The range is padded on both sides of the sample it spans.
            Assert.Equal(5f, (dataset.minmax_y.fmin + dataset.minmax_y.fmax) / 2, 3);
        }
    }
}
