/*
 * Records a step that replaces the current floor's lights and light object groups, so it can be
 * undone and redone. OnInstantiate copies the lights and groups present before the change and the
 * sun's position, colour, intensity and angle. OnEnd reads the floor's lights, groups, sun values
 * and the edit view's selected light group afterwards. Execute deletes the earlier set. Undo and
 * Redo each delete one set, recover the other, rebuild light associations and object groups,
 * restore the sun and the light layer, then call StateCall. m_Sun is assigned only in
 * OnInstantiate, so that call must precede OnEnd, Undo and Redo.
 */
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.Game.Main;
using MinoLix.LightsEdit;
using MinoLix.UIMgr;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.Actions
{
    public class LightResetAction : ActionBase
    {
        /// <summary>
        /// Lights handed in at creation. Execute and Redo delete them, and Undo recovers these same
        /// objects.
        /// </summary>
        private List<EmLight> m_LightsBeforeReset = new List<EmLight>();
        /// <summary>
        /// Every light on the current floor when OnEnd ran. Undo deletes them and Redo recovers
        /// them.
        /// </summary>
        private List<EmLight> m_LightsAfterReset = new List<EmLight>();

        /// <summary>
        /// Object groups handed in at creation, handled by Execute, Undo and Redo in the same way
        /// as m_LightsBeforeReset.
        /// </summary>
        private List<ObjectGroup> m_objGroupPre = new List<ObjectGroup>();
        /// <summary>
        /// Every light object group on the floor when OnEnd ran, paired with m_LightsAfterReset.
        /// </summary>
        private List<ObjectGroup> m_objGroupNex = new List<ObjectGroup>();

        /// <summary>
        /// Sun position before (OnInstantiate) and after (OnEnd); the colour, intensity and angle
        /// fields below follow the same before/after pattern.
        /// </summary>
        private Vector3 m_vInitPos = Vector3.zero;
        private Vector3 m_vEndPos = Vector3.zero;

        private UnityEngine.Color m_InitLightColor = Color.white;
        private float m_InitIntensity = 1.0f;

        private UnityEngine.Color m_EndLightColor = Color.white;
        private float m_EndIntensity = 1.0f;

        /// <summary>
        /// The house's sun, read once in OnInstantiate; OnEnd reads from it and Undo and Redo write
        /// to this same instance.
        /// </summary>
        private UnrealSun m_Sun;

        /// <summary>
        /// Undo calls StateCall with the Init flag and layout type, and Redo with the End pair. A
        /// null StateCall is skipped.
        /// </summary>
        public delegate void UpdataLogicState(bool isOp, LightsAutoLayout.LightsLayoutType layoutType);
        public UpdataLogicState StateCall;
        public bool m_InitIsOp;
        /// <summary>
        /// Read in OnInstantiate from the current floor's light group manager
        /// (CurrentLightOperationType).
        /// </summary>
        public LightsAutoLayout.LightsLayoutType m_InitLayoutType;
        public bool m_EndIsOp;
        public LightsAutoLayout.LightsLayoutType m_EndLayoutType;

        private float m_InitAngle;
        private float m_EndAngle;
        /// <summary>
        /// Light group selected in LightsEditView at OnEnd. Redo makes it the view's current group
        /// again; Undo does not touch the view.
        /// </summary>
        private LightLogicGroup m_EndGroup;

        /// <summary>
        /// obj must be an object[] whose element 0 is a List&lt;EmLight&gt; and element 1 a
        /// List&lt;ObjectGroup&gt;; args is not read. An element that is null or of another type
        /// becomes null through as and is skipped. AddRange copies the list contents, so later
        /// changes to the caller's lists do not alter the snapshot.
        /// </summary>
        public override void OnInstantiate(object obj,params object[] args)
        {
            object[] objs = obj as object[];
            List<EmLight> lstLights = objs[0] as List<EmLight>;
            List<ObjectGroup> objGroup = objs[1] as List<ObjectGroup>;

            if ((lstLights != null && lstLights.Count >= 0) || (objGroup != null && objGroup.Count >= 0))
            {
                if (lstLights != null)
                {
                    m_LightsBeforeReset.AddRange(lstLights);
                }

                if (objGroup != null)
                {
                    m_objGroupPre.AddRange(objGroup);
                }

                // Unity's Vector3 and Color are structs, so these fields hold value copies that
                // later sun edits cannot change.
                m_Sun = Sington<House>.Instance().UnrealSun;
                m_vInitPos = m_Sun.Postion;
                m_InitLightColor = m_Sun.SunColor;
                m_InitIntensity = m_Sun.Intensity;
                m_InitAngle = m_Sun.AngleX;
                m_InitLayoutType = Sington<House>.Instance().GetCurrentFloor().CurrentHSLightGroupMgr.CurrentLightOperationType;
            }
        }

        public override void OnEnd()
        {
            Floor floor = Sington<House>.Instance().GetCurrentFloor();
            // Taken after the change is applied, so this is the set that Undo removes and Redo
            // brings back.
            m_LightsAfterReset.AddRange(floor.GetAllLights(false));
            m_objGroupNex.AddRange(floor.GetAllLightsObjGroups(false));
            m_vEndPos = m_Sun.Postion;
            m_EndLightColor = m_Sun.SunColor;
            m_EndIntensity = m_Sun.Intensity;
            m_EndAngle = m_Sun.AngleX;
            m_EndGroup = Sington<UIController>.Instance().GetView<LightsEditView>().CurrentLightGroup;
        }

        /// <summary>
        /// Deletes every light and group captured at creation through DeleteMe, which keeps them
        /// recoverable by Undo, and reports true.
        /// </summary>
        public override bool Execute()
        {
            if (m_LightsBeforeReset.Count >= 0 || m_objGroupPre.Count >= 0)
            {
                for (int i = 0; i < m_LightsBeforeReset.Count; i++)
                {
                    m_LightsBeforeReset[i].DeleteMe();
                }

                for (int i = 0; i < m_objGroupPre.Count; i++)
                {
                    m_objGroupPre[i].DeleteMe();
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares the captured lights index by index with lstLights and the sun with its initial
        /// snapshot, and returns true at the first difference found. A count mismatch is checked
        /// first, so the index loops never run past lstLights. Tolerances are 0.01 for intensities,
        /// angle, width, height and range, and 0.0001 for positions and rotation. Width and height
        /// are compared only for Rectangle lights, and range only for Spot and Point lights. An
        /// empty capture gives false.
        /// </summary>
        private bool IsExecuteAction(List<EmLight> lstLights)
        {
            if (m_LightsBeforeReset != null && m_LightsBeforeReset.Count > 0)
            {
                if (m_LightsBeforeReset.Count != lstLights.Count)
                {
                    return true;
                }

                if (!CGMath.IsZeroFloat(m_InitIntensity - m_Sun.Intensity, 0.01f) ||
                    m_InitLightColor != m_Sun.SunColor ||
                    !CGMath.IsZeroFloat(m_InitAngle - m_Sun.AngleX, 0.01f) ||
                    !CGMath.IsZeroVector(m_vInitPos - m_Sun.Postion, 0.0001f))
                {
                    return true;
                }

                for (int i = 0; i < m_LightsBeforeReset.Count; i++)
                {
                    if (!CGMath.IsZeroVector(m_LightsBeforeReset[i].GetPosition() - lstLights[i].GetPosition(), 0.0001f))
                    {
                        return true;
                    }
                }

                for (int i = 0; i < m_LightsBeforeReset.Count; i++)
                {
                    // For unit quaternions the dot product is 1 when the two rotations are equal,
                    // so the code measures the deviation of Dot − 1 from zero.
                    if (!CGMath.IsZeroFloat(Quaternion.Dot(m_LightsBeforeReset[i].GetRotation(), lstLights[i].GetRotation()) - 1.0f, 0.0001f))
                    {
                        return true;
                    }
                }

                for (int i = 0; i < m_LightsBeforeReset.Count; i++)
                {
                    UnityEngine.Color a = m_LightsBeforeReset[i].GetColor();
                    UnityEngine.Color b = lstLights[i].GetColor();
                    if (a != b)
                    {
                        return true;
                    }
                }

                for (int i = 0; i < m_LightsBeforeReset.Count; i++)
                {
                    if (!CGMath.IsZeroFloat(m_LightsBeforeReset[i].GetIntensity() - lstLights[i].GetIntensity(), 0.01f))
                    {
                        return true;
                    }
                }

                for (int i = 0; i < m_LightsBeforeReset.Count; i++)
                {
                    if (m_LightsBeforeReset[i].GetLightType() == LightType.Rectangle)
                    {
                        if (!CGMath.IsZeroFloat(m_LightsBeforeReset[i].GetWidth() - lstLights[i].GetWidth(), 0.01f))
                        {
                            return true;
                        }
                    }
                }

                for (int i = 0; i < m_LightsBeforeReset.Count; i++)
                {
                    if (m_LightsBeforeReset[i].GetLightType() == LightType.Rectangle)
                    {
                        if (!CGMath.IsZeroFloat(m_LightsBeforeReset[i].GetHeight() - lstLights[i].GetHeight(), 0.01f))
                        {
                            return true;
                        }
                    }
                }

                for (int i = 0; i < m_LightsBeforeReset.Count; i++)
                {
                    if (m_LightsBeforeReset[i].GetLightType() == LightType.Spot || m_LightsBeforeReset[i].GetLightType() == LightType.Point)
                    {
                        if (!CGMath.IsZeroFloat(m_LightsBeforeReset[i].GetRange() - lstLights[i].GetRange(), 0.01f))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The after-change objects are deleted first. The associated-light registry is then
        /// cleared, so only recovered lights are re-registered, each under its own
        /// AssociatedLightsIndex.
        /// </summary>
        public override void Undo()
        {
            for (int i = 0; i < m_LightsAfterReset.Count; i++)
            {
                m_LightsAfterReset[i].DeleteMe();
            }

            for (int i = 0; i < m_objGroupNex.Count; i++)
            {
                m_objGroupNex[i].DeleteMe();
            }

            Floor floor = Sington<House>.Instance().GetCurrentFloor();

            floor.CurrentHSLightGroupMgr.m_AssociatedLight.ClearAssociatedLights();
            for (int i = 0; i < m_LightsBeforeReset.Count; i++)
            {
                m_LightsBeforeReset[i].Recover();
                floor.CurrentHSLightGroupMgr.m_AssociatedLight.AddAssociatedLights(m_LightsBeforeReset[i], m_LightsBeforeReset[i].AssociatedLightsIndex);
            }

            // The floor's group list is cleared before the earlier groups are recovered. Lights
            // that are children of a recovered group are also registered as associated lights.
            floor.ClearAllLightsObjectGroups();
            for (int i = 0; i < m_objGroupPre.Count; i++)
            {
                m_objGroupPre[i].Recover();

                List<Object3D> Objs = m_objGroupPre[i].Children;
                for (int j = 0; j < Objs.Count; j++)
                {
                    EmLight light = Objs[j] as EmLight;
                    if (light != null)
                    {
                        floor.CurrentHSLightGroupMgr.m_AssociatedLight.AddAssociatedLights(light, light.AssociatedLightsIndex);
                    }
                }
            }

            m_Sun.Postion = m_vInitPos;
            m_Sun.Intensity = m_InitIntensity;
            m_Sun.SunColor = m_InitLightColor;
            m_Sun.AngleX = m_InitAngle;
            // The field values are assigned first, then SetSun re-applies the angle around the
            // floor bound's centre, converted from 2D to 3D.
            m_Sun.SetSun(m_Sun.AngleX, CGMath.Vector2ToVector3(floor.GetBound().center));

            // Rebuilds the light layer from the restored lists, so it reflects the recovered
            // lights and groups rather than the deleted ones.
            Sington<LightsEditOperation>.Instance().InitHSLightLayer(m_LightsBeforeReset, m_objGroupPre);

            if (StateCall != null)
            {
                StateCall(m_InitIsOp, m_InitLayoutType);
            }
        }

        /// <summary>
        /// Mirror of Undo: deletes the before set, then recovers the after set with the same
        /// clear-then-register order for associations and groups.
        /// </summary>
        public override void Redo()
        {
            for (int i = 0; i < m_LightsBeforeReset.Count; i++)
            {
                m_LightsBeforeReset[i].DeleteMe();
            }

            for (int i = 0; i < m_objGroupPre.Count; i++)
            {
                m_objGroupPre[i].DeleteMe();
            }

            Floor floor = Sington<House>.Instance().GetCurrentFloor();

            floor.CurrentHSLightGroupMgr.m_AssociatedLight.ClearAssociatedLights();
            for (int i = 0; i < m_LightsAfterReset.Count; i++)
            {
                m_LightsAfterReset[i].Recover();
                floor.CurrentHSLightGroupMgr.m_AssociatedLight.AddAssociatedLights(m_LightsAfterReset[i], m_LightsAfterReset[i].AssociatedLightsIndex);
            }

            floor.ClearAllLightsObjectGroups();
            for (int i = 0; i < m_objGroupNex.Count; i++)
            {
                m_objGroupNex[i].Recover();

                List<Object3D> Objs = m_objGroupNex[i].Children;
                for (int j = 0; j < Objs.Count; j++)
                {
                    EmLight light = Objs[j] as EmLight;
                    if (light != null)
                    {
                        floor.CurrentHSLightGroupMgr.m_AssociatedLight.AddAssociatedLights(light, light.AssociatedLightsIndex);
                    }
                }
            }

            m_Sun.Postion = m_vEndPos;
            m_Sun.Intensity = m_EndIntensity;
            m_Sun.SunColor = m_EndLightColor;
            m_Sun.AngleX = m_EndAngle;
            m_Sun.SetSun(m_Sun.AngleX, CGMath.Vector2ToVector3(floor.GetBound().center));

            Sington<LightsEditOperation>.Instance().InitHSLightLayer(m_LightsAfterReset, m_objGroupNex);
            // Restores the group selection captured in OnEnd.
            Sington<UIController>.Instance().GetView<LightsEditView>().CurrentLightGroup = m_EndGroup;
            if (StateCall != null)
            {
                // Passes the end op flag and layout type, mirroring Undo's use of the initial ones.
                StateCall(m_EndIsOp, m_EndLayoutType);
            }
        }
    }
}
