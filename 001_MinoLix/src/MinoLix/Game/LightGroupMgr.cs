/*
 * Keeps two parallel sets of lighting state, one for the AppliedRenderServer mode (the Hray
 * fields) and one for the Applied3dMaxVary mode (the Vray fields). Each set has a current working
 * LightLogicGroup and a list of saved groups, and the code moves them between the scene, memory
 * and XML. The current floor's CurrentLightAppliedType decides which set the operation-type
 * property, SetCurrenterLightLogicGroup and ResetCurrentLightsDoc touch. Loading spawns lights and
 * light object groups and then calls DeleteMe on them, so groups hold deleted objects until
 * ApplyLights recovers them into the floor. ApplyLights also rebuilds the shared AssociatedLight
 * map and copies the group's sun settings into the House singleton's UnrealSun. Sun V-Ray
 * parameters are read from and written to that House sun directly, not stored per group.
 */
using PritaDex.Utility;
using SectionLib;
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using MinoLix.DataMgr;
using MinoLix.Tool;
using static MinoLix.Game.Main.LightsAutoLayout;
using MinoLix.Game.HouseManager;

namespace MinoLix.Game
{
    public class LightGroupMgr
    {       
        /// <summary>
        /// Saved render-server groups. Inside this class only SerializeInGroupLights adds to this
        /// list, and DeleteHrayLightGroup and ClearHrayLightGroup remove from it.
        /// GetHrayLightGroupLst hands out the list object itself, so callers can change it in
        /// place.
        /// </summary>
        private List<LightLogicGroup> m_HrayLightGroupLst = new List<LightLogicGroup>();
        private List<LightLogicGroup> m_VrayLightGroupLst = new List<LightLogicGroup>();
        /// <summary>
        /// The two current groups are created once and never reassigned here; every reset, load or
        /// removal only rewrites their contents, so a reference returned by
        /// GetCurrentHrayLightGroup or GetCurrenterLightLogicGroup stays in step with later
        /// changes.
        /// </summary>
        private LightLogicGroup m_CurrentHrayLightGroup = new LightLogicGroup();
        private LightLogicGroup m_CurrentVrayLightGroup = new LightLogicGroup();
        /// <summary>
        /// Backing cache for CurrentLightOperationType. It is refreshed only when the getter runs
        /// while the floor is in one of the two known applied types.
        /// </summary>
        private LightsLayoutType m_CurrentLightOperationType;
        /// <summary>
        /// Map of lights keyed through each light's AssociatedLightsIndex. ApplyLights and
        /// ApplyCopyLights clear it and refill it from the group being applied, so it reflects only
        /// the last applied group.
        /// </summary>
        public AssociatedLight m_AssociatedLight = new AssociatedLight();
        /// <summary>
        /// Reads and writes the OperationType of whichever current group matches the House's
        /// current floor. If the floor's applied type is neither known case, the getter returns the
        /// last cached value and the setter does nothing.
        /// </summary>
        public LightsLayoutType CurrentLightOperationType
        {
            get
            {
                // The floor is looked up through the House singleton on every access, so changing
                // the floor's CurrentLightAppliedType switches which group this property reports
                // without any call into this class.
                switch (Sington<House>.Instance().GetCurrentFloor().CurrentLightAppliedType)
                {
                    case LightAppliedType.AppliedRenderServer:
                        m_CurrentLightOperationType = m_CurrentHrayLightGroup.OperationType;
                        break;
                    case LightAppliedType.Applied3dMaxVary:
                        m_CurrentLightOperationType = m_CurrentVrayLightGroup.OperationType;
                        break;
                }
                return m_CurrentLightOperationType;
            }
            set
            {
                switch (Sington<House>.Instance().GetCurrentFloor().CurrentLightAppliedType)
                {
                    case LightAppliedType.AppliedRenderServer:
                        m_CurrentHrayLightGroup.OperationType = value;
                        break;
                    case LightAppliedType.Applied3dMaxVary:
                        m_CurrentVrayLightGroup.OperationType = value;
                        break;
                }
            }
        }

        /// <summary>
        /// 根据模型类型获取当前灯组数据
        /// </summary>
        /// <param name="appliedType"></param>
        /// <returns></returns>
        public LightLogicGroup GetCurrenterLightLogicGroup(LightAppliedType appliedType)
        {
            // Starts as null and stays null for any applied type other than the two handled cases.
            // ClearCurrenterLight, ClearCurrenterLighGroup and AddHsLightsObjGroup dereference the
            // result directly, so they throw NullReferenceException for such a type.
            LightLogicGroup group = null;
            switch (appliedType)
            {
                case LightAppliedType.AppliedRenderServer:
                    {
                        group = m_CurrentHrayLightGroup;
                        break;
                    }
                case LightAppliedType.Applied3dMaxVary:
                    {
                        group = m_CurrentVrayLightGroup;
                        break;
                    }
            }
            return group;
        }

        /// <summary>
        /// 移除当前灯光模型的某个灯光
        /// </summary>
        /// <param name="appliedType"></param>
        /// <param name="light"></param>
        public void ClearCurrenterLight(LightAppliedType appliedType, EmLight light)
        {
            // Only the list entry is removed; the EmLight itself is neither deleted nor recovered.
            // List.Remove drops the first matching entry, so a light listed twice would keep one
            // entry.
            LightLogicGroup logicGroup = GetCurrenterLightLogicGroup(appliedType);
            if (logicGroup.HSLights.Contains(light))
            {
                logicGroup.HSLights.Remove(light);
            }
        }
        /// <summary>
        /// 移除当前灯光模型的某个灯组
        /// </summary>
        /// <param name="appliedType"></param>
        /// <param name="objgrp"></param>
        public void ClearCurrenterLighGroup(LightAppliedType appliedType, ObjectGroup objgrp)
        {
            // As with lights, this drops the ObjectGroup from the current group's list and leaves
            // the scene object as it is.
            LightLogicGroup logicGroup = GetCurrenterLightLogicGroup(appliedType);
            if (logicGroup.HSLightObjectGroup.Contains(objgrp))
            {
                logicGroup.HSLightObjectGroup.Remove(objgrp);
            }
        }
        /// <summary>
        /// 重置灯光模型下的灯光灯组数据
        /// </summary>
        /// <param name="lightLogicGroup"></param>
        /// <param name="floor"></param>
        public void SetCurrenterLightLogicGroup(LightLogicGroup lightLogicGroup,Floor floor)
        {
            // Dispatches on the floor's applied type and copies the given group's contents into
            // the matching current group. For any other applied type nothing changes.
            switch (floor.CurrentLightAppliedType)
            {
                case LightAppliedType.AppliedRenderServer:
                    {
                        ResetHrayLightGroup(lightLogicGroup);
                        break;
                    }
                case LightAppliedType.Applied3dMaxVary:
                    {
                        ResetVrayLightGroup(lightLogicGroup);
                        break;
                    }
            }
        }

        /// <summary>
        /// 获取灯光组
        /// </summary>
        /// <returns></returns>
        public List<LightLogicGroup> GetHrayLightGroupLst()
        {
            // Returns the live list, not a copy, so additions or removals by the caller change the
            // saved groups directly.
            return m_HrayLightGroupLst;
        }
        /// <summary>
        /// 获取Vray灯光组
        /// </summary>
        /// <returns></returns>
        public List<LightLogicGroup> GetVrayLightGroupLst()
        {
            return m_VrayLightGroupLst;
        }

        /// <summary>
        /// 判断当前Hray灯组是否可以生成灯光
        /// </summary>
        /// <returns></returns>
        public bool IsGraneratorHrayLights()
        {
            // True only when the current Hray group holds no lights. Object groups are not
            // counted, so a group with 0 lights and 3 object groups still returns true.
            return m_CurrentHrayLightGroup.HSLights.Count > 0 ? false : true;
        }

        /// <summary>
        /// 判断当前Vray灯组是否可以生成灯光
        /// </summary>
        /// <returns></returns>
        public bool IsGraneratorVrayLights()
        {
            // Same rule for the Vray current group: an empty HSLights list gives true, and any
            // light at all gives false.
            return m_CurrentVrayLightGroup.HSLights.Count > 0 ? false : true;
        }

        /// <summary>
        /// 添加灯组到当前灯光组中
        /// </summary>
        /// <param name="objGroup"></param>
        /// <param name="appliedType"></param>
        public void AddHsLightsObjGroup(ObjectGroup objGroup, LightAppliedType appliedType)
        {
            // tempObjGrp refers to the current group's own list, so StaticFuncs.ListAddUnique
            // works on the stored list. An applied type outside the two known cases makes
            // GetCurrenterLightLogicGroup return null, and this line throws.
            List<ObjectGroup> tempObjGrp = GetCurrenterLightLogicGroup(appliedType).HSLightObjectGroup;
            StaticFuncs.ListAddUnique(ref tempObjGrp, objGroup);
        }

        /// <summary>
        /// 改变当前Hray灯组
        /// </summary>
        /// <param name="lights"></param>
        /// <param name="unrealSunData"></param>
        public void ResetHrayLightGroup(List<EmLight> lights, UnrealSun.UnrealSunParameters unrealSunData, List<ObjectGroup> lightObjgrp = null)
        {
            // With an object-group list supplied, the call returns early only when both lists are
            // empty. Otherwise it replaces the object groups and then the lights and sun. For
            // example, 0 lights and 2 object groups gives 2 groups, an empty light list and the
            // new sun. Without an object-group list, 0 lights returns early, and 1 or more
            // replaces lights and sun but keeps the existing object groups.
            if (lightObjgrp != null)
            {
                if (lights.Count == 0 && lightObjgrp.Count == 0)
                {
                    return;
                }
                // Clear before AddRange so the group takes the new entries in place of the old
                // ones instead of adding to them. The list objects themselves are kept.
                m_CurrentHrayLightGroup.HSLightObjectGroup.Clear();
                m_CurrentHrayLightGroup.HSLightObjectGroup.AddRange(lightObjgrp);
            }
            else if (lights.Count == 0)
            {
                return;
            }
            // Reached whenever the early returns are skipped. The sun is set only on this path, so
            // an early return leaves the previous sun settings in place too.
            m_CurrentHrayLightGroup.HSLights.Clear();
            m_CurrentHrayLightGroup.HSLights.AddRange(lights);
            m_CurrentHrayLightGroup.UnrealSun = unrealSunData;
        }

        /// <summary>
        /// 改变当前Hray灯组
        /// </summary>
        /// <param name="lightLogicGroup"></param>
        public void ResetHrayLightGroup(LightLogicGroup lightLogicGroup)
        {
            // Both lists are cleared before the copies are added, so repeated resets don't
            // accumulate entries. The EmLight and ObjectGroup objects are shared with the source
            // group, not duplicated.
            m_CurrentHrayLightGroup.HSLights.Clear();
            m_CurrentHrayLightGroup.HSLightObjectGroup.Clear();
            m_CurrentHrayLightGroup.HSLights.AddRange(lightLogicGroup.HSLights);
            m_CurrentHrayLightGroup.HSLightObjectGroup.AddRange(lightLogicGroup.HSLightObjectGroup);
            m_CurrentHrayLightGroup.UnrealSun = lightLogicGroup.UnrealSun;
            m_CurrentHrayLightGroup.GroupName = lightLogicGroup.GroupName;
            m_CurrentHrayLightGroup.OperationType = lightLogicGroup.OperationType;
            m_CurrentHrayLightGroup.GroupCreateTime = lightLogicGroup.GroupCreateTime;
        }

        /// <summary>
        /// 改变当前Vray灯组
        /// </summary>
        /// <param name="lightLogicGroup"></param>
        public void ResetVrayLightGroup(LightLogicGroup lightLogicGroup)
        {
            // Mirrors ResetHrayLightGroup(LightLogicGroup) for the Vray current group, with the
            // same clear-then-copy order and shared element objects.
            m_CurrentVrayLightGroup.HSLights.Clear();
            m_CurrentVrayLightGroup.HSLightObjectGroup.Clear();
            m_CurrentVrayLightGroup.HSLights.AddRange(lightLogicGroup.HSLights);
            m_CurrentVrayLightGroup.HSLightObjectGroup.AddRange(lightLogicGroup.HSLightObjectGroup);
            m_CurrentVrayLightGroup.UnrealSun = lightLogicGroup.UnrealSun;
            m_CurrentVrayLightGroup.GroupName = lightLogicGroup.GroupName;
            m_CurrentVrayLightGroup.OperationType = lightLogicGroup.OperationType;
            m_CurrentVrayLightGroup.GroupCreateTime = lightLogicGroup.GroupCreateTime;
        }

        /// <summary>
        /// 获取当前Hray灯组
        /// </summary>
        /// <returns></returns>
        public LightLogicGroup GetCurrentHrayLightGroup()
        {
            return m_CurrentHrayLightGroup;
        }

        /// <summary>
        /// 改变当前Vray灯组
        /// </summary>
        /// <param name="lights"></param>
        /// <param name="unrealSunData"></param>
        public void ResetVrayLightGroup(List<EmLight> lights, UnrealSun.UnrealSunParameters unrealSunData, List<ObjectGroup> lightObjgrp = null)
        {
            // Same early-return rules as the Hray overload. Supplying a non-null object-group list
            // is what allows an empty light list to clear the stored lights.
            if (lightObjgrp != null)
            {
                if (lights.Count == 0 && lightObjgrp.Count == 0)
                {
                    return;
                }
                m_CurrentVrayLightGroup.HSLightObjectGroup.Clear();
                m_CurrentVrayLightGroup.HSLightObjectGroup.AddRange(lightObjgrp);
            }
            else if (lights.Count == 0)
            {
                return;
            }
            // Lights and sun are replaced only after the early returns have been passed.
            m_CurrentVrayLightGroup.HSLights.Clear();
            m_CurrentVrayLightGroup.HSLights.AddRange(lights);
            m_CurrentVrayLightGroup.UnrealSun = unrealSunData;
        }

        /// <summary>
        /// 获取当前Vray灯组
        /// </summary>
        /// <returns></returns>
        public LightLogicGroup GetCurrentVrayLightGroup()
        {
            return m_CurrentVrayLightGroup;
        }

        /// <summary>
        /// 应用当前楼层Hray灯光
        /// </summary>
        /// <param name="floor"></param>
        public void ApplideHrayLightGroup(Floor floor)
        {
            // Applies the Hray current group whatever the floor's applied type is; choosing
            // between this and ApplideVrayLightGroup is up to the caller.
            ApplyLights(floor, m_CurrentHrayLightGroup);
        }

        /// <summary>
        /// 应用当前楼层Vray灯组
        /// </summary>
        /// <param name="floor"></param>
        public void ApplideVrayLightGroup(Floor floor)
        {
            ApplyLights(floor, m_CurrentVrayLightGroup);
        }

        /// <summary>
        /// 应用灯光
        /// </summary>
        /// <param name="floor"></param>
        /// <param name="lightGroup"></param>
        private void ApplyLights(Floor floor, LightLogicGroup lightGroup)
        {
            // 删除场景中原始灯光，使用当前灯光组中的灯光
            List<EmLight> currentLights = floor.GetAllLights(false);
            // Deletion runs before recovery. After ResetCurrentLightsDoc the group can hold the
            // very objects the floor holds, and in the other order those objects would be
            // recovered and then deleted again.
            for (int i = 0; i < currentLights.Count; i++)
            {
                currentLights[i].DeleteMe();
            }
            // Light object groups are torn down as well, so the floor ends up with only the
            // group's object groups once the loop below has recovered them.
            List<ObjectGroup> AllLightsObjGroups = floor.GetAllLightsObjGroups(false);
            for (int i = 0; i < AllLightsObjGroups.Count; i++)
            {
                AllLightsObjGroups[i].DeleteMe();
            }
            // The association map is cleared first, so it contains only lights from this group
            // after the two loops below.
            m_AssociatedLight.ClearAssociatedLights();
            for (int i = 0; i < lightGroup.HSLights.Count; i++)
            {
                // Stored lights are kept in a deleted state after loading, so each one is
                // recovered before it is added to the floor and registered under its
                // AssociatedLightsIndex.
                lightGroup.HSLights[i].Recover();
                floor.AddLight(lightGroup.HSLights[i]);
                m_AssociatedLight.AddAssociatedLights(lightGroup.HSLights[i], lightGroup.HSLights[i].AssociatedLightsIndex);
            }
            //将灯组模型下的灯光更新到相关联的灯光图中
            List<ObjectGroup> tempObjGroup = lightGroup.HSLightObjectGroup;
            for (int i = 0; i < tempObjGroup.Count; i++)
            {
                // Groups restored from XML were deleted right after they were created, so they are
                // recovered here. A group that is already live is left as it is.
                if (tempObjGroup[i].IsDeleted())
                {
                    tempObjGroup[i].Recover();
                }
                // Lights inside an object group are recovered and registered, but they are not
                // passed to floor.AddLight. Children that are not EmLight are skipped.
                List<Object3D> objs = tempObjGroup[i].Children;
                for (int k = 0; k < objs.Count; k++)
                {
                    EmLight lightTemp = objs[k] as EmLight;
                    if (lightTemp != null)
                    {
                        lightTemp.Recover();
                        m_AssociatedLight.AddAssociatedLights(lightTemp, lightTemp.AssociatedLightsIndex);
                    }
                }
            }

            // Each sun field is copied into the House's UnrealSun one by one. The source field
            // Position goes into the House property Postion.
            var unrealSun = lightGroup.UnrealSun;
            Sington<House>.Instance().UnrealSun.AngleY = unrealSun.AngleY;
            Sington<House>.Instance().UnrealSun.AngleX = unrealSun.AngleX;
            Sington<House>.Instance().UnrealSun.SunColor = unrealSun.SunColor;
            Sington<House>.Instance().UnrealSun.Intensity = unrealSun.Intensity;
            Sington<House>.Instance().UnrealSun.Postion = unrealSun.Position;

            // With an intensity of 1.5 the sun is switched on and the outdoor type becomes Day.
            // With an intensity of 0 and at least one stored light, the sun is switched off and
            // the outdoor type becomes Night. With an intensity of 0 and no stored lights, neither
            // branch runs, and the sun's active state and the outdoor type stay as they were.
            if (unrealSun.Intensity > 0)
            {
                Sington<House>.Instance().UnrealSun.SetSunActive(true);
                Sington<House>.Instance().SetOutDoorType(OutDoorType.Day);
            }
            else if (lightGroup.HSLights.Count > 0 && unrealSun.Intensity <= 0)
            {
                Sington<House>.Instance().UnrealSun.SetSunActive(false);
                Sington<House>.Instance().SetOutDoorType(OutDoorType.Night);
            }
            // The sun is positioned from AngleX and from the floor's bounding-box center, turned
            // into a Vector3 by CGMath.Vector2ToVector3 with 0.
            Sington<House>.Instance().UnrealSun.SetSun(unrealSun.AngleX, CGMath.Vector2ToVector3(floor.GetBound().center, 0));
        }

        /// <summary>
        /// 应用楼层灯光
        /// </summary>
        /// <param name="floor"></param>
        /// <param name="lightGroup"></param>
        public void ApplyCopyLights(Floor floor, LightLogicGroup lightGroup)
        {
            // 删除场景中原始灯光，使用当前灯光组中的灯光
            List<EmLight> currentLights = floor.GetAllLights(false);
            // Only EmLight objects returned by GetAllLights(false) are deleted here; light object
            // groups on the floor stay.
            for (int i = 0; i < currentLights.Count; i++)
            {
                currentLights[i].DeleteMe();
            }
            m_AssociatedLight.ClearAssociatedLights();
            for (int i = 0; i < lightGroup.HSLights.Count; i++)
            {
                // Works on copies so the stored group's lights and fixture groups stay untouched
                // and can be applied again. Only the copies are recovered and registered. The
                // house puts each spawned copy on its floor, so floor.AddLight is not called here.
                EmLight light = EmLight.CopyLights(lightGroup.HSLights[i]);
                light.Recover();
                m_AssociatedLight.AddAssociatedLights(light, light.AssociatedLightsIndex);
            }
            //将灯组模型下的灯光更新到相关联的灯光图中
            List<ObjectGroup> tempObjGroup = lightGroup.HSLightObjectGroup;
            for (int i = 0; i < tempObjGroup.Count; i++)
            {
                // Object groups are copied through ObjectGroup.CopyObjectGroup. A null result is
                // skipped. Lights inside a copied group are registered in m_AssociatedLight but
                // are not recovered, unlike the children in ApplyLights.
                ObjectGroup objGroup = ObjectGroup.CopyObjectGroup(tempObjGroup[i]);
                if (objGroup != null)
                {
                    List<Object3D> objs = objGroup.Children;
                    for (int k = 0; k < objs.Count; k++)
                    {
                        EmLight lightTemp = objs[k] as EmLight;
                        if (lightTemp != null)
                        {
                            m_AssociatedLight.AddAssociatedLights(lightTemp, lightTemp.AssociatedLightsIndex);
                        }
                    }
                }
            }

            // The sun handling matches ApplyLights: the parameters are copied, then Day or Night
            // is chosen from intensity and light count, and then the sun is positioned over the
            // floor's bound center.
            var unrealSun = lightGroup.UnrealSun;
            Sington<House>.Instance().UnrealSun.AngleY = unrealSun.AngleY;
            Sington<House>.Instance().UnrealSun.AngleX = unrealSun.AngleX;
            Sington<House>.Instance().UnrealSun.SunColor = unrealSun.SunColor;
            Sington<House>.Instance().UnrealSun.Intensity = unrealSun.Intensity;
            Sington<House>.Instance().UnrealSun.Postion = unrealSun.Position;

            if (unrealSun.Intensity > 0)
            {
                Sington<House>.Instance().UnrealSun.SetSunActive(true);
                Sington<House>.Instance().SetOutDoorType(OutDoorType.Day);
            }
            else if (lightGroup.HSLights.Count > 0 && unrealSun.Intensity <= 0)
            {
                Sington<House>.Instance().UnrealSun.SetSunActive(false);
                Sington<House>.Instance().SetOutDoorType(OutDoorType.Night);
            }
            Sington<House>.Instance().UnrealSun.SetSun(unrealSun.AngleX, CGMath.Vector2ToVector3(floor.GetBound().center, 0));
        }

        /// <summary>
        /// 删除某个灯光组
        /// </summary>
        /// <param name="group"></param>
        public void DeleteHrayLightGroup(LightLogicGroup group)
        {
            // Does nothing for a group that isn't in the saved list. Otherwise it calls DeleteMe
            // on each of the group's lights and drops the group. Its object groups are not
            // deleted.
            if (m_HrayLightGroupLst.Contains(group))
            {
                for (int i = 0; i < group.HSLights.Count; i++)
                {
                    group.HSLights[i].DeleteMe();
                }
                m_HrayLightGroupLst.Remove(group);
            }
        }

        /// <summary>
        /// 删除某个灯光组
        /// </summary>
        /// <param name="group"></param>
        public void DeleteVrayLightGroup(LightLogicGroup group)
        {
            // Vray counterpart of DeleteHrayLightGroup, following the same membership check and
            // the same light-only deletion.
            if (m_VrayLightGroupLst.Contains(group))
            {
                for (int i = 0; i < group.HSLights.Count; i++)
                {
                    group.HSLights[i].DeleteMe();
                }
                m_VrayLightGroupLst.Remove(group);
            }
        }

        /// <summary>
        /// 清除HRay灯光组
        /// </summary>
        public void ClearHrayLightGroup()
        {
            // Empties the list without calling DeleteMe on any light or object group, unlike
            // DeleteHrayLightGroup.
            m_HrayLightGroupLst.Clear();
        }

        /// <summary>
        /// 清除VRay灯光组
        /// </summary>
        public void ClearVrayLightGroup()
        {
            // Same as ClearHrayLightGroup: only the list of Vray saved groups is emptied.
            m_VrayLightGroupLst.Clear();
        }

        /// <summary>
        /// 反序列化进当前灯光组的灯光
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="parent"></param>
        public void SerializeInCurrentGroupLights(Floor floor, XmlDocument doc, XmlNode parent)
        {
            // Reads the HrayLights and VrayLights children of parent, which
            // SerializeOutCurrentLightGroup writes, and merges them into the two current groups.
            // Either section may be absent, and an absent section leaves its current group as it
            // is.
            XmlNode currentLightsHrayNode = parent.SelectSingleNode("HrayLights");

            if (currentLightsHrayNode != null)
            {
                List<EmLight> lights = new List<EmLight>();
                string name = XmlWrapper.GetNodeValue(currentLightsHrayNode, "Name");
                string type = XmlWrapper.GetNodeValue(currentLightsHrayNode, "OperationType");
                // Custom is used when OperationType is missing or not an integer. Any integer that
                // parses is cast to LightsLayoutType without a range check.
                LightsLayoutType operationType = LightsLayoutType.Custom;
                if (type != null)
                {
                    int typeID = -1;
                    if (int.TryParse(type, out typeID))
                    {
                        operationType = (LightsLayoutType)typeID;
                    }
                }

                foreach (XmlNode node in currentLightsHrayNode.SelectNodes("Light"))
                {
                    string str_type = XmlWrapper.GetNodeValue(node, "Type");

                    int typeInt = -1;
                    // A Type that isn't an integer, or one outside 0 through (int)LightType.Area
                    // inclusive, logs a warning and skips that Light node; for example, "-1" or
                    // "abc" is skipped.
                    if (!int.TryParse(str_type, out typeInt) || typeInt < 0 || typeInt > (int)LightType.Area)
                    {
                        Debug.LogWarning("[SerializeInCurrentGroupLights] Invalid light type found.");
                        continue;
                    }
                    LightType lightType = (LightType)typeInt;
                    // A fresh light of the parsed type is spawned at the origin with identity
                    // rotation and unit scale. SerializeIn below then fills in its stored state.
                    EmLight light = Object3D.Spawn<EmLight>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, new LightInfo(lightType));
                    if (light == null)
                    {
                        Debug.LogWarning("[SerializeInCurrentGroupLights] Light creating fails.");
                        continue;

                    }

                    string associatedStr = "";
                    // An absent attribute or an empty value keeps the light's existing
                    // AssociatedLightsIndex. This index is the key ApplyLights later uses to
                    // register the light in m_AssociatedLight.
                    if (node.Attributes["associatedIndex"] != null)
                    {
                        associatedStr = node.Attributes["associatedIndex"].Value;
                        if (!string.IsNullOrEmpty(associatedStr))
                        {
                            light.AssociatedLightsIndex = associatedStr;
                        }
                    }
                    // A light is kept only when SerializeIn reports success. It is then deleted
                    // straight away, so the group holds a dormant light that ApplyLights recovers
                    // into the floor.
                    if (light.SerializeIn(doc, node))
                    {
                        StaticFuncs.ListAddUnique(ref lights, light);
                        light.DeleteMe();
                    }
                }
                // Lights and object groups are appended to whatever the current group already
                // holds; only name and operation type are overwritten.
                m_CurrentHrayLightGroup.GroupName = name;
                m_CurrentHrayLightGroup.OperationType = operationType;
                m_CurrentHrayLightGroup.HSLights.AddRange(lights);
                // Without an UnrealSun child the group's sun parameters stay as they were. With
                // one, any VrayParam values go to the House sun, not to the group.
                SerializeInUnrealSun(doc, currentLightsHrayNode, m_CurrentHrayLightGroup);
                //添加ObjGroup灯组读取
                XmlNode objGroupsNode = currentLightsHrayNode.SelectSingleNode("ObjGroups");
                if (objGroupsNode != null)
                {//添加ResourceLoadStatistical统计
                    XmlNodeList objGroupLst = objGroupsNode.SelectNodes("ObjGroup");
                    // The resource statistics counter is raised once by the number of ObjGroup
                    // nodes, before any of them is loaded.
                    ResourceLoadStatistical resloadSta = Sington<ResourceLoadStatisticalMgr>.Instance().ResStatistical;
                    resloadSta.AddResourceCount(objGroupLst.Count);
                    List<ObjectGroup> LightsObjGroup = new List<ObjectGroup>();
                    foreach (XmlNode objGroupNode in objGroupLst)
                    {
                        ObjectGroupTemplate template = ObjectGroupTemplate.Instance;
                        template.AddObserver(resloadSta);//添加资源加载统计数据
                        // The shared template parses the node, and Instantiate creates the group
                        // from it. The group is then deleted so it waits dormant until ApplyLights
                        // recovers it; a node that fails to parse adds nothing.
                        if (template.LigthObjGroupSerializeIn(doc, objGroupNode))
                        {
                             ObjectGroup objGroup = ObjectGroupTemplate.Instantiate();                            
                            objGroup.DeleteMe();
                            StaticFuncs.ListAddUnique(ref LightsObjGroup, objGroup);
                        }
                    }
                    m_CurrentHrayLightGroup.HSLightObjectGroup.AddRange(LightsObjGroup);
                }
            }

            // The Vray section is read exactly as the Hray one above, into
            // m_CurrentVrayLightGroup.
            XmlNode currentLightsVrayNode = parent.SelectSingleNode("VrayLights");
            if (currentLightsVrayNode != null)
            {
                List<EmLight> lights = new List<EmLight>();
                string name = XmlWrapper.GetNodeValue(currentLightsVrayNode, "Name");
                string type = XmlWrapper.GetNodeValue(currentLightsVrayNode, "OperationType");
                LightsLayoutType operationType = LightsLayoutType.Custom;
                if (type != null)
                {
                    int typeID = -1;
                    if (int.TryParse(type, out typeID))
                    {
                        operationType = (LightsLayoutType)typeID;
                    }
                }

                foreach (XmlNode node in currentLightsVrayNode.SelectNodes("Light"))
                {
                    string str_type = XmlWrapper.GetNodeValue(node, "Type");

                    int typeInt = -1;
                    if (!int.TryParse(str_type, out typeInt) || typeInt < 0 || typeInt > (int)LightType.Area)
                    {
                        Debug.LogWarning("[SerializeInCurrentGroupLights] Invalid light type found.");
                        continue;
                    }
                    LightType lightType = (LightType)typeInt;
                    EmLight light = Object3D.Spawn<EmLight>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, new LightInfo(lightType));
                    if (light == null)
                    {
                        Debug.LogWarning("[SerializeInCurrentGroupLights] Light creating fails.");
                        continue;

                    }

                    string associatedStr = "";
                    if (node.Attributes["associatedIndex"] != null)
                    {
                        associatedStr = node.Attributes["associatedIndex"].Value;
                        if (!string.IsNullOrEmpty(associatedStr))
                        {
                            light.AssociatedLightsIndex = associatedStr;
                        }
                    }
                    if (light.SerializeIn(doc, node))
                    {
                        StaticFuncs.ListAddUnique(ref lights, light);
                        light.DeleteMe();
                    }
                }
                m_CurrentVrayLightGroup.GroupName = name;
                m_CurrentVrayLightGroup.OperationType = operationType;
                m_CurrentVrayLightGroup.HSLights.AddRange(lights);
                // The sun is read from this VrayLights node. If it has a VrayParam child, its
                // values overwrite the House sun's shadow and cone settings.
                SerializeInUnrealSun(doc, currentLightsVrayNode, m_CurrentVrayLightGroup);
                //添加ObjGroup灯组读取
                XmlNode objGroupsNode = currentLightsVrayNode.SelectSingleNode("ObjGroups");
                if (objGroupsNode != null)
                {//添加ResourceLoadStatistical统计
                    XmlNodeList objGroupLst = objGroupsNode.SelectNodes("ObjGroup");
                    ResourceLoadStatistical resloadSta = Sington<ResourceLoadStatisticalMgr>.Instance().ResStatistical;
                    resloadSta.AddResourceCount(objGroupLst.Count);
                    List<ObjectGroup> LightsObjGroup = new List<ObjectGroup>();
                    foreach (XmlNode objGroupNode in objGroupLst)
                    {
                        ObjectGroupTemplate template = ObjectGroupTemplate.Instance;
                        template.AddObserver(resloadSta);//添加资源加载统计数据
                        if (template.LigthObjGroupSerializeIn(doc, objGroupNode))
                        {
                            ObjectGroup objGroup = ObjectGroupTemplate.Instantiate();                            
                            objGroup.DeleteMe();
                            StaticFuncs.ListAddUnique(ref LightsObjGroup, objGroup);
                        }
                    }
                    m_CurrentVrayLightGroup.HSLightObjectGroup.AddRange(LightsObjGroup);
                }
            }
        }

        /// <summary>
        /// 反序列化进来灯组
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="parent"></param>
        public void SerializeInGroupLights(XmlDocument doc, XmlNode parent)
        {
            // Reads every HrayLights node under HrayLightGroups, and every VrayLights node under
            // VrayLightGroups, as new saved groups. Each node becomes a fresh LightLogicGroup
            // appended to the list, and groups already in the list are kept.
            XmlNode lightsHrayNodeParent = parent.SelectSingleNode("HrayLightGroups");

            if (lightsHrayNodeParent != null)
            {
                XmlNodeList xmlLight = lightsHrayNodeParent.SelectNodes("HrayLights");
                if (xmlLight != null)
                {
                    for (int index = 0; index < xmlLight.Count; index++)
                    {
                        List<EmLight> lights = new List<EmLight>();
                        string name = XmlWrapper.GetNodeValue(xmlLight[index], "Name");
                        string type = XmlWrapper.GetNodeValue(xmlLight[index], "OperationType");
                        string time = XmlWrapper.GetNodeValue(xmlLight[index], "UpdateTime");
                        // Saved groups default to EarlyMorning rather than Custom when
                        // OperationType is missing or not an integer.
                        LightsLayoutType operationType = LightsLayoutType.EarlyMorning;
                        if (type != null)
                        {
                            int typeID = -1;
                            if (int.TryParse(type, out typeID))
                            {
                                operationType = (LightsLayoutType)typeID;
                            }
                        }

                        // Light parsing follows the same rules as in
                        // SerializeInCurrentGroupLights: bad types are skipped, the
                        // associatedIndex attribute is applied, and lights that load are kept but
                        // deleted.
                        foreach (XmlNode node in xmlLight[index].SelectNodes("Light"))
                        {
                            string str_type = XmlWrapper.GetNodeValue(node, "Type");

                            int typeInt = -1;
                            if (!int.TryParse(str_type, out typeInt) || typeInt < 0 || typeInt > (int)LightType.Area)
                            {
                                Debug.LogWarning("[SerializeInGroupLights] Invalid light type found.");
                                continue;
                            }
                            LightType lightType = (LightType)typeInt;
                            EmLight light = Object3D.Spawn<EmLight>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, new LightInfo(lightType));
                            if (light == null)
                            {
                                Debug.LogWarning("[SerializeInGroupLights] Light creating fails.");
                                continue;

                            }

                            string associatedStr = "";
                            if (node.Attributes["associatedIndex"] != null)
                            {
                                associatedStr = node.Attributes["associatedIndex"].Value;
                                if (!string.IsNullOrEmpty(associatedStr))
                                {
                                    light.AssociatedLightsIndex = associatedStr;
                                }
                            }
                            if (light.SerializeIn(doc, node))
                            {
                                StaticFuncs.ListAddUnique(ref lights, light);
                                light.DeleteMe();
                            }
                        }
                        // The group is created before its object groups are read so they can be
                        // added to its list directly. Here List.Add is used, not ListAddUnique.
                        LightLogicGroup logicGroup = new LightLogicGroup();
                        //读取ObjGroup数据
                        XmlNode objGroupNode = xmlLight[index].SelectSingleNode("ObjGroups");
                        if (objGroupNode != null)
                        {//添加ResourceLoadStatistical统计
                            XmlNodeList objGroupLst = objGroupNode.SelectNodes("ObjGroup");
                            ResourceLoadStatistical resloadSta = Sington<ResourceLoadStatisticalMgr>.Instance().ResStatistical;
                            // As above, the statistics counter is raised by the total ObjGroup
                            // count once per group node.
                            resloadSta.AddResourceCount(objGroupLst.Count);
                            foreach (XmlNode objGroup in objGroupLst)
                            {
                                ObjectGroupTemplate template = ObjectGroupTemplate.Instance;
                                template.AddObserver(resloadSta);//添加资源加载统计数据
                                if (template.LigthObjGroupSerializeIn(doc, objGroup))
                                {
                                    ObjectGroup objGroupIns = ObjectGroupTemplate.Instantiate();                                    
                                    // Each instantiated object group is deleted at once and
                                    // restored only when the group is applied.
                                    objGroupIns.DeleteMe();
                                    logicGroup.HSLightObjectGroup.Add(objGroupIns);
                                }
                            }
                        }
                        logicGroup.GroupName = name;
                        logicGroup.OperationType = operationType;
                        // The UpdateTime element written by SerializeOutLightGroup is stored as
                        // GroupCreateTime. Current groups have no such element, so only saved
                        // groups carry a time.
                        logicGroup.GroupCreateTime = time;
                        logicGroup.HSLights.AddRange(lights);
                        SerializeInUnrealSun(doc, xmlLight[index], logicGroup);
                        // Every HrayLights node adds one entry, so loading the same document twice
                        // lists each group twice.
                        m_HrayLightGroupLst.Add(logicGroup);
                    }
                }
            }

            // The Vray saved groups are read the same way into m_VrayLightGroupLst.
            XmlNode lightsVrayNodeParent = parent.SelectSingleNode("VrayLightGroups");
            if (lightsVrayNodeParent != null)
            {
                XmlNodeList xmlLight = lightsVrayNodeParent.SelectNodes("VrayLights");
                if (xmlLight != null)
                {
                    for (int index = 0; index < xmlLight.Count; index++)
                    {
                        List<EmLight> lights = new List<EmLight>();
                        string name = XmlWrapper.GetNodeValue(xmlLight[index], "Name");
                        string type = XmlWrapper.GetNodeValue(xmlLight[index], "OperationType");
                        string time = XmlWrapper.GetNodeValue(xmlLight[index], "UpdateTime");
                        LightsLayoutType operationType = LightsLayoutType.EarlyMorning;
                        if (type != null)
                        {
                            int typeID = -1;
                            if (int.TryParse(type, out typeID))
                            {
                                operationType = (LightsLayoutType)typeID;
                            }
                        }

                        foreach (XmlNode node in xmlLight[index].SelectNodes("Light"))
                        {
                            string str_type = XmlWrapper.GetNodeValue(node, "Type");

                            int typeInt = -1;
                            if (!int.TryParse(str_type, out typeInt) || typeInt < 0 || typeInt > (int)LightType.Area)
                            {
                                Debug.LogWarning("[SerializeInGroupLights] Invalid light type found.");
                                continue;
                            }
                            LightType lightType = (LightType)typeInt;
                            EmLight light = Object3D.Spawn<EmLight>(null, "", Vector3.zero, Vector3.zero, Quaternion.identity, Vector3.one, new LightInfo(lightType));
                            if (light == null)
                            {
                                Debug.LogWarning("[SerializeInGroupLights] Light creating fails.");
                                continue;

                            }

                            string associatedStr = "";
                            if (node.Attributes["associatedIndex"] != null)
                            {
                                associatedStr = node.Attributes["associatedIndex"].Value;
                                if (!string.IsNullOrEmpty(associatedStr))
                                {
                                    light.AssociatedLightsIndex = associatedStr;
                                }
                            }
                            if (light.SerializeIn(doc, node))
                            {
                                StaticFuncs.ListAddUnique(ref lights, light);
                                light.DeleteMe();
                            }
                        }
                        LightLogicGroup logicGroup = new LightLogicGroup();
                        XmlNode objGroupNode = xmlLight[index].SelectSingleNode("ObjGroups");
                        if (objGroupNode != null)
                        {//添加ResourceLoadStatistical统计
                            XmlNodeList objGroupLst = objGroupNode.SelectNodes("ObjGroup");
                            ResourceLoadStatistical resloadSta = Sington<ResourceLoadStatisticalMgr>.Instance().ResStatistical;
                            resloadSta.AddResourceCount(objGroupLst.Count);
                            foreach (XmlNode objGroup in objGroupLst)
                            {
                                ObjectGroupTemplate template = ObjectGroupTemplate.Instance;
                                template.AddObserver(resloadSta);//添加资源加载统计数据
                                if (template.LigthObjGroupSerializeIn(doc, objGroup))
                                {
                                    ObjectGroup objGroupIns = ObjectGroupTemplate.Instantiate();                                    
                                    objGroupIns.DeleteMe();
                                    logicGroup.HSLightObjectGroup.Add(objGroupIns);
                                }
                            }
                        }
                        logicGroup.GroupName = name;
                        logicGroup.OperationType = operationType;
                        logicGroup.GroupCreateTime = time;
                        logicGroup.HSLights.AddRange(lights);
                        // Because VrayParam values go to the single House sun, when several Vray
                        // groups carry VrayParam the values of the last group read are the ones
                        // that remain.
                        SerializeInUnrealSun(doc, xmlLight[index], logicGroup);
                        m_VrayLightGroupLst.Add(logicGroup);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new parameter set from the UnrealSun child and assigns it to the group. The
        /// VrayParam sub-node, when present, is written straight into the House singleton's
        /// UnrealSun.
        /// </summary>
        protected void SerializeInUnrealSun(XmlDocument doc, XmlNode parent, LightLogicGroup group)
        {
            XmlNode unrealSunNode = parent.SelectSingleNode("UnrealSun");
            if (unrealSunNode != null)
            {
                var unrealSunParamete = new UnrealSun.UnrealSunParameters();
                // float.Parse throws FormatException for text that isn't a number and
                // ArgumentNullException for null, so the angles and intensity must be present.
                // They are parsed with the current culture, the same culture ToString uses when
                // SerializeOutUnrealSun writes them.
                unrealSunParamete.AngleX = float.Parse(XmlWrapper.GetNodeValue(unrealSunNode, "UnrealSunAngleX"));
                unrealSunParamete.AngleY = float.Parse(XmlWrapper.GetNodeValue(unrealSunNode, "UnrealSunAngleY"));

                Color32 sunColor;
                XmlWrapper.GetColor(unrealSunNode, "UnrealSunColor", out sunColor);
                unrealSunParamete.SunColor = sunColor;

                unrealSunParamete.Intensity = float.Parse(XmlWrapper.GetNodeValue(unrealSunNode, "UnrealSunIntensity"));

                Vector3 v = Vector3.zero;
                
                XmlWrapper.GetVector3(unrealSunNode, "UnrealSunLocation", out v);
                unrealSunParamete.Position = v;
                // IsActive is not stored in the XML; it is derived here from the saved intensity.
                // For example, an intensity saved as "0.0" reads back as 0 and marks the sun
                // inactive.
                if (unrealSunParamete.Intensity <= 0)
                {
                    unrealSunParamete.IsActive = false;
                }
                else
                {
                    unrealSunParamete.IsActive = true;
                }
                group.UnrealSun = unrealSunParamete;

                // These fields are not part of UnrealSunParameters, so they bypass the group and
                // change the live House sun at load time.
                XmlNode VrayParamNode = unrealSunNode.SelectSingleNode("VrayParam");
                if (VrayParamNode != null)
                {
                    int tempVal = 0;
                    // tempVal and tempFloat start at 0 before each read. IsCastShadows is narrowed
                    // to a byte, so only its low 8 bits are kept.
                    XmlWrapper.GetInt(VrayParamNode, "IsCastShadows", out tempVal);
                    Sington<House>.Instance().UnrealSun.IsCastShadows = (byte)tempVal;

                    float tempFloat = 0;
                    XmlWrapper.GetFloat(VrayParamNode, "Hotspot", out tempFloat);
                    Sington<House>.Instance().UnrealSun.Hotspot = tempFloat;

                    XmlWrapper.GetFloat(VrayParamNode, "FallOff", out tempFloat);
                    Sington<House>.Instance().UnrealSun.FallOff = tempFloat;

                    tempVal = 0;
                    XmlWrapper.GetInt(VrayParamNode, "ShadowGenerator", out tempVal);
                    Sington<House>.Instance().UnrealSun.ShadowGenerator = tempVal;

                    tempVal = 0;
                    XmlWrapper.GetInt(VrayParamNode, "ConeShape", out tempVal);
                    Sington<House>.Instance().UnrealSun.ConeShape = tempVal;
                }
            }
        }

        /// <summary>
        /// 序列化出当前灯光光照方式
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="parent"></param>
        /// <param name="floor"></param>
        public void SerializeOutCurrentLightAPPlyType(XmlDocument doc, XmlNode parent, Floor floor)
        {
            // Writes the floor's applied type as its integer value.
            LightAppliedType Type = floor.CurrentLightAppliedType;
            XmlWrapper.CreateNode(doc, parent, "CurrentLightApplyType", ((int)Type).ToString());
            // After writing the type, this also snapshots the floor's present lights, object
            // groups and House sun into the matching current group. A later
            // SerializeOutCurrentLightGroup, which reads the current groups, then writes that
            // snapshot.
            ResetCurrentLightsDoc(floor);
        }

        /// <summary>
        /// 重置当前灯组数据
        /// </summary>
        private void ResetCurrentLightsDoc(Floor floor)
        {
            // The sun parameters are taken from the live House sun, with its IsLightOn state as
            // IsActive, so the current group records what the scene shows now.
            var unrealSunParamete = new UnrealSun.UnrealSunParameters();
            unrealSunParamete.AngleX = Sington<House>.Instance().UnrealSun.AngleX;
            unrealSunParamete.AngleY = Sington<House>.Instance().UnrealSun.AngleY;
            unrealSunParamete.SunColor = Sington<House>.Instance().UnrealSun.SunColor;
            unrealSunParamete.Intensity = Sington<House>.Instance().UnrealSun.Intensity;
            unrealSunParamete.Position = Sington<House>.Instance().UnrealSun.Postion;
            unrealSunParamete.IsActive = Sington<House>.Instance().UnrealSun.IsLightOn;
            switch (floor.CurrentLightAppliedType)
            {
                case LightAppliedType.AppliedRenderServer:
                    {
                        // Both floor lists are passed, so the snapshot goes ahead whenever the
                        // floor has at least one light or object group. An empty floor leaves the
                        // current group unchanged because of the early return in
                        // ResetHrayLightGroup.
                        ResetHrayLightGroup(floor.GetAllLights(false),
                       unrealSunParamete,
                       floor.GetAllLightsObjGroups(false));
                        break;
                    }
                case LightAppliedType.Applied3dMaxVary:
                    {
                        ResetVrayLightGroup(floor.GetAllLights(false),
                        unrealSunParamete,
                        floor.GetAllLightsObjGroups(false));
                        break;
                    }
            }
        }

        /// <summary>
        /// 储存当前灯光数据
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="parent"></param>
        public void SerializeOutCurrentLightGroup(XmlDocument doc, XmlNode parent)
        {//向楼层存储灯光分组数据进行分组
            // Writes both current groups, each as Name, OperationType, Light nodes, UnrealSun and
            // ObjGroups. This is the layout SerializeInCurrentGroupLights reads back.
            XmlNode lightsHrayNode = XmlWrapper.CreateSubNode(doc, parent, "HrayLights");

            XmlWrapper.CreateNode(doc, lightsHrayNode, "Name", m_CurrentHrayLightGroup.GroupName);
            XmlWrapper.CreateNode(doc, lightsHrayNode, "OperationType", ((int)(m_CurrentHrayLightGroup.OperationType)).ToString());

            List<EmLight> hsLights = m_CurrentHrayLightGroup.HSLights;

            for (int i = 0; i < hsLights.Count; i++)
            {
                // Lights that belong to an object group are left out here; they are saved as part
                // of their ObjGroup below. Writing them here too would bring them back twice on
                // load, once as a loose light and once inside the group.
                if (!ObjectGroupTemplate.IsObjectGroupItem(hsLights[i]))
                {//对于灯组当中存储的灯光不进行数据储存
                    XmlNode nodeLight = XmlWrapper.CreateSubNode(doc, lightsHrayNode, "Light");
                    hsLights[i].SerializeOut(doc, nodeLight);
                }
            }

            SerializeOutUnrealSun(doc, lightsHrayNode, m_CurrentHrayLightGroup.UnrealSun, LightAppliedType.AppliedRenderServer);
            //灯组的序列化
            List<ObjectGroup> hsLightsObjGroup = m_CurrentHrayLightGroup.HSLightObjectGroup;
            // The ObjGroups node is created even when there are no object groups, so on load the
            // node exists with 0 ObjGroup children.
            System.Xml.XmlNode objGroupNode = XmlWrapper.CreateSubNode(doc, lightsHrayNode, "ObjGroups");
            for (int i = 0; i < hsLightsObjGroup.Count; i++)
            {
                System.Xml.XmlNode nodeObjGroup = XmlWrapper.CreateSubNode(doc, objGroupNode, "ObjGroup");
                hsLightsObjGroup[i].SerializeOut(doc, nodeObjGroup);
            }

            // The Vray current group is written with the same layout under its own VrayLights
            // node. Both nodes are written on every call, whichever applied type the floor is in.
            XmlNode lightsVrayNode = XmlWrapper.CreateSubNode(doc, parent, "VrayLights");
            XmlWrapper.CreateNode(doc, lightsVrayNode, "Name", m_CurrentVrayLightGroup.GroupName);
            XmlWrapper.CreateNode(doc, lightsVrayNode, "OperationType", ((int)(m_CurrentVrayLightGroup.OperationType)).ToString());
            hsLights = m_CurrentVrayLightGroup.HSLights;
            for (int i = 0; i < hsLights.Count; i++)
            {
                if (!ObjectGroupTemplate.IsObjectGroupItem(hsLights[i]))
                {
                    XmlNode nodeLight = XmlWrapper.CreateSubNode(doc, lightsVrayNode, "Light");
                    hsLights[i].SerializeOut(doc, nodeLight);
                }
            }

            // Passing Applied3dMaxVary makes SerializeOutUnrealSun add the VrayParam block for
            // this group only.
            SerializeOutUnrealSun(doc, lightsVrayNode, m_CurrentVrayLightGroup.UnrealSun, LightAppliedType.Applied3dMaxVary);
            //灯组的序列化
            hsLightsObjGroup = m_CurrentVrayLightGroup.HSLightObjectGroup;
            objGroupNode = XmlWrapper.CreateSubNode(doc, lightsVrayNode, "ObjGroups");
            for (int i = 0; i < hsLightsObjGroup.Count; i++)
            {
                System.Xml.XmlNode nodeObjGroup = XmlWrapper.CreateSubNode(doc, objGroupNode, "ObjGroup");
                hsLightsObjGroup[i].SerializeOut(doc, nodeObjGroup);
            }
        }

        /// <summary>
        /// 储存灯组数据
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="parent"></param>
        public void SerializeOutLightGroup(XmlDocument doc, XmlNode parent)
        {//向楼层存储灯光分组数据进行分组
            // Writes each saved group under HrayLightGroups or VrayLightGroups, adding UpdateTime
            // from GroupCreateTime. The parent nodes are created even when the lists are empty.
            XmlNode lightsHrayParentNode = XmlWrapper.CreateSubNode(doc, parent, "HrayLightGroups");
            for (int index = 0; index < m_HrayLightGroupLst.Count; index++)
            {
                XmlNode lightsHrayNode = XmlWrapper.CreateSubNode(doc, lightsHrayParentNode, "HrayLights");
                XmlWrapper.CreateNode(doc, lightsHrayNode, "Name", m_HrayLightGroupLst[index].GroupName);
                XmlWrapper.CreateNode(doc, lightsHrayNode, "OperationType", ((int)(m_HrayLightGroupLst[index].OperationType)).ToString());
                XmlWrapper.CreateNode(doc, lightsHrayNode, "UpdateTime", m_HrayLightGroupLst[index].GroupCreateTime);

                List<EmLight> hsLights = m_HrayLightGroupLst[index].HSLights;
                // Unlike SerializeOutCurrentLightGroup, every light of the saved group is written
                // here, with no IsObjectGroupItem check.
                for (int i = 0; i < hsLights.Count; i++)
                {
                    XmlNode nodeLight = XmlWrapper.CreateSubNode(doc, lightsHrayNode, "Light");
                    hsLights[i].SerializeOut(doc, nodeLight);
                }
                SerializeOutUnrealSun(doc, lightsHrayNode, m_HrayLightGroupLst[index].UnrealSun, LightAppliedType.AppliedRenderServer);
                //灯组的序列化
                List<ObjectGroup> hsLightsObjGroup = m_HrayLightGroupLst[index].HSLightObjectGroup;
                System.Xml.XmlNode objGroupNode = XmlWrapper.CreateSubNode(doc, lightsHrayNode, "ObjGroups");
                for (int i = 0; i < hsLightsObjGroup.Count; i++)
                {
                    System.Xml.XmlNode nodeObjGroup = XmlWrapper.CreateSubNode(doc, objGroupNode, "ObjGroup");
                    hsLightsObjGroup[i].SerializeOut(doc, nodeObjGroup);
                }
            }

            // Vray saved groups follow the same layout, and each gets a VrayParam block through
            // SerializeOutUnrealSun.
            XmlNode lightsVrayParentNode = XmlWrapper.CreateSubNode(doc, parent, "VrayLightGroups");
            for (int index = 0; index < m_VrayLightGroupLst.Count; index++)
            {
                XmlNode lightsVrayNode = XmlWrapper.CreateSubNode(doc, lightsVrayParentNode, "VrayLights");
                XmlWrapper.CreateNode(doc, lightsVrayNode, "Name", m_VrayLightGroupLst[index].GroupName);
                XmlWrapper.CreateNode(doc, lightsVrayNode, "OperationType", ((int)(m_VrayLightGroupLst[index].OperationType)).ToString());
                XmlWrapper.CreateNode(doc, lightsVrayNode, "UpdateTime", m_VrayLightGroupLst[index].GroupCreateTime);

                List<EmLight> hsLights = m_VrayLightGroupLst[index].HSLights;
                for (int i = 0; i < hsLights.Count; i++)
                {
                    XmlNode nodeLight = XmlWrapper.CreateSubNode(doc, lightsVrayNode, "Light");
                    hsLights[i].SerializeOut(doc, nodeLight);
                }
                SerializeOutUnrealSun(doc, lightsVrayNode, m_VrayLightGroupLst[index].UnrealSun, LightAppliedType.Applied3dMaxVary);
                //灯组的序列化
                List<ObjectGroup> hsLightsObjGroup = m_VrayLightGroupLst[index].HSLightObjectGroup;
                System.Xml.XmlNode objGroupNode = XmlWrapper.CreateSubNode(doc, lightsVrayNode, "ObjGroups");
                for (int i = 0; i < hsLightsObjGroup.Count; i++)
                {
                    System.Xml.XmlNode nodeObjGroup = XmlWrapper.CreateSubNode(doc, objGroupNode, "ObjGroup");
                    hsLightsObjGroup[i].SerializeOut(doc, nodeObjGroup);
                }
            }
        }

        /// <summary>
        /// Writes one UnrealSun node from the given parameters. For Applied3dMaxVary it adds a
        /// VrayParam child taken from the House's live sun, so every Vray group written in one save
        /// carries the same VrayParam values.
        /// </summary>
        protected void SerializeOutUnrealSun(XmlDocument doc, XmlNode parent, UnrealSun.UnrealSunParameters unrealSun, LightAppliedType type)
        {
            XmlNode unrealLightNode = XmlWrapper.CreateSubNode(doc, parent, "UnrealSun");
            var unrealSunParameters = unrealSun;
            // Angles are written with "f0", so fractions are rounded away: an AngleX of 37.6 is
            // saved as "38" and an AngleY of -12.4 as "-12".
            XmlWrapper.CreateNode(doc, unrealLightNode, "UnrealSunAngleX", unrealSunParameters.AngleX.ToString("f0"));
            XmlWrapper.CreateNode(doc, unrealLightNode, "UnrealSunAngleY", unrealSunParameters.AngleY.ToString("f0"));
            XmlWrapper.CreateColorNode(doc, unrealLightNode, "UnrealSunColor", unrealSunParameters.SunColor);
            // Intensity keeps one decimal. For example, 2.36 is saved as "2.4", and 0.04 is saved
            // as "0.0", which on reload counts as zero intensity: the sun comes back inactive, and
            // applying a group that has lights then sets Night.
            XmlWrapper.CreateNode(doc, unrealLightNode, "UnrealSunIntensity", unrealSunParameters.Intensity.ToString("f1"));
            XmlWrapper.CreateVector3Node(doc, unrealLightNode, "UnrealSunLocation", unrealSunParameters.Position);
            // Only the Applied3dMaxVary path adds VrayParam, and SerializeInUnrealSun reads it
            // only when present, so render-server groups leave the House sun's shadow settings
            // untouched on load.
            if (type == LightAppliedType.Applied3dMaxVary)
            {//当是3dmax底下是克存储的数据信息
                XmlNode vrayLightNode = doc.CreateNode(XmlNodeType.Element, "VrayParam", null);
                unrealLightNode.AppendChild(vrayLightNode);
                XmlWrapper.CreateNode(doc, vrayLightNode, "IsCastShadows", Sington<House>.Instance().UnrealSun.IsCastShadows.ToString());
                XmlWrapper.CreateNode(doc, vrayLightNode, "ShadowGenerator", Sington<House>.Instance().UnrealSun.ShadowGenerator.ToString());
                XmlWrapper.CreateNode(doc, vrayLightNode, "Hotspot", Sington<House>.Instance().UnrealSun.Hotspot.ToString());
                XmlWrapper.CreateNode(doc, vrayLightNode, "FallOff", Sington<House>.Instance().UnrealSun.FallOff.ToString());
                XmlWrapper.CreateNode(doc, vrayLightNode, "ConeShape", Sington<House>.Instance().UnrealSun.ConeShape.ToString());
            }
        }
    }
}
