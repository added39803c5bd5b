/*
 * Draws a 5 x 4 rectangle split by a line at x 2 into two rooms sharing that wall, rebuilds the
 * house and auto-creates skirting lines. It records each room's line count after stepping frames.
 * It then deletes and recreates the first room's lines and checks that both counts are unchanged.
 * The neighbour keeping its count shows that the shared wall's lines were not added twice.
 */
using System.IO;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using UnityEngine;
using Xunit;

namespace MinoLix.Tests.Plan2D
{
    /// <summary>
    /// A room's skirting lines taken off and put back from the wall face menu
    /// (SkirtingLineOperation.DeleteRoomSkirtingLines and CreateRoomSkirtingLines) come back as
    /// they were, and the room beside it, sharing a wall, keeps its own lines once.
    /// </summary>
    [Collection("House")]
    public class SkirtingLineTests
    {
        private static void RunFrames()
        {
            for (int i = 0; i < 50; i++)
            {
                UnityEngine.StandIn.Player.RunFrame();
            }
        }

        [Fact]
        public void RoomsLinesPutBackLeaveTheNeighboursAlone()
        {
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, Path.GetTempPath());
            House house = Sington<House>.Instance();
            house.ForceCreateNew();
            Floor floor = house.GetCurrentFloor();
            floor.OpLayer.AddPolygon(new Vector2(0, 0), new Vector2(5, 4));
            floor.OpLayer.AddLine(new Vector2(2, 0), new Vector2(2, 4));
            floor.OpLayer.PostChanged(floor.OnFinishDraw);
            // The house is marked and then rebuilt from the finished plan before any skirting
            // lines are made.
            house.MarkRecreate();
            house.Create();
            // The operation is marked dirty before the auto-create call.
            Sington<SkirtingLineOperation>.Instance().MarkDirty();
            Sington<SkirtingLineOperation>.Instance().AutoCreateAllSkirtingLines();
            RunFrames();
            Room room = floor.GetRooms()[0];
            Room neighbour = floor.GetRooms()[1];
            int nRoomLines = room.GetSkirtingLines().Count;
            int nNeighbourLines = neighbour.GetSkirtingLines().Count;
            Assert.True(nRoomLines > 0);
            Assert.True(nNeighbourLines > 0);

            Sington<SkirtingLineOperation>.Instance().DeleteRoomSkirtingLines(room);
            // The delete takes effect at once, without running frames, unlike the creation.
            Assert.Empty(room.GetSkirtingLines());
            Sington<SkirtingLineOperation>.Instance().CreateRoomSkirtingLines(room);
            RunFrames();
            Assert.Equal(nRoomLines, room.GetSkirtingLines().Count);
            // Equal counts for the neighbour mean recreating one room's lines leaves the other
            // room's lines untouched.
            Assert.Equal(nNeighbourLines, neighbour.GetSkirtingLines().Count);
        }
    }
}
