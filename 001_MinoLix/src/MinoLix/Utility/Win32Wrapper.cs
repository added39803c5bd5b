using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace MinoLix.Utility
{
    /// <summary>
    /// The Windows calls the program makes directly: message boxes (user32 MessageBoxW), the colour
    /// dialog (comdlg32 ChooseColorW), the memory status (kernel32 GlobalMemoryStatusEx) and the
    /// interception of the main window's messages (user32 SetWindowLongPtrW / CallWindowProcW),
    /// which turns the window's close into Application.Quit so the game loop's OnExit runs.
    /// </summary>
    public static class Win32Wrapper
    {
        /// <summary>
        /// kernel32 MEMORYSTATUSEX: memory in bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MEMORYSTATUSEX
        {
            public uint dwLength;
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct CHOOSECOLOR
        {
            public int lStructSize;
            public IntPtr hwndOwner;
            public IntPtr hInstance;
            public uint rgbResult;
            public IntPtr lpCustColors;
            public uint Flags;
            public IntPtr lCustData;
            public IntPtr lpfnHook;
            public IntPtr lpTemplateName;
        }

        private delegate IntPtr WndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        private const uint CC_RGBINIT = 0x1;
        private const uint CC_FULLOPEN = 0x2;
        private const int GWLP_WNDPROC = -4;
        private const uint WM_CLOSE = 0x0010;

        [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "MessageBoxW")]
        private static extern int MessageBox(IntPtr hWnd, string text, string caption, uint type);

        [DllImport("comdlg32.dll", CharSet = CharSet.Unicode, EntryPoint = "ChooseColorW")]
        private static extern bool ChooseColor(ref CHOOSECOLOR cc);

        [DllImport("kernel32.dll", EntryPoint = "GlobalMemoryStatusEx")]
        private static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX status);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW")]
        private static extern IntPtr SetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr newLong);

        [DllImport("user32.dll", EntryPoint = "CallWindowProcW")]
        private static extern IntPtr CallWindowProc(IntPtr prevProc, IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        private static WndProc s_WndProc = null;
        private static IntPtr s_OldWndProc = IntPtr.Zero;

        /// <summary>
        /// Shows a modal message box over the main window and returns the button pressed.
        /// </summary>
        public static MB_DialogResult ShowMessageBox(string title, string text, MB_DialogType eType)
        {
            return (MB_DialogResult)MessageBox(PcWindowsSetting.ParentHandle, text, title, (uint)eType);
        }

        /// <summary>
        /// Opens the colour dialog starting at initColor (0x00BBGGRR). True, with color set, when
        /// the user confirmed; false and color unchanged when cancelled.
        /// </summary>
        public static bool ColorDialog(IntPtr hParent, uint initColor, ref uint color)
        {
            IntPtr custColors = Marshal.AllocHGlobal(16 * sizeof(uint));
            try
            {
                for (int i = 0; i < 16; i++)
                {
                    Marshal.WriteInt32(custColors, i * sizeof(uint), 0x00FFFFFF);
                }
                CHOOSECOLOR cc = new CHOOSECOLOR();
                cc.lStructSize = Marshal.SizeOf(typeof(CHOOSECOLOR));
                cc.hwndOwner = hParent;
                cc.rgbResult = initColor;
                cc.lpCustColors = custColors;
                cc.Flags = CC_RGBINIT | CC_FULLOPEN;
                if (!ChooseColor(ref cc))
                {
                    return false;
                }
                color = cc.rgbResult;
                return true;
            }
            finally
            {
                Marshal.FreeHGlobal(custColors);
            }
        }

        /// <summary>
        /// The machine's physical and virtual memory; all zero when the call fails.
        /// </summary>
        public static MEMORYSTATUSEX GetGlobalMemoryStatus()
        {
            MEMORYSTATUSEX status = new MEMORYSTATUSEX();
            status.dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX));
            if (!GlobalMemoryStatusEx(ref status))
            {
                Debug.LogError("[Win32Wrapper.GetGlobalMemoryStatus] failed.");
            }
            return status;
        }

        /// <summary>
        /// Puts this program's procedure in front of the main window's, once: a close request
        /// becomes Application.Quit, every other message goes on to the window's own procedure.
        /// </summary>
        public static void InterceptMessage()
        {
            if (null != s_WndProc)
            {
                return;
            }
            IntPtr hWnd = PcWindowsSetting.ParentHandle;
            if (IntPtr.Zero == hWnd)
            {
                return;
            }
            s_WndProc = OnWindowMessage;
            s_OldWndProc = SetWindowLongPtr(hWnd, GWLP_WNDPROC, Marshal.GetFunctionPointerForDelegate(s_WndProc));
        }

        private static IntPtr OnWindowMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            if (WM_CLOSE == msg)
            {
                Application.Quit();
                return IntPtr.Zero;
            }
            return IntPtr.Zero == s_OldWndProc ? IntPtr.Zero : CallWindowProc(s_OldWndProc, hWnd, msg, wParam, lParam);
        }
    }
}
