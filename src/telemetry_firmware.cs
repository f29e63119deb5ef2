/*
 * Loads an Intel HEX image into an 8192-byte buffer and sends it to a device over HID in 32-byte
 * blocks. HexSource must be set and ParseHexSource must succeed before UploadFirmware, since the
 * worker thread sends whatever Code holds. Parse errors are reported by message box and a false
 * return. The upload runs on a separate thread that reports progress and errors through the shared
 * progress_form and closes it after the last block.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;
using autopilot_control_panel._settings_pages;

namespace autopilot_control_panel
{
    class telemetry_firmware
    {
        public telemetry_firmware()
        {
            // Every byte starts as 0xff, so addresses that no data record covers are sent as 0xff.
            this.Code = new byte[8192];

            for (int i = 0; i < 8192; i++) this.Code[i] = 0xff;
        }

        public byte[] Code;
        public string HexSource;

        private progress_form f;
        private Hid h;

        public bool ParseHexSource()
        {
            string str = this.HexSource;

            // Each record starts with ':', so the first piece is empty and skipped, and every
            // other piece begins with its byte count. Line breaks stay at the end of a piece but
            // are never read, since fields are taken at fixed offsets.
            string[] lines = str.Split(new char[] { ':' });

            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i] != "")
                {
                    if (this.str2code(lines[i]) == false)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private bool str2code(string str)
        {
            byte size = 0;
            byte type = 0;
            int addr = 0;

            byte tmp1 = 0;
            byte tmp2 = 0;
            byte tmpd = 0;

            try
            {

                this.str2byte(ref size, str, 0);

                this.str2byte(ref tmp2, str, 2);
                this.str2byte(ref tmp1, str, 4);

                this.str2byte(ref type, str, 6);

                // The record address is big-endian: ":10010000..." gives size 16, address 0x0100 =
                // 256 and type 0, with data starting at offset 8.
                addr = tmp1 + tmp2 * 0x100;

                // Only type 00 data records are written; other record types pass without effect.
                if (type == 0x00)
                {
                    for (int i = 0; i < size; i++)
                    {
                        if (this.str2byte(ref tmpd, str, i * 2 + 8) == false)
                        {
                            return false;

                        }

                        if (addr + i > 8192)
                        {
                            MessageBox.Show(dfu_strings.OSDHexFileParseError, dfu_strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return false;
                        }

                        this.Code[addr + i] = tmpd;
                    }
                }

                return true;
            }
            catch (Exception)
            {

                MessageBox.Show(dfu_strings.OSDHexFileParseError, dfu_strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        private bool str2byte(ref byte b, string str, int index)
        {

            try
            {
                // Takes the two hex characters at index; a short string or non-hex text ends in
                // the catch, which shows the parse error itself.
                string tmp = str.Substring(index, 2);

                b = byte.Parse(tmp, NumberStyles.HexNumber);

                return true;
            }

            catch (Exception)
            {

                MessageBox.Show(dfu_strings.OSDHexFileParseError, dfu_strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);

                return false;
            }
        }

        public void UploadFirmware(ref progress_form frm, ref Hid hid)
        {
            this.f = frm;
            this.h = hid;

            // The worker takes the caller's culture and UI culture, so formatting on it matches
            // the calling thread.
            f.telemetryprogramming_thread = new Thread(new ThreadStart(this.TelemetryFirmwareUploadThreadFunc));
            f.telemetryprogramming_thread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            f.telemetryprogramming_thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            f.telemetryprogramming_thread.Start();

            // Spins until the worker thread reports alive, so UploadFirmware returns only after
            // the upload has started.
            do
            {
            } while (!f.telemetryprogramming_thread.IsAlive);

        }

        private void TelemetryFirmwareUploadThreadFunc()
        {

            int pc = 0;
            int kk = -1;
            int cc;

            int i;
            int j;
            int k;
            int l;

            byte[] rpt = new byte[65];
            byte[] rpt2 = new byte[65];


            // The loop sends 256 blocks of 32 bytes. pc counts blocks, so it stays below 256 and
            // byte 7 is always 0.
            for (cc = 0; cc < 8192; cc += 32)
            {

                k = 0;
                kk = -1;

                Array.Clear(rpt, 0, rpt.Length);

                // Bytes 1–5 are a fixed header with 15 at byte 5. Byte 0 stays zero from the Clear
                // above, and bytes 6–7 carry the block number, low byte first.
                rpt[1] = 0x55;
                rpt[2] = 0xaa;
                rpt[3] = 0x55;
                rpt[4] = 0xaa;
                rpt[5] = 15;
                rpt[6] = (byte)(pc % 0x100);
                rpt[7] = (byte)(pc / 0x100);

                for (i = 0; i < 32; i++)
                {
                    rpt[8 + i] = this.Code[i + cc];
                }

                h.WriteOutputReportBlocking(rpt);

                l = 0;
                // Reads up to 1000 input reports, waiting for one whose byte 1 is 15 and whose
                // bytes 2–3 echo this block's number; reports with other codes still count toward
                // the limit.
                while ((k < 1000) && (kk != pc))
                {

                    h.ReadInputReportBlocking(ref rpt2);

                    if (rpt2[1] == 15)
                    {
                        kk = rpt2[2] + rpt2[3] * 256;
                        l = rpt2[4];
                    }

                    k++;


                } // number of iterations


                // Stops on timeout, or when the echoed number is odd and byte 4 is zero; f.Close
                // below is then not reached.
                if ((k == 1000) || ((kk % 2 == 1) && (l == 0)))
                {
                    f.ShowMessage(dfu_strings.OSDWriteNewFirmwareError, dfu_strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                pc++;

                // cc steps by 32, so this holds on every block. At cc = 4096 the progress value is
                // 500 of 1000 and the label reads 50%, and the last block shows 996 and 99%.
                if (cc % 32 == 0)
                {
                    f.UpdateProgress(cc * 1000 / 8192);
                    // Set from the worker thread; progress_form's label hands the text to its own
                    // thread.
                    f.label1.Text = dfu_strings.WritingNewFirmware + " :" + (cc * 100 / 8192) + "%, " + cc + " " + _base_autopilot_property_page_strings.Bytes;
                }
            }

            f.Close();

        }


    }
}
