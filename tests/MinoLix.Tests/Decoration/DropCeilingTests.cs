using System.Collections.Generic;
using System.IO;
using MinoLix.DropCeilings;
using MinoLix.Game.HouseManager;
using MinoLix.Game.RightMenu;
using MinoLix.OM;
using MinoLix.RightMenu;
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
}
