/*
 * Records the color, intensity, width, height and range of a set of lights before and after an
 * edit, so that the edit can be undone and redone. OnInstantiate copies the light list and the
 * start values, and OnEnd appends the end values. Execute compares the start values with the
 * lights' current values to report whether anything changed. All ten value lists run parallel to
 * m_lstLights. Undo and Redo first write back only the size or range fields that apply to each
 * light's type, then color and intensity for every light.
 */
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Game;
using MinoLix.Game.Main;

namespace MinoLix.Actions
{
    class LightAttributeSetAction : ActionBase
    {
        /// <summary>
        /// Lights being tracked; index i here matches index i in every Init and End list below.
        /// </summary>
        List<EmLight> m_lstLights = new List<EmLight>();
        List<Color> m_lstInitLightColor = new List<Color>();
        List<float> m_lstInitIntensity = new List<float>();
        List<float> m_lstInitWidth = new List<float>();
        /// <summary>
        /// Holds GetHeight values; in this class "length" and "height" name the same quantity.
        /// </summary>
        List<float> m_lstInitLength = new List<float>();
        List<float> m_lstInitRange = new List<float>();

        List<Color> m_lstEndLightColor = new List<Color>();
        List<float> m_lstEndIntensity = new List<float>();
        List<float> m_lstEndWidth = new List<float>();
        List<float> m_lstEndLength = new List<float>();
        List<float> m_lstEndRange = new List<float>();

        public override void OnInstantiate(object obj, params object[] args)
        {
            // A null, non-list or empty argument leaves every list empty, so later loops run zero
            // times and Execute returns false.
            List<EmLight> lstLight = obj as List<EmLight>;
            if(lstLight != null && lstLight.Count > 0)
            {
                m_lstLights.AddRange(lstLight);
                for (int i = 0; i < m_lstLights.Count; i++)
                {
                    m_lstInitLightColor.Add(m_lstLights[i].GetColor());
                    m_lstInitIntensity.Add(m_lstLights[i].GetIntensity());
                    m_lstInitWidth.Add(m_lstLights[i].GetWidth());
                    m_lstInitLength.Add(m_lstLights[i].GetHeight());
                    m_lstInitRange.Add(m_lstLights[i].GetRange());
                }
            }
        }

        public override void OnEnd()
        {
            // Appends rather than replaces, so the End lists line up with m_lstLights only if this
            // runs once per action.
            for (int i = 0; i < m_lstLights.Count; i++)
            {
                m_lstEndLightColor.Add(m_lstLights[i].GetColor());
                m_lstEndIntensity.Add(m_lstLights[i].GetIntensity());
                m_lstEndWidth.Add(m_lstLights[i].GetWidth());
                m_lstEndLength.Add(m_lstLights[i].GetHeight());
                m_lstEndRange.Add(m_lstLights[i].GetRange());
            }
        }

        /// <summary>
        /// Returns true at the first tracked difference it finds. Colors must match exactly, while
        /// any float difference that CGMath.IsZeroFloat accepts as zero at tolerance 0.01 is
        /// ignored.
        /// </summary>
        public override bool Execute()
        {
            for (int i = 0; i < m_lstLights.Count; i++)
            {
                if (m_lstInitLightColor[i] != m_lstLights[i].GetColor())
                {
                    return true;
                }
            }
            for (int i = 0; i < m_lstLights.Count; i++)
            {
                if (!CGMath.IsZeroFloat(m_lstInitIntensity[i] - m_lstLights[i].GetIntensity(), 0.01f))
                {
                    return true;
                }
            }
            // Width and height count only for Area lights, and range only for Point and Spot
            // lights, which are the same fields Undo and Redo restore for those types.
            for (int i = 0; i < m_lstLights.Count; i++)
            {
                if (m_lstLights[i].GetLightType() == UnityEngine.LightType.Area && !CGMath.IsZeroFloat(m_lstInitWidth[i] - m_lstLights[i].GetWidth(), 0.01f))
                {
                    return true;
                }
            }
            for (int i = 0; i < m_lstLights.Count; i++)
            {
                if (m_lstLights[i].GetLightType() == UnityEngine.LightType.Area && !CGMath.IsZeroFloat(m_lstInitLength[i] - m_lstLights[i].GetHeight(), 0.01f))
                {
                    return true;
                }
            }
            for (int i = 0; i < m_lstLights.Count; i++)
            {
                if (m_lstLights[i].GetLightType() == UnityEngine.LightType.Point || m_lstLights[i].GetLightType() == UnityEngine.LightType.Spot)
                {
                    if (!CGMath.IsZeroFloat(m_lstInitRange[i] - m_lstLights[i].GetRange(), 0.01f))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public override void Undo()
        {
            for (int i = 0; i < m_lstLights.Count; i++)
            {
                // The type decides which size fields are restored: Area gets height and width,
                // Spot and Point get range, and any other type gets none of them.
                switch (m_lstLights[i].LightType)
                {
                    case UnityEngine.LightType.Area:
                        m_lstLights[i].SetHeight(m_lstInitLength[i]);
                        m_lstLights[i].SetWidth(m_lstInitWidth[i]);
                        break;
                    case UnityEngine.LightType.Spot:
                        m_lstLights[i].SetRange(m_lstInitRange[i]);
                        break;
                    case UnityEngine.LightType.Point:
                        m_lstLights[i].SetRange(m_lstInitRange[i]);
                        break;
                }
                // Color and intensity are restored for every light, whatever its type.
                m_lstLights[i].SetColor(m_lstInitLightColor[i]);
                m_lstLights[i].SetIntensity(m_lstInitIntensity[i]);
            }
        }

        public override void Redo()
        {
            // Reads the End lists by index, so OnEnd must have run first or those lists are
            // shorter than m_lstLights.
            for (int i = 0; i < m_lstLights.Count; i++)
            {
                switch (m_lstLights[i].LightType)
                {
                    case UnityEngine.LightType.Area:
                        m_lstLights[i].SetHeight(m_lstEndLength[i]);
                        m_lstLights[i].SetWidth(m_lstEndWidth[i]);
                        break;
                    case UnityEngine.LightType.Spot:
                        m_lstLights[i].SetRange(m_lstEndRange[i]);
                        break;
                    case UnityEngine.LightType.Point:
                        m_lstLights[i].SetRange(m_lstEndRange[i]);
                        break;
                }
                m_lstLights[i].SetColor(m_lstEndLightColor[i]);
                m_lstLights[i].SetIntensity(m_lstEndIntensity[i]);
            }
        }
    }
}
