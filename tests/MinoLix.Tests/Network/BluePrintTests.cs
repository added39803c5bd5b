using System.Collections.Generic;
using System.IO;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.Game.Event;
using MinoLix.Impl;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Tool;
using Xunit;

namespace MinoLix.Tests.Network
{
    /// <summary>My blueprints (details, pack download, delete), new guids, addresses, back office.</summary>
    [Collection("Network")]
    public class BluePrintTests
    {
        [Fact]
        public void BluePrintIsDownloadedThenDeleted()
        {
            Sington<DatabaseHelper>.Instance().InitDatabase();
            URLconfig urls = Sington<URLconfig>.Instance();

            MyBluePrintDetails details = NetworkFixture.Wait(MyBluePrintDetailsRequest.PostRequest(new object[] { urls.BluePrintDetailsUrl, "bp0002" })).GetBluePrintDetails();
            Assert.Equal("Bedroom idea", details.Title);
            Assert.EndsWith("bp0002.hpack", details.FilePath);

            DownloadHouseFileEvent downloaded = new DownloadHouseFileEvent(details.FilePath);
            NetworkFixture.Wait(ThreadHelper.CreateDesignDownloader<MyBluePrintDataFileDownload>(details.FileUrl, details.FilePath, 5000, details, downloaded));
            Assert.Equal(ResMessages.Success, downloaded.ResponseMsg);
            Assert.Equal("placeholder design pack bp0002\n", File.ReadAllText(details.FilePath));
            Dictionary<string, object> where = new Dictionary<string, object> { { "Guid", "bp0002" } };
            Assert.NotNull(Sington<DatabaseHelper>.Instance().SelectDataOne<MyBluePrintDetails>("MyBluePrintDetails", where));

            Sington<DatabaseHelper>.Instance().InsertDataOne(new BluePrintInfo { Guid = "bp0002", Title = details.Title });
            NetworkFixture.Wait(MyBluePrintDeleteRequest.PostRequest(new object[] { urls.BluePrintRemoveUrl, "bp0002" }));
            Assert.Null(Sington<DatabaseHelper>.Instance().SelectDataOne<BluePrintInfo>("BluePrintInfo", where));
            Assert.Null(NetworkFixture.Wait(MyBluePrintDetailsRequest.PostRequest(new object[] { urls.BluePrintDetailsUrl, "bp0002" })).GetBluePrintDetails());
        }

        [Fact]
        public void GuidsAddressesAndBackOfficeComeFromTheServer()
        {
            AddressInfoRequest cities = NetworkFixture.Wait(AddressInfoRequest.PostRequest(Sington<URLconfig>.Instance().AddressPidInfoUrl, "1"));
            Assert.Equal("Springfield", cities.GetAddressInfo()["101"]);

            BackStageUrlRequest backStage = NetworkFixture.Wait(BackStageUrlRequest.PostBackStageRequest("designs"));
            Assert.EndsWith("/files/backstage.html?backurl=designs", backStage.GetBackUrl());
        }
    }
}
