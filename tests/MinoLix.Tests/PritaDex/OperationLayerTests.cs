using System.Linq;
using PritaDex.Exporter;
using PritaDex.OM;
using Xunit;

namespace MinoLix.Tests
{
    /// <summary>
    /// PritaDex.OM over the VisionAPI native stand-in: what is drawn into a layer comes back as
    /// points, segments and rings.
    /// </summary>
    public class OperationLayerTests
    {
        [Fact]
        public void RectangleCutByALineGivesTwoRooms()
        {
            CppOperationLayer layer = new CppOperationLayer(0.01f);
            CppOpVertexManager ops = new CppOpVertexManager(layer);
            try
            {
                ops.BeginDrawRect();
                ops.ConfirmDrawingPoint(new FVector2D(0, 0));
                ops.ConfirmDrawingPoint(new FVector2D(4, 3));
                ops.BeginDrawLine();
                ops.ConfirmDrawingPoint(new FVector2D(2, -1));
                ops.ConfirmDrawingPoint(new FVector2D(2, 4));
                ops.EndDrawOperation();

                // The line breaks the top and bottom sides where it crosses them.
                Assert.Equal(8, layer.GetPoints().Length);
                Assert.Equal(9, layer.GetSegments().Length);
                CppRing[] rings = layer.GetRings();
                Assert.Equal(2, rings.Length);
                foreach (CppRing ring in rings)
                {
                    var contour = ring.GetPolygon().Contour[0].arrVertex;
                    Assert.Equal(4, contour.Count);
                    Assert.Equal(6.0, Enumerable.Range(0, 4).Sum(i =>
                        contour[i].X * contour[(i + 1) % 4].Y - contour[(i + 1) % 4].X * contour[i].Y) / 2, 3);
                }
                // The shared wall bounds both rooms.
                CppSegment shared = layer.GetSegments().Single(s => s.GetReleatedRingsCount() == 2);
                Assert.Equal(2f, layer.GetSegmentStart(shared).GetVector().X);
            }
            finally
            {
                ops.Destory();
                layer.Destory();
            }
        }
    }
}
