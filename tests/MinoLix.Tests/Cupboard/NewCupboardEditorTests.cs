using System.Linq;
using System.Text.RegularExpressions;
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

        [Fact]
        public void TwoPartsSelectedWithCtrlAreUploadedAsACabinet()
        {
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                string strOut = run.Run(false, null, LightEditorTests.Into3D.Concat(new[]
                {
                    "click UIRoot/Edit3DCanvas/m_AmbryBtn", "frames 60",
                    "js UIRoot/CupLeftPanel MH_ClickSelfDefineBtn []", "frames 100",
                    "click " + Tree, "click " + Tree + Sub, "click " + Tree + Sub + Sub, "frames 60",
                    "click UIRoot/NewCupnboardCanvas/GoodsListBtn[0]", "frames 60", "mouse 450 360", "down 0", "up 0", "frames 30",
                    "type UIRoot/NewCupnboardCanvas/m_SearchText door", "click UIRoot/NewCupnboardCanvas/SearchBtn", "frames 60",
                    "click UIRoot/NewCupnboardCanvas/GoodsListBtn[0]", "frames 60", "mouse 455 330", "down 0", "up 0", "frames 30",
                    "mouse 380 370", "down 0", "up 0", "frames 5",
                    "down LeftControl", "mouse 455 330", "down 0", "up 0", "frames 5", "up LeftControl",
                    "click UIRoot/NewCupnboardCanvas/m_UploadBtn", "frames 30",
                    "click UIRoot/CupboardUploadCanvas/m_BtnOk", "frames 60", "dump UIRoot/HUDCanvas/m_txtMessages"
                }).ToArray());

                Assert.Contains("Create Spawn! name : ObjectGroupTemplate_0", strOut);
                Assert.Contains("[Text \"<color=black>橱柜上传成功</color>\"]", strOut);
                lock (m_Fixture.Server.Requests)
                {
                    Assert.Contains(m_Fixture.Server.Requests, r => r.Contains("/group/upload"));
                }
            }
        }
    }
}
