using System;
using System.Windows.Forms;

namespace autopilot_control_panel
{
    /// <summary>
    /// Main window: the pages in the tree on the left, a settings page in the property grid or a
    /// live-data page on the drawing panel on the right, the status strip at the bottom.
    /// </summary>
    public partial class Form1 : Form
    {
        public Form1()
        {
            string culture = Properties.Settings.Default.DefaultCulture;
            // The culture is set before InitializeComponent so that the localized resources load
            // in this language.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(culture);
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(culture);
            InitializeComponent();
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            new AboutBox1().ShowDialog(this);
        }
    }
}
