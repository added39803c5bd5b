using System.Collections.Generic;
using System.Reflection;
using LitJson;
using MinoLix.Game.Main;
using UnityEngine;

namespace MinoLix.Game
{
    /// <summary>
    /// What describes an object group (ObjectGroup.DataInfo): its server id and name, the light
    /// group's classification ids and one entry per member, relative to the group. ToJson writes
    /// the description uploaded with the group; FromJsonString and HSLightFromJsonString read it
    /// back for furniture groups and light groups.
    /// </summary>
    public class ObjGroupDataInfo
    {
        public string Guid { get; set; }
        public string Name { get; set; }
        public string SpaceId { get; set; }
        public string ShapeId { get; set; }
        public string EnvironmentId { get; set; }
        public string LightKindId { get; set; }

        private List<SingleDetailInfo> m_lstSingleInfos = new List<SingleDetailInfo>();

        /// <summary>
        /// The members, each as SingleDetailInfo.GetSingleJson writes it (LightSingleDetailInfo
        /// for the lights of a light group). The live list, never null.
        /// </summary>
        public List<SingleDetailInfo> SingleInfos
        {
            get { return m_lstSingleInfos; }
        }

        public ObjGroupDataInfo()
        {
            Guid = "";
            Name = "";
            SpaceId = "";
            ShapeId = "";
            EnvironmentId = "";
            LightKindId = "";
        }

        /// <summary>
        /// The description as JSON: the ids and name, "count" and the members under "list".
        /// </summary>
        public JsonData ToJsonData()
        {
            JsonData data = new JsonData();
            data["guid"] = Guid;
            data["name"] = Name;
            data["spaceId"] = SpaceId;
            data["shapeId"] = ShapeId;
            data["environmentId"] = EnvironmentId;
            data["lightKindId"] = LightKindId;
            data["count"] = m_lstSingleInfos.Count;
            data["list"] = new JsonData();
            data["list"].SetJsonType(JsonType.Array);
            for (int i = 0; i < m_lstSingleInfos.Count; i++)
            {
                data["list"].Add(m_lstSingleInfos[i].GetSingleJson());
            }
            return data;
        }

        public string ToJson()
        {
            return ToJsonData().ToJson();
        }

        /// <summary>
        /// Reads a furniture group's description; the guid given (the resource's own) wins over
        /// the one written in it. Null when the text is empty or not such a description.
        /// </summary>
        public static ObjGroupDataInfo FromJsonString(string strJson, string strGuid)
        {
            ObjGroupDataInfo info = Parse(strJson, false);
            if (info != null && !string.IsNullOrEmpty(strGuid))
            {
                info.Guid = strGuid;
            }
            return info;
        }

        /// <summary>
        /// Reads a light group's description: each member becomes a LightSingleDetailInfo. Null
        /// when the text is empty or not such a description.
        /// </summary>
        public static ObjGroupDataInfo HSLightFromJsonString(string strJson)
        {
            return Parse(strJson, true);
        }

        private static ObjGroupDataInfo Parse(string strJson, bool bLights)
        {
            if (string.IsNullOrEmpty(strJson))
            {
                return null;
            }
            JsonData data;
            try
            {
                data = JsonMapper.ToObject(strJson);
            }
            catch (JsonException e)
            {
                Debug.LogError("ObjGroupDataInfo: " + e.Message);
                return null;
            }
            if (!data.IsObject || !data.ContainsKey("list") || !data["list"].IsArray)
            {
                return null;
            }
            ObjGroupDataInfo info = new ObjGroupDataInfo();
            info.Guid = GetString(data, "guid");
            info.Name = GetString(data, "name");
            info.SpaceId = GetString(data, "spaceId");
            info.ShapeId = GetString(data, "shapeId");
            info.EnvironmentId = GetString(data, "environmentId");
            info.LightKindId = GetString(data, "lightKindId");
            JsonData list = data["list"];
            for (int i = 0; i < list.Count; i++)
            {
                info.m_lstSingleInfos.Add(bLights ? ReadLight(list[i]) : ReadSingle(list[i]));
            }
            return info;
        }

        /// <summary>
        /// A model member under GetSingleJson's keys; a missing key leaves the field empty.
        /// </summary>
        private static SingleDetailInfo ReadSingle(JsonData item)
        {
            SingleDetailInfo single = new SingleDetailInfo();
            single.m_GUID = GetString(item, "guid");
            single.m_strRelativePosition = GetString(item, "pos");
            single.m_strSize = GetString(item, "size");
            single.m_strRelativeRotation = GetString(item, "rot");
            single.m_strRelativeScale = GetString(item, "scale");
            single.m_lstMatCount = GetString(item, "matCount");
            if (item.ContainsKey("matList") && item["matList"].IsArray)
            {
                for (int i = 0; i < item["matList"].Count; i++)
                {
                    single.m_lstMats.Add(JsonMapper.ToObject<MatPartInfo>(item["matList"][i].ToJson()));
                }
            }
            return single;
        }

        /// <summary>
        /// A light member under LightSingleDetailInfo.GetSingleJson's keys: "pos" and "rot", and
        /// each other key "someKey" into the field m_SomeKey; no "scale" (lights write none) leaves
        /// the scale empty, as for models.
        /// </summary>
        private static LightSingleDetailInfo ReadLight(JsonData item)
        {
            LightSingleDetailInfo light = new LightSingleDetailInfo();
            light.m_strRelativePosition = GetString(item, "pos");
            light.m_strRelativeRotation = GetString(item, "rot");
            light.m_strRelativeScale = GetString(item, "scale");
            foreach (string strKey in item.Keys)
            {
                if (strKey.Length == 0 || strKey == "pos" || strKey == "rot")
                {
                    continue;
                }
                FieldInfo field = typeof(LightSingleDetailInfo).GetField("m_" + char.ToUpperInvariant(strKey[0]) + strKey.Substring(1));
                if (field != null && field.FieldType == typeof(string))
                {
                    field.SetValue(light, GetString(item, strKey));
                }
            }
            return light;
        }

        private static string GetString(JsonData data, string strKey)
        {
            if (!data.ContainsKey(strKey) || data[strKey] == null)
            {
                return "";
            }
            return data[strKey].ToString();
        }
    }
}
