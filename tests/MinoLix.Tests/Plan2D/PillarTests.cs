/*
 * Drives the shared PillarOperation the way the 2D editor does, through Begin, Update and
 * EndOperation. AddPillar runs one full add at a single point and returns the pillar the operation
 * held. One test copies a pillar and commits it, then copies it again and cancels. It counts
 * pillars and 2D undo steps against a baseline taken after the first add. The other test moves a
 * pillar by a point off its centre and then checks that a new pillar lands exactly at its cursor.
 */
using System.IO;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Actions;
using MinoLix.Tool;
using UnityEngine;
using Xunit;

namespace MinoLix.Tests.Plan2D
{
    /// <summary>
    /// Pillars placed, moved and copied in the 2D editor (PillarOperation, as Draw2DView drives
    /// it): a copy is one undo step, a cancelled copy none, and a new pillar sits at the cursor.
    /// </summary>
    [Collection("House")]
    public class PillarTests
    {
        private static Pillar AddPillar(Vector2 vPos)
        {
            Sington<PillarOperation>.Instance().Begin(EStructure2DOperation.Add, vPos);
            Sington<PillarOperation>.Instance().Update(vPos);
            // The pillar is read while the operation still holds it, before EndOperation(true)
            // commits it.
            Pillar pillar = Sington<PillarOperation>.Instance().GetCurrentPillar();
            Sington<PillarOperation>.Instance().EndOperation(true);
            return pillar;
        }

        [Fact]
        public void CopyingAPillarIsOneUndoStepAndACancelledCopyNone()
        {
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, Path.GetTempPath());
            Sington<UIHelper>.Instance().DoBindWork();
            Sington<House>.Instance().ForceCreateNew();
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            Pillar pillar = AddPillar(new Vector2(1, 1));
            ActionManager actions = ActionManager.Get(ActionType.AMT_2D);
            // The baseline is taken after the first add, so only the copies change the count.
            int nUndo = actions.UndoCount;

            Sington<PillarOperation>.Instance().BeginCopy(new Vector2(3, 1), pillar);
            Sington<PillarOperation>.Instance().EndOperation(true);
            Assert.Equal(2, floor.GetPillars().Count);
            Assert.Equal(nUndo + 1, actions.UndoCount);

            Sington<PillarOperation>.Instance().BeginCopy(new Vector2(5, 1), pillar);
            // Passing false cancels the copy, so the pillar count stays at 2 and no undo step is
            // added.
            Sington<PillarOperation>.Instance().EndOperation(false);
            Assert.Equal(2, floor.GetPillars().Count);
            Assert.Equal(nUndo + 1, actions.UndoCount);
        }

        [Fact]
        public void PillarAddedAfterAnOffCentreMoveSitsAtTheCursor()
        {
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, Path.GetTempPath());
            Sington<UIHelper>.Instance().DoBindWork();
            Sington<House>.Instance().ForceCreateNew();
            Pillar pillar = AddPillar(new Vector2(1, 1));

            // The move is grabbed 0.1 right of the pillar at x 1 and dragged to 2.1, a travel of
            // 1.0, so the pillar should end at x 2, not 2.1.
            Sington<PillarOperation>.Instance().Begin(EStructure2DOperation.Move, new Vector2(1.1f, 1));
            Sington<PillarOperation>.Instance().Update(new Vector2(2.1f, 1));
            Sington<PillarOperation>.Instance().EndOperation(true);
            Assert.Equal(2f, pillar.Get2DPos().x, 3);

            // An add at 4 must land at 4, not 3.9, so the 0.1 grab offset from the move is not
            // carried into the next add.
            Pillar added = AddPillar(new Vector2(4, 1));
            Assert.Equal(4f, added.Get2DPos().x, 3);
            Assert.Equal(1f, added.Get2DPos().y, 3);
        }
    }
}
