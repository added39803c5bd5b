/*
 * Fetches the details of one goods item by guid. InitValues posts the guid, and AnalyseResult
 * turns the JSON reply into a GoodsInfo with a local image path. The result goes to the context
 * menu model when one was given. GetGoodsInfo returns that same instance, filled in place. On a
 * nonzero errorcode the numeric code and the server message are kept and InvalidData is returned.
 */
using System;
using MinoLix.DatabaseTableObj;
using MinoLix.GoodsContextMenu;
using MinoLix.Tool;
using MinoLix.UploadMgr;
using MinoLix.Utility;

namespace MinoLix.Impl
{
    public class GoodsInfoRequest : Uploader
    {
        


        protected int m_nErrorcode = 0;
        private GoodsInfo m_Info = new GoodsInfo();
        protected GoodsContextMenuModel m_model;
        private UnityEngine.GameObject m_sender;
        private string m_guid;

        public GoodsInfoRequest(string url, string guid, GoodsContextMenuModel model)
            : base(url, 5000)
        {
            // These repeat the base assignment of url and timeout, and they raise the read and
            // write timeouts to 10000.
            m_strUrl = url;
            m_nTimeout = 5000;
            m_nReadTimeout = 10000;
            m_nWriteTimeout = 10000;
            m_model = model;
            m_guid = guid;
        }

        public override void InitValues()
        {
            base.InitValues();
            AddValue("guid", new DataVariant(m_guid), true);
        }

        public int GetErrorCode()
        {
            lock (this)
            {
                return m_nErrorcode;
            }
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            if (strRecieve != null)
            {
                LitJson.JsonData root = LitJson.JsonMapper.ToObject(strRecieve);
                if (root["errorcode"].ToString() == "0")
                {
                    LitJson.JsonData data = root["data"];
                    // The local file name comes from the last path segment of imgurl, with any
                    // query string dropped. For ".../img/abc.png?v=3", the segment "abc.png?v=3"
                    // splits into "abc" and "png?v=3", "png" is kept, and the result is "abc.png".
                    // Only the first two dot-separated parts are used, and the segment must hold
                    // at least one dot.
                    string[] strSplit = data["imgurl"].ToString().Split('/');
                    string[] strSplit1 = strSplit[strSplit.Length - 1].Split('.');
                    string[] strSplit2 = strSplit1[1].Split('?');
                    string strLocalPath = System.IO.Path.Combine(Sington<UserHelper>.Instance().GetGoodInfoImagePath(), strSplit1[0] + "." + strSplit2[0]);

                    m_Info.GoodsId = data["id"].ToString();
                    m_Info.Name = data["name"].ToString();
                    m_Info.Price = data["price"].ToString();
                    m_Info.LinkUrl = data["linkurl"].ToString();
                    m_Info.ImgUrl = data["imgurl"].ToString();
                    m_Info.ImgPath = strLocalPath;
                    m_Info.Brand = data["brand"].ToString();

                    if (m_model != null)
                    {
                        m_model.SetGoodsInfo(m_Info);
                    }
                    return UploadState.UpState_Success;
                }
                else
                {
                    m_nErrorcode = Convert.ToInt32(root["errorcode"].ToString());
                    m_strError = root["msg"].ToString();
                    return UploadState.UpState_InvalidData;
                }
            }
            else
            {
                // A null reply is treated as invalid data without changing the error code.
                return UploadState.UpState_InvalidData;
            }
        }
        public GoodsInfo GetGoodsInfo()
        {
            return this.m_Info;
        }
        public UnityEngine.GameObject GetSender()
        {
            return this.m_sender;
        }
        public string GetResGuid()
        {
            return this.m_guid;
        }

        public static GoodsInfoRequest PostRequest(object[] obj)
        {
            return MinoLix.Tool.ThreadHelper.CreateUploader<GoodsInfoRequest>(obj);
        }
    }
}
