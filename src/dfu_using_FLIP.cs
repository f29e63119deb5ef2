/*
 * Drives firmware reprogramming of an AT90USB-family board through the native atjniisp.dll
 * library. InitIsp opens the library, and CleanupIsp closes it only if that open succeeded.
 * ReprogramThroughDFU runs device selection, interface selection and hex-file parsing on the
 * caller's thread. It then starts DfuThreadFunc on a worker thread, which sends the board a
 * CPU-specific request, polls until ispOpenUsbPort succeeds, and then erases, blank-checks and
 * programs the chip. Both stages share the cpu, filename, native buffer, progress form and Hid
 * fields, and the form is closed on failure and after success.
 */
namespace autopilot_control_panel
{
    #region Using directives

    using System;
    using System.Windows.Forms;
    using System.Threading;
    using System.Runtime.InteropServices;
    using System.Runtime.ExceptionServices;
    using System.Security;
    using System.Resources;
    using System.Windows.Forms.Design;
    using autopilot_control_panel._settings_pages;

    #endregion

    class dfu_using_FLIP
    {
        /// <summary>
        /// Chip name passed to ispSelectDevice and compared in DfuThreadFunc to choose how the
        /// board is contacted; ReprogramThroughDFU overwrites this default with its scpu argument.
        /// </summary>
        public string cpu = "AT90USB1287";

        /// <summary>
        /// Native entry points. As this class uses them, an int result of 1 means success and
        /// anything else means failure; the byte* parameters receive the 0-terminated string that
        /// string2char_unmanaged writes into p.
        /// </summary>
        [DllImport("atjniisp.dll", SetLastError = true)]
        internal static extern int ispInit();

        [DllImport("atjniisp.dll", SetLastError = true)]
        internal static extern void ispExit();

        [DllImport("atjniisp.dll", SetLastError = true)]
        internal unsafe static extern int ispSelectDevice(byte* device_name);

        [DllImport("atjniisp.dll", SetLastError = true)]
        internal static extern int ispSelectCommHardware(short identifier);

        [DllImport("atjniisp.dll", SetLastError = true)]
        internal unsafe static extern int ispParseHexFile(byte* filename);

        [DllImport("atjniisp.dll", SetLastError = true)]
        internal static extern int ispOpenUsbPort();

        [DllImport("atjniisp.dll", SetLastError = true)]
        internal static extern int ispEraseDevice();

        [DllImport("atjniisp.dll", SetLastError = true)]
        internal static extern int ispBlankCheckMemory();

        [DllImport("atjniisp.dll", SetLastError = true)]
        internal static extern int ispProgramDevice();

        /// <summary>
        /// Set only by InitIsp when ispInit returns 1; CleanupIsp reads it so ispExit is skipped
        /// after a failed init.
        /// </summary>
        public bool isp_initialized = false;
        IntPtr p;
        /// <summary>
        /// Progress form and Hid handle copied from ReprogramThroughDFU's arguments so the worker
        /// thread can reach them.
        /// </summary>
        progress_form f;
        Hid h;

        /// <summary>
        /// Path of the hex file that ispParseHexFile reads; it must be set before
        /// ReprogramThroughDFU runs.
        /// </summary>
        public string filename = "";

        /// <summary>
        /// Any exception from ispExit is swallowed, so cleanup itself cannot throw.
        /// </summary>
        public void CleanupIsp()
        {
            if (isp_initialized)
            {
                try
                {
                    ispExit();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// An exception from the call, such as the DLL not being found, is treated like any result
        /// other than 1: isp_initialized stays false and an error box is shown.
        /// </summary>
        public void InitIsp()
        {
            int result = 0;

            try
            {
                result = ispInit();
            }
            catch
            {
                result = 0;
            }

            if (result == 1)
            {
                isp_initialized = true;
            }
            else
            {
                MessageBox.Show(dfu_strings.InitISPError,
                    dfu_strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error
                );
            }
        }

        /// <summary>
        /// Each of the three synchronous stages must return 1 and moves progress to 100, 200 and
        /// then 300. On any failure the form is closed, an error is shown, and the method returns
        /// without starting the worker. On success it starts DfuThreadFunc and returns, leaving the
        /// rest of the run, including closing the form, to that thread.
        /// </summary>
        public unsafe void ReprogramThroughDFU(ref progress_form frm, ref Hid hid, string scpu)
        {
            cpu = scpu;

            // One native buffer, made once for this object, is reused for both the device name and
            // the file name; it grows to fit a longer one, and the finalizer releases it.
            if (p == IntPtr.Zero)
                p = Marshal.AllocHGlobal(256);

            f = frm;
            h = hid;

            int result;

            // Refresh repaints the label at once, because the native calls that follow run on this
            // same thread and would hold off normal painting until they return.
            f.label1.Text = dfu_strings.SelectingCPUType;
            f.Refresh();
            Thread.Sleep(300);

            try
            {
                string2char_unmanaged(cpu);
                // The pointer is taken only after encoding, because string2char_unmanaged may move
                // the block that p points to.
                result = ispSelectDevice((byte*)p.ToPointer());
            }
            catch
            {
                result = 0;
            }

            if (result == 1)
            {
                f.UpdateProgress(100);
            }
            else
            {
                f.Close();

                MessageBox.Show(f,
                       dfu_strings.SelectingCPUTypeError,
                       dfu_strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error
                   );

                return;
            }

            f.label1.Text = dfu_strings.SelectingUSBInterface;
            f.Refresh();
            Thread.Sleep(300);

            try
            {
                result = ispSelectCommHardware(0x02);
            }
            catch
            {
                result = 0;
            }
            if (result == 1)
            {
                f.UpdateProgress(200);
            }
            else
            {
                f.Close();

                MessageBox.Show(f,
                    dfu_strings.SelectingUSBInterfaceError,
                    dfu_strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error
                );

                return;
            }

            f.label1.Text = dfu_strings.ParsingFirmwareFile;
            f.Refresh();
            Thread.Sleep(300);

            try
            {
                string2char_unmanaged(filename);
                // p now holds the file name in place of the device name written in the first
                // stage.
                result = ispParseHexFile((byte*)p.ToPointer());
            }
            catch
            {
                result = 0;
            }

            if (result == 1)
            {
                f.UpdateProgress(300);
            }
            else
            {
                MessageBox.Show(f,
                    dfu_strings.ParsingFirmwareFileError,
                    dfu_strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error
                );

                f.Close();

                return;
            }

            // The worker copies this thread's cultures, so the resource strings it shows use the
            // same language as the rest of the form.
            f.dfu_thread = new Thread(new ThreadStart(DfuThreadFunc));
            f.dfu_thread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            f.dfu_thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;

            f.dfu_thread.Start();

            // wait until thread is really launched
            do
            {
            }
            while (!f.dfu_thread.IsAlive);
        }

        /// <summary>
        /// Worker-thread half of the run. After the CPU-specific request and the polling loop, it
        /// erases, blank-checks and programs the chip, taking progress to 400, 500 and finally
        /// 1000. Every failure shows an error through f.ShowMessage and closes the form; success
        /// shows DFUComplete.
        /// </summary>
        void DfuThreadFunc()
        {
            int result;
            // Counts polling attempts about 100 ms apart, giving the board roughly 100 seconds to
            // appear.
            int TimeWait = 1000;

            // buffer is the 65-byte report for the Hid path and byteBuffer the 64-byte frame for
            // the serial path; any bytes not set below stay 0.
            byte[] buffer = new byte[65];
            byte[] byteBuffer = new byte[64];

            Array.Clear(buffer, 0, buffer.Length);

            // For this chip the request is a Hid output report: byte 0 stays 0 and bytes 1 to 5
            // carry a fixed sequence.
            if (cpu=="AT90USB1287")
            {
                buffer[1] = 0x55;
                buffer[2] = 0xAA;
                buffer[3] = 0x55;
                buffer[4] = 0xAA;
                buffer[5] = 0xAA;

                h.WriteOutputReportBlocking(buffer);
            }
            // For this chip the request goes over the serial port; any other cpu value sends
            // nothing and goes straight to polling.
            if (cpu=="AT90USB162")
            {
                try
                {
                    // The request is skipped when the port is named COM999, leaving only the
                    // polling below.
                    if (h.SerialPort.PortName != "COM999")
                    {
                        byteBuffer[0] = 0xFF;
                        byteBuffer[1] = 0x04;
                        byteBuffer[62] = 0xFE;
                        byteBuffer[63] = 0xFA;

                        // A write that cannot finish within 10 seconds throws, lands in the catch
                        // below and ends the run.
                        h.SerialPort.WriteTimeout = 10000;

                        if (h.SerialPort != null)
                        {
                            // Closing and reopening gives a freshly opened port, and both buffers
                            // are emptied so no earlier bytes are sent or read alongside the
                            // frame.
                            if (h.SerialPort.IsOpen) { h.SerialPort.Close(); }
                            if (!h.SerialPort.IsOpen) { h.SerialPort.Open(); }
                        }
                        h.SerialPort.DiscardInBuffer();
                        h.SerialPort.DiscardOutBuffer();
                        h.SerialPort.Write(byteBuffer, 0, 64);
                    }
                }
                catch
                {
                    f.ShowMessage(
                        dfu_strings.ConnectingInDFUModeError,
                        dfu_strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error
                    );

                    f.Close();
                    return;
                }
            }

            try
            {
                // Ends on the first attempt that returns 1 or once TimeWait reaches 0; result then
                // holds the outcome of the last attempt.
                for (result = 0; (TimeWait > 0) && (result != 1); TimeWait--)
                {
                    Thread.Sleep(100);
                    // Whole seconds left, by integer division: TimeWait 1000 shows 100, 995 shows
                    // 99 and 9 shows 0.
                    f.label1.Text = dfu_strings.WaitingForBoardToEnterDFUMode + ": " + (TimeWait / 10) + " " + _base_autopilot_property_page_strings.Second;
                    result = ispOpenUsbPort();

                    // Progress runs from 300 on the first attempt (TimeWait 1000) to 399 on the
                    // last (TimeWait 1, 999 / 10 = 99), just below the 400 that erasing sets.
                    f.UpdateProgress(300 + (1000 - TimeWait) / 10);
                }
            }
            catch
            {
                // An exception from ispOpenUsbPort ends the wait at once instead of being retried.
                f.ShowMessage(
                    dfu_strings.WaitingForBoardToEnterDFUModeError,
                    dfu_strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error
                );
                if (!f.IsDisposed) { f.Close(); }
                return;
            }

            // Result is still not 1 only when all 1000 attempts failed.
            if (result != 1)
            {
                f.ShowMessage(
                    dfu_strings.WaitingForBoardToEnterDFUModeError,
                    dfu_strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error
                );
                if (!f.IsDisposed) { f.Close(); }
                return;
            }

            int erase_result;

            f.label1.Text = dfu_strings.ErasingFirmware;
            f.Refresh();
            Thread.Sleep(100);

            try
            {
                erase_result = ispEraseDevice();
            }
            catch
            {
                f.ShowMessage(
                    dfu_strings.ErasingFirmwareError,
                    dfu_strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error
                );
                if (!f.IsDisposed) { f.Close(); }
                return;
            }

            if (erase_result == 1)
            {
                f.UpdateProgress(400);
            }
            else
            {
                f.ShowMessage(
                    dfu_strings.ErasingFirmwareError,
                    dfu_strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error
                );
                if (!f.IsDisposed) { f.Close(); }
                return;
            }

            f.label1.Text = dfu_strings.BlankCheck;
            f.Refresh();
            Thread.Sleep(100);

            try
            {
                erase_result = ispBlankCheckMemory();
            }
            catch
            {
                f.ShowMessage(
                    dfu_strings.BlankCheckError,
                    dfu_strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error
                );
                if (!f.IsDisposed) { f.Close(); }
                return;
            }

            if (erase_result == 1)
            {
                f.UpdateProgress(500);
            }
            else
            {
                f.ShowMessage(
                    dfu_strings.BlankCheckError,
                    dfu_strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error
                );
                if (!f.IsDisposed) { f.Close(); }
                return;
            }

            f.label1.Text = dfu_strings.WritingNewFirmware;
            f.Refresh();
            Thread.Sleep(100);

            try
            {
                erase_result = ispProgramDevice();
            }
            catch
            {
                erase_result = 0;
                
                f.ShowMessage(
                    dfu_strings.WritingNewFirmwareError,
                    dfu_strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error
                );
                if (!f.IsDisposed) { f.Close(); }
                return;
            }

            if (erase_result == 1)
            {
                f.UpdateProgress(1000);
            }
            else
            {
                f.ShowMessage(
                    dfu_strings.WritingNewFirmwareError,
                    dfu_strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error
                );
                if (!f.IsDisposed) { f.Close(); }
                return;
            }

            f.ShowMessage(
                   dfu_strings.DFUComplete,
                   dfu_strings.DFUTitle, MessageBoxButtons.OK, MessageBoxIcon.Information
            );

            if (!f.IsDisposed) { f.Close(); }
        }

        /// <summary>
        /// Writes s into the shared native buffer in the system's ANSI code page, followed by a 0
        /// terminator; the buffer grows to hold it.
        /// </summary>
        private unsafe void string2char_unmanaged(string s)
        {
            byte[] bytes = System.Text.Encoding.Default.GetBytes(s);
            // ReAllocHGlobal sizes the block to exactly the encoded length plus one terminator
            // byte, so it can also shrink, and it may move the block, which is why p is
            // reassigned. For example, "AT90USB1287" encodes to 11 bytes and needs 12.
            p = Marshal.ReAllocHGlobal(p, (IntPtr)(bytes.Length + 1));
            byte* v = (byte*)p.ToPointer();

            for (int i = 0; i < bytes.Length; i++)
            {
                v[i] = bytes[i];
            }
            v[bytes.Length] = 0;
        }

        /// <summary>
        /// Marshal.FreeHGlobal does nothing when p is still IntPtr.Zero, which is the case if
        /// ReprogramThroughDFU never ran.
        /// </summary>
        ~dfu_using_FLIP()
        {
            Marshal.FreeHGlobal(p);
        }
    }
}
