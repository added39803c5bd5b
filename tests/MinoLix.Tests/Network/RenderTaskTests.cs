using System.IO;
using System.Net;
using MinoLix.Impl;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Tool;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MinoLix.Tests.Network
{
    /// <summary>Render tasks and 3ds Max exports: submitted with their scene file, kept and listed back.</summary>
    [Collection("Network")]
    public class RenderTaskTests
    {
        /// <summary>The signed-in account's tasks at a list address, as the render pages read them.</summary>
        private static JArray List(string strUrl)
        {
            using (WebClient web = new WebClient())
            {
                return (JArray)JObject.Parse(web.DownloadString(strUrl + "?token=" + Sington<UserHelper>.Instance().GetToken()))["data"];
            }
        }

        [Fact]
        public void RenderAndExportTasksAreKeptWithTheirSceneAndListed()
        {
            URLconfig urls = Sington<URLconfig>.Instance();
            LoginTests.SignIn("demo", "demo123", false);
            string strScene = Path.GetTempFileName();
            File.WriteAllText(strScene, "{\"objects\":[]}");

            RenderTask task = new RenderTask(ERenderEngine.VRAY);
            task.Camera.Type = ECameraType.Roam;
            task.Scene.File = strScene;
            task.RoomName = "Living room";
            RenderSubmitReq render = NetworkFixture.Wait(ThreadHelper.CreateUploader<RenderSubmitReq>(urls.NormalTaskPostUrl, "home01", task));
            Assert.Equal(MinoLix.UploadMgr.UploadState.UpState_Success, render.GetState());
            ExportMaxSubmitReq export = NetworkFixture.Wait(ThreadHelper.CreateUploader<ExportMaxSubmitReq>(urls.MaxSceneTaskPostUrl, "home01", 7, 3, 20.5f, "Living room", strScene, true));
            Assert.False(string.IsNullOrEmpty(export.TaskGuid));

            JObject listed = (JObject)List(urls.RenderPicListUrl)[0];
            Assert.Equal("Living room", (string)listed["title"]);
            using (WebClient web = new WebClient())
            {
                Assert.Equal("{\"objects\":[]}", web.DownloadString((string)listed["file"]));
            }
            Assert.Equal(export.TaskGuid, (string)List(urls.MaxSceneInfoUrl)[0]["guid"]);
            File.Delete(strScene);
        }
    }
}
