namespace MinoLix.DatabaseTableObj
{
    /// <summary>
    /// A goods group's resource record (row of GroupResource).
    /// </summary>
    public class GroupResource : TableBase
    {
        public string Name { get; set; }

        public string Guid { get; set; }

        public string GroupType { get; set; }

        public string GroupBrand { get; set; }

        public string GroupDescription { get; set; }

        public int UpdateTime { get; set; }

        public int CreateTime { get; set; }

        public override string GetTableName()
        {
            return "GroupResource";
        }
    }
}
