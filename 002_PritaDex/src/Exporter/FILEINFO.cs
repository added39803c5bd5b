using System;
using System.Runtime.InteropServices;

namespace PritaDex.Exporter
{
    /// <summary>
    /// A file path in a fixed 260-character buffer, packed to one byte for the native side. A
    /// longer path is cut to 259 characters when marshalled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    public struct FILEINFO
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string FilePath;

        /// <summary>
        /// Sets the path; null gives an empty path.
        /// </summary>
        public void InitFromString(string strPath)
        {
            FilePath = strPath ?? "";
        }
    }
}
