using System;
using System.Diagnostics;

namespace PritaDex.Exporter
{
    /// <summary>
    /// Starts an outside program: set the path, the arguments and the window style, then Start;
    /// Destroy ends the program if it still runs.
    /// </summary>
    public class CppProcess
    {
        private string m_strPath;
        private string m_strArguments = "";
        private ShowWindowFlags m_eShowWindow = ShowWindowFlags.ShowNormal;
        private Process m_process;

        public void SetPath(string strPath)
        {
            m_strPath = strPath;
        }

        public void SetArguments(string strArguments)
        {
            m_strArguments = strArguments ?? "";
        }

        public void SetStartShowWindow(ShowWindowFlags eShowWindow)
        {
            m_eShowWindow = eShowWindow;
        }

        /// <summary>
        /// Starts the program in its own folder. Throws when the path is not set or the program
        /// cannot be started.
        /// </summary>
        public void Start()
        {
            if (string.IsNullOrEmpty(m_strPath))
            {
                throw new InvalidOperationException("CppProcess: no program path set");
            }
            ProcessStartInfo info = new ProcessStartInfo(m_strPath, m_strArguments);
            info.UseShellExecute = false;
            info.WorkingDirectory = System.IO.Path.GetDirectoryName(m_strPath);
            switch (m_eShowWindow)
            {
                case ShowWindowFlags.Hide: info.WindowStyle = ProcessWindowStyle.Hidden; break;
                case ShowWindowFlags.ShowMinimized:
                case ShowWindowFlags.Minimize:
                case ShowWindowFlags.ShowMinNoActive: info.WindowStyle = ProcessWindowStyle.Minimized; break;
                case ShowWindowFlags.ShowMaximized: info.WindowStyle = ProcessWindowStyle.Maximized; break;
                default: info.WindowStyle = ProcessWindowStyle.Normal; break;
            }
            m_process = Process.Start(info);
        }

        /// <summary>
        /// Ends the started program if it still runs; does nothing when none was started.
        /// </summary>
        public void Destroy()
        {
            if (m_process == null)
            {
                return;
            }
            try
            {
                if (!m_process.HasExited)
                {
                    m_process.Kill();
                }
            }
            catch (InvalidOperationException)
            {
                // The program ended between the check and the kill.
            }
            m_process.Dispose();
            m_process = null;
        }
    }
}
