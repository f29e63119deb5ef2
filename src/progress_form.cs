using System;
using System.Windows.Forms;

namespace autopilot_control_panel
{
	public partial class progress_form : Form
	{
		public progress_form()
		{
			InitializeComponent();
			this.DoubleBuffered = true;
			this.progressBar1.BackColor = System.Drawing.Color.Black;
		}


		/// <summary>
		/// Clamps to 0..1000, the bar's Maximum, because Value outside Minimum..Maximum throws;
		/// 1500 shows full and -3 shows empty.
		/// </summary>
		public void UpdateProgress(int progress)
		{
			int _progress = progress;
			if (_progress > 1000)
				_progress = 1000;
			if (_progress < 0)
				_progress = 0;
			this.progressBar1.Value = _progress;
		}

		private void button1_Click(object sender, EventArgs e)
		{
			this.Close();
		}

	
	}
}
