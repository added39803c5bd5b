using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Xunit;

namespace MinoLix.Tests.Network
{
    /// <summary>
    /// Runs the backend server stand-in (stubs/server) as a process on a free loopback port with
    /// the shipped data folder and a fresh state folder; disposing stops it.
    /// </summary>
    public sealed class ServerStandIn : IDisposable
    {
        private readonly string m_strState = Path.Combine(Path.GetTempPath(), "minolix-server-" + Guid.NewGuid().ToString("N"));

        private Process m_Process;

        public int Port { get; private set; }

        public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }

        /// <summary>The server's state folder: what the client uploaded, as the server keeps it.</summary>
        public string StatePath { get { return m_strState; } }

        /// <summary>
        /// The requests the server logged so far ("METHOD /path"), oldest first.
        /// </summary>
        public System.Collections.Generic.List<string> Requests { get; } = new System.Collections.Generic.List<string>();

        public ServerStandIn()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Start();
        }

        /// <summary>Stops the server and starts it again on the same port and state folder.</summary>
        public void Restart()
        {
            Dispose();
            Start();
        }

        /// <summary>
        /// Stops (true) or resumes (false) the server process: while it is stopped a request is
        /// taken by the system but waits for its answer, so a test can look at the client meanwhile.
        /// </summary>
        public void Pause(bool bPause)
        {
            Assert.Equal(0, kill(m_Process.Id, bPause ? SIGSTOP : SIGCONT));
        }

        private const int SIGCONT = 18;
        private const int SIGSTOP = 19;

        [DllImport("libc", SetLastError = true)]
        private static extern int kill(int nPid, int nSignal);

        private void Start()
        {
            string strServer = Path.Combine(ProjectLayout.Root, "stubs", "server");
            // The tests reference the server project, so its exe sits beside the test assembly.
            ProcessStartInfo info = new ProcessStartInfo("mono",
                string.Format("\"{0}\" {1} \"{2}\" \"{3}\"", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MinoLixServer.exe"), Port, Path.Combine(strServer, "data"), m_strState));
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            m_Process = new Process();
            m_Process.StartInfo = info;
            System.Threading.ManualResetEvent started = new System.Threading.ManualResetEvent(false);
            m_Process.OutputDataReceived += (s, e) =>
            {
                if (e.Data == null)
                {
                    return;
                }
                // The first line tells the listener is up; each later one logs a request.
                if (e.Data.StartsWith("MinoLix server stand-in"))
                {
                    started.Set();
                }
                lock (Requests)
                {
                    Requests.Add(e.Data);
                }
            };
            m_Process.Start();
            m_Process.BeginOutputReadLine();
            if (!started.WaitOne(20000))
            {
                Dispose();
                throw new InvalidOperationException("server stand-in did not start");
            }
        }

        public void Dispose()
        {
            if (!m_Process.HasExited)
            {
                m_Process.Kill();
                m_Process.WaitForExit(5000);
            }
            m_Process.Dispose();
        }
    }
}
