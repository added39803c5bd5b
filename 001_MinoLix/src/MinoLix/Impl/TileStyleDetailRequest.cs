/*
 * Completes a TileStyleInfo with details from the server. It sends the object's Guid, and when
 * errorcode is 0 it copies ext, type, style and brand from data onto that same object, which
 * GetTileStyleInfo returns. PostRequest takes the URL from URLconfig.TileStyleDetailUrl. A nonzero
 * code keeps msg in m_strError, and every failure path returns UpState_InvalidData.
 */
using MinoLix.DatabaseOption;
using MinoLix.DatabaseTableObj;
using MinoLix.DownloadMgr;
using MinoLix.Http;
using MinoLix.Tool;
using MinoLix.UploadMgr;
using MinoLix.Utility;
using LitJson;
using MinoLix.Manager.ConfigMgr;
using MinoLix.TileSpace;
using System;
using UnityEngine;


namespace MinoLix.Impl
{
    class TileStyleDetailRequest : Uploader
    {
        /// <summary>
        /// The caller's object is modified in place, so any reference the caller keeps sees the new
        /// fields after a successful reply.
        /// </summary>
        private TileStyleInfo m_tileStyleInfo;

        public TileStyleDetailRequest(string url,TileStyleInfo info) : base(url)
        {
            m_tileStyleInfo = info;
        }

        public override void InitValues()
        {
            base.InitValues();
            AddValue("guid", new DataVariant(m_tileStyleInfo.Guid));
        }

        public TileStyleInfo GetTileStyleInfo()
        {
            return m_tileStyleInfo;
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            if (null != strRecieve)
            {
                try
                {
                    JsonData json = JsonMapper.ToObject(strRecieve);
                    if (json["errorcode"].ToString() == "0")
                    {
                        JsonData data = json["data"];
                        // The fields are assigned one at a time, so a missing key partway through,
                        // such as style, leaves the object with only the fields before it updated.
                        m_tileStyleInfo.Ext=data["ext"].ToString();
                        m_tileStyleInfo.TileType = data["type"].ToString();
                        m_tileStyleInfo.StyleId = data["style"].ToString();
                        m_tileStyleInfo.BrandId = data["brand"].ToString();
                        return UploadState.UpState_Success;
                    }
                    else
                    {
                        m_strError = json["msg"].ToString();
                        return UploadState.UpState_InvalidData;
                    }
                }
                catch (Exception e)
                {
                    // Caught exceptions fall through to UpState_InvalidData rather than returning
                    // UpState_ExceptionBase as most other requests here do.
                    UnityEngine.Debug.LogError("TileStyleInfoRequest::  " + e.Message);
                }
            }
            return UploadState.UpState_InvalidData;
        }

        /// <summary>
        /// Returns the uploader, whose GetTileStyleInfo gives back the same info object.
        /// </summary>
        public static TileStyleDetailRequest PostRequest(TileStyleInfo info)
        {
            TileStyleDetailRequest uploader = ThreadHelper.CreateUploader<TileStyleDetailRequest>(Sington<URLconfig>.Instance().TileStyleDetailUrl, info);
            return uploader;
        }
    }
}
