/*
 * Opens the native Windows open and save file dialogs from inside the Unity process, through
 * comdlg32 and user32. Each dialog call first searches with EnumWindows for a top-level window of
 * the current process to act as the dialog's owner. It then fills an OpenFileName with fixed-size
 * path buffers and returns the chosen path, or an empty string when the dialog is dismissed or
 * fails. The window search hands its result back through the static ptrWnd.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using UnityEngine;

namespace MinoLix.FileMgr
{
	internal class FileWindow
	{
		/// <summary>
		/// The calling convention must match what EnumWindows expects from its callback.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		public delegate bool WNDENUMPROC(IntPtr hwnd, uint lParam);

		/// <summary>
		/// Native dialog filter format: description and pattern separated by NUL, with the list
		/// ended by a double NUL.
		/// </summary>
		public const string HpackFilter = "hpack文件\0*.hpack\0\0";

		/// <summary>
		/// The same filter in pipe-separated form, which is not the NUL-separated form the native
		/// dialogs here take.
		/// </summary>
		public const string HpackFilter_ = "hpack文件(*.hpack)|*.hpack";

		public const string ImgFilter = "图片文件(*.jpg*.png)\0*.jpg;*.png\0\0";

		public const string HpackExt = "hpack";

		public const string ImgExt = "JPG";

		/// <summary>
		/// Written by WNDENUMPROC_CallBack during enumeration and read by GetProcessWnd afterwards.
		/// </summary>
		private static IntPtr ptrWnd = IntPtr.Zero;

		[DllImport("user32.dll", SetLastError = true)]
		public static extern bool EnumWindows(WNDENUMPROC lpEnumFunc, uint lParam);

		[DllImport("user32.dll", SetLastError = true)]
		public static extern IntPtr GetParent(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern uint GetWindowThreadProcessId(IntPtr hWnd, ref uint lpdwProcessId);

		[DllImport("kernel32.dll")]
		public static extern void SetLastError(uint dwErrCode);

		[DllImport("Comdlg32.dll", CharSet = CharSet.Auto, SetLastError = true, ThrowOnUnmappableChar = true)]
		public static extern bool GetOpenFileName([In][Out] OpenFileName ofn);

		[DllImport("Comdlg32.dll", CharSet = CharSet.Auto, SetLastError = true, ThrowOnUnmappableChar = true)]
		public static extern bool GetSaveFileName([In][Out] OpenFileName ofn);

		public static string GetSaveFilePath(string initPath, string defaultExt, string filters = null)
		{
			IntPtr processWnd = FileWindow.GetProcessWnd();
			OpenFileName openFileName = new OpenFileName();
			// The dialog requires structSize to be the marshalled size of the structure, so it is
			// measured rather than written as a constant.
			openFileName.structSize = Marshal.SizeOf<OpenFileName>(openFileName);
			openFileName.dlgOwner = processWnd;
			openFileName.filter = filters;
			// 256 NUL characters give the dialog a writable buffer for the selected path, and
			// maxFile gives it the capacity in characters.
			openFileName.file = new string(new char[256]);
			openFileName.maxFile = openFileName.file.Length;
			openFileName.fileTitle = new string(new char[64]);
			openFileName.maxFileTitle = openFileName.fileTitle.Length;
			openFileName.initialDir = initPath;
			openFileName.title = "保存为";
			openFileName.defExt = defaultExt;
			// The save flags add the overwrite prompt to the open flags and drop the file-must-exist flag.
			openFileName.flags = 526858;
			if (FileWindow.GetSaveFileName(openFileName))
			{
				UnityEngine.Debug.Log("Selected file with full path: {0}" + openFileName.file);
				return openFileName.file;
			}
			// Cancel or failure yields an empty string rather than null.
			return "";
		}

		public static string GetOpenFilePath(string initPath, string defaultExt, string filters)
		{
			IntPtr processWnd = FileWindow.GetProcessWnd();
			OpenFileName openFileName = new OpenFileName();
			openFileName.structSize = Marshal.SizeOf<OpenFileName>(openFileName);
			openFileName.dlgOwner = processWnd;
			openFileName.filter = filters;
			openFileName.file = new string(new char[256]);
			openFileName.maxFile = openFileName.file.Length;
			openFileName.fileTitle = new string(new char[64]);
			openFileName.maxFileTitle = openFileName.fileTitle.Length;
			openFileName.initialDir = initPath;
			openFileName.title = "Open Project";
			openFileName.defExt = defaultExt;
			openFileName.flags = 530952;
			if (FileWindow.GetOpenFileName(openFileName))
			{
				UnityEngine.Debug.Log("Selected file with full path: {0}" + openFileName.file);
				return openFileName.file;
			}
			return "";
		}

		/// <summary>
		/// Plain pass-throughs to the extern calls, for callers that fill their own OpenFileName.
		/// </summary>
		public static bool GetOpenFileName1([In][Out] OpenFileName ofn)
		{
			return FileWindow.GetOpenFileName(ofn);
		}

		public static bool GetSaveFileName1([In][Out] OpenFileName ofn)
		{
			return FileWindow.GetSaveFileName(ofn);
		}

		/// <summary>
		/// Returns the first parentless window owned by this process, or IntPtr.Zero when none is
		/// found or enumeration records an error.
		/// </summary>
		public static IntPtr GetProcessWnd()
		{
			// Reset first, so a window found by an earlier call is never returned by a failed
			// search.
			FileWindow.ptrWnd = IntPtr.Zero;
			uint id = (uint)Process.GetCurrentProcess().Id;
			// EnumWindows returns false when the callback stops it early, which here happens only
			// on a match. The callback also clears the last error, so that early stop is not read
			// as a failure.
			if (FileWindow.EnumWindows(new FileWindow.WNDENUMPROC(FileWindow.WNDENUMPROC_CallBack), id) || Marshal.GetLastWin32Error() != 0)
			{
				return IntPtr.Zero;
			}
			return FileWindow.ptrWnd;
		}

		/// <summary>
		/// Lets this static method be handed to native code when scripts are compiled ahead of
		/// time.
		/// </summary>
		[AOT.MonoPInvokeCallback(typeof(WNDENUMPROC))]
		private static bool WNDENUMPROC_CallBack(IntPtr hwnd, uint lParam)
		{
			uint num = 0u;
			// Only top-level windows are considered; child windows are skipped.
			if (FileWindow.GetParent(hwnd) == IntPtr.Zero)
			{
				FileWindow.GetWindowThreadProcessId(hwnd, ref num);
				if (num == lParam)
				{
					FileWindow.ptrWnd = hwnd;
					FileWindow.SetLastError(0u);
					// Returning false ends the enumeration at the first match.
					return false;
				}
			}
			return true;
		}
	}
}
