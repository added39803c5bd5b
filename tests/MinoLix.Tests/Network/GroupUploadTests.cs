/*
 * Signs in, uploads a cabinet group with an empty temp file as its image, and expects the uploader
 * to report success.
 */
using System.IO;
using MinoLix.Impl;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Tool;
using Xunit;

namespace MinoLix.Tests.Network
{
    /// <summary>A cabinet group uploaded to the group library.</summary>
    [Collection("Network")]
    public class GroupUploadTests
    {
        [Fact]
        public void CabinetGroupIsUploaded()
        {
            LoginTests.SignIn("demo", "demo123", false);
            string strImage = Path.GetTempFileName();
            // The group name, an id, an empty string, the parts as JSON and the image path are
            // passed in that order.
            UploadGroupInfo upload = NetworkFixture.Wait(ThreadHelper.CreateUploader<UploadGroupInfo>(Sington<URLconfig>.Instance().UploadCupboardInfoUrl,
                "Kitchen run", "1", "", "{\"parts\":[]}", strImage));
            File.Delete(strImage);

            Assert.Equal(MinoLix.UploadMgr.UploadState.UpState_Success, upload.GetState());
        }
    }
}
