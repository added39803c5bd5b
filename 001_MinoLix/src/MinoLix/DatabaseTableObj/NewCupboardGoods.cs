/*
 * Row of the cupboard goods category table. Its public properties are its columns: they are
 * written by name through TableBase.InitDic and filled back by name, so renaming a property breaks
 * the match.
 */
namespace MinoLix.DatabaseTableObj
{
    /// <summary>
    /// A cupboard goods category (row of NewCupboardGoods); IsEnd 1 marks a leaf category.
    /// </summary>
    public class NewCupboardGoods : TableBase
    {
        /// <summary>
        /// An int here, while GoodsCategory keeps ServerId as a string.
        /// </summary>
        public int ServerId { get; set; }

        public string GoodsCategoryId { get; set; }

        public string ParentId { get; set; }

        public int IsEnd { get; set; }

        public string CategoryName { get; set; }

        public int Level { get; set; }

        public int UpdateTime { get; set; }

        public int CreateTime { get; set; }

        public string Hide { get; set; }

        public string Sort { get; set; }

        public int Official { get; set; }

        public override string GetTableName()
        {
            return "NewCupboardGoods";
        }
    }
}
