/*
 * Two tests that each draw a 4 x 3 m room on a new floor of the shared House singleton: one lays a
 * tile style on the room's floor and checks that the tiles cover its inner polygon, the other
 * draws two crossing rectangles through AreaOperation and checks the creation indices of the
 * resulting sub-tiles. The UIController, House and AreaOperation are singletons shared across
 * tests, so views are bound only when the controller does not already hold them.
 */
using System.Collections.Generic;
using System.IO;
using MinoLix.Draw2D;
using MinoLix.FloorTile;
using MinoLix.Game.AreaOpe;
using MinoLix.Game.HouseManager;
using MinoLix.TileSpace;
using MinoLix.UIMgr;
using UnityEngine;
using Xunit;

namespace MinoLix.Tests.Decoration
{
    /// <summary>
    /// A tile style applied to a room's floor lays its tiles over exactly the room's floor.
    /// </summary>
    [Collection("Decoration")]
    public class FloorTileTests
    {
        [Fact]
        public void TileStyleOnARoomFloorCoversTheRoom()
        {
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, Path.GetTempPath());
            // Binding runs only when the view is absent, which leaves a controller that already
            // holds it from an earlier test unchanged.
            if (Sington<UIController>.Instance().GetView<FloorTileEditView>() == null)
            {
                Sington<UIController>.Instance().Bind<FloorTileEditView>("FloorTileEditCanvas", new FloorTileEditModel());
            }
            Floor floor = Sington<House>.Instance().CreateFloor();
            floor.OpLayer.AddPolygon(new Vector2(0, 0), new Vector2(4, 3));
            floor.OpLayer.PostChanged(floor.OnFinishDraw);
            Area area = floor.GetRooms()[0].CreateRoomTile().InnerArea;

            // The default style's tile data is scaled to 0.6 before it is applied, and the
            // assertion below reads that 0.6 back from the area.
            TileStyleInfo info = Sington<MinoLix.WallFace.WallFaceAreaMgr>.Instance().GetDefaultTileStyleInfo();
            info.TileData.XScale = 0.6f;
            info.TileData.YScale = 0.6f;
            Assert.True(Sington<AreaOperation>.Instance().CreateCustomModel(area, info));
            area.RefreshTileZone();

            Assert.Equal(0.6f, area.TileData.XScale);
            // The inner contour of the 4 x 3 room is checked only to exceed 10, not to equal 12;
            // the tiles must then cover that same area to three decimals.
            float fRoom = CGMath.PolyArea(new System.Collections.Generic.List<Vector2>(area.GetInnerPolygon().GetContour(0)));
            Assert.True(fRoom > 10f);
            Assert.Equal(fRoom, TileLayoutTests.CoveredArea(area.TileZone), 3);
        }

        /// <summary>
        /// A rectangle drawn across an older one splits it in two: both pieces keep the older
        /// one's creation index, and the new rectangle's is above them.
        /// </summary>
        [Fact]
        public void TileSplitInTwoKeepsItsCreationIndexInBothPieces()
        {
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, Path.GetTempPath());
            UIController ui = Sington<UIController>.Instance();
            if (ui.GetView<FloorTileEditView>() == null)
            {
                ui.Bind<FloorTileEditView>("FloorTileEditCanvas", new FloorTileEditModel());
            }
            if (ui.GetView<LengthInputView>() == null)
            {
                ui.Bind<LengthInputView>("LengthInputCanvas", null, false);
                ui.Bind<LengthLabelView>("LengthLabelCanvas", null, false);
            }
            ui.Tick(0f);
            Floor floor = Sington<House>.Instance().CreateFloor();
            floor.OpLayer.AddPolygon(new Vector2(0, 0), new Vector2(4, 3));
            floor.OpLayer.PostChanged(floor.OnFinishDraw);
            Room room = floor.GetRooms()[0];
            room.CreateRoomTile();
            AreaOperation op = Sington<AreaOperation>.Instance();
            op.CurOperationRoom = room;
            op.BeginAddAreaByRect();

            // This rectangle spans x 0.5 to 3.5 and y 1 to 2; the next, x 1.8 to 2.2 and y 0.5 to
            // 2.5, crosses it fully, leaving pieces at 0.5 to 1.8 and 2.2 to 3.5.
            DrawRect(op, new Vector2(0.5f, 1f), new Vector2(3.5f, 2f));
            int nOld = room.GetSubTiles()[0].CreateIndex;
            DrawRect(op, new Vector2(1.8f, 0.5f), new Vector2(2.2f, 2.5f));
            op.FinishOperation();

            List<int> indices = room.GetSubTiles().ConvertAll(tile => tile.CreateIndex);
            indices.Sort();
            // After sorting, the three sub-tiles are expected to be the two pieces at nOld and the
            // crossing rectangle at nOld + 1.
            Assert.Equal(new List<int> { nOld, nOld, nOld + 1 }, indices);
        }

        /// <summary>
        /// Each rectangle is given as two corners, and every corner is ended with FinishDragging
        /// before the next one is set.
        /// </summary>
        private static void DrawRect(AreaOperation op, Vector2 vFirst, Vector2 vSecond)
        {
            op.SetPointByRect(vFirst);
            op.FinishDragging();
            op.SetPointByRect(vSecond);
            op.FinishDragging();
        }
    }
}
