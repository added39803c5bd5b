using System.Collections.Generic;
using System.IO;
using System.Linq;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.Game;
using MinoLix.Game.Event;
using MinoLix.Game.HouseManager;
using MinoLix.Impl;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Tests.Framework;
using MinoLix.Tests.Lights;
using MinoLix.Tool;
using Xunit;

namespace MinoLix.Tests.Network
{
    /// <summary>My blueprints (each account's own: details, pack download, upload, delete), new guids, addresses, back office.</summary>
    [Collection("Network")]
    public class BluePrintTests
    {
        private readonly NetworkFixture m_Fixture;

        public BluePrintTests(NetworkFixture fixture)
        {
            m_Fixture = fixture;
        }

        /// <summary>
        /// From the start, the 3D editor's plan info of a new house (uploaded as it went to 3D)
        /// gets the house's details from the server: its picture is shown and the wait is taken down.
        /// </summary>
        [Fact]
        public void PlanInfoOfTheUsersOwnHouseShowsItsPicture()
        {
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                // The shared Into3D steps bring the editor into 3D. Then the plan info button is
                // clicked, 30 frames run, and the blueprint info panel is dumped.
                string strOut = run.Run(false, null, LightEditorTests.Into3D.Concat(new[]
                {
                    "click UIRoot/Edit3DCanvas/m_PlanInfoBtn", "frames 30", "dump UIRoot/BluePrintInfoCanvas"
                }).ToArray());

                // Only the text from the last dump on is checked. If no dump was printed,
                // LastIndexOf gives -1 and Substring throws, so the test fails.
                string strPanel = strOut.Substring(strOut.LastIndexOf("> dump"));
                // m_Img must show a sprite with a width and height, which means the house picture
                // arrived and was set.
                Assert.Matches("m_Img  \\[Image sprite=\"\" \\d+x\\d+\\]", strPanel);
                // A wait prefab clone that is still present would mean the loading indicator was
                // never taken down.
                Assert.DoesNotContain("m_waitPrefab(Clone)", strPanel);
            }
        }

        [Fact]
        public void BluePrintIsDownloadedThenDeleted()
        {
            Sington<DatabaseHelper>.Instance().InitDatabase();
            URLconfig urls = Sington<URLconfig>.Instance();
            LoginTests.SignIn("demo", "demo123", false);

            // Posts the guid to the details address and parses the reply into title, file path and
            // file URL.
            MyBluePrintDetails details = NetworkFixture.Wait(MyBluePrintDetailsRequest.PostRequest(new object[] { urls.BluePrintDetailsUrl, "bp0002" })).GetBluePrintDetails();
            Assert.Equal("Bedroom idea", details.Title);
            Assert.EndsWith("bp0002.hpack", details.FilePath);

            // Downloaded afresh, not kept from an earlier run.
            File.Delete(details.FilePath);
            // The event records the download's result message, which is checked against Success
            // below.
            DownloadHouseFileEvent downloaded = new DownloadHouseFileEvent(details.FilePath);
            // Downloads the pack from FileUrl to the local FilePath with a 5000 timeout.
            NetworkFixture.Wait(ThreadHelper.CreateDesignDownloader<MyBluePrintDataFileDownload>(details.FileUrl, details.FilePath, 5000, details, downloaded));
            Assert.Equal(ResMessages.Success, downloaded.ResponseMsg);
            // A house pack the program saved: the bedroom plan with its double bed.
            string strOut = Path.Combine(Path.GetTempPath(), "minolix-bp-" + System.Guid.NewGuid().ToString("N"));
            List<LinkInfo> lstLinks;
            // Unpacks the downloaded pack into a fresh temp folder. The call returns false if it
            // cannot unpack.
            Assert.True(HPackCompress.UnpackFiles(strOut, details.FilePath, out lstLinks));
            string strHouse = File.ReadAllText(Path.Combine(strOut, "House.xml"));
            // The folder is removed before the asserts, so a failing assert does not leave it
            // behind.
            Directory.Delete(strOut, true);
            Assert.Contains("<Name>Bedroom idea</Name>", strHouse);
            Assert.Contains("<AssetID>res0006</AssetID>", strHouse);
            Dictionary<string, object> where = new Dictionary<string, object> { { "Guid", "bp0002" } };
            // Fetching the details also stored a MyBluePrintDetails row under the guid in the
            // local database.
            Assert.NotNull(Sington<DatabaseHelper>.Instance().SelectDataOne<MyBluePrintDetails>("MyBluePrintDetails", where));

            // A local BluePrintInfo row is inserted so that the delete can be seen removing it.
            Sington<DatabaseHelper>.Instance().InsertDataOne(new BluePrintInfo { Guid = "bp0002", Title = details.Title });
            NetworkFixture.Wait(MyBluePrintDeleteRequest.PostRequest(new object[] { urls.BluePrintRemoveUrl, "bp0002" }));
            // After the delete, the local row is gone and the server no longer returns the
            // blueprint's details.
            Assert.Null(Sington<DatabaseHelper>.Instance().SelectDataOne<BluePrintInfo>("BluePrintInfo", where));
            Assert.Null(NetworkFixture.Wait(MyBluePrintDetailsRequest.PostRequest(new object[] { urls.BluePrintDetailsUrl, "bp0002" })).GetBluePrintDetails());
        }

        /// <summary>
        /// Fetches a blueprint's details for the account that is signed in; the result is null when
        /// none is returned.
        /// </summary>
        private static MyBluePrintDetails Details(string strGuid)
        {
            return NetworkFixture.Wait(MyBluePrintDetailsRequest.PostRequest(new object[] { Sington<URLconfig>.Instance().BluePrintDetailsUrl, strGuid })).GetBluePrintDetails();
        }

        [Fact]
        public void BlueprintsAreTheAccountsOwnAndAReuploadKeepsItsAddTime()
        {
            Sington<DatabaseHelper>.Instance().InitDatabase();
            LoginTests.SignIn("alice", "alice-pass", false);
            // The blueprint belongs to demo, so alice gets no details for it.
            Assert.Null(Details("bp0001"));

            LoginTests.SignIn("demo", "demo123", false);
            HouseInfo info = new HouseInfo();
            info.m_strName = "Living room, again";
            info.m_eHouseType = HouseType.e_3DType;
            info.m_strSavePath = Path.GetTempFileName();
            // Uploads to the modify address under the existing guid, with an empty temp file as
            // the saved house.
            NetworkFixture.Wait(ThreadHelper.CreateUploader<UploadHouseProgramFile>(Sington<URLconfig>.Instance().Modify3DHouseUrl, info, "bp0001", "", null));
            File.Delete(info.m_strSavePath);

            MyBluePrintDetails details = Details("bp0001");
            Assert.Equal("Living room, again", details.Title);
            // The creation time stays as the server data had it; only the update time moves to the
            // upload's time.
            Assert.Equal(1695000000, details.CreateTime);
            Assert.True(details.UpdateTime > 1700000000);
        }

        [Fact]
        public void GuidsAddressesAndBackOfficeComeFromTheServer()
        {
            // Asks for the addresses under parent id "1" and maps each child id to its name.
            AddressInfoRequest cities = NetworkFixture.Wait(AddressInfoRequest.PostRequest(Sington<URLconfig>.Instance().AddressPidInfoUrl, "1"));
            Assert.Equal("Springfield", cities.GetAddressInfo()["101"]);

            BackStageUrlRequest backStage = NetworkFixture.Wait(BackStageUrlRequest.PostBackStageRequest("designs"));
            // The back office address carries the requested page as its backurl query.
            Assert.EndsWith("/files/backstage.html?backurl=designs", backStage.GetBackUrl());
        }
    }
}
