/*
 * Starts one python3 process running boards.py and waits for its ready line; xUnit builds a single
 * Boards for the "boards" collection and disposes it, killing the process, after that collection's
 * last test. Parallel runs are off for the whole assembly, so tests never share the boards at the
 * same moment.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace autopilot_control_panel.Tests
{
    /// <summary>
    /// Runs the boards stand-in (stubs/boards.py) with the socket, links and state folder that
    /// the run settings give the test host.
    /// </summary>
    public sealed class Boards : IDisposable
    {
        /// <summary>
        /// Each is null when its variable is unset, and Start then throws from Path.Combine.
        /// </summary>
        public static readonly string StubsDir = Environment.GetEnvironmentVariable("BOARDS_STUBS");
        public static readonly string StateDir = Environment.GetEnvironmentVariable("BOARDS_STATE_DIR");
        public static readonly string StationPort = Environment.GetEnvironmentVariable("BOARDS_GS_LINK");
        private Process process;

        public Boards()
        {
            Start();
        }

        public void Start()
        {
            if (process != null)
                return;
            // -u keeps the script's output unbuffered, so the ready line is not held back.
            ProcessStartInfo info = new ProcessStartInfo("python3", "-u \"" + Path.Combine(StubsDir, "boards.py") + "\"");
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            // The child starts without any LD_PRELOAD the test host carries.
            info.EnvironmentVariables.Remove("LD_PRELOAD");
            process = Process.Start(info);
            Assert.Equal("boards ready", process.StandardOutput.ReadLine());
        }

        public void Stop()
        {
            if (process == null)
                return;
            Process.Start("kill", process.Id.ToString()).WaitForExit();
            process.WaitForExit();
            // Cleared so that a later Start launches a new process; a second Stop does nothing.
            process = null;
        }

        public void Dispose()
        {
            Stop();
        }
    }

    [CollectionDefinition("boards")]
    public class BoardsCollection : ICollectionFixture<Boards>
    {
    }
}
