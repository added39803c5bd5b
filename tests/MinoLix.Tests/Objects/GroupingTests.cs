/*
 * Spawns two floor goods 2 m apart and selects both, the second while LeftControl is held and the
 * input controller ticked. It then runs ObjGroupPackAction on the 3D action stack with that
 * selection. The new group should replace the selection, take both goods from the multi-selection
 * template and leave them shown. The HUD is bound only when it is missing, so a binding left by an
 * earlier test is reused.
 */
using System.Collections.Generic;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.HUD;
using MinoLix.Actions;
using MinoLix.UIMgr;
using UnityEngine;
using Xunit;

namespace MinoLix.Tests.Objects
{
    /// <summary>
    /// Grouping the goods selected with Ctrl (ObjGroupPackAction, as the goods menu's 打组 and
    /// Ctrl+G run it through GroupActionMgr): the selection is cleared, both goods go into one new
    /// group and stay shown.
    /// </summary>
    [Collection("Objects")]
    public class GroupingTests
    {
        [Fact]
        public void CtrlSelectedGoodsPackIntoOneGroup()
        {
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, System.IO.Path.GetTempPath());
            // The pack reports on the HUD, as in the program.
            if (null == Sington<UIController>.Instance().GetModel<HUDView>())
            {
                Sington<UIController>.Instance().Bind<HUDView>("HUDCanvas", new HUDModel(), false);
            }
            House.Instance().CreateFloor();
            var goods = new List<Furniture>();
            foreach (float x in new[] { 0f, 2f })
            {
                Furniture fur = Object3D.Spawn<Furniture>(null, "", Vector3.one, new Vector3(x, 0, 0), Quaternion.identity, Vector3.one, null, PlaceType.Floor);
                // A bare GameObject is enough as the model, and the goods only count as placed
                // once OnMeshInited has run.
                fur.OnMeshInited(new GameObject("table"));
                goods.Add(fur);
            }
            // Clearing first keeps a selection left by another test in the collection out of the
            // count.
            Sington<SelectionManager>.Instance().Clear();
            Sington<SelectionManager>.Instance().Select(goods[0]);
            UnityEngine.StandIn.Player.SetKey(KeyCode.LeftControl, true);
            // The tick makes the input controller read LeftControl as held, so the next Select
            // adds to the selection instead of replacing it, which gives the count of 2 asserted
            // below.
            Sington<InputController>.Instance().Tick();
            Sington<SelectionManager>.Instance().Select(goods[1]);
            UnityEngine.StandIn.Player.SetKey(KeyCode.LeftControl, false);
            // Ctrl is released and read again so that later selections in the process are not
            // additive.
            Sington<InputController>.Instance().Tick();
            Assert.Equal(2, Sington<SelectionManager>.Instance().Selected.Count);

            // Begin takes the current selection, and End commits the pack as one action on the
            // AMT_3D stack.
            ActionManager.Get(ActionType.AMT_3D).Begin<ObjGroupPackAction>(Sington<SelectionManager>.Instance().Selected);
            ActionManager.Get(ActionType.AMT_3D).End();

            ObjectGroup group = Assert.IsType<ObjectGroup>(Sington<SelectionManager>.Instance().Selected0);
            Assert.Equal(2, group.ChildrenCount);
            // An empty template shows that its members were handed to the group rather than
            // copied.
            Assert.Equal(0, ObjectGroupTemplate.Instance.ChildrenCount);
            foreach (Furniture fur in goods)
            {
                Assert.Same(group, fur.GetAttached());
                Assert.True(fur.GetRoot().activeInHierarchy);
            }
        }
    }
}
