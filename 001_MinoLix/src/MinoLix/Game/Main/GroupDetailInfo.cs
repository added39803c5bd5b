/*
 * Holds one grouped model's loaded description: its dimensions, placement angle, clearance, the
 * main object's scale string, the main model's material parts and a list of per-child entries.
 * GetMainObjScale turns the stored "(x,y,z)" scale text into a Vector3 through GetVec3ByString.
 * GetGroupJson packs the scalar fields and every child entry into one LitJson object. Both read
 * the properties at call time, so the properties must be filled before either is called, and a
 * null MainObjScale makes GetMainObjScale throw at the length check.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MinoLix.Game.Main
{
    /// <summary>
    /// 组合模型细节：主要用于加载
    /// </summary>
    public class GroupDetailInfo
    {
        /// <summary>
        /// 组合模型名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 组合模型类型 主要是灯光 groupLight
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 组合模型品牌ID
        /// </summary>
        public string Brand { get; set; }

        /// <summary>
        /// Material parts of the main model, exposed through MainMaterials; GetGroupJson does not
        /// write them.
        /// </summary>
        private List<MatPartInfo> m_mainMaterials = new List<MatPartInfo>();

        /// <summary>
        /// 组合模型GUID ，主体模型GUID
        /// </summary>
        public string GroupGuid { get; set; }
        /// <summary>
        /// 组合模型主体模型GUID
        /// </summary>
        public string MainGuid { get; set; }
        /// <summary>
        /// 组合模型 宽度
        /// </summary>
        public float Width { get; set; }
        /// <summary>
        /// 组合模型高度
        /// </summary>
        public float Height { get; set; }
        /// <summary>
        /// 组合模型深度
        /// </summary>
        public float Depth{ get; set; }
        /// <summary>
        /// 角度
        /// </summary>
        public float Angle { get; set; }
        /// <summary>
        /// 相对离地高度
        /// </summary>
        public float Clearance { get; set; }
        /// <summary>
        /// 主体模型缩放String
        /// </summary>
        public string MainObjScale { get; set; }
        /// <summary>
        /// 模型材质数量
        /// </summary>
        public int MaterialCount { get; set; }
        /// <summary>
        /// 单体模型信息
        /// </summary>
        private List<SingleDetailInfo> m_singleDetailInfos = new List<SingleDetailInfo>();

        /// <summary>
        /// 主模型或组合模型主模型材质数据
        /// </summary>
        public List<MatPartInfo> MainMaterials
        {
            get { return m_mainMaterials; }
            set { m_mainMaterials = value; }
        }

        /// <summary>
        /// 单体模型信息
        /// </summary>
        public List<SingleDetailInfo> SingleDetailInfos
        {
            get { return m_singleDetailInfos; }
            // The setter swaps the whole list reference, and GetGroupJson reads SingleDetailInfos
            // only when it is called, so a list assigned here must not be null by then.
            set { m_singleDetailInfos = value; }
        }


        /// <summary>
        /// 获取主模型的缩放大小
        /// </summary>
        /// <returns></returns>
        public UnityEngine.Vector3 GetMainObjScale()
        {
            // Example: MainObjScale "(1.5,2,0.25)" gives Vector3(1.5, 2, 0.25), and an empty
            // string gives Vector3.zero.
            return GetVec3ByString(MainObjScale);

        }
        /// <summary>
        /// 根据S_Vector3返回一个Vector3对象
        /// </summary>
        /// <param name="p_sVec3"></param>
        /// <returns></returns>
        private UnityEngine.Vector3 GetVec3ByString(string p_sVec3)
        {
            // 如果位置字符串为空，则返回Vector(0,0,0)
            if (p_sVec3.Length <= 0)
            {
                return UnityEngine.Vector3.zero;
            }
            // 先去除括号
            p_sVec3 = p_sVec3.Replace("(", "").Replace(")", "");
            // Only the parentheses are stripped. "(1,2)" splits into two parts and "(1,2,3,4)"
            // into four, and both fall through to Vector3.zero because exactly three parts are
            // required.
            string[] sVec = p_sVec3.Split(',');
            if (sVec != null && sVec.Length == 3)
            {
                // float.Parse uses the invariant culture and throws on a non-numeric part.
                float x = float.Parse(sVec[0], CultureInfo.InvariantCulture);
                float y = float.Parse(sVec[1], CultureInfo.InvariantCulture);
                float z = float.Parse(sVec[2], CultureInfo.InvariantCulture);
                return new UnityEngine.Vector3(x, y, z);
            }

            return UnityEngine.Vector3.zero;
        }

        /// <summary>
        /// 获取到Json对象
        /// </summary>
        /// <returns></returns>
        public LitJson.JsonData GetGroupJson()
        {
            JsonData dataG = new JsonData();
            dataG["MainGUID"] = MainGuid;
            dataG["width"] = Width;
            dataG["height"] = Height;
            dataG["depth"] = Depth;
            dataG["angle"] = Angle;
            dataG["clearance"] = Clearance;
            // "count" is the number of child entries in SingleDetailInfos, so it matches the
            // length of "list"; MaterialCount is not written.
            dataG["count"] = SingleDetailInfos.Count;
            dataG["MainScale"] = MainObjScale;
            dataG["pos"] = MainObjScale;
            // LitJson turns this JsonData into an array on the first Add, so with no child entries
            // it stays an empty, untyped JsonData.
            dataG["list"] = new JsonData();
            for (int i = 0; i < SingleDetailInfos.Count; i++)
            {
                // Each child goes through JsonMapper.ToJson and back, so its keys are the child's
                // public member names such as m_GUID, not the keys its GetSingleJson writes; a
                // LightSingleDetailInfo child also carries all of its light fields this way.
                JsonData dataOBJ = JsonMapper.ToObject(JsonMapper.ToJson(SingleDetailInfos[i])) as JsonData;
                dataG["list"].Add(dataOBJ);
            }

            return dataG;
        }
    }

}
