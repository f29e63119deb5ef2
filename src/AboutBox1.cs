/*
 * Form that shows fixed about-dialog labels and an OK button.
 */
namespace autopilot_control_panel {
    internal partial class AboutBox1 : System.Windows.Forms.Form {
        public AboutBox1() {
            InitializeComponent();
        }
    }
}
