using System.IO;
using MinoLix.Draw2D;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.RightMenu;
using MinoLix.OM;
using MinoLix.RightMenu;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace MinoLix.Tests.UI2D
{
    /// <summary>
    /// The 2D plan's right menu: RightMenuImplement opens the menu registered for the content type,
    /// RightMenuView builds its items, and a click on one runs its action on the house model.
    /// </summary>
    [Collection("House")]
    public class RightMenuTests
    {
        [Fact]
        public void CornerMenuDeleteRemovesTheCornerAndItsWalls()
        {
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, Path.GetTempPath());
            UIController ui = Sington<UIController>.Instance();
            Draw2DView draw2D = ui.Bind<Draw2DView>("Draw2DCanvas", new Draw2DModel(), false);
            RightMenuView view = ui.Bind<RightMenuView>("RightMenuCanvas", null, false);
            // The plan's tips go to the HUD, which the start binds before any state runs.
            ui.Bind<MinoLix.HUD.HUDView>("HUDCanvas", new MinoLix.HUD.HUDModel(), false);
            // A finished plan refreshes the house's total area in the 2D side panel, bound at the start too.
            ui.Bind<Draw2DGlobalView>("2DGlobalPanel", draw2D.GetModel(), false);
            ProjectLayout.ResetSington<RightMenuImplement>();
            Sington<RightMenuImplement>.Instance().InitMenus();
            Sington<House>.Instance().ForceCreateNew();
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            floor.OpLayer.AddPolygon(new Vector2(0, 3), new Vector2(4, 0));
            floor.OpLayer.PostChanged(draw2D.OnFinishFloorDraw);
            Assert.Equal(4, floor.GetWalls().Count);

            RightMenuParamter param = new RightMenuParamter();
            param.userData = floor.OpLayer.GetLayerVertexList()[0];
            Sington<RightMenuImplement>.Instance().ShowMenu(ERightContentType.Common, param, "墙角");
            Assert.True(view.IsVisible());
            Transform menu = view.transform.Find("m_BaseMenu");
            Assert.Equal(1, menu.childCount);
            GameObject item = menu.GetChild(0).gameObject;
            Assert.Equal("删除", item.GetComponentInChildren<Text>().text);
            ExecuteEvents.Execute(item, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);

            Assert.False(view.IsVisible());
            Assert.Equal(3, floor.OpLayer.GetLayerVertexList().Count);
            Assert.Equal(2, floor.GetWalls().Count);
            Assert.Equal(0, floor.GetRoomsCount());
        }
    }
}
