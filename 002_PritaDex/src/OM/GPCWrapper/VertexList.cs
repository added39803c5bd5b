using System;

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
    }
}
