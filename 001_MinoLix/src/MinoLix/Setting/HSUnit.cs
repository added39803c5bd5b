namespace MinoLix.Setting
{
    /// <summary>
    /// 单位
    /// </summary>
    public enum Unit
    {
        /// <summary>
        /// m is 0, so a default Unit is m, not None.
        /// </summary>
        m,
        mm,
        None
    }

    /// <summary>
    ///  更新单位委托
    /// </summary>
    public delegate void DelUpdateUnit();
}
