using Newtonsoft.Json;

namespace MinoLix.TileSpace
{
    /// <summary>
    /// A tile style as the style library knows it: its id, title, pave type, brand and colour
    /// style, size, preview image, and the tile data it lays.
    /// </summary>
    public class TileStyleInfo
    {
        private string m_strExt;

        /// <summary>
        /// Id of the style in the library; empty for a style not uploaded yet.
        /// </summary>
        public string Guid { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Local path of the preview image sent with an upload.
        /// </summary>
        public string ImgPath { get; set; }

        /// <summary>
        /// Pave type, the name of a PaveStyle value (lianxuzhipu, gongzipu…).
        /// </summary>
        public string TileType { get; set; }

        public string StyleId { get; set; }

        public string BrandId { get; set; }

        /// <summary>
        /// Tile length in meters.
        /// </summary>
        public float Width { get; set; }

        /// <summary>
        /// Tile width in meters.
        /// </summary>
        public float Height { get; set; }

        /// <summary>
        /// The tile data the style lays.
        /// </summary>
        public TileData TileData { get; set; }

        /// <summary>
        /// The tile data in its serialized form, as the style library stores it. Setting a
        /// non-empty text also replaces TileData with the data it holds; text that does not parse
        /// leaves TileData as it was.
        /// </summary>
        public string Ext
        {
            get { return m_strExt; }
            set
            {
                m_strExt = value;
                if (!string.IsNullOrEmpty(value))
                {
                    TileData data = TileData.DeSerialize(value);
                    if (data != null)
                    {
                        TileData = data;
                    }
                }
            }
        }

        /// <summary>
        /// A copy whose tile data is a deep copy, so changing it leaves this style as it is.
        /// </summary>
        public TileStyleInfo Copy()
        {
            TileStyleInfo info = (TileStyleInfo)MemberwiseClone();
            info.TileData = TileData != null ? TileData.Copy() : null;
            return info;
        }
    }
}
