using System.Collections.Generic;
using System.IO;
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.Edit3D;
using MinoLix.Impl;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Tool;
using Xunit;

namespace MinoLix.Tests.Network
{
    /// <summary>
    /// The goods list by category, page and keyword; a goods model's details and its image, kept
    /// in the local database.
    /// </summary>
    [Collection("Network")]
    public class GoodsCatalogTests
    {
        [Fact]
        public void GoodsListIsPagedAndSearchedWithinACategory()
        {
            Sington<DatabaseHelper>.Instance().InitDatabase();
            PagerProbe pager = new PagerProbe();
            string strUrl = Sington<URLconfig>.Instance().ResourceListUrl;

            // Level 2 lists the second-level category "1" (five goods), two a page.
            NetworkFixture.Wait(ThreadHelper.CreateUploader<GoodsListRequest>(strUrl, pager, "1", 2, 2, "", 2, 0));
            // The total counts every good in the category, not only the two on the page returned.
            Assert.Equal(5, pager.Total);
            Assert.Equal(new[] { "Two-seat sofa", "Oak coffee table" }, pager.Names);

            // The keyword call narrows the total to the three goods whose names contain "sofa".
            NetworkFixture.Wait(ThreadHelper.CreateUploader<GoodsListRequest>(strUrl, pager, "1", 1, 10, "sofa", 2, 0));
            Assert.Equal(3, pager.Total);
            Assert.All(pager.Names, strName => Assert.Contains("sofa", strName));
        }

        /// <summary>
        /// Stands in for the view that the list request calls back. It keeps only the latest call's
        /// total and names.
        /// </summary>
        private class PagerProbe : ModelInterface
        {
            public int Total;
            public List<string> Names = new List<string>();

            public void GoodsPager(IList<GoodsItem> lists, string categoryId, int total, int pageIndex = 1, int pageSize = 18)
            {
                Total = total;
                // A new list on each call, so one query's names never mix with the previous
                // query's.
                Names = new List<string>();
                foreach (GoodsItem item in lists)
                {
                    Names.Add(item.Name);
                }
            }
        }

        [Fact]
        public void ResourceDetailsAndImageAreFetchedAndCached()
        {
            Sington<DatabaseHelper>.Instance().InitDatabase();

            Resource res = NetworkFixture.Wait(DownloadResInfo.PostRequestDownloadResInfo("res0002")).GetResource();
            Assert.Equal("Leather corner sofa", res.Name);
            Assert.Equal("g0002", res.GoodId);
            // The asset URL chosen by level ends with the resource's own asset file.
            Assert.EndsWith("/files/assets/res0002.asset", res.GetAssetUrlByLevel());

            // The item copies the resource's fields, because the image downloader writes its file
            // to LocalPath and stores this item.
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
            // The stored row's update time equals the resource's, showing that the download saved
            // this item.
            Assert.Equal(res.UpdateTime, Sington<DatabaseHelper>.Instance().SelectDataOne<GoodsItem>("GoodsItem", where).UpdateTime);
        }
    }
}
