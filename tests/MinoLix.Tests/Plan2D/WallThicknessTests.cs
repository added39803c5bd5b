/*
 * Runs the house singletons in-process: makes a new house, draws one polygon on the current floor,
 * places a wall hole through WinDoorOperation's drag steps, then changes its wall's thickness and
 * compares both values before and after.
 */
using System.IO;
using MinoLix.Game.HouseManager;
using MinoLix.Game.WinDoor;
using MinoLix.Tool;
using UnityEngine;
using Xunit;

namespace MinoLix.Tests.Plan2D
{
    /// <summary>
    /// A wall made thicker in the wall edit panel (Wall.TrySetThickness) takes the openings on it
    /// along: each hole's depth grows in the same ratio as the wall.
    /// </summary>
    [Collection("House")]
    public class WallThicknessTests
    {
        [Fact]
        public void ThickerWallDeepensItsHoles()
        {
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, Path.GetTempPath());
            Sington<UIHelper>.Instance().DoBindWork();
            Sington<House>.Instance().ForceCreateNew();
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            floor.OpLayer.AddPolygon(new Vector2(0, 0), new Vector2(5, 4));
            floor.OpLayer.PostChanged(floor.OnFinishDraw);

            Sington<WinDoorOperation>.Instance().BeginAddDraggableItem(DragType.WallHole, floor);
            // The x of 2.5 is halfway between the x values of the two points given to AddPolygon,
            // and the y of 0 is their shared y.
            Sington<WinDoorOperation>.Instance().Update(new Vector2(2.5f, 0));
            Sington<WinDoorOperation>.Instance().EndOperation(false);
            // Checked first so that index 0 below is the one placed hole.
            Assert.Single(floor.GetWallHoles());
            WallHole hole = floor.GetWallHoles()[0];
            Wall wall = hole.GetOwner<Wall>();
            float fThickness = wall.GetThickness();
            // Read before the change, as the base the doubled depth is compared with.
            float fDepth = hole.GetDragInfo().m_vScale.z;

            Assert.True(wall.TrySetThickness(fThickness * 2));
            // Both checks allow a difference in the fourth decimal place.
            Assert.Equal(fThickness * 2, wall.GetThickness(), 4);
            Assert.Equal(fDepth * 2, hole.GetDragInfo().m_vScale.z, 4);
        }
    }
}
