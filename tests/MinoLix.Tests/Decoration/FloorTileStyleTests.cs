using System;
using MinoLix.FloorTile;
using MinoLix.Game.HouseManager;
using MinoLix.Mask;
using MinoLix.Tests.Network;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.WebPage;
using UnityEngine;
using Xunit;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.Tests.Decoration
{
    /// <summary>
    /// A tile style chosen on the floor-tile page is fetched from the server, with the mask view
    /// taking the input meanwhile, and laid on the selected area; with no area selected nothing is
    /// fetched.
    /// </summary>
    [Collection("Network")]
    public class FloorTileStyleTests
    {
        private readonly NetworkFixture m_Fixture;

        public FloorTileStyleTests(NetworkFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void ServedStyleIsLaidOnTheSelectedAreaBehindTheMask()
        {
            LoginTests.SignIn("demo", "demo123", false);
            // The start (SystemManager, as the player makes it) binds the views the page uses.
            SingtonWithComponent<SystemManager>.Instance();
            UIController ui = Sington<UIController>.Instance();
            for (int i = 0; i < 10 && ui.GetView<MaskView>() == null; i++)
            {
                UnityEngine.StandIn.Player.RunFrame();
            }
            FloorTileEditModel model = ui.GetModel<FloorTileEditView, FloorTileEditModel>();
            FloorTileWebView page = ui.GetView<FloorTileWebView>();
            MaskView mask = ui.GetView<MaskView>();
            Sington<UIHelper>.Instance().ShowFloorTileWebView(true);
            Floor floor = Sington<House>.Instance().CreateFloor();
            floor.OpLayer.AddPolygon(new Vector2(0, 0), new Vector2(4, 3));
            floor.OpLayer.PostChanged(floor.OnFinishDraw);
            Area area = floor.GetRooms()[0].CreateRoomTile().InnerArea;

            page.ClickFloorItems(JSONNode.Parse("[\"tile0002\"]"));
            Assert.False(mask.IsVisible());

            model.SelectedArea = area;
            // The server answers only once the mask has been looked at: a reply that came at
            // once would let the page hide the mask before the click returns.
            m_Fixture.Server.Pause(true);
            try
            {
                page.ClickFloorItems(JSONNode.Parse("[\"tile0002\"]"));
                Assert.True(mask.IsVisible());
            }
            finally
            {
                m_Fixture.Server.Pause(false);
            }
            DateTime end = DateTime.Now.AddSeconds(20);
            while (area.TileZone == null && DateTime.Now < end)
            {
                UnityEngine.StandIn.Player.RunFrame();
            }
            Assert.False(mask.IsVisible());
            Assert.Equal(0.8f, area.TileZone.TileData.XScale);
            Assert.Equal("tile0002", area.StyleInfo.Guid);
        }
    }
}
