namespace MinoLix.DatabaseTableObj
{
    /// <summary>
    /// One house model in the library list (row of HouseModelInfo).
    /// </summary>
    public class HouseModelInfo : TableBase
    {
        public string Title { get; set; }

        public string Guid { get; set; }

        public string ImgUrl { get; set; }

        public string ImgPath { get; set; }

        public int IsDelete { get; set; }

        public int UpdateTime { get; set; }

        /// <summary>
        /// True when the model is already in the local table; not stored.
        /// </summary>
        public bool IsExists { get; set; }

        public override string GetTableName()
        {
            return "HouseModelInfo";
        }
    }
}
