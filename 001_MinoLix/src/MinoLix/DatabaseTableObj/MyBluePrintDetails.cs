namespace MinoLix.DatabaseTableObj
{
    /// <summary>
    /// Details of one of my blueprints and where its pack is kept (row of MyBluePrintDetails).
    /// </summary>
    public class MyBluePrintDetails : TableBase
    {
        public string Title { get; set; }

        public string Guid { get; set; }

        public string ImgPath { get; set; }

        public string Desc { get; set; }

        public int CreateTime { get; set; }

        public int UpdateTime { get; set; }

        public string FileUrl { get; set; }

        public string FilePath { get; set; }

        public override string GetTableName()
        {
            return "MyBluePrintDetails";
        }
    }
}
