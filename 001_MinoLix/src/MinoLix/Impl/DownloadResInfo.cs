/*
 * Fetches the info record of one 3D resource by guid and keeps it twice: as a ResInfo that mirrors
 * the reply, and as a Resource built from it. GetResource hands the Resource out as a deep copy.
 * The request sends the guid and the static type value, and that same type decides in
 * AnalyseResult which asset URLs are read. The errorcode from the last reply stays available
 * through GetErrorCode and IsDataExist. TrySetUpdate compares a stored Resource with the fetched
 * one and removes an outdated local file.
 */
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Tool;
using MinoLix.Game.Event;
using MinoLix.UploadMgr;
using MinoLix.Utility;
using MinoLix.UIMgr;
using System.IO;
using MinoLix.Net;
using MinoLix.DatabaseTableObj;
using MinoLix.DownloadMgr;
using MinoLix.DatabaseOption;
using LitJson;

namespace MinoLix.Impl
{
    public class ResInfo
    {
        /// <summary>
        /// 模型Guid
        /// </summary>
        public string Guid { set; get; }

        /// <summary>
        /// 模型名称
        /// </summary>
        public string Title { set; get; }

        /// <summary>
        /// 网格名称
        /// </summary>
        public string MeshName { set; get; }

        /// <summary>
        /// 公司ID
        /// </summary>
        public string CompanyId { set; get; }

        /// <summary>
        /// 图片Url
        /// </summary>
        public string Img { set; get; }

        /// <summary>
        /// 添加时间
        /// </summary>
        public int AddTime { set; get; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public int MdyTime { set; get; }

        /// <summary>
        /// Asset包Url
        /// </summary>
        public string AssetFile { set; get; }

        /// <summary>
        /// 低模Asset包Url
        /// </summary>
        public string LowAssetFile { set; get; }

        /// <summary>
        /// 物品放置左右位置
        /// </summary>
        public float X { get; set; }

        /// <summary>
        /// 物品放置上下位置
        /// </summary>
        public float Y { set; get; }

        /// <summary>
        /// 物品放置前后位置
        /// </summary>
        public float Z { set; get; }

        /// <summary>
        /// 放置方式
        /// </summary>
        public int Placement { get; set; }


        /// <summary>
        /// Filled from goods_id and copied to Resource.GoodId.
        /// </summary>
        public string GoodsId { set; get; }

        /// <summary>
        /// 地图分类ID号
        /// </summary>
        public string MapId { set; get; }
    }


    /*
    * 拼接推荐家具模型Guid的url*/
    public class DownloadResInfo : Uploader
    {
        /// <summary>
        /// The dictionary is built here and sent by InitValues; a subclass can replace it after
        /// this constructor runs, as DownloadGoodsInfo does.
        /// </summary>
        public DownloadResInfo(string url, string strGuid) : base(url,30000)
        {
            m_Dic = new Dictionary<string, string>();
            m_Dic.Add("guid", strGuid);
            m_Dic.Add("type", s_strType);
        }

        public string GetErrorCode()
        {
            lock (this)
            {
                return m_ErrorCode;
            }
        }

        public override void InitValues()
        {
            base.InitValues();

            foreach (string str in m_Dic.Keys)
            {
                AddValue(str, new DataVariant(m_Dic[str]), true);
            }
        }

        public static DownloadResInfo PostRequestDownloadResInfo(string strGuid)
        {
            return ThreadHelper.CreateUploader<DownloadResInfo>(Sington<Manager.ConfigMgr.URLconfig>.Instance().ResourceInfoUrl, strGuid);
        }

        /// <summary>
        /// Adds nothing to the base check; both branches follow base.IsFinished.
        /// </summary>
        public override bool IsFinished()
        {
            if (!base.IsFinished())
            {
                return false;
            }
            return true;
        }

        public bool IsUploadSuccess()
        {
            lock (this)
            {
                if (m_eUploadState == UploadState.UpState_Success)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsDataExist
        {
            // Compares with the last stored errorcode, which is empty until a reply has been
            // parsed, so the property is false before that.
            get { return string.Equals(m_ErrorCode, "40001"); }
        }

        /// <summary>
        /// Returns a deep copy so callers cannot change the stored Resource; the result is null
        /// until a successful parse.
        /// </summary>
        public Resource GetResource()
        {
            lock (this)
            {
                if (m_resource != null)
                {
                    return m_resource.DeepCopy() as Resource;
                }
                return null;
            }
        }

        public bool TrySetUpdate(Resource dataRes)
        {
            // m_resource must already be set by a successful parse. Only a matching guid with a
            // different UpdateTime counts as an update; the file at the path dataRes reports for
            // its level is then removed if present, and true is returned. Equal times or a
            // different guid give false and touch no file.
            if ((dataRes.Guid == m_resource.Guid) && (dataRes.UpdateTime != m_resource.UpdateTime))
            {
                string strPath = dataRes.GetAssetPathByLevel();
                if (File.Exists(strPath))
                {
                    EmFile.Delete(strPath);
                }
                return true;
            }
            return false;
        }


        // ========================================================================= //
        // method : AnalyseResult
        //
        // brief : 解析下载列表
        // ========================================================================= //
        protected override UploadState AnalyseResult(string strRecieve)
        {
            // Null and empty replies give UpState_InvalidData. Beyond that there is no outer try,
            // so bad JSON, a missing required key or non-integer times throw out of this method.
            if (!string.IsNullOrEmpty(strRecieve))
            {
                JsonData tmpData;
                tmpData = JsonMapper.ToObject(strRecieve);
                // Stored before the check, so a non-zero code stays readable through GetErrorCode
                // and IsDataExist after UpState_InvalidData.
                m_ErrorCode = tmpData["errorcode"].ToString();
                if (m_ErrorCode.Equals("0"))
                {
                    JsonData jsonObj = tmpData["data"];
                    m_resInfo.Guid = jsonObj["guid"].ToString();
                    m_resInfo.Title = jsonObj["title"].ToString();
                    m_resInfo.MeshName = jsonObj["mesh"].ToString();
                    m_resInfo.CompanyId = jsonObj["gid"].ToString();
                    m_resInfo.Img = jsonObj["img"].ToString();
                    m_resInfo.AddTime = int.Parse(jsonObj["add_time"].ToString());
                    m_resInfo.MdyTime = int.Parse(jsonObj["mdy_time"].ToString());
                    m_resInfo.GoodsId = jsonObj["goods_id"].ToString();
                    m_resInfo.MapId = jsonObj["index"].ToString();
                    // The whole block shares one fallback. If Placement parses as 2 but X is not a
                    // number, the catch still sets Placement to 1024 and X, Y and Z to 0.
                    try
                    {
                        m_resInfo.Placement = int.Parse(jsonObj["3d_ext"]["Placement"].ToString());
                        m_resInfo.X = float.Parse(jsonObj["3d_ext"]["X"].ToString());
                        m_resInfo.Y = float.Parse(jsonObj["3d_ext"]["Y"].ToString());
                        m_resInfo.Z = float.Parse(jsonObj["3d_ext"]["Z"].ToString());
                    }
                    catch
                    {
                        m_resInfo.Placement = 1024;
                        m_resInfo.X = m_resInfo.Y = m_resInfo.Z = 0.0f;
                    }

                    // s_strType is static and starts as ALL, so both URLs are read by default. A
                    // value outside these three cases reads neither and leaves AssetFile and
                    // LowAssetFile as they were in m_resInfo.
                    switch (s_strType)
                    {
                        case "ASSET_FILE":
                            m_resInfo.AssetFile = jsonObj["asset_file"].ToString();
                            break;
                        case "LOW_ASSET_FILE":
                            m_resInfo.LowAssetFile = jsonObj["low_asset_file"].ToString();
                            break;
                        case "ALL":
                            m_resInfo.AssetFile = jsonObj["asset_file"].ToString();
                            m_resInfo.LowAssetFile = jsonObj["low_asset_file"].ToString();
                            break;
                    }

                    // A fresh Resource is made on each successful parse, while m_resInfo is one
                    // object reused across parses.
                    m_resource = new Resource();
                    m_resource.Name = m_resInfo.Title;
                    m_resource.MeshName = m_resInfo.MeshName;
                    m_resource.Guid = m_resInfo.Guid;
                    m_resource.AssetUrl = m_resInfo.AssetFile;
                    m_resource.LowAssetUrl = m_resInfo.LowAssetFile;
                    m_resource.CreateTime = m_resInfo.AddTime;
                    m_resource.UpdateTime = m_resInfo.MdyTime;
                    m_resource.X = m_resInfo.X;
                    m_resource.Y = m_resInfo.Y;
                    m_resource.Z = m_resInfo.Z;
                    m_resource.Position = m_resInfo.Placement;
                    m_resource.GoodId = m_resInfo.GoodsId;
                    m_resource.MapId = m_resInfo.MapId;
                    m_resource.CompanyId = m_resInfo.CompanyId;
                    // These four keys are optional and are read in order; a failure keeps the
                    // values set before it. A missing cid2, for example, leaves cid0 and cid1 set
                    // and ImgUrl unset.
                    try
                    {
                        m_resource.cid0 = jsonObj["cid0"].ToString();
                        m_resource.cid1 = jsonObj["cid1"].ToString();
                        m_resource.cid2 = jsonObj["cid2"].ToString();
                        m_resource.ImgUrl = jsonObj["img"].ToString();
                    }
                    catch
                    {
                    }
                    return UploadState.UpState_Success;
                }
                return UploadState.UpState_InvalidData;
            }
            return UploadState.UpState_InvalidData;
        }

        protected Dictionary<string, string> m_Dic;

        protected Resource m_resource;

        protected ResInfo m_resInfo = new ResInfo();

        protected string m_ErrorCode = "";
        /// <summary>
        /// Shared by every instance and every subclass, both in the request values and in
        /// AnalyseResult.
        /// </summary>
        protected static string s_strType = "ALL";
    }

}
