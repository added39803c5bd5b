using System;
using System.Linq;
using System.Text.RegularExpressions;
using MinoLix.FloorTile;
using MinoLix.Game.HouseManager;
using MinoLix.Mask;
using MinoLix.Tests.Framework;
using MinoLix.Tests.Network;
using MinoLix.Tests.Player;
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

        /// <summary>
        /// From the start on typed input: the floor tool's room, two rectangles drawn in it, a
        /// served style laid on each with its angle (an angle past 360 is refused first) and the
        /// first's offset and gap, its style's 2 mm gap shown as soon as it is laid; the saved house
        /// keeps both layouts and the first's 3 mm gap.
        /// </summary>
        [Fact]
        public void TwoAreasTiledFromTheStartKeepTheirAnglesInTheSavedHouse()
        {
            string[] click = { "frames 2", "down 0", "up 0", "frames 5" };
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                string strOut = run.Run(false, null, PlanDrawingTests.IntoTheEditor.Concat(new[]
                {
                    "click UIRoot/Draw2DCanvas/m_tglDrawRoom", "mouse 400 300", "down 0", "up 0", "mouse 600 450", "down 0", "up 0",
                    "click UIRoot/Draw2DCanvas/m_FinishBtn", "frames 150",
                    "click UIRoot/Edit3DCanvas/m_FlootBtn", "frames 20", "mouse 640 360"
                }).Concat(click).Concat(new[]
                {
                    // The editor fits the room around (691, 342): two rectangles side by side in it.
                    "click UIRoot/FloorToolEnterCanvas/m_EnterBtn", "frames 20", "js UIRoot/FloorTileWebCanvas MH_ClickDrawRect []",
                    "mouse 560 250", "down 0", "up 0", "mouse 690 430", "down 0", "up 0", "mouse 700 250", "down 0", "up 0",
                    "mouse 820 430", "down 0", "up 0", "down 1", "up 1", "mouse 620 340"
                }).Concat(click).Concat(new[]
                {
                    // right after the style is laid, with no second click, the editor shows its gap: 3 mm typed
                    "js UIRoot/FloorTileWebCanvas MH_ClickFloorItems [\"tile0002\"]", "frames 30", "dump UIRoot/FloorTileEditCanvas",
                    "type UIRoot/FloorTileEditCanvas/m_txtAngle 400", "dump UIRoot/FloorTileEditCanvas/m_txtAngle",
                    "type UIRoot/FloorTileEditCanvas/m_txtAngle 45", "type UIRoot/FloorTileEditCanvas/m_txtXAxis 100",
                    "type UIRoot/FloorTileEditCanvas/m_txtGapWidth 3", "mouse 760 340"
                }).Concat(click).Concat(new[]
                {
                    "js UIRoot/FloorTileWebCanvas MH_ClickFloorItems [\"tile0001\"]", "frames 30",
                    "type UIRoot/FloorTileEditCanvas/m_txtAngle 30", "click UIRoot/FloorTileEditCanvas/m_BtnExit",
                    "click UIRoot/MessageBoxCanvas/YesBtn", "frames 150", "click UIRoot/Edit3DCanvas/m_SaveBtn", "frames 60"
                }).ToArray());

                Assert.Contains("m_txtAngle  [InputField \"0\"]", strOut);
                // The laid style's 2 mm gap is shown at once, in its panel.
                Assert.Contains("  m_GapPanel", strOut);
                Assert.Contains("m_txtGapWidth  [InputField \"2\"]", strOut);
                string strHouse = run.SavedHouse();
                string[] layouts = Regex.Matches(strHouse, "\"Offset\":\\{\"x\":([^,]*),\"y\":[^}]*\\},\"RotationAngle\":([^}]*)\\}")
                    .Cast<Match>().Select(m => m.Groups[1].Value + "@" + m.Groups[2].Value).Where(l => l != "0.0@0.0").ToArray();
                Assert.Equal(new[] { "0.1@45.0", "0.0@30.0" }, layouts);
                Assert.Contains("\"GapData\":{\"Width\":0.003,", strHouse);
            }
        }
    }
}
