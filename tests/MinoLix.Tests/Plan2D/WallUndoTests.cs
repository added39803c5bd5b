/*
 * Draws a 5 x 4 room, sets every wall segment's extent to 0.24, then records a horizontal flip
 * between FloorBaseStructureChangeAction.Begin and End and undoes it on the 2D stack. Begin is
 * called before TurnOver, so the state before the flip is what the undo restores. The check
 * requires four walls, each with extent 0.24.
 */
using System.IO;
using MinoLix.Game.HouseManager;
using MinoLix.Actions;
using MinoLix.Tool;
using MinoLix.UIMgr;
using UnityEngine;
using Xunit;

namespace MinoLix.Tests.Plan2D
{
    /// <summary>
    /// Undo of a plan change (FloorBaseStructureChangeAction, as the 2D editor's flip records it)
    /// puts back the walls as they were, thickness included.
    /// </summary>
    [Collection("House")]
    public class WallUndoTests
    {
        [Fact]
        public void UndoOfAFlipKeepsWallThickness()
        {
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, Path.GetTempPath());
            Sington<UIHelper>.Instance().DoBindWork();
            Sington<House>.Instance().ForceCreateNew();
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            floor.OpLayer.AddPolygon(new Vector2(0, 0), new Vector2(5, 4));
            floor.OpLayer.PostChanged(floor.OnFinishDraw);
            foreach (Wall wall in floor.GetWalls())
            {
                // The extent is set explicitly, so the check after the undo compares against a
                // value the test chose.
                wall.GetSegment().SetExtent(0.24f);
            }

            FloorBaseStructureChangeAction.Begin(floor);
            floor.TurnOver(MinoLix.Draw2D.TurnOverType.Horizontal);
            FloorBaseStructureChangeAction.End();
            ActionManager.Get(ActionType.AMT_2D).Undo();

            Assert.Equal(4, floor.GetWalls().Count);
            foreach (Wall wall in floor.GetWalls())
            {
                // Compared to four decimal places, so float rounding through the flip and undo
                // still passes.
                Assert.Equal(0.24f, wall.GetSegment().GetExtent(), 4);
            }
        }
    }
}
