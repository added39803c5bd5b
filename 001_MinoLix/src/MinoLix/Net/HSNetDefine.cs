/*
 * Mirrors the Win32 certificate blob and key-provider structures used for HTTPS client
 * certificates. It also declares the callbacks that report response, progress and finish for an
 * HttpWebRequestState, and the end of an async network operation.
 */
namespace MinoLix.Net
{
    //https用户证书
	public struct CERT_NAME_BLOB
	{
		public int cbData;
		public System.IntPtr pbData;
	}
	public struct CRYPT_KEY_PROV_INFO
	{
		/// <summary>
		/// Marshals both provider strings as null-terminated UTF-16 pointers to match the native
		/// layout.
		/// </summary>
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
		public string pwszContainerName;
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
		public string pwszProvName;
		public uint dwProvType;
		public uint dwFlags;
		public uint cProvParam;
		public System.IntPtr rgProvParam;
		public uint dwKeySpec;
	}
	public delegate void OnResponseInfo(HttpWebRequestState state);
	/// <summary>
	/// 网络请求过程中状态进度改变回调
	/// </summary>
	public delegate void OnProgressChanged(HttpWebRequestState state);
	public delegate void OnFinished(HttpWebRequestState state);

	public delegate void OnEndAsyncOperation(NetOperationBase inst);
}
