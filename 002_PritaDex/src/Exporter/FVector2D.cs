using System;
using System.Runtime.InteropServices;

namespace PritaDex.Exporter
{
    /// <summary>
    /// Two floats, X then Y, packed to one byte like every struct handed to the native side.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FVector2D
    {
        public float X;
        public float Y;

        public FVector2D(float fX, float fY)
        {
            X = fX;
            Y = fY;
        }

        public override string ToString()
        {
            return "(" + X + ", " + Y + ")";
        }
    }
}
