using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace PritaDex.Utility
{
    /// <summary>
    /// Shared helpers: copying structs to and from unmanaged memory for native calls, list helpers,
    /// time stamps, resource names, and the OS open/save file dialogs.
    /// </summary>
    public static class StaticFuncs
    {
        /// <summary>
        /// Layout of the OS OPENFILENAME block handed to the dialog calls; field order and types
        /// must stay as they are.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private class OpenFileName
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

        [DllImport("Comdlg32.dll", CharSet = CharSet.Auto, SetLastError = true, ThrowOnUnmappableChar = true)]
        private static extern bool GetOpenFileName([In][Out] OpenFileName ofn);

        [DllImport("Comdlg32.dll", CharSet = CharSet.Auto, SetLastError = true, ThrowOnUnmappableChar = true)]
        private static extern bool GetSaveFileName([In][Out] OpenFileName ofn);

        /// <summary>
        /// Explorer-style dialog; the file must exist (open) or the path must exist, with no
        /// change of the working folder.
        /// </summary>
        private const int OFN_OPEN_FLAGS = 0x00080000 | 0x00001000 | 0x00000800 | 0x00000008;

        /// <summary>
        /// Explorer-style dialog that asks before overwriting, with no change of the working
        /// folder.
        /// </summary>
        private const int OFN_SAVE_FLAGS = 0x00080000 | 0x00000800 | 0x00000002 | 0x00000008;

        /// <summary>
        /// Allocates unmanaged memory (AllocHGlobal) sized for T and copies obj into it; ptr gets
        /// the new block, which the caller frees with Marshal.FreeHGlobal.
        /// </summary>
        public static void InitIntPtrFromStruct<T>(ref IntPtr ptr, T obj)
        {
            int nSize = Marshal.SizeOf(typeof(T));
            ptr = Marshal.AllocHGlobal(nSize);
            WriteObject(ptr, obj);
        }

        /// <summary>
        /// Allocates one unmanaged block holding every element of arr back to back and copies them
        /// in; ptr gets the block. An empty or null array still gets a (zero-sized) block.
        /// </summary>
        public static void InitIntPtrFromStructArray<T>(ref IntPtr ptr, T[] arr)
        {
            int nSize = Marshal.SizeOf(typeof(T));
            int nCount = arr != null ? arr.Length : 0;
            ptr = Marshal.AllocHGlobal(Math.Max(nSize * nCount, 1));
            for (int i = 0; i < nCount; ++i)
            {
                WriteObject(new IntPtr(ptr.ToInt64() + (long)i * nSize), arr[i]);
            }
        }

        /// <summary>
        /// Reads nCount elements of T laid out back to back at ptr. A zero pointer or a count below
        /// one gives an empty array. The block is not freed.
        /// </summary>
        public static T[] ReadPtrToObjectsArray<T>(IntPtr ptr, int nCount)
        {
            if (ptr == IntPtr.Zero || nCount <= 0)
            {
                return new T[0];
            }
            int nSize = Marshal.SizeOf(typeof(T));
            T[] result = new T[nCount];
            for (int i = 0; i < nCount; ++i)
            {
                result[i] = ReadObject<T>(new IntPtr(ptr.ToInt64() + (long)i * nSize));
            }
            return result;
        }

        /// <summary>
        /// Same as ReadPtrToObjectsArray but returns a list.
        /// </summary>
        public static List<T> ReadPtrToObjects<T>(IntPtr ptr, int nCount)
        {
            return new List<T>(ReadPtrToObjectsArray<T>(ptr, nCount));
        }

        /// <summary>
        /// The elements of arr as raw bytes, in their unmanaged layout. A null array gives no
        /// bytes.
        /// </summary>
        public static byte[] StructArrayBytes<T>(T[] arr)
        {
            if (arr == null || arr.Length == 0)
            {
                return new byte[0];
            }
            int nSize = Marshal.SizeOf(typeof(T));
            byte[] bytes = new byte[nSize * arr.Length];
            IntPtr ptr = IntPtr.Zero;
            InitIntPtrFromStructArray(ref ptr, arr);
            try
            {
                Marshal.Copy(ptr, bytes, 0, bytes.Length);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return bytes;
        }

        private static void WriteObject<T>(IntPtr ptr, T obj)
        {
            object boxed = obj;
            if (boxed is IntPtr)
            {
                Marshal.WriteIntPtr(ptr, (IntPtr)boxed);
            }
            else if (boxed is int)
            {
                Marshal.WriteInt32(ptr, (int)boxed);
            }
            else
            {
                Marshal.StructureToPtr(boxed, ptr, false);
            }
        }

        private static T ReadObject<T>(IntPtr ptr)
        {
            if (typeof(T) == typeof(IntPtr))
            {
                return (T)(object)Marshal.ReadIntPtr(ptr);
            }
            if (typeof(T) == typeof(int))
            {
                return (T)(object)Marshal.ReadInt32(ptr);
            }
            return (T)Marshal.PtrToStructure(ptr, typeof(T));
        }

        /// <summary>
        /// Adds item to list unless the list already holds it; a null list is created first.
        /// </summary>
        public static void ListAddUnique<T>(ref List<T> list, T item)
        {
            if (list == null)
            {
                list = new List<T>();
            }
            list.ListAddUnique(item);
        }

        /// <summary>
        /// Adds item to list unless the list already holds it.
        /// </summary>
        public static void ListAddUnique<T>(this List<T> list, T item)
        {
            if (!list.Contains(item))
            {
                list.Add(item);
            }
        }

        /// <summary>
        /// Appends item to list; duplicates are allowed.
        /// </summary>
        public static void ListAdd<T>(this List<T> list, T item)
        {
            list.Add(item);
        }

        /// <summary>
        /// Inserts item at nIndex, or appends it when nIndex is negative or past the end; a null
        /// list is created first. Duplicates are allowed.
        /// </summary>
        public static void ListAdd<T>(ref List<T> list, T item, int nIndex)
        {
            if (list == null)
            {
                list = new List<T>();
            }
            if (nIndex < 0 || nIndex >= list.Count)
            {
                list.Add(item);
            }
            else
            {
                list.Insert(nIndex, item);
            }
        }

        /// <summary>
        /// The current local time as a compact stamp, e.g. 20240131235959.
        /// </summary>
        public static string GetTimeString()
        {
            return DateTime.Now.ToString("yyyyMMddHHmmss");
        }

        /// <summary>
        /// The current local date and time for display, e.g. 2024-01-31 23:59:59.
        /// </summary>
        public static string GetFullTimeString()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// The name of the resource an engine object was made from: drops the " (Instance)" and
        /// "(Clone)" suffixes the engine adds to copies. Null gives "".
        /// </summary>
        public static string ResourceNameOfInstance(this string strName)
        {
            if (string.IsNullOrEmpty(strName))
            {
                return "";
            }
            string strResult = strName;
            bool bChanged = true;
            while (bChanged)
            {
                bChanged = false;
                foreach (string strSuffix in new string[] { " (Instance)", "(Instance)", "(Clone)" })
                {
                    if (strResult.EndsWith(strSuffix))
                    {
                        strResult = strResult.Substring(0, strResult.Length - strSuffix.Length).TrimEnd();
                        bChanged = true;
                    }
                }
            }
            return strResult;
        }

        /// <summary>
        /// The type's name without its namespace (nested types without their outer type).
        /// </summary>
        public static string GetPureTypeName(this Type type)
        {
            return type.Name;
        }

        /// <summary>
        /// Shows the OS open-file dialog. strFilter uses the "Name|*.ext;*.ext2||" form. Returns 0
        /// when the user cancels; otherwise nonzero, with strPath set to the chosen file.
        /// </summary>
        public static int DisplayFileSelect(IntPtr hParent, string strTitle, string strFilter, ref string strPath)
        {
            OpenFileName ofn = CreateDialogData(hParent, strTitle, strFilter, null, null, null);
            ofn.flags = OFN_OPEN_FLAGS;
            if (!GetOpenFileName(ofn))
            {
                return 0;
            }
            strPath = TrimDialogPath(ofn.file);
            return 1;
        }

        /// <summary>
        /// Shows the OS save-file dialog starting in strInitDir with strFileName proposed and
        /// strDefExt added when the user types no extension. Returns 0 when the user cancels;
        /// otherwise nonzero, with strPath set to the chosen file.
        /// </summary>
        public static int DisplaySaveDialog(IntPtr hParent, string strTitle, string strInitDir, string strFileName,
            string strDefExt, string strFilter, ref string strPath)
        {
            OpenFileName ofn = CreateDialogData(hParent, strTitle, strFilter, strInitDir, strFileName, strDefExt);
            ofn.flags = OFN_SAVE_FLAGS;
            if (!GetSaveFileName(ofn))
            {
                return 0;
            }
            strPath = TrimDialogPath(ofn.file);
            return 1;
        }

        private static OpenFileName CreateDialogData(IntPtr hParent, string strTitle, string strFilter,
            string strInitDir, string strFileName, string strDefExt)
        {
            OpenFileName ofn = new OpenFileName();
            ofn.structSize = Marshal.SizeOf(typeof(OpenFileName));
            ofn.dlgOwner = hParent;
            // The OS takes the filter as NUL-separated pairs ending in two NULs.
            ofn.filter = string.IsNullOrEmpty(strFilter) ? null : strFilter.Replace('|', '\0');
            // The dialog writes the chosen path into this buffer; maxFile is its length.
            string strInitFile = strFileName ?? "";
            ofn.file = strInitFile + new string('\0', Math.Max(260 - strInitFile.Length, 1));
            ofn.maxFile = ofn.file.Length;
            ofn.fileTitle = new string('\0', 64);
            ofn.maxFileTitle = ofn.fileTitle.Length;
            ofn.initialDir = string.IsNullOrEmpty(strInitDir) ? null : strInitDir;
            ofn.title = strTitle;
            ofn.defExt = string.IsNullOrEmpty(strDefExt) ? null : strDefExt;
            return ofn;
        }

        private static string TrimDialogPath(string strFile)
        {
            if (strFile == null)
            {
                return "";
            }
            int nEnd = strFile.IndexOf('\0');
            return nEnd >= 0 ? strFile.Substring(0, nEnd) : strFile;
        }
    }
}
