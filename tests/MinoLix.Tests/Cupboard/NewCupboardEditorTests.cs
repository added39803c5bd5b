using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using MinoLix.Tests.Framework;
using MinoLix.Tests.Lights;
using MinoLix.Tests.Network;
using Xunit;

namespace MinoLix.Tests.Cupboard
{
    /// <summary>
    /// The new cabinet editor from the start on typed input: the cupboard page's define-your-own
    /// button opens it, an upload with no parts selected is refused, its category tree and goods
    /// list come from the server, a search lists the matching goods page by page (a search
    /// with no match says so), and a listed part dragged into the room is placed there.
    /// </summary>
    [Collection("Network")]
    public class NewCupboardEditorTests
    {
        private const string Tree = "UIRoot/NewCupnboardCanvas/CategoryRoot/CategoryItemBtn(Clone)";
        private const string Sub = "/CatSubPanel(Clone)/CategoryItemBtn(Clone)";

        private readonly NetworkFixture m_Fixture;

        public NewCupboardEditorTests(NetworkFixture fixture)
        {
            m_Fixture = fixture;
        }

        private static int ListedGoods(string strDump)
        {
            return Regex.Matches(strDump, @"GoodsListBtn\[\d+\]  \[Image").Count;
        }

        /// <summary>The distances the active measure labels show, in the order the dump lists them.</summary>
        private static decimal[] Distances(string strDump)
        {
            return Regex.Matches(strDump, @"SegmentDescribe\(Clone\)\s+Panel\s+InputField[^\n]*\s+m_TextComponent[^\n]*\s+Placeholder  \[Text ""([\d.]+)""\]")
                .Cast<Match>().Select(m => decimal.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)).ToArray();
        }

        [Fact]
        public void ListsSearchAndAPartPlacedInTheRoom()
        {
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                string strOut = run.Run(false, null, LightEditorTests.Into3D.Concat(new[]
                {
                    "click UIRoot/Edit3DCanvas/m_AmbryBtn", "frames 60",
                    "js UIRoot/CupLeftPanel MH_ClickSelfDefineBtn []", "frames 100",
                    "click UIRoot/NewCupnboardCanvas/m_UploadBtn", "frames 5", "dump UIRoot/HUDCanvas/m_txtMessages",
                    "click " + Tree, "click " + Tree + Sub, "click " + Tree + Sub + Sub, "frames 60",
                    "dump UIRoot/NewCupnboardCanvas", "# sofas",
                    "type UIRoot/NewCupnboardCanvas/m_SearchText a", "click UIRoot/NewCupnboardCanvas/SearchBtn", "frames 60",
                    "dump UIRoot/NewCupnboardCanvas", "# search",
                    "click UIRoot/NewCupnboardCanvas/GoodsListBtn[0]", "frames 60",
                    "mouse 560 360", "down 0", "up 0", "frames 30"
                }).ToArray());

                Assert.Contains("请按住CTRL键选择两个及以上数量橱柜部件", strOut);
                string strSofas = strOut.Substring(0, strOut.IndexOf("> # sofas"));
                Assert.Contains("[Text \"Sofas\"]", strSofas);
                Assert.Equal(3, ListedGoods(strSofas.Substring(strSofas.LastIndexOf("> dump"))));
                string strSearch = strOut.Substring(strOut.IndexOf("> # sofas"), strOut.IndexOf("> # search") - strOut.IndexOf("> # sofas"));
                Assert.Equal(12, ListedGoods(strSearch));
                Assert.Contains("Create Spawn! name : CupboardItem_0", strOut);
            }
        }

        [Fact]
        public void SearchedCabinetsArePagedAndAMissIsTold()
        {
            int nStart;
            lock (m_Fixture.Server.Requests)
            {
                nStart = m_Fixture.Server.Requests.Count;
            }
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                string strOut = run.Run(false, null, LightEditorTests.Into3D.Concat(new[]
                {
                    "click UIRoot/Edit3DCanvas/m_AmbryBtn", "frames 60",
                    "js UIRoot/CupLeftPanel MH_ClickSelfDefineBtn []", "frames 100",
                    "type UIRoot/NewCupnboardCanvas/m_SearchText cabinet", "click UIRoot/NewCupnboardCanvas/SearchBtn", "frames 60",
                    "dump UIRoot/NewCupnboardCanvas", "click UIRoot/NewCupnboardCanvas/PageDnBtn", "frames 60",
                    "click UIRoot/NewCupnboardCanvas/PageDnBtn", "frames 60", "# past the last page",
                    "type UIRoot/NewCupnboardCanvas/m_SearchText zzz", "click UIRoot/NewCupnboardCanvas/SearchBtn", "frames 60",
                    "dump UIRoot/NewCupnboardCanvas"
                }).ToArray());

                // Thirteen cabinets fill the grid's twelve buttons and make two page buttons; page 2
                // lists the thirteenth (its image is fetched). A click past the last page asks for nothing.
                string strFirst = strOut.Substring(0, strOut.IndexOf("> # past"));
                Assert.Equal(12, ListedGoods(strFirst));
                Assert.Contains("PageBtnList[1]  [Button]  [Text \"2\"]", strFirst);
                Assert.Contains("m_ResponseMsg(Clone)  [Text \"暂无数据\"]", strOut.Substring(strOut.IndexOf("> # past")));
                lock (m_Fixture.Server.Requests)
                {
                    System.Collections.Generic.List<string> lstRun = m_Fixture.Server.Requests.Skip(nStart).ToList();
                    Assert.Equal(3, lstRun.Count(r => r.Contains("/goods/list")));
                    Assert.Contains(lstRun, r => r.Contains("/img/res0020.png"));
                }
            }
        }

        /// <summary>
        /// A base cabinet placed, moved along its X axis by a drag of the axis handle, and the
        /// editor's undo pressed: the cabinet stays, back where it was placed (a right-click there
        /// finds it, and none where the drag took it).
        /// </summary>
        [Fact]
        public void UndoMovesADraggedCabinetBack()
        {
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                string strOut = run.Run(false, null, LightEditorTests.Into3D.Concat(new[]
                {
                    "click UIRoot/Edit3DCanvas/m_AmbryBtn", "frames 60",
                    "js UIRoot/CupLeftPanel MH_ClickSelfDefineBtn []", "frames 100",
                    "type UIRoot/NewCupnboardCanvas/m_SearchText base cabinet 60", "click UIRoot/NewCupnboardCanvas/SearchBtn", "frames 60",
                    "click UIRoot/NewCupnboardCanvas/GoodsListBtn[0]", "frames 60", "mouse 450 360", "down 0", "up 0", "frames 30",
                    "mouse 437 347", "down 1", "up 1", "frames 5", "click UIRoot/RightMenuCanvas/m_BaseMenu/RightMenuItem(Clone)", "frames 10",
                    "mouse 590 360", "frames 6", "down 0", "frames 3", "mouse 620 360", "frames 3", "mouse 650 360", "frames 3", "up 0", "frames 10",
                    "click UIRoot/NewCupnboardCanvas/m_BtnRevocation", "frames 10", "# undone",
                    "mouse 437 347", "down 1", "up 1", "frames 5", "dump UIRoot/RightMenuCanvas/m_txtTitle", "# at the start",
                    "mouse 640 347", "down 1", "up 1", "frames 5", "dump UIRoot/RightMenuCanvas/m_txtTitle"
                }).ToArray());

                int nUndone = strOut.IndexOf("> # undone");
                int nStart = strOut.IndexOf("> # at the start");
                Assert.Contains("m_txtTitle  [Text \"橱柜\"]", strOut.Substring(nUndone, nStart - nUndone));
                Assert.Contains("no active object at UIRoot/RightMenuCanvas", strOut.Substring(nStart));
            }
        }

        /// <summary>
        /// A wall cabinet and a base cabinet, each with its door, placed in the designer, selected
        /// with Ctrl and uploaded; at the next start the cabinet page's choice of the guid the server
        /// kept places the cabinet with both parts as one undoable step, and a good's guid places the
        /// good alone. One click shows the measure lines: the lone part picked draws none, the wall
        /// cabinet picked shows its distances, and 0.5 typed into the first moves it along its wall
        /// (empty text and -1 are refused). The wall cabinet raised 0.3 above the floor and stepped
        /// up once stands 0.31 above it.
        /// </summary>
        [Fact]
        public void TwoPartsUploadedAsACabinetArePlacedBackFromTheCabinetPage()
        {
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                string strOut = run.Run(false, null, LightEditorTests.Into3D.Concat(new[]
                {
                    "click UIRoot/Edit3DCanvas/m_AmbryBtn", "frames 60",
                    "js UIRoot/CupLeftPanel MH_ClickSelfDefineBtn []", "frames 100",
                    "type UIRoot/NewCupnboardCanvas/m_SearchText wall cabinet 60", "click UIRoot/NewCupnboardCanvas/SearchBtn", "frames 60",
                    "click UIRoot/NewCupnboardCanvas/GoodsListBtn[0]", "frames 60", "mouse 505 500", "down 0", "up 0", "frames 30",
                    "type UIRoot/NewCupnboardCanvas/m_SearchText door", "click UIRoot/NewCupnboardCanvas/SearchBtn", "frames 60",
                    "click UIRoot/NewCupnboardCanvas/GoodsListBtn[0]", "frames 60", "mouse 505 540", "down 0", "up 0", "frames 30",
                    "mouse 505 500", "down 0", "up 0", "frames 5",
                    "down LeftControl", "mouse 505 600", "down 0", "up 0", "frames 5", "up LeftControl",
                    "click UIRoot/NewCupnboardCanvas/m_UploadBtn", "frames 30", "click UIRoot/CupboardUploadCanvas/m_BtnOk", "frames 60",
                    "type UIRoot/NewCupnboardCanvas/m_SearchText base cabinet 60", "click UIRoot/NewCupnboardCanvas/SearchBtn", "frames 60",
                    "click UIRoot/NewCupnboardCanvas/GoodsListBtn[0]", "frames 60", "mouse 450 360", "down 0", "up 0", "frames 30",
                    "type UIRoot/NewCupnboardCanvas/m_SearchText door", "click UIRoot/NewCupnboardCanvas/SearchBtn", "frames 60",
                    "click UIRoot/NewCupnboardCanvas/GoodsListBtn[0]", "frames 60", "mouse 429 369", "down 0", "up 0", "frames 30",
                    "mouse 437 347", "down 0", "up 0", "frames 5",
                    "down LeftControl", "mouse 420 396", "down 0", "up 0", "frames 5", "up LeftControl",
                    "click UIRoot/NewCupnboardCanvas/m_UploadBtn", "frames 30",
                    "click UIRoot/CupboardUploadCanvas/m_BtnOk", "frames 60", "dump UIRoot/HUDCanvas/m_txtMessages"
                }).ToArray());

                Assert.Contains("[Text \"<color=black>橱柜上传成功</color>\"]", strOut);
                // The cabinet the server kept: the base cabinet (res0011) holding its door (res0008).
                JArray groups = JArray.Parse(File.ReadAllText(Path.Combine(m_Fixture.Server.StatePath, "groups.json")));
                JObject kept = (JObject)groups.Last;
                JObject ext = JObject.Parse((string)kept["ext"]);
                Assert.Equal("res0011", (string)ext["MainGUID"]);
                Assert.Equal("res0008", (string)Assert.Single(ext["list"])["m_GUID"]);
                string strGuid = (string)kept["guid"];
                string strWall = (string)groups.Last(g => (string)JObject.Parse((string)g["ext"])["MainGUID"] == "res0019")["guid"];

                strOut = run.Run(false, null, LightEditorTests.Into3D.Concat(new[]
                {
                    "click UIRoot/Edit3DCanvas/m_AmbryBtn", "frames 60",
                    "js UIRoot/CupLeftPanel MH_ClickCupboardItem [\"" + strGuid + "\"]", "frames 120", "dump", "# placed",
                    "click UIRoot/CupnboardCanvas/m_BtnUndo", "frames 5", "dump", "# undone",
                    "js UIRoot/CupLeftPanel MH_ClickCupboardItem [\"res0011\"]", "frames 120",
                    "click UIRoot/CupnboardCanvas/m_showMesToggle", "frames 2", "dump UIRoot/CupnboardCanvas/m_showMesToggle",
                    "mouse 640 360", "down 0", "up 0", "frames 5", "click UIRoot/CupnboardCanvas/m_BtnUndo", "frames 5",
                    "js UIRoot/CupLeftPanel MH_ClickCupboardItem [\"" + strWall + "\"]", "frames 120",
                    "mouse 640 360", "down 0", "up 0", "frames 30", "dump", "# measured",
                    "type SegmentDescribe(Clone)/Panel/InputField 0.5", "frames 10", "dump", "# moved",
                    "type SegmentDescribe(Clone)/Panel/InputField", "frames 10",
                    "type SegmentDescribe(Clone)/Panel/InputField -1", "frames 10", "dump"
                }).ToArray());

                string strPlaced = strOut.Substring(0, strOut.IndexOf("> # placed"));
                Assert.Matches("\nGroup_0\\s+CupboardItem_0\\s+SubObject\\s+CupboardItem_1\\s+res0008\\(Clone\\)\\s+res0011\\(Clone\\)", strPlaced);
                Assert.Contains("editorClient_downloadSchedule[\"" + strGuid + "\",1]", strPlaced);
                Assert.DoesNotContain("Group_0", strOut.Substring(strOut.IndexOf("> # placed"), strOut.IndexOf("> # undone") - strOut.IndexOf("> # placed")));
                Assert.Contains("Create Spawn! name : CupboardItem_2", strOut.Substring(strOut.IndexOf("> # undone")));
                Assert.Contains("m_showMesToggle  [Toggle on]", strOut);
                Assert.DoesNotContain("Error:", strOut);
                // The first label and the one on the other side: the cabinet moves along its wall.
                decimal[] measured = Distances(strOut.Substring(0, strOut.IndexOf("> # measured")));
                decimal[] moved = Distances(strOut.Substring(strOut.IndexOf("> # measured"), strOut.IndexOf("> # moved") - strOut.IndexOf("> # measured")));
                Assert.Equal(0.50m, moved[0]);
                Assert.Equal(measured[1] + measured[0] - 0.50m, moved[1]);
                Assert.Equal(moved, Distances(strOut.Substring(strOut.IndexOf("> # moved"))));

                // Raised by four steps, one undone (the panel is rebuilt from the cabinet), stepped up
                // once; an undo and a redo rebuild the panel from where the cabinet stands.
                strOut = run.Run(false, null, LightEditorTests.Into3D.Concat(new[]
                {
                    "click UIRoot/Edit3DCanvas/m_AmbryBtn", "frames 60",
                    "js UIRoot/CupLeftPanel MH_ClickCupboardItem [\"" + strWall + "\"]", "frames 120",
                    "mouse 640 360", "down 0", "up 0", "frames 30",
                    "click UIRoot/CupnboardCanvas/m_btnUpDisFloor", "click UIRoot/CupnboardCanvas/m_btnUpDisFloor",
                    "click UIRoot/CupnboardCanvas/m_btnUpDisFloor", "click UIRoot/CupnboardCanvas/m_btnUpDisFloor",
                    "click UIRoot/CupnboardCanvas/m_BtnUndo", "frames 5",
                    "click UIRoot/CupnboardCanvas/m_btnUpUp", "frames 5",
                    "click UIRoot/CupnboardCanvas/m_BtnUndo", "click UIRoot/CupnboardCanvas/m_BtnRedo", "frames 5",
                    "dump UIRoot/CupnboardCanvas/m_disFloorText"
                }).ToArray());

                Assert.Contains("m_disFloorText  [InputField \"310\"]", strOut);
            }
        }
    }
}
