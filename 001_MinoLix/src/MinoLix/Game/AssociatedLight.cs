/*
 * Keeps groups of linked lights under string keys and, as an observer, copies a changed property
 * from the notifying light to every other light in its group. A group comes from a light and its
 * copy under a new GUID string, or from a key the caller supplies. IsAssociated scans the groups
 * in dictionary order and returns the first group that contains the light. So if a light sits in
 * several groups, its changes reach only the first one. Removing a light leaves its group in
 * place, even when the list becomes empty, while ClearAssociatedLights drops all groups.
 */
using System;
using System.Collections.Generic;

namespace MinoLix.Game
{
    public class AssociatedLight : IObserver
    {
        //灯光关联组
        private Dictionary<string, List<EmLight>> m_AssociatedLights = new Dictionary<string, List<EmLight>>();

        /// <summary>
        /// Returns the live dictionary, not a copy. Callers that edit it change the groups
        /// directly.
        /// </summary>
        public Dictionary<string,List<EmLight>> AssociatedLights
        {
            get{ return m_AssociatedLights; }
        }

        //增加灯光关联组
        public void AddAssociatedLights(EmLight hslight, EmLight hslightCopy)
        {
            string key = "";
            // If hslight already belongs to a group, the copy joins that group and takes its key.
            // For example, with A in "k1", calling AddAssociatedLights(A, B) makes "k1" hold [...,
            // A, B] and sets B's AssociatedLightsIndex to "k1". Otherwise both lights form a new
            // group under a fresh GUID string. The copy is appended without checking whether it is
            // already listed.
            if (IsAssociated(hslight,out key))
            {
                m_AssociatedLights[key].Add(hslightCopy);
                hslightCopy.AssociatedLightsIndex = key;
            }
            else
            {
                List<EmLight> list = new List<EmLight>();
                list.Add(hslight);
                list.Add(hslightCopy);
                var guid = Guid.NewGuid();
                m_AssociatedLights.Add(guid.ToString(), list);
                hslight.AssociatedLightsIndex = guid.ToString();
                hslightCopy.AssociatedLightsIndex = guid.ToString();
            }
        }

		//关联灯光组（如果有则不会再次添加）
		public void AddAssociatedLights(EmLight hslight, string key)
		{
			// A null or empty key is ignored. Unlike the other overload, this one leaves the
			// light's AssociatedLightsIndex unchanged.
			if (!string.IsNullOrEmpty(key))
			{
				if (!m_AssociatedLights.ContainsKey(key))
				{
					List<EmLight> list = new List<EmLight>();
					list.Add(hslight);
					m_AssociatedLights.Add(key, list);
				}
				else
				{
					if ( !m_AssociatedLights[key].Contains(hslight) )
					{
						m_AssociatedLights[key].Add(hslight);
					}
				}
			}
		}

        //检查是否有灯光组，有的话返回Key
        public bool IsAssociated(EmLight hslight, out string key)
        {
            // The key stays empty when no group contains the light.
            key = "";
            // Scans every group, so the cost grows with the total number of linked lights.
            foreach (var element in m_AssociatedLights)
            {
                if (element.Value.Contains(hslight))
                {
                    key = element.Key;
                    return true;
                }
            }
            return false;
        }

        //删除关联灯光
        public void RemoveAssociatedLights(EmLight hslight)
        {
            // The light is removed from every group that lists it. Only the lists change, not the
            // dictionary, so editing them during the foreach is allowed.
            foreach (var element in m_AssociatedLights)
            {
                if (element.Value.Contains(hslight))
                {
                    element.Value.Remove(hslight);
                }
            }
        }

        //清空关联灯光
        public void ClearAssociatedLights()
        {
            m_AssociatedLights.Clear();
        }

        //将object传来的值设置到其它灯
        private void UpdateAssociatedLight(EmLight light, ObservedEvent e)
        {
            string key = "";
            // Only the first group found for the sender is updated.
            if (IsAssociated(light, out key))
            {
                for (int i = 0; i < m_AssociatedLights[key].Count; i++)
                {
                    // Lights are compared by reference, so the sender itself is skipped.
                    if (m_AssociatedLights[key][i] != light)
                    {
                        // The event type only chooses which property to copy, and the value is
                        // read from the sender. For example, a LightIntensity event from a light
                        // at intensity 2 sets intensity 2 on every other member.
                        if (e is LightColor)
                        {
                            var color = (UnityEngine.Color)light.GetColor();
                            m_AssociatedLights[key][i].SetColor(color);
                        }
                        else if (e is LightIntensity)
                        {
                            var intensity = light.GetIntensity();
                            m_AssociatedLights[key][i].SetIntensity(intensity);
                        }
                        else if (e is LightIES)
                        {
                            // IES data is copied only when the sender is a Spot light. The
                            // target's type is not checked.
                            if (light.GetLightType() == UnityEngine.LightType.Spot)
                            {
                                m_AssociatedLights[key][i].SetIES(light.GetIES());
                            }

                        }
                        else if (e is LightRange)
                        {
                            var range = light.GetRange();
                            AssociatedLights[key][i].SetRange(range);
                        }
                        else if (e is LightTemperature)
                        {
                            AssociatedLights[key][i].Temperature = light.Temperature;
                        }
                        else if (e is LightShadowBias)
                        {
                            AssociatedLights[key][i].ShadowBias = light.ShadowBias;
                        }
                        else if (e is LightCutoff)
                        {
                            AssociatedLights[key][i].Cutoff = light.Cutoff;
                        }
                        else if (e is LightSubdivs)
                        {
                            AssociatedLights[key][i].Subdivs = light.Subdivs;
                        }
                        else if (e is LightUnits)
                        {
                            AssociatedLights[key][i].Units = light.Units;
                        }
                        else if (e is LightColorMode)
                        {
                            AssociatedLights[key][i].ColorMode = light.ColorMode;
                        }
                        else if (e is LightIsCastShadows)
                        {
                            AssociatedLights[key][i].IsCastShadows = light.IsCastShadows;
                        }
                        else if (e is LightIsDoubleSided)
                        {
                            AssociatedLights[key][i].IsDoubleSided = light.IsDoubleSided;
                        }
                        else if (e is LightIsInvisible)
                        {
                            AssociatedLights[key][i].IsInvisible = light.IsInvisible;
                        }
                        else if (e is LightIsSkylightPortal)
                        {
                            AssociatedLights[key][i].IsSkylightPortal = light.IsSkylightPortal;
                        }
                        else if (e is LightIsNoDecay)
                        {
                            AssociatedLights[key][i].IsNoDecay = light.IsNoDecay;
                        }
                        else if (e is LightIsStoreWithIrradianceMap)
                        {
                            AssociatedLights[key][i].IsStoreWithIrradianceMap = light.IsStoreWithIrradianceMap;
                        }
                        else if (e is LightIsAffectDiffuse)
                        {
                            AssociatedLights[key][i].IsAffectDiffuse = light.IsAffectDiffuse;
                        }
                        else if (e is LightIsAffectSpecular)
                        {
                            AssociatedLights[key][i].IsAffectSpecular = light.IsAffectSpecular;
                        }
                        else if (e is LightIsAffectReflections)
                        {
                            AssociatedLights[key][i].IsAffectReflections = light.IsAffectReflections;
                        }
                        else if (e is LightIntensityAt)
                        {
                            AssociatedLights[key][i].IntensityAt = light.IntensityAt;
                        }
                        else if (e is LightEmitLength)
                        {
                            AssociatedLights[key][i].EmitLength = light.EmitLength;
                        }
                        else if (e is LightEmitWidth)
                        {
                            AssociatedLights[key][i].EmitWidth = light.EmitWidth;
                        }
                        else if (e is LightEmitRadius)
                        {
                            AssociatedLights[key][i].EmitRadius = light.EmitRadius;
                        }
                        else if (e is LightContrast)
                        {
                            AssociatedLights[key][i].Contrast = light.Contrast;
                        }
                        else if (e is LightSoftenDiffuseEdge)
                        {
                            AssociatedLights[key][i].SoftenDiffuseEdge = light.SoftenDiffuseEdge;
                        }
                        else if (e is LightShadowGenerator)
                        {
                            AssociatedLights[key][i].ShadowGenerator = light.ShadowGenerator;
                        }
                        else if (e is LightIntensityType)
                        {
                            AssociatedLights[key][i].IntensityType = light.IntensityType;
                        }
                        else if (e is LightEmitLightType)
                        {
                            AssociatedLights[key][i].EmitLightType = light.EmitLightType;
                        }
						else if (e is HSLightIsAmbientOnly)
						{
							AssociatedLights[key][i].IsAmbientOnly = light.IsAmbientOnly;
						}
						else if (e is LightExecludeNameList)
						{
							AssociatedLights[key][i].ExecludeNameList = light.ExecludeNameList;
						}
						else if (e is LightExecludeIndexList)
						{
							// Each target gets its own new List built from the sender's exclude
							// list.
							AssociatedLights[key][i].SetExcludeList(new List<int>(light.GetExcludeList()));
						}

					}
				}
            }
        }

        public void OnNotify(object sender, ObservedEvent e)
        {
            // Senders that are not EmLight are ignored.
            var light = sender as EmLight;
            if (light != null)
            {
                UpdateAssociatedLight(light, e);
            }
        }
    }
}
