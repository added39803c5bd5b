using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace MinoLix.Manager.ConfigMgr
{
    /// <summary>
    /// Reads and writes the INI config files shipped under
    /// Application.streamingAssetsPath/Config/&lt;file&gt;.ini: "[Section]" lines open a section,
    /// "Key=Value" lines set a key (the value is the text after the first '='; key and value are
    /// trimmed), lines starting with ';' or '#' are comments. Section and key names are matched
    /// exactly. A file is read once and kept; UpdateValue changes the kept copy and writes the file
    /// back. Values may be read from any thread.
    /// </summary>
    public class ConfigFileMgr
    {
        private Dictionary<string, Dictionary<string, Dictionary<string, string>>> m_dicFiles =
            new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();

        /// <summary>
        /// Full path of a config file by its name without extension.
        /// </summary>
        public string GetFilePath(string strFile)
        {
            return Path.Combine(Path.Combine(Application.streamingAssetsPath, "Config"), strFile + ".ini");
        }

        /// <summary>
        /// The value of key in section of file, or "" when the file, section or key is missing
        /// (the miss is logged as an error).
        /// </summary>
        public string GetValue(string strFile, string strSection, string strKey)
        {
            string strValue;
            if (TryGetValue(strFile, strSection, strKey, out strValue))
            {
                return strValue;
            }
            Debug.LogError(string.Format("[ConfigFileMgr.GetValue] {0}.ini has no [{1}] {2}.", strFile, strSection, strKey));
            return "";
        }

        /// <summary>
        /// All keys and values of a section in file order; empty when the file or section is
        /// missing.
        /// </summary>
        public Dictionary<string, string> GetValues(string strFile, string strSection)
        {
            lock (m_dicFiles)
            {
                Dictionary<string, string> section;
                if (GetFile(strFile).TryGetValue(strSection, out section))
                {
                    return new Dictionary<string, string>(section);
                }
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Parses the value as a float (invariant culture). False, with fValue 0, when missing or
        /// not a number.
        /// </summary>
        public bool GetFloatValue(string strFile, string strSection, string strKey, out float fValue)
        {
            fValue = 0f;
            string strValue;
            return TryGetValue(strFile, strSection, strKey, out strValue)
                && float.TryParse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out fValue);
        }

        /// <summary>
        /// Parses the value as an int. False, with nValue 0, when missing or not an integer.
        /// </summary>
        public bool GetIntValue(string strFile, string strSection, string strKey, out int nValue)
        {
            nValue = 0;
            string strValue;
            return TryGetValue(strFile, strSection, strKey, out strValue)
                && int.TryParse(strValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out nValue);
        }

        /// <summary>
        /// Parses "x,y,z". False, with Vector3.zero, when missing or malformed.
        /// </summary>
        public bool GetVector3(string strFile, string strSection, string strKey, out Vector3 vValue)
        {
            vValue = Vector3.zero;
            float[] arr;
            if (!GetFloats(strFile, strSection, strKey, 3, out arr))
            {
                return false;
            }
            vValue = new Vector3(arr[0], arr[1], arr[2]);
            return true;
        }

        /// <summary>
        /// Parses Euler angles "x,y,z" in degrees. False, with Quaternion.identity, when missing
        /// or malformed.
        /// </summary>
        public bool GetRotation(string strFile, string strSection, string strKey, out Quaternion qValue)
        {
            qValue = Quaternion.identity;
            float[] arr;
            if (!GetFloats(strFile, strSection, strKey, 3, out arr))
            {
                return false;
            }
            qValue = Quaternion.Euler(arr[0], arr[1], arr[2]);
            return true;
        }

        /// <summary>
        /// Parses "r,g,b,a" bytes (0-255). False, with clear black, when missing or malformed.
        /// </summary>
        public bool GetColor32(string strFile, string strSection, string strKey, out Color32 cValue)
        {
            cValue = new Color32(0, 0, 0, 0);
            float[] arr;
            if (!GetFloats(strFile, strSection, strKey, 4, out arr))
            {
                return false;
            }
            cValue = new Color32((byte)arr[0], (byte)arr[1], (byte)arr[2], (byte)arr[3]);
            return true;
        }

        /// <summary>
        /// Parses "r,g,b,a" floats (0-1). False, with clear black, when missing or malformed.
        /// </summary>
        public bool GetColor(string strFile, string strSection, string strKey, out Color cValue)
        {
            cValue = new Color(0, 0, 0, 0);
            float[] arr;
            if (!GetFloats(strFile, strSection, strKey, 4, out arr))
            {
                return false;
            }
            cValue = new Color(arr[0], arr[1], arr[2], arr[3]);
            return true;
        }

        /// <summary>
        /// Sets key in section (adding either when missing) and writes the whole file back. Comments
        /// in the file are not kept.
        /// </summary>
        public void UpdateValue(string strFile, string strSection, string strKey, string strValue)
        {
            lock (m_dicFiles)
            {
                var file = GetFile(strFile);
                Dictionary<string, string> section;
                if (!file.TryGetValue(strSection, out section))
                {
                    section = new Dictionary<string, string>();
                    file.Add(strSection, section);
                }
                section[strKey] = strValue ?? "";

                StringBuilder sb = new StringBuilder();
                foreach (var pairSection in file)
                {
                    sb.Append('[').Append(pairSection.Key).Append("]\n");
                    foreach (var pair in pairSection.Value)
                    {
                        sb.Append(pair.Key).Append('=').Append(pair.Value).Append('\n');
                    }
                    sb.Append('\n');
                }
                try
                {
                    string strPath = GetFilePath(strFile);
                    Directory.CreateDirectory(Path.GetDirectoryName(strPath));
                    File.WriteAllText(strPath, sb.ToString(), new UTF8Encoding(false));
                }
                catch (IOException e)
                {
                    Debug.LogError("[ConfigFileMgr.UpdateValue] " + e.Message);
                }
            }
        }

        private bool TryGetValue(string strFile, string strSection, string strKey, out string strValue)
        {
            strValue = "";
            lock (m_dicFiles)
            {
                Dictionary<string, string> section;
                return GetFile(strFile).TryGetValue(strSection, out section) && section.TryGetValue(strKey, out strValue);
            }
        }

        private bool GetFloats(string strFile, string strSection, string strKey, int nCount, out float[] arr)
        {
            arr = new float[nCount];
            string strValue;
            if (!TryGetValue(strFile, strSection, strKey, out strValue))
            {
                return false;
            }
            string[] parts = strValue.Split(',');
            if (parts.Length != nCount)
            {
                return false;
            }
            for (int i = 0; i < nCount; i++)
            {
                if (!float.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out arr[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The parsed file, read on first use; a missing file gives an empty set (kept, so a later
        /// UpdateValue creates the file).
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> GetFile(string strFile)
        {
            Dictionary<string, Dictionary<string, string>> file;
            if (m_dicFiles.TryGetValue(strFile, out file))
            {
                return file;
            }
            file = new Dictionary<string, Dictionary<string, string>>();
            m_dicFiles.Add(strFile, file);
            string strPath = GetFilePath(strFile);
            if (!File.Exists(strPath))
            {
                Debug.LogError("[ConfigFileMgr] missing config file " + strPath);
                return file;
            }
            Dictionary<string, string> section = null;
            foreach (string strRaw in File.ReadAllLines(strPath, Encoding.UTF8))
            {
                string strLine = strRaw.Trim();
                if (strLine.Length == 0 || strLine[0] == ';' || strLine[0] == '#')
                {
                    continue;
                }
                if (strLine[0] == '[' && strLine[strLine.Length - 1] == ']')
                {
                    string strName = strLine.Substring(1, strLine.Length - 2).Trim();
                    if (!file.TryGetValue(strName, out section))
                    {
                        section = new Dictionary<string, string>();
                        file.Add(strName, section);
                    }
                    continue;
                }
                int nIndex = strLine.IndexOf('=');
                if (nIndex <= 0 || null == section)
                {
                    continue;
                }
                section[strLine.Substring(0, nIndex).Trim()] = strLine.Substring(nIndex + 1).Trim();
            }
            return file;
        }
    }
}
