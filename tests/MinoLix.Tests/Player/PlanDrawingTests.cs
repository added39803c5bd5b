using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MinoLix.Tests.Framework;
using MinoLix.Tests.Network;
using Xunit;

namespace MinoLix.Tests.Player
{
    /// <summary>
    /// Jobs of the 2D editor run from the start on typed input, on the scene data the checkout
    /// ships: login, a new house and its address picker, rooms drawn with the mouse, the measure and
    /// door tools, the plan's message boxes.
    /// </summary>
    [Collection("Network")]
    public class PlanDrawingTests
    {
        /// <summary>From the start into the 2D editor of a new house, as README tells.</summary>
        internal static readonly string[] IntoTheEditor =
        {
            "frames 120", "type UIRoot/LoginCanvas/NameFed demo", "type UIRoot/LoginCanvas/PwdFed demo123",
            "click UIRoot/LoginCanvas/LoginBtn", "frames 60", "js UIRoot/DesignNavWebCanvas MH_CreateHouseModel []", "frames 60",
            "type UIRoot/HouseInfoCanvas/m_CommunityNameInput Elm Court", "click UIRoot/HouseInfoCanvas/m_EnterBtn", "frames 10"
        };

        /// <summary>Room drawing on, then two rooms side by side, each by two clicks on opposite corners.</summary>
        private static readonly string[] TwoRooms =
        {
            "click UIRoot/Draw2DCanvas/m_tglDrawRoom",
            "mouse 400 300", "down 0", "up 0", "mouse 600 450", "down 0", "up 0",
            "mouse 600 300", "down 0", "up 0", "mouse 800 450", "down 0", "up 0", "frames 10"
        };

        private readonly NetworkFixture m_Fixture;

        public PlanDrawingTests(NetworkFixture fixture)
        {
            m_Fixture = fixture;
        }

        /// <summary>
        /// The labels follow the walls: the right room's right wall dragged 100 px (1.08 m at the
        /// editor's first scale) to the left, then the left room's left wall thickened to 240. In the
        /// wall panel each change is one undo step: undo takes back the thickness alone, redo puts it
        /// back, and a height of 2000 likewise.
        /// </summary>
        [Fact]
        public void TwoRoomsDrawnWithTheMouseGetLabelsThatFollowTheirWalls()
        {
            const string strWall = "UIRoot/SidePanel2DCanvas/m_RightBgPanel/SidePanelItem(Clone)/m_ContentPanel/Wall2DPanel/";
            const string strArea = "dump UIRoot/SidePanel2DCanvas/m_RightBgPanel/SidePanelItem(Clone)/m_ContentPanel/2DGlobalPanel/m_textArea";
            string[] pickLeftWall = { "key Escape", "mouse 400 375", "down 0", "up 0" };
            string strOutput = RunPlayer(m_Fixture, Lines(IntoTheEditor, TwoRooms, new[]
            {
                "dump", "key Escape", "mouse 800 375", "down 0", "mouse 750 375", "mouse 700 375", "up 0", "key Escape",
                "mouse 400 375", "down 0", "up 0",
                "type UIRoot/SidePanel2DCanvas/m_RightBgPanel/SidePanelItem(Clone)/m_ContentPanel/Wall2DPanel/m_txtWallThickness 240",
                "key Escape", "dump", "click UIRoot/Draw2DCanvas/m_UndoBtn"
            }, pickLeftWall, new[] { "dump " + strWall + "m_txtWallThickness", strArea, "key Escape", "click UIRoot/Draw2DCanvas/m_RecoverBtn" },
                pickLeftWall, new[] { "dump " + strWall + "m_txtWallThickness", strArea, "type " + strWall + "m_txtWallHeight 2000",
                "key Escape", "click UIRoot/Draw2DCanvas/m_UndoBtn" }, pickLeftWall, new[] { "dump " + strWall + "m_txtWallHeight",
                "key Escape", "click UIRoot/Draw2DCanvas/m_RecoverBtn" }, pickLeftWall, new[] { "dump " + strWall + "m_txtWallHeight" }));

            int nUndo = strOutput.IndexOf("> click UIRoot/Draw2DCanvas/m_UndoBtn", StringComparison.Ordinal);
            int nEdited = strOutput.LastIndexOf("> dump", nUndo, StringComparison.Ordinal);
            Assert.Equal(2, Regex.Matches(strOutput.Substring(0, nEdited), "Area  \\[Text \"3.06㎡\"\\]").Count);
            Assert.Contains("m_textArea  [Text \"6.12\"]", strOutput.Substring(0, nEdited));
            string strEdited = strOutput.Substring(nEdited, nUndo - nEdited);
            Assert.Equal(2, Regex.Matches(strEdited, "\\[Text \"1080\"\\]").Count);
            Assert.Contains("Area  [Text \"2.97㎡\"]", strEdited);
            Assert.Contains("Area  [Text \"1.44㎡\"]", strEdited);
            Assert.Contains("m_textArea  [Text \"4.41\"]", strEdited);

            // Undo gives back 120 with the dragged wall kept (4.50), redo 240; the height's undo
            // gives back 2200, its redo 2000.
            string strUndone = strOutput.Substring(nUndo);
            Assert.Equal(new[] { "120", "4.50", "240", "4.41" }, Regex.Matches(strUndone,
                "(?:m_txtWallThickness  \\[InputField|m_textArea  \\[Text) \"([\\d.]+)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray());
            Assert.Equal(new[] { "2200", "2000" }, Regex.Matches(strUndone, "m_txtWallHeight  \\[InputField \"(\\d+)\"\\]")
                .Cast<Match>().Select(m => m.Groups[1].Value).ToArray());
        }

        [Fact]
        public void ClearPlanKeepsTheRoomsOnNoAndClearsThemOnYes()
        {
            string strOutput = RunPlayer(m_Fixture, Lines(IntoTheEditor, TwoRooms, new[]
            {
                "click UIRoot/Draw2DCanvas/m_ClearBtn", "click UIRoot/MessageBoxCanvas/NoBtn", "dump UIRoot/SidePanel2DCanvas",
                "click UIRoot/Draw2DCanvas/m_ClearBtn", "click UIRoot/MessageBoxCanvas/YesBtn", "dump UIRoot/SidePanel2DCanvas"
            }));

            int nYes = strOutput.IndexOf("> click UIRoot/MessageBoxCanvas/YesBtn", StringComparison.Ordinal);
            Assert.True(nYes > 0, strOutput);
            Assert.Matches("m_textArea  \\[Text \"[1-9]", strOutput.Substring(0, nYes));
            Assert.Contains("m_textArea  [Text \"0.00\"]", strOutput.Substring(nYes));
        }

        [Fact]
        public void ZoomSliderTakesThePercentageTyped()
        {
            string strPanel = "UIRoot/SidePanel2DCanvas/m_RightBgPanel/SidePanelItem(Clone)/m_ContentPanel/2DGlobalPanel";
            string strOutput = RunPlayer(m_Fixture, Lines(IntoTheEditor, TwoRooms, new[] { "type " + strPanel + "/m_sliderScale 250", "dump " + strPanel }));

            Assert.Contains("m_sliderScale  [Slider 250 (10..1000)]", strOutput);
            Assert.Contains("m_textScale  [Text \"250 %\"]", strOutput);
        }

        /// <summary>
        /// A plan image imported through the file dialog (1 x 1 px, fitted into the render area as 500 x 500 px) shows its
        /// ruler from (440, 570) to (540, 570) with a handle on each end: the end is dragged 100 px right, the whole ruler
        /// by its start handle 70 px down, the end again 100 px right; 5000 mm typed over the 300 px ruler gives the
        /// floor's background scale in the saved house.
        /// </summary>
        [Fact]
        public void ImportedPlanIsScaledByItsDraggedRuler()
        {
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                run.Run(false, Path.Combine(ProjectLayout.Root, "stubs", "server", "data", "files", "img", "hm0001.png"), Lines(IntoTheEditor, new[]
                {
                    "click UIRoot/Draw2DCanvas/m_HouseModelPic", "frames 30", "type UIRoot/ImportImageCanvas/m_inputLength 5000",
                    "mouse 540 570", "down 0", "mouse 640 570", "up 0", "mouse 440 570", "down 0", "mouse 440 500", "up 0",
                    "mouse 640 500", "down 0", "mouse 740 500", "up 0", "click UIRoot/ImportImageCanvas/m_btnOK", "frames 30"
                }, TwoRooms, new[] { "click UIRoot/Draw2DCanvas/m_SaveBtn", "frames 100" }));

                // 300 screen px over 250 per image px, for 5 m.
                string strScale = Regex.Match(run.SavedHouse(), "<BgPixelPerMeter>([^<]*)<").Groups[1].Value;
                Assert.Equal(0.12f, float.Parse(strScale, System.Globalization.CultureInfo.InvariantCulture), 4);
            }
        }

        /// <summary>
        /// A wall drawn with its length typed as 800.5 on a system whose locale writes a decimal
        /// comma: the typed point is still the decimal point, so the wall is 801 mm long, not 8005.
        /// </summary>
        [Fact]
        public void TypedWallLengthKeepsItsDecimalPointUnderACommaLocale()
        {
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port) { Locale = "de_DE.UTF-8" })
            {
                string strOutput = run.Run(false, null, Lines(IntoTheEditor, new[]
                {
                    "click UIRoot/Draw2DCanvas/m_tglDrawWall", "mouse 500 300", "down 0", "up 0", "mouse 700 300",
                    "key Alpha8", "key Alpha0", "key Alpha0", "key Period", "key Alpha5", "key Return",
                    "down 1", "up 1", "down 1", "up 1", "frames 10", "dump SegmentDescribe(Clone)"
                }));

                Assert.Contains("Panel  [InputField \"\"]  [Text \"801\"]", strOutput);
            }
        }

        /// <summary>The measure tool's button clicked with the pointer left on the rooms: two clicked points give their distance.</summary>
        [Fact]
        public void MeasureToolGivesTheDistanceOfTwoClickedPoints()
        {
            string strOutput = RunPlayer(m_Fixture, Lines(IntoTheEditor, TwoRooms, new[]
            {
                "click UIRoot/Draw2DCanvas/m_MeasureBtn", "mouse 500 200", "down 0", "up 0", "mouse 500 500", "dump UIRoot/LengthLabelCanvas"
            }));

            Assert.Contains("LabelBackImg  [Text \"3241mm\"]", strOutput);
        }

        /// <summary>
        /// The room tool ended by right-clicks on an empty part of the plan, the door tool's button
        /// clicked plainly, then a click on a wall places a door in it.
        /// </summary>
        [Fact]
        public void DoorToolPlacesADoorOnTheClickedWall()
        {
            string strOutput = RunPlayer(m_Fixture, Lines(IntoTheEditor, TwoRooms, new[]
            {
                "mouse 1000 200", "down 1", "up 1", "down 1", "up 1", "click UIRoot/Draw2DCanvas/m_tglAddDoor", "mouse 500 300", "down 0", "up 0"
            }));

            Assert.Contains("Create Spawn! name : SingleDoor_0", strOutput);
        }

        /// <summary>
        /// Three doors on one 8.6 m wall, at 600, 450 and 900 px: the first one, picked, may widen
        /// only up to the nearer end of its near neighbour (2340 mm), so a typed 3000 is refused and
        /// 900 comes back; the far neighbour, placed last, does not set the limit.
        /// </summary>
        [Fact]
        public void DoorWidthIsLimitedByTheNearestOtherDoor()
        {
            const string strPanel = "UIRoot/SidePanel2DCanvas/m_RightBgPanel/SidePanelItem(Clone)/m_ContentPanel/WindoorPanel";
            string strOutput = RunPlayer(m_Fixture, Lines(IntoTheEditor, new[]
            {
                "click UIRoot/Draw2DCanvas/m_tglDrawRoom", "mouse 200 200", "down 0", "up 0", "mouse 1000 600", "down 0", "up 0", "frames 10",
                "mouse 1100 700", "down 1", "up 1", "down 1", "up 1",
                "click UIRoot/Draw2DCanvas/m_tglAddDoor", "mouse 600 200", "down 0", "up 0", "frames 5",
                "click UIRoot/Draw2DCanvas/m_tglAddDoor", "mouse 450 200", "down 0", "up 0", "frames 5",
                "click UIRoot/Draw2DCanvas/m_tglAddDoor", "mouse 900 200", "down 0", "up 0", "frames 5",
                "key Escape", "mouse 600 200", "down 0", "up 0", "frames 5",
                "type " + strPanel + "/m_txtWidth 3000", "frames 5", "dump " + strPanel + "/m_txtWidth"
            }));

            Assert.Contains("m_txtWidth  [InputField \"900\"]", strOutput);
        }

        /// <summary>
        /// Dimension lines set to divided, then hidden; a door added to the 8642 mm wall meanwhile;
        /// shown again, that wall's lines are divided at the door: two stretches of 3871.
        /// </summary>
        [Fact]
        public void DividedLinesShownAgainFollowADoorAddedWhileHidden()
        {
            string strOutput = RunPlayer(m_Fixture, Lines(IntoTheEditor, new[]
            {
                "click UIRoot/Draw2DCanvas/m_tglDrawRoom", "mouse 200 200", "down 0", "up 0", "mouse 1000 600", "down 0", "up 0", "frames 10",
                "mouse 1100 700", "down 1", "up 1", "down 1", "up 1",
                "click UIRoot/Draw2DCanvas/m_btnDivideWall", "frames 5", "click UIRoot/Draw2DCanvas/m_btnShowLine", "frames 5",
                "click UIRoot/Draw2DCanvas/m_tglAddDoor", "mouse 600 200", "down 0", "up 0", "frames 5",
                "key Escape", "click UIRoot/Draw2DCanvas/m_btnShowLine", "frames 5", "dump"
            }));

            Assert.Equal(2, Regex.Matches(strOutput, "Panel  \\[InputField \"\"\\]  \\[Text \"3871\"\\]  \\[Image").Count);
        }

        /// <summary>
        /// A wall opening placed in a 2200 mm wall and picked: 1000 mm high on a 500 mm base, it
        /// shows 700 mm up to the wall top and 500 mm down to the floor.
        /// </summary>
        [Fact]
        public void WallOpeningShowsItsGapsToTheWallTopAndFloor()
        {
            const string strPanel = "UIRoot/SidePanel2DCanvas/m_RightBgPanel/SidePanelItem(Clone)/m_ContentPanel/WallHolePanel";
            string strOutput = RunPlayer(m_Fixture, Lines(IntoTheEditor, new[]
            {
                "click UIRoot/Draw2DCanvas/m_tglDrawRoom", "mouse 200 200", "down 0", "up 0", "mouse 1000 600", "down 0", "up 0", "frames 10",
                "mouse 1100 700", "down 1", "up 1", "down 1", "up 1",
                "click UIRoot/Draw2DCanvas/m_tglAddWallOpening", "mouse 600 200", "down 0", "up 0", "frames 5",
                "key Escape", "mouse 600 200", "down 0", "up 0", "frames 5", "dump " + strPanel
            }));

            Assert.Contains("m_UpText  [Text \"700\"]", strOutput);
            Assert.Contains("m_DownText  [Text \"500\"]", strOutput);
        }

        /// <summary>The new house's dialog: a province picked by its index in the list fills the city list with its cities.</summary>
        [Fact]
        public void ProvincePickedFromItsListFillsTheCityList()
        {
            string strOutput = RunPlayer(m_Fixture, Lines(IntoTheEditor.Take(7).ToArray(), new[]
            {
                "type UIRoot/HouseInfoCanvas/m_ProvinceDropdown/m_dropDown 1", "frames 30", "dump UIRoot/HouseInfoCanvas/m_CityDropdown/m_dropDown"
            }));

            Assert.Contains("m_dropDown  [Dropdown 0 \"Capital City\" of 1]", strOutput);
        }

        private static string[] Lines(params string[][] parts)
        {
            var all = new System.Collections.Generic.List<string>();
            foreach (string[] part in parts)
            {
                all.AddRange(part);
            }
            return all.ToArray();
        }

        /// <summary>
        /// Runs UnityPlayer.exe (SystemManager) on a copy of the shipped data whose URLConfig points
        /// at the fixture's server, feeds it the lines and returns what it printed.
        /// </summary>
        internal static string RunPlayer(NetworkFixture fixture, params string[] lines)
        {
            string strRoot = Path.Combine(Path.GetTempPath(), "minolix-scene-" + Guid.NewGuid().ToString("N"));
            string strData = Path.Combine(strRoot, "data");
            foreach (string strFile in Directory.GetFiles(ProjectLayout.DataPath, "*", SearchOption.AllDirectories))
            {
                string strTo = Path.Combine(strData, strFile.Substring(ProjectLayout.DataPath.Length).TrimStart('/', '\\'));
                Directory.CreateDirectory(Path.GetDirectoryName(strTo));
                File.Copy(strFile, strTo);
            }
            string strUrls = Path.Combine(strData, "StreamingAssets", "Config", "URLConfig.ini");
            File.WriteAllText(strUrls, File.ReadAllText(strUrls).Replace("127.0.0.1:18480", "127.0.0.1:" + fixture.Server.Port));
            var info = new ProcessStartInfo("mono")
            {
                Arguments = string.Format("UnityPlayer.exe --data \"{0}\" --persistent \"{1}\"", strData, Path.Combine(strRoot, "persistent")),
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            try
            {
                using (Process player = Process.Start(info))
                {
                    var stderr = player.StandardError.ReadToEndAsync();
                    foreach (string strLine in lines)
                    {
                        player.StandardInput.WriteLine(strLine);
                    }
                    player.StandardInput.Close();
                    string strOutput = player.StandardOutput.ReadToEnd();
                    Assert.True(player.WaitForExit(120000), "the player did not end");
                    return strOutput + stderr.Result;
                }
            }
            finally
            {
                Directory.Delete(strRoot, true);
            }
        }
    }
}
