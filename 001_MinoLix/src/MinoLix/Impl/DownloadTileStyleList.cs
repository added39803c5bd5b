/*
 * Requests the floor-tile style list and hands each key/value pair of the reply's data object to
 * FloorTileEditModel.AddStyleData. A nonzero errorcode stores the server message, shows a failure
 * notice and returns InvalidData.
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
    public class DownloadTileStyleList : Uploader
    {
        private FloorTileEditModel m_model = null;

        public DownloadTileStyleList(string url, FloorTileEditModel model) : base(url, 50000)
        {
            // All three timeouts are set to 50000.
            SetWriteTimeout(50000);
            SetReadTimeout(50000);
            m_model = model;
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            LitJson.JsonData root = LitJson.JsonMapper.ToObject(strRecieve);
            if (root["errorcode"].ToString() == "0")
            {
                JsonData data = root["data"];

                // Both lists are built from data.Keys, so matching indexes pair a key with its own
                // value. With an empty data object the loop adds nothing and Success is still
                // returned.
                List<string> lKey = data.Keys.ToList();
                List<JsonData> lValue = data.Keys.Select(k => data[k]).ToList();

                for (int i = 0; i < lKey.Count; i++)
                {
                    string strKey = lKey[i];
                    string strValue = lValue[i].ToString();
                    m_model.AddStyleData(strKey, strValue);
                }
                return UploadState.UpState_Success;
            }
            else
            {
                m_strError = root["msg"].ToString();
                Sington<UIHelper>.Instance().LogMessage("色系数据下载失败，请重新进入地板工具。", MessageColor.Black);
                return UploadState.UpState_InvalidData;
            }
        }
    }
}
