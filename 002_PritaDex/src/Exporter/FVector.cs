using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace PritaDex.Exporter
{
    /// <summary>
    /// Three floats, X, Y, Z, packed to one byte for the native side.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct FVector
    {
        public float X;
        public float Y;
        public float Z;

        public FVector(float fX, float fY, float fZ)
        {
            X = fX;
            Y = fY;
            Z = fZ;
        }

        public FVector(Vector3 v)
        {
            X = v.x;
            Y = v.y;
            Z = v.z;
        }
    }
}
