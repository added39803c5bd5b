namespace MinoLix.DatabaseTableObj
{
    /// <summary>
    /// An object group in the list (row of ObjGroupItem).
    /// </summary>
    public class ObjGroupItem : TableBase
    {
        public string Name { get; set; }

        public string Guid { get; set; }

        public string ImgUrl { get; set; }

        public string LocalPath { get; set; }

        public string ObjGroupDescription { get; set; }

        public override string GetTableName()
        {
            return "ObjGroupItem";
        }
    }
}
