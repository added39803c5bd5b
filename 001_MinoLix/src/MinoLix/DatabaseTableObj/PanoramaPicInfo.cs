/*
 * The table name differs from the class name, and TableBase.GetTableName<T> reads it from this
 * override, so queries go to MyPanoramaPic.
 */
namespace MinoLix.DatabaseTableObj
{
    /// <summary>
    /// A rendered panorama of a design (row of MyPanoramaPic).
    /// </summary>
    public class PanoramaPicInfo : TableBase
    {
        public string Guid { get; set; }

        public string Home_Guid { get; set; }

        public int State { get; set; }

        /// <summary>
        /// Times are kept as text here, unlike the int times of most other rows.
        /// </summary>
        public string Add_Time { get; set; }

        public string Mdy_Time { get; set; }

        public string Img { get; set; }

        public string Show_Url { get; set; }

        public string Qrcode { get; set; }

        public string File { get; set; }

        public string Resolution { get; set; }

        public override string GetTableName()
        {
            return "MyPanoramaPic";
        }
    }
}
