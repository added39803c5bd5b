using System.Collections.Generic;
using System.IO;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using UnityEngine;
using Xunit;

namespace MinoLix.Tests.Edit3D
{
    /// <summary>
    /// The 3D build of a drawn plan (House.Create, as ThreeDState.Enter runs it after Finish):
    /// every room gets its floor and ceiling, and the walls' room sides can be picked as walls.
    /// </summary>
    [Collection("House")]
    public class HouseBuildTests
    {
        [Fact]
        public void TwoRoomsGetFloorsCeilingsAndPickableWalls()
        {
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, Path.GetTempPath());
            House house = Sington<House>.Instance();
            house.ForceCreateNew();
            Floor floor = house.GetCurrentFloor();
            floor.OpLayer.AddPolygon(new Vector2(0, 0), new Vector2(5, 4));
            floor.OpLayer.AddLine(new Vector2(2, 0), new Vector2(2, 4));
            floor.OpLayer.PostChanged(floor.OnFinishDraw);
            Assert.Equal(2, floor.GetRoomsCount());

            house.MarkRecreate();
            house.Create();

            BrushManager rooms = CsgModelFactory.Get("HouseBsp");
            foreach (Room room in floor.GetRooms())
            {
                Assert.Contains(rooms.GetPolygons(room), p => p.PolyFlag == PolygonFlag.Floor);
                Assert.Contains(rooms.GetPolygons(room), p => p.PolyFlag == PolygonFlag.Ceiling);
            }
            // Four sides in each room, the middle wall counted once for each room it bounds.
            List<FlagPolygon> walls = CsgModelFactory.Get("HouseBspToWall").GetPolygons(PolygonFlag.Wall);
            Assert.Equal(8, walls.Count);
            Assert.All(walls, p => Assert.NotNull(Assert.IsType<Wall>(p.ObjRelated).GetFaceOwner(p.GetNormal())));
        }
    }
}
