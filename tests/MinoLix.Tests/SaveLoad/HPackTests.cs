using System.Collections.Generic;
using System.IO;
using System.Linq;
using MinoLix.Game;
using Xunit;

namespace MinoLix.Tests.SaveLoad
{
    /// <summary>
    /// The house file a save writes and a load reads (GameClient.SaveGamePure / LoadGame).
    /// </summary>
    public class HPackTests
    {
        [Fact]
        public void PackedFilesAndLinksUnpackAsSaved()
        {
            string strDir = Path.Combine(Path.GetTempPath(), "MinoLixHPack_" + System.Guid.NewGuid().ToString("N"));
            string strSrc = Path.Combine(strDir, "src");
            string strOut = Path.Combine(strDir, "out");
            Directory.CreateDirectory(strSrc);
            try
            {
                string strHouse = Path.Combine(strSrc, "House.xml");
                string strShot = Path.Combine(strSrc, "ScreenShot.jpg");
                File.WriteAllText(strHouse, "<House name=\"客厅\"/>");
                File.WriteAllBytes(strShot, new byte[] { 0xFF, 0xD8, 0x00, 0xFF, 0xD9 });
                string strPack = Path.Combine(strDir, "plan.hpack");

                // A listed file that is missing is left out of the pack, not an error.
                Assert.True(HPackCompress.PackFiles(strPack, new List<string> { strHouse, strShot, Path.Combine(strSrc, "none.pack") },
                    new List<LinkInfo> { new LinkInfo("http://127.0.0.1/a.jpg", 0), new LinkInfo("http://127.0.0.1/bg.png", 102) }));

                List<LinkInfo> lstLinks;
                Assert.True(HPackCompress.UnpackFiles(strOut, strPack, out lstLinks));
                Assert.Equal(new[] { "House.xml", "ScreenShot.jpg" }, Directory.GetFiles(strOut).Select(Path.GetFileName).OrderBy(s => s));
                Assert.Equal(File.ReadAllText(strHouse), File.ReadAllText(Path.Combine(strOut, "House.xml")));
                Assert.Equal(File.ReadAllBytes(strShot), File.ReadAllBytes(Path.Combine(strOut, "ScreenShot.jpg")));
                Assert.Equal(102, lstLinks[1].m_nType);
                Assert.Equal("http://127.0.0.1/bg.png", lstLinks[1].GetUrl());

                // A file that is not a house pack (or is missing) fails the load with no links.
                File.WriteAllText(strPack, "placeholder house pack");
                Assert.False(HPackCompress.UnpackFiles(strOut, strPack, out lstLinks));
                Assert.Empty(lstLinks);
                Assert.False(HPackCompress.UnpackFiles(strOut, Path.Combine(strDir, "missing.hpack"), out lstLinks));
            }
            finally
            {
                Directory.Delete(strDir, true);
            }
        }
    }
}
