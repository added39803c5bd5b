/*
 * Drives the real player through PlayerRun against the shared Network fixture's server, typing
 * lines and checking what the player prints. Each run signs in first through Lines. Output is cut
 * at the echoed "> command" lines, so that a dump can be tied to the step it followed. Several
 * tests run the player more than once on the same PlayerRun, so the kept persistent folder carries
 * settings or autosaves from one run to the next. The recovery tests first build a house pack
 * inside the test process with SaveNewHouse, which completes the game's save coroutine
 * synchronously through Run.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.HUD;
using MinoLix.Impl;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Tests.Network;
using MinoLix.UIMgr;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MinoLix.Tests.Framework
{
    /// <summary>
    /// What a user does from the start (the player stand-in, typed lines): the start's own log,
    /// the HUD's console, the saved window size, crash recovery.
    /// </summary>
    [Collection("Network")]
    public class StartJobTests
    {
        /// <summary>
        /// The fixture is shared by the Network collection. Only its server port is used, and it is
        /// handed to each PlayerRun.
        /// </summary>
        private readonly NetworkFixture m_Fixture;

        public StartJobTests(NetworkFixture fixture)
        {
            m_Fixture = fixture;
        }

        /// <summary>
        /// Puts the login lines in front of the given lines, so every run starts from the desktop.
        /// </summary>
        private static string[] Lines(params string[] more)
        {
            return PlayerRun.Login.Concat(more).ToArray();
        }

        /// <summary>The lines the program logged as errors or exceptions.</summary>
        private static string[] Errors(string strOutput)
        {
            // Only the start of a line is tested, so a message that quotes these words further
            // along does not count. A trailing "\r" left by the split does not affect StartsWith.
            return strOutput.Split('\n').Where(l => l.StartsWith("Error:") || l.StartsWith("Exception:")).ToArray();
        }

        [Fact]
        public void StartLogsNoErrorAndTheHudAnswersATypedCommand()
        {
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                // The typed line goes into the HUD's command field, and the dump after five frames
                // shows the HUD's answer.
                string strOut = run.Run(false, null, Lines("type UIRoot/HUDCanvas/m_inputCommand Animates", "frames 5", "dump UIRoot/HUDCanvas"));

                Assert.Empty(Errors(strOut));
                Assert.Contains("m_txtMessages  [Text \"<color=black>没有动画组件</color>\"]", strOut);
            }
        }

        /// <summary>
        /// The settings window: low render quality hides only the model-shadow row and standard shows it again; the
        /// confirmed window opens again from the main bar with the mesh level's name in its tip; the resolution and
        /// low render quality are read back at the next start. Metres chosen while a plan is open relabel its walls at
        /// once, and millimetres again relabel them back.
        /// </summary>
        [Fact]
        public void ResolutionChosenOnTheDesktopIsAppliedAtTheNextStart()
        {
            // This string serves both as the typed command and as the separator that the output is
            // split on.
            const string strDump = "dump UIRoot/SettingViewCanvas";
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                string strOut = run.Run(false, null, Lines("click UIRoot/MainBarCanvas/m_btnSet", "frames 5",
                    "type UIRoot/SettingViewCanvas/m_Resolution 2", "click UIRoot/SettingViewCanvas/m_tglMesh",
                    "click UIRoot/SettingViewCanvas/m_tglLowRender", "frames 5", strDump,
                    "click UIRoot/SettingViewCanvas/m_tglNormalRender", "frames 5", strDump,
                    "click UIRoot/SettingViewCanvas/m_tglLowRender", "click UIRoot/SettingViewCanvas/m_btnCertain", "frames 30",
                    "click UIRoot/MainBarCanvas/m_btnSet", "frames 5", strDump));
                Assert.Empty(Errors(strOut));
                // With "\r" removed, the separator matches on either line ending. views[0] is
                // everything before the first dump, and each later piece starts with one dump's
                // output. Three dumps therefore give four pieces.
                string[] views = strOut.Replace("\r", "").Split(new[] { "> " + strDump + "\n" }, StringSplitOptions.None);
                Assert.Equal(4, views.Length);
                // views[1] follows the low-quality click: low is on and the shadow toggle is
                // absent.
                Assert.Contains("  m_tglLowRender  [Toggle on]", views[1]);
                Assert.DoesNotContain("m_tglModelShadows", views[1]);
                // views[2] follows the standard click: the toggle is back, nested under its row.
                Assert.Contains("  ModelShadowsRow\n    m_tglModelShadows  [Toggle", views[2]);
                // views[3] is the window reopened after confirming, with the mesh toggle that was
                // clicked in the first step.
                Assert.Contains("m_txtMeshLevelTip  [Text \"(已设置为标准模式,重启后应用)\"]", views[3]);

                // This second run reuses the persistent folder. The bare dump before login prints
                // the screen line, which shows the resolution confirmed in the first run.
                strOut = run.Run(false, null, new[] { "frames 5", "dump" }.Concat(Lines("click UIRoot/MainBarCanvas/m_btnSet", "frames 5", strDump)).ToArray());
                Assert.Contains("\nscreen 1440x900\n", strOut.Replace("\r", ""));
                // Only the last dump, the settings window reopened in this run, has to show the
                // saved low quality.
                string strView = strOut.Substring(strOut.LastIndexOf("> " + strDump, StringComparison.Ordinal));
                Assert.Contains("  m_tglLowRender  [Toggle on]", strView);
                Assert.DoesNotContain("m_tglModelShadows", strView);

                const string strWall = "dump SegmentDescribe(Clone)";
                // The third run draws one room with two corner clicks and leaves drawing with
                // Escape. It then confirms metres, and after that millimetres, dumping the wall
                // label after each change.
                strOut = run.Run(false, null, Lines("js UIRoot/DesignNavWebCanvas MH_CreateHouseModel []", "frames 60",
                    "type UIRoot/HouseInfoCanvas/m_CommunityNameInput Elm Court", "click UIRoot/HouseInfoCanvas/m_EnterBtn", "frames 10",
                    "click UIRoot/Draw2DCanvas/m_tglDrawRoom", "mouse 400 300", "down 0", "up 0", "mouse 600 450", "down 0", "up 0",
                    "frames 10", "key Escape", "frames 5", strWall,
                    "click UIRoot/MainBarCanvas/m_btnSet", "frames 5", "click UIRoot/SettingViewCanvas/m_tglMeter",
                    "click UIRoot/SettingViewCanvas/m_btnCertain", "frames 30", strWall,
                    "click UIRoot/MainBarCanvas/m_btnSet", "frames 5", "click UIRoot/SettingViewCanvas/m_tglMillimeter",
                    "click UIRoot/SettingViewCanvas/m_btnCertain", "frames 30", strWall));
                Assert.Empty(Errors(strOut));
                // The split works the same way as above: walls[1] is in millimetres, walls[2]
                // comes after the switch to metres, and walls[3] comes after the switch back.
                string[] walls = strOut.Replace("\r", "").Split(new[] { "> " + strWall + "\n" }, StringSplitOptions.None);
                Assert.Equal(4, walls.Length);
                // The room's first wall at the 1440x900 screen chosen above.
                Assert.Contains("[Text \"1728\"]", walls[1]);
                // The metre label is the millimetre length divided by 1000: 1728 becomes 1.728.
                Assert.Contains("[Text \"1.728\"]", walls[2]);
                Assert.Contains("[Text \"1728\"]", walls[3]);
            }
        }

        /// <summary>
        /// Uses the same corner clicks as the room above, but on a fresh persistent folder with no
        /// chosen resolution. The click at (400, 380) falls on the room's left edge, and the
        /// panel's length reads 1620, not 1728.
        /// </summary>
        [Fact]
        public void FirstClickOnAWallOpensItsPanel()
        {
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                string strOut = run.Run(false, null, Lines("js UIRoot/DesignNavWebCanvas MH_CreateHouseModel []", "frames 60",
                    "type UIRoot/HouseInfoCanvas/m_CommunityNameInput Elm Court", "click UIRoot/HouseInfoCanvas/m_EnterBtn", "frames 10",
                    "click UIRoot/Draw2DCanvas/m_tglDrawRoom", "mouse 400 300", "down 0", "up 0", "mouse 600 450", "down 0", "up 0",
                    "frames 10", "key Escape", "mouse 400 380", "frames 2", "down 0", "frames 2", "up 0", "frames 5",
                    "dump UIRoot/SidePanel2DCanvas"));

                Assert.Empty(Errors(strOut));
                Assert.Contains("Wall2DPanel", strOut);
                Assert.Contains("m_txtWallLength  [InputField \"1620\" not interactable]", strOut);
            }
        }

        /// <summary>From the desktop: a new house, one room drawn, then the 3D editor.</summary>
        private static readonly string[] IntoThe3DEditor =
        {
            "js UIRoot/DesignNavWebCanvas MH_CreateHouseModel []", "frames 60",
            "type UIRoot/HouseInfoCanvas/m_CommunityNameInput Elm Court", "click UIRoot/HouseInfoCanvas/m_EnterBtn", "frames 10",
            "click UIRoot/Draw2DCanvas/m_tglDrawRoom", "mouse 400 300", "down 0", "up 0", "mouse 600 450", "down 0", "up 0",
            "frames 10", "click UIRoot/Draw2DCanvas/m_FinishBtn", "frames 200"
        };

        /// <summary>
        /// The render panel opens with the first resolution on; Res_4 then Res_3 (clicked twice: it
        /// stays on) leaves level 3 alone on, and the roam task reaches the server at its size, its
        /// scene file seen from the roam camera (the render's axes are Unity's x, z, y; places in cm).
        /// </summary>
        [Fact]
        public void RenderFromTheRoamViewIsSentAsRoam()
        {
            // A suffix [i] clicks the toggle at zero-based index i in this group, so [3] and [2]
            // below are the fourth and third toggles.
            const string strTgls = "click UIRoot/SidePanel3DCanvas/m_RightBgPanel/SidePanelItem(Clone)/m_ContentPanel/RenderSettingPanel/m_resolutionTgls";
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                // The roam character is dumped before rendering, so that its camera pose is
                // printed and can be compared with the submitted scene.
                string strOut = run.Run(false, null, Lines(IntoThe3DEditor.Concat(new[] { "click UIRoot/Edit3DCanvas/m_HRayRender", "frames 100",
                    "dump UIRoot/SidePanel3DCanvas", strTgls + "[3]", strTgls + "[2]", strTgls + "[2]", "dump SystemManager/m_RoamCharacter",
                    "click UIRoot/RenderIn3DCanvas/m_RenderBtn", "frames 20", "js UIRoot/RenderPriceWebCanvas MH_ClickRender []", "frames 100" }).ToArray()));

                Assert.Contains("m_resolutionTgls[0]  [Toggle on]", strOut);
                // The price page's query carries level=3, the level left on by the toggle clicks.
                Assert.Contains("page=render_price_url&engine=Default&level=3&num=1", strOut);
                Assert.Contains("[StartRender] Roam", strOut);
                Assert.Contains("[RenderTaskPanelView] 渲染任务提交成功.", strOut);
                // The test process signs in itself to query the server's render list, and takes
                // the list's first entry as the task.
                LoginTests.SignIn("demo", "demo123", false);
                JObject task = (JObject)RenderTaskTests.List(Sington<URLconfig>.Instance().RenderPicListUrl)[0];
                Assert.Equal("3", (string)task["level"]);
                // Level 3 is checked as a 2560x1440 render inside the task's ext text.
                Assert.Contains("\"width\":2560,\"height\":1440,\"render_level\":3,", (string)task["ext"]);
                // Groups 1 to 3 capture the camera position and groups 4 to 6 capture its looking
                // direction, as printed by the dump.
                Match roam = Regex.Match(strOut, @"RoamCamera  \[Camera perspective fov [\d.]+ at \(([-\d.]+), ([-\d.]+), ([-\d.]+)\) looking \(([-\d.]+), ([-\d.]+), ([-\d.]+)\)");
                Assert.True(roam.Success, strOut);
                // The invariant culture keeps the parsing independent of the test machine's
                // decimal separator.
                float[] pose = Enumerable.Range(1, 6).Select(i => float.Parse(roam.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray();
                JToken camera;
                using (WebClient web = new WebClient())
                {
                    camera = JObject.Parse(web.DownloadString((string)task["file"]))["Scene"]["CameraInfo"];
                }
                // The position is converted from metres to centimetres, and y and z are swapped.
                // For example, a Unity position of (1.25, 1.6, -2) must arrive as X 125, Y -200
                // and Z 160, each within 1. The direction is only swapped, not scaled, within
                // 0.01.
                Assert.InRange((float)camera["CameraPos"]["X"], pose[0] * 100f - 1f, pose[0] * 100f + 1f);
                Assert.InRange((float)camera["CameraPos"]["Y"], pose[2] * 100f - 1f, pose[2] * 100f + 1f);
                Assert.InRange((float)camera["CameraPos"]["Z"], pose[1] * 100f - 1f, pose[1] * 100f + 1f);
                Assert.InRange((float)camera["CameraW"]["X"], pose[3] - 0.01f, pose[3] + 0.01f);
                Assert.InRange((float)camera["CameraW"]["Y"], pose[5] - 0.01f, pose[5] + 0.01f);
                Assert.InRange((float)camera["CameraW"]["Z"], pose[4] - 0.01f, pose[4] + 0.01f);
            }
        }

        [Fact]
        public void FloorTileEditorIsLeftCleanly()
        {
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                string strOut = run.Run(false, null, Lines(IntoThe3DEditor.Concat(new[] { "click UIRoot/Edit3DCanvas/m_FlootBtn", "frames 20",
                    "mouse 640 300", "frames 2", "down 0", "frames 2", "up 0", "frames 5", "click UIRoot/FloorToolEnterCanvas/m_EnterBtn",
                    "frames 30", "mouse 600 300", "frames 5", "dump UIRoot/Edit3DCanvas", "click UIRoot/FloorTileEditCanvas/m_BtnExit",
                    "frames 30", "mouse 620 320", "frames 30", "dump UIRoot/Edit3DCanvas" }).ToArray()));

                // The index of the exit click splits the output into the part inside the tile
                // editor and the part after leaving it.
                int nExit = strOut.IndexOf("> click UIRoot/FloorTileEditCanvas/m_BtnExit", StringComparison.Ordinal);
                Assert.True(nExit > 0, strOut);
                Assert.Contains("page=floor_tile_url", strOut.Substring(0, nExit));
                // While the tile editor is open, the dump has no Edit3DCanvas root line.
                Assert.DoesNotContain("\nEdit3DCanvas", strOut.Substring(0, nExit));
                // Once the editor is left, the later mouse moves log no errors and Edit3DCanvas is
                // back in the dump.
                Assert.Empty(Errors(strOut.Substring(nExit)));
                Assert.Contains("\nEdit3DCanvas", strOut.Substring(nExit));
            }
        }

        [Fact]
        public void KilledRunIsOfferedForRecoveryAndItsHouseReopens()
        {
            string strPack = Path.Combine(Path.GetTempPath(), "minolix-crash-" + Guid.NewGuid().ToString("N") + ".hpack");
            // The pack is written inside the test process, before any player starts.
            SaveNewHouse(strPack, "恢复测试");
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                // With bKill set, the player is killed after its lines, as a crash would end it.
                // strPack answers the file dialog, so LoadHome opens this pack.
                run.Run(true, strPack, Lines("type UIRoot/HUDCanvas/m_inputCommand LoadHome", "frames 120"));
                // The pack is deleted, so the reopened house can only come from the autosave
                // backup.
                File.Delete(strPack);
                // Single requires exactly one session folder, holding exactly one backup. The
                // folder's name is used below as both the session id and the house guid.
                DirectoryInfo crashed = new DirectoryInfo(Path.Combine(run.PersistentPath, "AutoSave")).GetDirectories().Single();
                string strBackup = crashed.GetFiles("backups_*.hpack").Single().FullName;

                // The second run first asks the page for the autosave list, then clicks Open with
                // that session's folder name and backup path.
                string strOut = run.Run(false, null, Lines("js UIRoot/AutoSaveWebCanvas MH_sendDataToMH []",
                    "js UIRoot/AutoSaveWebCanvas MH_ClickOpenBtn [\"" + crashed.Name + "\",\"" + strBackup + "\"]", "frames 120",
                    "type UIRoot/HUDCanvas/m_inputCommand isreplace", "frames 5", "dump UIRoot/Draw2DCanvas"));

                Assert.Contains("call editorClient_setAutoSaveData[[{\"id\":\"" + crashed.Name + "\"", strOut);
                Assert.Contains("Load House Name = 恢复测试", strOut);
                Assert.Contains("m_strInitHouseGuid " + crashed.Name, strOut);
                // Draw2DCanvas appears as a dump root, so the recovered house opens in the 2D
                // editor, which matches the 2D type that SaveNewHouse gave it.
                Assert.Contains("> dump UIRoot/Draw2DCanvas\nDraw2DCanvas\n", strOut.Replace("\r", ""));
            }
        }

        [Fact]
        public void QuitRunLeavesNoCrashLog()
        {
            string strPack = Path.Combine(Path.GetTempPath(), "minolix-quit-" + Guid.NewGuid().ToString("N") + ".hpack");
            SaveNewHouse(strPack, "退出测试");
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                // With bKill off, closing the input ends the player normally.
                run.Run(false, strPack, Lines("type UIRoot/HUDCanvas/m_inputCommand LoadHome", "frames 120"));
                File.Delete(strPack);

                DirectoryInfo session = new DirectoryInfo(Path.Combine(run.PersistentPath, "AutoSave")).GetDirectories().Single();
                // A normal end still leaves one backup in the session folder, but no file with
                // "crash" in its name.
                Assert.Single(session.GetFiles("backups_*.hpack"));
                Assert.Empty(session.GetFiles("*crash*"));
            }
        }

        [Fact]
        public void CtrlGGroupsTwoPlacedGoodsAndCtrlShiftGUngroupsThem()
        {
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                // Each good is placed from the goods page by clicking a floor point. The first
                // good is then clicked, the second is Ctrl-clicked, and Ctrl+G is pressed while
                // Ctrl is still held.
                string strOut = run.Run(false, null, Lines(IntoThe3DEditor.Concat(new[] { "key 3", "frames 30",
                    "js UIRoot/GoodsWebCanvas MH_ClickGoodsItem [\"res0005\"]", "frames 60", "mouse 520 360", "frames 2", "down 0", "up 0", "frames 120",
                    "js UIRoot/GoodsWebCanvas MH_ClickGoodsItem [\"res0005\"]", "frames 60", "mouse 760 360", "frames 2", "down 0", "up 0", "frames 120",
                    "mouse 520 360", "frames 2", "down 0", "up 0", "frames 10", "down LeftControl", "mouse 760 360", "frames 2", "down 0", "up 0",
                    "key G", "up LeftControl", "frames 5", "dump",
                    "down LeftControl", "down LeftShift", "key G", "up LeftShift", "up LeftControl", "frames 5", "dump" }).ToArray()));

                // The first Shift press marks where the ungroup starts, so the dumps before and
                // after it can be checked apart.
                int nUngroup = strOut.IndexOf("> down LeftShift", StringComparison.Ordinal);
                Assert.True(nUngroup > 0, strOut);
                // Before ungrouping, ObjectGroup_0 sits at the root with both furniture items as
                // its direct children. Deeper child lines between them are allowed.
                Assert.Matches(@"\nObjectGroup_0\n  Furniture_0\n(    .*\n)*  Furniture_1\n", strOut.Substring(0, nUngroup).Replace("\r", ""));
                string strAfter = strOut.Substring(nUngroup).Replace("\r", "");
                Assert.DoesNotContain("ObjectGroup_0", strAfter);
                // After ungrouping, the group is gone and both items are back at the root.
                Assert.Contains("\nFurniture_0\n", strAfter);
                Assert.Contains("\nFurniture_1\n", strAfter);
            }
        }

        /// <summary>
        /// A new 2D house named strName saved to strPack, as the program saves one.
        /// </summary>
        private static void SaveNewHouse(string strPack, string strName)
        {
            // Binds a HUDView with a fresh HUDModel only when none is bound, so calling this again
            // in the same process does not bind it twice.
            if (null == Sington<UIController>.Instance().GetModel<HUDView>())
            {
                Sington<UIController>.Instance().Bind<HUDView>("HUDCanvas", new HUDModel(), false);
            }
            House house = Sington<House>.Instance();
            // The House singleton is reset first. The name and type are then changed on a copy of
            // its info and set back.
            house.ForceCreateNew();
            HouseInfo info = house.GetHouseInfoCopy();
            info.m_strName = strName;
            info.m_eHouseType = HouseType.e_2DType;
            house.SetHouseInfo(info, false);
            bool bSaved = false;
            // SaveGamePure gives back a coroutine, which Run steps to its end. The listener's
            // callback records whether the save succeeded.
            Run(Sington<GameClient>.Instance().SaveGamePure(strPack, "", null, new CommonListener((data, ok) => bSaved = ok, null)));
            Assert.True(bSaved);
        }

        /// <summary>
        /// Steps a coroutine to completion on the calling thread. A yielded IEnumerator is run
        /// fully before the outer routine resumes, and any other yielded value is skipped, so waits
        /// finish at once. For example, an outer routine that yields an inner one, which in turn
        /// yields two nulls, finishes the inner one and then continues.
        /// </summary>
        private static void Run(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
                if (routine.Current is IEnumerator)
                {
                    Run((IEnumerator)routine.Current);
                }
            }
        }
    }
}
