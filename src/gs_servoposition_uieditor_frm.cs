using System;
using System.Windows.Forms;
using System.Windows;

namespace autopilot_control_panel {
    public partial class gs_servoposition_uieditor_frm : Form {
        public System.Windows.Forms.Design.IWindowsFormsEditorService _wfes;

        public int _mc;
        public pp_gs _pp_gs;

        public gs_servoposition_uieditor_frm() {
            InitializeComponent();
            // Non-top-level so it can be hosted inside the property grid drop-down.
            TopLevel = false;
        }

        public void UpdateControls() {
            // Setting Value raises ValueChanged, which also pushes _mc to the servo; the value
            // must lie within 750..2500 or TrackBar throws. An unchanged Value raises nothing, so
            // the handler is called directly then.
            if (trackBar1.Value == _mc)
                trackBar1_ValueChanged_1(trackBar1, EventArgs.Empty);
            else
                trackBar1.Value = _mc;
        }

        private void trackBar1_ValueChanged_1(object sender, EventArgs e) {
            _mc = ((TrackBar)sender).Value;
            // _mc is in microseconds; 1500 shows as 1.500 ms.
            label1.Text = (((float)_mc)/1000).ToString("F3") + " " + _settings_pages._base_autopilot_property_page_strings.Msec;
            _pp_gs.UpdateServo(_mc);
        }

        private void button1_Click(object sender, EventArgs e) {
            this.Close();
            _wfes.CloseDropDown();
        }
    }
}
