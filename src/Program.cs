/*
 * Starts the main form only when no other process has already created the named mutex, so a second
 * launch exits at once.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace autopilot_control_panel
{
	static class Program
	{
		static Mutex mutex;
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			if (InstanceExists())
				return;
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new Form1());
		}

		static bool InstanceExists()
		{
			bool fMutexCreatedNew;
			// The mutex stays referenced from a static field while the form runs; initiallyOwned
			// is false, so only its existence marks a running instance.
			mutex = new Mutex(false, "normerex Mutex", out fMutexCreatedNew);
			return (!fMutexCreatedNew);
		}

	}
}
