using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using MinoLix.Tests.Framework;
using MinoLix.Tests.Lights;
using MinoLix.Tests.Network;
using Xunit;

namespace MinoLix.Tests.Goods
{
    /// <summary>
    /// A good dragged from the goods library into the room, from the start on typed input: a
    /// pick the server does not know starts no drag, a known one is placed only where the
    /// pointer is released; a wall cabinet dragged along its wall in overlook shows its distances.
    /// </summary>
    [Collection("Network")]
    public class GoodsDragTests
    {
        private readonly NetworkFixture m_Fixture;

        public GoodsDragTests(NetworkFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void GoodIsPlacedWhereThePointerIsReleased()
        {
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                string strOut = run.Run(false, null, LightEditorTests.Into3D.Concat(new[]
                {
                    "js UIRoot/GoodsWebCanvas MH_ClickGoodsItem [\"res9999\"]", "frames 40",
                    "mouse 560 360", "down 0", "up 0", "frames 10", "dump UIRoot/HUDCanvas/m_txtMessages",
                    "js UIRoot/GoodsWebCanvas MH_ClickGoodsItem [\"res0004\"]", "frames 60", "mouse 600 380", "# release",
                    "down 0", "up 0", "frames 30",
                    "js UIRoot/GoodsWebCanvas MH_ClickGoodsItem [\"res0019\"]", "frames 60", "mouse 505 500", "frames 2", "down 0", "up 0", "frames 60",
                    "mouse 505 500", "frames 2", "down 0", "up 0", "frames 30", "down 0", "frames 5", "mouse 540 500", "frames 5", "dump", "up 0"
                }).ToArray());

                Assert.Contains("下载资源失败", strOut);
                int nRelease = strOut.IndexOf("> # release");
                Assert.DoesNotContain("name : Furniture_", strOut.Substring(0, nRelease));
                Assert.Contains("Create Spawn! name : Furniture_0", strOut.Substring(nRelease));
                // The wall cabinet dragged to the start of the far wall (2.04 m) in overlook shows its distances: 1.49 up to the
                // 2.2 m ceiling line, 0.01 down to the floor, 0.00 to the wall's left end and 1.44 to its right end.
                Assert.Contains("3Dtext(Clone)  [TextMesh \"1.49\"]\n3Dtext(Clone)  [TextMesh \"0.01\"]\n" +
                    "3Dtext(Clone)  [TextMesh \"0.00\"]\n3Dtext(Clone)  [TextMesh \"1.44\"]", strOut);
            }
        }

        /// <summary>
        /// A placed good picked by a click, then turned by dragging its ring a quarter round: the goods panel shows its
        /// new angle; the panel's scale button scales it up and a typed length of 1.5 times its own is taken.
        /// </summary>
        [Fact]
        public void PickedGoodIsTurnedByItsRingAndScaledOnItsPanel()
        {
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                string strOut = run.Run(false, null, LightEditorTests.Into3D.Concat(new[]
                {
                    "js UIRoot/GoodsWebCanvas MH_ClickGoodsItem [\"res0004\"]", "frames 60", "mouse 600 380", "down 0", "up 0", "frames 30",
                    "down 0", "up 0", "frames 10",
                    "mouse 690 380", "frames 2", "down 0", "frames 2", "mouse 660 420", "frames 2", "mouse 604 436", "frames 2", "up 0", "frames 10",
                    "dump GoodsContextPanel/m_txtRotate", "click GoodsContextPanel/m_ScaleUpBtn", "dump GoodsContextPanel/m_txtScale",
                    "type GoodsContextPanel/m_txtLength 1800", "dump GoodsContextPanel/m_txtLength"
                }).ToArray());

                Assert.Contains("m_txtRotate  [InputField \"270\"]", strOut);
                Assert.Contains("m_txtScale  [InputField \"1.10\"]", strOut);
                // The coffee table is 1.2 m long.
                Assert.Contains("m_txtLength  [InputField \"1800\"]", strOut);
            }
        }

        /// <summary>
        /// In the top view a placed (selected) good dragged 60 px down the screen moves on the floor by the distance the
        /// pointer's rays cover there, its ring and arrow letting the rays pass: it ends level with a good placed 60 px
        /// lower, its side unchanged.
        /// </summary>
        [Fact]
        public void GoodDraggedInTheTopViewMovesByThePointersFloorDistance()
        {
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                string strOut = run.Run(false, null, LightEditorTests.Into3D.Concat(new[]
                {
                    "key 3", "frames 30", "js UIRoot/GoodsWebCanvas MH_ClickGoodsItem [\"res0004\"]", "frames 60", "mouse 520 300", "down 0", "up 0", "frames 30",
                    "js UIRoot/GoodsWebCanvas MH_ClickGoodsItem [\"res0005\"]", "frames 60", "mouse 760 360", "down 0", "up 0", "frames 30",
                    "down 0", "mouse 760 340", "mouse 760 320", "mouse 760 300", "frames 2", "dump", "up 0", "frames 10", "click UIRoot/Edit3DCanvas/m_SaveBtn", "frames 100"
                }).ToArray());

                float[][] places = Regex.Matches(run.SavedHouse(), @"name=""Furniture_\d"">\s*<owner>[^<]*</owner>\s*<PlaceType>0</PlaceType>\s*<Location>([^<]*)</Location>")
                    .Cast<Match>().Select(m => m.Groups[1].Value.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray()).ToArray();
                Assert.Equal(2, places.Length);
                Assert.Equal(places[0][2], places[1][2], 2);
                Assert.InRange(places[1][0] - places[0][0], 1.5f, 1.7f);
                // While dragged its floor distances show, 0.10 from its front side to the room's wall.
                Assert.Contains("3Dtext(Clone)  [TextMesh \"0.10\"]", strOut);
            }
        }

        /// <summary>A placed good picked by a click, then lifted by dragging its arrow up: the saved house holds it raised.</summary>
        [Fact]
        public void PickedGoodIsLiftedByItsArrow()
        {
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                run.Run(false, null, LightEditorTests.Into3D.Concat(new[]
                {
                    "js UIRoot/GoodsWebCanvas MH_ClickGoodsItem [\"res0004\"]", "frames 60", "mouse 600 380", "down 0", "up 0", "frames 30",
                    "down 0", "up 0", "frames 10",
                    "mouse 593 486", "frames 2", "down 0", "frames 2", "mouse 593 500", "frames 2", "mouse 593 520", "frames 2", "up 0", "frames 10",
                    "click UIRoot/Edit3DCanvas/m_SaveBtn", "frames 100"
                }).ToArray());

                Match location = Regex.Match(run.SavedHouse(), @"name=""Furniture_0"">\s*<owner>[^<]*</owner>\s*<PlaceType>0</PlaceType>\s*<Location>[^,]*,([^,]*),");
                Assert.True(location.Success);
                Assert.InRange(float.Parse(location.Groups[1].Value, CultureInfo.InvariantCulture), 0.5f, 1.5f);
            }
        }

        /// <summary>A placed good's right menu, its 移动 (move), then the move axis's X handle dragged right: the saved house holds it moved.</summary>
        [Fact]
        public void GoodIsMovedByTheAxisOfItsMoveEntry()
        {
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                run.Run(false, null, LightEditorTests.Into3D.Concat(new[]
                {
                    "key 3", "frames 30", "js UIRoot/GoodsWebCanvas MH_ClickGoodsItem [\"res0004\"]", "frames 60", "mouse 520 360", "down 0", "up 0", "frames 120",
                    "mouse 540 350", "down 1", "up 1", "click UIRoot/RightMenuCanvas/m_BaseMenu/RightMenuItem(Clone)#1", "frames 10",
                    "mouse 611 360", "frames 5", "down 0", "frames 5", "mouse 641 360", "frames 5", "mouse 671 360", "frames 5", "up 0", "frames 20",
                    "click UIRoot/Edit3DCanvas/m_SaveBtn", "frames 100"
                }).ToArray());

                Match location = Regex.Match(run.SavedHouse(), @"name=""Furniture_0"">\s*<owner>[^<]*</owner>\s*<PlaceType>0</PlaceType>\s*<Location>([^,]*),");
                Assert.True(location.Success);
                Assert.InRange(float.Parse(location.Groups[1].Value, CultureInfo.InvariantCulture), 0f, 1f);
            }
        }

        /// <summary>
        /// A good deleted with Delete while its move axis's X handle is held: the drag ends with it, so a second good
        /// given its move axis then stays where it was placed while the pointer only moves over the floor.
        /// </summary>
        [Fact]
        public void DragOfAGoodDeletedWhileHeldEndsWithIt()
        {
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                run.Run(false, null, LightEditorTests.Into3D.Concat(new[]
                {
                    "key 3", "frames 30", "js UIRoot/GoodsWebCanvas MH_ClickGoodsItem [\"res0004\"]", "frames 60", "mouse 520 360", "down 0", "up 0", "frames 120",
                    "js UIRoot/GoodsWebCanvas MH_ClickGoodsItem [\"res0005\"]", "frames 60", "mouse 760 300", "down 0", "up 0", "frames 120",
                    "mouse 540 350", "down 1", "up 1", "click UIRoot/RightMenuCanvas/m_BaseMenu/RightMenuItem(Clone)#1", "frames 10",
                    "mouse 611 360", "frames 5", "down 0", "frames 5", "mouse 641 360", "frames 5", "key Delete", "frames 5", "mouse 671 360", "frames 5", "up 0", "frames 20",
                    "mouse 780 290", "down 1", "up 1", "click UIRoot/RightMenuCanvas/m_BaseMenu/RightMenuItem(Clone)#1", "frames 10",
                    "mouse 700 250", "frames 5", "mouse 600 200", "frames 5", "mouse 500 150", "frames 5",
                    "click UIRoot/Edit3DCanvas/m_SaveBtn", "frames 100"
                }).ToArray());

                string strHouse = run.SavedHouse();
                Assert.DoesNotContain("name=\"Furniture_0\"", strHouse);
                Match location = Regex.Match(strHouse, @"name=""Furniture_1"">\s*<owner>[^<]*</owner>\s*<PlaceType>0</PlaceType>\s*<Location>([^,]*),");
                Assert.True(location.Success);
                Assert.InRange(float.Parse(location.Groups[1].Value, CultureInfo.InvariantCulture), 0f, 1f);
            }
        }
    }
}
