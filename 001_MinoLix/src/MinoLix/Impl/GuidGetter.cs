/*
 * Asks the server for a new guid for a 2D or 3D home and keeps the string from the reply's data
 * field for GetServerGuid.
 */
using MinoLix.Edit3D;
using MinoLix.Manager.ConfigMgr;
using MinoLix.UploadMgr;
using MinoLix.Tool;
using MinoLix.Utility;

namespace MinoLix.Impl
{
    internal class GuidGetter : Uploader
    {
        /// <summary>
        /// Both URLs are read once from URLconfig when the type is first used, so later config
        /// changes are not picked up here.
        /// </summary>
        private static readonly string s_strGet3DGuidURL = Sington<MinoLix.Manager.ConfigMgr.URLconfig>.Instance().Home3DGuidUrl;
        private static readonly string s_strGet2DGuidURL = Sington<MinoLix.Manager.ConfigMgr.URLconfig>.Instance().Home2DGuidUrl;

        private string m_strGuid = "";

        public GuidGetter(string url)
            : base(url, 10000)
        {
        }

        /// <summary>
        /// Only e_2DType selects the 2D URL, and every other house type uses the 3D one. The
        /// returned instance can then be polled with GetServerGuid.
        /// </summary>
        public static GuidGetter CreateGuidAsync(Game.HouseManager.HouseType eType)
        {
            string strUrl = "";
            if (Game.HouseManager.HouseType.e_2DType == eType)
            {
                strUrl = s_strGet2DGuidURL;
            }
            else
            {
                strUrl = s_strGet3DGuidURL;
            }
            return ThreadHelper.CreateUploader<GuidGetter>(new object[] { strUrl });
        }

        /// <summary>
        /// Returns an empty string until a successful reply has been parsed.
        /// </summary>
        public string GetServerGuid()
        {
            return m_strGuid;
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            LitJson.JsonData root = LitJson.JsonMapper.ToObject(strRecieve);
            if (root["errorcode"].ToString() == "0")
            {
                m_strGuid = root["data"].ToString();
                return UploadState.UpState_Success;
            }
            else
            {
                m_strError = root["msg"].ToString();
                return UploadState.UpState_InvalidData;
            }
        }
    }
}
