using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace autopilot_control_panel
{
    /// <summary>
    /// The OSD screen layout editor window. It shows one pp_telemetry_layout page: the page draws
    /// the preview into panel1 and puts its check boxes into panel2 from its own worker thread,
    /// which holds lock(form) while it works; this form hands it the mouse over panel1.
    /// </summary>
    public partial class telemetry_layout_form : Form
    {
        /// <summary>
        /// The page this window edits; set by the constructor or before Show.
        /// </summary>
        public pp_telemetry_layout layout_page;

        /// <summary>
        /// The preview's background, drawn by DrawScreen under the grid. It is an image of its
        /// own, apart from panel1.BackgroundImage, because the worker thread draws it while the
        /// UI thread may paint the panel.
        /// </summary>
        public Image ActiveBackground;

        // The grid is 32 * 6 * 3 = 576 by 25 * 8 * 2 = 400 pixels, rows below the first pushed
        // down by the page's y_add_value (DrawScreen).
        private const int grid_width = 576;
        private const int grid_height = 400;

        public telemetry_layout_form()
        {
            InitializeComponent();
            ActiveBackground = global::autopilot_control_panel.Properties.Resources.telemetry_back_day;
        }

        public telemetry_layout_form(pp_telemetry_layout page)
            : this()
        {
            layout_page = page;
        }

        /// <summary>
        /// Left edge of the grid in panel1, the lx of DrawScreen.
        /// </summary>
        private int GridLeft()
        {
            return (panel1.Width - grid_width) / 2;
        }

        /// <summary>
        /// Top edge of the grid in panel1, the ly of DrawScreen.
        /// </summary>
        private int GridTop()
        {
            return (panel1.Height - grid_height - layout_page.y_add_value) / 2;
        }

        private void telemetry_layout_form_Shown(object sender, EventArgs e)
        {
            if (layout_page == null)
                return;

            if (layout_page.screen_num > 0)
                this.Text = "Раскладка экрана OSD № " + layout_page.screen_num.ToString();

            // CreateControls and the worker need the items; a page never given its defaults
            // gets them here (a page that has items keeps them).
            if (layout_page.parameters == null)
                layout_page.UseDefaults();

            telemetry_layout_form me = this;
            layout_page.AssignLayoutForm(ref me);
            layout_page.LoadFont();

            // The page remembers that it has built its check boxes, but they belong to the window
            // they were put in; a new window for the same page needs them built again.
            if (!HasPageCheckBoxes())
                layout_page.controls_created = false;
            layout_page.CreateControls();
            TakeOverCheckBoxes();

            // Until the mouse comes over the preview, its position is far outside the grid, so
            // no item counts as hovered (0,0 would hover the item in the top left cell).
            layout_page.mouse_x = -10000;
            layout_page.mouse_y = -10000;
            layout_page.hovered_parameter = -1;
            layout_page.mouse_pressed = false;
            layout_page.mouse_released = false;

            layout_page.StartLayoutControlThread();
        }

        private void telemetry_layout_form_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (layout_page == null)
                return;

            // Taken so that the worker is not stopped half way through drawing on the panel.
            lock (this)
            {
                layout_page.StopLayoutControlThread();
            }
            if (TelemetryLayoutThread != null)
                TelemetryLayoutThread.Join(1000);

            // A drag that was still going on ends with the window.
            layout_page.mouse_pressed = false;
            layout_page.mouse_released = false;
            layout_page.mouse_is_down = false;
        }

        private void panel1_MouseMove(object sender, MouseEventArgs e)
        {
            if (layout_page == null)
                return;
            lock (this)
            {
                layout_page.mouse_x = e.X - GridLeft();
                layout_page.mouse_y = e.Y - GridTop();
            }
        }

        private void panel1_MouseDown(object sender, MouseEventArgs e)
        {
            if ((layout_page == null) || (e.Button != MouseButtons.Left))
                return;
            lock (this)
            {
                layout_page.mouse_x = e.X - GridLeft();
                layout_page.mouse_y = e.Y - GridTop();
                // One-shot: the worker's ParameterIndexFromMouse grabs the hovered item and
                // clears the flag.
                layout_page.mouse_pressed = true;
            }
        }

        private void panel1_MouseUp(object sender, MouseEventArgs e)
        {
            if ((layout_page == null) || (e.Button != MouseButtons.Left))
                return;
            lock (this)
            {
                layout_page.mouse_x = e.X - GridLeft();
                layout_page.mouse_y = e.Y - GridTop();
                // One-shot: the worker drops the grabbed item and clears the flag.
                layout_page.mouse_released = true;
            }
        }

        private bool HasPageCheckBoxes()
        {
            foreach (Control c in panel2.Controls)
            {
                if ((c is CheckBox) && (c.Tag is int))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The page's check boxes write the item flags in their CheckedChanged handlers, and the
        /// worker reads those flags while it draws under lock(form), so the boxes are toggled
        /// here, under the lock, instead of by themselves.
        /// </summary>
        private void TakeOverCheckBoxes()
        {
            foreach (Control c in panel2.Controls)
            {
                CheckBox cb = c as CheckBox;
                if ((cb == null) || !(cb.Tag is int) || (cb.AutoCheck == false))
                    continue;
                cb.AutoCheck = false;
                cb.Click += new EventHandler(PageCheckBox_Click);
            }
        }

        private void PageCheckBox_Click(object sender, EventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            lock (this)
            {
                // CheckedChanged runs here, so the page's handler sets the item's flag inside
                // the lock.
                cb.Checked = !cb.Checked;
            }
        }
    }
}
