using System;
using System.Runtime.InteropServices;

namespace MinoLix.Tool
{
    /// <summary>
    /// Opens addresses in the user's own web browser (shell32 ShellExecuteW "open").
    /// </summary>
    public class WebBrowser : Sington<WebBrowser>
    {
        private const int SW_SHOWNORMAL = 1;

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, EntryPoint = "ShellExecuteW")]
        private static extern IntPtr ShellExecute(IntPtr hWnd, string strOperation, string strFile, string strParameters, string strDirectory, int nShowCmd);

        /// <summary>
        /// Throws InvalidOperationException when the shell cannot open the address.
        /// </summary>
        public void Open(string strUrl)
        {
            IntPtr result = ShellExecute(IntPtr.Zero, "open", strUrl, null, null, SW_SHOWNORMAL);
            // ShellExecute reports success with a value above 32.
            if (result.ToInt64() <= 32)
            {
                throw new InvalidOperationException("[WebBrowser.Open] cannot open " + strUrl + " (" + result.ToInt64() + ")");
            }
        }
    }
}
