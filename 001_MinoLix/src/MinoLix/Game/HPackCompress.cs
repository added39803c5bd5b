using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;

namespace MinoLix.Game
{
    /// <summary>
    /// The house file (.hpack): a gzip-compressed pack of files (by file name, without folders)
    /// and of links to server files. Layout inside the gzip stream: the tag "HPACK", the format
    /// version, the link count, each link (type, url), the file count, each file (name, byte
    /// count, bytes).
    /// </summary>
    public static class HPackCompress
    {
        private const string HPACK_TAG = "HPACK";
        private const int HPACK_VERSION = 1;

        /// <summary>
        /// Packs files and links into strPath, replacing it. A listed file that does not exist is
        /// skipped. Returns false (and logs why) when the pack cannot be written.
        /// </summary>
        public static bool PackFiles(string strPath, List<string> lstFiles, List<LinkInfo> lstLinks)
        {
            try
            {
                string strDir = Path.GetDirectoryName(strPath);
                if (!string.IsNullOrEmpty(strDir))
                {
                    Directory.CreateDirectory(strDir);
                }
                List<string> lstExisting = lstFiles.FindAll(File.Exists);
                using (FileStream stream = File.Create(strPath))
                using (GZipStream zip = new GZipStream(stream, CompressionMode.Compress))
                using (BinaryWriter writer = new BinaryWriter(zip, Encoding.UTF8))
                {
                    writer.Write(HPACK_TAG);
                    writer.Write(HPACK_VERSION);
                    writer.Write(lstLinks.Count);
                    for (int i = 0; i < lstLinks.Count; i++)
                    {
                        writer.Write(lstLinks[i].m_nType);
                        writer.Write(lstLinks[i].GetUrl() ?? "");
                    }
                    writer.Write(lstExisting.Count);
                    for (int i = 0; i < lstExisting.Count; i++)
                    {
                        byte[] arrData = File.ReadAllBytes(lstExisting[i]);
                        writer.Write(Path.GetFileName(lstExisting[i]));
                        writer.Write(arrData.Length);
                        writer.Write(arrData);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning("[HPackCompress.PackFiles] " + strPath + " : " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Unpacks the files of strPath into strDir (created when missing, same-named files
        /// replaced) and returns its links. Returns false, with an empty link list, when the file
        /// is missing or is not a house pack.
        /// </summary>
        public static bool UnpackFiles(string strDir, string strPath, out List<LinkInfo> lstLinks)
        {
            lstLinks = new List<LinkInfo>();
            try
            {
                Directory.CreateDirectory(strDir);
                using (FileStream stream = File.OpenRead(strPath))
                using (GZipStream zip = new GZipStream(stream, CompressionMode.Decompress))
                using (BinaryReader reader = new BinaryReader(zip, Encoding.UTF8))
                {
                    if (reader.ReadString() != HPACK_TAG || reader.ReadInt32() > HPACK_VERSION)
                    {
                        Debug.LogWarning("[HPackCompress.UnpackFiles] not a house pack: " + strPath);
                        return false;
                    }
                    int nLinks = reader.ReadInt32();
                    for (int i = 0; i < nLinks; i++)
                    {
                        int nType = reader.ReadInt32();
                        lstLinks.Add(new LinkInfo(reader.ReadString(), nType));
                    }
                    int nFiles = reader.ReadInt32();
                    for (int i = 0; i < nFiles; i++)
                    {
                        string strName = Path.GetFileName(reader.ReadString());
                        byte[] arrData = reader.ReadBytes(reader.ReadInt32());
                        File.WriteAllBytes(Path.Combine(strDir, strName), arrData);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                lstLinks = new List<LinkInfo>();
                Debug.LogWarning("[HPackCompress.UnpackFiles] " + strPath + " : " + e.Message);
                return false;
            }
        }
    }
}
