/*
 * Keeps backup copies of house files in a per-house auto-save directory and reports which
 * auto-save subdirectories hold crash, auto-save or ignore markers. FileCopyToAutoSave rotates a
 * copy of a project file among up to three backups_N.hpack slots. DeleteAutoSaveFile clears the
 * directory's other files unless the current house is listed as crashed or unsaved. The query
 * methods scan the subdirectories of the auto-save root, order them by last write time (newest
 * first) and filter them by file-name patterns. The ignore list is built once and cached in
 * m_lstIgnoreDirectory.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using MinoLix.UIMgr;
using MinoLix.Game;
using MinoLix.WebPage;
using MinoLix.Game.HouseManager;

namespace MinoLix.AutoSaveMgr
{
    public class AutoSaveManager : Sington<AutoSaveManager>
    {
        /// <summary>
        /// Filled on the first GetIgnoreDirectory call and returned unchanged afterwards, so
        /// directories added or removed on disk later are not reflected.
        /// </summary>
        List<DirectoryInfo> m_lstIgnoreDirectory;

        /// <summary>
        /// A null path does nothing; any other path goes to FileCopyToAutoSave.
        /// </summary>
        public void HpackCopy(string strLoadingPath)
        {
            if (strLoadingPath != null)
            {
                FileCopyToAutoSave(strLoadingPath);
            }
        }
        
        /// <summary>
        /// Empties the current house's auto-save directory except for backups_ files, then removes
        /// the house id from the crash/no-save list. With bSave false, a house found in that list
        /// keeps its files; with true, they are deleted regardless.
        /// </summary>
        public void DeleteAutoSaveFile(bool bSave = false)
        {
            string strAutoSaveDir = Sington<Tool.UserHelper>.Instance().GetDetailAutoSaveDirectory(true);
            if (string.IsNullOrEmpty(strAutoSaveDir))
            {
                return;
            }
            HouseInfo houseInfo = Sington<House>.Instance().GetHouseInfoCopy();
            // The saved file's guid wins; without one, a 2D house uses its initial house guid and
            // a 3D house its initial plan guid.
            string strHouseId = "";
            if (!string.IsNullOrEmpty(houseInfo.m_strFileGuid))
            {
                strHouseId = houseInfo.m_strFileGuid;
            }else if (houseInfo.m_eHouseType == HouseType.e_2DType)
            {
                strHouseId = houseInfo.m_strInitHouseGuid;
            }else if (houseInfo.m_eHouseType == HouseType.e_3DType)
            {
                strHouseId = houseInfo.m_strInitPlanGuid;
            }

            List<string> lstExistCrashHouse = Sington<UIController>.Instance().GetView<AutoSaveWebView>().GetHouseIdCrashOrNoSave();
            if (lstExistCrashHouse.Contains(strHouseId) && !bSave)
            {
                return;
            }

            string[] filePaths = Directory.GetFiles(strAutoSaveDir);
            for (int i = 0; i < filePaths.Length; i++)
            {
                // The name is taken after the last backslash, so the backups_ test looks only at
                // the file name and not at directory names in the path.
                int iFileNameIndex = filePaths[i].LastIndexOf("\\");
                /* 此处的filePaths[i].Substring(iFileNameIndex + 1)的文件名需要包含后缀
                 * 此处不删除备份文件，只拷贝
                 */
                if (filePaths[i].Substring(iFileNameIndex + 1).Contains("backups_"))
                {
                    continue;
                }

                EmFile.Delete(filePaths[i]);
            }

            lstExistCrashHouse.Remove(strHouseId);
        }
        /// <summary>
        /// Takes the first free slot from backups_0 to backups_2.hpack: with backups_0 and
        /// backups_1 present, the loop stops at i = 2 and writes backups_2. When all three exist, i
        /// reaches 3 and the oldest backup by creation time is overwritten instead. A missing
        /// source only logs a warning.
        /// </summary>
        public void FileCopyToAutoSave(string srcPath)
        {
            int i = 0;
            string strAutoSaveDir = Sington<Tool.UserHelper>.Instance().GetDetailAutoSaveDirectory(false);
            if (!string.IsNullOrEmpty(strAutoSaveDir))
            {
                string fileName = $"backups_{i}";
                string destPath = Path.Combine(strAutoSaveDir, string.Format(fileName + ".hpack"));

                if (!File.Exists(srcPath))
                {
                    Debug.LogWarning("原文件不存在");
                    return;
                }

                while (File.Exists(destPath) && i <= 2)
                {
                    i += 1;
                    fileName = $"backups_{i}";
                    destPath = Path.Combine(strAutoSaveDir, string.Format(fileName + ".hpack"));
                }

                if (i > 2)
                {
                    // SortFilesByTime orders the files newest first, so the last element is the
                    // oldest copy, the one replaced.
                    FileInfo[] fileInfos = new DirectoryInfo(strAutoSaveDir).GetFiles("backups_*.hpack");
                    Sington<AutoSaveManager>.Instance().SortFilesByTime(fileInfos);
                    destPath = fileInfos[fileInfos.Length - 1].FullName;
                }

                // Skips the copy when the source already is the chosen backup file, because
                // File.Copy cannot copy a file onto itself.
                if (srcPath.Equals(destPath))
                {
                    return;
                }

                File.Copy(srcPath,destPath,true);
                // Stamping the creation time makes this slot the newest, so the next full rotation
                // overwrites a different one.
                new FileInfo(destPath).CreationTime = DateTime.Now;
            }
        }
        /// <summary>
        /// Copies an existing image to the fixed name backups_picture.jpg, replacing any earlier
        /// one; a missing source is ignored. Because the name contains backups_, DeleteAutoSaveFile
        /// leaves it in place.
        /// </summary>
        public void SaveScreenShot(string path)
        {
            if (!File.Exists(path))
            {
                return;
            }

            string strSavePath = Sington<Tool.UserHelper>.Instance().GetDetailAutoSaveDirectory(false);
            string strFileName = "backups_picture.jpg";
            string strDestPath = Path.Combine(strSavePath, string.Format(strFileName));
            File.Copy(path, strDestPath, true);
        }
        /// <summary>
        /// Keeps the subdirectories of the auto-save root that contain at least one file whose name
        /// includes crash, in newest-written-first order.
        /// </summary>
        public List<DirectoryInfo> GetExistCrashLogDirectory()
        {
            List<DirectoryInfo> lstStore = new List<DirectoryInfo>();
            DirectoryInfo[] directories = new DirectoryInfo(Sington<Tool.UserHelper>.Instance().GetAutoSaveDirectory()).GetDirectories();
            if (directories != null && directories.Length > 0)
            {
                SortDirectoriesByTime(directories);
                for (int i = 0; i < directories.Length; i++)
                {
                    FileInfo[] fileInfos = directories[i].GetFiles($"*crash*");
                    if (fileInfos == null || fileInfos.Length == 0)
                    {
                        continue;
                    }
                    lstStore.Add(directories[i]);
                }
            }
            return lstStore;
        }
        public bool IsCrashExist()
        {
            if (GetExistCrashLogDirectory().Count > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Compares each crash directory's name with houseId, so every call rescans the disk.
        /// </summary>
        public bool IsCrashHouse(string houseId)
        {
            List<DirectoryInfo> lstStore = GetExistCrashLogDirectory();
            for (int i = 0; i < lstStore.Count; i++)
            {
                if (lstStore[i].Name.Equals(houseId))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Same scan as GetExistCrashLogDirectory, but it keeps directories holding an .hpack file
        /// that matches the pattern shown.
        /// </summary>
        public List<DirectoryInfo> GetExistAutoSaveDirectory()
        {
            List<DirectoryInfo> lstStore = new List<DirectoryInfo>();
            DirectoryInfo[] directories = new DirectoryInfo(Sington<Tool.UserHelper>.Instance().GetAutoSaveDirectory()).GetDirectories();
            if (directories != null && directories.Length > 0)
            {
                SortDirectoriesByTime(directories);
                for (int i = 0; i < directories.Length; i++)
                {
                    FileInfo[] fileInfos = directories[i].GetFiles($"*年*.hpack");
                    if (fileInfos == null || fileInfos.Length == 0)
                    {
                        continue;
                    }
                    lstStore.Add(directories[i]);
                }
            }
            return lstStore;
        }
        public bool IsAutoSaveFileExist()
        {
            if (GetExistAutoSaveDirectory().Count > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Keeps directories that have an IgnoreFlag file and no crash file, so a crash marker
        /// outranks an ignore marker.
        /// </summary>
        public List<DirectoryInfo> GetIgnoreDirectory()
        {
            if (m_lstIgnoreDirectory == null)
            {
                m_lstIgnoreDirectory = new List<DirectoryInfo>();
                DirectoryInfo[] directories = new DirectoryInfo(Sington<Tool.UserHelper>.Instance().GetAutoSaveDirectory()).GetDirectories();
                if (directories != null && directories.Length > 0)
                {
                    SortDirectoriesByTime(directories);
                    for (int i = 0; i < directories.Length; i++)
                    {
                        FileInfo[] fileInfosIgnore = directories[i].GetFiles($"*IgnoreFlag*");
                        FileInfo[] fileInfosCrash = directories[i].GetFiles($"*crash*");
                        if (fileInfosIgnore == null || fileInfosIgnore.Length == 0 || fileInfosCrash.Length > 0)
                        {
                            continue;
                        }
                        m_lstIgnoreDirectory.Add(directories[i]);
                    }
                }
            }
            return m_lstIgnoreDirectory;
        }
        public bool IsIgnoreExist()
        {
            if (GetIgnoreDirectory().Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// In-place selection sort by creation time, newest first. Each pass finds the newest entry
        /// from i onward and swaps it into position i. Ties keep the earlier entry because the
        /// comparison is strict, and the cost grows with the square of the count.
        /// </summary>
        public void SortFilesByTime(FileInfo[] files)
        {
            for (int i = 0; i < files.Length; i++)
            {
                DateTime dCreatTime = DateTime.MinValue;
                int iIndex = 0;
                for (int j = i; j < files.Length; j++)
                {
                    DateTime dTemp = files[j].CreationTime;
                    if (dTemp > dCreatTime)
                    {
                        dCreatTime = dTemp;
                        iIndex = j;
                    }
                }

                FileInfo fileInfo = files[i];
                files[i] = files[iIndex];
                files[iIndex] = fileInfo;
            }
        }
        /// <summary>
        /// Same selection sort as SortFilesByTime, keyed on LastWriteTime; it gives the directory
        /// lists their newest-first order.
        /// </summary>
        void SortDirectoriesByTime(DirectoryInfo[] diretores)
        {
            for (int i = 0; i < diretores.Length; i++)
            {
                DateTime dWriteTimeMax = DateTime.MinValue;
                int iIndex = 0;
                for (int j = i; j < diretores.Length; j++)
                {
                    DateTime dTemp = diretores[j].LastWriteTime;
                    if (dTemp > dWriteTimeMax)
                    {
                        dWriteTimeMax = dTemp;
                        iIndex = j;
                    }
                }

                DirectoryInfo fileInfo = diretores[i];
                diretores[i] = diretores[iIndex];
                diretores[iIndex] = fileInfo;
            }
        }
    }
}
