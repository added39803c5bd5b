using System;

namespace PritaDex.OM.GPCWrapper
{
    /// <summary>
    /// A polygon made of NofContours contours; ContourIsHole tells for each contour whether it
    /// cuts a hole out of the others.
    /// </summary>
    public class Polygon
    {
        public int NofContours;
        public bool[] ContourIsHole;
        public VertexList[] Contour;

        public Polygon()
        {
            ContourIsHole = new bool[0];
            Contour = new VertexList[0];
        }

        /// <summary>
        /// Appends a contour (not copied); bIsHole marks it as a hole.
        /// </summary>
        public void AddContour(VertexList contour, bool bIsHole)
        {
            bool[] holes = new bool[NofContours + 1];
            VertexList[] contours = new VertexList[NofContours + 1];
            Array.Copy(ContourIsHole, holes, NofContours);
            Array.Copy(Contour, contours, NofContours);
            holes[NofContours] = bIsHole;
            contours[NofContours] = contour;
            ContourIsHole = holes;
            Contour = contours;
            NofContours++;
        }
    }
}
