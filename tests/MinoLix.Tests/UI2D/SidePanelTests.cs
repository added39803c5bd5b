using System.Diagnostics;
using System.Threading;
using MinoLix.SidePanel;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace MinoLix.Tests.UI2D
{
    /// <summary>
    /// The 2D side panel: each shown view gets an item (SidePanelCtrlView.CreateSidePanel) stacked
    /// below the one before; collapsing an item (its drop-up button) moves the items below it up.
    /// </summary>
    [Collection("House")]
    public class SidePanelTests
    {
        public SidePanelTests()
        {
            // The shipped data, as the player gives it: the program reads its defaults from there once.
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, System.IO.Path.GetTempPath());
        }

        public class PanelA : SidePanelViewPresenter { }
        public class PanelB : SidePanelViewPresenter { }

        [Fact]
        public void ShownPanelsStackAndCollapsingMovesTheNextUp()
        {
            // A canvas of its own: a test that ran the start has bound and hidden the program's one.
            ProjectLayout.ResetSington<UIController>();
            UIController ui = Sington<UIController>.Instance();
            SidePanel2DCtrlView ctrlView = ui.Bind<SidePanel2DCtrlView>("SidePanelTestCanvas", null, false);
            PanelA a = ui.Bind<PanelA>("PanelACanvas", null, false);
            PanelB b = ui.Bind<PanelB>("PanelBCanvas", null, false);
            ((RectTransform)a.transform.GetChild(0)).sizeDelta = new Vector2(230, 99);
            ((RectTransform)b.transform.GetChild(0)).sizeDelta = new Vector2(230, 49);
            ui.ShowView(typeof(SidePanel2DCtrlView), true, ShowManner.OverLapped);
            SidePanelCtrl ctrl = new SidePanelCtrl(new Vector2(0, -60), ctrlView);
            ctrl.InitLoadSidePanel("A", new Vector2(0, -40), SidePanelType.Right, a);
            ctrl.InitLoadSidePanel("B", new Vector2(0, -40), SidePanelType.Right, b);

            ctrl.ShowSidePanel(typeof(PanelB), true);
            ctrl.ShowSidePanel(typeof(PanelA), true);
            RectTransform itemA = a.transform.parent.parent.GetComponent<RectTransform>();
            RectTransform itemB = b.transform.parent.parent.GetComponent<RectTransform>();
            Assert.True(a.IsVisible());
            Assert.Equal(new Vector2(0, -60), itemA.anchoredPosition);
            Assert.Equal(-60f - itemA.sizeDelta.y, itemB.anchoredPosition.y);

            GameObject dropUp = itemA.transform.Find("m_DropupBtn").gameObject;
            ExecuteEvents.Execute(dropUp, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            // The tweens take one second of frame time; a loaded machine may need longer.
            float fTitle = itemA.transform.Find("m_TitleRectTransform").GetComponent<RectTransform>().sizeDelta.y;
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 1500 || (watch.ElapsedMilliseconds < 6000 && Mathf.Abs(itemB.anchoredPosition.y + 60f + fTitle) > 0.01f))
            {
                UnityEngine.StandIn.Player.RunFrame();
                Thread.Sleep(10);
            }

            Assert.Equal(SidePanelScaleState.Shrink, ctrl.GetSidePanelState(typeof(PanelA)));
            Assert.Equal(fTitle, itemA.sizeDelta.y, 2);
            Assert.Equal(-60f - fTitle, itemB.anchoredPosition.y, 2);
        }
    }
}
