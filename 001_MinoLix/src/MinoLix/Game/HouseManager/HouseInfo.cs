/*
 * Holds descriptive metadata for one house plan: layout type, area and room counts, name and
 * regional location fields, identifying GUIDs, authors, timestamps, save path, 2D wall colour and
 * an outdoor-type record. Callers fill the public fields directly. Copy, or the copying
 * constructor, overwrites every field from another instance. IsNew reports whether a file GUID has
 * been assigned.
 */
using UnityEngine;
using static MinoLix.Game.VirtualRoam.AliNaviSDK;

namespace MinoLix.Game.HouseManager
{
    /// <summary>
    /// Being a struct, this value is copied whole when Copy assigns it, so two HouseInfo instances
    /// never share one record.
    /// </summary>
    public struct OutDoorData
    {
        public OutDoorType Type { get; set; }
    }

    public class HouseInfo
    {
        public HouseType    m_eHouseType = HouseType.e_2DType;

        public float m_fArea = 0.0f;
        public int m_nRoomCount = 1;
        public int m_nHallCount = 0;
        public int m_nBathRoomCount = 0;

        public string m_strVersion = "1.2";

        /// <summary>
        /// Starts as a fixed non-empty placeholder name rather than an empty string.
        /// </summary>
        public string m_strName = "未命名";
        public string m_strDesc = "";
        public string m_strProvince = "";
        public string m_strProvinceId = "";
        public string m_strCity = "";
        public string m_strCityId = "";
        public string m_strCityArea = "";
        public string m_strCityAreaId = "";
        public string m_strCommunity = "";
        public string m_strLoupan = "";

        /// <summary>
        /// IsNew keys on this field alone, so leaving it null or empty keeps the instance counted
        /// as new.
        /// </summary>
        public string m_strFileGuid = "";
        public string m_strHouseGuid = "";
        public string m_strFromGuid = "";

        public string m_strFileAuthor = "";
        public string m_strHouseAuthor = "";

        public string m_strCreateTime = "";
        public string m_strModifyTime = "";
        public string m_strSavePath = "";


        public string m_strInitHouseGuid = "";
        public string m_strInitPlanGuid = "";
        /// <summary>
        /// Defaults to opaque mid-grey: 188 on each colour channel and full 255 alpha.
        /// </summary>
        public Color32 m_cWall2DColor = new Color32(188, 188, 188, 255);

        public OutDoorData m_OutDoorData;

        public HouseInfo()
        {
        }

        /// <summary>
        /// The argument must not be null, because Copy reads its fields directly.
        /// </summary>
        public HouseInfo(HouseInfo copy)
        {
            Copy(copy);
        }

        /// <summary>
        /// Every field is either a string, which is immutable, or a value type, so afterwards later
        /// edits to either instance do not show up in the other.
        /// </summary>
        public void Copy(HouseInfo copy)
        {
            m_eHouseType = copy.m_eHouseType;
            m_fArea = copy.m_fArea;
            m_nRoomCount = copy.m_nRoomCount;
            m_nHallCount = copy.m_nHallCount;
            m_nBathRoomCount = copy.m_nBathRoomCount;

            m_strVersion = copy.m_strVersion;

            m_strName = copy.m_strName;
            m_strDesc = copy.m_strDesc;
            m_strCity = copy.m_strCity;
            m_strCommunity = copy.m_strCommunity;

            m_strCityArea = copy.m_strCityArea;
            m_strProvince = copy.m_strProvince;
            m_strProvinceId = copy.m_strProvinceId;
            m_strCityId = copy.m_strCityId;
            m_strCityAreaId = copy.m_strCityAreaId;

            m_strLoupan = copy.m_strLoupan;

            m_strFileGuid = copy.m_strFileGuid;
            m_strHouseGuid = copy.m_strHouseGuid;
            m_strFromGuid = copy.m_strFromGuid;

            m_strFileAuthor = copy.m_strFileAuthor;
            m_strHouseAuthor = copy.m_strHouseAuthor;

            m_strCreateTime = copy.m_strCreateTime;
            m_strModifyTime = copy.m_strModifyTime;
            m_strSavePath = copy.m_strSavePath;

            m_cWall2DColor = copy.m_cWall2DColor;

            m_strInitHouseGuid = copy.m_strInitHouseGuid;
            m_strInitPlanGuid = copy.m_strInitPlanGuid;

            m_OutDoorData = copy.m_OutDoorData;
        }

        public bool IsNew()
        {
            return string.IsNullOrEmpty(m_strFileGuid);
        }
    }
}
