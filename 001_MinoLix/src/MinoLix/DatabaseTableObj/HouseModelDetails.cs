namespace MinoLix.DatabaseTableObj
{
    /// <summary>
    /// Details of one house model and where its pack is kept (row of HouseModelDetails).
    /// </summary>
    public class HouseModelDetails : TableBase
    {
        public string Title { get; set; }

        public string Guid { get; set; }

        public string ImgPath { get; set; }

        public string LoupanName { get; set; }

        public string City { get; set; }

        public float Area { get; set; }

        public int RoomCount { get; set; }

        public int CreateTime { get; set; }

        public int UpdateTime { get; set; }

        public string FileUrl { get; set; }

        public string FilePath { get; set; }

        public override string GetTableName()
        {
            return "HouseModelDetails";
        }
    }
}
