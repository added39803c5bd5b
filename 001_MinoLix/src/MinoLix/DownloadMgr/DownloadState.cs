namespace MinoLix.DownloadMgr
{
    public enum DownloadState
    {
        DownState_Success = 0,  // 下载成功
        /// <summary>
        /// The state a downloader starts in: nothing went wrong yet, which counts as success
        /// unless a failure moves it on.
        /// </summary>
        Down_None = DownState_Success,
        DownState_FileExist,    // 文件已经存在
        DownState_InvalidData,  // 无效文件
        /// <summary>
        /// Bases split the range: 0 to 2 are local results, 11 to 13 server failures, and 100
        /// starts the exception range.
        /// </summary>
        DownState_ServerBase = 10,
        DownState_InvalidServer,// 无效服务器
        DownState_ServerError,  // 服务器错误
        DownState_Timeout,      // 下载超时
        DownState_ExceptionBase = 100, 
    }
}
