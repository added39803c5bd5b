/*
 * Managed mirror of the Win32 OPENFILENAME structure, passed to GetOpenFileName and
 * GetSaveFileName. The fields must stay in this exact order, because sequential layout maps them
 * to native offsets. It is a class, so it is passed by reference and the dialog's results are
 * copied back into it.
 */
using System;
using System.Runtime.InteropServices;

namespace MinoLix.FileMgr
{
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	public class OpenFileName
	{
		public int structSize;

		public IntPtr dlgOwner = IntPtr.Zero;

		public IntPtr instance = IntPtr.Zero;

		public string filter;

		public string customFilter;

		public int maxCustFilter;

		public int filterIndex;

		public string file;

		public int maxFile;

		public string fileTitle;

		public int maxFileTitle;

		public string initialDir;

		public string title;

		public int flags;

		public short fileOffset;

		public short fileExtension;

		public string defExt;

		public IntPtr custData = IntPtr.Zero;

		public IntPtr hook = IntPtr.Zero;

		public string templateName;

		public IntPtr reservedPtr = IntPtr.Zero;

		public int reservedInt;

		public int flagsEx;
	}
}
