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
			if (OnOwnThread(delegate { UpdateProgress(progress); }))
				return;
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

		/// <summary>
		/// The log, firmware and OSD threads report their progress on this window. Mono's controls
		/// must not be painted by two threads at once, so a call from another thread is handed to
		/// the window's own thread; returns whether it was.
		/// </summary>
		private bool OnOwnThread(MethodInvoker call)
		{
			if (!InvokeRequired || !IsHandleCreated || IsDisposed)
				return false;
			BeginInvoke(call);
			return true;
		}

		public new void Close()
		{
			if (!OnOwnThread(base.Close))
				base.Close();
		}

		public override void Refresh()
		{
			if (!OnOwnThread(base.Refresh))
				base.Refresh();
		}

		public new void SuspendLayout()
		{
			if (!OnOwnThread(base.SuspendLayout))
				base.SuspendLayout();
		}

		public new void ResumeLayout()
		{
			if (!OnOwnThread(base.ResumeLayout))
				base.ResumeLayout();
		}

		public new bool TopMost
		{
			get { return base.TopMost; }
			set
			{
				if (!OnOwnThread(delegate { base.TopMost = value; }))
					base.TopMost = value;
			}
		}

		/// <summary>
		/// The firmware and log threads tell their result in a message box owned by this window;
		/// it is shown on the window's own thread, and the calling thread waits until it is closed.
		/// </summary>
		public DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			if (InvokeRequired && IsHandleCreated && !IsDisposed)
				return (DialogResult)Invoke(new Func<DialogResult>(delegate { return ShowMessage(text, caption, buttons, icon); }));
			return MessageBox.Show(this, text, caption, buttons, icon);
		}

		/// <summary>
		/// label1 takes its text from any thread in the same way.
		/// </summary>
		public class ProgressLabel : Label
		{
			public override string Text
			{
				get { return base.Text; }
				set
				{
					if (InvokeRequired && IsHandleCreated && !IsDisposed)
						BeginInvoke(new MethodInvoker(delegate { base.Text = value; }));
					else
						base.Text = value;
				}
			}
		}

	
	}
}
