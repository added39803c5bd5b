using System.IO;
using System.Linq;
using System.Net;
using MinoLix.Impl;
using MinoLix.Manager.ConfigMgr;
using MinoLix.Tests.Framework;
using MinoLix.Tests.Lights;
using MinoLix.Tool;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MinoLix.Tests.Network
{
    /// <summary>Render tasks and 3ds Max exports: submitted with their scene file, kept and listed back.</summary>
    [Collection("Network")]
    public class RenderTaskTests
    {
        private readonly NetworkFixture m_Fixture;

        public RenderTaskTests(NetworkFixture fixture)
        {
            m_Fixture = fixture;
        }

        /// <summary>The signed-in account's tasks at a list address, as the render pages read them.</summary>
        internal static JArray List(string strUrl)
        {
            using (WebClient web = new WebClient())
            {
                // The token goes in the query string, and the tasks are read from the reply's
                // "data" array.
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
            // Submits a V-Ray roaming camera task for house home01, with the temp scene file
            // attached.
            RenderSubmitReq render = NetworkFixture.Wait(ThreadHelper.CreateUploader<RenderSubmitReq>(urls.NormalTaskPostUrl, "home01", task));
            Assert.Equal(MinoLix.UploadMgr.UploadState.UpState_Success, render.GetState());
            // The export gets a task guid from the server, which must then appear in the export
            // list.
            ExportMaxSubmitReq export = NetworkFixture.Wait(ThreadHelper.CreateUploader<ExportMaxSubmitReq>(urls.MaxSceneTaskPostUrl, "home01", 7, 3, 20.5f, "Living room", strScene, true));
            Assert.False(string.IsNullOrEmpty(export.TaskGuid));

            JObject listed = (JObject)List(urls.RenderPicListUrl)[0];
            Assert.Equal("Living room", (string)listed["title"]);
            using (WebClient web = new WebClient())
            {
                // The listed file URL serves back exactly the scene text that was uploaded.
                Assert.Equal("{\"objects\":[]}", web.DownloadString((string)listed["file"]));
            }
            Assert.Equal(export.TaskGuid, (string)List(urls.MaxSceneInfoUrl)[0]["guid"]);
            File.Delete(strScene);
        }

        /// <summary>
        /// A 360 panorama from the mini map's top view: two cameras added from the plan's right menu,
        /// cameras 2 and 3 picked and camera 1 unpicked, level 2: two tasks at level 2, each camera's
        /// point inside the 256 x 256 preview, and no exception on the way.
        /// </summary>
        [Fact]
        public void PanoramaOfTwoAddedCamerasIsPostedAtThePickedLevel()
        {
            // The path to the side panel's content, which all of the panel clicks below share.
            const string strPanel = "UIRoot/SidePanel3DCanvas/m_RightBgPanel/SidePanelItem(Clone)/m_ContentPanel/";
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                // Two clicks on the top view, each followed by the right menu item, add two
                // cameras. Then the panorama buttons at index 1 and 2 are picked, index 0 is
                // unpicked, and resolution level 2 is chosen. Finally the render is requested and
                // confirmed through the price page's script call.
                string strOut = run.Run(false, null, LightEditorTests.Into3D.Concat(new[] { "click UIRoot/Edit3DCanvas/m_HRayRender", "frames 100",
                    "click " + strPanel + "MiniMapPanel/m_RenderTopViewBtn", "frames 30",
                    "mouse 560 330", "down 1", "up 1", "frames 5", "click UIRoot/RightMenuCanvas/m_BaseMenu/RightMenuItem(Clone)", "frames 10",
                    "mouse 760 400", "down 1", "up 1", "frames 5", "click UIRoot/RightMenuCanvas/m_BaseMenu/RightMenuItem(Clone)", "frames 10",
                    "click " + strPanel + "CameraRenderSettingPanel/m_panoramaButtons[1]", "click " + strPanel + "CameraRenderSettingPanel/m_panoramaButtons[2]",
                    "click " + strPanel + "CameraRenderSettingPanel/m_panoramaButtons[0]", "click " + strPanel + "RenderSettingPanel/m_resolutionTgls[1]",
                    "click UIRoot/RenderIn3DCanvas/m_RenderBtn", "frames 20", "js UIRoot/RenderPriceWebCanvas MH_ClickRender []", "frames 300" }).ToArray());

                // Matches any exception type name in the player's output, such as
                // NullReferenceException.
                Assert.DoesNotMatch(@"\wException\b", strOut);
                // The price page was loaded for level 2 and two pictures.
                Assert.Contains("page=render_price_url&engine=Default&level=2&num=2", strOut);
                // The tasks were posted from the player's run. List reads the token from this
                // process, so the test signs in here too.
                LoginTests.SignIn("demo", "demo123", false);
                JArray tasks = List(Sington<URLconfig>.Instance().PanoramaPicListUrl);
                Assert.Equal(2, tasks.Count);
                foreach (JToken task in tasks)
                {
                    Assert.Equal("2", (string)task["level"]);
                    // A position is written as numbers joined by "|". Each number must lie within
                    // the 256 x 256 preview.
                    float[] point = ((string)task["position"]).Split('|').Select(float.Parse).ToArray();
                    Assert.All(point, f => Assert.InRange(f, 0f, 256f));
                }
            }
        }
    }
}
