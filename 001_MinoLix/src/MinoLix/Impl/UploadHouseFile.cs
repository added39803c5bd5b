/*
 * Builds the upload form for a saved house and reads the server's JSON reply. AnalyseResult keeps
 * the server guid or the error text in fields, and FinishUpload copies them into the event.
 */
using LitJson;
using MinoLix.Game.Event;
using MinoLix.Game.HouseManager;
using MinoLix.UploadMgr;
using MinoLix.Utility;

namespace MinoLix.Impl
{
    /// <summary>
    /// Uploads a saved house pack (the HouseInfo's save path) under its guid with its name,
    /// description, type and screenshot URL. The server answers the guid it keeps the house under:
    /// the event gets it (m_strHouseGuid) with the result, and is dispatched, on success or not.
    /// </summary>
    internal class UploadHouseFile : Uploader
    {
        private readonly HouseInfo m_HouseInfo;
        private readonly string m_strGuid;
        private readonly string m_strImgUrl;
        private readonly UploadHouseFileEvent m_Event;
        private string m_strServerGuid = "";

        public UploadHouseFile(string url, HouseInfo houseInfo, string strGuid, string strImgUrl, UploadHouseFileEvent evt)
            : base(url, 60000)
        {
            m_HouseInfo = houseInfo;
            m_strGuid = strGuid;
            m_strImgUrl = strImgUrl;
            m_Event = evt;
        }

        public override void InitValues()
        {
            base.InitValues();
            // A null guid, name, description or image URL is sent as an empty field rather than
            // left out.
            AddValue("guid", new DataVariant(m_strGuid ?? ""));
            AddValue("title", new DataVariant(m_HouseInfo.m_strName ?? ""));
            AddValue("desc", new DataVariant(m_HouseInfo.m_strDesc ?? ""));
            // The house type goes as its enum's integer value written in decimal.
            AddValue("type", new DataVariant(((int)m_HouseInfo.m_eHouseType).ToString()));
            AddValue("img", new DataVariant(m_strImgUrl ?? ""));
            AddFile(m_HouseInfo.m_strSavePath, "file", true, "application/octet-stream");
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            try
            {
                JsonData json = JsonMapper.ToObject(strRecieve);
                // errorcode is compared as text, so any value other than "0" is a failure carrying
                // the server's msg; a missing key or bad JSON throws and ends in the catch below.
                if (json["errorcode"].ToString() != "0")
                {
                    m_strError = json["msg"].ToString();
                    return UploadState.UpState_InvalidData;
                }
                // Set only here, so on any failure the event's guid stays "".
                m_strServerGuid = json["data"].ToString();
                return UploadState.UpState_Success;
            }
            catch (System.Exception e)
            {
                m_strError = e.Message;
                return UploadState.UpState_InvalidData;
            }
        }

        protected override void FinishUpload(UploadState eState)
        {
            // Without an event nothing is dispatched.
            if (m_Event == null)
            {
                return;
            }
            m_Event.m_bSuccess = eState == UploadState.UpState_Success;
            m_Event.m_strHouseGuid = m_strServerGuid;
            // When m_strError is null the state's name, such as "UpState_InvalidData", becomes the
            // message.
            m_Event.m_strErrorMessage = m_Event.m_bSuccess ? "" : (m_strError ?? eState.ToString());
            Sington<EventDispatcher>.Instance().DispatchEvent(m_Event);
        }
    }
}
