/*
 * An embedded editor that lets the user build a list of up to eight waypoints, each an offset from
 * a home point, by typing values, reordering or dragging them on a map. The list box, the three
 * numeric boxes and the panel drawing all read and write waypoints_struct.waypoints in place.
 * After each change RedrawList rebuilds the text and numeric views, and RedrawPoints draws the
 * path over a downloaded map or a plain grid. download_maps reads one GPS report from the
 * autopilot over HID, then fetches twelve static maps at increasing zoom. RedrawPoints picks among
 * those maps the one that fits the waypoints.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms.Design;
using autopilot_control_panel._settings_pages;

namespace autopilot_control_panel
{
    public partial class waypoints_uieditor_frm : Form
    {
        /// <summary>
        /// The list being edited. On the panel, positive DX points right and positive DY points up,
        /// both measured from home at the panel centre. Most methods read waypoints.Length without
        /// a null check, so the array must exist before they run; button1_Click is the only method
        /// here that creates it.
        /// </summary>
        public waypoints_struct_type waypoints_struct;
        public IWindowsFormsEditorService _wfes;
        /// <summary>
        /// Set from the GPS report in download_maps. RedrawPoints uses its cosine to shrink every
        /// map's ground extent.
        /// </summary>
        public float float_lat;

        public waypoints_uieditor_frm()
        {
            InitializeComponent();
            // A Form with TopLevel false can be placed inside another control instead of opening
            // as its own window.
            this.TopLevel = false;
        }
     
        /// <summary>
        /// Appends a waypoint at the end and gives it the preset offset for its slot. The cap of
        /// eight matches the eight entries in predefined_dx and predefined_dy, so the lookup stays
        /// in range.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            int index;

            index = listBox1.SelectedIndex;

            if (index == -1) index = 0;

            if (waypoints_struct.waypoints == null) //Zero size array
            {
                Array.Resize(ref waypoints_struct.waypoints, 1);
                index = 0;
            }
            else
            {
                if (waypoints_struct.waypoints.Length > 7) return; //Max of 8 waypoints allowed.
                Array.Resize(ref waypoints_struct.waypoints, waypoints_struct.waypoints.Length + 1);
            }

            waypoints_struct.waypoints[waypoints_struct.waypoints.Length-1] = new waypoint_type();
            waypoints_struct.waypoints[waypoints_struct.waypoints.Length-1].DX = predefined_dx[waypoints_struct.waypoints.Length-1];
            waypoints_struct.waypoints[waypoints_struct.waypoints.Length-1].DY = predefined_dy[waypoints_struct.waypoints.Length - 1];
            waypoints_struct.waypoints[waypoints_struct.waypoints.Length-1].DZ = 100;
            RedrawList(waypoints_struct.waypoints.Length-1);
            RedrawPoints(listBox1.SelectedIndex);
        }

        /// <summary>
        /// Removes the selected waypoint, or the first one when nothing is selected. It shifts the
        /// later values down one place and then drops the last slot. The loop bound uses the list
        /// box count, which RedrawList keeps equal to the array length.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            int i;

            int index = listBox1.SelectedIndex;

            if (index == -1) index = 0;

            if (waypoints_struct.waypoints == null) return;
            if (waypoints_struct.waypoints.Length == 0) return;

            for (i = index; i < listBox1.Items.Count-1; i++)
            {
                waypoints_struct.waypoints[i].DX = waypoints_struct.waypoints[i+1].DX;
                waypoints_struct.waypoints[i].DY = waypoints_struct.waypoints[i + 1].DY;
                waypoints_struct.waypoints[i].DZ = waypoints_struct.waypoints[i + 1].DZ;
            }

            Array.Resize(ref waypoints_struct.waypoints, waypoints_struct.waypoints.Length - 1);

            // RedrawList clamps the index, so removing the last item selects the new last one.
            RedrawList(index);
            RedrawPoints(listBox1.SelectedIndex);
        }

        /// <summary>
        /// Moves the selected waypoint one place earlier by copying its three fields with the
        /// previous entry's. The first entry, or no selection, does nothing.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            int index;
            int tmpdx, tmpdy, tmpdz;

            index = listBox1.SelectedIndex;

            if (index < 1) return;

            tmpdx = waypoints_struct.waypoints[index].DX;
            tmpdy = waypoints_struct.waypoints[index].DY;
            tmpdz = waypoints_struct.waypoints[index].DZ;

            waypoints_struct.waypoints[index].DX = waypoints_struct.waypoints[index - 1].DX;
            waypoints_struct.waypoints[index].DY = waypoints_struct.waypoints[index - 1].DY;
            waypoints_struct.waypoints[index].DZ = waypoints_struct.waypoints[index - 1].DZ;

            waypoints_struct.waypoints[index-1].DX = tmpdx;
            waypoints_struct.waypoints[index-1].DY = tmpdy;
            waypoints_struct.waypoints[index-1].DZ = tmpdz;

            // The selection follows the moved waypoint to its new position.
            RedrawList(index - 1);
            RedrawPoints(listBox1.SelectedIndex);
        }

        /// <summary>
        /// Rebuilds the list text from scratch and loads the waypoint at Index into the numeric
        /// boxes. It clamps Index to the last item, so an empty list gives -1. Setting a numeric
        /// Value outside its Minimum/Maximum throws; DX and DY are allowed ±30000 and DZ 100 to
        /// 1200. These assignments raise ValueChanged, but numeric_being_edited keeps them from
        /// being written back.
        /// </summary>
        private void RedrawList(int Index)
        {
            int i;

            listBox1.Items.Clear();
            for (i = 0; i < waypoints_struct.waypoints.Length; i++)
                listBox1.Items.Add(_base_autopilot_property_page_strings.Point + (i + 1).ToString() + ": " + waypoints_struct.waypoints[i].ToString());

            if (Index > listBox1.Items.Count - 1) Index = listBox1.Items.Count - 1;

            if (waypoints_struct.waypoints.Length > 0)
            {
                numericUpDown1.Enabled = true;
                numericUpDown2.Enabled = true;
                numericUpDown3.Enabled = true;

                if (Index > -1)
                {
                    numericUpDown1.Value = waypoints_struct.waypoints[Index].DX;
                    numericUpDown2.Value = waypoints_struct.waypoints[Index].DY;
                    numericUpDown3.Value = waypoints_struct.waypoints[Index].DZ;
                }
            }
            else
            {
                // With no waypoints, the boxes show neutral values and are disabled so nothing can
                // be edited.
                numericUpDown1.Value = 0;
                numericUpDown2.Value = 0;
                numericUpDown3.Value = 100;

                numericUpDown1.Enabled = false;
                numericUpDown2.Enabled = false;
                numericUpDown3.Enabled = false;
            }
                
            // Setting SelectedIndex raises SelectedIndexChanged when the index changes, which
            // triggers another redraw of the panel.
            listBox1.SelectedIndex = Index;
            listBox1.Refresh();
        }

        /// <summary>
        /// Moves the selected waypoint one place later by swapping it with the next entry. The last
        /// entry, or no selection, returns without change.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            int index;
            int tmpdx, tmpdy, tmpdz;

            index = listBox1.SelectedIndex;

            if (index < 0 || index >= listBox1.Items.Count-1) return;

            tmpdx = waypoints_struct.waypoints[index].DX;
            tmpdy = waypoints_struct.waypoints[index].DY;
            tmpdz = waypoints_struct.waypoints[index].DZ;

            waypoints_struct.waypoints[index].DX = waypoints_struct.waypoints[index + 1].DX;
            waypoints_struct.waypoints[index].DY = waypoints_struct.waypoints[index + 1].DY;
            waypoints_struct.waypoints[index].DZ = waypoints_struct.waypoints[index + 1].DZ;

            waypoints_struct.waypoints[index+1].DX = tmpdx;
            waypoints_struct.waypoints[index+1].DY = tmpdy;
            waypoints_struct.waypoints[index+1].DZ = tmpdz;
            
            RedrawList(index + 1);
            RedrawPoints(listBox1.SelectedIndex);
        }

        /// <summary>
        /// Loads the selected waypoint into the numeric boxes and redraws the map with that
        /// waypoint highlighted.
        /// </summary>
        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listBox1.SelectedIndex > -1)
            {
                numericUpDown1.Value = waypoints_struct.waypoints[listBox1.SelectedIndex].DX;
                numericUpDown2.Value = waypoints_struct.waypoints[listBox1.SelectedIndex].DY;
                numericUpDown3.Value = waypoints_struct.waypoints[listBox1.SelectedIndex].DZ;
            }

            RedrawPoints(listBox1.SelectedIndex);
        }

        /// <summary>
        /// _wfes must be set by whoever hosts this editor; the drop-down is closed after the form.
        /// </summary>
        private void ApplyButton_Click(object sender, EventArgs e)
        {
            this.Close();
            _wfes.CloseDropDown();
        }

        /// <summary>
        /// Draws the home point, the path and the waypoints into an off-screen buffer and copies it
        /// to the panel in one step. index marks the waypoint to show in red; it must be -1 or a
        /// valid position in waypoints.
        /// </summary>
        private void RedrawPoints(int index)
        {
            BufferedGraphicsContext myContext = BufferedGraphicsManager.Current;
            BufferedGraphics myBuffer = null;

            Brush brush_grid = new SolidBrush(Color.White);
            Brush brush_waypoint = new SolidBrush(Color.Black);
            Brush brush_waypoint_center = new SolidBrush(Color.White);
            Brush brush_current_waypoint = new SolidBrush(Color.Red);
            Brush brush_home = new SolidBrush(Color.Green);
            Pen pen_waypoints = new Pen(Color.Black);
            Pen pen_waypoints_center = new Pen(Color.White);
            pen_waypoints_center.Width = 1.0f;
            pen_waypoints.Width = 3.0f;
            Pen pen_grid = new Pen(Color.FromArgb(240, 240, 240));
            Brush brush_letters_bg = new SolidBrush(Color.FromArgb(128, 128, 128));

            Graphics panel_graphics = panel1.CreateGraphics();
            myBuffer = myContext.Allocate(panel_graphics, panel1.DisplayRectangle);

            myBuffer.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

    
            // Starting at 1 keeps the scale finite when every offset is zero.
            float max_waypoint_dx = 1.0f;
            float max_waypoint_dy = 1.0f;
            float center_x = panel1.Width / 2f;
            float center_y = panel1.Height / 2f;
            int i;

            //Determine maximum deltas
            for (i = 0; i < waypoints_struct.waypoints.Length; i++)
            {
                if (Math.Abs(waypoints_struct.waypoints[i].DX) > max_waypoint_dx) max_waypoint_dx = Math.Abs(waypoints_struct.waypoints[i].DX);
                if (Math.Abs(waypoints_struct.waypoints[i].DY) > max_waypoint_dy) max_waypoint_dy = Math.Abs(waypoints_struct.waypoints[i].DY);
            }

            float max_dimension = Math.Max(max_waypoint_dx, max_waypoint_dy);
            // Full width needed to show the farthest waypoint on either side of home with a 10%
            // margin. For example, a largest offset of 600 gives 2 × 600 × 1.1 = 1320.
            float wanted_dimension = 2.0f * max_dimension * 1.1f;

            //calculate latitude correction factor
            lat_correction = (float)Math.Cos(float_lat);

            
            //Find optimal map
            int map_index = 0;
            // The table values halve at each step, so this count is the first slot whose
            // half-width (200 px × meters per pixel × lat_correction) no longer exceeds
            // wanted_dimension. That map's half-width lies between 1.1 and 2.2 times the largest
            // offset. The count can reach 12 when every map is too wide, hence the cap.
            for (i = 0; i < 12; i++)
            {
                if ((google_meters_per_pixel[i] * 400.0f * 0.5f) * lat_correction > wanted_dimension) map_index++;
            }
            if (map_index > 11) map_index = 11; //Max 11

            //Calculate scale
            wanted_dimension = google_meters_per_pixel[map_index] *400.0f *lat_correction;
            // old_scale keeps the previous zoom so panel1_MouseMove can detect that the map
            // changed under a drag.
            old_scale = scale;
            // This simplifies to 1 / (meters per pixel × lat_correction).
            scale = (400.0f) / wanted_dimension; //Scale is pixels per meter.
 
           
            // A map slot stays null until download_maps fills it, so the editor works offline on a
            // white background with a grid.
            if (map_background[map_index] == null)
            {
                //Draw background
                myBuffer.Graphics.FillRectangle(brush_grid, panel1.DisplayRectangle);

                //Grid
                for (i = -30; i < 30; i++)
                {
                    pen_grid.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                    // The grid lines fall every 1000 m out to ±30000, the same limit the numeric
                    // boxes and the drag clamp use.
                    myBuffer.Graphics.DrawLine(pen_grid, center_x + i * 1000.0f * scale, center_y + 30000.0f * scale, center_x + i * 1000.0f * scale, center_y - 30000.0f * scale);
                    myBuffer.Graphics.DrawLine(pen_grid, center_x + 30000.0f * scale, center_y + i * 1000.0f * scale, center_x - 30000.0f * scale, center_y + i * 1000.0f * scale);
                }
            }
            else
            {
                //Background map
                myBuffer.Graphics.DrawImage(map_background[map_index], panel1.DisplayRectangle);
            }
            
            Font fontBold = new Font(FontFamily.GenericMonospace, 10.0f, FontStyle.Bold);
            
            //Draw map legend
            float map_meters = 400.0f * lat_correction * google_meters_per_pixel[map_index];
            PointF point0 = new PointF(0, 0);

            // Nine grey copies, each offset by a pixel, form an outline under the white legend
            // drawn next, so the text stays readable over any map.
            for (int x = -1; x < 2; x++)
            {
                for (int y = -1; y < 2; y++)
                {
                    point0.X = 5 + x;
                    point0.Y = 5 + y;
                    myBuffer.Graphics.DrawString(map_meters.ToString("F0") + "*" + map_meters.ToString("F0") + _base_autopilot_property_page_strings.Meters, panel1.Font, brush_letters_bg, point0);
                }
            }

            point0.X = 5;
            point0.Y = 5;
            myBuffer.Graphics.DrawString(map_meters.ToString("F0") + "*" + map_meters.ToString("F0") + _base_autopilot_property_page_strings.Meters, panel1.Font, brush_waypoint_center, point0);
            
            //Draw waypoint lines
            if (waypoints_struct.waypoints != null && waypoints_struct.waypoints.Length > 0) myBuffer.Graphics.DrawLine(pen_waypoints, center_x, center_y, center_x + waypoints_struct.waypoints[0].DX * scale, center_y - waypoints_struct.waypoints[0].DY * scale);
            // The path runs from home to waypoint 0 and on through each waypoint in order. Y is
            // subtracted because screen Y grows downward.
            for (i = 1; i < waypoints_struct.waypoints.Length; i++)
            {
                myBuffer.Graphics.DrawLine(pen_waypoints, center_x + waypoints_struct.waypoints[i-1].DX * scale, center_y - waypoints_struct.waypoints[i-1].DY * scale, center_x + waypoints_struct.waypoints[i].DX * scale, center_y - waypoints_struct.waypoints[i].DY * scale);
            }

            //Waypoints
            for (i = 0; i < waypoints_struct.waypoints.Length; i++)
            {
                // The thick black strokes and 8 px dots drawn first are overdrawn below by thin
                // white lines and 6 px dots, which leaves a black outline around each.
                myBuffer.Graphics.FillEllipse(brush_waypoint, center_x + waypoints_struct.waypoints[i].DX * scale - 4, center_y - waypoints_struct.waypoints[i].DY * scale - 4, 8, 8);
            }

            //Home
            myBuffer.Graphics.FillEllipse(brush_waypoint, center_x - 5, center_y - 5, 10, 10);


            //Draw waypoint lines
            if (waypoints_struct.waypoints != null && waypoints_struct.waypoints.Length > 0) myBuffer.Graphics.DrawLine(pen_waypoints_center, center_x, center_y, center_x + waypoints_struct.waypoints[0].DX * scale, center_y - waypoints_struct.waypoints[0].DY * scale);
            for (i = 1; i < waypoints_struct.waypoints.Length; i++)
            {
                myBuffer.Graphics.DrawLine(pen_waypoints_center, center_x + waypoints_struct.waypoints[i - 1].DX * scale, center_y - waypoints_struct.waypoints[i - 1].DY * scale, center_x + waypoints_struct.waypoints[i].DX * scale, center_y - waypoints_struct.waypoints[i].DY * scale);
            }

            //Waypoints
            for (i = 0; i < waypoints_struct.waypoints.Length; i++)
            {
                myBuffer.Graphics.FillEllipse(brush_waypoint_center, center_x + waypoints_struct.waypoints[i].DX * scale - 3, center_y - waypoints_struct.waypoints[i].DY * scale - 3, 6, 6);
            }
            
            // The red dot replaces the white centre of the selected waypoint.
            if (index != -1)
                myBuffer.Graphics.FillEllipse(brush_current_waypoint, center_x + waypoints_struct.waypoints[index].DX * scale - 3, center_y - waypoints_struct.waypoints[index].DY * scale - 3, 6, 6);
            //Home
            myBuffer.Graphics.FillEllipse(brush_waypoint_center, center_x-4, center_y-4, 8, 8);
    
            // Every brush, pen, font and buffer is created on each call and disposed here after
            // the image is shown.
            myBuffer.Render(panel_graphics);
            myBuffer.Dispose();
            panel_graphics.Dispose();
            fontBold.Dispose();
            brush_grid.Dispose();
            brush_waypoint.Dispose();
            brush_waypoint_center.Dispose();
            brush_current_waypoint.Dispose();
            brush_home.Dispose();
            pen_waypoints.Dispose();
            pen_waypoints_center.Dispose();
            pen_grid.Dispose();
            brush_letters_bg.Dispose();
        }

        /// <summary>
        /// True only while focus is inside one of the three numeric boxes, set by their Enter and
        /// Leave handlers. Values set in code therefore do not write back to the waypoints.
        /// </summary>
        public bool numeric_being_edited = false;
        /// <summary>
        /// Shared by all three numeric boxes. It snaps DX and DY down to hundreds and DZ down to
        /// tens, then stores them in the selected waypoint. For example, 1250 becomes 1200 and -150
        /// becomes -200 because Math.Floor rounds toward negative infinity. Setting Value here
        /// raises ValueChanged again, but a snapped value does not change on the second pass, so
        /// the repeat stops.
        /// </summary>
        private void numericUpDown1_ValueChanged(object sender, EventArgs e)
        {
            if (!numeric_being_edited) return;
                
            numericUpDown1.Value = (int)(100 * Math.Floor(((float)numericUpDown1.Value) / 100.0f));
            numericUpDown2.Value = (int)(100 * Math.Floor(((float)numericUpDown2.Value) / 100.0f));
            numericUpDown3.Value = (int)(10 * Math.Floor(((float)numericUpDown3.Value) / 10.0f));

            if (listBox1.SelectedIndex > -1 && waypoints_struct.waypoints != null && waypoints_struct.waypoints.Length > 0)
            {
                waypoints_struct.waypoints[listBox1.SelectedIndex].DX = (int)numericUpDown1.Value;
                waypoints_struct.waypoints[listBox1.SelectedIndex].DY = (int)numericUpDown2.Value;
                waypoints_struct.waypoints[listBox1.SelectedIndex].DZ = (int)numericUpDown3.Value;

                RedrawList(listBox1.SelectedIndex);
                RedrawPoints(listBox1.SelectedIndex);
            }
        }

        private void numericUpDown1_Enter(object sender, EventArgs e)
        {
            numeric_being_edited = true;
        }

        private void numericUpDown1_Leave(object sender, EventArgs e)
        {
            numeric_being_edited = false;
        }

        /// <summary>
        /// Attached to numericUpDown1 only. It rounds to the nearest hundred, so 1260 becomes 1300.
        /// </summary>
        private void numericUpDown1_Validating(object sender, CancelEventArgs e)
        {
            numericUpDown1.Value = (int)(100 * Math.Round(((float)numericUpDown1.Value) / 100.0f));
        }


        public float scale = 1.0f; //pixels per meter
        public float old_scale = 1.0f;
        public int waypoint_dragged = -1;
        /// <summary>
        /// Eight preset starting offsets, one per slot, that place new waypoints around home.
        /// </summary>
        public int[] predefined_dx = new int[] { 600, 300, -300, -600, -600, -300, 300, 600 };
        public int[] predefined_dy = new int[] { 300, 600, 600, 300, -300, -600, -600, -300 };
        public int mouse_x = 0;
        public int mouse_y = 0;
        public bool mouse_is_down = false;
        public bool mouse_pressed = false;
        public bool mouse_released = false;
        public int mouse_grabstart_x = 0;
        public int mouse_grabstart_y = 0;
        /// <summary>
        /// While no drag is active, it finds the nearest waypoint in meters (within 100000; ties
        /// keep the earlier one) and records it as hovered. During a drag it moves that waypoint to
        /// the pointer, clamped to ±30000 and rounded to hundreds.
        /// </summary>
        private void panel1_MouseMove(object sender, MouseEventArgs e)
        {
            mouse_x = e.X;
            mouse_y = e.Y;
            
            if (waypoints_struct.waypoints == null) return;
                if (waypoints_struct.waypoints.Length == 0) return;

            long wx, wy;
            long mindist = 100000;
            long dist;
            int j = -1;

            // This converts pixels to meters. With a 400 px panel and scale 0.1, a pointer at x =
            // 250 gives (250 − 200) / 0.1 = 500.
            wx = (long)((mouse_x - panel1.Width / 2) / scale);
            wy = (long)((-mouse_y + panel1.Height / 2) / scale);


            //Lets find closest waypoint
            if (waypoint_dragged == -1)
            {
                for (int i = 0; i < waypoints_struct.waypoints.Length; i++)
                {
                    dist = (long)Math.Sqrt((wx - waypoints_struct.waypoints[i].DX) * (wx - waypoints_struct.waypoints[i].DX) + (wy - waypoints_struct.waypoints[i].DY) * (wy - waypoints_struct.waypoints[i].DY));
                    if (dist < mindist)
                    {
                        mindist = dist;
                        j = i;
                    }
                }

                // hovered_waypoint changes only when no drag is active, so during a drag it still
                // names the waypoint grabbed in MouseDown.
                hovered_waypoint = j;
            }
            else
            {
                if (wx > 30000) wx = 30000;
                if (wx < -30000) wx = -30000;
                if (wy > 30000) wy = 30000;
                if (wy < -30000) wy = -30000;

                //Round them to hundreds
                wx = (long)(100 * Math.Round((((float)wx) / 100.0f)));
                wy = (long)(100 * Math.Round((((float)wy) / 100.0f)));

                waypoints_struct.waypoints[hovered_waypoint].DX = (int)wx;
                waypoints_struct.waypoints[hovered_waypoint].DY = (int)wy;
                j = waypoint_dragged;
            }

            // The hovered or dragged waypoint also becomes the list selection.
            RedrawList(j);

            // If the last redraws changed the zoom, a pixel now maps to a different ground point,
            // so the drag is released rather than letting the waypoint jump.
            if (scale != old_scale) waypoint_dragged = -1;
            RedrawPoints(j);
        }

        private void panel1_MouseDown(object sender, MouseEventArgs e)
        {
            // A press with no waypoint hovered starts no drag.
            if (hovered_waypoint != -1)
                waypoint_dragged = hovered_waypoint;
        }

        private void panel1_MouseUp(object sender, MouseEventArgs e)
        {
            waypoint_dragged = -1;
        }

        /// <summary>
        /// On first entry the list and map appear with nothing selected.
        /// </summary>
        private void waypoints_uieditor_frm_Enter(object sender, EventArgs e)
        {
            RedrawList(-1);
            RedrawPoints(-1);
        }

        public int hovered_waypoint = -1;
        /// <summary>
        /// Step 1 reads up to ten HID input reports and stops at the first whose byte 1 matches the
        /// GPS report id. Step 2 fetches twelve 400×400 static maps centred on that position. If no
        /// report matches, the maps centre on whatever lat and lon already held.
        /// </summary>
        private void download_maps()
        {
            byte i;
            byte reportID = tmp_cp_gps.GetDataReportId();            

            // It reads through the HID connection of the first property page instance.
            Hid hid = _base_autopilot_property_page.instances[0]._hid;
            byte[] buffer = new byte[65];

            if (hid.readHandle == null)
            {
                MessageBox.Show(_base_autopilot_property_page_strings.ErrorReadingDataFromAutopilot, _base_autopilot_property_page_strings.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            label4.Visible = true;
            progressBar1.Visible = true;

            for (i = 0; i < 10; i++)
            {
                label4.Text = _base_autopilot_property_page_strings.ReadingDataFromAutopilot;
                label4.Refresh();
                // The bar advances 10 per read attempt.
                progressBar1.Value = i*10;
                progressBar1.Refresh();

                hid.ReadInputReportWithTimeout(ref buffer);

                if (buffer[1] == reportID)
                {
                    tmp_cp_gps.SetReportData(buffer);
                    tmp_cp_gps.DoMath();
                    lat = tmp_cp_gps.GetLatForGoogle();
                    lon = tmp_cp_gps.GetLonForGoogle();
                    float_lat = tmp_cp_gps.GetLat();
                    // Setting i past the limit ends the byte loop once a position is found.
                    i = 100;
                }
            }

            label4.Text = _base_autopilot_property_page_strings.LoadingMaps;
            label4.Refresh();
            
            int zoomlevel =  1;

            try
            {
                // Zoom i2 + 7 makes slot i2 line up with google_meters_per_pixel[i2], which is
                // built from 2^(i2 + 7).
                for (int i2 = 0; i2 < 12; i2++)
                {
                    zoomlevel=i2+7;

                    Uri uriPath = new Uri("http://maps.google.com/staticmap?center=" + lat + "," + lon + "&zoom=" + zoomlevel + "&size=400x400&maptype=" + maptype + "&sensor=false&key=YOUR_API_KEY");
                    HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(uriPath);
                    Bitmap netbitmap;
                    using (HttpWebResponse webresponse = (HttpWebResponse)webrequest.GetResponse())
                    using (Stream stream = webresponse.GetResponseStream())
                    using (Bitmap streambitmap = new Bitmap(stream))
                    {
                        // A bitmap needs its stream for as long as it lives, so the map is kept
                        // as a copy that does not, and the response is closed.
                        netbitmap = new Bitmap(streambitmap);
                    }

                    // The bar advances 8 per map, reaching 96 after the twelfth.
                    progressBar1.Value = ((i2 + 1)*8);
                    progressBar1.Refresh();

                    // Each map is stored as soon as it arrives, so if a later request fails, the
                    // earlier slots stay filled.
                    map_background[i2] = netbitmap;
                }
            
                label4.Visible = false;
                progressBar1.Visible = false;
            }
            catch (Exception ex)
            {
                // After the message, execution falls through to hide the progress display and
                // redraw.
                MessageBox.Show(_base_autopilot_property_page_strings.LoadingMapsError + ex.Message, dfu_strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);    
            }

            label4.Visible = false;
            progressBar1.Visible = false;
            RedrawPoints(-1);
        }

        /// <summary>
        /// A GPS report parser used only to turn one HID report into the map centre.
        /// </summary>
        public cp_gps tmp_cp_gps = new cp_gps("aaa", 172, 0);
        /// <summary>
        /// Text inserted into the map request; stays "0" until a GPS report has been read.
        /// </summary>
        public string lat = "0";
        public string lon = "0";
        public string maptype = "roadmap";
        public float lat_correction = 1.0f;
        /// <summary>
        /// One slot per zoom step, in the same order as google_meters_per_pixel.
        /// </summary>
        public Image[] map_background = new Image[12];


        /// <summary>
        /// Ground meters per pixel for each map slot before latitude correction; each entry is half
        /// the previous one.
        /// </summary>
        public float[] google_meters_per_pixel = new float[]
        {
            (float)(1.0 / Math.Pow(2.0, 7.0) * 156543.03125),
            (float)(1.0 / Math.Pow(2.0, 8.0) * 156543.03125),
            (float)(1.0 / Math.Pow(2.0, 9.0) * 156543.03125),
            (float)(1.0 / Math.Pow(2.0, 10.0) * 156543.03125),
            (float)(1.0 / Math.Pow(2.0, 11.0) * 156543.03125),
            (float)(1.0 / Math.Pow(2.0, 12.0) * 156543.03125),
            (float)(1.0 / Math.Pow(2.0, 13.0) * 156543.03125),
            (float)(1.0 / Math.Pow(2.0, 14.0) * 156543.03125),
            (float)(1.0 / Math.Pow(2.0, 15.0) * 156543.03125),
            (float)(1.0 / Math.Pow(2.0, 16.0) * 156543.03125),
            (float)(1.0 / Math.Pow(2.0, 17.0) * 156543.03125),
            (float)(1.0 / Math.Pow(2.0, 18.0) * 156543.03125),
        };

        /// <summary>
        /// Sets the requested map style and downloads all twelve maps again. An index outside 0 to
        /// 3 keeps the previous style.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (comboBox1.SelectedIndex)
            { 
                case 0:
                    maptype = "roadmap";
                break;
                case 1:
                    maptype = "satellite";
                break;
                case 2:
                    maptype = "hybrid";
                break;
                case 3:
                    maptype = "terrain";
                break;
            }

            download_maps();
        }
    }
}
