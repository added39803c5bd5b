/*
 * Fetches the details of one cupboard combination by guid and keeps them as a CupboardDetailInfo.
 * It saves them as a GroupResource through DatabaseHelper and registers the guid for resource
 * download on the CupboardEditModel. PostRequestDownloadCupboardInfo finds the model through the
 * UI controller and creates the uploader through ThreadHelper. Callers poll IsFinished, which
 * waits on the upload and, when resource download is requested, also on a resource downloader or
 * the quit flag; state reads take the instance lock.
 */
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Tool;
using MinoLix.Game.Event;
using MinoLix.UploadMgr;
using MinoLix.Utility;
using MinoLix.UIMgr;
using MinoLix.Net;
using MinoLix.DatabaseTableObj;
using MinoLix.DownloadMgr;
using MinoLix.CupboardTool;
using MinoLix.DatabaseOption;
using LitJson;
using Debug = UnityEngine.Debug;
using Newtonsoft.Json;

namespace MinoLix.Impl
{
    /// <summary>
    /// 获取组合信息
    /// </summary>
    public class CupboardDetailInfo
    {
        public string guid { set; get; }
        public string title { set; get; }
        public string type { set; get; }
        public string brand { set; get; }
        public string ext { set; get; }

        public int add_time { get; set; }

        public int mdy_time { set; get; }
    }

    public class DownloadCupboardInfo : Uploader
    {
        public DownloadCupboardInfo(string url, string strGuid, CupboardEditModel model, bool bDownloadRes = true) : base(url, 30000)
        {
            // The guid is the only request value; InitValues sends every entry of m_Dic.
            m_Dic = new Dictionary<string, string>();
            m_Dic.Add("guid", strGuid);
            m_ResGuid = strGuid;
            m_Model = model;
            m_bDownloadRes = bDownloadRes;
        }

        public override void InitValues()
        {
            base.InitValues();
            foreach (string str in m_Dic.Keys)
            {
                AddValue(str, new DataVariant(m_Dic[str]), true);
            }
        }

        public static DownloadCupboardInfo PostRequestDownloadCupboardInfo(string strGuid, bool bDownloadRes = true)
        {
            // The model is looked up for CupboardEditView and cast with as, so a model of any
            // other type arrives here as null.
            CupboardEditModel model = Sington<MinoLix.UIMgr.UIController>.Instance().GetModel<MinoLix.CupboardTool.CupboardEditView>() as CupboardEditModel;
            return ThreadHelper.CreateUploader<DownloadCupboardInfo>(Sington<Manager.ConfigMgr.URLconfig>.Instance().DownloadCupboardInfoUrl, strGuid,model, bDownloadRes);
        }

        /// <summary>
        /// Base completion is checked first. Then, with m_bDownloadRes false, the upload alone
        /// decides.
        /// </summary>
        public override bool IsFinished()
        {
            if (!base.IsFinished())
            {
                return false;
            }
            lock (this)
            {
                if (!m_bDownloadRes)
                {
                    return true;
                }
                // With no resource downloader yet, a failed upload or a set m_bExistQuit ends the
                // wait. A successful upload keeps IsFinished false until a downloader exists.
                if (m_ResDownloader == null)
                {
                    if (m_eUploadState != UploadState.UpState_Success)
                    {
                        return true;
                    }
                    //判断是否在退出
                    if (m_bExistQuit)
                    {
                        return true;                       
                    }
                    return false;
                }
                // Once a downloader exists, completion follows its IsFinished.
                return m_ResDownloader.IsFinished();
            }
        }

        public bool IsDownloadSuccess()
        {
            lock (this)
            {
                if (m_eUploadState == UploadState.UpState_Success)
                {
                    if (!m_bDownloadRes)
                    {
                        return true;
                    }
                    if (m_ResDownloader != null)
                    {
                        DownloadState eState = m_ResDownloader.GetState();
                        if (eState == DownloadState.DownState_Success || DownloadState.DownState_FileExist == eState)
                        {
                            return true;
                        }
                    }
                    return true;
                }
                return false;
            }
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

        public bool IsUpdated()
        {
            lock (this)
            {
                return m_bUpdated;
            }
        }
       
        /// <summary>
        /// The setter and IsUpdated share the instance lock, like the other state reads in this
        /// class.
        /// </summary>
        protected void SetUpdated(bool bUpdated)
        {
            lock (this)
            {
                m_bUpdated = bUpdated;
            }
        }

        protected override void FinishUpload(UploadState eState)
        {

        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            // There is no try/catch here, so malformed JSON, a missing key or non-integer times
            // throw out of this method instead of returning a state. A null reply and a non-zero
            // errorcode both give UpState_InvalidData.
            if (strRecieve != null)
            {
                JsonData data = JsonMapper.ToObject(strRecieve);
                string errcode = data["errorcode"].ToString();
                if (errcode == "0")
                {
                    cupboarddetailinfo = new CupboardDetailInfo();
                    cupboarddetailinfo.guid = data["data"]["guid"].ToString();
                    cupboarddetailinfo.title = data["data"]["title"].ToString();
                    cupboarddetailinfo.type = data["data"]["type"].ToString();
                    cupboarddetailinfo.brand = data["data"]["brand"].ToString();
                    cupboarddetailinfo.ext = data["data"]["ext"].ToString();
                    cupboarddetailinfo.add_time = int.Parse(data["data"]["add_time"].ToString());
                    cupboarddetailinfo.mdy_time = int.Parse(data["data"]["mdy_time"].ToString());

                    //解析result
                    string strData= JsonConvert.DeserializeObject<Dictionary<string, object>>(strRecieve)["data"].ToString();
                    Dictionary<string, object> json = JsonConvert.DeserializeObject<Dictionary<string, object>>(strData);
                    //数据库本地存储资源记录
                    groupRes = new GroupResource();
                    groupRes.Guid = cupboarddetailinfo.guid;
                    groupRes.Name = cupboarddetailinfo.title;
                    groupRes.GroupType = cupboarddetailinfo.type;
                    groupRes.GroupBrand = cupboarddetailinfo.brand;
                    groupRes.GroupDescription = cupboarddetailinfo.ext;
                    groupRes.CreateTime = cupboarddetailinfo.add_time;
                    groupRes.UpdateTime = cupboarddetailinfo.mdy_time;
                    Sington<DatabaseOption.DatabaseHelper>.Instance().GroupResourceDataOne(groupRes);
                // Runs only after the database write returns, with 0f as the second argument.
                m_Model.RegistGuidResDownload(groupRes.Guid, 0f);
                return UploadState.UpState_Success;
                }
                return UploadState.UpState_InvalidData;
            }
            return UploadState.UpState_InvalidData;
        }

        protected Dictionary<string, string> m_Dic;

        protected CupboardEditModel m_Model;

        protected string m_ResGuid;

        protected DownloadRes m_ResDownloader;

        protected bool m_bUpdated;

        protected bool m_bExistQuit = false;      //是否退出了下载
        /// <summary>
        /// Set from the constructor; when it is false, IsFinished stops waiting on resources.
        /// </summary>
        protected bool m_bDownloadRes = true;

        protected bool m_bIsUploadEnd = false;
        /// <summary>
        /// Both are set only on a zero errorcode and are replaced on each successful parse.
        /// </summary>
        GroupResource groupRes;
        CupboardDetailInfo cupboarddetailinfo;
    }
}
