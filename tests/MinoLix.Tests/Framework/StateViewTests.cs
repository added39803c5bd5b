using System.IO;
using MinoLix.Draw2D;
using MinoLix.Game.HouseManager;
using MinoLix.Game.States;
using MinoLix.StatMgr;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.WebPage;
using Xunit;

namespace MinoLix.Tests.Framework
{
    /// <summary>
    /// The program's states switching its views as the start binds them: a requested state comes
    /// in on the next Tick, the desktop's Exit and the 2D editor's Enter swap their views, and the
    /// desktop calls the callback it is handed.
    /// </summary>
    [Collection("House")]
    public class StateViewTests
    {
        [Fact]
        public void RequestedStateSwapsTheViewsOnTheNextTick()
        {
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, Path.GetTempPath());
            Sington<UIHelper>.Instance().DoBindWork();
            Sington<House>.Instance().CreateFloor();
            StateMgr mgr = Sington<StateMgr>.Instance();
            UIController ui = Sington<UIController>.Instance();
            mgr.GotoState(typeof(DeskTopState), null);
            Assert.True(ui.GetView<DesignNavWebView>().IsVisible());

            mgr.GotoStateAsync(typeof(Draw2DState));
            Assert.IsType<DeskTopState>(mgr.GetCurState());
            mgr.Tick(0.02f);
            Assert.IsType<Draw2DState>(mgr.GetCurState());
            Assert.True(ui.GetView<Draw2DView>().IsVisible());
            Assert.False(ui.GetView<DesignNavWebView>().IsVisible());

            int nCalls = 0;
            mgr.GotoStateAsync(typeof(DeskTopState), delegate { nCalls++; });
            mgr.Tick(0.02f);
            Assert.Equal(1, nCalls);
            Assert.True(ui.GetView<DesignNavWebView>().IsVisible());
            Assert.False(ui.GetView<Draw2DView>().IsVisible());
        }
    }
}
