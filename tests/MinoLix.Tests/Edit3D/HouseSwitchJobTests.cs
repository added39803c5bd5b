using System;
using System.Linq;
using System.Text.RegularExpressions;
using MinoLix.Tests.Framework;
using MinoLix.Tests.Network;
using Xunit;

namespace MinoLix.Tests.Edit3D
{
    /// <summary>
    /// The house model's jobs from the start on typed input: a plan drawn in 2D switches to 3D
    /// and back, a wall keeps its thickness through a flip and its undo, and a blueprint opens
    /// after one that holds goods. The mouse goes onto
    /// the tool column (SceneData.ini, m_ToolBG) before a button of the 2D editor is clicked, as
    /// a user's pointer would be on the button.
    /// </summary>
    [Collection("Network")]
    public class HouseSwitchJobTests
    {
        private static readonly string[] TwoRooms =
        {
            "js UIRoot/DesignNavWebCanvas MH_CreateHouseModel []", "frames 60",
            "type UIRoot/HouseInfoCanvas/m_CommunityNameInput Elm Court", "click UIRoot/HouseInfoCanvas/m_EnterBtn", "frames 10",
            "click UIRoot/Draw2DCanvas/m_tglDrawRoom", "mouse 400 300", "down 0", "up 0", "mouse 600 450", "down 0", "up 0",
            "mouse 600 300", "down 0", "up 0", "mouse 800 450", "down 0", "up 0", "frames 10"
        };

        private const string c_strThickness = "dump UIRoot/SidePanel2DCanvas/m_RightBgPanel/SidePanelItem(Clone)/m_ContentPanel/Wall2DPanel/m_txtWallThickness";

        private readonly NetworkFixture m_Fixture;

        public HouseSwitchJobTests(NetworkFixture fixture)
        {
            m_Fixture = fixture;
        }

        private static string[] Errors(string strOutput)
        {
            return strOutput.Split('\n').Where(l => l.StartsWith("Error:") || l.StartsWith("Exception:")).ToArray();
        }

        /// <summary>The output from the line strFrom (echoed as "> strFrom") to the next dump's end.</summary>
        private static string After(string strOutput, string strFrom)
        {
            int nAt = strOutput.IndexOf("> " + strFrom, StringComparison.Ordinal);
            Assert.True(nAt >= 0, strFrom);
            int nEnd = strOutput.IndexOf("\n> ", strOutput.IndexOf("\n> dump", nAt, StringComparison.Ordinal) + 1, StringComparison.Ordinal);
            return strOutput.Substring(nAt, (nEnd < 0 ? strOutput.Length : nEnd) - nAt);
        }

        [Fact]
        public void TwoRoomsGoTo3DWithPickableWallsAndBackAndAThirdRoomFollows()
        {
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                string strOut = run.Run(false, null, PlayerRun.Login.Concat(TwoRooms).Concat(new[]
                {
                    "click UIRoot/Draw2DCanvas/m_FinishBtn", "frames 200", "dump HouseBsp",
                    "click UIRoot/Edit3DCanvas/m_WallFaceToolBtn", "frames 20", "mouse 640 650", "frames 2", "down 1", "up 1",
                    "frames 5", "dump UIRoot/RightMenuCanvas", "click UIRoot/WallFaceToolEnterCanvas/m_ExitBtn", "frames 20",
                    "click UIRoot/Edit3DCanvas/m_2DDraw", "frames 100", "dump",
                    "click UIRoot/Draw2DCanvas/m_tglDrawRoom", "mouse 300 150", "down 0", "up 0",
                    "mouse 450 250", "down 0", "up 0", "frames 10",
                    "click UIRoot/Draw2DCanvas/m_FinishBtn", "frames 200", "dump HouseBsp"
                }).ToArray());

                Assert.Empty(Errors(strOut));
                string str3D = After(strOut, "click UIRoot/Draw2DCanvas/m_FinishBtn");
                Assert.Equal(2, Regex.Matches(str3D, "\n  floor_add").Count);
                Assert.Equal(2, Regex.Matches(str3D, "\n  ceiling_add").Count);
                Assert.Contains("m_txtTitle  [Text \"墙面\"]", After(strOut, "click UIRoot/Edit3DCanvas/m_WallFaceToolBtn"));
                Assert.Equal(2, Regex.Matches(After(strOut, "click UIRoot/Edit3DCanvas/m_2DDraw"), "\n  Area  \\[Text \"3.06㎡\"\\]").Count);
                string strThird = strOut.Substring(strOut.LastIndexOf("> click UIRoot/Draw2DCanvas/m_FinishBtn", StringComparison.Ordinal));
                Assert.Equal(3, Regex.Matches(strThird, "\n  floor_add").Count);
                Assert.Equal(3, Regex.Matches(strThird, "\n  ceiling_add").Count);
            }
        }

        /// <summary>
        /// A blueprint with two goods, home without saving, then another blueprint: the second
        /// opens with its own good only (the first's goods went with their house).
        /// </summary>
        [Fact]
        public void ABlueprintOpensAfterOneWithGoodsWithItsOwnGoodsOnly()
        {
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                string strOut = run.Run(false, null, PlayerRun.Login.Concat(new[]
                {
                    "js UIRoot/DesignNavWebCanvas MH_OpenBluePrint [\"bp0001\"]", "frames 200", "click UIRoot/MainBarCanvas/m_btnHome",
                    "frames 20", "click UIRoot/MessageBoxCanvas/NoBtn", "frames 60",
                    "js UIRoot/DesignNavWebCanvas MH_OpenBluePrint [\"bp0002\"]", "frames 200", "dump"
                }).ToArray());

                Assert.Empty(Errors(strOut));
                string strSecond = After(strOut, "js UIRoot/DesignNavWebCanvas MH_OpenBluePrint [\"bp0002\"]");
                Assert.Contains("\n  res0006(Clone)", strSecond);
                Assert.DoesNotContain("res0001(Clone)", strSecond);
                Assert.DoesNotContain("res0004(Clone)", strSecond);
                Assert.Contains("\n  floor_add", strSecond);
            }
        }

        [Fact]
        public void FlipMovesAThickenedWallAndItsUndoKeepsTheThickness()
        {
            string[] pickLeftWall = { "mouse 400 380", "frames 2", "down 0", "frames 2", "up 0", "frames 5", c_strThickness };
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                string strOut = run.Run(false, null, PlayerRun.Login.Concat(TwoRooms).Concat(new[] { "key Escape" }).Concat(pickLeftWall).Concat(new[]
                {
                    "type UIRoot/SidePanel2DCanvas/m_RightBgPanel/SidePanelItem(Clone)/m_ContentPanel/Wall2DPanel/m_txtWallThickness 240",
                    "frames 5", "click UIRoot/Draw2DCanvas/m_btnHouseModelHorizontal", "frames 10"
                }).Concat(pickLeftWall).Concat(new[] { "click UIRoot/Draw2DCanvas/m_UndoBtn", "frames 10" })
                    .Concat(pickLeftWall).ToArray());

                Assert.Empty(Errors(strOut));
                string[] thickness = Regex.Matches(strOut, "m_txtWallThickness  \\[InputField \"(\\d+)\"\\]").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
                // The left wall as drawn, the right wall's mirror image there after the flip, the
                // thickened wall back in its place after the undo.
                Assert.Equal(new[] { "120", "120", "240" }, thickness);
            }
        }
    }
}
