using System;
using System.Runtime.InteropServices;

namespace MinoLix.Net
{
    /// <summary>
    /// A byte block handed to or received from the native HttpWebRequest library: the length
    /// followed by a pointer to unmanaged bytes. The layout must match the native side.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct LengthData
    {
        public int nLength;
        public IntPtr pData;

        /// <summary>
        /// Copies the bytes into unmanaged memory; an empty or null array gives a null pointer and
        /// length 0.
        /// </summary>
        public static LengthData Create(byte[] arrData)
        {
            LengthData ld = new LengthData();
            ld.nLength = arrData == null ? 0 : arrData.Length;
            ld.pData = IntPtr.Zero;
            if (ld.nLength > 0)
            {
                ld.pData = Marshal.AllocHGlobal(ld.nLength);
                Marshal.Copy(arrData, 0, ld.pData, ld.nLength);
            }
            return ld;
        }

        /// <summary>
        /// Copies the unmanaged bytes back; a null pointer gives an empty array.
        /// </summary>
        public byte[] GetData()
        {
            byte[] arrData = new byte[pData == IntPtr.Zero ? 0 : System.Math.Max(nLength, 0)];
            if (arrData.Length > 0)
            {
                Marshal.Copy(pData, arrData, 0, arrData.Length);
            }
            return arrData;
        }

        /// <summary>
        /// Frees the inner bytes and zeroes the pointer on this copy.
        /// </summary>
        public void Release()
        {
            if (pData != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(pData);
                pData = IntPtr.Zero;
            }
            nLength = 0;
        }

        /// <summary>
        /// Frees a marshalled LengthData block (inner bytes first, then the block) and zeroes the
        /// pointer; a null pointer does nothing.
        /// </summary>
        public static void Release(ref IntPtr ptr)
        {
            if (ptr != IntPtr.Zero)
            {
                LengthData ld = (LengthData)Marshal.PtrToStructure(ptr, typeof(LengthData));
                ld.Release();
                Marshal.FreeHGlobal(ptr);
                ptr = IntPtr.Zero;
            }
        }
    }
}
