using System;
using System.Linq;
using System.Text.RegularExpressions;
using MinoLix.Tests.Network;
using Xunit;

namespace MinoLix.Tests.Player
{
    /// <summary>
    /// Jobs of the 3D view run from the start on typed input: a room drawn in 2D, then Finish, then
    /// the top view and a good dropped and picked in it, or a walk in the roam view.
    /// </summary>
    [Collection("Network")]
    public class View3DTests
    {
        private static readonly string[] RoomIn3D =
        {
            "click UIRoot/Draw2DCanvas/m_tglDrawRoom", "mouse 400 300", "down 0", "up 0", "mouse 600 450", "down 0", "up 0",
            "frames 10", "click UIRoot/Draw2DCanvas/m_FinishBtn", "frames 120"
        };

        private readonly NetworkFixture m_Fixture;

        public View3DTests(NetworkFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void TopViewLooksDownAndARightClickPicksThePlacedGood()
        {
            string strOutput = PlanDrawingTests.RunPlayer(m_Fixture, PlanDrawingTests.IntoTheEditor.Concat(RoomIn3D).Concat(new[]
            {
                "key 3", "frames 30", "dump SystemManager",
                "js UIRoot/GoodsWebCanvas MH_ClickGoodsItem [\"res0001\"]", "frames 60",
                "mouse 640 360", "frames 2", "down 0", "up 0", "frames 120", "down 1", "up 1", "frames 10", "dump UIRoot/RightMenuCanvas"
            }).ToArray());

            Assert.Matches(@"m_TopViewCamera  \[Camera orthographic size [\d.]+ at \([-\d.]+, 20\.00, [-\d.]+\) looking \(0\.00, -1\.00, 0\.00\)\]", strOutput);
            string strMenu = strOutput.Substring(strOutput.IndexOf("> dump UIRoot/RightMenuCanvas", StringComparison.Ordinal));
            Assert.Contains("m_txtTitle  [Text \"家具\"]", strMenu);
        }

        /// <summary>
        /// A good's X-mirrored copy (its right menu's 复制, then X轴镜像) is picked once the original is deleted, and the
        /// goods panel's length button lengthens it by 10 mm, as it does an unmirrored good.
        /// </summary>
        [Fact]
        public void TheLengthButtonLengthensAMirroredGood()
        {
            string strOutput = PlanDrawingTests.RunPlayer(m_Fixture, PlanDrawingTests.IntoTheEditor.Concat(RoomIn3D).Concat(new[]
            {
                "key 3", "frames 30", "js UIRoot/GoodsWebCanvas MH_ClickGoodsItem [\"res0001\"]", "frames 60",
                "mouse 640 360", "frames 2", "down 0", "up 0", "frames 120", "down 1", "frames 2", "up 1", "frames 10",
                "click UIRoot/RightMenuCanvas/m_BaseMenu/RightMenuItem(Clone)#3", "frames 10",
                "click UIRoot/RightMenuCanvas/m_BaseMenu/RightMenuItem(Clone)/Attach/RightMenuContent(Clone)/RightMenuItem(Clone)#2", "frames 30",
                // Away from the copy's move handles a right-click takes the original, and its menu's 删除 deletes it.
                "mouse 540 440", "frames 2", "down 1", "frames 2", "up 1", "frames 10",
                "click UIRoot/RightMenuCanvas/m_BaseMenu/RightMenuItem(Clone)#4", "frames 10",
                "mouse 540 440", "frames 2", "down 0", "up 0", "frames 30", "down 0", "up 0", "frames 10",
                "dump GoodsContextPanel/m_txtName", "click GoodsContextPanel/m_LengthUpBtn", "frames 5", "dump GoodsContextPanel/m_txtLength"
            }).ToArray());

            Assert.Contains("m_txtName  [Text \"Furniture_1\"]", strOutput);
            // The sofa is 1.9 m long.
            Assert.Contains("m_txtLength  [InputField \"1910\"]", strOutput);
        }

        /// <summary>
        /// The mouse wheel zooms: turned forward in the overlook view the camera comes nearer; turned
        /// back in the top view (which starts at its closest on one room) its size grows.
        /// </summary>
        [Fact]
        public void WheelZoomsTheOverlookAndTopViews()
        {
            string strOutput = PlanDrawingTests.RunPlayer(m_Fixture, PlanDrawingTests.IntoTheEditor.Concat(RoomIn3D).Concat(new[]
            {
                "key 2", "frames 30", "dump SystemManager/m_OverlookCamera", "scroll 0.1", "dump SystemManager/m_OverlookCamera",
                "key 3", "frames 30", "dump SystemManager/m_TopViewCamera", "scroll -0.1", "dump SystemManager/m_TopViewCamera"
            }).ToArray());

            float[] heights = Numbers(strOutput, @"m_OverlookCamera  \[Camera perspective fov [\d.]+ at \([-\d.]+, ([-\d.]+),");
            float[] sizes = Numbers(strOutput, @"m_TopViewCamera  \[Camera orthographic size ([\d.]+)");
            Assert.Equal(2, heights.Length);
            Assert.True(heights[1] < heights[0], strOutput);
            Assert.Equal(2, sizes.Length);
            Assert.True(sizes[1] > sizes[0], strOutput);
        }

        private static float[] Numbers(string strOutput, string strPattern)
        {
            return Regex.Matches(strOutput, strPattern).Cast<Match>().Select(m => float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        }

        [Fact]
        public void AfterAButtonKeyOneRoamsAndTheWalkerStaysOnTheFloorUntilAWall()
        {
            string strOutput = PlanDrawingTests.RunPlayer(m_Fixture, PlanDrawingTests.IntoTheEditor.Concat(RoomIn3D).Concat(new[]
            {
                // The mini map's top-view button takes the click and the selection; key 1 still switches to roaming.
                "click UIRoot/SidePanel3DCanvas/m_RightBgPanel/SidePanelItem(Clone)/m_ContentPanel/MiniMapPanel/m_TopViewBtn", "frames 30",
                "key 1", "frames 30", "dump SystemManager/m_RoamCharacter",
                "down W", "frames 20", "up W", "dump SystemManager/m_RoamCharacter",
                "down W", "frames 300", "up W", "dump SystemManager/m_RoamCharacter",
                "down W", "frames 60", "up W", "dump SystemManager/m_RoamCharacter"
            }).ToArray());

            var places = Regex.Matches(strOutput, @"RoamCamera  \[Camera perspective fov [\d.]+ at \(([-\d.]+), ([-\d.]+), ([-\d.]+)\)").Cast<Match>()
                .Select(m => new[] { float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), float.Parse(m.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture), float.Parse(m.Groups[3].Value, System.Globalization.CultureInfo.InvariantCulture) }).ToList();
            Assert.Equal(4, places.Count);
            Assert.NotEqual(places[0][0], places[1][0]);
            Assert.Equal(places[1][1], places[3][1]);
            Assert.Equal(places[2], places[3]);
        }
    }
}
