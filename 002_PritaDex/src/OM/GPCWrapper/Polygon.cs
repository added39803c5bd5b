using System;
using System.Collections.Generic;
using UnityEngine;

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
        /// How many contours are outlines (not holes).
        /// </summary>
        public int NofNoHoleContour
        {
            get { return CountContours(false); }
        }

        /// <summary>
        /// How many contours are holes.
        /// </summary>
        public int NofHoleContour
        {
            get { return CountContours(true); }
        }

        /// <summary>
        /// Appends a contour (not copied); bIsHole marks it as a hole.
        /// </summary>
        public void AddContour(VertexList contour, bool bIsHole = false)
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

        /// <summary>
        /// The points of contour nIndex (counting holes and outlines alike).
        /// </summary>
        public Vector2[] GetContour(int nIndex)
        {
            return Contour[nIndex].ToPoints();
        }

        /// <summary>
        /// The points of the nIndex-th outline, skipping holes; an index past the last gives an
        /// empty array.
        /// </summary>
        public Vector2[] GetContourNotHole(int nIndex = 0)
        {
            return GetContourOfKind(nIndex, false);
        }

        /// <summary>
        /// The points of the nIndex-th hole; an index past the last gives an empty array.
        /// </summary>
        public Vector2[] GetContourHole(int nIndex)
        {
            return GetContourOfKind(nIndex, true);
        }

        /// <summary>
        /// A deep copy: changing the copy's points leaves this polygon as it is.
        /// </summary>
        public Polygon Copy()
        {
            Polygon copy = new Polygon();
            for (int i = 0; i < NofContours; ++i)
            {
                copy.AddContour(new VertexList(Contour[i].arrVertex.ToArray()),
                    ContourIsHole[i]);
            }
            return copy;
        }

        /// <summary>
        /// The result of this polygon combined with clip by op (this minus clip for Difference).
        /// </summary>
        public Polygon Clip(GpcOperation op, Polygon clip)
        {
            return GpcWrapper.Clip(op, this, clip);
        }

        /// <summary>
        /// Splits the area inside the outlines and outside the holes into triangle strips (each a
        /// trapezoid of four points, or a triangle of three), for drawing. An empty polygon gives
        /// no strips.
        /// </summary>
        public Tristrip ToTristrip()
        {
            List<VertexList> strips = new List<VertexList>();
            List<double> levels = new List<double>();
            for (int i = 0; i < NofContours; ++i)
            {
                for (int j = 0; j < Contour[i].NofVertices; ++j)
                {
                    levels.Add(Contour[i].arrVertex[j].Y);
                }
            }
            levels.Sort();
            for (int k = 0; k + 1 < levels.Count; ++k)
            {
                double fBottom = levels[k], fTop = levels[k + 1];
                if (fTop - fBottom <= 1e-9)
                {
                    continue;
                }
                // Edges crossing this band, ordered by where they cross its middle; inside and
                // outside alternate between them.
                double fMid = (fBottom + fTop) / 2;
                List<double[]> crossings = new List<double[]>();
                for (int i = 0; i < NofContours; ++i)
                {
                    List<Vertex> v = Contour[i].arrVertex;
                    int n = Contour[i].NofVertices;
                    for (int j = 0; j < n; ++j)
                    {
                        Vertex a = v[j], b = v[(j + 1) % n];
                        if ((a.Y < fMid) == (b.Y < fMid))
                        {
                            continue;
                        }
                        crossings.Add(new double[] { XAt(a, b, fMid), XAt(a, b, fBottom), XAt(a, b, fTop) });
                    }
                }
                crossings.Sort((p, q) => p[0].CompareTo(q[0]));
                for (int c = 0; c + 1 < crossings.Count; c += 2)
                {
                    double[] left = crossings[c], right = crossings[c + 1];
                    List<Vertex> strip = new List<Vertex>();
                    strip.Add(new Vertex(left[1], fBottom));
                    if (right[1] - left[1] > 1e-9)
                    {
                        strip.Add(new Vertex(right[1], fBottom));
                    }
                    strip.Add(new Vertex(left[2], fTop));
                    if (right[2] - left[2] > 1e-9)
                    {
                        strip.Add(new Vertex(right[2], fTop));
                    }
                    if (strip.Count >= 3)
                    {
                        strips.Add(new VertexList(strip.ToArray()));
                    }
                }
            }
            Tristrip tristrip = new Tristrip();
            tristrip.NofStrips = strips.Count;
            tristrip.Strip = strips.ToArray();
            return tristrip;
        }

        private static double XAt(Vertex a, Vertex b, double fY)
        {
            return a.X + (b.X - a.X) * (fY - a.Y) / (b.Y - a.Y);
        }

        private int CountContours(bool bHole)
        {
            int nCount = 0;
            for (int i = 0; i < NofContours; ++i)
            {
                if (ContourIsHole[i] == bHole)
                {
                    nCount++;
                }
            }
            return nCount;
        }

        private Vector2[] GetContourOfKind(int nIndex, bool bHole)
        {
            for (int i = 0; i < NofContours; ++i)
            {
                if (ContourIsHole[i] == bHole && nIndex-- == 0)
                {
                    return Contour[i].ToPoints();
                }
            }
            return new Vector2[0];
        }
    }
}
