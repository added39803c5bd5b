using System.Collections.Generic;
using static MinoLix.Game.Main.LightsAutoLayout;

namespace MinoLix.Game
{
    /// <summary>
    /// One lighting setup of a floor: its lights, its light fixture groups and the sun values,
    /// with the name, layout type and creation time the light editor lists it by. LightGroupMgr
    /// keeps the saved setups and the current one of each renderer.
    /// </summary>
    public class LightLogicGroup
    {
        private List<EmLight> m_lstHSLights = new List<EmLight>();
        private List<ObjectGroup> m_lstHSLightObjectGroup = new List<ObjectGroup>();

        public List<EmLight> HSLights
        {
            get { return m_lstHSLights; }
        }

        public List<ObjectGroup> HSLightObjectGroup
        {
            get { return m_lstHSLightObjectGroup; }
        }

        public UnrealSun.UnrealSunParameters UnrealSun { get; set; }

        public string GroupName { get; set; } = "";

        public LightsLayoutType OperationType { get; set; } = LightsLayoutType.Custom;

        /// <summary>
        /// When the setup was saved, as the editor shows it ("yyyy-MM-dd HH:mm").
        /// </summary>
        public string GroupCreateTime { get; set; } = "";

        /// <summary>
        /// A new group with the same values and new lists holding the same lights and fixture
        /// groups, so clearing or refilling one group's lists leaves the other's as they were.
        /// </summary>
        public LightLogicGroup Copy()
        {
            LightLogicGroup group = new LightLogicGroup();
            group.m_lstHSLights.AddRange(m_lstHSLights);
            group.m_lstHSLightObjectGroup.AddRange(m_lstHSLightObjectGroup);
            group.UnrealSun = UnrealSun;
            group.GroupName = GroupName;
            group.OperationType = OperationType;
            group.GroupCreateTime = GroupCreateTime;
            return group;
        }
    }
}
