using System;
using System.Runtime.InteropServices;
using Clipper2Lib;

namespace PritaDex.OM.GPCWrapper
{
    /// <summary>
    /// Boolean operations between polygons, the native polygon layout (as the native topology
    /// library hands rings out) and its conversion to Polygon.
    /// </summary>
    public static class GpcWrapper
    {
        /// <summary>
        /// Decimal digits the clipper keeps of each coordinate.
        /// </summary>
        private const int CLIP_PRECISION = 5;

        /// <summary>
        /// subject combined with clip by op (subject minus clip for Difference). Inside is decided
        /// even-odd over all contours, so holes need not be marked; the result marks its holes.
        /// A null polygon counts as empty.
        /// </summary>
        public static Polygon Clip(GpcOperation op, Polygon subject, Polygon clip)
        {
            ClipType eType = ClipType.Union;
            switch (op)
            {
                case GpcOperation.Difference: eType = ClipType.Difference; break;
                case GpcOperation.Intersection: eType = ClipType.Intersection; break;
                case GpcOperation.XOr: eType = ClipType.Xor; break;
                case GpcOperation.Union: eType = ClipType.Union; break;
            }
            PathsD solution = Clipper.BooleanOp(eType, ToPaths(subject), ToPaths(clip), FillRule.EvenOdd, CLIP_PRECISION);
            Polygon result = new Polygon();
            foreach (PathD path in solution)
            {
                Vertex[] vertices = new Vertex[path.Count];
                for (int i = 0; i < path.Count; ++i)
                {
                    vertices[i] = new Vertex(path[i].x, path[i].y);
                }
                // Outlines come back counter-clockwise, holes clockwise.
                result.AddContour(new VertexList(vertices), !Clipper.IsPositive(path));
            }
            return result;
        }

        private static PathsD ToPaths(Polygon polygon)
        {
            PathsD paths = new PathsD();
            if (polygon == null)
            {
                return paths;
            }
            for (int i = 0; i < polygon.NofContours; ++i)
            {
                VertexList list = polygon.Contour[i];
                PathD path = new PathD(list.NofVertices);
                for (int j = 0; j < list.NofVertices; ++j)
                {
                    path.Add(new PointD(list.arrVertex[j].X, list.arrVertex[j].Y));
                }
                paths.Add(path);
            }
            return paths;
        }

        /// <summary>
        /// num_contours contours; hole points to num_contours ints (nonzero: a hole), contour to
        /// num_contours gpc_vertex_list.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct gpc_polygon
        {
            public int num_contours;
            public IntPtr hole;
            public IntPtr contour;
        }

        /// <summary>
        /// num_vertices points; vertex points to num_vertices gpc_vertex.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct gpc_vertex_list
        {
            public int num_vertices;
            public IntPtr vertex;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct gpc_vertex
        {
            public double x;
            public double y;
        }

        /// <summary>
        /// Copies a native polygon into a new Polygon. The native buffers are only read, not
        /// freed; zero buffers give no contours or no points.
        /// </summary>
        public static Polygon gpc_polygon_ToPolygon(gpc_polygon gpcPoly)
        {
            Polygon polygon = new Polygon();
            if (gpcPoly.num_contours <= 0 || gpcPoly.contour == IntPtr.Zero)
            {
                return polygon;
            }
            int nListSize = Marshal.SizeOf(typeof(gpc_vertex_list));
            int nVertexSize = Marshal.SizeOf(typeof(gpc_vertex));
            for (int i = 0; i < gpcPoly.num_contours; ++i)
            {
                gpc_vertex_list list = (gpc_vertex_list)Marshal.PtrToStructure(
                    new IntPtr(gpcPoly.contour.ToInt64() + (long)i * nListSize), typeof(gpc_vertex_list));
                Vertex[] vertices = new Vertex[list.vertex != IntPtr.Zero ? Math.Max(list.num_vertices, 0) : 0];
                for (int j = 0; j < vertices.Length; ++j)
                {
                    gpc_vertex v = (gpc_vertex)Marshal.PtrToStructure(
                        new IntPtr(list.vertex.ToInt64() + (long)j * nVertexSize), typeof(gpc_vertex));
                    vertices[j] = new Vertex(v.x, v.y);
                }
                bool bIsHole = gpcPoly.hole != IntPtr.Zero && Marshal.ReadInt32(gpcPoly.hole, i * 4) != 0;
                polygon.AddContour(new VertexList(vertices), bIsHole);
            }
            return polygon;
        }
    }
}
