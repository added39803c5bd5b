using System;
using System.Collections.Generic;
using UnityEngine;

namespace PritaDex.OM.GPCWrapper
{
    /// <summary>
    /// One contour of a polygon, or one strip of a Tristrip: the points of arrVertex in order.
    /// </summary>
    public class VertexList
    {
        public List<Vertex> arrVertex;

        /// <summary>
        /// The number of points, arrVertex.Count.
        /// </summary>
        public int NofVertices
        {
            get { return arrVertex.Count; }
        }

        public VertexList()
        {
            arrVertex = new List<Vertex>();
        }

        /// <summary>
        /// Copies the points; null gives an empty list.
        /// </summary>
        public VertexList(Vertex[] vertices)
        {
            arrVertex = vertices != null ? new List<Vertex>(vertices) : new List<Vertex>();
        }

        /// <summary>
        /// Copies the points; null gives an empty list.
        /// </summary>
        public VertexList(Vector2[] points)
        {
            arrVertex = new List<Vertex>();
            if (points != null)
            {
                foreach (Vector2 point in points)
                {
                    arrVertex.Add(new Vertex(point.x, point.y));
                }
            }
        }

        /// <summary>
        /// The points as a new array.
        /// </summary>
        public Vector2[] ToPoints()
        {
            Vector2[] points = new Vector2[arrVertex.Count];
            for (int i = 0; i < points.Length; ++i)
            {
                points[i] = arrVertex[i].ToVector2();
            }
            return points;
        }

        /// <summary>
        /// Turns the contour round: the last point comes first.
        /// </summary>
        public void Reverse()
        {
            arrVertex.Reverse();
        }

        /// <summary>
        /// Drops each point that lies within fTolerance of the point kept before it, and the last
        /// point when it lies within fTolerance of the first (the contour is closed).
        /// </summary>
        public void Merge(float fTolerance)
        {
            List<Vertex> merged = new List<Vertex>();
            foreach (Vertex v in arrVertex)
            {
                if (merged.Count == 0 || !IsNear(merged[merged.Count - 1], v, fTolerance))
                {
                    merged.Add(v);
                }
            }
            if (merged.Count > 1 && IsNear(merged[merged.Count - 1], merged[0], fTolerance))
            {
                merged.RemoveAt(merged.Count - 1);
            }
            arrVertex = merged;
        }

        private static bool IsNear(Vertex a, Vertex b, float fTolerance)
        {
            double dx = a.X - b.X;
            double dy = a.Y - b.Y;
            return dx * dx + dy * dy <= (double)fTolerance * fTolerance;
        }
    }
}
