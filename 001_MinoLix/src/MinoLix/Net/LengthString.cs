using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MinoLix.Net
{
    /// <summary>
    /// A string handed to the native HttpWebRequest library: its byte length, then a pointer to the
    /// encoded bytes followed by one zero byte. The layout must match the native side.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LengthString
    {
        public int nLength;
        public IntPtr pszData;

        /// <summary>
        /// Encodes the string: 0 ASCII, 1 UTF-16, 2 UTF-8 (any other value is treated as UTF-8). A
        /// null string is encoded as an empty one.
        /// </summary>
        public static LengthString Create(string str, int nEncoding)
        {
            Encoding encoding = nEncoding == 0 ? Encoding.ASCII : (nEncoding == 1 ? Encoding.Unicode : Encoding.UTF8);
            byte[] arrBytes = encoding.GetBytes(str ?? "");
            LengthString ls = new LengthString();
            ls.nLength = arrBytes.Length;
            ls.pszData = Marshal.AllocHGlobal(arrBytes.Length + 1);
            Marshal.Copy(arrBytes, 0, ls.pszData, arrBytes.Length);
            Marshal.WriteByte(ls.pszData, arrBytes.Length, 0);
            return ls;
        }

        /// <summary>
        /// Frees the encoded bytes and zeroes the pointer on this copy.
        /// </summary>
        public void Release()
        {
            if (pszData != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(pszData);
                pszData = IntPtr.Zero;
            }
            nLength = 0;
        }

        /// <summary>
        /// Frees a marshalled LengthString block (its bytes first, then the block) and zeroes the
        /// pointer; a null pointer does nothing.
        /// </summary>
        public static void Release(ref IntPtr ptr)
        {
            if (ptr != IntPtr.Zero)
            {
                LengthString ls = (LengthString)Marshal.PtrToStructure(ptr, typeof(LengthString));
                ls.Release();
                Marshal.FreeHGlobal(ptr);
                ptr = IntPtr.Zero;
            }
        }
    }
}
