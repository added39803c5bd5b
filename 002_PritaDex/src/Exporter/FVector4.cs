using System;
using System.Runtime.InteropServices;

namespace PritaDex.Exporter
{
    /// <summary>
    /// Four floats, X, Y, Z, W, packed to one byte for the native side.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FVector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;
    }
}
