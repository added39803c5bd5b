using System;
using UnityEngine;

namespace PritaDex.OM.GPCWrapper
{
    /// <summary>
    /// One contour of a polygon, or one strip of a Tristrip: NofVertices points in order.
    /// </summary>
    public class VertexList
    {
        public int NofVertices;
        public Vertex[] Vertex;

        public VertexList()
        {
            Vertex = new Vertex[0];
        }

        /// <summary>
        /// Takes the points as given (the array is used, not copied).
        /// </summary>
        public VertexList(Vertex[] vertices)
        {
            Vertex = vertices ?? new Vertex[0];
            NofVertices = Vertex.Length;
        }

        /// <summary>
        /// Copies the points; null gives an empty list.
        /// </summary>
        public VertexList(Vector2[] points)
        {
            int nCount = points != null ? points.Length : 0;
            Vertex = new Vertex[nCount];
            for (int i = 0; i < nCount; ++i)
            {
                Vertex[i] = new Vertex(points[i].x, points[i].y);
            }
            NofVertices = nCount;
        }

        /// <summary>
        /// The first NofVertices points as a new array.
        /// </summary>
        public Vector2[] ToPoints()
        {
            Vector2[] points = new Vector2[NofVertices];
            for (int i = 0; i < NofVertices; ++i)
            {
                points[i] = new Vector2((float)Vertex[i].X, (float)Vertex[i].Y);
            }
            return points;
        }
    }
}
