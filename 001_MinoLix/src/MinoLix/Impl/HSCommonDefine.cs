/*
 * Declares shared callbacks and the small result set that the simple HTTP service returns.
 */
namespace MinoLix.Impl
{
    public delegate void CommonCallback(object userData, bool bSuccess);

    /// <summary>
    /// SimpleHTTP 服务返回支持的简单类型
    /// </summary>
    public enum ResMessages
    {
        Success,
        Unsuccess,
        DataAvailable,
        /// <summary>
        /// Is an alias of Success, so both hold 0 and compare equal.
        /// </summary>
        RES_MESSAGE_SUCCESS = Success
    }

    public delegate void SimpleCallback(object userData);
}
