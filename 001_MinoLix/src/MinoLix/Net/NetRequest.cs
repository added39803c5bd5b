using MinoLix.UploadMgr;

namespace MinoLix.Net
{
    /// <summary>
    /// Names of request results as callers compare them with a request's GetState().
    /// </summary>
    public static class NetRequest
    {
        public static class State
        {
            public const UploadState Success = UploadState.UpState_Success;
        }
    }
}
