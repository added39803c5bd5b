using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MinoLix.Tests.Framework;
using MinoLix.Tests.Network;
using MinoLix.Tests.Player;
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

        [Fact]
        public void PasteThatClipsToNothingKeepsTheWallsAreas()
        {
            Segment2D seg = new Segment2D(new Vector2(0, 0), new Vector2(3, 0));
            WallFaceData wall = new WallFaceData(null, new List<WallFaceBlockData> { new WallFaceBlockData(seg, null, 2.5f) }, seg);
            wall.HoleDatas = new List<WallFaceHoleData>();
            wall.InitAllPolygon();
            WallFaceArea Area(float x0, float x1)
            {
                WallFaceArea area = new WallFaceArea(seg.Copy());
                Polygon poly = new Polygon();
                poly.AddContour(new VertexList(new[] { new Vector2(x0, 0), new Vector2(x0, -2.5f), new Vector2(x1, -2.5f), new Vector2(x1, 0) }), false);
                area.SetInnerPolygon(poly);
                return area;
            }
            wall.AreaGroup = new WallFaceAreaGroup(null);
            wall.AreaGroup.AddWallFaceArea(Area(0, 3));

            // The copied area lies 4 to 5 m along, past this 3 m wall: clipping leaves nothing.
            WallFaceAreaGroup copy = new WallFaceAreaGroup(null);
            copy.AddWallFaceArea(Area(4, 5));
            wall.SetAreaGroupByCopy(copy);

            Assert.False(wall.AreaGroup.IsDeleted());
            Assert.Equal(1, wall.AreaGroup.GetWallFaceAreaCount());
        }
    }

    /// <summary>
    /// The wall-face tool from the start on typed input: its enter button does nothing before a
    /// wall is picked; a wall picked by the pointer opens the editor, a material dropped on the
    /// face tiles it, and the tiles stand in the 3D view once the editor is left. A second wall is
    /// tiled too; the angles typed for the two walls' tiles and the first's gap are saved with the house.
    /// </summary>
    [Collection("Network")]
    public class WallFaceJobTests
    {
        private readonly NetworkFixture m_Fixture;

        public WallFaceJobTests(NetworkFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void WallPickedByThePointerIsTiledFromTheEditor()
        {
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                string strOut = run.Run(false, null, PlanDrawingTests.IntoTheEditor.Concat(new[]
                {
                    "click UIRoot/Draw2DCanvas/m_tglDrawRoom", "mouse 400 300", "down 0", "up 0", "mouse 600 450", "down 0", "up 0",
                    "click UIRoot/Draw2DCanvas/m_FinishBtn", "frames 150",
                    "click UIRoot/Edit3DCanvas/m_WallFaceToolBtn", "frames 20", "click UIRoot/WallFaceToolEnterCanvas/m_EnterBtn",
                    "frames 5", "dump UIRoot/WallFaceToolEnterCanvas", "mouse 640 650", "frames 2", "down 0", "up 0",
                    "click UIRoot/WallFaceToolEnterCanvas/m_EnterBtn", "frames 20",
                    "js UIRoot/WallFaceLeftPanelWebCanvas MH_ClickResItem [\"A58F7261-F482-B76E-50F6-F2A5ACBECC62\"]",
                    "mouse 640 360", "frames 2", "down 0", "up 0", "frames 20", "mouse 640 362", "frames 2", "down 0", "up 0", "frames 10",
                    "type UIRoot/WallFaceEditCanvas/m_txtAngle 400", "dump UIRoot/WallFaceEditCanvas/m_txtAngle",
                    "type UIRoot/WallFaceEditCanvas/m_txtAngle 30", "type UIRoot/WallFaceEditCanvas/m_txtGapWidth 3",
                    "click UIRoot/WallFaceEditCanvas/m_BtnExit",
                    "click UIRoot/MessageBoxCanvas/YesBtn", "frames 150", "dump",
                    // the room's right wall, tiled at 45 degrees
                    "click UIRoot/Edit3DCanvas/m_WallFaceToolBtn", "frames 20", "mouse 822 670", "frames 2", "down 0", "up 0",
                    "click UIRoot/WallFaceToolEnterCanvas/m_EnterBtn", "frames 20",
                    "js UIRoot/WallFaceLeftPanelWebCanvas MH_ClickResItem [\"mat0002\"]",
                    "mouse 640 360", "frames 2", "down 0", "up 0", "frames 20", "mouse 640 362", "frames 2", "down 0", "up 0", "frames 10",
                    "type UIRoot/WallFaceEditCanvas/m_txtAngle 45", "click UIRoot/WallFaceEditCanvas/m_BtnExit",
                    "click UIRoot/MessageBoxCanvas/YesBtn", "frames 150", "click UIRoot/Edit3DCanvas/m_SaveBtn", "frames 60"
                }).ToArray()).Replace("\r", "");

                Assert.DoesNotContain("\nError:", strOut);
                Assert.Contains("WallFaceToolEnterCanvas\n  m_EnterBtn  [Button not interactable]", strOut);
                Assert.Contains("\nTileZone\n  Tile", strOut.Substring(strOut.IndexOf("> click UIRoot/MessageBoxCanvas/YesBtn", StringComparison.Ordinal)));
                // The tiles' angle: 400 is refused, 30 and 45 are kept on the two walls and saved.
                Assert.Contains("m_txtAngle  [InputField \"0\"]", strOut);
                Assert.Equal(new[] { "30.0", "45.0" }, Regex.Matches(run.SavedHouse(), "\"RotationAngle\":([^}]*)\\}").Cast<Match>().Select(m => m.Groups[1].Value));
                // The first wall's tiles keep the 3 mm gap typed for them.
                Assert.Contains("\"GapData\":{\"Width\":0.003,", run.SavedHouse());
            }
        }
    }
}
