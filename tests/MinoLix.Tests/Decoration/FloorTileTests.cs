using System.IO;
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
            // The UI controller instance outlives a single test, so the edit view is bound only if
            // nothing has bound it yet; binding it again is avoided.
            if (Sington<UIController>.Instance().GetView<FloorTileEditView>() == null)
            {
                Sington<UIController>.Instance().Bind<FloorTileEditView>("FloorTileEditCanvas", new FloorTileEditModel());
            }
            Floor floor = Sington<House>.Instance().CreateFloor();
            floor.OpLayer.AddPolygon(new Vector2(0, 0), new Vector2(4, 3));
            floor.OpLayer.PostChanged(floor.OnFinishDraw);
            // The drawn outline is 4 by 3, so 12 square units; the inner area can be smaller,
            // which is why the check below only asks for more than 10.
            Area area = floor.GetRooms()[0].CreateRoomTile().InnerArea;

            TileStyleInfo info = Sington<MinoLix.WallFace.WallFaceAreaMgr>.Instance().GetDefaultTileStyleInfo();
            info.TileData.XScale = 0.6f;
            info.TileData.YScale = 0.6f;
            Assert.True(Sington<AreaOperation>.Instance().CreateCustomModel(area, info));
            area.RefreshTileZone();

            Assert.Equal(0.6f, area.TileData.XScale);
            float fRoom = CGMath.PolyArea(new System.Collections.Generic.List<Vector2>(area.GetInnerPolygon().GetContour(0)));
            Assert.True(fRoom > 10f);
            // The tiles must cover the room to three decimals, with no gap, overlap or spill past
            // the room's floor.
            Assert.Equal(fRoom, TileLayoutTests.CoveredArea(area.TileZone), 3);
        }
    }
}
