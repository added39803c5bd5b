namespace MinoLix.DatabaseTableObj
{
    /// <summary>
    /// A screenshot file of a design (row of ScreenShot).
    /// </summary>
    public class ScreenShotInfo : TableBase
    {
        public string Guid { get; set; }

        public string File { get; set; }

        public override string GetTableName()
        {
            return "ScreenShot";
        }
    }
}
