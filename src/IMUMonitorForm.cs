/*
 * Polls a serial port on a background thread for comma-separated IMU lines, turns each line into
 * rates, attitudes and quaternions, and shows them as text and drawn instruments. The Shown
 * handler fills the port menu and starts the thread, and choosing a port opens it. From then on
 * each loop cycle reads one line, parses it, updates the gyro integration, the compass range and
 * two AHRS filters, and passes the text and drawing to the form thread through Invoke. The thread
 * and the menu handlers share the serialPort field. Closing the port stops reading; parsing then
 * fails and the rates drop to zero.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.IO.Ports;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Diagnostics;

using autopilot_control_panel.Properties;

namespace autopilot_control_panel
{
	/// <summary>
	/// All controls are built in InitializeComponent; the remaining state is read and written by
	/// the monitoring thread, and control access goes through Invoke.
	/// </summary>
	public class IMUMonitorForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStripMenuItem monitoringToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem selectComPortToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem stopToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
		private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
		private c_Panel c_Panel1;
		private System.Windows.Forms.Label label1;

		/// <summary>
		/// Started once from the Shown handler and runs until it is aborted when the form closes.
		/// </summary>
		private Thread monitoringThread;
		/// <summary>
		/// Poll cycle counter, reset when the thread is created and shown in the status strip.
		/// </summary>
		private int ticks;
		private SerialPort serialPort;
		string serialPortName = "";
		/// <summary>
		/// Read once when the form is created, so ports attached later do not appear in the menu.
		/// </summary>
		string[] SerialPortNames = SerialPort.GetPortNames();

		// Gyro XYZ dps value buffers
		private float[] IMU_gyro_roll_dps_array = new float[1000];
		private float[] IMU_gyro_roll_dps_filtered_array = new float[1000];
		private float[] IMU_gyro_pitch_dps_array = new float[1000];
		private float[] IMU_gyro_pitch_dps_filtered_array = new float[1000];
		private float[] IMU_gyro_yaw_dps_array = new float[1000];
		private float[] IMU_gyro_yaw_dps_filtered_array = new float[1000];
		/// <summary>
		/// Wraps from 999 back to 0 on every poll cycle.
		/// </summary>
		int array_current_index = 0;

		// RPY and quaternion values
		float IMU_roll, IMU_pitch, IMU_yaw;
		/// <summary>
		/// Quaternion sent by the device in fields 9 to 12; it keeps the last good values when a
		/// line fails to parse.
		/// </summary>
		float q0, q1, q2, q3;

		// RPY attitude integrated directly from gyro values
		public float IMU_roll_GI = 0.0f;
		public float IMU_pitch_GI = 0.0f;
		public float IMU_yaw_GI = 0.0f;

		// Scaling constants
		const float deg2rad = ((float)Math.PI) / 180.0f;
		/// <summary>
		/// Used to turn the radian angles from RPY_from_quat into degrees for display.
		/// </summary>
		const float rad2deg = 180.0f / ((float)Math.PI);

		/// <summary>
		/// A raw reading times this gives degrees per second; for example, 100 LSB is 7.0 dps.
		/// </summary>
		const float IMU_gyro_roll_dps_per_lsb = 0.07f; // Degrees per second of rotation per LSB
		const float IMU_gyro_pitch_dps_per_lsb = 0.07f;
		const float IMU_gyro_yaw_dps_per_lsb = 0.07f;


		private const float IMU_gyro_roll_midpoint = 0.0f;
		private const float IMU_gyro_pitch_midpoint = 0.0f;
		private const float IMU_gyro_yaw_midpoint = 0.0f;

		// Current offsets of roll, pitch and yaw rates dps based on calibration
		private float IMU_gyro_roll_current_offset = 0.0f;
		private float IMU_gyro_pitch_current_offset = 0.0f;
		private float IMU_gyro_yaw_current_offset = 0.0f;

		// Current rates in degrees per second
		private float IMU_gyro_roll_current_dps = 0.0f;
		private float IMU_gyro_pitch_current_dps = 0.0f;
		private float IMU_gyro_yaw_current_dps = 0.0f;

		// Current IMU gyro dps values filtered numerically with low-pass
		private float IMU_gyro_roll_current_dps_filtered = 0.0f;
		private float IMU_gyro_pitch_current_dps_filtered = 0.0f;
		private float IMU_gyro_yaw_current_dps_filtered = 0.0f;

		// Orientation
		MadgwickAHRS MARG_AHRS = new MadgwickAHRS(0.02f, 0.5f);
		MahonyAHRS mahony_AHRS = new MahonyAHRS(0.02f, 2.0f, 0.3f);

		// Compass
		float compass_X_min = -483.0f;
		float compass_X_max = 283.0f;
		float compass_Y_min = -553.0f;
		float compass_Y_max = 430.0f;
		float compass_Z_min = -517.0f;
		float compass_Z_max = 267.0f;

		float compass_X_rescaled = 0.0f;
		float compass_Y_rescaled = 0.0f;
		float compass_Z_rescaled = 0.0f;

		public IMUMonitorForm()
		{
			InitializeComponent();
		}
		#region Windows Form Designer generated code
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager(typeof(IMUMonitorForm));
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.monitoringToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.selectComPortToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.stopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
			this.label1 = new System.Windows.Forms.Label();
			this.c_Panel1 = new autopilot_control_panel.c_Panel();
			this.tableLayoutPanel1.SuspendLayout();
			this.menuStrip1.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.c_Panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel1.Controls.Add(this.c_Panel1, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 0);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 24);
			this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 52.25653F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 47.74347F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(853, 421);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// panel1
			// 
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Margin = new System.Windows.Forms.Padding(0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(853, 219);
			this.panel1.TabIndex = 2;
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.monitoringToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(853, 24);
			this.menuStrip1.TabIndex = 1;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// monitoringToolStripMenuItem
			// 
			this.monitoringToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectComPortToolStripMenuItem,
            this.toolStripMenuItem1,
            this.stopToolStripMenuItem,
            this.toolStripMenuItem2,
            this.exitToolStripMenuItem});
			this.monitoringToolStripMenuItem.Image = global::autopilot_control_panel.Properties.Resources.monitor;
			this.monitoringToolStripMenuItem.Name = "monitoringToolStripMenuItem";
			this.monitoringToolStripMenuItem.Size = new System.Drawing.Size(95, 20);
			this.monitoringToolStripMenuItem.Text = "Monitoring";
			// 
			// selectComPortToolStripMenuItem
			// 
			this.selectComPortToolStripMenuItem.Name = "selectComPortToolStripMenuItem";
			this.selectComPortToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
			this.selectComPortToolStripMenuItem.Text = "Open && start polling COM Port";
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(235, 6);
			// 
			// stopToolStripMenuItem
			// 
			this.stopToolStripMenuItem.Name = "stopToolStripMenuItem";
			this.stopToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
			this.stopToolStripMenuItem.Text = "Close && stop polling COM port";
			this.stopToolStripMenuItem.Click += new System.EventHandler(this.stopToolStripMenuItem_Click);
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			this.toolStripMenuItem2.Size = new System.Drawing.Size(235, 6);
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			this.exitToolStripMenuItem.Size = new System.Drawing.Size(238, 22);
			this.exitToolStripMenuItem.Text = "Exit";
			this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
			// 
			// statusStrip1
			// 
			this.statusStrip1.AutoSize = false;
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
			this.statusStrip1.Location = new System.Drawing.Point(0, 445);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
			this.statusStrip1.Size = new System.Drawing.Size(853, 24);
			this.statusStrip1.TabIndex = 2;
			this.statusStrip1.Text = "statusStrip1";
			// 
			// toolStripStatusLabel1
			// 
			this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
			this.toolStripStatusLabel1.Size = new System.Drawing.Size(118, 19);
			this.toolStripStatusLabel1.Text = "toolStripStatusLabel1";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.ForeColor = System.Drawing.SystemColors.Window;
			this.label1.Location = new System.Drawing.Point(12, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(90, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "No data available";
			// 
			// c_Panel1
			// 
			this.c_Panel1.BackgroundImage = global::autopilot_control_panel.Properties.Resources.gradient_background_blue_dark;
			this.c_Panel1.Controls.Add(this.label1);
			this.c_Panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.c_Panel1.Location = new System.Drawing.Point(0, 219);
			this.c_Panel1.Margin = new System.Windows.Forms.Padding(0);
			this.c_Panel1.Name = "c_Panel1";
			this.c_Panel1.Size = new System.Drawing.Size(853, 202);
			this.c_Panel1.TabIndex = 1;
			// 
			// IMUMonitorForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(853, 469);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Controls.Add(this.menuStrip1);
			this.Controls.Add(this.statusStrip1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "IMUMonitorForm";
			this.Text = "IMU data monitoring";
			this.Shown += new System.EventHandler(this.IMUMonitorForm_Shown);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.IMUMonitorForm_FormClosing);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.c_Panel1.ResumeLayout(false);
			this.c_Panel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		private void exitToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// Close the entire form
			this.Close();
		}
		private void CreateMonitoringThread()
		{
			// Reset before the thread starts so the cycle count begins at zero.
			ticks = 0;
			monitoringThread = new Thread(new ThreadStart(MonitoringThreadFunc));
			monitoringThread.Start();
		}
		/// <summary>
		/// Treats quat[0] as the scalar part, and writes roll, pitch and yaw in radians, each
		/// sign-flipped, into the IMU_roll, IMU_pitch and IMU_yaw fields.
		/// </summary>
		public void RPY_from_quat(float[] quat)
		{
			// These locals hide the q0..q3 fields, so the quaternion parsed from the port is left
			// unchanged here.
			float q0 = quat[0]; float q1 = quat[1]; float q2 = quat[2]; float q3 = quat[3];
			float q1q1 = q1 * q1; float q2q2 = q2 * q2; float q3q3 = q3 * q3; float q0q0 = q0 * q0;
			IMU_roll = -1 * (float)Math.Atan2((2.0f * (q2 * q3 + q1 * q0)), -q1q1 - q2q2 + q3q3 + q0q0);
			IMU_pitch = -1 * (float)Math.Asin(2.0f * (q1 * q3 - q2 * q0));
			IMU_yaw = -1 * (float)Math.Atan2((2.0f * (q1 * q2 + q3 * q0)), (q1q1 - q2q2 - q3q3 + q0q0));
		}
		private void MonitoringThreadFunc()
		{
			Graphics graphics;
			BufferedGraphicsContext context = BufferedGraphicsManager.Current;
			BufferedGraphics buffer = null;
			int i, j;
			string named_value_string, data_string, data_string_a, data_string_b, data_string_c;
			Scale instrument = new Scale();
			Rectangle drawing_area;
			Rectangle render_area;

			drawing_area = new Rectangle();
			render_area = new Rectangle();

			named_value_string = "";
			data_string = "";
			data_string_a = "";
			data_string_b = "";
			data_string_c = "";

			// Bytes still buffered right after a line is taken, shown in the status strip to
			// indicate how far the reader lags behind the device.
			int bytes_left_in_port = 0;

			// Serial received data
			int gyro_X = 0, gyro_Y = 0, gyro_Z = 0;
			int acc_X = 0, acc_Y = 0, acc_Z = 0;
			int mag_X = 0, mag_Y = 0, mag_Z = 0;

			// Times for gyro integration
			Stopwatch gyro_hf_watch = new Stopwatch();
			gyro_hf_watch.Start();
			float gyro_hf_period = 0.0f;

			for (; ; )
			{
				// Yields the rest of the time slice; with the port open, the blocking ReadLine is
				// what paces the loop to the device's line rate.
				Thread.Sleep(0);

				ticks++;
				array_current_index++;
				if (array_current_index >= 1000)
				{
					array_current_index = 0;
				}

				// Read data from port.
				try
				{
					// Cleared every cycle, so without an open port no earlier line is parsed
					// again.
					named_value_string = "";
					// Read only if port is open
					if((serialPort != null) && serialPort.IsOpen)
					{
						// Takes one line, notes how many bytes were still waiting, discards them,
						// then reads through the next newline so the following cycle starts on a
						// fresh whole line rather than a stale or partial one.
						named_value_string = serialPort.ReadLine();
						bytes_left_in_port = serialPort.BytesToRead;
						serialPort.ReadExisting();
						serialPort.ReadLine();

					}

					// When the port is closed or not yet chosen the string is empty. Int16.Parse
					// then throws; the catch zeroes the gyro rates, so the integration and the
					// filters do not keep turning on an old rate, and leaves the other values as
					// they were last time.
					string tmpstring = named_value_string;
					// Expected layout is thirteen fields: three gyro, three accelerometer and
					// three magnetometer integers, then four quaternion floats. Fewer fields throw
					// and land in the catch.
					string[] vals = tmpstring.Split(',');

					// Int16.Parse rejects text and values outside -32768..32767, and either case
					// sends the cycle to the catch.
					gyro_X = Int16.Parse(vals[0]);
					gyro_Y = Int16.Parse(vals[1]);
					gyro_Z = Int16.Parse(vals[2]);

					acc_X = Int16.Parse(vals[3]);
					acc_Y = Int16.Parse(vals[4]);
					acc_Z = Int16.Parse(vals[5]);

					mag_X = Int16.Parse(vals[6]);
					mag_Y = Int16.Parse(vals[7]);
					mag_Z = Int16.Parse(vals[8]);

					// Remember limits encountered in compass
					if (mag_X > compass_X_max) compass_X_max = mag_X;
					if (mag_X < compass_X_min) compass_X_min = mag_X;
					if (mag_Y > compass_Y_max) compass_Y_max = mag_Y;
					if (mag_Y < compass_Y_min) compass_Y_min = mag_Y;
					if (mag_Z > compass_Z_max) compass_Z_max = mag_Z;
					if (mag_Z < compass_Z_min) compass_Z_min = mag_Z;

					// Rescale to -1..+1
					compass_X_rescaled = -1.0f + 2.0f * (float)(mag_X - compass_X_min) / ((compass_X_max - compass_X_min) + 0.1f);
					compass_Y_rescaled = -1.0f + 2.0f * (float)(mag_Y - compass_Y_min) / ((compass_Y_max - compass_Y_min) + 0.1f);
					compass_Z_rescaled = -1.0f + 2.0f * (float)(mag_Z - compass_Z_min) / ((compass_Z_max - compass_Z_min) + 0.1f);
					
					// Replace culture-specific decimal separator with the one used here
					vals[9] = Regex.Replace(vals[9], "[\\.]", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
					vals[10] = Regex.Replace(vals[10], "[\\.]", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
					vals[11] = Regex.Replace(vals[11], "[\\.]", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
					vals[12] = Regex.Replace(vals[12], "[\\.]", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);

					q0 = Single.Parse(vals[9], NumberStyles.Float);
					q1 = Single.Parse(vals[10], NumberStyles.Float);
					q2 = Single.Parse(vals[11], NumberStyles.Float);
					q3 = Single.Parse(vals[12], NumberStyles.Float);
				}
				catch (Exception)
				{
					// No data can be read from the serial port: no rotation is assumed
					gyro_X = gyro_Y = gyro_Z = 0;
				}

				// A separate try, so a failure in this cycle's math or text does not skip the
				// drawing below.
				try
				{
					// Timing stuff
					gyro_hf_watch.Stop();
					// Seconds since the previous cycle, from ElapsedTicks over ticks per second;
					// 200000 ticks at 10000000 per second gives 0.02 s. Resetting and restarting
					// the watch makes each cycle measure only its own period.
					gyro_hf_period = ((float)gyro_hf_watch.ElapsedTicks) / ((float)Stopwatch.Frequency);
					gyro_hf_watch.Reset();
					gyro_hf_watch.Start();

					// Current rates in degrees/sec
					IMU_gyro_roll_current_dps = ((gyro_X - IMU_gyro_roll_midpoint) - IMU_gyro_roll_current_offset) * IMU_gyro_roll_dps_per_lsb;
					IMU_gyro_pitch_current_dps = ((gyro_Y - IMU_gyro_pitch_midpoint) - IMU_gyro_pitch_current_offset) * IMU_gyro_pitch_dps_per_lsb;
					IMU_gyro_yaw_current_dps = ((gyro_Z - IMU_gyro_yaw_midpoint) - IMU_gyro_yaw_current_offset) * IMU_gyro_yaw_dps_per_lsb;

					// Filter with numeric 1.-order low-pass
					IMU_gyro_roll_current_dps_filtered = IMU_gyro_roll_current_dps_filtered * 0.95f + IMU_gyro_roll_current_dps * 0.05f;
					IMU_gyro_pitch_current_dps_filtered = IMU_gyro_pitch_current_dps_filtered * 0.95f + IMU_gyro_pitch_current_dps * 0.05f;
					IMU_gyro_yaw_current_dps_filtered = IMU_gyro_yaw_current_dps_filtered * 0.95f + IMU_gyro_yaw_current_dps * 0.05f;

					IMU_gyro_roll_current_dps_filtered = IMU_gyro_roll_current_dps;
					IMU_gyro_pitch_current_dps_filtered = IMU_gyro_pitch_current_dps;
					IMU_gyro_yaw_current_dps_filtered = IMU_gyro_yaw_current_dps;

					// Directly integrate the RPY angle from dps rates to produce IMU attitude 
					IMU_roll_GI += IMU_gyro_roll_current_dps_filtered * gyro_hf_period;
					IMU_pitch_GI += IMU_gyro_pitch_current_dps_filtered * gyro_hf_period;
					IMU_yaw_GI += IMU_gyro_yaw_current_dps_filtered * gyro_hf_period;

					// Update with period calculated from numeric timer values
					MARG_AHRS.SamplePeriod = gyro_hf_period;
					// Gyro rates go in as rad/s, accelerometer counts as a fraction of the Int16
					// full scale, and the compass as its -1..+1 rescaled values.
					MARG_AHRS.Update(
						IMU_gyro_roll_current_dps * deg2rad, IMU_gyro_pitch_current_dps * deg2rad, IMU_gyro_yaw_current_dps * deg2rad,
						acc_X / 32768.0f, acc_Y / 32768.0f, acc_Z / 32768.0f,
						compass_X_rescaled, compass_Y_rescaled, compass_Z_rescaled);
					// Update with period calculated from numeric timer values
					mahony_AHRS.SamplePeriod = gyro_hf_period;
					// The Mahony filter receives the same data with the X and Y axes swapped and
					// the pitch and yaw rates negated.
					mahony_AHRS.Update(
						IMU_gyro_roll_current_dps * deg2rad, -IMU_gyro_pitch_current_dps * deg2rad, -IMU_gyro_yaw_current_dps * deg2rad,
						acc_Y / 32768.0f, acc_X / 32768.0f, acc_Z / 32768.0f,
						compass_Y_rescaled, compass_X_rescaled, compass_Z_rescaled);

					// Roll/pitch/yaw from qat
					RPY_from_quat(MARG_AHRS.Quaternion);

					// Show gyro, accel, mag data and roll, pitch, yaw PLUS the quaternion
					data_string = " Gyro:"; data_string_a = data_string;
					data_string_a += "\n  X: " + gyro_X.ToString("00000") + " / " + IMU_gyro_roll_current_dps.ToString("F3") + " / " + IMU_roll_GI.ToString("F3") + " (direct integration)";
					data_string_a += "\n  Y: " + gyro_Y.ToString("00000") + " / " + IMU_gyro_pitch_current_dps.ToString("F3") + " / " + IMU_pitch_GI.ToString("F3") + " (direct integration)";
					data_string_a += "\n  Z: " + gyro_Z.ToString("00000") + " / " + IMU_gyro_yaw_current_dps.ToString("F3") + " / " + IMU_yaw_GI.ToString("F3") + " (direct integration)";

					data_string_a += "\n Accel:"; data_string_b = data_string_a;
					data_string_b += "\n  X: " + acc_X.ToString("00000") + " / " + ((float)acc_X / 32768.0f).ToString("F3") + " of full scale";
					data_string_b += "\n  Y: " + acc_Y.ToString("00000") + " / " + ((float)acc_Y / 32768.0f).ToString("F3") + " of full scale";
					data_string_b += "\n  Z: " + acc_Z.ToString("00000") + " / " + ((float)acc_Z / 32768.0f).ToString("F3") + " of full scale";

					data_string_b += "\n Mag:"; data_string_c = data_string_b;
					data_string_c += "\n  X: " + mag_X.ToString("00000") + " min: " + compass_X_min.ToString("00000") + " max: " + compass_X_max.ToString("00000") + " rescaled: " + compass_X_rescaled.ToString("F3");
					data_string_c += "\n  Y: " + mag_Y.ToString("00000") + " min: " + compass_Y_min.ToString("00000") + " max: " + compass_Y_max.ToString("00000") + " rescaled: " + compass_Y_rescaled.ToString("F3");
					data_string_c += "\n  Z: " + mag_Z.ToString("00000") + " min: " + compass_Z_min.ToString("00000") + " max: " + compass_Z_max.ToString("00000") + " rescaled: " + compass_Z_rescaled.ToString("F3");
					// N is the length of the rescaled compass vector.
					data_string_c += "\n  N: " + ((float)Math.Sqrt(compass_X_rescaled * compass_X_rescaled + compass_Y_rescaled * compass_Y_rescaled + compass_Z_rescaled * compass_Z_rescaled)).ToString("F3");

					data_string_c += "\n  Roll: " + (IMU_roll * rad2deg).ToString("F0") + " Pitch: " + (IMU_pitch * rad2deg).ToString("F0") + " Yaw: " + (IMU_yaw * rad2deg).ToString("F0");
					data_string_c += "\n  Q0: " + q0.ToString("F6") + " Q1: " + q1.ToString("F6") + " Q2: " + q2.ToString("F6") + " Q3: " + q3.ToString("F6");

					// Put message into the message window
					Invoke((MethodInvoker)delegate { label1.Text = data_string_c; });
				}
				catch (Exception)
				{
				}

				try
				{
					// The status text and the buffered drawing are done on the form's own thread:
					// Mono's text drawing must not run on two threads at once.
					Invoke((MethodInvoker)delegate
					{
						toolStripStatusLabel1.Text = "Poll cycle: " + ticks.ToString() + ", bytes in port left: " + bytes_left_in_port.ToString();

						// prepare to draw
						graphics = panel1.CreateGraphics();
						buffer = context.Allocate(graphics, panel1.DisplayRectangle);
						instrument.Assign_without_text_and_font(buffer.Graphics, panel1.DisplayRectangle, 30, 20);

						// Client area minus the status and menu strip heights, used with the
						// panel's location to place the background image.
						drawing_area = this.ClientRectangle;
						drawing_area.Height -= (int)this.statusStrip1.Height;
						drawing_area.Height -= (int)this.menuStrip1.Height;

						render_area = panel1.DisplayRectangle;
						render_area.Location = panel1.Location;
						instrument.PaintBackground(Resources.gradient_background_blue_dark, render_area, drawing_area, buffer.Graphics);

						// Draw the new instrument
						for (i = 4, j = 6; i < j; i++)
						{
							switch (i)
							{
								case 0: // Draw instrument 1
									instrument.SetNameString("ROLL");
									instrument.SetValue(IMU_roll);
									instrument.SetType(scale_type_enum.scale_roll);
									instrument.SetPosition(0.12f); // Absolute coords between -1.0 and 1.0 both horiz and vert
									instrument.SetRadius(0.1f);
									break;
								case 1: // Draw instrument 2
									instrument.SetNameString("PITCH");
									instrument.SetValue(IMU_pitch);
									instrument.SetType(scale_type_enum.scale_pitch);
									instrument.SetPosition(0.36f); // Absolute coords between -1.0 and 1.0 both horiz and vert
									instrument.SetRadius(0.1f);
									break;
								case 2: // Draw instrument 3
									instrument.SetNameString("YAW");
									instrument.SetValue(IMU_yaw);
									instrument.SetType(scale_type_enum.scale_compass);
									instrument.SetPosition(0.6f); // Absolute coords between -1.0 and 1.0 both horiz and vert
									instrument.SetRadius(0.1f);
									break;
								case 4: // Draw instrument 5
									instrument.SetType(scale_type_enum.scale_orientation);
									instrument.SetValue(MARG_AHRS.Quaternion[0]);
									instrument.SetValue2(MARG_AHRS.Quaternion[1]);
									instrument.SetValue3(MARG_AHRS.Quaternion[2]);
									instrument.SetMidpoint(MARG_AHRS.Quaternion[3]);
									instrument.SetPosition(0.67f); // Absolute coords between -1.0 and 1.0 both horiz and vert
									instrument.SetRadius(0.2f);
									instrument.SetNameString("ORIENTATION");
									break;
								case 5: // Draw instrument 6
									instrument.SetType(scale_type_enum.scale_orientation);
									instrument.SetValue(q0);
									instrument.SetValue2(q1);
									instrument.SetValue3(q2);
									instrument.SetMidpoint(q3);
									instrument.SetPosition(0.87f); // Absolute coords between -1.0 and 1.0 both horiz and vert
									instrument.SetRadius(0.2f);
									instrument.SetNameString("ORIENTATION");
									break;
							}
							instrument.Draw();
						}

						buffer.Render(graphics);

						if (buffer != null) buffer.Dispose();
						if (graphics != null) graphics.Dispose();
					});
				}
				catch (Exception)
				{
					// Failures while drawing, such as Invoke after the form's handle is gone, end
					// only this cycle.
					continue;
				}
			}
		}
		private void stopToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				// Closing the port stops the polling
				serialPort.Close();
				serialPort.Dispose();
			}
			catch (Exception)
			{
			}
		}
		private void IMUMonitorForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Stop the monitoring thread.
			try
			{
				monitoringThread.Abort();
			}
			catch (Exception)
			{ }

			// Close the serial port.
			try
			{
				serialPort.Close();
				serialPort.Dispose();
			}
			catch (Exception)
			{
			}

			// Give the thread time to exit
			Thread.Sleep(300);

		}
		private void IMUMonitorForm_Shown(object sender, System.EventArgs e)
		{
			// Adds one submenu item per port name, each wired to selectComPort_Click, then starts
			// polling. The thread runs even before any port is chosen, showing zero rates.
			for (int i = 0; i < SerialPortNames.Length; i++)
			{
				selectComPortToolStripMenuItem.DropDownItems.Add(SerialPortNames[i], Resources.gear, new EventHandler(selectComPort_Click));
			}

			// create monitoring thread
			CreateMonitoringThread();
		}
		private void selectComPort_Click(object sender, EventArgs e)
		{
			// The item's text is the port name given to it in the Shown handler.
			serialPortName = ((ToolStripMenuItem)sender).Text;
			// 115200 baud with default framing. Open throws if the port is missing or in use;
			// choosing again first closes the earlier port.
			if (serialPort != null)
				serialPort.Close();
			serialPort = new SerialPort(serialPortName, 115200);
			serialPort.Open();
		}
	}
}
