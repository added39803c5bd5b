using System.Collections.Generic;
using System.IO;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.Impl;
using MinoLix.Tool;
using Xunit;

namespace MinoLix.Tests.Network
{
    /// <summary>A goods model's details and its image, kept in the local database.</summary>
    [Collection("Network")]
    public class GoodsCatalogTests
    {
        [Fact]
        public void ResourceDetailsAndImageAreFetchedAndCached()
        {
            Sington<DatabaseHelper>.Instance().InitDatabase();

            Resource res = NetworkFixture.Wait(DownloadResInfo.PostRequestDownloadResInfo("res0002")).GetResource();
            Assert.Equal("Leather corner sofa", res.Name);
            Assert.Equal("g0002", res.GoodId);
            Assert.EndsWith("/files/assets/res0002.asset", res.GetAssetUrlByLevel());

            GoodsItem item = new GoodsItem();
            item.ResGuid = res.Guid;
            item.GoodsGuid = res.GoodId;
            item.Name = res.Name;
            item.ImgUrl = res.ImgUrl;
            item.UpdateTime = res.UpdateTime;
            item.LocalPath = Path.Combine(Sington<UserHelper>.Instance().GetGoodImagePath(), "res0002.png");
            GoodsImgDownload image = NetworkFixture.Wait(ThreadHelper.CreateImageDownloader<GoodsImgDownload>(item.ImgUrl, item.LocalPath, 5000, item));

            Assert.True(image.IsDownloadSuccess());
            Assert.True(File.Exists(item.LocalPath));
            Dictionary<string, object> where = new Dictionary<string, object> { { "ResGuid", "res0002" } };
            Assert.Equal(res.UpdateTime, Sington<DatabaseHelper>.Instance().SelectDataOne<GoodsItem>("GoodsItem", where).UpdateTime);
        }
    }
}
