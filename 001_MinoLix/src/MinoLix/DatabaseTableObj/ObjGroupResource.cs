/*
 * Unlike GroupResource, this derives from TableBase rather than Resource, so it carries no asset
 * urls or asset path. Its columns are its properties, matched by name.
 */
namespace MinoLix.DatabaseTableObj
{
    /// <summary>
    /// An object group's resource record (row of ObjGroupResource).
    /// </summary>
    public class ObjGroupResource : TableBase
    {
        public string Name { get; set; }

        public string Guid { get; set; }

        public string ObjGroupDescription { get; set; }

        public int UpdateTime { get; set; }

        public int CreateTime { get; set; }

        public int Position { get; set; }

        public override string GetTableName()
        {
            return "ObjGroupResource";
        }
    }
}
