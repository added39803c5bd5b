/*
 * Fetches the details of one house by guid and passes them to a DesignNavModel. InitValues posts
 * the guid. AnalyseResult builds a HouseModelDetails from the reply, deriving local paths for the
 * first image and for the house pack file, then gives the model both the details and the first
 * image url. A nonzero errorcode stores the code and the message and returns InvalidData. A null
 * reply or any exception during parsing also returns InvalidData, and the exception is logged as
 * an error.
 */
using System;
using MinoLix.DatabaseTableObj;
using MinoLix.DesignNav;
using MinoLix.Tool;
using MinoLix.UploadMgr;
using MinoLix.Utility;

namespace MinoLix.Impl
{
    internal class HouseModelDetailsRequest : Uploader
    {
        protected string m_header = "";

        protected string m_strGuid;
        protected string m_strErrorMsg = string.Empty;
        protected int m_nErrorcode = 0;
        protected DesignNavModel m_model;
        private HouseModelDetails m_Details;

        public HouseModelDetailsRequest(string url, string guid,DesignNavModel model)
            : base(url, 5000)
        {
            m_strUrl = url;
            m_nTimeout = 5000;
            m_nReadTimeout = 10000;
            m_nWriteTimeout = 10000;
            // The general timeout is 5000 and the read and write timeouts are 10000, as in
            // GoodsInfoRequest.
            m_strGuid = guid;
            m_model = model;
        }

        public override void InitValues()
        {
            base.InitValues();
            AddValue("guid", new DataVariant(m_strGuid), true);
        }

        public int GetErrorCode()
        {
            lock (this)
            {
                return m_nErrorcode;
            }
        }

        public void SetErrorCode(int nErrorCode)
        {
            lock (this)
            {
                m_nErrorcode = nErrorCode;
            }
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            if (strRecieve != null)
            {
                try
                {
                    LitJson.JsonData root = LitJson.JsonMapper.ToObject(strRecieve);
                    if (root["errorcode"].ToString() == "0")
                    {
                        LitJson.JsonData data = root["data"];

                        m_Details = new HouseModelDetails();

                        // Only the first entry of imgs is used. With "abc.jpg?x=1" as its last
                        // segment, the local image becomes abc.jpg in the house image folder. An
                        // empty imgs array throws and lands in the catch below.
                        string[] imgLinkStrSplit = data["imgs"][0].ToString().Split('/');
                        string[] imgFileNameStrSplit = imgLinkStrSplit[imgLinkStrSplit.Length - 1].Split('.');
                        string[] imgNameStrSplit = imgFileNameStrSplit[1].Split('?');
                        string strImgLocalPath = System.IO.Path.Combine(Sington<UserHelper>.Instance().GetHouseImagePath(), imgFileNameStrSplit[0] + "." + imgNameStrSplit[0]);

                        m_Details.Guid = data["guid"].ToString();
                        m_Details.ImgPath = strImgLocalPath;
                        m_Details.Title = data["title"].ToString();
                        m_Details.City = data["city"].ToString();
                        // area, room, add_time and mdy_time are parsed from their text form, so a
                        // non-numeric value throws and the whole reply is reported as invalid.
                        m_Details.Area = float.Parse(data["area"].ToString());
                        m_Details.RoomCount = int.Parse(data["room"].ToString());
                        m_Details.LoupanName = data["loupan_title"].ToString();
                        m_Details.CreateTime = int.Parse(data["add_time"].ToString());
                        m_Details.UpdateTime = int.Parse(data["mdy_time"].ToString());
                        m_Details.FileUrl = data["file"].ToString();
                        // The pack file is named after the house guid with the .hpack extension;
                        // for example, guid "h1" gives h1.hpack in the house pack folder.
                        string FilePath = System.IO.Path.Combine(Sington<UserHelper>.Instance().GetHousePackPath(), m_Details.Guid + ".hpack");

                        m_Details.FilePath = FilePath;

                        // m_model must be set. A null model throws here, and the reply is then
                        // reported as InvalidData even though it parsed.
                        m_model.SetHouseDetails(m_Details);
                        m_model.SetHouseModelImgUrl(data["imgs"][0].ToString());
                        return UploadState.UpState_Success;
                    }
                    else
                    {
                        // The code is written directly and then again through SetErrorCode, which
                        // takes the lock.
                        m_nErrorcode = Convert.ToInt32(root["errorcode"].ToString());
                        SetErrorCode(m_nErrorcode);
                        m_strErrorMsg = root["msg"].ToString();
                        return UploadState.UpState_InvalidData;
                    }
                }
                catch (System.Exception ex)
                {
                    
                    UnityEngine.Debug.LogError("HouseModelDetailsRequest::  " + ex.Message);
                    return UploadState.UpState_InvalidData;
                    
                }
            }
            else
            {
                return UploadState.UpState_InvalidData;
            }

        }

        public static HouseModelDetailsRequest PostRequest(object[] obj)
        {
            return MinoLix.Tool.ThreadHelper.CreateUploader<HouseModelDetailsRequest>(obj);
        }
    }
}
