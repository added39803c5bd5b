/*
 * Requests one page of render images for a home and parses the returned list into ImageListInfo
 * records. The constructor fixes the four parameters p, size, state and home_guid in m_Dic as
 * strings. InitValues sends each entry as a form value. On a zero errorcode, AnalyseResult
 * rebuilds m_ImageList from data.list; otherwise it records the error code and message.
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
using UnityEngine;
using System.Collections.Generic;
using System;
using MinoLix.Game.Event;

namespace MinoLix.Impl
{
    /// <summary>
    /// Record for one list entry. The times are kept as the ints parsed from add_time and mdy_time.
    /// </summary>
    public class ImageListInfo
    {
        public string m_strGuid;
        public string m_strHomeGuid;
        public int m_nState;
        public int m_nAddTime;
        public int m_nMdyTime;
        public string m_strImage;
    }


    class RenderImageList : Uploader
    {

        protected int m_nErrorcode;

        /// <summary>
        /// The -1 defaults are always replaced by the constructor.
        /// </summary>
        private int m_nPage = -1;
        private int m_nSize = -1;
        private int m_nState = -1;
        private string m_strHomeGuid = string.Empty;

        /// <summary>
        /// Maps parameter names to string values. It is filled once in the constructor, so
        /// InitValues only copies it into the request.
        /// </summary>
        protected Dictionary<string, string> m_Dic = new Dictionary<string, string>();

        public List<ImageListInfo> m_ImageList = new List<ImageListInfo>();

        public RenderImageList(string url,int p,int size, int state, string homeGuid) : base(url)
        {
            m_strUrl = url;
            m_nPage = p;
            m_nSize = size;
            m_nState = state;
            m_strHomeGuid = homeGuid;
            m_nTimeout = 5000;
            m_nReadTimeout = 10000;
            m_nWriteTimeout = 10000;
            // Numbers are stored as decimal strings, so page 2 with size 20 is sent as "2" and
            // "20".
            m_Dic.Add("p",m_nPage.ToString());
            m_Dic.Add("size", m_nSize.ToString());
            m_Dic.Add("state", m_nState.ToString());
            m_Dic.Add("home_guid",m_strHomeGuid);
        }

        public override void InitValues()
        {
            base.InitValues();
            foreach(string s in m_Dic.Keys)
            {
                AddValue(s, new DataVariant(m_Dic[s]));
            }
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            // There is no null check or try, so a null or malformed reply throws here.
            JsonData json = JsonMapper.ToObject(strRecieve);
            if (json["errorcode"].ToString() == "0")
            {
                UnityEngine.Debug.Log("[RenderImageList]   " + json["msg"].ToString());
                JsonData data = json["data"]["list"];
                // The list is cleared only on success, so a failed reply leaves the previous
                // page's entries in place.
                m_ImageList.Clear();

                for(int i =0;i<data.Count;i++)
                {
                    ImageListInfo info = new ImageListInfo();
                    info.m_strGuid = data[i]["guid"].ToString();
                    info.m_strHomeGuid = data[i]["home_guid"].ToString();
                    // int.Parse throws on a non-integer state or time. Because the list was
                    // already cleared, a bad entry leaves m_ImageList holding only the entries
                    // before it.
                    info.m_nState = int.Parse(data[i]["state"].ToString());
                    info.m_nAddTime = int.Parse(data[i]["add_time"].ToString());
                    info.m_nMdyTime = int.Parse(data[i]["mdy_time"].ToString());
                    info.m_strImage = data[i]["img"].ToString();
                    m_ImageList.Add(info);
                }

                return UploadState.UpState_Success;
            }
            else
            {
                UnityEngine.Debug.Log("errorcode:" + json["errorcode"].ToString() + "_msg:" + json["msg"].ToString());
                // Convert.ToInt32 throws if errorcode is not numeric.
                m_nErrorcode = Convert.ToInt32(json["errorcode"].ToString());
                m_strError = json["msg"].ToString();

                return UploadState.UpState_InvalidData;
            }
        }
    }
}
