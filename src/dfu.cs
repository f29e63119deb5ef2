/*
 * Reflashes a board's firmware by running the external dfu-programmer tool on a worker thread.
 * ReprogramThroughDFU copies the chosen file into a per-CPU subfolder of the firmware directory,
 * stores the progress form and Hid in fields, and starts DfuThreadFunc on a thread held by the
 * form. That thread first asks the board to enter DFU mode (an HID report for at90usb1287, a
 * 64-byte serial frame for at90usb162). It then runs erase repeatedly while the tool reports no
 * device, and flashes once erase succeeds. run_dfu_programmer gathers the tool's output into
 * dfu_result, which the erase loop searches after each run.
 */
using System;
using System.IO;
using System.Windows.Forms;
using autopilot_control_panel._settings_pages;

namespace autopilot_control_panel
{
    /// <summary>
    /// The fields carry the CPU name, the form, the Hid and the file paths from ReprogramThroughDFU
    /// to the worker thread, which reads them without locking.
    /// </summary>
    class dfu
    {

        private progress_form f;
        private Hid h;
        /// <summary>
        /// A 256-byte unmanaged block, allocated at most once per object by ReprogramThroughDFU and
        /// released by the finalizer; string2char_unmanaged writes into it.
        /// </summary>
        private IntPtr p;

        /// <summary>
        /// Must be set before ReprogramThroughDFU; it is both the copy source and the path flashed
        /// when the copy fails.
        /// </summary>
        public string filename;
        /// <summary>
        /// Kept relative to the firmware folder, which works because dfu-programmer is started with
        /// that folder as its working directory.
        /// </summary>
        public string copied_filename;

        /// <summary>
        /// ReprogramThroughDFU overwrites this; every branch compares against lowercase names, and
        /// the value also becomes the first argument of each dfu-programmer command line.
        /// </summary>
        public string cpu = "AT90USB1287";


        /// <summary>
        /// Holds the combined stdout and stderr of the most recent programmer run only, because
        /// run_dfu_programmer clears it before each start.
        /// </summary>
        string dfu_result;
        /// <summary>
        /// When set, the flash step uses the original full path instead of the copied file.
        /// </summary>
        Boolean file_copy_error;

        void proc_DataReceived(object sender, System.Diagnostics.DataReceivedEventArgs e)
        {
            // Output and error lines arrive on thread-pool callbacks and are both added to the
            // same buffer, one at a time. The buffer is reset before each programmer run.
            lock (this)
                dfu_result = dfu_result + e.Data + "\r\n";
        }

        /// <summary>
        /// Runs drivers\SDI.exe with its own folder as the working directory and blocks the calling
        /// worker thread until the installer exits.
        /// </summary>
        private void run_driver_installer()
        {
            System.Diagnostics.Process driver_installer = new System.Diagnostics.Process();
            driver_installer.StartInfo.WorkingDirectory = System.Windows.Forms.Application.StartupPath + @"\drivers\";
            driver_installer.StartInfo.FileName =  driver_installer.StartInfo.WorkingDirectory + @"SDI.exe";
            driver_installer.StartInfo.Arguments = "";
            driver_installer.StartInfo.UseShellExecute = false;
            driver_installer.StartInfo.CreateNoWindow = true;
            driver_installer.Start();
            driver_installer.WaitForExit();
            driver_installer.Dispose();
        }


        /// <summary>
        /// Runs dfu-programmer from the firmware folder with the given arguments and returns its
        /// exit code, where 0 means success; the text output is left in dfu_result for the caller
        /// to inspect.
        /// </summary>
        private int run_dfu_programmer(string args)
        {

            System.Diagnostics.Process dfu_prog = new System.Diagnostics.Process();
            dfu_prog.StartInfo.WorkingDirectory = System.Windows.Forms.Application.StartupPath + @"\firmware\";
            dfu_prog.StartInfo.FileName = dfu_prog.StartInfo.WorkingDirectory + @"dfu-programmer.exe";
            dfu_prog.StartInfo.Arguments = System.Text.RegularExpressions.Regex.Replace(args, @"\\", @"\");
            dfu_prog.StartInfo.UseShellExecute = false;
            dfu_prog.StartInfo.CreateNoWindow = true;
            dfu_prog.StartInfo.RedirectStandardOutput = true;
            dfu_prog.StartInfo.RedirectStandardError = true;
            dfu_prog.ErrorDataReceived += new System.Diagnostics.DataReceivedEventHandler(proc_DataReceived);
            dfu_prog.OutputDataReceived += new System.Diagnostics.DataReceivedEventHandler(proc_DataReceived);
            // The buffer is cleared before Start so no line from an earlier run can match the "no
            // device present" search.
            dfu_result = "";
            dfu_prog.Start();
            dfu_prog.BeginOutputReadLine();
            dfu_prog.BeginErrorReadLine();
            // The parameterless WaitForExit also waits for the asynchronous output handlers to
            // finish, so dfu_result is complete once this returns.
            dfu_prog.WaitForExit();

            // The exit code is read before Dispose because it is no longer available after the
            // process object is released.
            int exitcode = dfu_prog.ExitCode;
            dfu_prog.Dispose();
            return (exitcode);
        }

        /// <summary>
        /// Returns as soon as the worker thread is running; all erasing, flashing and result
        /// messages happen on that thread.
        /// </summary>
        public void ReprogramThroughDFU(ref progress_form frm, ref Hid hid, string scpu)
        {

            this.cpu = scpu;
            file_copy_error = false;

            // On Vista I don't have a rights to copy to the autopilot_control_panel folder so I'm going to put firmware to firmware "sub" folder
            try
            {
                string newfilename = "";
                if (cpu == "at90usb1287") {
                    // For at90usb1287 the file goes to firmware\ap_firmware, and for at90usb162 to
                    // firmware\ta_firmware, keeping its name.
                    newfilename = Path.Combine(System.Windows.Forms.Application.StartupPath + @"\firmware\ap_firmware\", System.IO.Path.GetFileName(filename));
                    copied_filename = @"ap_firmware\" + System.IO.Path.GetFileName(filename);
                }
                if (cpu == "at90usb162")
                {
                    newfilename = Path.Combine(System.Windows.Forms.Application.StartupPath + @"\firmware\ta_firmware\", System.IO.Path.GetFileName(filename));
                    copied_filename = @"ta_firmware\" + System.IO.Path.GetFileName(filename);
                }
                // A file already at the destination is flashed in place, and an existing file
                // there is overwritten.
                if (filename != newfilename)
                {
                    System.IO.File.Copy(filename, newfilename, true);
                }
            }
            catch
            {
                // Any copy failure lands here. That includes a CPU name other than the two
                // handled, because the destination then stays empty and File.Copy throws. The
                // flash step then falls back to the original path.
                file_copy_error = true;
            }



            // and allocate some memory, once for this object; the finalizer releases it
            if (p == IntPtr.Zero)
                p = System.Runtime.InteropServices.Marshal.AllocHGlobal(256);

            // save the arguments for future processing
            f = frm;
            h = hid;

            // start the DFU programming thread

            f.dfu_thread = new System.Threading.Thread(DfuThreadFunc);
            // The worker inherits the UI thread's cultures, so the localized dfu_strings it shows
            // match the rest of the interface.
            f.dfu_thread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            f.dfu_thread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            // After Start the method spins on IsAlive, so it returns only once the thread has
            // begun running.
            f.dfu_thread.Start();
            while (!f.dfu_thread.IsAlive) ;
        }

        /// <summary>
        /// Worker thread: requests DFU mode, then erases, then flashes. Each outcome ends with a
        /// message box and closing the form, and progress moves from 0 up to 495 while waiting,
        /// then to 500 after erase and 1000 after flash.
        /// </summary>
        private void DfuThreadFunc()
        {

            // Counts down at most 100 erase attempts; while no device is present each pass sleeps
            // 50 + 950 ms plus the programmer run, so the wait lasts roughly 100 seconds.
            int dfu_timeout = 100;
            // Byte 0 is the report ID and stays zero after the clear below; the command bytes
            // follow it.
            Byte[] outReportBuffer = new Byte[65];// 64 + 1 -> report ID

            byte[] outbuffer = new byte[64];

            Array.Clear(outReportBuffer, 0, outReportBuffer.Length);

            int resp1 = 0;
            int resp2 = 0;
            int exitcode = 1;

            if (cpu == "at90usb1287")
            {
                // For the larger CPU the request to enter DFU mode is a fixed five-byte sequence
                // written through the blocking HID output report.
                outReportBuffer[1] = (byte)85;
                outReportBuffer[2] = (byte)170;
                outReportBuffer[3] = (byte)85;
                outReportBuffer[4] = (byte)170;
                outReportBuffer[5] = (byte)170;
                h.WriteOutputReportBlocking(outReportBuffer);
            }
            if (cpu == "at90usb162")
            {
                try
                {
                    // With the placeholder port nothing is sent, and the code goes straight to the
                    // erase loop.
                    if (h.SerialPort.PortName != "COM999")  // dummy port
                    {
                        // This uses the same frame layout as the settings uploads in pp_gs: 255
                        // first, a command byte second, 254 and 250 as the last two bytes, and
                        // zeros in between.
                        outbuffer[0] = (byte)255;
                        outbuffer[1] = (byte)4;
                        outbuffer[62] = (byte)(254);
                        outbuffer[63] = (byte)(250);
                        h.SerialPort.WriteTimeout = 10000;
                        if (h.SerialPort != null)
                        {
                            if (h.SerialPort.IsOpen)
                            {
                                // An open port is closed and reopened before the discard and write
                                // below.
                                h.SerialPort.Close();
                            }
                            if (h.SerialPort.IsOpen == false)
                            {
                                h.SerialPort.Open();
                            }
                        }
                        h.SerialPort.DiscardInBuffer();
                        h.SerialPort.DiscardOutBuffer();
                        h.SerialPort.Write(outbuffer, 0, 64);
                    }
                }
                catch (Exception ex1)
                {
                    // If the serial request fails, the thread shows the error, closes the form and
                    // ends without running the programmer.
                    f.ShowMessage(dfu_strings.ConnectingInDFUModeError, dfu_strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    f.Close();
                    return;
                }
            }
            // The loop repeats while attempts remain, erase has not succeeded, and the previous
            // run reported no device; exitcode is reused here as that keep-waiting flag and is
            // never the tool's exit code.
            try
            {
                // now check for the response
                while (dfu_timeout > 0 && resp1 != 1 && exitcode == 1)
                {
                    f.label1.Text = dfu_strings.ErasingFirmware;
                    f.Refresh();
                    // add some small delay
                    System.Threading.Thread.Sleep(50);
                    // An exit code of 0 from the erase run counts as success and ends the loop
                    // with resp1 = 1.
                    if (run_dfu_programmer(cpu + " erase --debug 2") == 0)
                    {
                        resp1 = 1;
                    }
                    else
                    {
                        resp1 = 0;
                    }

                    // if there is no device yet, wait a second and try again
                    exitcode = 0;
                    // Only this exact text keeps the loop going; any other failed erase clears the
                    // flag, leaves the loop with resp1 = 0 and reaches the final error message.
                    if (dfu_result.IndexOf("no device present") >= 0)
                    {
                        exitcode = 1;
                        f.label1.Text = dfu_strings.WaitingForBoardToEnterDFUMode + ": " + dfu_timeout + " " + _base_autopilot_property_page_strings.Second;
                        f.Refresh();
                        // Together with the 50 ms sleep above, each no-device pass waits one
                        // second before the next attempt.
                        System.Threading.Thread.Sleep(950);
                        
                        // Let's launch driver installer - if there is no device for 10 seconds
                        if (dfu_timeout == 90)
                        {
                            // This runs once, on the pass where the counter reads 90 (the eleventh
                            // attempt). The form stops being topmost so the installer's window can
                            // appear, and the thread is blocked until the installer exits.
                            f.TopMost = false;
                            f.label1.Text = dfu_strings.WaitingForBoardToEnterDFUMode  + " ... ";
                            f.Refresh();
                            run_driver_installer();
                            f.TopMost = true;
                        }

                    }
                    // Progress is (100 - counter) * 5, e.g. 0 on the first pass, 50 when the
                    // counter reads 90 and 495 on the last one.
                    f.UpdateProgress((100 - dfu_timeout) * 5);
                    dfu_timeout--;
                }
            }
            catch (Exception ex1)
            {
                f.ShowMessage(dfu_strings.WaitingForBoardToEnterDFUModeError, dfu_strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                if (f.IsDisposed == false)
                {
                    f.Close();
                }
                return;
            }
            // if erase succeded than move to next step
            if (resp1 == 1)
            {
                // Erase succeeded, so progress jumps to the halfway value before flashing.
                f.UpdateProgress(500);
                f.label1.Text = dfu_strings.WritingNewFirmware;
                f.Refresh();
                System.Threading.Thread.Sleep(100);
                try
                {
                    // The path is quoted on the command line so folders with spaces survive as one
                    // argument.
                    if (file_copy_error)
                    {
                        if (run_dfu_programmer(cpu +" flash \"" + filename + "\" --debug 2") == 0)
                        {
                            resp1 = 1;
                            resp2 = 1;
                        }
                        else
                        {
                            resp1 = 0;
                            resp2 = 0;
                        }
                    }
                    else
                    {
                        // The relative copied_filename is resolved against the firmware working
                        // directory set in run_dfu_programmer.
                        if (run_dfu_programmer(cpu + " flash \"" + copied_filename + "\" --debug 2") == 0)
                        {
                            resp1 = 1;
                            resp2 = 1;
                        }
                        else
                        {
                            resp1 = 0;
                            resp2 = 0;
                        }
                    }
                }
                catch (Exception ex1)
                {
                    // An exception while launching the flash run shows the same error as a failed
                    // flash and ends the thread.
                    resp2 = 0;
                    f.ShowMessage(dfu_strings.WritingNewFirmwareError , dfu_strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    if (f.IsDisposed == false)
                    {
                        f.Close();
                    }
                    return;
                }
                if (resp2 == 1)
                {
                    f.UpdateProgress(1000);
                }
                else
                {
                    f.ShowMessage(dfu_strings.WritingNewFirmwareError, dfu_strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    if (f.IsDisposed == false)
                    {
                        f.Close();
                    }
                    return;
                }
                f.ShowMessage(dfu_strings.DFUComplete , dfu_strings.DFUTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                if (f.IsDisposed == false)
                {
                    f.Close();
                }
            }
            else
            {
                // Reached when all 100 attempts ended with no device, or when the erase failed for
                // another reason.
                f.ShowMessage(dfu_strings.WaitingForBoardToEnterDFUModeError, dfu_strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                if (f.IsDisposed == false)
                {
                    f.Close();
                }
            }
        }

        /// <summary>
        /// Copies each character's low byte into the unmanaged block and ends with a zero byte. The
        /// string must be at most 255 characters to fit in the 256 bytes, and ReprogramThroughDFU
        /// must already have allocated the block.
        /// </summary>
        private void string2char_unmanaged(string s)
        {
            for (int i = 0; i < s.Length; i++)
            {
                unsafe { ((byte*)p.ToPointer())[i] = (byte)s[i]; }
            }
            unsafe { ((byte*)p.ToPointer())[s.Length] = 0; }
        }

        /// <summary>
        /// Releases the block allocated in ReprogramThroughDFU when the object is finalized.
        /// </summary>
        ~dfu()
        {
            System.Runtime.InteropServices.Marshal.FreeHGlobal(p);
        }
    }
}
