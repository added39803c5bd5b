using System.Collections.Generic;
using System.IO;
using LitJson;
using MinoLix.Game.Event;
using MinoLix.UploadMgr;
using MinoLix.Utility;
using UnityEngine;

namespace MinoLix.Impl
{
    /// <summary>
    /// Uploads a save's screenshot and, when there is one, the current floor's background image.
    /// The server answers the files' URLs in the order sent: the event gets them as Urls (the
    /// screenshot first) and the screenshot's URL as Data, then is dispatched, on success or not.
    /// </summary>
    internal class UploadImageFile : Uploader
    {
        private readonly string m_strImgPath;
        private readonly string m_strBackgroundPath;
        private readonly UploadImgFileEvent m_Event;
        private List<string> m_lstUrls = new List<string>();

        public UploadImageFile(string url, string strImgPath, string strBackgroundPath, UploadImgFileEvent evt)
            : base(url, 60000)
        {
            m_strImgPath = strImgPath;
            m_strBackgroundPath = strBackgroundPath;
            m_Event = evt;
        }

        /// <summary>
        /// The screenshot as "img"; the background as "background" only when its file exists.
        /// </summary>
        public override void InitValues()
        {
            base.InitValues();
            AddFile(m_strImgPath, "img", true, "image/png");
            if (!string.IsNullOrEmpty(m_strBackgroundPath) && File.Exists(m_strBackgroundPath))
            {
                AddFile(m_strBackgroundPath, "background", true, "image/png");
            }
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            try
            {
                JsonData json = JsonMapper.ToObject(strRecieve);
                if (json["errorcode"].ToString() != "0")
                {
                    m_strError = json["msg"].ToString();
                    return UploadState.UpState_InvalidData;
                }
                JsonData urls = json["data"];
                for (int i = 0; i < urls.Count; i++)
                {
                    m_lstUrls.Add(urls[i].ToString());
                }
                return m_lstUrls.Count > 0 ? UploadState.UpState_Success : UploadState.UpState_InvalidData;
            }
            catch (System.Exception e)
            {
                m_strError = e.Message;
                return UploadState.UpState_InvalidData;
            }
        }

        protected override void FinishUpload(UploadState eState)
        {
            if (m_Event == null)
            {
                return;
            }
            m_Event.Success = eState == UploadState.UpState_Success;
            m_Event.Urls = m_lstUrls;
            m_Event.Data = m_lstUrls.Count > 0 ? m_lstUrls[0] : "";
            m_Event.ErrorMessage = m_Event.Success ? "" : (m_strError ?? eState.ToString());
            Sington<EventDispatcher>.Instance().DispatchEvent(m_Event);
        }
    }
}
