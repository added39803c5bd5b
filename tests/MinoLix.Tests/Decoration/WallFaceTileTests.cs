using System;
using System.IO;
using MinoLix.TileSpace;
using MinoLix.WallFace;
using PritaDex.OM.GPCWrapper;
using UnityEngine;
using Xunit;

namespace MinoLix.Tests.Decoration
{
    /// <summary>
    /// The default wall tile laid on a wall face with a window: the tiles cover the face less
    /// the window, and the built tiles stand on the wall.
    /// </summary>
    [Collection("Decoration")]
    public class WallFaceTileTests
    {
        [Fact]
        public void DefaultTileCoversTheWallLessItsWindow()
        {
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, Path.GetTempPath());
            WallFaceArea area = new WallFaceArea(new Segment2D(new Vector2(0, 0), new Vector2(3, 0)));
            Polygon face = new Polygon();
            face.AddContour(new VertexList(new[] { new Vector2(0, 0), new Vector2(0, 2.5f), new Vector2(3, 2.5f), new Vector2(3, 0) }), false);
            area.SetInnerPolygon(face);
            area.AddHoleContour(new VertexList(new[] { new Vector2(1, 1), new Vector2(1, 2), new Vector2(2, 2), new Vector2(2, 1) }));

            TileStyleInfo info = Sington<WallFaceAreaMgr>.Instance().GetDefaultTileStyleInfo();
            info.TileData.XScale = 0.3f;
            info.TileData.YScale = 0.6f;
            area.CopyTileZone(info.TileData, new LayoutData());

            float fArea = 0;
            foreach (Tile tile in area.TileZone.Tiles)
            {
                foreach (TileCompose compose in tile.TileComposes)
                {
                    Vector2[] c = compose.WorldPoly.GetContour(0);
                    float fTwice = 0;
                    for (int k = 0; k < c.Length; k++)
                    {
                        fTwice += c[k].x * c[(k + 1) % c.Length].y - c[(k + 1) % c.Length].x * c[k].y;
                    }
                    fArea += Math.Abs(fTwice) / 2;
                }
            }
            Assert.Equal(6.5f, fArea, 3);
        }
    }
}
