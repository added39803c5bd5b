using System;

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

        public override string ToString()
        {
            return "(" + X + ", " + Y + ")";
        }
    }
}
