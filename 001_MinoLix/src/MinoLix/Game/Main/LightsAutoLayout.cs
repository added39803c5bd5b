/*
 * Lays out automatic lighting for every room on the house's current floor from a time-of-day
 * preset. Room ceiling lights and window or door lights are computed as LightParameter values,
 * using one tuning set for the AppliedRenderServer type and another for Applied3dMaxVary.
 * CreateAreaLights or CreateSpotLights then turns those values into EmLight objects. Night presets
 * add drop-ceiling trough lights, and for one named room wall spotlights, while the sun object is
 * configured separately per preset. The floor's light group manager records the preset last
 * applied, and drop-ceiling lights are kept per room so a later call can delete and replace them.
 */
using System.Collections.Generic;
using System.Linq;
using MinoLix.DropCeilings;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.WinDoor;
using PritaDex.OM.GPCWrapper;
using UnityEngine;

namespace MinoLix.Game.Main
{
    /// <summary>
    /// Singleton holder for the layout logic, so callers reach it through the Sington base's
    /// Instance(), as this code does for House and LightsPositionDetection. Its only state is the
    /// per-room drop-ceiling light dictionary at the end of the class.
    /// </summary>
    public class LightsAutoLayout : Sington<LightsAutoLayout>
    {
        /// <summary>
        /// Time-of-day presets that pick colours, intensities and sizes in every parameter switch
        /// below. The three Night values also switch the sun off and enable drop-ceiling and spot
        /// lights.
        /// </summary>
        public enum LightsLayoutType
        {
            /// <summary>
            /// No switch in this class has a case for None, so it keeps each method's initial
            /// default values.
            /// </summary>
            None,
            EarlyMorning,
            Noontime,
            Dusk,
            NightCold,
            NightMiddle,
            NightWarmth,
            /// <summary>
            /// Like None, Custom has no case in any switch here and falls through to the defaults.
            /// </summary>
            Custom
        }

        /// <summary>
        /// Plain value type that carries one planned light from the parameter builders to
        /// CreateAreaLights or CreateSpotLights. Being a struct, each List.Add stores a copy, so a
        /// builder can reuse one variable for several entries.
        /// </summary>
        public struct LightParameter
        {
            /// <summary>
            /// Rectangle size passed to SetWidth; only area lights read it.
            /// </summary>
            public float m_LightWidth;

            /// <summary>
            /// Passed to SetHeight of an area light; spot lights ignore it.
            /// </summary>
            public float m_LightLength;

            /// <summary>
            /// Preset-dependent brightness passed to SetIntensity for both light kinds.
            /// </summary>
            public float m_LightIntensity;

            /// <summary>
            /// World position; for RoomCenter and spot lights it is only a starting point that
            /// LightsPositionDetection may replace.
            /// </summary>
            public Vector3 m_Position;

            /// <summary>
            /// Orientation; room lights use Euler(90,0,0), which turns the forward axis straight
            /// down.
            /// </summary>
            public Quaternion m_Rotation;

            /// <summary>
            /// Tint with full alpha, chosen per preset and per side of an opening.
            /// </summary>
            public Color32 m_LightColor;

            /// <summary>
            /// Object the spawned EmLight is parented to: the room itself, or the largest room for
            /// spotlights.
            /// </summary>
            public LogicObject m_Owner;

            /// <summary>
            /// Spot range passed to SetRange; only spot parameters set it, so area lights keep the
            /// default 0.
            /// </summary>
            public float m_LightRang;

            /// <summary>
            /// Tells CreateAreaLights whether to run position detection; only RoomCenter does.
            /// </summary>
            public LightPositionType m_PositionType;
        }

        /// <summary>
        /// Where a planned area light came from: a room light area, an opening, or a ceiling light
        /// trough.
        /// </summary>
        public enum LightPositionType
        {
            RoomCenter,
            WinDoorSide,
            DropCelling
        }

        /// <summary>
        /// Adds EarlyMorning room and window lights to every room without first clearing existing
        /// lights. Only when the floor's applied type matches its generator check does it also set
        /// the sun, the recorded preset and the daytime outdoor state.
        /// </summary>
        public void AutoLightsDefault()
        {
            Floor currentFloor = Sington<House>.Instance().GetCurrentFloor();
            var rooms = currentFloor.GetRooms();
            for (int i = 0; i < rooms.Count; i++)
            {
                // Fixed preset for this method; the later switches read this variable, so changing
                // it changes the sun, the recorded preset and the outdoor type together.
                LightsLayoutType light = LightsLayoutType.EarlyMorning;
                // The test reads only floor state, not the room, so for a given floor it passes
                // for every room or for none. When it passes, the sun and outdoor setup below
                // repeats once per room with the same result.
                if ((currentFloor.CurrentLightAppliedType == LightAppliedType.AppliedRenderServer && currentFloor.CurrentHSLightGroupMgr.IsGraneratorHrayLights()) || (currentFloor.CurrentLightAppliedType == LightAppliedType.Applied3dMaxVary && currentFloor.CurrentHSLightGroupMgr.IsGraneratorVrayLights()))
                {
                    // Room and window lights only; drop-ceiling and spot lights are not created on
                    // this path.
                    var parameterList = AutoLightsLayout(rooms[i], LightsLayoutType.EarlyMorning);
                    for (int j = 0; j < parameterList.Count; j++)
                    {
                        CreateAreaLights(parameterList[j]);
                    }
                    // The sun setup is picked by the floor's current applied type; any other type
                    // leaves the sun untouched.
                    switch (currentFloor.CurrentLightAppliedType)
                    {
                        case LightAppliedType.AppliedRenderServer:
                            SetSunParameter(light);
                            break;
                        case LightAppliedType.Applied3dMaxVary:
                            SetSunParameterForVray(light);
                            break;
                        default:
                            break;
                    }
                    // Records the preset on the floor's light group manager so later code can tell
                    // which layout is active.
                    currentFloor.CurrentHSLightGroupMgr.CurrentLightOperationType = light;
                    // With light fixed to EarlyMorning, the Day branch runs; the Night branch is
                    // reached only if the preset above changes.
                    switch (light)
                    {
                        case LightsLayoutType.EarlyMorning:
                        case LightsLayoutType.Noontime:
                        case LightsLayoutType.Dusk:
                            Sington<House>.Instance().SetOutDoorType(OutDoorType.Day);
                            break;
                        case LightsLayoutType.NightCold:
                        case LightsLayoutType.NightMiddle:
                        case LightsLayoutType.NightWarmth:
                            Sington<House>.Instance().SetOutDoorType(OutDoorType.Night);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds all lighting on the current floor for the given preset: it deletes existing
        /// lights, lays out room and window lights per room, then adds spots and drop-ceiling
        /// lights for night presets and sets the sun once. Room and window parameters follow the
        /// floor's CurrentLightAppliedType, whereas drop-ceiling lights and the sun follow the
        /// appliedType argument, so the two can differ.
        /// </summary>
        public void AutoLightsTest(LightsLayoutType layoutType, LightAppliedType appliedType = LightAppliedType.AppliedRenderServer)
        {
            // Clearing first keeps repeated calls from stacking duplicate lights, because
            // AutoLightsLayout only adds lights.
            ClearAllLights();
            Floor currentFloor = Sington<House>.Instance().GetCurrentFloor();
            var rooms = currentFloor.GetRooms();
            for (int i = 0; i < rooms.Count; i++)
            {
                // The returned list holds only the parameters that passed their size or facing
                // checks.
                List<LightParameter> parameterList = AutoLightsLayout(rooms[i], layoutType);
                for (int j = 0; j < parameterList.Count; j++)
                {
                    CreateAreaLights(parameterList[j]);
                }
                // Spotlights are tied to one room name compared as an exact string; AddSpotLights
                // creates them only for night presets.
                if (rooms[i].RoomName == "客厅")
                {
                    AddSpotLights(rooms[i], layoutType);
                }
                // Runs for every room, but returns at once unless the preset is a night type.
                AutoLightsDropCelling(layoutType, rooms[i], appliedType);
            }
            // The sun is configured once, after all rooms, from the floor bound; other applied
            // types leave it unchanged.
            switch (appliedType)
            {
                case LightAppliedType.AppliedRenderServer:
                    SetSunParameter(layoutType);
                    break;
                case LightAppliedType.Applied3dMaxVary:
                    SetSunParameterForVray(layoutType);
                    break;
                default:
                    break;
            }
            // Stores the requested preset as the floor's current light operation type.
            currentFloor.CurrentHSLightGroupMgr.CurrentLightOperationType = layoutType;
        }

        /// <summary>
        /// Builds, without spawning anything, the area-light plan for one room: one ceiling light
        /// per light-area polygon that is large enough, plus the lights from each window or door.
        /// The light areas are cleared and regenerated first, so each call starts from the room's
        /// current shape. An applied type other than the two handled gives an empty list.
        /// </summary>
        private List<LightParameter> AutoLightsLayout(Room room, LightsLayoutType layoutType)
        {
            List<LightParameter> lightsList = new List<LightParameter>();
            // Clearing and regenerating areas means shape edits since the last layout are picked
            // up. Balconies skip regeneration, so they keep only what GetLightAreas returns after
            // the clear.
            room.ClearLightAreas();
            if (!room.IsBalcony())
            {
                room.AutoRoomAreaLight();
            }
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            List<Vector2[]> pointsList = room.GetLightAreas();
            for (int i = 0; i < pointsList.Count; i++)
            {
                Vector2[] points = pointsList[i];
                bool isGanerate = false;
                // Default value with isGanerate false, so an unhandled applied type adds nothing
                // for this area.
                LightParameter parameter = default(LightParameter);
                switch (floor.CurrentLightAppliedType)
                {
                    case LightAppliedType.AppliedRenderServer:
                        parameter = GetLightParameterFromRoom(points, room, layoutType, out isGanerate);
                        break;
                    case LightAppliedType.Applied3dMaxVary:
                        parameter = GetLightParameterFromRoomForVray(points, room, layoutType, out isGanerate);
                        break;
                    default:
                        break;
                }
                // Areas under 1 unit of polygon area or under 0.5 on either bounding side are
                // dropped here.
                if (isGanerate)
                {
                    lightsList.Add(parameter);
                }
            }
            // Each opening is asked separately; one opening can add zero, one or two lights.
            var windoors = room.GetWinDoors();
            for (int j = 0; j < windoors.Count; j++)
            {
                bool isHasData = false;
                // Replaced by the builder's list; stays empty for an unhandled applied type.
                List<LightParameter> parameterList = new List<LightParameter>();
                switch (floor.CurrentLightAppliedType)
                {
                    case LightAppliedType.AppliedRenderServer:
                        parameterList = GetLightParameterFormWindows(room, windoors[j], layoutType, out isHasData);
                        break;
                    case LightAppliedType.Applied3dMaxVary:
                        parameterList = GetLightParameterFormWindowsForVray(room, windoors[j], layoutType, out isHasData);
                        break;
                    default:
                        break;
                }
                // A builder may fill its list yet clear isHasData, as for an opening whose probe
                // point lands inside the room, so the flag and not the list decides what is added.
                if (isHasData)
                {
                    lightsList.AddRange(parameterList);
                }
            }
            return lightsList;
        }

        /// <summary>
        /// Rebuilds only the drop-ceiling lights in every room of the current floor, leaving room,
        /// window, spot and sun lights alone. The floor's current applied type chooses the tuning
        /// set.
        /// </summary>
        public void UpdateDropCellingLight(LightsLayoutType layoutType, LightAppliedType appliedType)
        {
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            var rooms = floor.GetRooms();
            for (int i = 0; i < rooms.Count; i++)
            {
                // Only the three night presets reach AutoLightsDropCelling; any other preset
                // leaves the existing drop-ceiling lights in place.
                switch (layoutType)
                {
                    case LightsLayoutType.NightCold:
                        AutoLightsDropCelling(LightsLayoutType.NightCold, rooms[i], floor.CurrentLightAppliedType);
                        break;
                    case LightsLayoutType.NightMiddle:
                        AutoLightsDropCelling(LightsLayoutType.NightMiddle, rooms[i], floor.CurrentLightAppliedType);
                        break;
                    case LightsLayoutType.NightWarmth:
                        AutoLightsDropCelling(LightsLayoutType.NightWarmth, rooms[i], floor.CurrentLightAppliedType);
                        break;
                }
            }
        }

        /// <summary>
        /// Replaces one room's drop-ceiling lights for a night preset: it computes one parameter
        /// per light trough, deletes the room's old drop-ceiling lights, spawns the new ones and
        /// records them. Non-night presets return without touching anything.
        /// </summary>
        private void AutoLightsDropCelling(LightsLayoutType layoutType, Room room, LightAppliedType appliedType)
        {
            // The same night-only guard as in callers, so a direct call with a day preset is
            // harmless.
            if (layoutType == LightsLayoutType.NightCold || layoutType == LightsLayoutType.NightMiddle || layoutType == LightsLayoutType.NightWarmth)
            {
                List<LightParameter> parameterList = new List<LightParameter>();
                // Parameters are computed before deleting, though nothing here depends on the
                // order; an unhandled applied type yields an empty list, and the room ends up with
                // no drop-ceiling lights.
                switch (appliedType)
                {
                    case LightAppliedType.AppliedRenderServer:
                        parameterList = GetLightParameterFormDropCeiling(room, layoutType);
                        break;
                    case LightAppliedType.Applied3dMaxVary:
                        parameterList = GetLightParameterFormDropCeilingForVary(room, layoutType);
                        break;
                    default:
                        break;
                }
                // Removes every light on the floor that is flagged as drop-ceiling and owned by
                // this room, including ones not recorded in the dictionary.
                DeleteDropCellingLights(room);
                // m_DirDropCellingLights maps each room to the drop-ceiling lights last spawned
                // for it. The entry must be removed before the Add below, because Dictionary.Add
                // throws on a key that already exists.
                if (m_DirDropCellingLights.ContainsKey(room))
                {
                    for (int i = 0; i < m_DirDropCellingLights[room].Count; i++)
                    {
                        m_DirDropCellingLights[room][i].DeleteMe();
                    }
                    m_DirDropCellingLights.Remove(room);
                }
                // Collects the new lights so the dictionary entry reflects exactly this call's
                // output.
                List<EmLight> lights = new List<EmLight>();
                for (int j = 0; j < parameterList.Count; j++)
                {
                    EmLight light = CreateAreaLights(parameterList[j]);
                    // Setting the flag lets DeleteDropCellingLights find these lights on the next
                    // rebuild.
                    light.IsDropCelling = true;
                    lights.Add(light);
                }
                // An empty list is still stored when the room has no troughs, so the room always
                // has an entry after a night rebuild.
                m_DirDropCellingLights.Add(room, lights);
            }
        }

        /// <summary>
		/// 从房间的投影区域中获得房间光的参数.
        /// 此光默认为天光
		/// </summary>
        /// <param name="points">投影区域的点集合</param>
        /// <param name="room">房间</param>
        /// <param name="layoutType">光的类型</param>
        /// <param name="isGanerate">判断是否生成区域光</param>
		/// <returns></returns>
        private LightParameter GetLightParameterFromRoom(Vector2[] points, Room room, LightsLayoutType layoutType, out bool isGanerate)
        {
            // Plans one downward rectangular light under the ceiling, centred on the light area's
            // bounding box. Its size is a preset-dependent fraction, gain, of the box's sides, and
            // isGanerate is set only for areas big enough to light.
            isGanerate = false;
            LightParameter lightParameter = default(LightParameter);
            // Axis-aligned bounding box of the area polygon; the light is sized from it and not
            // from the exact polygon.
            Rect rect = GetRect(points);
            Floor floor = room.GetOwner<Floor>();
            // Height is 0.1 below the floor's top (start height plus height), so the light sits
            // just under the ceiling.
            Vector3 pos = CGMath.Vector2ToVector3(rect.center, floor.GetStartHeight() + floor.GetHeight() - 0.1f);
            // The polygon's true area, used only in the minimum-size check further down.
            float polArea = CGMath.PolyArea(points);
            // Corners of the bounding box in the order top-left, top-right, bottom-right,
            // bottom-left, so pts[0]→pts[1] spans the width and pts[3]→pts[0] the height.
            Vector2[] pts = new Vector2[] { new Vector2(rect.min.x, rect.max.y), new Vector2(rect.max.x, rect.max.y), new Vector2(rect.max.x, rect.min.y), new Vector2(rect.min.x, rect.min.y) };
            Color32 startColor = new Color32(255, 255, 255, 255);
            // Defaults for presets without a case (None, Custom): white, gain 0.3 and intensity 1.
            // Each preset below picks the tint, the gain that scales the light's size, and the
            // intensity.
            float gain = 0.3f;
            float intensity = 1.0f;
            // 顶棚面积与区域光算法
            switch (layoutType)
            {
                case LightsLayoutType.EarlyMorning:
                    startColor = new Color32(255, 255, 255, 255);
                    gain = 0.6f;
                    intensity = 3.0f;
                    break;
                case LightsLayoutType.Dusk:
                    startColor = new Color32(255, 240, 255, 255);
                    gain = 0.6f;
                    intensity = 3.0f;
                    break;
                case LightsLayoutType.Noontime:
                    startColor = new Color32(255, 255, 255, 255);
                    gain = 0.6f;
                    intensity = 4.0f;
                    break;
                case LightsLayoutType.NightCold:
                    startColor = new Color32(255, 255, 255, 255);
                    gain = 0.5f;
                    intensity = 5.0f;
                    break;
                case LightsLayoutType.NightMiddle:
                    startColor = new Color32(255, 235, 210, 255);
                    gain = 0.5f;
                    intensity = 5.0f;
                    break;
                case LightsLayoutType.NightWarmth:
                    startColor = new Color32(255, 188, 134, 255);
                    gain = 0.5f;
                    intensity = 5.0f;
                    break;
            }
            // x is the bounding box's width and y its height.
            float x = Vector2.Distance(pts[0], pts[1]);
            float y = Vector2.Distance(pts[3], pts[0]);
            // Points from the right edge to the left, so its direction is -x whenever the box has
            // nonzero width.
            Vector2 localX = pts[0] - pts[1];
            float ratio = x / y;
            float yh = Mathf.Sqrt(polArea * gain / ratio);
            float xh = polArea * gain / yh;
            // Final size is gain times each side: a 4 by 3 box with gain 0.6 gives a light 2.4
            // wide and 1.8 long.
            yh = y * gain;
            xh = x * gain;
            // localX lies along -x whenever x > 0, so the dot product has magnitude 1 and no swap
            // happens. The swap runs only for a zero-width box, where normalized gives the zero
            // vector, and such a box also fails the size check below.
            if (Mathf.Abs(Vector2.Dot(localX.normalized, Vector2.right)) < 0.1f)
            {
                float temp = xh;
                xh = yh;
                yh = temp;
            }
            // A light is produced only if the area exceeds 1 and both box sides exceed 0.5; a 2 by
            // 0.4 strip is rejected even though its area is 0.8.
            if (polArea > 1.0f && x > 0.5f && y > 0.5f)
            {
                isGanerate = true;
            }
            lightParameter.m_LightIntensity = intensity;
            lightParameter.m_LightWidth = xh;
            lightParameter.m_LightLength = yh;
            lightParameter.m_Position = pos;
            // Euler(90,0,0) rotates the light's forward axis to point straight down.
            lightParameter.m_Rotation = Quaternion.Euler(90, 0, 0);
            lightParameter.m_LightColor = startColor;
            lightParameter.m_Owner = room;
            lightParameter.m_PositionType = LightPositionType.RoomCenter;
            return lightParameter;
        }

        /// <summary>
		/// 从窗户中获得房间光的参数
		/// 此光默认为天光
		/// </summary>
        /// <param name="room">房间的数据</param>
        /// <param name="windoor">门窗对象</param>
        /// <param name="layoutType">光的类型</param>
        /// <param name="isHasData">判断是否能够生成光</param>
		/// <returns></returns>
        private List<LightParameter> GetLightParameterFormWindows(Room room, WinDoorBase windoor, LightsLayoutType layoutType, out bool isHasData)
        {
            // Plans the lights for one window or door: a light beside the opening facing along
            // -oriNormal, plus, for free MoveableDoor or FrenchWindow openings, a second light on
            // the other side. isHasData is true only when IsFacingOuter reports an outer-facing
            // opening and the probe check below does not reject it.
            isHasData = false;
            List<LightParameter> parameterList = new List<LightParameter>();
            // Distance kept between the light and the opening's half thickness: 0.3 on the
            // room-facing side, 0.1 otherwise.
            float offset = 0.3f;
            Quaternion quat = Quaternion.identity;
            Vector3 oriNormal = Vector3.zero;
            bool isRoomFace = false;
            bool isFree = false;
            // IsFacingOuter also supplies the normal used for both offset and rotation, plus flags
            // for room-facing and free openings.
            if (windoor.IsFacingOuter(out oriNormal, out isRoomFace, out isFree))
            {
                isHasData = true;
                int multiplyVal = 1;
                // When the room is not on the facing side, the light is pushed the opposite way
                // along the normal, with a smaller gap.
                if (!isRoomFace)
                {
                    offset = 0.1f;
                    multiplyVal = -1;
                    // Probes a point 0.2 along the opening's transform forward; if it lands inside
                    // the room polygon (tolerance 0.001) the result is discarded. The list below
                    // is still built, and the caller ignores it.
                    if (CGMath.IsPointInPolygon(CGMath.Vector3ToVector2(windoor.GetPosition() + (windoor.GetTransform().forward * 0.2f)), room.GetRoomPoints().ToList(), 0.001f))
                    {
                        isHasData = false;
                    }
                }
                // Size and position come from the spawn info's user data; when it is not a
                // Drag2DInfo, isHasData may still be true but the returned list is empty.
                Drag2DInfo dragInfo = windoor.GetSpawnInfo().GetUserData() as Drag2DInfo;
                if (dragInfo != null)
                {
                    Vector3 pos = dragInfo.Get3DPosition();
                    Vector3 size = dragInfo.GetSize();
                    Vector3 scale = dragInfo.GetScale();
                    // Scaled extents of the opening: w is the x size and h the y size, each
                    // multiplied by scale.
                    float w = size.x * scale.x;
                    float h = size.y * scale.y;
                    // After this swap w holds the scaled height and h the scaled width.
                    float temp = w;
                    w = h;
                    h = temp;
                    // Defaults for None and Custom; each preset sets a size fraction, a tint and
                    // an intensity, with the room-facing side brighter.
                    float areaFactor = 0.7f;
                    float intensity = 2.0f;
                    Color32 startColor = new Color32(255, 255, 255, 255);
                    switch (layoutType)
                    {
                        case LightsLayoutType.EarlyMorning:
                            if (isRoomFace)
                            {
                                areaFactor = 0.6f;
                                startColor = new Color32(163, 200, 255, 255);
                                intensity = 4.0f;
                            }
                            else
                            {
                                areaFactor = 0.6f;
                                startColor = new Color32(163, 200, 255, 255);
                                intensity = 2.0f;
                            }
                            break;
                        case LightsLayoutType.Noontime:
                            if (isRoomFace)
                            {
                                areaFactor = 0.6f;
                                startColor = new Color32(255, 232, 210, 255);
                                intensity = 5.0f;
                            }
                            else
                            {
                                areaFactor = 0.6f;
                                startColor = new Color32(255, 232, 210, 255);
                                intensity = 2.5f;
                            }
                            break;
                        case LightsLayoutType.Dusk:
                            if (isRoomFace)
                            {
                                areaFactor = 0.6f;
                                startColor = new Color32(255, 185, 120, 255);
                                intensity = 4.0f;
                            }
                            else
                            {
                                areaFactor = 0.6f;
                                startColor = new Color32(255, 210, 180, 255);
                                intensity = 2.0f;
                            }
                            break;
                        case LightsLayoutType.NightCold:
                            areaFactor = 0.3f;
                            if (isRoomFace)
                            {
                                intensity = 8.0f;
                                startColor = new Color32(110, 130, 255, 255);
                            }
                            else
                            {
                                intensity = 4f;
                                startColor = new Color32(148, 186, 255, 255);
                            }
                            break;
                        case LightsLayoutType.NightMiddle:
                            startColor = new Color32(100, 180, 255, 255);
                            areaFactor = 0.3f;
                            if (isRoomFace)
                            {
                                intensity = 8.0f;
                                startColor = new Color32(110, 130, 255, 255);
                            }
                            else
                            {
                                intensity = 4f;
                                startColor = new Color32(148, 186, 255, 255);
                            }
                            break;
                        case LightsLayoutType.NightWarmth:
                            startColor = new Color32(102, 179, 255, 255);
                            areaFactor = 0.3f;
                            if (isRoomFace)
                            {
                                intensity = 8.0f;
                                startColor = new Color32(110, 130, 255, 255);
                            }
                            else
                            {
                                intensity = 4f;
                                startColor = new Color32(148, 186, 255, 255);
                            }
                            break;
                    }
                    // Anchor is the opening's position raised by 0.6 of its unscaled height (0.5 +
                    // 0.1), then moved along the normal by half its depth plus offset. For depth
                    // 0.2 on the room-facing side that is 0.1 + 0.3 = 0.4 along oriNormal.
                    Vector3 ori = new Vector3(pos.x, pos.y + (size.y * 0.5f) + (size.y * 0.1f), pos.z) + (oriNormal * multiplyVal * (size.z * 0.5f + offset));
                    // A 1.5 wide by 1.2 high opening with factor 0.6 gives w = 0.72 and h = 0.9.
                    w = w * areaFactor;
                    h = h * areaFactor;
                    // The light looks along -oriNormal, with world up keeping it level.
                    quat = Quaternion.LookRotation(-oriNormal, Vector3.up);
                    LightParameter parameter = default(LightParameter);
                    parameter.m_LightIntensity = intensity;
                    // The width takes the scaled x extent and the length the scaled y extent,
                    // undoing the earlier swap.
                    parameter.m_LightWidth = h;
                    parameter.m_LightLength = w;
                    parameter.m_Position = ori;
                    parameter.m_Rotation = quat;
                    parameter.m_LightColor = startColor;
                    parameter.m_Owner = room;
                    parameter.m_PositionType = LightPositionType.WinDoorSide;
                    // parameter is a struct, so this Add stores a copy, and changing its fields
                    // for the second light below leaves this entry as it is.
                    parameterList.Add(parameter);
                    // Only free sliding doors and French windows get a light on the far side as
                    // well.
                    if (isFree)
                    {
                        if (windoor is MoveableDoor || windoor is FrenchWindow)
                        {
                            // Mirrors the anchor to the other side of the opening, using a fixed
                            // 0.1 gap instead of offset.
                            ori = new Vector3(pos.x, pos.y + (size.y * 0.5f) + (size.y * 0.1f), pos.z) - (oriNormal * multiplyVal * (size.z * 0.5f + 0.1f));
                            switch (layoutType)
                            {
                                case LightsLayoutType.EarlyMorning:
                                    areaFactor = 0.6f;
                                    startColor = new Color32(163, 200, 255, 255);
                                    intensity = 2.0f;
                                    break;
                                case LightsLayoutType.Noontime:
                                    areaFactor = 0.6f;
                                    startColor = new Color32(255, 232, 210, 255);
                                    intensity = 2.5f;
                                    break;
                                case LightsLayoutType.Dusk:
                                    areaFactor = 0.6f;
                                    startColor = new Color32(255, 210, 180, 255);
                                    intensity = 2.0f;
                                    break;
                                case LightsLayoutType.NightCold:
                                case LightsLayoutType.NightMiddle:
                                case LightsLayoutType.NightWarmth:
                                    areaFactor = 0.3f;
                                    startColor = new Color32(148, 186, 255, 255);
                                    intensity = 4.0f;
                                    break;
                            }
                            // w and h already carry the first factor, so the second light is
                            // scaled again: with 0.6 twice, a 1.2 height becomes 0.432.
                            w = w * areaFactor;
                            h = h * areaFactor;
                            // Keeps the first light's rotation, so both lights face the same way.
                            parameter.m_LightIntensity = intensity;
                            parameter.m_LightWidth = h;
                            parameter.m_LightLength = w;
                            parameter.m_Position = ori;
                            parameter.m_Rotation = quat;
                            parameter.m_LightColor = startColor;
                            parameter.m_Owner = room;
                            parameter.m_PositionType = LightPositionType.WinDoorSide;
                            parameterList.Add(parameter);
                        }
                    }
                }
            }
            return parameterList;
        }

        /// <summary>
        /// Plans one rectangular light per light trough in the room, for the AppliedRenderServer
        /// type. Each light covers the trough's bounding box at the trough's light height and faces
        /// along its normal, and only the tint depends on the preset.
        /// </summary>
        private List<LightParameter> GetLightParameterFormDropCeiling(Room room, LightsLayoutType layoutType)
        {
            List<LightParameter> parameterList = new List<LightParameter>();
            // An empty trough list gives an empty result, which leaves the room with no
            // drop-ceiling lights after AutoLightsDropCelling.
            List<LampTroughData> lightTroughDatas = room.GetLightTroughDatas();
            for (int i = 0; i < lightTroughDatas.Count; i++)
            {
                LightParameter paramter = default(LightParameter);
                LampTroughData data = lightTroughDatas[i];
                // Axis-aligned box of the trough outline; width and height become the light's size
                // directly, without scaling.
                Rect rect = GetRect(data.Points);
                // Placed at the trough's LightHeight and not at the ceiling height used for room
                // lights.
                Vector3 center = CGMath.Vector2ToVector3(rect.center, data.LightHeight);
                float rw = rect.width;
                float rh = rect.height;
                // LookRotation with only a forward vector uses world up, so the light points along
                // the trough normal.
                Quaternion rotation = Quaternion.LookRotation(data.Normal);
                Color32 startColor = new Color32(255, 255, 255, 255);
                // Day presets keep white; only the three night presets change the tint.
                switch (layoutType)
                {
                    case LightsLayoutType.NightCold:
                        startColor = new Color32(255, 255, 255, 255);
                        break;
                    case LightsLayoutType.NightMiddle:
                        startColor = new Color32(255, 215, 150, 255);
                        break;
                    case LightsLayoutType.NightWarmth:
                        startColor = new Color32(255, 155, 80, 255);
                        break;
                }
                // Intensity steps with trough height: up to 150 gives 1.8, above 150 up to 200
                // gives 2.0, and above 200 gives 3.0.
                if (data.LightTroughHeight <= 150.0f)
                {
                    paramter.m_LightIntensity = 1.8f;
                }
                else if (data.LightTroughHeight > 150.0f && data.LightTroughHeight <= 200.0f)
                {
                    paramter.m_LightIntensity = 2.0f;
                }
                else
                {
                    paramter.m_LightIntensity = 3.0f;
                }
                paramter.m_LightIntensity = 1.0f;
                // Width is the box's x extent and length its second-axis extent.
                paramter.m_LightWidth = rw;
                paramter.m_LightLength = rh;
                paramter.m_Position = center;
                paramter.m_Rotation = rotation;
                paramter.m_LightColor = startColor;
                paramter.m_Owner = room;
                paramter.m_PositionType = LightPositionType.DropCelling;
                parameterList.Add(paramter);
            }
            return parameterList;
        }

        /// <summary>
        /// Sets the sun for the AppliedRenderServer type from the preset: on or off, colour,
        /// intensity, position and elevation angle, all measured from the current floor's bounding
        /// rectangle, then asks the sun to apply the angle around the floor centre.
        /// </summary>
        public void SetSunParameter(LightsLayoutType layoutType)
        {
            // Floor bound gives both the centre the sun orbits and the distance it is placed from
            // it.
            Rect rect = Sington<House>.Instance().GetCurrentFloor().GetBound();
            UnrealSun unrealSun = Sington<House>.Instance().UnrealSun;
            Color32 color = new Color32(255, 255, 255, 255);
            float intensity = 2.0f;
            // Starts from the sun's present position, so presets without a position (night, None,
            // Custom) keep it where it was.
            Vector3 vector = unrealSun.Postion;
            // Default elevation of 45 is what night, None and Custom leave in place.
            float angleX = 45.0f;
            switch (layoutType)
            {
                case LightsLayoutType.EarlyMorning:
                    unrealSun.IsLightOn = true;
                    color = new Color32(255, 190, 142, 255);
                    intensity = 2.0f;
                    // Morning sun sits 0.6 of the bound's width to +x and 0.6 of its height toward
                    // −z from the centre; for a 10 by 8 bound that is 6 along +x and 4 along −z.
                    vector = CGMath.Vector2ToVector3(rect.center, 0) + (Vector3.right * rect.width * 0.6f) + (Vector3.back * rect.height * 0.6f);
                    angleX = 25f;
                    break;
                case LightsLayoutType.Noontime:
                    unrealSun.IsLightOn = true;
                    color = new Color32(255, 210, 150, 255);
                    intensity = 4.0f;
                    // Noon keeps the centre's x and only moves toward −z, with the steepest angle,
                    // 60.
                    vector = CGMath.Vector2ToVector3(rect.center, 0) + (Vector3.back * rect.height * 0.6f);
                    angleX = 60f;
                    break;
                case LightsLayoutType.Dusk:
                    unrealSun.IsLightOn = true;
                    color = new Color32(250, 145, 75, 255);
                    intensity = 2.0f;
                    // Dusk mirrors morning to −x at the same low angle of 25.
                    vector = CGMath.Vector2ToVector3(rect.center, 0) + (Vector3.left * rect.width * 0.6f) + (Vector3.back * rect.height * 0.6f);
                    angleX = 25f;
                    break;
                // Night switches the sun off and zeroes its intensity, while the colour stays at
                // the white default.
                case LightsLayoutType.NightCold:
                case LightsLayoutType.NightMiddle:
                case LightsLayoutType.NightWarmth:
                    unrealSun.IsLightOn = false;
                    intensity = 0.0f;
                    break;
            }
            // For None and Custom, IsLightOn is not touched, and the sun gets white light at
            // intensity 2.
            unrealSun.SunColor = color;
            unrealSun.Intensity = intensity;
            unrealSun.Postion = vector;
            unrealSun.AngleX = angleX;
            // The sun receives the chosen angle and the floor centre at height 0.
            Sington<House>.Instance().UnrealSun.SetSun(angleX, CGMath.Vector2ToVector3(rect.center, 0));
        }

        /// <summary>
		/// 从房间的投影区域中获得房间光的参数.
        /// 此光默认为天光
		/// </summary>
        /// <param name="points">投影区域的点集合</param>
        /// <param name="room">房间</param>
        /// <param name="layoutType">光的类型</param>
        /// <param name="isGanerate">判断是否生成区域光</param>
		/// <returns></returns>
        private LightParameter GetLightParameterFromRoomForVray(Vector2[] points, Room room, LightsLayoutType layoutType, out bool isGanerate)
        {
            // Same plan as the AppliedRenderServer room light: bounding-box centre just under the
            // ceiling, downward rotation, same size check. It uses the Applied3dMaxVary tuning, a
            // gain of 0.4 for every named preset and its own tints.
            isGanerate = false;
            LightParameter lightParameter = default(LightParameter);
            Rect rect = GetRect(points);
            Floor floor = room.GetOwner<Floor>();
            Vector3 pos = CGMath.Vector2ToVector3(rect.center, floor.GetStartHeight() + floor.GetHeight() - 0.1f);
            float polArea = CGMath.PolyArea(points);
            Vector2[] pts = new Vector2[] { new Vector2(rect.min.x, rect.max.y), new Vector2(rect.max.x, rect.max.y), new Vector2(rect.max.x, rect.min.y), new Vector2(rect.min.x, rect.min.y) };
            Color32 startColor = new Color32(255, 255, 255, 255);
            float gain = 0.3f;
            float intensity = 1.0f;
            // 顶棚面积与区域光算法
            switch (layoutType)
            {
                // Intensities match the other tuning set (3, 4, 5), but every preset uses gain 0.4
                // instead of 0.5 or 0.6.
                case LightsLayoutType.EarlyMorning:
                    startColor = new Color32(255, 255, 255, 255);
                    gain = 0.4f;
                    intensity = 3.0f;
                    break;
                case LightsLayoutType.Dusk:
                    startColor = new Color32(255, 255, 255, 255);
                    gain = 0.4f;
                    intensity = 3.0f;
                    break;
                case LightsLayoutType.Noontime:
                    startColor = new Color32(255, 255, 255, 255);
                    gain = 0.4f;
                    intensity = 4.0f;
                    break;
                case LightsLayoutType.NightCold:
                    startColor = new Color32(255, 255, 255, 255);
                    gain = 0.4f;
                    intensity = 5.0f;
                    break;
                case LightsLayoutType.NightMiddle:
                    startColor = new Color32(255, 240, 255, 255);
                    gain = 0.4f;
                    intensity = 5.0f;
                    break;
                case LightsLayoutType.NightWarmth:
                    startColor = new Color32(255, 232, 210, 255);
                    gain = 0.4f;
                    intensity = 5.0f;
                    break;
            }
            // Same geometry as the other room light: x is the box width, y its height.
            float x = Vector2.Distance(pts[0], pts[1]);
            float y = Vector2.Distance(pts[3], pts[0]);
            Vector2 localX = pts[0] - pts[1];
            float ratio = x / y;
            float yh = Mathf.Sqrt(polArea * gain / ratio);
            float xh = polArea * gain / yh;
            // Final size is 0.4 of each side here: a 5 by 4 box gives a light 2.0 wide and 1.6
            // long.
            yh = y * gain;
            xh = x * gain;
            if (Mathf.Abs(Vector2.Dot(localX.normalized, Vector2.right)) < 0.1f)
            {
                float temp = xh;
                xh = yh;
                yh = temp;
            }
            // Same threshold as the other tuning set: area over 1 and both box sides over 0.5.
            if (polArea > 1.0f && x > 0.5f && y > 0.5f)
            {
                isGanerate = true;
            }
            lightParameter.m_LightIntensity = intensity;
            lightParameter.m_LightWidth = xh;
            lightParameter.m_LightLength = yh;
            lightParameter.m_Position = pos;
            lightParameter.m_Rotation = Quaternion.Euler(90, 0, 0);
            lightParameter.m_LightColor = startColor;
            lightParameter.m_Owner = room;
            lightParameter.m_PositionType = LightPositionType.RoomCenter;
            return lightParameter;
        }

        /// <summary>
        /// 从窗户中获得房间光的参数
        /// 此光默认为天光
        /// </summary>
        /// <param name="room">房间的数据</param>
        /// <param name="windoor">门窗对象</param>
        /// <param name="layoutType">光的类型</param>
        /// <param name="isHasData">判断是否能够生成光</param>
		/// <returns></returns>
        private List<LightParameter> GetLightParameterFormWindowsForVray(Room room, WinDoorBase windoor, LightsLayoutType layoutType, out bool isHasData)
        {
            // Applied3dMaxVary version of the opening light plan: same placement, probe check and
            // second light for free sliding or French openings. Night presets share one case, with
            // intensities 10 and 5 instead of 8 and 4.
            isHasData = false;
            List<LightParameter> parameterList = new List<LightParameter>();
            float offset = 0.3f;
            int multiplyVal = 1;
            Quaternion quat = Quaternion.identity;
            Vector3 oriNormal = Vector3.zero;
            bool isRoomFace = false;
            bool isFree = false;
            // Only outer-facing openings get lights; otherwise the list stays empty and isHasData
            // false.
            if (windoor.IsFacingOuter(out oriNormal, out isRoomFace, out isFree))
            {
                isHasData = true;
                if (!isRoomFace)
                {
                    offset = 0.1f;
                    multiplyVal = -1;
                    if (CGMath.IsPointInPolygon(CGMath.Vector3ToVector2(windoor.GetPosition() + (windoor.GetTransform().forward * 0.2f)), room.GetRoomPoints().ToList(), 0.001f))
                    {
                        isHasData = false;
                    }
                }
                Drag2DInfo dragInfo = windoor.GetSpawnInfo().GetUserData() as Drag2DInfo;
                if (dragInfo != null)
                {
                    Vector3 pos = dragInfo.Get3DPosition();
                    Vector3 size = dragInfo.GetSize();
                    Vector3 scale = dragInfo.GetScale();
                    float w = size.x * scale.x;
                    float h = size.y * scale.y;
                    float temp = w;
                    w = h;
                    h = temp;
                    float areaFactor = 0.7f;
                    float intensity = 2.0f;
                    Color32 startColor = new Color32(255, 255, 255, 255);
                    // Apart from night, the tints and factors match the other set, except that
                    // noon's far side is white here.
                    switch (layoutType)
                    {
                        case LightsLayoutType.EarlyMorning:
                            if (isRoomFace)
                            {
                                areaFactor = 0.6f;
                                startColor = new Color32(163, 200, 255, 255);
                                intensity = 4.0f;
                            }
                            else
                            {
                                areaFactor = 0.6f;
                                startColor = new Color32(163, 200, 255, 255);
                                intensity = 2.0f;
                            }
                            break;
                        case LightsLayoutType.Noontime:
                            if (isRoomFace)
                            {
                                areaFactor = 0.6f;
                                startColor = new Color32(255, 232, 210, 255);
                                intensity = 5.0f;
                            }
                            else
                            {
                                areaFactor = 0.6f;
                                startColor = new Color32(255, 255, 255, 255);
                                intensity = 2.5f;
                            }
                            break;
                        case LightsLayoutType.Dusk:
                            if (isRoomFace)
                            {
                                areaFactor = 0.6f;
                                startColor = new Color32(255, 185, 120, 255);
                                intensity = 4.0f;
                            }
                            else
                            {
                                areaFactor = 0.6f;
                                startColor = new Color32(255, 210, 180, 255);
                                intensity = 2.0f;
                            }
                            break;
                        // All three night presets share these values, so this tuning set does not
                        // tell them apart for openings.
                        case LightsLayoutType.NightCold:
                        case LightsLayoutType.NightMiddle:
                        case LightsLayoutType.NightWarmth:
                            if (isRoomFace)
                            {
                                areaFactor = 0.3f;
                                startColor = new Color32(110, 130, 255, 255);
                                intensity = 10f;
                            }
                            else
                            {
                                areaFactor = 0.3f;
                                startColor = new Color32(148, 186, 255, 255);
                                intensity = 5.0f;
                            }
                            break;
                    }
                    // Same anchor rule as the other set: up 0.6 of the unscaled height, out half
                    // the depth plus offset along the signed normal.
                    Vector3 ori = new Vector3(pos.x, pos.y + (size.y * 0.5f) + (size.y * 0.1f), pos.z) + (oriNormal * multiplyVal * (size.z * 0.5f + offset));
                    w = w * areaFactor;
                    h = h * areaFactor;
                    quat = Quaternion.LookRotation(-oriNormal, Vector3.up);
                    LightParameter parameter = default(LightParameter);
                    parameter.m_LightIntensity = intensity;
                    parameter.m_LightWidth = h;
                    parameter.m_LightLength = w;
                    parameter.m_Position = ori;
                    parameter.m_Rotation = quat;
                    parameter.m_LightColor = startColor;
                    parameter.m_Owner = room;
                    parameter.m_PositionType = LightPositionType.WinDoorSide;
                    parameterList.Add(parameter);
                    // Free MoveableDoor or FrenchWindow openings also get a far-side light, again
                    // sized from the already scaled w and h.
                    if (isFree)
                    {
                        if (windoor is MoveableDoor || windoor is FrenchWindow)
                        {
                            // The far-side anchor uses the opposite sign and a fixed 0.1 gap.
                            ori = new Vector3(pos.x, pos.y + (size.y * 0.5f) + (size.y * 0.1f), pos.z) - (oriNormal * multiplyVal * (size.z * 0.5f + 0.1f));
                            switch (layoutType)
                            {
                                case LightsLayoutType.EarlyMorning:
                                    areaFactor = 0.6f;
                                    startColor = new Color32(163, 200, 255, 255);
                                    intensity = 2.0f;
                                    break;
                                case LightsLayoutType.Noontime:
                                    areaFactor = 0.6f;
                                    startColor = new Color32(255, 255, 255, 255);
                                    intensity = 2.5f;
                                    break;
                                case LightsLayoutType.Dusk:
                                    areaFactor = 0.6f;
                                    startColor = new Color32(255, 210, 180, 255);
                                    intensity = 2.0f;
                                    break;
                                case LightsLayoutType.NightCold:
                                case LightsLayoutType.NightMiddle:
                                case LightsLayoutType.NightWarmth:
                                    areaFactor = 0.3f;
                                    startColor = new Color32(148, 186, 255, 255);
                                    intensity = 5.0f;
                                    break;
                            }
                            w = w * areaFactor;
                            h = h * areaFactor;
                            parameter.m_LightIntensity = intensity;
                            parameter.m_LightWidth = h;
                            parameter.m_LightLength = w;
                            parameter.m_Position = ori;
                            parameter.m_Rotation = quat;
                            parameter.m_LightColor = startColor;
                            parameter.m_Owner = room;
                            parameter.m_PositionType = LightPositionType.WinDoorSide;
                            parameterList.Add(parameter);
                        }
                    }
                }
            }
            return parameterList;
        }

        /// <summary>
        /// Applied3dMaxVary version of the trough plan: one unscaled rectangle per trough at its
        /// light height along its normal, with warmer night tints than the other set.
        /// </summary>
        private List<LightParameter> GetLightParameterFormDropCeilingForVary(Room room, LightsLayoutType layoutType)
        {
            List<LightParameter> parameterList = new List<LightParameter>();
            // No troughs gives an empty list.
            List<LampTroughData> lightTroughDatas = room.GetLightTroughDatas();
            for (int i = 0; i < lightTroughDatas.Count; i++)
            {
                LightParameter paramter = default(LightParameter);
                LampTroughData data = lightTroughDatas[i];
                Rect rect = GetRect(data.Points);
                Vector3 center = CGMath.Vector2ToVector3(rect.center, data.LightHeight);
                float rw = rect.width;
                float rh = rect.height;
                Quaternion rotation = Quaternion.LookRotation(data.Normal);
                Color32 startColor = new Color32(255, 255, 255, 255);
                switch (layoutType)
                {
                    case LightsLayoutType.NightCold:
                        startColor = new Color32(255, 255, 255, 255);
                        break;
                    case LightsLayoutType.NightMiddle:
                        startColor = new Color32(255, 232, 210, 255);
                        break;
                    case LightsLayoutType.NightWarmth:
                        startColor = new Color32(255, 180, 120, 255);
                        break;
                }
                // Intensity follows trough height, for example 120 gives 1.8, 180 gives 2.0 and
                // 250 gives 3.0.
                if (data.LightTroughHeight <= 150.0f)
                {
                    paramter.m_LightIntensity = 1.8f;
                }
                else if (data.LightTroughHeight > 150.0f && data.LightTroughHeight <= 200.0f)
                {
                    paramter.m_LightIntensity = 2.0f;
                }
                else
                {
                    paramter.m_LightIntensity = 3.0f;
                }
                // Trough bounding-box width and height are used as the light's size as they are.
                paramter.m_LightWidth = rw;
                paramter.m_LightLength = rh;
                paramter.m_Position = center;
                paramter.m_Rotation = rotation;
                paramter.m_LightColor = startColor;
                paramter.m_Owner = room;
                paramter.m_PositionType = LightPositionType.DropCelling;
                parameterList.Add(paramter);
            }
            return parameterList;
        }

        /// <summary>
        /// Applied3dMaxVary version of the sun setup: same positions relative to the floor bound,
        /// but lower intensities and different elevation angles.
        /// </summary>
        public void SetSunParameterForVray(LightsLayoutType layoutType)
        {
            Rect rect = Sington<House>.Instance().GetCurrentFloor().GetBound();
            UnrealSun unrealSun = Sington<House>.Instance().UnrealSun;
            Color32 color = new Color32(255, 255, 255, 255);
            float intensity = 2.0f;
            // As in the other version, presets without their own position keep the sun where it
            // is.
            Vector3 vector = unrealSun.Postion;
            float angleX = 45.0f;
            switch (layoutType)
            {
                // Morning uses intensity 0.5 at elevation 30, with the same +x and −z offset of
                // 0.6 of the bound.
                case LightsLayoutType.EarlyMorning:
                    unrealSun.IsLightOn = true;
                    color = new Color32(255, 190, 142, 255);
                    intensity = 0.5f;
                    vector = CGMath.Vector2ToVector3(rect.center, 0) + (Vector3.right * rect.width * 0.6f) + (Vector3.back * rect.height * 0.6f);
                    angleX = 30f;
                    break;
                // Noon uses intensity 1 at elevation 80, offset only toward −z.
                case LightsLayoutType.Noontime:
                    unrealSun.IsLightOn = true;
                    color = new Color32(255, 210, 150, 255);
                    intensity = 1.0f;
                    vector = CGMath.Vector2ToVector3(rect.center, 0) + (Vector3.back * rect.height * 0.6f);
                    angleX = 80f;
                    break;
                case LightsLayoutType.Dusk:
                    unrealSun.IsLightOn = true;
                    color = new Color32(250, 145, 75, 255);
                    intensity = 0.5f;
                    vector = CGMath.Vector2ToVector3(rect.center, 0) + (Vector3.left * rect.width * 0.6f) + (Vector3.back * rect.height * 0.6f);
                    angleX = 30f;
                    break;
                // Night turns the sun off at zero intensity and leaves the position and the 45
                // default angle.
                case LightsLayoutType.NightCold:
                case LightsLayoutType.NightMiddle:
                case LightsLayoutType.NightWarmth:
                    unrealSun.IsLightOn = false;
                    intensity = 0.0f;
                    break;
            }
            unrealSun.SunColor = color;
            unrealSun.Intensity = intensity;
            unrealSun.Postion = vector;
            unrealSun.AngleX = angleX;
            Sington<House>.Instance().UnrealSun.SetSun(angleX, CGMath.Vector2ToVector3(rect.center, 0));
        }

        /// <summary>
        /// Spawns wall spotlights only for night presets; for other presets the parameters are
        /// computed and then dropped.
        /// </summary>
        public void AddSpotLights(Room room, LightsLayoutType layoutType)
        {
            // Parameters are built from the floor's largest room, not from the room's own outline.
            List<LightParameter> lightList = GetSpotLightsParameter(room, layoutType);
            // Only NightCold, NightMiddle and NightWarmth create spot lights.
            if (layoutType == LightsLayoutType.NightCold || layoutType == LightsLayoutType.NightMiddle || layoutType == LightsLayoutType.NightWarmth)
            {
                for (int i = 0; i < lightList.Count; i++)
                {
                    CreateSpotLights(lightList[i]);
                }
            }
        }

        /// <summary>
        /// Lines the inner walls of the floor's largest room with pairs of spotlight positions just
        /// below the ceiling. For every wall edge longer than 1, lights go symmetrically out from
        /// the edge midpoint, nudged 0.1 off the wall, at spacing
        /// DefaultProperty.WALL_SPOTLIGHT_GAP. Every light gets the preset's colour, intensity and
        /// range, and the largest room as owner.
        /// </summary>
        public List<LightParameter> GetSpotLightsParameter(Room room, LightsLayoutType layoutType)
        {
            List<LightParameter> list = new List<LightParameter>();
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            // This starting value is overwritten before any use; every stored position is computed
            // in the loop.
            Vector3 pos = CGMath.Vector2ToVector3(Vector2.zero, floor.GetStartHeight() + floor.GetHeight() - 0.05f);
            // GetLarggestRoom returns null when no room has positive area, and this call then
            // throws.
            PritaDex.OM.GPCWrapper.Polygon roomPolygon = GetLarggestRoom().GetInnerPolygon();
            for (int i = 0; i < roomPolygon.NofContours; i++)
            {
                List<Vector2> contourPoints = roomPolygon.GetContour(i).ToList();
                // Merging collinear points with tolerance 0.0001 joins a wall split into segments,
                // so its full length decides spacing and the 1.0 length check.
                contourPoints = CGMath.MergeCollinearPoints(contourPoints, 0.0001f);
                // Hole contours flip the normal sign so the 0.1 nudge points the same way relative
                // to the wall for holes and outer boundaries.
                float val = roomPolygon.ContourIsHole[i] ? -1.0f : 1.0f;
                for (int j = 0; j < contourPoints.Count; j++)
                {
                    // Wraps around so the last point joins the first and the contour is treated as
                    // closed.
                    int k = (j + 1) % contourPoints.Count;
                    Vector2 dir = contourPoints[k] - contourPoints[j];
                    float dis = dir.magnitude;
                    // Edges of length 1 or less get no spotlights.
                    if (dis > 1.0f)
                    {
                        // VectorNormal gives a perpendicular to the edge direction, signed by
                        // contour kind.
                        Vector2 normal = CGMath.VectorNormal(dir.normalized) * val;
                        // Edge midpoint moved 0.1 along the signed normal.
                        Vector2 center = (contourPoints[k] + contourPoints[j]) * 0.5f + (normal * 0.1f);
                        // Lights hang 0.1 below the floor's top, the same height as the room area
                        // lights.
                        float h = floor.GetStartHeight() + floor.GetHeight() - 0.1f;
                        float offset = DefaultProperty.WALL_SPOTLIGHT_GAP;
                        // count is how many steps fit on each half of the edge while leaving at
                        // least half a gap at the ends. With a 4 long edge and a gap of 0.8, count
                        // = (2 − 0.4)/0.8 = 2, placing lights 0.8 and 1.6 either side of the
                        // midpoint.
                        int count = (int)((dis * 0.5f - offset * 0.5f) / offset);//减去边缘距离，防止灯光冲撞
                        for (int l = 0; l < count; l++)
                        {
                            // Offset from the midpoint toward the edge's end point, one gap per
                            // step.
                            Vector2 cen = dir.normalized * offset * (l + 1);
                            pos = CGMath.Vector2ToVector3(center + cen, h);
                            LightParameter parameter = new LightParameter();
                            parameter.m_Position = pos;
                            parameter.m_Rotation = DefaultProperty.LIGHT_DIRECTION;
                            // Mirror position toward the edge's start point, so each step yields
                            // two lights.
                            pos = CGMath.Vector2ToVector3(center - cen, h);
                            LightParameter parameter2 = new LightParameter();
                            parameter2.m_Position = pos;
                            parameter2.m_Rotation = DefaultProperty.LIGHT_DIRECTION;
                            Color32 color32 = new Color32(255, 255, 255, 255);
                            float intensity = 1.0f;
                            float rang = 10;
                            // Night presets use intensity 20 and range 3.5; other presets keep
                            // intensity 1 and range 10.
                            switch (layoutType)
                            {
                                case LightsLayoutType.NightCold:
                                    color32 = new Color32(255, 235, 210, 255);
                                    intensity = 20;
                                    rang = 3.5f;
                                    break;
                                case LightsLayoutType.NightMiddle:
                                    color32 = new Color32(255, 151, 81, 255);
                                    intensity = 20;
                                    rang = 3.5f;
                                    break;
                                case LightsLayoutType.NightWarmth:
                                    color32 = new Color32(255, 235, 210, 255);
                                    intensity = 20;
                                    rang = 3.5f;
                                    break;
                            }
                            parameter2.m_LightRang = rang;
                            parameter2.m_LightColor = color32;
                            parameter2.m_LightIntensity = intensity;
                            // GetLarggestRoom is evaluated again for every light, giving the same
                            // room each time while the rooms are unchanged.
                            parameter2.m_Owner = GetLarggestRoom();
                            parameter.m_LightRang = rang;
                            parameter.m_LightColor = color32;
                            parameter.m_LightIntensity = intensity;
                            parameter.m_Owner = GetLarggestRoom();
                            // The start-side light is added before the end-side one, so the list
                            // alternates pairs in that order.
                            list.Add(parameter2);
                            list.Add(parameter);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the axis-aligned bounding rectangle of the points. For (1,2), (4,2) and (4,5) it
        /// gives min (1,2), max (4,5), size 3 by 3 and centre (2.5,3.5).
        /// </summary>
        public Rect GetRect(Vector2[] rectPoints)
        {
            Rect rect = new Rect();
            // Start values of ±100000000 let the first point replace both corners. With an empty
            // array the result has min above max and a negative width and height.
            Vector2 min = new Vector2(100000000, 100000000);
            Vector2 max = -min;
            for (int i = 0; i < rectPoints.Length; i++)
            {
                min.x = Mathf.Min(min.x, rectPoints[i].x);
                min.y = Mathf.Min(min.y, rectPoints[i].y);
                max.x = Mathf.Max(max.x, rectPoints[i].x);
                max.y = Mathf.Max(max.y, rectPoints[i].y);
            }
            // min is set before max; on the zero Rect this first makes a negative width, which
            // setting max then corrects to max − min.
            rect.min = min;
            rect.max = max;
            return rect;
        }

        /// <summary>
        /// Sums the scaled width times height of every window or door in the room, and returns 0
        /// when it has none.
        /// </summary>
        public float GetAllWindowsArea(Room room)
        {
            var windows = room.GetWinDoors();
            float allArea = 0;
            if (windows.Count > 0)
            {
                for (int i = 0; i < windows.Count; i++)
                {
                    // Openings whose user data is not a Drag2DInfo add nothing to the total.
                    Drag2DInfo dragInfo = windows[i].GetSpawnInfo().GetUserData() as Drag2DInfo;
                    if (dragInfo != null)
                    {
                        Vector3 size = dragInfo.GetSize();
                        Vector3 scale = dragInfo.GetScale();
                        // Scaled area of one opening; two 1.5 by 1.2 windows at scale 1 add up to
                        // 3.6.
                        float pArea = size.x * scale.x * size.y * scale.y;
                        allArea = allArea + pArea;
                    }
                }
            }
            return allArea;
        }

        /// <summary>
        /// Spawns one rectangular EmLight owned by the parameter's owner and applies its width,
        /// length, intensity and colour. Range is not set for this kind.
        /// </summary>
        public EmLight CreateAreaLights(LightParameter parameter)
        {
            // Probe point 0.5 below the planned position, passed with it to position detection.
            Vector3 localPos = new Vector3(parameter.m_Position.x, parameter.m_Position.y - 0.5f, parameter.m_Position.z);
            Vector3 finalPos = parameter.m_Position;
            // Only room-centre lights are adjusted by position detection; window and trough lights
            // keep their computed position exactly.
            if (parameter.m_PositionType == LightPositionType.RoomCenter)
            {
                finalPos = Sington<LightsPositionDetection>.Instance().GetLightPosition(localPos, parameter.m_Position);
            }
            // Spawned under the owner at the chosen world position and rotation, with unit scale
            // and PlaceType.Floor.
            EmLight light = Object3D.Spawn<EmLight>(parameter.m_Owner, "", Vector3.zero, finalPos, parameter.m_Rotation, Vector3.one, new LightInfo(LightType.Rectangle), PlaceType.Floor);
            // SetHeight receives m_LightLength, so the parameter's length becomes the light's
            // height.
            light.SetWidth(parameter.m_LightWidth);
            light.SetHeight(parameter.m_LightLength);
            light.SetIntensity(parameter.m_LightIntensity);
            light.SetColor(parameter.m_LightColor);
            return light;
        }

        /// <summary>
        /// Spawns one spot EmLight, always placed through position detection, and sets intensity,
        /// colour and range from the parameter; width and length are not used.
        /// </summary>
        public EmLight CreateSpotLights(LightParameter parameter)
        {
            Vector3 localPos = new Vector3(parameter.m_Position.x, parameter.m_Position.y - 0.5f, parameter.m_Position.z);
            // Same probe as for area lights: a point 0.5 below the planned position is passed with
            // it.
            Vector3 finalPos = Sington<LightsPositionDetection>.Instance().GetLightPosition(localPos, parameter.m_Position);
            EmLight light = Object3D.Spawn<EmLight>(parameter.m_Owner, "", Vector3.zero, finalPos, parameter.m_Rotation, Vector3.one, new LightInfo(LightType.Spot), PlaceType.Floor);
            light.SetIntensity(parameter.m_LightIntensity);
            light.SetColor(parameter.m_LightColor);
            // Range comes from m_LightRang, 3.5 or 10 depending on the preset.
            light.SetRange(parameter.m_LightRang);
            return light;
        }

        /// <summary>
        /// Deletes every light the current floor reports, so AutoLightsTest starts from an empty
        /// floor.
        /// </summary>
        private void ClearAllLights()
        {
            var lights = Sington<House>.Instance().GetCurrentFloor().GetAllLights(false);
            for (int i = 0; i < lights.Count; i++)
            {
                lights[i].DeleteMe();
            }
        }

        /// <summary>
        /// Deletes only lights flagged IsDropCelling whose owner is the given room; lights of other
        /// rooms and other kinds stay.
        /// </summary>
        private void DeleteDropCellingLights(Room room)
        {
            var lights = Sington<House>.Instance().GetCurrentFloor().GetAllLights(false);
            for (int i = 0; i < lights.Count; i++)
            {
                // Both checks are needed; without the owner check, rebuilding one room would
                // remove every room's drop-ceiling lights.
                if (lights[i].IsDropCelling && lights[i].GetOwner<Room>() == room)
                {
                    lights[i].DeleteMe();
                }
            }
        }

        /// <summary>
        /// 获得最大的房间
        /// </summary>
        /// <returns></returns>
        private Room GetLarggestRoom()
        {
            // Scans the current floor's rooms for the one with the largest polygon area; ties keep
            // the earlier room.
            var rooms = Sington<House>.Instance().GetCurrentFloor().GetRooms();
            float areaTmp = 0;
            Room maxRoom = null;
            for (int i = 0; i < rooms.Count; i++)
            {
                // Area of the room's outline from GetRoomPoints, not of its light areas or inner
                // polygon.
                float area = CGMath.PolyArea(rooms[i].GetRoomPoints());
                if (area > areaTmp)
                {
                    areaTmp = area;
                    maxRoom = rooms[i];
                }
            }
            // Returns null if the floor has no rooms or no room has an area above 0.
            return maxRoom;
        }

        /// <summary>
        /// 吊顶区域光
        /// </summary>
        private Dictionary<Room, List<EmLight>> m_DirDropCellingLights = new Dictionary<Room, List<EmLight>>();
    }
}
