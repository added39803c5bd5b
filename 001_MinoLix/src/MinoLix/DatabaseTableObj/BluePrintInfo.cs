namespace MinoLix.DatabaseTableObj
{
    /// <summary>
    /// One of my blueprints in the list (row of BluePrintInfo); HxGuid is the house model it started from.
    /// </summary>
    public class BluePrintInfo : TableBase
    {
        public string Title { get; set; }

        public string Guid { get; set; }

        public string HxGuid { get; set; }

        public string ImgPath { get; set; }

        public string ImgUrl { get; set; }

        public int IsDelete { get; set; }

        public int UpdateTime { get; set; }

        public override string GetTableName()
        {
            return "BluePrintInfo";
        }
    }
}
