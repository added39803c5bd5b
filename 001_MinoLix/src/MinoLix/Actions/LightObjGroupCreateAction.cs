/*
 * Builds a group of lights from a JSON description, placed at a given position and rotation, and
 * supports undo and redo by deleting and recovering that group. OnInstantiate stores the owner,
 * position, rotation and JSON. Execute parses the JSON and spawns one EmLight per entry with every
 * attribute that entry provides. It then turns the lights into an ObjectGroup through
 * ObjectGroupTemplate, copies the group metadata, and adds the lights to the 2D top view. Undo and
 * Redo call DeleteMe or Recover on that same group and then raise m_ActionCall if it has
 * subscribers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.Actions
{
    /// <summary>
    /// HS家装灯光组操作
    /// </summary>
    class LightObjGroupCreateAction : ActionBase
    {
        /// <summary>
        /// Group created by Execute; it stays null if parsing or instantiation fails, in which case
        /// Undo and Redo only raise the callback.
        /// </summary>
        protected Game.ObjectGroup m_Instance;

        public Game.ObjectGroup Inst { get { return m_Instance; } }

        protected LogicObject m_Owner;
        protected string m_JsonData; // 根据jsonstring来创建对应的灯光组

        protected Vector3 m_vPosition = Vector3.zero;
        protected Quaternion m_qRotation = Quaternion.identity;

        /// <summary>
        /// Raised after every Undo and Redo, whether or not m_Instance exists.
        /// </summary>
        public event Action m_ActionCall = null;

        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Owner = obj as LogicObject;
            // args must hold a Vector3, a Quaternion and a string in that order; the unboxing
            // casts throw if the first two have other types or args is shorter.
            m_vPosition = (Vector3)args[0];
            m_qRotation = (Quaternion)args[1];
            m_JsonData = args[2] as string;
        }

        public override bool Execute()
        {
            if (m_JsonData != null)
            {
                Game.ObjGroupDataInfo objGroupDataInfo = Game.ObjGroupDataInfo.HSLightFromJsonString(m_JsonData);
                // A parse failure or fewer than two entries returns false before any light is
                // spawned, so a created group always holds at least two lights.
                if (objGroupDataInfo == null || objGroupDataInfo.SingleInfos.Count < 2)
                {
                    return false;
                }
                List<Game.Object3D> lstObj3D = new List<Game.Object3D>();
                // The anchor is the entry with the highest relative Y. Every offset is measured
                // from it, so that entry lands exactly on m_vPosition. For example, entries at y
                // 2.5 and 1.0 get offsets 0 and -1.5 along the rotated Y axis.
                Vector3 vMaxYPos = GetMaxYRelativePosition(objGroupDataInfo.SingleInfos);
                for (int i = 0; i < objGroupDataInfo.SingleInfos.Count; i++)
                {
                    Game.Main.LightSingleDetailInfo singleDetailInfo = objGroupDataInfo.SingleInfos[i] as Game.Main.LightSingleDetailInfo;
                    LightType light_type;
                    if (!singleDetailInfo.GetLightType(out light_type))
                    {
                        return false;
                    }

                    // m_qRotation is applied to both the entry's own rotation and its offset from
                    // the anchor, and the rotated offset is then added to m_vPosition.
                    Quaternion relativeRotation = m_qRotation * singleDetailInfo.GetRelativeRotation();
                    Vector3 vPos = (m_qRotation * (singleDetailInfo.GetRelativePosition() - vMaxYPos)) + m_vPosition;

                    Vector3 vScale = singleDetailInfo.GetRelativeScale();
                    // Spawned at the computed position and rotation with unit scale and Floor
                    // placement; the entry's light type selects the LightInfo.
                    Game.EmLight light = Game.Object3D.Spawn<Game.EmLight>(null, "", Vector3.zero, vPos, relativeRotation, Vector3.one, new Game.LightInfo(light_type), Game.PlaceType.Floor);
                    light.SetColor(singleDetailInfo.GetLightColor());
                    float intensity;
                    // Each optional attribute is applied only when its getter returns true, so
                    // attributes missing from the JSON keep the values the light was spawned with.
                    if (singleDetailInfo.GetIntensity(out intensity)) // 强度
                    {
                        light.SetIntensity(intensity);
                    }
                    float width;
                    if (singleDetailInfo.GetWidth(out width)) // 宽
                    {
                        light.SetWidth(width);
                    }
                    float length;
                    if (singleDetailInfo.GetLengh(out length)) // 高
                    {
                        light.SetHeight(length);
                    }
                    float range;
                    if (singleDetailInfo.GetRang(out range)) // 范围
                    {
                        light.SetRange(range);
                    }
                    string ies;
                    if (singleDetailInfo.GetIes(out ies))   // ies id
                    {
                        light.SetIES(ies);
                    }
                    float temperature;
                    if (singleDetailInfo.GetTemperature(out temperature))
                    {
                        light.Temperature = temperature;
                    }
                    float shadowBias;
                    if (singleDetailInfo.GetShadowBias(out shadowBias))
                    {
                        light.ShadowBias = shadowBias;
                    }
                    float cutoff;
                    if (singleDetailInfo.GetCutoff(out cutoff))
                    {
                        light.Cutoff = cutoff;
                    }
                    int subdivs;
                    if (singleDetailInfo.GetSubdivs(out subdivs))
                    {
                        light.Subdivs = subdivs;
                    }
                    int units = 0;
                    if (singleDetailInfo.GetUnits(out units))
                    {
                        light.Units = units;
                    }
                    int colorMode;
                    if (singleDetailInfo.GetColorMode(out colorMode))
                    {
                        light.ColorMode = colorMode;
                    }
                    byte isCastShadows;
                    if (singleDetailInfo.GetCastShadows(out isCastShadows))
                    {
                        light.IsCastShadows = isCastShadows;
                    }
                    byte isDoubleSided;
                    if (singleDetailInfo.GetDoubleSided(out isDoubleSided))
                    {
                        light.IsDoubleSided = isDoubleSided;
                    }
                    byte isInvisible;
                    if (singleDetailInfo.GetInvisible(out isInvisible))
                    {
                        light.IsInvisible = isInvisible;
                    }
                    byte isNoDecay;
                    if (singleDetailInfo.GetNoDecay(out isNoDecay))
                    {
                        light.IsNoDecay = isNoDecay;
                    }
                    byte isSkylightPortal;
                    if (singleDetailInfo.GetSkylightPortal(out isSkylightPortal))
                    {
                        light.IsSkylightPortal = isSkylightPortal;
                    }
                    byte isStoreWithIrradianceMap;
                    if (singleDetailInfo.GetStoreWithIrradianceMap(out isStoreWithIrradianceMap))
                    {
                        light.IsStoreWithIrradianceMap = isStoreWithIrradianceMap;
                    }
                    byte isAffectDiffuse;
                    if (singleDetailInfo.GetAffectDiffuse(out isAffectDiffuse))
                    {
                        light.IsAffectDiffuse = isAffectDiffuse;
                    }
                    byte isAffectSpecular;
                    if (singleDetailInfo.GetAffectSpecular(out isAffectSpecular))
                    {
                        light.IsAffectSpecular = isAffectSpecular;
                    }
                    byte isAffectReflections;
                    if (singleDetailInfo.GetAffectReflections(out isAffectReflections))
                    {
                        light.IsAffectReflections = isAffectReflections;
                    }
                    float intensityAt;
                    if (singleDetailInfo.GetIntensityAt(out intensityAt))
                    {
                        light.IntensityAt = intensityAt;
                    }
                    float emitLength;
                    if (singleDetailInfo.GetEmitLength(out emitLength))
                    {
                        light.EmitLength = emitLength;
                    }
                    float emitWidth;
                    if (singleDetailInfo.GetEmitWidth(out emitWidth))
                    {
                        light.EmitWidth = emitWidth;
                    }
                    float emitRadius;
                    if (singleDetailInfo.GetEmitRadius(out emitRadius))
                    {
                        light.EmitRadius = emitRadius;
                    }
                    float contrast;
                    if (singleDetailInfo.GetContrast(out contrast))
                    {
                        light.Contrast = contrast;
                    }
                    float softenDiffuseEdge;
                    if (singleDetailInfo.GetSoftenDiffuseEdge(out softenDiffuseEdge))
                    {
                        light.SoftenDiffuseEdge = softenDiffuseEdge;
                    }
                    int shadowGenerator;
                    if (singleDetailInfo.GetShadowGenerator(out shadowGenerator))
                    {
                        light.ShadowGenerator = shadowGenerator;
                    }
                    int intensityType;
                    if (singleDetailInfo.GetIntensityType(out intensityType))
                    {
                        light.IntensityType = intensityType;
                    }
                    int emitLightType;
                    if (singleDetailInfo.GetEmitLightType(out emitLightType))
                    {
                        light.EmitLightType = emitLightType;
                    }
                    byte isAmbientOnly;
                    if (singleDetailInfo.GetAmbientOnly(out isAmbientOnly))
                    {
                        light.IsAmbientOnly = isAmbientOnly;
                    }
                    lstObj3D.Add(light);
                }
                // Instantiate takes no list, so it relies on the lights handed to QuickInstance
                // just before; these two calls stay in this order.
                Game.ObjectGroupTemplate.QuickInstance(lstObj3D);
                m_Instance = Game.ObjectGroupTemplate.Instantiate();
                if (m_Instance != null)
                {
                    // Identity and classification fields from the parsed JSON are copied onto the
                    // new group's data.
                    m_Instance.DataInfo.Guid = objGroupDataInfo.Guid;
                    m_Instance.DataInfo.Name = objGroupDataInfo.Name;
                    m_Instance.DataInfo.SpaceId = objGroupDataInfo.SpaceId;
                    m_Instance.DataInfo.ShapeId = objGroupDataInfo.ShapeId;
                    m_Instance.DataInfo.EnvironmentId = objGroupDataInfo.EnvironmentId;
                    m_Instance.DataInfo.LightKindId = objGroupDataInfo.LightKindId;
                }

                //HS灯光2D视图创建
                Sington<UIMgr.UIController>.Instance().GetView<LightsEdit.LightsEditTopView>().AddHSLightLayer(lstObj3D);
                // The lights are added to the 2D view before this check, so the result reports
                // only whether the group itself was created.
                return m_Instance != null;
            }
            return false;
        }

        /// <summary>
        /// Returns the relative position of the entry with the greatest Y, starting from zero. If
        /// no entry has Y above 0, the zero vector is returned and no shift is applied. For
        /// example, Y values -1 and -3 give a zero anchor, so the lights sit 1 and 3 units below
        /// m_vPosition along the rotated Y axis.
        /// </summary>
        Vector3 GetMaxYRelativePosition(List<Game.Main.SingleDetailInfo> SingleInfos)
        {
            Vector3 res = Vector3.zero;
            for (int i = 0; i < SingleInfos.Count; i++)
            {
                if (SingleInfos[i].GetRelativePosition().y > res.y)
                {
                    res = SingleInfos[i].GetRelativePosition();
                }
            }
            return res;
        }


        public override void Undo()
        {
            // Undo and Redo act on the same group object, so redo brings back the original lights
            // instead of spawning new ones.
            if (m_Instance != null)
            {
                m_Instance.DeleteMe();
            }
            if (m_ActionCall != null)
            {
                m_ActionCall();
            }
        }

        public override void Redo()
        {
            if (m_Instance != null)
            {
                m_Instance.Recover();
            }
            if (m_ActionCall != null)
            {
                m_ActionCall();
            }
        }
    }
}
