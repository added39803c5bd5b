/*
 * Console command that calls the native Ping export on a fixed host and shows the returned text in
 * a message box.
 */
using System;
using System.Runtime.InteropServices;
using MinoLix.Game;
using MinoLix.Utility;

namespace MinoLix.ConsoleCommand
{
    class PingCommand
    {
        //字符串移到全局变量，避免每次调用都重新分配字符串
        private static string m_host = "rc.remotehost.example";

        [DllImport("HttpWebRequest", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "Ping")]
        public static extern IntPtr Ping(string server);
        [DllImport("HttpWebRequest", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl, EntryPoint = "WebFree")]
        public static extern void WebFree(IntPtr pData);

        [Console]
        static void Ping()
        {
            IntPtr szTxt = Ping(m_host);
            byte tempByte = 0;
            System.Collections.Generic.List<byte> byteList = new System.Collections.Generic.List<byte>();

            // A null pointer from the native side means nothing is shown.
            if (szTxt != IntPtr.Zero)
            {
                int offset = 0;
                // Bytes are copied one by one up to and including the terminating zero, since the
                // native buffer carries no length.
                do
                {
                    tempByte = Marshal.ReadByte(szTxt, offset++);
                    byteList.Add(tempByte);
                } while (tempByte != 0);

                // The native buffer is released through the library's own WebFree once it is
                // copied, before decoding.
                WebFree(szTxt);

                string result = System.Text.Encoding.Default.GetString(byteList.ToArray());
                Win32Wrapper.ShowMessageBox("Ping", result, MB_DialogType.MB_ICONWARNING);
            }
        }
    }
}
