/*
 * Drives the 2D plan editor through its UI rather than its model. The first test sets the screen
 * to 1280 by 800, enters Draw2DState by way of DeskTopState, and lays the drawing canvas over the
 * whole screen. It then turns on the draw-room toggle, feeds two clicks through
 * UIController.ProcessEvent, and counts the walls and rooms on the new floor. The second test
 * checks that binding gives two views one model.
 */
using System.IO;
using MinoLix.Draw2D;
using MinoLix.Game.HouseManager;
using MinoLix.Game.States;
using MinoLix.OM;
using MinoLix.StatMgr;
using MinoLix.Tool;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace MinoLix.Tests.UI2D
{
    /// <summary>
    /// The 2D plan editor: in Draw2DState, the draw-room tool of Draw2DView turns two clicks on the
    /// canvas into a rectangular room of four walls, the clicks reaching the view as input does.
    /// </summary>
    [Collection("House")]
    public class Draw2DViewTests
    {
        [Fact]
        public void DrawRoomToolMakesARoomOfFourWalls()
        {
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, Path.GetTempPath());
            UnityEngine.StandIn.Player.SetScreenSize(1280, 800);
            Sington<UIHelper>.Instance().DoBindWork();
            Floor floor = Sington<House>.Instance().CreateFloor();
            Sington<StateMgr>.Instance().GotoState(typeof(DeskTopState), null);
            Sington<StateMgr>.Instance().GotoState(typeof(Draw2DState), null);
            Draw2DView view = Sington<UIController>.Instance().GetView<Draw2DView>();
            Assert.True(view.IsVisible());
            // The canvas area the scene would lay out: the whole screen.
            RectTransform drawArea = view.transform.Find("m_DrawBG").GetComponent<RectTransform>();
            // Centre (640, 400) and size 1280 by 800 match the screen size set above, so each
            // click position falls inside the canvas.
            drawArea.position = new Vector3(640, 400, 0);
            drawArea.sizeDelta = new Vector2(1280, 800);

            GameObject drawRoom = view.transform.Find("m_tglDrawRoom").gameObject;
            ExecuteEvents.Execute(drawRoom, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            // The toggle's click alone has started a new polygon, before any canvas click.
            Assert.True(Sington<OpVertexManager>.Instance().IsDrawNewPolygon());
            // Opposite corners (400, 300) and (800, 600) span a 400 by 300 pixel rectangle; each
            // gets a move, a down and an up, in that order.
            foreach (Vector3 pos in new[] { new Vector3(400, 300, 0), new Vector3(800, 600, 0) })
            {
                UnityEngine.StandIn.Player.SetMousePosition(pos);
                Sington<UIController>.Instance().ProcessEvent(h => h.OnMouseMove(pos, PressedKey.PK_None));
                Sington<UIController>.Instance().ProcessEvent(h => h.OnLButtonDown(pos));
                Sington<UIController>.Instance().ProcessEvent(h => h.OnLButtonUp(pos));
            }

            Assert.Equal(4, floor.GetWalls().Count);
            Assert.Equal(1, floor.GetRoomsCount());
        }

        [Fact]
        public void RectangleDrawingViewSharesThe2DModel()
        {
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, Path.GetTempPath());
            Sington<UIHelper>.Instance().DoBindWork();
            UIModel model = Sington<UIController>.Instance().GetModel<Draw2DView>();
            Assert.NotNull(model);
            // Assert.Same requires one shared instance, not two equal models.
            Assert.Same(model, Sington<UIController>.Instance().GetModel<DrawRectModelView>());
        }
    }
}
