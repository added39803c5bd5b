namespace MinoLix.DatabaseTableObj
{
    /// <summary>
    /// A goods group in the list (row of GroupItem).
    /// </summary>
    public class GroupItem : TableBase
    {
        public string Name { get; set; }

        public string Guid { get; set; }

        public string ImgUrl { get; set; }

        public string LocalPath { get; set; }

        public string GroupDescription { get; set; }

        public override string GetTableName()
        {
            return "GroupItem";
        }
    }
}
