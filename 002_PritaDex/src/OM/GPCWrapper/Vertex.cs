using System;
using UnityEngine;

namespace PritaDex.OM.GPCWrapper
{
    /// <summary>
    /// One polygon point in double precision, the form the clipper keeps points in.
    /// </summary>
    public struct Vertex
    {
        public double X;
        public double Y;

        public Vertex(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// The point in single precision.
        /// </summary>
        public Vector2 ToVector2()
        {
            return new Vector2((float)X, (float)Y);
        }

        public override string ToString()
        {
            return "(" + X + ", " + Y + ")";
        }
    }
}
