using System.Collections.Generic;
using System.IO;
using System.Linq;
using MinoLix.Game.HouseManager;
using UnityEngine;
using Xunit;

namespace MinoLix.Tests.Plan2D
{
    /// <summary>
    /// A room's ceiling line runs along the inner faces of its walls: one run per wall, each as
    /// long as the wall's face inside the room.
    /// </summary>
    [Collection("House")]
    public class CeilingLineTests
    {
        [Fact]
        public void CeilingLineRunsAlongTheRoomsInnerWallFaces()
        {
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, Path.GetTempPath());
            Sington<House>.Instance().ForceCreateNew();
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            floor.OpLayer.AddPolygon(new Vector2(0, 0), new Vector2(5, 4));
            floor.OpLayer.PostChanged(floor.OnFinishDraw);
            Room room = floor.GetRooms()[0];
            Assert.Equal(4, room.GetWalls().Count);

            Assert.True(Sington<CeilingLineOperation>.Instance().CreateCeilingLineDatasByRoom(room));
            float fThickness = floor.GetWalls()[0].GetThickness();
            List<float> lengths = room.GetCeilingLineDatas().Select(data => data.GetLength()).OrderBy(f => f).ToList();
            Assert.Equal(4, lengths.Count);
            Assert.Equal(4f - fThickness, lengths[0], 3);
            Assert.Equal(5f - fThickness, lengths[3], 3);
        }
    }
}
