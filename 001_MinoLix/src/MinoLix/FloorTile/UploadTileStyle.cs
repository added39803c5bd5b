using System;
using System.Globalization;
using LitJson;
using MinoLix.TileSpace;
using MinoLix.UploadMgr;
using UnityEngine;

namespace MinoLix.FloorTile
{
    /// <summary>
    /// Uploads a tile style to the style library: title, pave type, brand, colour style, size,
    /// the serialized tile data (ext) and the preview image at ImgPath. On success the style's
    /// guid from the reply is written into Info.
    /// </summary>
    public class UploadTileStyle : Uploader
    {
        private TileStyleInfo m_info;

        /// <summary>
        /// Uses 50000 for the connect, read and write timeouts.
        /// </summary>
        public UploadTileStyle(string url, TileStyleInfo info) : base(url, 50000)
        {
            SetWriteTimeout(50000);
            SetReadTimeout(50000);
            m_info = info;
        }

        /// <summary>
        /// The uploaded style; carries the library's guid once the upload succeeded.
        /// </summary>
        public TileStyleInfo Info
        {
            get { return m_info; }
        }

        public override void InitValues()
        {
            base.InitValues();
            AddValue("title", new DataVariant(m_info.Title));
            AddValue("type", new DataVariant(m_info.TileType));
            AddValue("brand", new DataVariant(m_info.BrandId));
            AddValue("style", new DataVariant(m_info.StyleId));
            AddValue("width", new DataVariant(m_info.Width.ToString(CultureInfo.InvariantCulture)));
            AddValue("height", new DataVariant(m_info.Height.ToString(CultureInfo.InvariantCulture)));
            AddValue("ext", new DataVariant(m_info.Ext));
            AddFile(m_info.ImgPath, "img", false, "image/jpeg");
        }

        /// <summary>
        /// Success when errorcode is "0"; a guid in data is kept on Info. Otherwise the server's
        /// msg becomes the error text. A reply that is not such JSON is logged and counts as
        /// invalid data.
        /// </summary>
        protected override UploadState AnalyseResult(string strRecieve)
        {
            try
            {
                JsonData json = JsonMapper.ToObject(strRecieve);
                if (json["errorcode"].ToString() == "0")
                {
                    JsonData data = json.Keys.Contains("data") ? json["data"] : null;
                    if (data != null && data.IsObject && data.Keys.Contains("guid"))
                    {
                        m_info.Guid = data["guid"].ToString();
                    }
                    return UploadState.UpState_Success;
                }
                m_strError = json["msg"].ToString();
            }
            catch (Exception e)
            {
                Debug.LogError("UploadTileStyle: " + e.Message);
            }
            return UploadState.UpState_InvalidData;
        }
    }
}
