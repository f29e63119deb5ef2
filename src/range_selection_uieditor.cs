using System.Windows.Forms;

namespace autopilot_control_panel
{
    /// <summary>
    /// The ground station's range editing window.
    /// </summary>
    public partial class range_selection_uieditor : Form
    {
        public range_selection_uieditor()
        {
            InitializeComponent();
        }
    }
}
