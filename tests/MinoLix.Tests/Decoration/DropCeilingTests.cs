using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MinoLix.DropCeilings;
using MinoLix.Game.HouseManager;
using MinoLix.Game.RightMenu;
using MinoLix.OM;
using MinoLix.RightMenu;
using MinoLix.Tests.Framework;
using MinoLix.Tests.Network;
using MinoLix.Tests.Player;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace MinoLix.Tests.Decoration
{
    /// <summary>
    /// A rectangle drawn on a room's drop-ceiling layer makes a drop ceiling over exactly that
    /// rectangle, whose brushes build into meshes over the next frames.
    /// </summary>
    [Collection("Decoration")]
    public class DropCeilingTests
    {
        [Fact]
        public void RectangleOnTheCeilingLayerMakesADropCeiling()
        {
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, Path.GetTempPath());
            Sington<House>.Instance().ForceCreateNew();
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            floor.OpLayer.AddPolygon(new Vector2(0, 0), new Vector2(5, 4));
            floor.OpLayer.PostChanged(floor.OnFinishDraw);
            Room room = floor.GetRooms()[0];

            OperationLayer layer = room.GetDropCeilsLayer();
            layer.AddPolygon(new Vector2(1, 1), new Vector2(3, 3));
            layer.PostChanged(null);
            List<Ring> rings = layer.GetLayerClosedRingList();
            Assert.Single(rings);

            DropCeiling ceil = new DropCeiling(room);
            ceil.Init(rings[0]);
            Assert.True(ceil.IsRingValid());
            Assert.True(ceil.IsPointInDropCeil(new Vector2(2, 2)));
            Assert.False(ceil.IsPointInDropCeil(new Vector2(4, 3.5f)));

            ceil.UpdateBrush();
            for (int i = 0; i < 30 && ceil.GetBrushManager().GetBrushMeshes().Count == 0; i++)
            {
                UnityEngine.StandIn.Player.RunFrame();
            }
            Assert.NotEmpty(ceil.GetBrushManager().GetBrushMeshes());
        }

        /// <summary>
        /// Deleting the middle one of three ceilings side by side takes both its own edges (top
        /// and bottom) off the layer; the edges it shares stay with the ceilings beside it.
        /// </summary>
        [Fact]
        public void DeletingTheMiddleCeilingLeavesNoEdgeOfIt()
        {
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, Path.GetTempPath());
            Sington<House>.Instance().ForceCreateNew();
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            floor.OpLayer.AddPolygon(new Vector2(0, 0), new Vector2(5, 4));
            floor.OpLayer.PostChanged(floor.OnFinishDraw);
            Room room = floor.GetRooms()[0];
            OperationLayer layer = room.GetDropCeilsLayer();
            for (int i = 1; i < 4; i++)
            {
                layer.AddPolygon(new Vector2(i, 1), new Vector2(i + 1, 3));
            }
            layer.PostChanged(null);
            Ring middle = layer.GetLayerClosedRingList().Single(r => r.GetBound().Contains(new Vector2(2.5f, 2)));
            DropCeiling ceil = new DropCeiling(room);
            ceil.Init(middle);
            room.AddDropCeil(ceil);

            room.DeleteDropCeil(ceil);

            Assert.Equal(2, layer.GetLayerClosedRingList().Count);
            Assert.Equal(8, layer.GetLayerSegmentList().Count);
        }
    
        /// <summary>
        /// The ceiling menu's lamp-strip item opens the size dialog on a lamp ceiling; text that is
        /// no number is ignored, and OK writes the sizes in metres.
        /// </summary>
        [Fact]
        public void LampSettingFromTheCeilingMenuSetsTheStripSizes()
        {
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, Path.GetTempPath());
            UIController ui = Sington<UIController>.Instance();
            RightMenuView menuView = ui.Bind<RightMenuView>("RightMenuCanvas", null, false);
            SimpleCeilingSettingView dialog = ui.Bind<SimpleCeilingSettingView>("SimpleCeilingSettingCanvas", null, false);
            ProjectLayout.ResetSington<RightMenuImplement>();
            Sington<RightMenuImplement>.Instance().InitMenus();
            Sington<House>.Instance().ForceCreateNew();
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            floor.OpLayer.AddPolygon(new Vector2(0, 0), new Vector2(5, 4));
            floor.OpLayer.PostChanged(floor.OnFinishDraw);
            Room room = floor.GetRooms()[0];
            room.GetDropCeilsLayer().AddPolygon(new Vector2(1, 1), new Vector2(3, 3));
            room.GetDropCeilsLayer().PostChanged(null);
            DropCeiling ceil = new DropCeiling(room);
            ceil.IsAttachLamp = true;
            ceil.Init(room.GetDropCeilsLayer().GetLayerClosedRingList()[0]);

            RightMenuParamter param = new RightMenuParamter();
            param.userData = ceil;
            Sington<RightMenuImplement>.Instance().ShowMenu(ERightContentType.DropCeiling, param, "吊顶");
            GameObject item = menuView.transform.Find("m_BaseMenu").GetChild(0).gameObject;
            Assert.Equal("灯带设置", item.GetComponentInChildren<Text>().text);
            ExecuteEvents.Execute(item, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            ui.Tick(0);
            Assert.True(dialog.IsVisible());
            InputField width = dialog.transform.Find("m_widthField").GetComponent<InputField>();
            Assert.Equal("200", width.text);

            foreach (string strText in new[] { "abc", "300" })
            {
                width.text = strText;
                width.onEndEdit.Invoke(strText);
            }
            dialog.transform.Find("m_okBtn").GetComponent<Button>().onClick.Invoke();
            Assert.False(dialog.IsVisible());
            Assert.Equal(0.3f, ceil.Data.LampStripData.Value.Width, 4);
            Assert.Equal(0.16f, ceil.Data.LampStripData.Value.LampWidth, 4);
        }
    }

    /// <summary>
    /// The drop-ceiling editor from the start on typed input: the room is picked inside the room
    /// list; a lamp ceiling whose second corner lands outside the room is not made; one drawn
    /// inside is; the show button then opens its list under the pointer (its click starts no
    /// rectangle), whose height toggle shows the ceiling's height label, which keeps only a height
    /// below the floor's; the ceiling's lamp width is set from the ceiling menu's dialog and it is
    /// built in 3D.
    /// </summary>
    [Collection("Network")]
    public class DropCeilingJobTests
    {
        private readonly NetworkFixture m_Fixture;

        public DropCeilingJobTests(NetworkFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void LampCeilingOutsideTheRoomIsRefusedAndOneInsideIsBuilt()
        {
            string[] click = { "frames 2", "down 0", "up 0" };
            string[] menu = { "mouse 690 340", "frames 2", "down 1", "up 1", "down 1", "up 1", "frames 5", "dump UIRoot/RightMenuCanvas" };
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                string strOut = run.Run(false, null, PlanDrawingTests.IntoTheEditor.Concat(new[]
                {
                    "click UIRoot/Draw2DCanvas/m_tglDrawRoom", "mouse 400 300", "down 0", "up 0", "mouse 600 450", "down 0", "up 0",
                    "click UIRoot/Draw2DCanvas/m_FinishBtn", "frames 150",
                    // The room is picked inside the room list, fitted around the centre of its
                    // drawing area (640, 340); the edited room is then fitted around (691, 342).
                    "click UIRoot/Edit3DCanvas/m_CondoletopBtn", "frames 20", "mouse 640 340"
                }).Concat(click).Concat(new[]
                {
                    "click UIRoot/DropCeilingCanvas/m_BtnEnter", "frames 10", "js UIRoot/DropCeilWebCanvas MH_ClickDrawRectLamp []", "mouse 640 300"
                }).Concat(click).Concat(new[] { "mouse 900 500" }).Concat(click).Concat(menu).Concat(new[]
                {
                    "js UIRoot/DropCeilWebCanvas MH_ClickDrawRectLamp []", "mouse 640 300"
                }).Concat(click).Concat(new[] { "mouse 740 380" }).Concat(click).Concat(new[]
                {
                    // The show button's click opens its list under the pointer and starts no rectangle, so
                    // the next right-click ends the tool; the list's height toggle shows the ceiling's
                    // height label, which refuses an empty value and one above the floor's height.
                    "click UIRoot/DropCeilingCanvas/m_BtnShow", "frames 3", "dump UIRoot/AlertSubPanelCanvas/m_DropCeilShow",
                    "click UIRoot/AlertSubPanelCanvas/m_DropCeilShow/Child0/Toggle[0]", "frames 3",
                    "type DropCeilingDescribe(Clone)/InputPanel(Clone)/InputField", "dump DropCeilingDescribe(Clone)/InputPanel(Clone)/InputField",
                    "type DropCeilingDescribe(Clone)/InputPanel(Clone)/InputField 5000", "dump DropCeilingDescribe(Clone)/InputPanel(Clone)/InputField",
                    "type DropCeilingDescribe(Clone)/InputPanel(Clone)/InputField 150", "dump DropCeilingDescribe(Clone)/InputPanel(Clone)/InputField"
                }).Concat(menu).Concat(new[]
                {
                    "click UIRoot/RightMenuCanvas/m_BaseMenu/RightMenuItem(Clone)", "frames 5",
                    "type UIRoot/SimpleCeilingSettingCanvas/m_lampWidthField 120", "click UIRoot/SimpleCeilingSettingCanvas/m_okBtn",
                    "mouse 690 340", "down 1", "up 1", "frames 5", "click UIRoot/RightMenuCanvas/m_BaseMenu/RightMenuItem(Clone)", "frames 5",
                    "dump UIRoot/SimpleCeilingSettingCanvas/m_lampWidthField", "click UIRoot/SimpleCeilingSettingCanvas/m_okBtn",
                    "click UIRoot/DropCeilingCanvas/m_BtnExit", "click UIRoot/MessageBoxCanvas/YesBtn", "frames 150", "dump",
                    "click UIRoot/Edit3DCanvas/m_SaveBtn", "frames 100"
                }).ToArray());

                string[] menus = strOut.Split(new[] { "> dump UIRoot/RightMenuCanvas" }, System.StringSplitOptions.None);
                Assert.Equal(3, menus.Length);
                Assert.StartsWith("\nSystem.ArgumentException: no active object at UIRoot/RightMenuCanvas", menus[1].Replace("\r", ""));
                Assert.Contains("m_DropCeilShow\n  Child0\n    Toggle[0]", menus[1].Replace("\r", ""));
                Assert.Contains("RightMenuItem(Clone)  [Text \"灯带设置\"]", menus[2]);
                Assert.Contains("m_lampWidthField  [InputField \"120\"]", strOut);
                Assert.Contains("\nSimpleCeilingBsp_0\n  SimpleDropCeiling_0_Add_0_0", strOut.Replace("\r", ""));
                Assert.Equal(new[] { "90", "90", "150" }, Regex.Matches(strOut, "\nInputField  \\[InputField \"(\\d*)\"").Cast<Match>().Select(m => m.Groups[1].Value));

                // The saved house, opened from disk after a new plan taken to 3D, builds its
                // ceiling again (its thickness and lamp strip are not saved: defaults); the editor shows
                // its label and its menu deletes it.
                string strSaved = Path.Combine(run.PersistentPath, "saved.hpack");
                File.Copy(Path.Combine(run.PersistentPath, "Cache", "cache.hpack"), strSaved);
                strOut = run.Run(false, strSaved, PlanDrawingTests.IntoTheEditor.Concat(new[]
                {
                    "click UIRoot/Draw2DCanvas/m_tglDrawRoom", "mouse 400 300", "down 0", "up 0", "mouse 600 450", "down 0", "up 0",
                    "click UIRoot/Draw2DCanvas/m_FinishBtn", "frames 150",
                    "click UIRoot/Edit3DCanvas/m_OpenHouseBtn", "frames 20", "click UIRoot/MessageBoxCanvas/NoBtn", "frames 200", "dump",
                    "click UIRoot/Edit3DCanvas/m_CondoletopBtn", "frames 20", "mouse 640 340"
                }).Concat(click).Concat(new[]
                {
                    "click UIRoot/DropCeilingCanvas/m_BtnEnter", "frames 10", "click UIRoot/DropCeilingCanvas/m_BtnShow", "frames 3",
                    "click UIRoot/AlertSubPanelCanvas/m_DropCeilShow/Child0/Toggle[0]", "frames 3", "dump DropCeilingDescribe(Clone)"
                }).Concat(menu).Concat(new[]
                {
                    "click UIRoot/RightMenuCanvas/m_BaseMenu/RightMenuItem(Clone)", "frames 5",
                    "click UIRoot/DropCeilingCanvas/m_BtnExit", "click UIRoot/MessageBoxCanvas/YesBtn", "frames 150", "dump"
                }).ToArray()).Replace("\r", "");
                string[] parts = strOut.Split(new[] { "> click UIRoot/Edit3DCanvas/m_CondoletopBtn" }, System.StringSplitOptions.None);
                Assert.Equal(2, parts.Length);
                Assert.Contains("\nSimpleCeilingBsp_0\n  SimpleDropCeiling_0_Add_0_0", parts[0]);
                Assert.Contains("InputField  [InputField \"10\"]", parts[1]);
                Assert.Contains("RightMenuItem(Clone)  [Text \"删除\"]", parts[1]);
                Assert.DoesNotContain("\nSimpleCeilingBsp_", parts[1]);
            }
        }

        /// <summary>
        /// The thickness typed in the lamp-strip dialog is kept: the dialog opened again from the
        /// ceiling menu shows it.
        /// </summary>
        [Fact]
        public void ThicknessTypedInTheLampDialogIsKept()
        {
            string[] click = { "frames 2", "down 0", "up 0" };
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                string strOut = run.Run(false, null, PlanDrawingTests.IntoTheEditor.Concat(new[]
                {
                    "click UIRoot/Draw2DCanvas/m_tglDrawRoom", "mouse 400 300", "down 0", "up 0", "mouse 600 450", "down 0", "up 0",
                    "click UIRoot/Draw2DCanvas/m_FinishBtn", "frames 150",
                    "click UIRoot/Edit3DCanvas/m_CondoletopBtn", "frames 20", "mouse 640 340"
                }).Concat(click).Concat(new[]
                {
                    "click UIRoot/DropCeilingCanvas/m_BtnEnter", "frames 10", "js UIRoot/DropCeilWebCanvas MH_ClickDrawRectLamp []", "mouse 640 300"
                }).Concat(click).Concat(new[] { "mouse 740 380" }).Concat(click).Concat(new[]
                {
                    "mouse 690 340", "frames 2", "down 1", "up 1", "down 1", "up 1", "frames 5",
                    "click UIRoot/RightMenuCanvas/m_BaseMenu/RightMenuItem(Clone)", "frames 5",
                    "dump UIRoot/SimpleCeilingSettingCanvas/m_thicknessField",
                    "type UIRoot/SimpleCeilingSettingCanvas/m_thicknessField 200", "click UIRoot/SimpleCeilingSettingCanvas/m_okBtn",
                    "mouse 690 340", "down 1", "up 1", "frames 5", "click UIRoot/RightMenuCanvas/m_BaseMenu/RightMenuItem(Clone)", "frames 5",
                    "dump UIRoot/SimpleCeilingSettingCanvas/m_thicknessField", "click UIRoot/SimpleCeilingSettingCanvas/m_okBtn"
                }).ToArray());

                Assert.Equal(new[] { "90", "200" }, Regex.Matches(strOut, "m_thicknessField  \\[InputField \"(\\d*)\"").Cast<Match>().Select(m => m.Groups[1].Value));
            }
        }
    }
}
