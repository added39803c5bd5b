namespace MinoLix.DatabaseTableObj
{
    /// <summary>
    /// A goods brand (row of Brand).
    /// </summary>
    public class Brand : TableBase
    {
        public string BrandId { get; set; }

        public string BrandName { get; set; }

        public override string GetTableName()
        {
            return "Brand";
        }
    }
}
