using System.Linq;
using MinoLix.Tests.Framework;
using MinoLix.Tests.Lights;
using MinoLix.Tests.Network;
using Xunit;

namespace MinoLix.Tests.Goods
{
    /// <summary>
    /// A good dragged from the goods library into the room, from the start on typed input: a
    /// pick the server does not know starts no drag, a known one is placed only where the
    /// pointer is released.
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
                    "down 0", "up 0", "frames 30"
                }).ToArray());

                Assert.Contains("下载资源失败", strOut);
                int nRelease = strOut.IndexOf("> # release");
                Assert.DoesNotContain("name : Furniture_", strOut.Substring(0, nRelease));
                Assert.Contains("Create Spawn! name : Furniture_0", strOut.Substring(nRelease));
            }
        }
    }
}
