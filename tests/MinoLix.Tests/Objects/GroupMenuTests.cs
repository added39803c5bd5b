using System;
using System.Linq;
using MinoLix.Tests.Network;
using MinoLix.Tests.Player;
using Xunit;

namespace MinoLix.Tests.Objects
{
    /// <summary>
    /// Grouping from the right menu, from the start on typed input: two goods placed in the top
    /// view and Ctrl+clicked, a right-click on one opens the multi-selection menu, its 打组 makes
    /// one group of both; a right-click on the group opens the group's menu, its 解组 frees them.
    /// </summary>
    [Collection("Network")]
    public class GroupMenuTests
    {
        /// <summary>A right-click on the right good, then the menu's fourth entry clicked.</summary>
        private static readonly string[] RightClickAndFourthEntry =
        {
            "mouse 760 360", "frames 2", "down 1", "frames 2", "up 1", "frames 5", "dump UIRoot/RightMenuCanvas",
            "click UIRoot/RightMenuCanvas/m_BaseMenu/RightMenuItem(Clone)#4", "frames 10", "dump"
        };

        private readonly NetworkFixture m_Fixture;

        public GroupMenuTests(NetworkFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void TwoSelectedGoodsGroupAndUngroupFromTheRightMenu()
        {
            string strOut = PlanDrawingTests.RunPlayer(m_Fixture, PlanDrawingTests.IntoTheEditor.Concat(new[]
            {
                "click UIRoot/Draw2DCanvas/m_tglDrawRoom", "mouse 400 300", "down 0", "up 0", "mouse 600 450", "down 0", "up 0",
                "frames 10", "click UIRoot/Draw2DCanvas/m_FinishBtn", "frames 200", "key 3", "frames 30",
                "js UIRoot/GoodsWebCanvas MH_ClickGoodsItem [\"res0005\"]", "frames 60", "mouse 520 360", "frames 2", "down 0", "up 0", "frames 120",
                "js UIRoot/GoodsWebCanvas MH_ClickGoodsItem [\"res0005\"]", "frames 60", "mouse 760 360", "frames 2", "down 0", "up 0", "frames 120",
                "mouse 520 360", "frames 2", "down 0", "up 0", "frames 10", "down LeftControl", "mouse 760 360", "frames 2", "down 0", "up 0",
                "up LeftControl", "frames 5"
            }).Concat(RightClickAndFourthEntry).Concat(RightClickAndFourthEntry).ToArray()).Replace("\r", "");

            string[] runs = strOut.Split(new[] { "> dump UIRoot/RightMenuCanvas\n" }, StringSplitOptions.None);
            Assert.Equal(3, runs.Length);
            Assert.Contains("RightMenuItem(Clone)  [Text \"打组\"]", runs[1]);
            Assert.Contains("m_txtTitle  [Text \"多选菜单\"]", runs[1]);
            Assert.Matches(@"\nObjectGroup_0\n  Furniture_0\n(    .*\n)*  Furniture_1\n", runs[1]);
            Assert.Contains("m_txtTitle  [Text \"打组菜单\"]", runs[2]);
            Assert.Contains("\nFurniture_0\n", runs[2]);
            Assert.Contains("\nFurniture_1\n", runs[2]);
            Assert.DoesNotContain("\nObjectGroup_0\n", runs[2]);
            Assert.Empty(strOut.Split('\n').Where(l => l.StartsWith("Error:") || l.StartsWith("Exception:")));
        }
    }
}
