/*
 * Describes one child model of a group by its GUID, its size and its position, rotation and scale
 * relative to the parent, each held as a parenthesized, comma-separated string. The getters parse
 * those strings on demand into a Vector3 or Quaternion using the invariant culture. GetSingleJson
 * writes the raw strings plus the material list into a LitJson object, and because it is virtual a
 * subclass can replace that output.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using LitJson;
using UnityEngine;

namespace MinoLix.Game.Main
{
    /// <summary>
    /// 组合模型对应的单个模型信息
    /// </summary>
    public class SingleDetailInfo
    {
        /// <summary>
        /// These strings start as null, so GetRelativePosition, GetRelativeScale and
        /// GetRelativeRotation throw until the matching field is assigned; an empty string is
        /// allowed and gives the fallback value.
        /// </summary>
        public string m_GUID;
        public string m_strSize;
        public string m_strRelativePosition;
        public string m_strRelativeRotation;
        public string m_strRelativeScale;
        /// <summary>
        /// 获取某个模型相对父模型的位置
        /// </summary>
        /// <returns></returns>
        public UnityEngine.Vector3 GetRelativePosition()
        {
            return GetVec3ByString(m_strRelativePosition);
        }
        /// <summary>
        /// 获取相对父物体的比例缩放Vector3
        /// </summary>
        /// <returns></returns>
        public UnityEngine.Vector3 GetRelativeScale()
        {
            // An empty scale string yields Vector3.zero, not Vector3.one.
            return GetVec3ByString(m_strRelativeScale);
        }
        /// <summary>
        /// 获取相对父物体的旋转
        /// </summary>
        /// <returns></returns>
        public UnityEngine.Quaternion GetRelativeRotation()
        {
            // Example: "(0,0.7071068,0,0.7071068)" gives a rotation of 90 degrees about Y.
            return GetQuaByString(m_strRelativeRotation);
        }
        /// <summary>
        /// The attach fields and m_lstMatCount default to empty strings, and GetSingleJson does not
        /// write them.
        /// </summary>
        public string m_attachGUID = "";
        public string m_attachDis = "";
        public string m_lstMatCount = "";
        public List<MatPartInfo> m_lstMats = new List<MatPartInfo>();

        /// <summary>
        /// 获取到单个模型的Json对象
        /// </summary>
        /// <returns></returns>
        public virtual LitJson.JsonData GetSingleJson()
        {
            JsonData dataS = new JsonData();
            dataS["guid"] = m_GUID;
            dataS["pos"] = this.m_strRelativePosition;
            dataS["size"] = this.m_strSize;
            dataS["rot"] = this.m_strRelativeRotation;
            dataS["scale"] = this.m_strRelativeScale;
            // "matCount" comes from the list's actual size, not from m_lstMatCount, and is written
            // as a string, for example "2" for two entries.
            dataS["matCount"] = this.m_lstMats.Count.ToString();
            // "matList" is added only when there is at least one material, so an entry with none
            // has "matCount" "0" and no "matList" key.
            if(m_lstMats.Count != 0)
            {
                dataS["matList"] = new JsonData();
                for (int i = 0; i < m_lstMats.Count; i++)
                {
                    // Each material is round-tripped through JsonMapper, so its keys are
                    // MatPartInfo's public member names.
                    JsonData dataMat = JsonMapper.ToObject(JsonMapper.ToJson(m_lstMats[i])) as JsonData;
                    dataS["matList"].Add(dataMat);
                }
            }
            return dataS;
        }

        /// <summary>
        /// 根据S_Vector3返回一个Vector3对象
        /// </summary>
        /// <param name="p_sVec3"></param>
        /// <returns></returns>
        private UnityEngine.Vector3 GetVec3ByString(string p_sVec3)
        {
            // 如果位置字符串为空，则返回Vector(0,0,0)
            if(p_sVec3.Length <= 0)
            {
                return UnityEngine.Vector3.zero;
            }
            // 先去除括号
            p_sVec3 = p_sVec3.Replace("(", "").Replace(")", "");
            string[] sVec = p_sVec3.Split(',');
            if (sVec != null && sVec.Length == 3)
            {
                // float.Parse uses the invariant culture and throws on unparsable parts. Only a
                // wrong component count falls back to zero.
                float x = float.Parse(sVec[0], CultureInfo.InvariantCulture);
                float y = float.Parse(sVec[1], CultureInfo.InvariantCulture);
                float z = float.Parse(sVec[2], CultureInfo.InvariantCulture);
                return new UnityEngine.Vector3(x, y, z);
            }

            return UnityEngine.Vector3.zero;
        }
        /// <summary>
        /// 根据S_Vector3返回一个 Quaternion四元素对象
        /// </summary>
        /// <param name="p_sVec3"></param>
        /// <returns></returns>
        private UnityEngine.Quaternion GetQuaByString(string p_sVec3)
        {
            // 如果旋转字符串为空，则返回Quaternion.identity
            if (p_sVec3.Length <= 0)
            {
                return UnityEngine.Quaternion.identity;
            }
            // 先去除括号
            p_sVec3 = p_sVec3.Replace("(", "").Replace(")", "");
            string[] sVec = p_sVec3.Split(',');
            // Exactly four parts are needed. The values go into the Quaternion as given, without
            // normalizing, and any other count returns identity.
            if (sVec != null && sVec.Length == 4)
            {
                float x = float.Parse(sVec[0], CultureInfo.InvariantCulture);
                float y = float.Parse(sVec[1], CultureInfo.InvariantCulture);
                float z = float.Parse(sVec[2], CultureInfo.InvariantCulture);
                float w = float.Parse(sVec[3], CultureInfo.InvariantCulture);
                return new UnityEngine.Quaternion(x, y, z, w);
            }

            return UnityEngine.Quaternion.identity;
        }
    }
}
