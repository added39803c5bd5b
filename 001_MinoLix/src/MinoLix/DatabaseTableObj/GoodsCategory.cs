namespace MinoLix.DatabaseTableObj
{
    /// <summary>
    /// A goods category (row of GoodsCategory); IsEnd 1 marks a leaf category.
    /// </summary>
    public class GoodsCategory : TableBase
    {
        public string ServerId { get; set; }

        public string GoodsCategoryId { get; set; }

        public string ParentId { get; set; }

        public int IsEnd { get; set; }

        public string CategoryName { get; set; }

        public int Level { get; set; }

        public int UpdateTime { get; set; }

        public int CreateTime { get; set; }

        public override string GetTableName()
        {
            return "GoodsCategory";
        }
    }
}
