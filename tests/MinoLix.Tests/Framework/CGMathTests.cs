using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace MinoLix.Tests.Framework
{
    /// <summary>
    /// The geometry rules the plan editors rest on: polygon orientation and containment, the
    /// intersection result codes, and the convex split.
    /// </summary>
    public class CGMathTests
    {
        private static readonly List<Vector2> s_Square = new List<Vector2>
        {
            new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 2), new Vector2(0, 2)
        };

        [Fact]
        public void PolygonOrientationContainmentAndConvexSplit()
        {
            List<Vector2> reversed = new List<Vector2>(s_Square);
            reversed.Reverse();
            Assert.True(CGMath.IsPolygonInClockOrder(s_Square));
            Assert.False(CGMath.IsPolygonInClockOrder(reversed));
            Assert.Equal(4f, CGMath.PolyArea(s_Square));
            Assert.True(CGMath.IsPointInPolygonByScanline(new Vector2(1, 1), s_Square));
            Assert.False(CGMath.IsPointInPolygonByScanline(new Vector2(3, 1), s_Square));
            Assert.True(CGMath.IsPointInPolygon(new Vector2(2, 1), s_Square, 1e-4f));

            // An L shape splits into two convex parts covering its area of 3.
            List<Vector2> shapeL = new List<Vector2>
            {
                new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 1), new Vector2(1, 1), new Vector2(1, 2), new Vector2(0, 2)
            };
            List<List<Vector2>> parts = new List<List<Vector2>>();
            CGMath.Polygon2Convex(shapeL, ref parts);
            float fArea = 0;
            foreach (List<Vector2> part in parts)
            {
                int nCorners;
                Assert.True(CGMath.IsConvexPoly(part, out nCorners));
                fArea += CGMath.PolyArea(part);
            }
            Assert.Equal(2, parts.Count);
            Assert.Equal(3f, fArea, 4);
        }

        [Fact]
        public void IntersectionCodes()
        {
            Vector2 vPoint;
            Assert.Equal(0, CGMath.SegmentsIntersection(new Vector2(0, 0), new Vector2(2, 2), new Vector2(0, 2), new Vector2(2, 0), out vPoint));
            Assert.Equal(new Vector2(1, 1), vPoint);
            Assert.Equal(-1, CGMath.SegmentsIntersection(new Vector2(0, 0), new Vector2(2, 0), new Vector2(1, 0), new Vector2(3, 0), out vPoint));
            Assert.Equal(1, CGMath.SegmentsIntersection(new Vector2(0, 0), new Vector2(1, 0), new Vector2(2, -1), new Vector2(2, 1), out vPoint));
            Assert.Equal(-1, CGMath.LineLineIntersection(new Vector2(0, 0), Vector2.right, new Vector2(0, 1), Vector2.right, out vPoint));
            Assert.Equal(1, CGMath.PointSegmentTest(new Vector2(0, 0), new Vector2(2, 0), new Vector2(1, 5)));
            Assert.Equal(-1, CGMath.PointSegmentTest(new Vector2(0, 0), new Vector2(2, 0), new Vector2(3, 5)));

            Vector3 vHit;
            Plane floor = new Plane(Vector3.up, Vector3.zero);
            Assert.Equal(1, CGMath.LinePlaneIntersect(new Vector3(1, 5, 1), Vector3.down, floor, out vHit));
            Assert.Equal(new Vector3(1, 0, 1), vHit);
            Assert.Equal(0, CGMath.LinePlaneIntersect(Vector3.zero, Vector3.right, floor, out vHit));
        }
    }
}
