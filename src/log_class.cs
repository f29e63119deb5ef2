/*
 * Runs two background operations against the HID device: erasing the flight log, and downloading
 * it into a memory image. The downloaded image is then written out as a semicolon separated text
 * file. EraseLog and DownloadLog first store the progress form and the device in fields that the
 * thread functions use, then start a thread and spin until it is alive. The download thread
 * collects 60-byte packets into data_received, marks each in packets_received and re-requests gaps
 * until none are missing. It then calls SaveFile, which decodes fixed-size dumpsampletype records
 * from the image, writes them and closes the progress form.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace autopilot_control_panel {
    /// <summary>
    /// Erases the flight log on the device, or downloads it and stores it as a semicolon separated file.
    /// </summary>
    internal class log_class {
        /// <summary>
        /// Scratch record reused by SaveFile for each decoded sample; its marshalled size sets the
        /// record stride.
        /// </summary>
        public dumpsampletype dumpsample;
        /// <summary>
        /// Target path chosen in DownloadLog and read by SaveFile.
        /// </summary>
        public string filename;
        /// <summary>
        /// Shared with the worker threads, which update it and finally close it.
        /// </summary>
        private progress_form progress;
        private Hid hidDevice;
        /// <summary>
        /// One flag per 60-byte packet; the download loops consider indices 0..34952.
        /// </summary>
        private bool[] packets_received = new bool[34954];
        /// <summary>
        /// Memory image of the log: packet n lands at offset n * 60, so packet 34952 ends at offset
        /// 2097180, inside the 2097212-byte array.
        /// </summary>
        private byte[] data_received = new byte[2097212];

        public log_class() {
            Array.Clear(packets_received, 0, packets_received.Length);
            Array.Clear(data_received, 0, data_received.Length);
        }

        /// <summary>
        /// Starts erasing the log in a background thread.
        /// </summary>
        public void EraseLog(ref progress_form frm, ref Hid hid) {
            // These fields must be set before the thread starts, because EraseThreadFunc reads
            // them.
            progress = frm;
            hidDevice = hid;
            progress.Text = log_strings.ErasingLog;
            progress.erasing_thread = new Thread(new ThreadStart(EraseThreadFunc));
            progress.erasing_thread.Start();
            // Returns only once the thread has started running.
            do {
            } while (!progress.erasing_thread.IsAlive);
        }

        /// <summary>
        /// Asks for a target file and starts downloading the log in a background thread.
        /// </summary>
        public void DownloadLog(ref progress_form frm, ref Hid hid) {
            progress = frm;
            hidDevice = hid;
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.Title = log_strings.SavingLog;
            saveDialog.AddExtension = true;
            saveDialog.AutoUpgradeEnabled = true;
            saveDialog.DefaultExt = "*.log";
            saveDialog.Filter = log_strings.LogFileFilter;
            // Cancelling the dialog closes the progress form, and no thread is started.
            if (saveDialog.ShowDialog() != DialogResult.OK) {
                progress.Close();
                return;
            }
            filename = saveDialog.FileName;
            progress.downloading_thread = new Thread(new ThreadStart(DownloadThreadFunc));
            progress.downloading_thread.Start();
            do {
            } while (!progress.downloading_thread.IsAlive);
        }

        private void EraseThreadFunc() {
            bool finished = false;
            byte[] report = new byte[65];
            // Progress is measured from address 65536, so the display shows 0 until a type 254
            // report supplies an address.
            int eraseAddress = 65536;
            while (!finished) {
                Array.Clear(report, 0, report.Length);
                LogReadInputReport(ref report);
                // Report type 254 carries the current erase address as a 32-bit little-endian
                // value in bytes 2..5; other reports keep the previous address.
                if (report[1] == 254) {
                    eraseAddress = report[2] + (report[3] << 8) + (report[4] << 16) + (report[5] << 24);
                }
                // The span above 65536 is about 2031616 bytes, so dividing by 2031 gives roughly
                // 0..1000 and dividing by 20316.16 gives a percentage. For example, address
                // 1081344 gives 500 and 50.0%.
                progress.UpdateProgress((eraseAddress - 65536) / 2031);
                progress.label1.Text = log_strings.Erased + ": " + (eraseAddress - 65536).ToString() + autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Bytes + ", " + ((eraseAddress - 65536) / 20316.16f).ToString("F1") + "%";
                // Finishing needs both an address of at least 2096128 and a report whose type byte
                // is 170, so an earlier 170 report does not end the loop.
                if (eraseAddress >= 2096128 && report[1] == 170) {
                    finished = true;
                }
            }
            progress.Close();
        }

        private void DownloadThreadFunc() {
            int loopCount = 0;
            bool finished = false;
            int missingCount = 0;
            int firstMissing;
            int gapLength;
            int packetIndex;
            byte[] report = new byte[65];
            // Both arrays are cleared so that each download starts with every packet marked
            // missing.
            Array.Clear(packets_received, 0, packets_received.Length);
            Array.Clear(data_received, 0, data_received.Length);
            while (!finished) {
                do {
                    // The missing count and the progress display are refreshed only every 50
                    // reads, so missingCount can lag behind the packets received since then.
                    if (loopCount % 50 == 0) {
                        missingCount = 0;
                        for (int i = 0; i < 34953; i++) {
                            if (!packets_received[i]) {
                                missingCount++;
                            }
                        }
                        progress.SuspendLayout();
                        progress.label1.Text = log_strings.Downloaded + ": " + (100f - missingCount * 100f / 34953f).ToString("F1") + "%, " + (60f * (34953f - missingCount) / 1024f).ToString("F1") + " " + log_strings.KBoutOf2MB;
                        // Progress is scaled to 0..1000: with 1000 packets missing, integer
                        // division gives 1000 - 28 = 972, and the label shows 97.1%.
                        progress.UpdateProgress(1000 - missingCount * 1000 / 34953);
                        progress.Refresh();
                        progress.ResumeLayout();
                    }
                    loopCount++;
                    Array.Clear(report, 0, report.Length);
                    LogReadInputReport(ref report);
                    // Type 85 reports are data packets: a 24-bit little-endian packet index in
                    // bytes 2..4 and 60 payload bytes starting at byte 5.
                    if (report[1] == 85) {
                        packetIndex = report[2] + (report[3] << 8) + (report[4] << 16);
                        // A packet whose index would fall outside either array is dropped and not
                        // marked.
                        if (packetIndex < packets_received.Length && packetIndex * 60 + 60 <= data_received.Length) {
                            packets_received[packetIndex] = true;
                            for (int i = 0; i < 60; i++) {
                                data_received[packetIndex * 60 + i] = report[i + 5];
                            }
                        }
                    }
                } while (report[1] == 85);

                // After the first non-data report, this finds the first missing packet and the
                // length of its gap, capped at 3000. For example, with packets 0..99 received and
                // 100..4999 missing, the result is 100 and 3000.
                firstMissing = 0;
                while (packets_received[firstMissing] && firstMissing < 34953) {
                    firstMissing++;
                }
                gapLength = 0;
                while (firstMissing + gapLength < 34953 && !packets_received[firstMissing + gapLength] && gapLength < 3000) {
                    gapLength++;
                }
                // The request has five fixed bytes at positions 1..5, then the start packet and
                // the packet count as 32-bit little-endian values in bytes 6..9 and 10..13; byte 0
                // stays 0.
                if (missingCount != 0) {
                    // Request the missing range again
                    Array.Clear(report, 0, report.Length);
                    report[1] = 85;
                    report[2] = 170;
                    report[3] = 85;
                    report[4] = 170;
                    report[5] = 171;
                    report[6] = (byte)(firstMissing & 255);
                    report[7] = (byte)((firstMissing >> 8) & 255);
                    report[8] = (byte)((firstMissing >> 16) & 255);
                    report[9] = (byte)((firstMissing >> 24) & 255);
                    report[10] = (byte)(gapLength & 255);
                    report[11] = (byte)((gapLength >> 8) & 255);
                    report[12] = (byte)((gapLength >> 16) & 255);
                    report[13] = (byte)((gapLength >> 24) & 255);
                    LogWriteOutputReport(report);
                }
                // The outer loop ends only when the most recent recount found no missing packets.
                if (missingCount == 0) {
                    finished = true;
                }
            }
            // SaveFile runs on this worker thread and closes the progress form when it is done.
            SaveFile();
        }

        public void LogReadInputReport(ref byte[] data) {
            // Without a usable read handle, data is left unchanged; the callers clear it first, so
            // its type byte reads as 0.
            if (hidDevice.readHandle == null || hidDevice.readHandle.IsInvalid) {
                return;
            }
            // ReadFile is called without an overlapped structure, so it blocks until the device
            // delivers an input report.
            FileIO.ReadFile(hidDevice.readHandle, hidDevice.readBuffer, hidDevice.Capabilities.InputReportByteLength, ref hidDevice.bytesRead, IntPtr.Zero);
            Array.Clear(data, 0, data.Length);
            // data is cleared first so that any bytes beyond bytesRead are 0; bytesRead must not
            // exceed data.Length.
            Marshal.Copy(hidDevice.readBuffer, data, 0, hidDevice.bytesRead);
        }

        private bool LogWriteOutputReport(byte[] data) {
            bool success;
            int bytesWritten = 0;
            // Without a usable write handle, nothing is sent and false is returned.
            if (hidDevice.writeHandle == null || hidDevice.writeHandle.IsInvalid) {
                return false;
            }
            success = FileIO.WriteFile(hidDevice.writeHandle, data, data.Length, ref bytesWritten, IntPtr.Zero);
            return success;
        }

        /// <summary>
        /// Converts the downloaded samples into text lines and writes them to the chosen file.
        /// </summary>
        public void SaveFile() {
            string line = "";
            // The record stride is the marshalled size of dumpsampletype, so changing that
            // struct's fields moves where every sample is read from.
            int sampleSize = Marshal.SizeOf((object)dumpsample);
            // Room for one header line plus one line per record in the 2031616 bytes that follow
            // the first 64 KiB.
            string[] lines = new string[1 + 2031616 / sampleSize];
            // Each record is copied into this 256-byte unmanaged buffer before PtrToStructure, so
            // sampleSize must not exceed 256.
            IntPtr sampleBuffer = Marshal.AllocHGlobal(256);
            progress.UpdateProgress(0);
            // The header's column order must follow the order in which the loop appends the
            // fields.
            lines[0] = "samplenumber;flightnumber;gps_date;gps_time;gps_numsatellites;gps_fixmode;ap_status;ap_active_reasons;ap_inactive_reasons;gps_curlat;gps_curlon;gps_curalt;gps_curspeed;gps_curheading;compass_curheading;bearing_to_base;turn_rate;voltage1;voltage2;voltage3;current;mah;temperature;baro_curspeed;baro_curalt;curroll;curpitch;targetroll;targetpitch;curthrottle;targetthrottle;rpm;current_waypoint;log_interval;in_ppm_curwidth[0];in_ppm_curwidth[1];in_ppm_curwidth[2];in_ppm_curwidth[3];in_ppm_curwidth[4];in_ppm_curwidth[5];in_ppm_curwidth[6];in_ppm_curwidth[7];controlbyte;";
            int lineIndex = 1;
            // Records start at offset 65536, so the first 64 KiB of the image is not exported.
            for (int offset = 65536; offset < 2097152 - sampleSize; offset += sampleSize) {
                Marshal.Copy(data_received, offset, sampleBuffer, sampleSize);
                dumpsample = (dumpsampletype)Marshal.PtrToStructure(sampleBuffer, typeof(dumpsampletype));
                line = "\r\n";
                line = line + dumpsample.samplenumber.ToString() + ";";
                line = line + dumpsample.flightnumber.ToString() + ";";
                line = line + dumpsample.gps_date.ToString("D6") + ";";
                line = line + dumpsample.gps_time.ToString("F1") + ";";
                // One value holds two fields: the low 5 bits are the satellite count and the bits
                // above are the fix mode, so 71 gives 7 satellites and fix mode 2.
                line = line + (dumpsample.gps_numsatellites_fixmode & 31).ToString() + ";";
                line = line + (dumpsample.gps_numsatellites_fixmode >> 5).ToString() + ";";
                line = line + dumpsample.ap_status.ToString() + ";";
                line = line + dumpsample.ap_active_reasons.ToString() + ";";
                line = line + dumpsample.ap_inactive_reasons.ToString() + ";";
                line = line + dumpsample.gps_curlat.ToString("F4") + ";";
                line = line + dumpsample.gps_curlon.ToString("F4") + ";";
                line = line + dumpsample.gps_curalt.ToString() + ";";
                line = line + (dumpsample.gps_curspeed * 0.1f).ToString("F1") + ";";
                // Headings, bearing, turn rate and roll are stored in thousandths of a radian:
                // 1571 becomes 1.571 rad and is shown as 90.0 degrees.
                line = line + (dumpsample.gps_curheading * 0.001f * 180f / Math.PI).ToString("F1") + ";";
                line = line + (dumpsample.compass_curheading * 0.001f * 180f / Math.PI).ToString("F1") + ";";
                line = line + (dumpsample.bearing_to_base * 0.001f * 180f / Math.PI).ToString("F1") + ";";
                line = line + (dumpsample.turn_rate * 0.001f * 180f / Math.PI).ToString("F1") + ";";
                // Voltages are stored in tenths and current in hundredths, so 126 becomes 12.6 and
                // 1250 becomes 12.50.
                line = line + (dumpsample.voltage1 * 0.1f).ToString("F1") + ";";
                line = line + (dumpsample.voltage2 * 0.1f).ToString("F1") + ";";
                line = line + (dumpsample.voltage3 * 0.1f).ToString("F1") + ";";
                line = line + (dumpsample.current * 0.01f).ToString("F2") + ";";
                line = line + dumpsample.mah.ToString() + ";";
                line = line + (dumpsample.temperature * 0.1f).ToString("F1") + ";";
                line = line + (dumpsample.baro_curspeed * 0.1f).ToString("F1") + ";";
                line = line + dumpsample.baro_curalt.ToString() + ";";
                line = line + (dumpsample.curroll * 0.001f * 180f / Math.PI).ToString("F1") + ";";
                line = line + (dumpsample.curpitch * 0.012368475014133044 * 180.0 / Math.PI).ToString("F1") + ";";
                line = line + (dumpsample.targetroll * 0.001f * 180f / Math.PI).ToString("F1") + ";";
                line = line + (dumpsample.targetpitch * 0.012368475014133044 * 180.0 / Math.PI).ToString("F1") + ";";
                line = line + dumpsample.curthrottle.ToString() + ";";
                line = line + dumpsample.targetthrottle.ToString() + ";";
                // rpm is stored divided by ten, so a stored 350 is written as 3500.
                line = line + (dumpsample.rpm * 10).ToString() + ";";
                line = line + dumpsample.current_waypoint.ToString() + ";";
                line = line + dumpsample.log_interval.ToString() + ";";
                line = line + dumpsample.in_ppm_curwidth0.ToString() + ";";
                line = line + dumpsample.in_ppm_curwidth1.ToString() + ";";
                line = line + dumpsample.in_ppm_curwidth2.ToString() + ";";
                line = line + dumpsample.in_ppm_curwidth3.ToString() + ";";
                line = line + dumpsample.in_ppm_curwidth4.ToString() + ";";
                line = line + dumpsample.in_ppm_curwidth5.ToString() + ";";
                line = line + dumpsample.in_ppm_curwidth6.ToString() + ";";
                line = line + dumpsample.in_ppm_curwidth7.ToString() + ";";
                line = line + dumpsample.controlbyte.ToString() + ";";
                lines[lineIndex] = line;
                lineIndex++;
            }
            // A file that cannot be created or written, for example one locked by another program,
            // is reported; the buffer and the progress window are released either way.
            try {
                using (FileStream stream = File.Create(filename)) {
                    for (int i = 0; i < lines.Length; i++) {
                        // GetBytes does not emit a byte-order mark, so no BOM is written even
                        // though the encoder is created with true.
                        byte[] bytes = new UTF8Encoding(true).GetBytes(lines[i]);
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
            } catch (Exception e) {
                progress.ShowMessage(e.Message, dfu_strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            } finally {
                Marshal.FreeHGlobal(sampleBuffer);
                progress.Close();
            }
        }
    }
}
