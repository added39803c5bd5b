/*
 * Has the same columns as PanoramaPicInfo without Show_Url and Qrcode, stored in MyRenderPic. Each
 * public property except Id goes into an insert by name.
 */
namespace MinoLix.DatabaseTableObj
{
    /// <summary>
    /// A rendered picture of a design (row of MyRenderPic).
    /// </summary>
    public class RenderPicInfo : TableBase
    {
        public string Guid { get; set; }

        public string Home_Guid { get; set; }

        public int State { get; set; }

        /// <summary>
        /// Add and modify times are strings, not ints.
        /// </summary>
        public string Add_Time { get; set; }

        public string Mdy_Time { get; set; }

        public string Img { get; set; }

        public string File { get; set; }

        public string Resolution { get; set; }

        public override string GetTableName()
        {
            return "MyRenderPic";
        }
    }
}
