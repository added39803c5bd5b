/*
 * Requests the floor-tile brand list and copies each key/value pair of the reply's data object
 * into a FloorTileEditModel. On a nonzero errorcode it keeps the server message, shows a failure
 * notice to the user and returns InvalidData.
 */
using MinoLix.FloorTile;
using MinoLix.HUD;
using MinoLix.Tool;
using MinoLix.UploadMgr;
using LitJson;
using System.Collections.Generic;
using System.Linq;

namespace MinoLix.Impl
{
    public class DownloadTileBrandList : Uploader
    {
        private FloorTileEditModel m_model = null;

        /// <summary>
        /// The connection, write and read timeouts are all 50000.
        /// </summary>
        public DownloadTileBrandList(string url, FloorTileEditModel model) : base(url, 50000)
        {
            SetWriteTimeout(50000);
            SetReadTimeout(50000);
            m_model = model;
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            LitJson.JsonData root = LitJson.JsonMapper.ToObject(strRecieve);
            if (root["errorcode"].ToString() == "0")
            {
                LitJson.JsonData data = root["data"];

                // Both lists come from the same data.Keys enumeration, so lKey[i] and lValue[i]
                // belong together. Each value reaches the model as its ToString text.
                List<string> lKey = data.Keys.ToList();
                List<LitJson.JsonData> lValue = data.Keys.Select(k => data[k]).ToList();

                for (int i = 0; i < lKey.Count; i++)
                {
                    string strKey = lKey[i];
                    string strValue = lValue[i].ToString();
                    m_model.AddBrandData(strKey, strValue);
                }
                return UploadState.UpState_Success;
            }
            else
            {
                m_strError = root["msg"].ToString();
                Sington<UIHelper>.Instance().LogMessage("品牌数据下载失败，请重新进入地板工具。", MessageColor.Black);
                return UploadState.UpState_InvalidData;
            }
        }
    }
}
