namespace MinoLix.DatabaseTableObj
{
    /// <summary>
    /// One goods entry of a catalog page (row of GoodsItem): its category, names, image (url and
    /// local file), model guid, size and placement.
    /// </summary>
    public class GoodsItem : TableBase
    {
        public string CategoryId { get; set; }

        public string CategoryPath { get; set; }

        public string Name { get; set; }

        public string ImgUrl { get; set; }

        public string LocalPath { get; set; }

        public string GoodsGuid { get; set; }

        public string ResGuid { get; set; }

        public float X { get; set; }

        public float Y { get; set; }

        public float Z { get; set; }

        public int Position { get; set; }

        public string Description { get; set; }

        public int UpdateTime { get; set; }

        public int CreateTime { get; set; }

        /// <summary>
        /// True when the image is already on disk and up to date; not stored.
        /// </summary>
        public bool IsExists { get; set; }

        public override string GetTableName()
        {
            return "GoodsItem";
        }
    }
}
