namespace MinoLix.DatabaseTableObj
{
    /// <summary>
    /// A goods group's resource record (row of GroupResource): a Resource, as the cupboard model
    /// reads it, of which the table keeps the name, guid and times, with the group's own fields.
    /// </summary>
    public class GroupResource : Resource
    {
        public string GroupType { get; set; }

        public string GroupBrand { get; set; }

        public string GroupDescription { get; set; }

        public override string GetTableName()
        {
            return "GroupResource";
        }
    }
}
