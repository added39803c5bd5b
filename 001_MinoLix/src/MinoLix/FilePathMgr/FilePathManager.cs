/*
 * Central lookup for the game's file locations. Init copies Unity's persistent-data and
 * streaming-assets paths into statics and fixes the base directory. BASE_DIR and VersionFullName
 * are computed on first read and cached afterwards, so VersionFullName keeps pointing at
 * version.ini under the base directory found first.
 */
using System.IO;
using UnityEngine;

namespace MinoLix.FilePathMgr
{
	internal class FilePathManager
	{
		public static string StreamingAssetsPath = "";

		public const string URLCONFIGFILE = "URLConfig";

		public const string DEFAULTPROPERTYCONFIGFILE = "DefaultProperty";

		public const string TIPSCONFIGFILE = "TipsConfig";

		public const string VERSION_NAME = "version.ini";

		/// <summary>
		/// Null until Init runs; GetPersistentDataPath builds on it.
		/// </summary>
		public static string StrPersistentDataPath
		{
			get;
			private set;
		}

		private static string PersistentDataPath
		{
			get
			{
				return string.Format("{0}", Application.persistentDataPath);
			}
		}

		public static string BASE_DIR
		{
			get
			{
				if (string.IsNullOrEmpty(FilePathManager.s_BaseDir))
				{
					FilePathManager.s_BaseDir = UPath.GetCurrentDirectory();
				}
				return FilePathManager.s_BaseDir;
			}
		}

		public static string VersionFullName
		{
			get
			{
				if (FilePathManager.s_versionFullName == null)
				{
					FilePathManager.s_versionFullName = UPath.Combine(FilePathManager.BASE_DIR, FilePathManager.VERSION_NAME);
				}
				return FilePathManager.s_versionFullName;
			}
		}

		private static string s_BaseDir = null;

		private static string s_versionFullName = null;

		public static void Init()
		{
			FilePathManager.StrPersistentDataPath = FilePathManager.PersistentDataPath;
			FilePathManager.StreamingAssetsPath = Application.streamingAssetsPath;
			FilePathManager.s_BaseDir = FilePathManager.BASE_DIR;
		}

		public static string GetPersistentDataPath(string path)
		{
			// Joins with a forward slash and creates the folder if it is missing, so the argument
			// names a directory, not a file.
			string text = FilePathManager.StrPersistentDataPath + "/" + path;
			if (!Directory.Exists(text))
			{
				Directory.CreateDirectory(text);
			}
			return text;
		}

		public static string GetStreamingAssetPath(string strPart)
		{
			// Null or empty input returns null instead of the bare streaming-assets root.
			if (string.IsNullOrEmpty(strPart))
			{
				return null;
			}
			return UPath.Combine(FilePathManager.StreamingAssetsPath, strPart);
		}
	}
}
