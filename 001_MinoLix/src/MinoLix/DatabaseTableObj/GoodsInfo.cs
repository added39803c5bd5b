namespace MinoLix.DatabaseTableObj
{
    /// <summary>
    /// Details of one goods item shown in its context menu: price, shop link, brand and image
    /// (url and local file). Not stored in the database.
    /// </summary>
    public class GoodsInfo
    {
        public string GoodsId { get; set; }

        public string Name { get; set; }

        public string Price { get; set; }

        public string LinkUrl { get; set; }

        public string ImgUrl { get; set; }

        public string ImgPath { get; set; }

        public string Brand { get; set; }
    }
}
