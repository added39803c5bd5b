using System.Linq;
using System.Text.RegularExpressions;
using MinoLix.Tests.Framework;
using MinoLix.Tests.Network;
using MinoLix.Tests.Player;
using Xunit;

namespace MinoLix.Tests.Lights
{
    /// <summary>
    /// The light editor run from the start on typed input: three lights placed from its buttons, two
    /// of them set in their side panels (a value out of the slider's range is refused first), and the
    /// saved house holding all three.
    /// </summary>
    [Collection("Network")]
    public class LightEditorTests
    {
        /// <summary>Two rooms drawn in a new house, then Finish into the 3D editor.</summary>
        internal static readonly string[] Into3D = PlanDrawingTests.IntoTheEditor.Concat(new[]
        {
            "click UIRoot/Draw2DCanvas/m_tglDrawRoom",
            "mouse 400 300", "down 0", "up 0", "mouse 600 450", "down 0", "up 0",
            "mouse 600 300", "down 0", "up 0", "mouse 800 450", "down 0", "up 0", "frames 10",
            "click UIRoot/Draw2DCanvas/m_FinishBtn", "frames 200"
        }).ToArray();

        /// <summary>Two rooms in 3D, then the render panel's light editor.</summary>
        internal static readonly string[] IntoTheLightEditor = Into3D.Concat(new[]
        {
            "click UIRoot/Edit3DCanvas/m_HRayRender", "frames 120", "click UIRoot/RenderIn3DCanvas/m_ligthViewBtn", "frames 120"
        }).ToArray();

        private readonly NetworkFixture m_Fixture;

        public LightEditorTests(NetworkFixture fixture)
        {
            m_Fixture = fixture;
        }

        /// <summary>
        /// Each panel's first show has its height and reach sliders at the light's 2.1 m and reach, as its
        /// fields show them; the spot and area lights' tilts refuse 500 and 400 and take 45.
        /// </summary>
        [Fact]
        public void ThreeLightsPlacedTwoSetAndSaved()
        {
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                string strOut = run.Run(false, null, IntoTheLightEditor.Concat(new[]
                {
                    "click UIRoot/LightsEditCanvas/m_VraySpotLight", "frames 20", "dump SpotLightPanel",
                    "type SpotLightPanel/m_SpotAngleInputField 500", "dump SpotLightPanel/m_SpotAngleInputField",
                    "type SpotLightPanel/m_SpotAngleInputField 45", "dump SpotLightPanel/m_SpotAngleInputField",
                    "click UIRoot/LightsEditCanvas/m_VrayPointLight", "frames 20", "dump PointLightPanel",
                    "type PointLightPanel/m_PointIntensityInputField 99", "dump PointLightPanel/m_PointIntensityInputField",
                    "type PointLightPanel/m_PointIntensityInputField 3.5", "dump PointLightPanel/m_PointIntensityInputField",
                    "click UIRoot/LightsEditCanvas/m_VrayAreaLight", "frames 20", "dump AreaLightPanel",
                    "type AreaLightPanel/m_AreaAngleInputField 400", "dump AreaLightPanel/m_AreaAngleInputField",
                    "type AreaLightPanel/m_AreaAngleInputField 45", "dump AreaLightPanel",
                    "click UIRoot/LightsEditCanvas/m_SaveBtn", "frames 100"
                }).ToArray());

                foreach (string strSlider in new[] { "Spot", "Point", "Area" }.SelectMany(p => new[] { p + "HeightSlider  [Slider 2.1 ", p + "HeightShowSlider  [Slider 2.1 " }))
                {
                    Assert.Contains("m_" + strSlider, strOut);
                }
                Assert.Contains("m_SpotRangeSlider  [Slider 5 (0.1..20)]", strOut);
                Assert.Contains("m_PointRangeSlider  [Slider 3 (0.1..20)]", strOut);
                // The tilts as first shown, then 500 (spot) and 400 (area) refused (the light keeps facing down), 45 taken.
                Assert.Equal(new[] { "90", "90", "45" }, Regex.Matches(strOut, "m_SpotAngleInputField  \\[InputField \"(\\d+)\"").Cast<Match>().Select(m => m.Groups[1].Value));
                Assert.Equal(new[] { "90", "90", "45" }, Regex.Matches(strOut, "m_AreaAngleInputField  \\[InputField \"(\\d+)\"").Cast<Match>().Select(m => m.Groups[1].Value));
                Assert.Contains("m_AreaAngleSlider  [Slider 45 (0..360)]", strOut);
                Assert.Contains("m_PointIntensityInputField  [InputField \"1.00\"]", strOut);
                Assert.Contains("m_PointIntensityInputField  [InputField \"3.50\"]", strOut);
                string strHouse = run.SavedHouse();
                // The floor's current group: the spot light (type 0) as placed, the point light (type 2) at 3.5,
                // the area light (type 3) turned 45° about x.
                string[] lights = Regex.Matches(strHouse, @"<Type>(\d)</Type>\s*<Location>[^<]*</Location>\s*<Rotation>[^<]*</Rotation>\s*<Intensity>([^<]*)</Intensity>")
                    .Cast<Match>().Select(m => m.Groups[1].Value + ":" + m.Groups[2].Value).ToArray();
                Assert.Equal(new[] { "0:1", "2:3.5", "3:1" }, lights);
                Assert.Matches(@"<Type>3</Type>\s*<Location>[^<]*</Location>\s*<Rotation>0\.38268\d*,0,0,0\.92387\d*</Rotation>", strHouse);
            }
        }

        /// <summary>
        /// Two lights framed in the top view, their right menu's 打组并上传 opens the upload page,
        /// and the page's commit groups them and uploads the group: the server keeps it and the
        /// saved house holds the group of both lights under the guid the server answered.
        /// </summary>
        [Fact]
        public void TwoLightsGroupedAndUploadedFromTheirMenu()
        {
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                string strOut = run.Run(false, null, IntoTheLightEditor.Concat(new[]
                {
                    "click UIRoot/LightsEditCanvas/m_VraySpotLight", "frames 20",
                    "click UIRoot/LightsEditCanvas/m_VrayPointLight", "frames 20",
                    "mouse 150 100", "down 0", "mouse 700 400", "up 0",
                    "mouse 640 360", "down 1", "up 1", "mouse 660 340", "dump UIRoot/RightMenuCanvas",
                    "click UIRoot/RightMenuCanvas/m_BaseMenu/RightMenuItem(Clone)#7", "frames 20",
                    "js UIRoot/HSLightObjGroupUploadWebCanvas MH_Commit [{\"name\":\"two lights\"}]", "frames 100",
                    "click UIRoot/LightsEditCanvas/m_SaveBtn", "frames 100"
                }).ToArray());

                Assert.Contains("RightMenuItem(Clone)  [Text \"打组并上传\"]", strOut);
                Assert.Contains("load " + m_Fixture.Server.BaseUrl + "/files/webpage.html?page=light_objgroup_upload_url&upload=1", strOut);
                Assert.Contains(m_Fixture.Server.Requests, r => r.Contains("/lightgroup/add"));
                Assert.Matches("<DataInfo>{\"guid\":\"[0-9a-f]{32}\"[^<]*\"count\":2,", run.SavedHouse());
            }
        }

        /// <summary>
        /// The morning preset's sun picked in the top view opens its panel: the intensity slider shows the
        /// sun's 2 as its field does, the elevation slider shows the field's 25, an elevation past 90 is
        /// refused and 40 is taken by both.
        /// </summary>
        [Fact]
        public void SunElevationSliderShowsTheTypedElevation()
        {
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                string strOut = run.Run(false, null, IntoTheLightEditor.Concat(new[]
                {
                    "click UIRoot/LightsEditCanvas/m_VrayMorningToggle", "frames 30",
                    "mouse 1032 213", "down 0", "up 0", "frames 10", "dump SunLightPanel",
                    "type SunLightPanel/m_SunAngleInputField 120", "dump SunLightPanel/m_SunAngleInputField",
                    "type SunLightPanel/m_SunAngleInputField 40", "dump SunLightPanel"
                }).ToArray());

                Assert.Equal(new[] { "25", "25", "40" }, Regex.Matches(strOut, "m_SunAngleInputField  \\[InputField \"(\\d+)\"").Cast<Match>().Select(m => m.Groups[1].Value));
                Assert.Contains("m_SunIntensitySlider  [Slider 2 (0..8)]", strOut);
                Assert.Equal(new[] { "25", "40" }, Regex.Matches(strOut, "m_SunAngleSlider  \\[Slider (\\d+) \\(0\\.\\.90\\)").Cast<Match>().Select(m => m.Groups[1].Value));
            }
        }

        /// <summary>A custom light group saved from the editor's button is listed and kept with the house.</summary>
        [Fact]
        public void CustomLightGroupSavedWithTheHouse()
        {
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                string strOut = run.Run(false, null, IntoTheLightEditor.Concat(new[]
                {
                    "click UIRoot/LightsEditCanvas/m_VraySpotLight", "frames 20",
                    "click UIRoot/LightsEditCanvas/m_SaveCustomLightsBtn", "frames 20",
                    "dump UIRoot/LightsEditCanvas/m_CustomListPanel",
                    "click UIRoot/LightsEditCanvas/m_SaveBtn", "frames 100"
                }).ToArray());

                Assert.Contains("m_CustomItem(Clone)  [InputField \"自定义Hray灯光1\"]", strOut);
                Assert.Contains("<Name>自定义Hray灯光1</Name>", run.SavedHouse());
            }
        }
    }
}
