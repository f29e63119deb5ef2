/*
 * Lets the user arrange the 28 items that UseDefaults creates on a 32-column by 25-row character
 * grid, preview them with a bitmap font, and exchange their positions with the device over HID
 * reports or a text settings file. UseDefaults fills the parameters array, and SetParametersNames
 * and CreateControls build checkbox columns in the form's panel2; AssignLayoutForm must run first
 * because the drawing and control methods reach the form through f. A background thread wakes
 * about every 30 ms to map the mouse to a cell, move any grabbed item, clamp every item into the
 * grid and redraw panel1, and it posts checkbox refreshes to the form's thread. The shared
 * screen_content grid is rebuilt by each DrawScreen and is also what MoveParameter checks for
 * collisions, so the order of those calls matters. Positions travel as x_coord/y_coord pairs
 * through reportData, the settings string and LoadSettingsFromFile.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using System.IO;
using System.IO.Ports;
using System.Text.RegularExpressions;
using System.Threading;

namespace autopilot_control_panel
{
    /// <summary>
    /// Property page for a telemetry screen layout; screen_num tells instances apart in the saved
    /// settings text.
    /// </summary>
    public class pp_telemetry_layout : _base_autopilot_property_page
    {
        /// <summary>
        /// Layout form from AssignLayoutForm: panel1 hosts the preview, panel2 the checkboxes, and
        /// the layout thread locks on it.
        /// </summary>
        private telemetry_layout_form f;

        /// <summary>
        /// Grid cell under the mouse, recomputed each cycle from 18x16-pixel cells.
        /// </summary>
        private int screen_x, screen_y;
        /// <summary>
        /// Counts layout-thread cycles.
        /// </summary>
        private int cyclenum;

        /// <summary>
        /// Extra pixel gap drawn between row 0 and the rows below it in the preview;
        /// ParameterIndexFromMouse takes it back out as y_add_value / 16 = 6 rows.
        /// </summary>
        public int y_add_value = 96;

        /// <summary>
        /// Mouse position in pixels, read each cycle by the layout thread.
        /// </summary>
        public int mouse_x, mouse_y;
        public bool mouse_is_down;
        /// <summary>
        /// One-shot flags: ParameterIndexFromMouse starts or ends a drag when it sees one and then
        /// clears it.
        /// </summary>
        public bool mouse_pressed, mouse_released;
        public int mouse_grabstart_x, mouse_grabstart_y;
        /// <summary>
        /// Pixel distance from the grabbed item's top-left cell corner to the grab point, so the
        /// item keeps its place under the cursor instead of jumping to it.
        /// </summary>
        public int mouse_param_offset_x, mouse_param_offset_y;

        /// <summary>
        /// Character grid indexed as (column, row), where zero means an empty cell; only 32 columns
        /// and 25 rows are drawn. DrawScreen refills it each frame and MoveParameter reads it for
        /// collisions.
        /// </summary>
        private Char[,] screen_content = new Char[40, 40];

        /// <summary>
        /// Screen index written into, and matched against, the group header of the settings text.
        /// </summary>
        public int screen_num;
        public bool controls_created;

        /// <summary>
        /// Items in the order set by UseDefaults; that index is what checkbox Tags, report bytes
        /// and settings lines refer to.
        /// </summary>
        public telemetry_fullparameter_class[] parameters;


        /// <summary>
        /// Item under the mouse, or whose checkbox the mouse last entered; -1 for none. Nothing in
        /// this class sets it back to -1.
        /// </summary>
        public int hovered_parameter = -1;
        /// <summary>
        /// Item being dragged, or -1 when no drag is active.
        /// </summary>
        private int grabbed_parameter = -1;

        /// <summary>
        /// Glyph bitmaps indexed as [character code, pixel column, pixel row], filled by LoadFont
        /// and shared by all instances. Until it is loaded every pixel is false, and the preview
        /// shows only the background.
        /// </summary>
        static private bool[,,] font_def = new bool[256, 8, 8];

        public pp_telemetry_layout(String pp_name, Byte getSettingsId, Byte setSettingsId, Byte dataId)
            : base(pp_name, getSettingsId, setSettingsId, dataId)
        {
        }

        /// <summary>
        /// Builds the default layout under lock(this), the same lock MoveParameter takes. Each call
        /// gives an item its starting column and row, its display type, a name and sample text
        /// among other settings; it ends by setting settingsObtained so DrawScreen starts drawing
        /// the items.
        /// </summary>
        public override void UseDefaults()
        {
            lock (this)
            {
                int num;

                // Replacing the array discards any earlier positions; CreateControls takes its
                // number of checkbox rows from this length.
                parameters = new telemetry_fullparameter_class[28];

                for (num = 0; num < parameters.Length; num++)
                {
                    parameters[num] = new telemetry_fullparameter_class();
                }

                parameters[0].SetParameter(0, 0, parameter_type_enum.standard, 0, 0, "Качество/наличие RC сигнала", 5, ((Char)6).ToString() + ((Char)8).ToString() + ((Char)10).ToString() + ((Char)12).ToString(), "", true, false, false, true, true, false, false);
                parameters[1].SetParameter(24, 0, parameter_type_enum.standard, 0, 0, "Время полета", 96, "0:29:43", "", true, false, false, true, true, false, true);
                parameters[2].SetParameter(6, 0, parameter_type_enum.standard, 0, 0, "Строка состояния", 0, "AUTOPILOT  STATUS", "", false, false, false, true, false, false, false);

                parameters[3].SetParameter(0, 9, parameter_type_enum.standard, 0, 0, "Скорость по GPS", 3, "0117", "k", false, false, false, true, true, true, true);
                parameters[4].SetParameter(4, 3, parameter_type_enum.scale_left, 2, 13, "Шкала скорости по GPS", 2, "", "", false, false, false, true, false, false, false);
                parameters[5].SetParameter(28, 9, parameter_type_enum.standard, 0, 0, "Высота по GPS", 2, "1557", "m", false, false, false, true, true, true, true);
                parameters[6].SetParameter(26, 3, parameter_type_enum.scale_right, 2, 13, "Шкала высоты по GPS", 2, "", "", false, false, false, true, false, false, false);

                parameters[7].SetParameter(0, 15, parameter_type_enum.standard, 0, 0, "Скорость по бародатчику", 15, "0095", "k", false, false, true, true, true, true, true);
                parameters[8].SetParameter(6, 3, parameter_type_enum.scale_left, 2, 13, "Шкала скорости по бародатчику", 2, "", "", false, false, false, false, false, false, false);
                parameters[9].SetParameter(28, 15, parameter_type_enum.standard, 0, 0, "Высота по бародатчику", 14, "1562", "m", false, false, true, true, true, true, true);
                parameters[10].SetParameter(24, 3, parameter_type_enum.scale_right, 2, 13, "Шкала высоты по бародатчику", 2, "", "", false, false, false, false, false, false, false);

                parameters[11].SetParameter(12, 1, parameter_type_enum.heading, 8, 2, "Курс по GPS", 49083, "", "", false, false, false, true, true, true, true);
                parameters[12].SetParameter(22, 1, parameter_type_enum.heading, 8, 2, "Курс по компасу", 48826, "", "", true, false, false, false, true, true, true);
                parameters[13].SetParameter(12, 16, parameter_type_enum.angle_to_base, 8, 2, "Угол на точку старта по GPS", 48569, "", "", false, false, false, true, true, false, true);
                parameters[14].SetParameter(22, 16, parameter_type_enum.angle_to_base, 8, 2, "Угол на точку старта по компасу", 48312, "", "", true, false, false, false, true, false, true);

                parameters[15].SetParameter(6, 3, parameter_type_enum.horizon, 20, 13, "Искусственный горизонт", 5, "", "", false, false, false, true, false, false, false);

                parameters[16].SetParameter(13, 19, parameter_type_enum.standard, 0, 0, "Растояние от точки старта", 20, "47435", "m", false, true, false, true, true, true, true);
                parameters[17].SetParameter(0, 19, parameter_type_enum.standard, 0, 0, "Количество спутников GPS", 31, "09", "", true, true, false, true, true, true, true);
                parameters[18].SetParameter(0, 21, parameter_type_enum.standard, 0, 0, "Широта/долгота GPS", 31, "12.34567N/123.45678W", "", true, true, false, true, true, false, true);

                parameters[19].SetParameter(0, 24, parameter_type_enum.standard, 0, 0, "Температура", 1, "+25.9", ((Char)13).ToString(), true, true, false, true, true, true, true);
                parameters[20].SetParameter(9, 24, parameter_type_enum.standard, 0, 0, "Ток", 4, "33.5", "A", true, true, false, true, true, true, true);
                parameters[21].SetParameter(17, 24, parameter_type_enum.standard, 0, 0, "Расход батареи (число)", 36, "15742", "mAh", true, true, false, true, true, true, true);
                parameters[22].SetParameter(28, 19, parameter_type_enum.battery_gauge, 4, 1, "Расход батареи (индикатор)", 0, "", "", false, false, false, true, false, false, false);
                parameters[23].SetParameter(26, 22, parameter_type_enum.standard, 0, 0, "Напряжение 1", 36, "3.61", "v", true, true, false, true, true, true, true);
                parameters[24].SetParameter(27, 23, parameter_type_enum.standard, 0, 0, "Напряжение 2", 36, "3.59", "v", false, true, false, true, true, true, true);
                parameters[25].SetParameter(27, 24, parameter_type_enum.standard, 0, 0, "Напряжение 3", 36, "3.45", "v", false, true, false, true, true, true, true);

                parameters[26].SetParameter(31, 3, parameter_type_enum.variometer, 1, 2, "Вариометр по GPS", 0, "", "", false, false, false, true, false, false, false);
                parameters[27].SetParameter(30, 3, parameter_type_enum.variometer, 1, 2, "Вариометр по бародатчику", 0, "", "", false, false, false, false, false, false, false);

                settingsObtained = true;
            }
        }


        /// <summary>
        /// Replaces each item's name with the matching telemetry_parameters_strings entry, index by
        /// index, so its order must follow UseDefaults. CreateControls calls it before it uses the
        /// names as checkbox captions.
        /// </summary>
        public void SetParametersNames()
        {
            parameters[0].SetParameterName(telemetry_parameters_strings.RCSignal);
            parameters[1].SetParameterName(telemetry_parameters_strings.FlightTime); 
            parameters[2].SetParameterName(telemetry_parameters_strings.StatusString);

            parameters[3].SetParameterName(telemetry_parameters_strings.GPSSpeed);
            parameters[4].SetParameterName(telemetry_parameters_strings.GPSSpeedScale);
            parameters[5].SetParameterName(telemetry_parameters_strings.GPSAltitude);
            parameters[6].SetParameterName(telemetry_parameters_strings.GPSAltitudeScale);

            parameters[7].SetParameterName(telemetry_parameters_strings.BaroSpeed);
            parameters[8].SetParameterName(telemetry_parameters_strings.BaroSpeedScale);
            parameters[9].SetParameterName(telemetry_parameters_strings.BaroAlt);
            parameters[10].SetParameterName(telemetry_parameters_strings.BaroAltScale);

            parameters[11].SetParameterName(telemetry_parameters_strings.GPSHeading);
            parameters[12].SetParameterName(telemetry_parameters_strings.CompassHeading);
            parameters[13].SetParameterName(telemetry_parameters_strings.GPSBearingToBase);
            parameters[14].SetParameterName(telemetry_parameters_strings.CompassBearingToBase);

            parameters[15].SetParameterName(telemetry_parameters_strings.AHI);
            parameters[16].SetParameterName(telemetry_parameters_strings.DistanceToHome);
            parameters[17].SetParameterName(telemetry_parameters_strings.GPSSatellites);
            parameters[18].SetParameterName(telemetry_parameters_strings.GPSLatLon);

            parameters[19].SetParameterName(telemetry_parameters_strings.Temperature);
            parameters[20].SetParameterName(telemetry_parameters_strings.CurrentStr);
            parameters[21].SetParameterName(telemetry_parameters_strings.MahNumber);
            parameters[22].SetParameterName(telemetry_parameters_strings.MahIndicator);
            parameters[23].SetParameterName(telemetry_parameters_strings.Voltage1);
            parameters[24].SetParameterName(telemetry_parameters_strings.Voltage2);
            parameters[25].SetParameterName(telemetry_parameters_strings.Voltage3);

            parameters[26].SetParameterName(telemetry_parameters_strings.GPSVario);
            parameters[27].SetParameterName(telemetry_parameters_strings.BaroVario);
        }

        /// <summary>
        /// Builds one checkbox row per item in panel2, 20 pixels apart from y = 25. Every item gets
        /// a visibility box at x = 6, and icon, units and small-font boxes sit at x = 210, 265 and
        /// 320 only where the item allows them; for example, item 3 is at y = 25 + 3 * 20 = 85. It
        /// needs AssignLayoutForm and a filled parameters array first, and controls_created makes
        /// later calls do nothing.
        /// </summary>
        public void CreateControls()
        {
            if (controls_created == true) return;

            controls_created = true;

            Point p = new Point(0, 0);
            Size s = new Size(0, 0);

            CheckBox[] VisibleCheckbox = new CheckBox[parameters.Length];

            int i;

            SetParametersNames();

            for (i = 0; i < parameters.Length; i++)
            {
                VisibleCheckbox[i] = new System.Windows.Forms.CheckBox();
                p.X = 6;
                p.Y = 25 + (i * 20);
                VisibleCheckbox[i].Location = p;
                s.Width = 204;
                s.Height = 20;
                VisibleCheckbox[i].Size = s;
                VisibleCheckbox[i].TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                VisibleCheckbox[i].Text = parameters[i].name_string;
                // UpdateControls finds each column's boxes by this name, and Tag carries the item
                // index that the handlers use to reach parameters.
                VisibleCheckbox[i].Name = "vcb";
                VisibleCheckbox[i].Tag = ((int)i);
                // Ticking writes straight into the item, and entering the box marks the item as
                // hovered so the preview highlights it.
                VisibleCheckbox[i].CheckedChanged += new EventHandler(pp_telemetry_layout_VisibleCheckedChanged);
                VisibleCheckbox[i].MouseEnter += new EventHandler(pp_telemetry_layout_MouseEnter);
            }

            f.panel2.Controls.AddRange(VisibleCheckbox);

            CheckBox[] IconCheckbox = new CheckBox[parameters.Length];
            for (i = 0; i < parameters.Length; i++)
            {
                // Items without this option leave a null slot in the array, so that row has no box
                // in this column.
                if (parameters[i].icon_doable == true)
                {
                    IconCheckbox[i] = new System.Windows.Forms.CheckBox();
                    p.X = 210;
                    p.Y = 25 + (i * 20);
                    IconCheckbox[i].Location = p;
                    s.Width = 25;
                    s.Height = 20;
                    IconCheckbox[i].Size = s;
                    IconCheckbox[i].TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                    IconCheckbox[i].Text = "";
                    IconCheckbox[i].Name = "icb";
                    IconCheckbox[i].Tag = ((int)i);
                    IconCheckbox[i].CheckedChanged += new EventHandler(pp_telemetry_layout_IconCheckedChanged);
                    IconCheckbox[i].MouseEnter += new EventHandler(pp_telemetry_layout_MouseEnter);
                }
            }
            f.panel2.Controls.AddRange(IconCheckbox);

            CheckBox[] UnitsCheckbox = new CheckBox[parameters.Length];
            for (i = 0; i < parameters.Length; i++)
            {
                if (parameters[i].units_doable == true)
                {
                    UnitsCheckbox[i] = new System.Windows.Forms.CheckBox();
                    p.X = 265;
                    p.Y = 25 + (i * 20);
                    UnitsCheckbox[i].Location = p;
                    s.Width = 25;
                    s.Height = 20;
                    UnitsCheckbox[i].Size = s;
                    UnitsCheckbox[i].TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                    UnitsCheckbox[i].Name = "ucb";
                    UnitsCheckbox[i].Text = "";
                    UnitsCheckbox[i].Tag = ((int)i);
                    UnitsCheckbox[i].CheckedChanged += new EventHandler(pp_telemetry_layout_UnitsCheckedChanged);
                    UnitsCheckbox[i].MouseEnter += new EventHandler(pp_telemetry_layout_MouseEnter);
                }
            }
            f.panel2.Controls.AddRange(UnitsCheckbox);

            CheckBox[] SmallFontCheckbox = new CheckBox[parameters.Length];
            for (i = 0; i < parameters.Length; i++)
            {
                if (parameters[i].smallfont_doable == true)
                {
                    SmallFontCheckbox[i] = new System.Windows.Forms.CheckBox();
                    p.X = 320;
                    p.Y = 25 + (i * 20);
                    SmallFontCheckbox[i].Location = p;
                    s.Width = 16;
                    s.Height = 20;
                    SmallFontCheckbox[i].Size = s;
                    SmallFontCheckbox[i].TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                    SmallFontCheckbox[i].Name = "scb";
                    SmallFontCheckbox[i].Text = "";
                    SmallFontCheckbox[i].Tag = ((int)i);
                    SmallFontCheckbox[i].CheckedChanged += new EventHandler(pp_telemetry_layout_SmallFontCheckedChanged);
                    SmallFontCheckbox[i].MouseEnter += new EventHandler(pp_telemetry_layout_MouseEnter);
                }
            }
            f.panel2.Controls.AddRange(SmallFontCheckbox);
        }

        /// <summary>
        /// Marks the entered checkbox's item as hovered; the next DrawScreen paints it green.
        /// </summary>
        void pp_telemetry_layout_MouseEnter(object sender, EventArgs e)
        {
            hovered_parameter = ((int)((CheckBox)sender).Tag);
        }
        /// <summary>
        /// Each CheckedChanged handler copies the box state into one flag of the item in its Tag.
        /// UpdateControls setting Checked also fires them, which writes the same value back.
        /// </summary>
        void pp_telemetry_layout_VisibleCheckedChanged(object sender, EventArgs e)
        {
            if (((CheckBox)sender).CheckState == CheckState.Checked)
            {
                parameters[(int)((CheckBox)sender).Tag].visible = true;
            }
            else
            {
                parameters[(int)((CheckBox)sender).Tag].visible = false;
            }
        }
        /// <summary>
        /// Same pattern as the visibility handler, for the icon flag.
        /// </summary>
        void pp_telemetry_layout_IconCheckedChanged(object sender, EventArgs e)
        {
            if (((CheckBox)sender).CheckState == CheckState.Checked)
            {
                parameters[(int)((CheckBox)sender).Tag].icon = true;
            }
            else
            {
                parameters[(int)((CheckBox)sender).Tag].icon = false;
            }
        }
        void pp_telemetry_layout_UnitsCheckedChanged(object sender, EventArgs e)
        {
            if (((CheckBox)sender).CheckState == CheckState.Checked)
            {
                parameters[(int)((CheckBox)sender).Tag].units = true;
            }
            else
            {
                parameters[(int)((CheckBox)sender).Tag].units = false;
            }
        }
        void pp_telemetry_layout_SmallFontCheckedChanged(object sender, EventArgs e)
        {
            if (((CheckBox)sender).CheckState == CheckState.Checked)
            {
                parameters[(int)((CheckBox)sender).Tag].smallfont = true;
            }
            else
            {
                parameters[(int)((CheckBox)sender).Tag].smallfont = false;
            }
        }


        /// <summary>
        /// Copies every item's flags into the checkboxes found by name under the form. The
        /// hovered_control row's visibility box turns white and the others take the system Control
        /// colour. The layout thread posts this through BeginInvoke, so it runs on the form's
        /// thread under lock(f).
        /// </summary>
        public void UpdateControls(int hovered_control)
        {
            int i;
            Control[] cb;
            int cnum;

            // The search is recursive so boxes inside panel2 are found; a row without an optional
            // box simply has no match.
            cb = f.Controls.Find("vcb", true);
            for (i = 0; i < cb.Length; i++)
            {
                cnum = (int)cb[i].Tag;
                ((CheckBox)(cb[i])).Checked = parameters[cnum].visible;
                if (cnum == hovered_control)
                {
                    ((CheckBox)(cb[i])).BackColor = Color.White;
                }
                else
                {
                    ((CheckBox)(cb[i])).BackColor = Color.FromName("Control");
                }
            }

            cb = f.Controls.Find("icb", true);
            for (i = 0; i < cb.Length; i++)
            {
                cnum = (int)cb[i].Tag;
                ((CheckBox)(cb[i])).Checked = parameters[cnum].icon;
            }

            cb = f.Controls.Find("ucb", true);
            for (i = 0; i < cb.Length; i++)
            {
                cnum = (int)cb[i].Tag;
                ((CheckBox)(cb[i])).Checked = parameters[cnum].units;
            }

            cb = f.Controls.Find("scb", true);
            for (i = 0; i < cb.Length; i++)
            {
                cnum = (int)cb[i].Tag;
                ((CheckBox)(cb[i])).Checked = parameters[cnum].smallfont;
            }

            // Repaints panel2 right away so the new states show while the loop keeps running.
            f.panel2.Update();
        }



        /// <summary>
        /// Must run before CreateControls, DrawScreen or StartLayoutControlThread, which all reach
        /// the form through f.
        /// </summary>
        public void AssignLayoutForm(ref telemetry_layout_form frm)
        {
            f = frm;
        }

        /// <summary>
        /// Reads the embedded font resource into font_def. The text must hold at least 256 lines of
        /// eight comma-separated hex bytes. A missing resource, a read error or a parse error
        /// returns silently and leaves font_def as it was, because the bitmap conversion comes only
        /// after parsing succeeds.
        /// </summary>
        public void LoadFont()
        {
            Byte[] font_data = new Byte[2048];

            string infile;
            string[] lines = new string[256];
            string[] parts = new string[8];
            int i, j, k;
            Int32 x;

            Stream myStream = this.GetType().Assembly.GetManifestResourceStream("autopilot_control_panel.Resources.telemetry_font.inc");

            if (myStream != null)
            {
                StreamReader sr = new StreamReader(myStream);
                try
                {
                    infile = sr.ReadToEnd();
                }
                catch (Exception)
                {
                    return;
                }
                sr.Close();

                try
                {
                    // Drops the directive text so each line is a plain list of hex bytes; the CR
                    // of Windows line endings is stripped from each value below.
                    infile = infile.Replace(".db", "");
                    lines = infile.Split('\n');
                    for (i = 0; i < 256; i++)
                    {
                        parts = lines[i].Split(',');
                        for (j = 0; j < 8; j++)
                        {
                            parts[j] = parts[j].Replace("0x", "");
                            parts[j] = parts[j].Replace("\r", "");
                            // Line i, value j goes to offset i * 8 + j, so the 2048 bytes keep the
                            // file's order.
                            font_data[(i * 8) + j] = byte.Parse(parts[j], System.Globalization.NumberStyles.HexNumber);
                        }
                    }

                }
                catch (Exception)
                {
                    return;
                }

                for (i = 0; i < 256; i++)
                {
                    for (j = 0; j < 8; j++)
                    {
                        // The mask walks down from the most significant bit, so bit 7 becomes
                        // pixel column 0 and bit 0 becomes column 7.
                        x = 0x80;
                        for (k = 0; k < 8; k++)
                        {
                            if ((font_data[i + (j * 256)] & (Byte)x) > 0)
                            {
                                font_def[i, k, j] = true;
                            }
                            else
                            {
                                font_def[i, k, j] = false;
                            }
                            x = x >> 1;
                        }
                    }
                }
            }
        }






        /// <summary>
        /// Starts TelemetryLayoutThreadFunc on a new thread kept in the form and busy-waits until
        /// the thread reports alive; with no form assigned it does nothing.
        /// </summary>
        public void StartLayoutControlThread()
        {
            if (f != null)
            {
                f.TelemetryLayoutThread = new Thread(new ThreadStart(TelemetryLayoutThreadFunc));
                f.TelemetryLayoutThread.Start();
                while (f.TelemetryLayoutThread.IsAlive != true) ;
            }
        }
        /// <summary>
        /// Ends the loop by aborting the thread, since TelemetryLayoutThreadFunc never returns by
        /// itself.
        /// </summary>
        public void StopLayoutControlThread()
        {
            if ((f != null) && (f.TelemetryLayoutThread != null))
            {
                f.TelemetryLayoutThread.Abort();
            }
        }

        /// <summary>
        /// Once parameters exists, each cycle runs these steps in a fixed order under lock(f):
        /// hover and drag state from the mouse, move the grabbed item, clamp every item, redraw.
        /// MoveParameter checks collisions against the screen_content left by the previous
        /// DrawScreen, so drawing comes last.
        /// </summary>
        public void TelemetryLayoutThreadFunc()
        {

            int oldnum = 0, newnum;
            // Starts outside any valid index so the checkboxes are refreshed on the first cycle.
            newnum = 100;

            while (true)
            {
                cyclenum++;
                oldnum++;
                Thread.Sleep(30);
                if (parameters != null)
                {
                    // The form's thread takes the same lock around UpdateControls, so a checkbox
                    // refresh and a drawing pass never run at the same time.
                    lock (f)
                    {
                        ParameterIndexFromMouse();
                        MoveParameter(grabbed_parameter);
                        CheckParametersForSanity();
                        DrawScreen();

                        // The checkboxes are refreshed only when the tracked index changes, not on
                        // every 30 ms cycle. They belong to the form's thread, which refreshes
                        // them, under the same lock, when it next handles its messages.
                        if (grabbed_parameter == -1)
                        {
                            if (hovered_parameter != newnum)
                            {
                                // Copied to a local so the posted delegate uses this cycle's
                                // index, not whatever the field holds when the form's thread runs
                                // it.
                                int shown = hovered_parameter;
                                f.BeginInvoke((MethodInvoker)delegate { lock (f) UpdateControls(shown); });
                                newnum = grabbed_parameter;
                            }
                        }
                        else
                        {
                            if (hovered_parameter != newnum)
                            {
                                int shown = grabbed_parameter;
                                f.BeginInvoke((MethodInvoker)delegate { lock (f) UpdateControls(shown); });
                                newnum = hovered_parameter;
                            }

                        }

                    }
                }
            }
        }

        /// <summary>
        /// Converts the mouse position to a grid cell with 18x16-pixel cells, the size DrawScreen
        /// draws. Below the first 16 pixels the y_add_value gap is removed as whole rows: mouse_y =
        /// 200 gives 12 - 96 / 16 = row 6. With no drag active, the last visible item in array
        /// order whose rectangle holds the cell becomes hovered; otherwise hovered_parameter keeps
        /// its value.
        /// </summary>
        public void ParameterIndexFromMouse()
        {
            screen_x = mouse_x / 18;
            screen_y = mouse_y / 16;

            if (mouse_y > 16)
            {
                screen_y -= y_add_value / 16;
            }

            for (int i = 0; i < parameters.Length; i++)
            {
                if ((screen_x >= parameters[i].x) &&
                    (screen_x < (parameters[i].x + parameters[i].width)) &&
                    (screen_y >= parameters[i].y) &&
                    (screen_y < (parameters[i].y + parameters[i].height)))
                {
                    if (grabbed_parameter == -1)
                    {
                        if (parameters[i].visible == true)
                            hovered_parameter = i;
                    }
                }
            }

            // A press grabs the current hovered_parameter, -1 included, and records the cursor's
            // offset from that item's corner.
            if (mouse_pressed)
            {
                grabbed_parameter = hovered_parameter;
                mouse_is_down = true;
                mouse_pressed = false;
                mouse_grabstart_x = mouse_x;
                mouse_grabstart_y = mouse_y;
                if (grabbed_parameter != -1)
                {
                    // The offset uses plain 18x16 cells with no y_add_value shift, and
                    // MoveParameter subtracts the same offset, so the two cancel. Example: an item
                    // on row 5 grabbed at mouse_y = 90 has offset 10; at mouse_y = 122 it moves to
                    // (122 - 10) / 16 = row 7.
                    mouse_param_offset_x = mouse_x - (parameters[grabbed_parameter].x * 18);
                    mouse_param_offset_y = mouse_y - (parameters[grabbed_parameter].y * 16);
                }
            }

            // Release ends the drag; the item stays where MoveParameter last placed it.
            if (mouse_released)
            {
                grabbed_parameter = -1;
                mouse_released = false;
                mouse_is_down = false;
            }
        }

        /// <summary>
        /// Moves the grabbed item toward the mouse cell, clamped to fit 32 columns and 25 rows. It
        /// works on grabbed_parameter, and pnum only decides whether it runs. The item's own cells
        /// are blanked in screen_content first so it cannot collide with itself. The move is
        /// refused if the target overlaps any other drawn character or would put a multi-row item
        /// on row 0; the item then stays put and is only re-clamped.
        /// </summary>
        public void MoveParameter(int pnum)
        {
            int i, j;
            int grabx, graby;
            int x_off, y_off;
            bool intersect;

            if (pnum == -1) return;

            x_off = mouse_param_offset_x;
            y_off = mouse_param_offset_y;

            lock (this)
            {
                grabx = 0;
                graby = 0;

                if (grabbed_parameter > -1)
                {
                    grabx = (mouse_x - x_off) / 18;
                    graby = ((mouse_y - y_off)) / 16;
                }

                if (grabx < 0)
                {
                    grabx = 0;
                }
                if (graby < 0)
                {
                    graby = 0;
                }
                // Example: an 8-wide item aimed at column 27 would end at 35, so it is pulled back
                // to 32 - 8 = 24.
                if ((grabx + parameters[grabbed_parameter].width) > 32)
                {
                    grabx = (Byte)(32 - parameters[grabbed_parameter].width);
                }
                if ((graby + parameters[grabbed_parameter].height) > 25)
                {
                    graby = (Byte)(25 - parameters[grabbed_parameter].height);
                }

                intersect = false;

                for (i = 0; i < parameters[grabbed_parameter].width; i++)
                {
                    for (j = 0; j < parameters[grabbed_parameter].height; j++)
                    {
                        // Blanks only this item's current cells; the rest of the grid still holds
                        // the previous frame.
                        screen_content[i + parameters[grabbed_parameter].x, j + parameters[grabbed_parameter].y] = '\0';
                    }
                }
                for (i = 0; i < parameters[grabbed_parameter].width; i++)
                {
                    for (j = 0; j < parameters[grabbed_parameter].height; j++)
                    {
                        if (screen_content[i + grabx, j + graby] != 0)
                        {
                            intersect = true;
                        }
                    }
                }

                // Row 0 is drawn apart from the rows below by the y_add_value gap, so a taller
                // item placed there would be split by it.
                if ((parameters[grabbed_parameter].height > 1) && (graby == 0))
                {
                    intersect = true;
                }

                if (intersect == false)
                {
                    parameters[grabbed_parameter].x = (Byte)grabx;
                    parameters[grabbed_parameter].y = (Byte)graby;
                }
                // Re-clamps the stored position as well, so a refused move still leaves the item
                // inside the grid.
                grabx = parameters[grabbed_parameter].x;
                graby = parameters[grabbed_parameter].y;

                if (grabx < 0) { grabx = 0; }
                if (graby < 0) { graby = 0; }
                if ((grabx + parameters[grabbed_parameter].width) > 32)
                {
                    grabx = (Byte)(32 - parameters[grabbed_parameter].width);
                }
                if ((graby + parameters[grabbed_parameter].height) > 25)
                {
                    graby = (Byte)(25 - parameters[grabbed_parameter].height);
                }
                parameters[grabbed_parameter].x = (Byte)grabx;
                parameters[grabbed_parameter].y = (Byte)graby;

            }
        }

        /// <summary>
        /// Clamps every item into 32 columns and 25 rows, pulling it left or up when it would
        /// overhang; it runs every cycle, after any drag step.
        /// </summary>
        public void CheckParametersForSanity()
        {
            int i;
            int x, y;

            for (i = 0; i < parameters.Length; i++)
            {
                x = parameters[i].x;
                y = parameters[i].y;
                if (x < 0) { x = 0; }
                if (y < 0) { y = 0; }
                if ((x + parameters[i].width) > 32)
                {
                    x = (Byte)(32 - parameters[i].width);
                }
                if ((y + parameters[i].height) > 25)
                {
                    y = (Byte)(25 - parameters[i].height);
                }
                parameters[i].x = (Byte)x;
                parameters[i].y = (Byte)y;
            }
        }

        /// <summary>
        /// Draws the preview into an off-screen buffer and copies it to panel1 in one step. A cell
        /// is 6x8 font pixels drawn as 3x2 rectangles, so 18x16 pixels, and the 32x25 grid is
        /// 576x400 pixels, centred in the panel with the rows after 0 pushed down by y_add_value.
        /// Each lit font pixel also casts a black pixel one column to its left, with white painted
        /// on top; the hovered item is redrawn green, and the grabbed one green on solid black.
        /// </summary>
        public void DrawScreen()
        {
            int x, y, xx, yy;
            int curleng = 0;
            int maxleng = 0;

            // Example: a 700-pixel-wide panel gives lx = (700 - 576) / 2 = 62.
            int lx = (f.panel1.Width - 576) / 2;
            int ly = (f.panel1.Height - 400 - y_add_value) / 2;

            int ext = 0;

            BufferedGraphicsContext currentContext;
            BufferedGraphics myBuffer = null;

            // Gets a reference to the current BufferedGraphicsContext
            currentContext = BufferedGraphicsManager.Current;

            Brush brl = new SolidBrush(Color.Gray);
            Brush brlw = new SolidBrush(Color.White);
            Brush brlg = new SolidBrush(Color.LawnGreen);
            Brush brlb = new SolidBrush(Color.Black);

            Graphics panel_graphics = f.panel1.CreateGraphics();
            myBuffer = currentContext.Allocate(panel_graphics, f.panel1.DisplayRectangle);

            myBuffer.Graphics.DrawImage(f.ActiveBackground, f.panel1.DisplayRectangle);

            // Clears the drawn area; each item's display call then gets the grid by ref at its
            // current position.
            for (y = 0; y < 25; y++)
            {
                for (x = 0; x < 32; x++)
                {
                    screen_content[x, y] = (Char)0;
                }
            }

            // Only the background is drawn until settingsObtained is set.
            if (settingsObtained == true)
            {
                for (x = 0; x < this.parameters.Length; x++)
                {
                    parameters[x].display(ref screen_content);
                }
            }

            ext = 0;
            for (y = 0; y < 25; y++)
            {
                for (x = 0; x < 32; x++)
                {
                    // Row 0 stays at the top, and every later row is pushed down by the
                    // y_add_value gap.
                    if (y > 0) ext = y_add_value;
                    for (xx = 0; xx < 8; xx++)
                    {
                        for (yy = 0; yy < 6; yy++)
                        {
                            // Character codes are cast to Byte to index the 256-entry font table;
                            // xx picks the pixel row and yy the pixel column.
                            if ((yy < 7) && (font_def[(Byte)screen_content[x, y], yy + 1, xx] == true))
                                myBuffer.Graphics.FillRectangle(brlb, (6 * x + yy) * 3 + lx, (8 * y + xx) * 2 + ly + ext, 3, 2);
                            if (font_def[(Byte)screen_content[x, y], yy, xx] == true)
                                myBuffer.Graphics.FillRectangle(brlw, (6 * x + yy) * 3 + lx, (8 * y + xx) * 2 + ly + ext, 3, 2);
                        }
                    }
                }
            }

            // Redraws only the hovered item's cells in green over the white pass, with the same
            // shadow.
            if ((hovered_parameter != -1))
            {
                ext = 0;
                for (y = parameters[hovered_parameter].y; y < (parameters[hovered_parameter].y + parameters[hovered_parameter].height); y++)
                {
                    for (x = parameters[hovered_parameter].x; x < (parameters[hovered_parameter].x + parameters[hovered_parameter].width); x++)
                    {
                        if (y > 0) ext = y_add_value;
                        for (xx = 0; xx < 8; xx++)
                        {
                            for (yy = 0; yy < 6; yy++)
                            {
                                if ((yy < 7) && (font_def[(Byte)screen_content[x, y], yy + 1, xx] == true))
                                    myBuffer.Graphics.FillRectangle(brlb, (6 * x + yy) * 3 + lx, (8 * y + xx) * 2 + ly + ext, 3, 2);
                                if (font_def[(Byte)screen_content[x, y], yy, xx] == true)
                                    myBuffer.Graphics.FillRectangle(brlg, (6 * x + yy) * 3 + lx, (8 * y + xx) * 2 + ly + ext, 3, 2);
                            }
                        }
                    }
                }
            }

            // The grabbed item gets a solid black block under every cell before its green glyph,
            // so it stands out while it is being dragged.
            if ((grabbed_parameter != -1))
            {
                ext = 0;
                for (y = parameters[grabbed_parameter].y; y < (parameters[grabbed_parameter].y + parameters[grabbed_parameter].height); y++)
                {
                    for (x = parameters[grabbed_parameter].x; x < (parameters[grabbed_parameter].x + parameters[grabbed_parameter].width); x++)
                    {
                        if (y > 0) ext = y_add_value;
                        for (xx = 0; xx < 8; xx++)
                        {
                            for (yy = 0; yy < 6; yy++)
                            {
                                if (yy < 7)
                                    myBuffer.Graphics.FillRectangle(brlb, (6 * x + yy) * 3 + lx, (8 * y + xx) * 2 + ly + ext, 3, 2);
                                if (font_def[(Byte)screen_content[x, y], yy, xx] == true)
                                    myBuffer.Graphics.FillRectangle(brlg, (6 * x + yy) * 3 + lx, (8 * y + xx) * 2 + ly + ext, 3, 2);
                            }
                        }
                    }
                }
            }



            // Copies the finished frame to the panel in one call, so the panel only ever shows
            // complete frames.
            myBuffer.Render(panel_graphics);

            // The buffer, panel graphics and brushes are created every frame and released here.
            myBuffer.Dispose();
            panel_graphics.Dispose();
            brl.Dispose();
            brlw.Dispose();
            brlg.Dispose();
            brlb.Dispose();

            for (x = 0; x < 32; x++)
            {
                for (y = 0; y < 32; y++)
                {
                    if (screen_content[x, y] != 0) curleng++;
                    if ((screen_content[x, y] != 0) && (screen_content[x, y] != ' ')) maxleng++;
                }
            }
        }


        /// <summary>
        /// Packs each item's x_coord and y_coord into reportData, item i at bytes 2i+1 and 2i+2, so
        /// the 28 items fill bytes 1 to 56 and byte 0 is left untouched.
        /// </summary>
        public void EncodeParametersToReport()
        {
            int i;

            for (i = 0; i < this.parameters.Length; i++)
            {
                this.reportData[(i * 2) + 1] = parameters[i].x_coord;
                this.reportData[(i * 2) + 2] = parameters[i].y_coord;
            }
        }

        /// <summary>
        /// Reverse of EncodeParametersToReport, with the same byte layout.
        /// </summary>
        public void DecodeParametersFromReport()
        {
            int i;
            for (i = 0; i < this.parameters.Length; i++)
            {
                parameters[i].x_coord = reportData[(i * 2) + 1];
                parameters[i].y_coord = reportData[(i * 2) + 2];
            }
        }

        /// <summary>
        /// Writes a group header holding screen_num, ToString() and GetName(), then one line per
        /// item in the form &lt;param #i&gt; "name" = x,y, all with CRLF endings;
        /// LoadSettingsFromFile parses this same shape.
        /// </summary>
        public override String GenerateSettingsString()
        {
            string str;
            int i;

            str = "<group #" + screen_num.ToString() + ">" + ToString() + " = " + GetName() + "\r\n";
            for (i = 0; i < this.parameters.Length; i++)
            {
                str += "   <param #" + i.ToString() + "> \"" + parameters[i].name_string + "\"";
                str += " = " + parameters[i].x_coord.ToString() + "," + parameters[i].y_coord.ToString() + "\r\n";
            }
            return str;
        }

        /// <summary>
        /// Asks the device for this page's settings and waits for the reply. The request has a
        /// fixed four-byte header and the get-settings ID in byte 5. Up to 300 input reads are
        /// tried, and the first report whose byte 1 equals the data report ID is stored and decoded
        /// into item positions. Progress is i / 3, so 0 to 99; on timeout the status widgets are
        /// hidden and false is returned.
        /// </summary>
        public override bool DownloadSettingsThroughUSB(Hid uHid, ToolStripStatusLabel uLabel, ToolStripProgressBar uBar, ToolStrip uStrip)
        {
            Byte[] inFeatureReport = new Byte[65];
            Byte[] outFeatureReport = new Byte[65];

            Array.Clear(inFeatureReport, 0, inFeatureReport.Length);
            Array.Clear(outFeatureReport, 0, outFeatureReport.Length);

            outFeatureReport[1] = 85;
            outFeatureReport[2] = 170;
            outFeatureReport[3] = 85;
            outFeatureReport[4] = 170;
            outFeatureReport[5] = GetGetSettingsReportId();

            uHid.WriteOutputReportBlocking(outFeatureReport);

            uLabel.Visible = true;
            uLabel.Text = autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.ReadingDataFromAutopilot;
            uStrip.Refresh();
            uBar.Visible = true;
            uBar.Value = 0;

            int i;
            for (i = 0; i < 300; i++)
            {
                uHid.ReadInputReportWithTimeout(ref inFeatureReport);

                if (inFeatureReport[1] == GetDataReportId())
                {
                    SetReportData(inFeatureReport);
                    DecodeParametersFromReport();
                    uBar.Value = 0;

                    return true;
                }
                uBar.Value = i / 3;

                uLabel.Text = autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.WaitingForDataFromAutopilot;
                uStrip.Refresh();

                // This also holds for i = 0, so the request goes out again right after the first
                // read.
                if ((i % 10) == 0) uHid.WriteOutputReportBlocking(outFeatureReport);
            }
            uLabel.Text = autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.ErrorReadingDataFromAutopilot;
            uBar.Value = 0;
            uBar.Visible = false;
            uLabel.Visible = false;
            return false;
        }

        /// <summary>
        /// Encodes the current positions, sends them in one output report, then reads the settings
        /// back through DownloadSettingsThroughUSB, which overwrites the items with whatever the
        /// device returns. It returns false if the write fails or no reply arrives, and it does not
        /// compare the reply with what was sent.
        /// </summary>
        public override bool UploadSettingsThroughUSB(Hid uHid, ToolStripStatusLabel uLabel, ToolStripProgressBar uBar, ToolStrip uStrip)
        {
            Byte[] outFeatureReport = new Byte[65];

            EncodeParametersToReport();
            GetReportData(ref outFeatureReport);
            if (!uHid.WriteOutputReportBlocking(outFeatureReport))
                return false;

            if (!DownloadSettingsThroughUSB(uHid, uLabel, uBar, uStrip))
                return false;

            return true;
        }

        /// <summary>
        /// Parses the format GenerateSettingsString writes. Only a group whose header, stripped of
        /// newlines, spaces, digits, # and &gt;, equals ToString(), and whose digits equal
        /// screen_num, is read. Any exception stops parsing but keeps the values already set.
        /// Loading at least Length - 1 lines counts as success, and loading none returns "nothing".
        /// Otherwise the message gives the count missing: 20 of 28 reports 8.
        /// </summary>
        public override string LoadSettingsFromFile(string filename)
        {
            string infile;
            string[] infile_splitted;
            string[] lines;
            string[] strpart;
            string currentstr;
            string groupnum;
            int namenum = 0, pnum = 0;


            System.Reflection.PropertyInfo[] pi = this.GetType().GetProperties();


            try
            {
                using (StreamReader reader = new StreamReader(filename))
                {
                    infile = reader.ReadToEnd();
                }

                infile_splitted = Regex.Split(infile, "<group");

                if (infile_splitted.Length < 2)
                    return autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.IncorrectOrDamagedData;

                for (int k = 1; k < infile_splitted.Length; k++)
                {
                    strpart = Regex.Split(infile_splitted[k], " = ");
                    // Example: the header #2>Name yields groupnum "2" and the name part "Name".
                    groupnum = Regex.Replace(strpart[0], "[^\\d]", "");
                    strpart[0] = Regex.Replace(strpart[0], "[\\n\\r \\d\\#>]", "");

                    if (strpart[0] == this.ToString())
                    {
                        if (groupnum == screen_num.ToString())
                        {
                            currentstr = infile_splitted[k];
                            lines = Regex.Split(currentstr, "<param");
                            for (int j = 1; j < lines.Length; j++)
                            {
                                strpart = Regex.Split(lines[j], " = ");
                                if (strpart.Length > 1)
                                {
                                    string[] namestr;

                                    namestr = Regex.Split(strpart[0], "> \"");
                                    namestr[0] = Regex.Replace(namestr[0], "[\\n\\r \\D\\#>]", "");
                                    // Example: #3> "Name" splits at > " to leave #3, and removing
                                    // non-digits gives 3.
                                    pnum = int.Parse(namestr[0]);

                                    // Removes a line break that is followed by a space; int.Parse
                                    // accepts whatever surrounding whitespace remains, such as a
                                    // trailing CR.
                                    strpart[1] = Regex.Replace(strpart[1], "[\\n\\r] ", "");
                                    namestr = Regex.Split(strpart[1], ",");

                                    // An index outside the array throws here, which ends parsing
                                    // for the rest of the file.
                                    parameters[pnum].x_coord = (byte)int.Parse(namestr[0]);
                                    parameters[pnum].y_coord = (byte)int.Parse(namestr[1]);

                                    // Counts lines read, not distinct items, so a repeated index
                                    // counts twice.
                                    namenum++;
                                }
                            }

                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }

            // One missing line still counts as full success.
            if (namenum >= (parameters.Length - 1))
            {
                settingsObtained = true;
                return autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.Successful;
            }
            if (namenum == 0)
                return "nothing";

            settingsObtained = true;
            return autopilot_control_panel._settings_pages._base_autopilot_property_page_strings.NumOfParametersNotLoaded + " :" + ((parameters.Length - namenum).ToString());
        }


    }
}
