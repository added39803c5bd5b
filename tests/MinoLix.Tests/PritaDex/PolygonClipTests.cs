using PritaDex.OM.GPCWrapper;
using UnityEngine;
using Xunit;

namespace MinoLix.Tests
{
    /// <summary>
    /// GPC polygons as the plan code cuts them (Area.Cut, TileArea): a difference leaves a marked
    /// hole, and the strips drawn for it cover exactly what is left.
    /// </summary>
    public class PolygonClipTests
    {
        [Fact]
        public void CuttingAPillarOutOfARoomLeavesAHoleTheStripsSkip()
        {
            Polygon room = new Polygon();
            room.AddContour(new VertexList(new[] { new Vector2(0, 0), new Vector2(4, 0), new Vector2(4, 4), new Vector2(0, 4) }));
            Polygon pillar = new Polygon();
            pillar.AddContour(new VertexList(new[] { new Vector2(1, 1), new Vector2(2, 1), new Vector2(2, 2), new Vector2(1, 2) }));

            Polygon rest = GpcWrapper.Clip(GpcOperation.Difference, room, pillar);

            Assert.Equal(1, rest.NofNoHoleContour);
            Assert.Equal(1, rest.NofHoleContour);
            Assert.Equal(4, rest.GetContourHole(0).Length);
            double area = 0;
            foreach (VertexList strip in rest.ToTristrip().Strip)
            {
                Vector2[] p = strip.ToPoints();
                for (int i = 0; i + 2 < p.Length; ++i)
                {
                    area += Mathf.Abs((p[i + 1].x - p[i].x) * (p[i + 2].y - p[i].y) - (p[i + 2].x - p[i].x) * (p[i + 1].y - p[i].y)) / 2;
                }
            }
            Assert.Equal(15.0, area, 3);
        }
    }
}
