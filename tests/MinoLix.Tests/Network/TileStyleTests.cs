/*
 * Signs in, fills a FloorTileEditModel from the served style and brand lists, reads one served
 * tile style's details, then uploads a narrower copy and reads it back by its new Guid. Each
 * request goes through NetworkFixture.Wait before its result is read, so the steps run strictly in
 * order.
 */
using System.IO;
using MinoLix.FloorTile;
using MinoLix.Impl;
using MinoLix.Manager.ConfigMgr;
using MinoLix.TileSpace;
using MinoLix.Tool;
using Xunit;

namespace MinoLix.Tests.Network
{
    /// <summary>The floor tool's tile styles: colour styles and brands, a style's details, an upload.</summary>
    [Collection("Network")]
    public class TileStyleTests
    {
        [Fact]
        public void ServedStylesAreListedAndAnUploadedStyleComesBack()
        {
            URLconfig urls = Sington<URLconfig>.Instance();
            LoginTests.SignIn("demo", "demo123", false);
            FloorTileEditModel model = new FloorTileEditModel();
            NetworkFixture.Wait(ThreadHelper.CreateUploader<DownloadTileStyleList>(urls.TileStyleStyleUrl, model));
            NetworkFixture.Wait(ThreadHelper.CreateUploader<DownloadTileBrandList>(urls.TileStyleBrandUrl, model));
            Assert.Contains("Warm", model.GetStyleList());
            Assert.Equal("2", model.GetBrandId("Stone & Co"));

            // The detail request is keyed only by Guid, so a bare TileStyleInfo carrying just that
            // Guid is enough to ask for a stored style.
            TileStyleInfo served = NetworkFixture.Wait(TileStyleDetailRequest.PostRequest(new TileStyleInfo { Guid = "tile0002" })).GetTileStyleInfo();
            Assert.Equal(0.8f, served.TileData.XScale);
            Assert.Equal("mat0002", served.TileData.MatData.MatInfos[0].Guid);

            // This changes the served object itself, and its TileData is then serialized into Ext,
            // so the upload carries 0.4 where the server had 0.8.
            served.TileData.XScale = 0.4f;
            // Path.GetTempFileName creates an empty file, which gives the upload an existing image
            // path without shipping a real picture.
            TileStyleInfo mine = new TileStyleInfo { Title = "Narrow stone", TileType = served.TileType, BrandId = "2", StyleId = "2", Ext = served.TileData.Serialize(), ImgPath = Path.GetTempFileName() };
            NetworkFixture.Wait(ThreadHelper.CreateUploader<UploadTileStyle>(urls.UploadTileStyle, mine));
            // The temporary image file belongs to the test, so it is removed as soon as the upload
            // has finished.
            File.Delete(mine.ImgPath);
            // The upload writes the new style's Guid back onto the uploaded object, and the
            // read-back below depends on that Guid.
            Assert.False(string.IsNullOrEmpty(mine.Guid));

            TileStyleInfo back = NetworkFixture.Wait(TileStyleDetailRequest.PostRequest(new TileStyleInfo { Guid = mine.Guid })).GetTileStyleInfo();
            // A read-back of 0.4 shows that the Ext sent with the upload is what the detail
            // request returns.
            Assert.Equal(0.4f, back.TileData.XScale);
        }
    }
}
