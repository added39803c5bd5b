/*
 * Checks that a tile data pack saved by TileDataManager to a file, then loaded back from its
 * folder, keeps the tile's scale, material, outline vertices, gap colour, params type and layout
 * offset and style. SquareTile builds the tile used for this. CoveredArea adds up the shoelace
 * areas of every laid piece's world contours and counts holes as negative.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MinoLix.TileSpace;
using PritaDex.OM.GPCWrapper;
using UnityEngine;
using Xunit;

namespace MinoLix.Tests.Decoration
{
    /// <summary>
    /// The laid tile and layout data survive the house's save and load; CoveredArea measures the
    /// area laid tiles cover.
    /// </summary>
    [Collection("Decoration")]
    public class TileLayoutTests
    {
        /// <summary>
        /// Builds a one-piece tile: a unit-square outline in tile space stretched by fSize on both
        /// axes through XScale and YScale. It has one gap along its x = 0 edge and one material,
        /// which the piece points at by index 0.
        /// </summary>
        private static TileData SquareTile(float fSize)
        {
            TileData data = new TileData { XScale = fSize, YScale = fSize };
            data.ComposeData.SubDatas.Add(new ComposeData.SubComposeData
            {
                MatIdx = 0,
                Vertices = new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) },
            });
            data.GapData.SubDatas.Add(new GapData.SubGapData { Start = new Vector2(0, 0), End = new Vector2(0, 1) });
            data.MatData.MatInfos.Add(new MatData.MatInfo { Guid = "tile-mat" });
            data.TileParamsData.Type = "gongzipu";
            return data;
        }

        /// <summary>
        /// For each contour, the sum of cross terms is twice its signed area. Abs makes the winding
        /// order irrelevant, and hole contours are subtracted. For example, (0,0),(0,1),(1,1),(1,0)
        /// sums to 0 - 1 - 1 + 0 = -2, which gives 1.
        /// </summary>
        internal static float CoveredArea(TileZone zone)
        {
            float fArea = 0;
            foreach (Tile tile in zone.Tiles)
            {
                foreach (TileCompose compose in tile.TileComposes)
                {
                    Polygon poly = compose.WorldPoly;
                    for (int i = 0; i < poly.NofContours; i++)
                    {
                        Vector2[] c = poly.GetContour(i);
                        float fTwice = 0;
                        for (int k = 0; k < c.Length; k++)
                        {
                            // The modulo wraps the last vertex back to the first, closing the
                            // contour.
                            Vector2 p = c[k], q = c[(k + 1) % c.Length];
                            fTwice += p.x * q.y - q.x * p.y;
                        }
                        fArea += Math.Abs(fTwice) / 2 * (poly.ContourIsHole[i] ? -1 : 1);
                    }
                }
            }
            return fArea;
        }

        [Fact]
        public void TileDataPacksSurviveSaveAndLoad()
        {
            // A fresh GUID-named temp folder keeps this run from reading packs left by another.
            string strDir = Path.Combine(Path.GetTempPath(), "minolix-tiles-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strDir);
            TileData data = SquareTile(0.8f);
            data.GapData.Color = new Color(0.1f, 0.2f, 0.3f, 1f);
            LayoutData layout = new LayoutData { Offset = new Vector2(0.25f, -0.5f), RotationAngle = 15, LayoutWayStyle = LayoutWayStyle.e_369 };
            TileDataManager mgr = TileDataManager.Instance();
            mgr.AddSaveTileDataPack("area-1", new TileDataPack { TileData = data, LayoutData = layout });
            mgr.SaveTileDataPacks(Path.Combine(strDir, "house.xml"));

            // Loading takes the folder that house.xml was written into, not the file path used for
            // saving.
            mgr.LoadTileDataPacks(strDir);
            TileDataPack pack = mgr.GetTileDataPack("area-1");
            Assert.Equal(0.8f, pack.TileData.XScale);
            Assert.Equal("tile-mat", pack.TileData.MatData.GetGuids()[0]);
            Assert.Equal(new Vector2(0, 1), pack.TileData.ComposeData.SubDatas[0].Vertices[1]);
            // The colour channel comes back through the saved file, so it is compared to five
            // decimals rather than exactly.
            Assert.Equal(0.3f, pack.TileData.GapData.Color.b, 5);
            Assert.Equal("gongzipu", pack.TileData.TileParamsData.Type);
            Assert.Equal(new Vector2(0.25f, -0.5f), pack.LayoutData.Offset);
            Assert.Equal(LayoutWayStyle.e_369, pack.LayoutData.LayoutWayStyle);
            Directory.Delete(strDir, true);
        }
    }
}
