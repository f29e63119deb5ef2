using System;
using System.Windows.Forms;

namespace autopilot_control_panel
{
    /// <summary>
    /// The ground station's Google Earth window: the page of Resources.GoogleHTML.
    /// </summary>
    public partial class EarthForm : Form
    {
        public EarthForm()
        {
            InitializeComponent();
            webBrowser1.DocumentText = Properties.Resources.GoogleHTML;
        }
    }
}
