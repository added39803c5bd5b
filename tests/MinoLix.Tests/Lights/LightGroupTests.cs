/*
 * Covers light handling in two ways. The in-process tests build lights on the house's current
 * floor through one helper, then check linked lights, applying a group, writing and reading saved
 * groups as XML, and the sun a layout preset sets. The library test instead drives a whole player
 * run with typed input against the network fixture's server and reads the house it saves. The
 * in-process tests share the House singleton, so a floor and its lights can outlast one test and
 * be seen by the next.
 */
using System.IO;
using System.Linq;
using System.Xml;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Tests.Framework;
using MinoLix.Tests.Network;
using UnityEngine;
using Xunit;
using MinoLix.Game.Main;
using static MinoLix.Game.Main.LightsAutoLayout;

namespace MinoLix.Tests.Lights
{
    /// <summary>
    /// The light editor's jobs on lights of the current floor: linked lights taking a change made
    /// to one of them, a saved light group switched on in place of the floor's lights, saved
    /// groups written out and read back, and the sun a layout preset places. They work on the
    /// house and point the data path at the shipped data, so they run apart from the parallel
    /// collections.
    /// </summary>
    [Collection("Lights")]
    public class LightGroupTests
    {
        private static Floor CurrentFloor()
        {
            UnityEngine.StandIn.Player.SetPaths(ProjectLayout.DataPath, Path.GetTempPath());
            House house = Sington<House>.Instance();
            return house.GetCurrentFloor() ?? house.CreateFloor();
        }

        /// <summary>
        /// Every test light has no parent, an empty name, unit scale and floor placement, and is
        /// turned 90 degrees about x so it faces down.
        /// </summary>
        private static EmLight Spawn(LightType eType, Vector3 vPos)
        {
            return Object3D.Spawn<EmLight>(null, "", Vector3.zero, vPos, Quaternion.Euler(90f, 0f, 0f), Vector3.one, new LightInfo(eType), PlaceType.Floor);
        }

        [Fact]
        public void LinkedLightsTakeAChange()
        {
            CurrentFloor();
            EmLight a = Spawn(LightType.Spot, new Vector3(1f, 2.7f, 1f));
            EmLight b = Spawn(LightType.Spot, new Vector3(2f, 2.7f, 1f));
            EmLight other = Spawn(LightType.Spot, new Vector3(3f, 2.7f, 1f));
            // Only a registers the links as its observer, so changes are checked flowing from a to
            // b; other is never linked and serves as the control.
            AssociatedLight links = new AssociatedLight();
            links.AddAssociatedLights(a, b);
            a.AddObserver(links);

            a.SetIntensity(3.5f);
            a.SetIES("ies-7");
            a.Temperature = 4000f;

            Assert.Equal(a.AssociatedLightsIndex, b.AssociatedLightsIndex);
            Assert.Equal(3.5f, b.GetIntensity());
            Assert.Equal("ies-7", b.GetIES());
            Assert.Equal(4000f, b.Temperature);
            Assert.NotEqual(3.5f, other.GetIntensity());
        }

        [Fact]
        public void AppliedGroupReplacesTheFloorsLights()
        {
            Floor floor = CurrentFloor();
            floor.CurrentLightAppliedType = LightAppliedType.AppliedRenderServer;
            EmLight before = Spawn(LightType.Point, new Vector3(1f, 2.5f, 1f));
            floor.AddLight(before);
            EmLight stored = Spawn(LightType.Area, new Vector3(2f, 2.8f, 2f));
            // The stored light is deleted before it goes into the group; applying the group is
            // expected to bring it back onto the floor.
            stored.DeleteMe();
            LightLogicGroup group = new LightLogicGroup();
            group.HSLights.Add(stored);
            UnrealSun.UnrealSunParameters sun = new UnrealSun.UnrealSunParameters();
            sun.AngleX = 30f;
            sun.SunColor = Color.white;
            // A zero intensity should leave the house's sun switched off while its 30 degree angle
            // is still taken.
            sun.Intensity = 0f;
            group.UnrealSun = sun;

            LightGroupMgr mgr = floor.CurrentHSLightGroupMgr;
            // The group must be made current before ApplideHrayLightGroup is called with the same
            // floor.
            mgr.SetCurrenterLightLogicGroup(group, floor);
            mgr.ApplideHrayLightGroup(floor);

            // The point light already on the floor is deleted and replaced by the group's area
            // light.
            Assert.True(before.IsDeleted());
            Assert.False(stored.IsDeleted());
            Assert.Contains(stored, floor.GetAllLights(true));
            Assert.Equal(30f, Sington<House>.Instance().UnrealSun.AngleX);
            Assert.False(Sington<House>.Instance().UnrealSun.IsLightOn);
        }

        [Fact]
        public void SavedGroupsReadBack()
        {
            CurrentFloor();
            LightGroupMgr saved = new LightGroupMgr();
            EmLight light = Spawn(LightType.Spot, new Vector3(1.5f, 2.6f, -1f));
            light.SetIntensity(2.5f);
            light.SetRange(4f);
            LightLogicGroup group = new LightLogicGroup();
            group.GroupName = "evening";
            group.OperationType = LightsLayoutType.Dusk;
            group.GroupCreateTime = "2026-12-13 14:00";
            group.HSLights.Add(light);
            UnrealSun.UnrealSunParameters sun = new UnrealSun.UnrealSunParameters();
            sun.AngleX = 25f;
            sun.Intensity = 2f;
            sun.SunColor = new Color32(250, 145, 75, 255);
            group.UnrealSun = sun;
            saved.GetHrayLightGroupLst().Add(group);
            // Only this document and its Floor root pass from the writing manager to a fresh
            // reading one, so every checked value must survive the XML.
            XmlDocument doc = new XmlDocument();
            XmlNode root = doc.AppendChild(doc.CreateElement("Floor"));
            saved.SerializeOutLightGroup(doc, root);

            LightGroupMgr loaded = new LightGroupMgr();
            loaded.SerializeInGroupLights(doc, root);

            Assert.Single(loaded.GetHrayLightGroupLst());
            // The group went only into the Hray list, and reading it back leaves the Vray list
            // empty.
            Assert.Empty(loaded.GetVrayLightGroupLst());
            LightLogicGroup back = loaded.GetHrayLightGroupLst()[0];
            Assert.Equal("evening", back.GroupName);
            Assert.Equal(LightsLayoutType.Dusk, back.OperationType);
            Assert.Equal("2026-12-13 14:00", back.GroupCreateTime);
            Assert.Equal(25f, back.UnrealSun.AngleX);
            // The read-back sun reports active even though only its angle, intensity and color
            // were set.
            Assert.True(back.UnrealSun.IsActive);
            EmLight backLight = Assert.Single(back.HSLights);
            Assert.Equal(LightType.Spot, backLight.GetLightType());
            Assert.Equal(2.5f, backLight.GetIntensity());
            Assert.Equal(4f, backLight.GetRange());
            Assert.Equal(new Vector3(1.5f, 2.6f, -1f), backLight.GetPosition());
            // As with the stored light above, a light read into a saved group comes back deleted
            // until the group is applied.
            Assert.True(backLight.IsDeleted());
        }

        [Fact]
        public void MorningPresetAimsTheSunAtTheFloor()
        {
            CurrentFloor();
            // The new floor holds a single 4 m line, so the preset's 0.6 of the width is 2.4 m.
            Floor floor = Sington<House>.Instance().CreateFloor();
            floor.OpLayer.AddLine(new Vector2(0f, 0f), new Vector2(4f, 0f));
            UnrealSun sun = Sington<House>.Instance().UnrealSun;

            Sington<LightsAutoLayout>.Instance().SetSunParameter(LightsLayoutType.EarlyMorning);

            // The sun stands 0.6 of the floor's width to the east and 25 degrees up, shining west.
            Assert.True(sun.IsLightOn);
            Assert.Equal(2f, sun.Intensity);
            Assert.Equal(25f, sun.AngleX);
            Transform trans = sun.GetTransform();
            Assert.Equal(25f, trans.rotation.eulerAngles.x, 2);
            Assert.True(trans.forward.x < 0f);
            // The expected height is 2.4 times tan 25°, about 2.4 × 0.4663 ≈ 1.119 m, checked to
            // three decimals.
            Assert.Equal(2.4f * Mathf.Tan(25f * Mathf.Deg2Rad), trans.position.y, 3);

            // A night preset switches the same sun off and zeroes its intensity.
            Sington<LightsAutoLayout>.Instance().SetSunParameter(LightsLayoutType.NightCold);

            Assert.False(sun.IsLightOn);
            Assert.Equal(0f, sun.Intensity);
        }
    }

    /// <summary>
    /// A light group chosen in the light-group library from the start: the page hands its guid
    /// and the description it was uploaded with; the group is placed as an undoable step and the
    /// saved house keeps it under that guid with both its lights.
    /// </summary>
    [Collection("Network")]
    public class LightGroupLibraryTests
    {
        private readonly NetworkFixture m_Fixture;

        public LightGroupLibraryTests(NetworkFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void GroupFromTheLibraryIsSavedWithItsGuidAndLights()
        {
            // Each run starts a player against the fixture server's port and is disposed when the
            // test ends.
            using (PlayerRun run = new PlayerRun(m_Fixture.Server.Port))
            {
                // The page call hands a fixed guid plus a description listing two lights of types
                // 0 and 2, one at the origin and one 1 m along x.
                string strOut = run.Run(false, null, LightEditorTests.IntoTheLightEditor.Concat(new[]
                {
                    "click UIRoot/LightsEditCanvas/m_ShowLightGroupList", "frames 20",
                    @"js UIRoot/HSLightGroupListWebViewCanvas MH_LightGroupItem [""5d1e0c3b9a7f4e2d8c6b4a2918f7e6d5"", ""{\""count\"":2,\""list\"":["
                        + @"{\""pos\"":\""(0, 0, 0)\"",\""rot\"":\""(0, 0, 0, 1)\"",\""lightType\"":\""0\"",\""color\"":\""RGBA(250, 250, 210, 255)\""},"
                        + @"{\""pos\"":\""(1, 0, 0)\"",\""rot\"":\""(0, 0, 0, 1)\"",\""lightType\"":\""2\"",\""color\"":\""RGBA(250, 250, 210, 255)\""}]}""]", "frames 30",
                    "dump UIRoot/LightsEditCanvas/m_UnDoBtn", "click UIRoot/LightsEditCanvas/m_SaveBtn", "frames 100"
                }).ToArray());

                Assert.Contains("m_UnDoBtn  [Button]", strOut);
                // The saved house's DataInfo must start with that same guid and report both
                // lights.
                Assert.Matches("<DataInfo>{\"guid\":\"5d1e0c3b9a7f4e2d8c6b4a2918f7e6d5\"[^<]*\"count\":2,", run.SavedHouse());
            }
        }
    }

    /// <summary>
    /// Disabling parallelization keeps these house-sharing tests from running alongside other
    /// collections.
    /// </summary>
    [CollectionDefinition("Lights", DisableParallelization = true)]
    public class LightsCollection
    {
    }
}
