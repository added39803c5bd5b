using System;
using System.Collections.Generic;
using System.IO;

namespace MinoLix.Tool
{
    /// <summary>
    /// Reads an INI file: "[Section]" lines open a section, "Key=Value" lines fill it, lines
    /// starting with ';' or '#' are comments. Names are matched ignoring case; a missing file
    /// reads as empty.
    /// </summary>
    public class IniFile
    {
        private Dictionary<string, Dictionary<string, string>> m_dicSections =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public IniFile(string strPath)
        {
            if (!File.Exists(strPath))
            {
                return;
            }
            Dictionary<string, string> section = null;
            foreach (string strRaw in File.ReadAllLines(strPath))
            {
                string strLine = strRaw.Trim();
                if (strLine.Length == 0 || strLine[0] == ';' || strLine[0] == '#')
                {
                    continue;
                }
                if (strLine[0] == '[' && strLine.EndsWith("]"))
                {
                    string strName = strLine.Substring(1, strLine.Length - 2).Trim();
                    if (!m_dicSections.TryGetValue(strName, out section))
                    {
                        section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        m_dicSections[strName] = section;
                    }
                    continue;
                }
                int nEqual = strLine.IndexOf('=');
                if (section != null && nEqual > 0)
                {
                    section[strLine.Substring(0, nEqual).Trim()] = strLine.Substring(nEqual + 1).Trim();
                }
            }
        }

        /// <summary>
        /// The value of key in section, or strDefault when either is missing.
        /// </summary>
        public string ReadString(string strSection, string strKey, string strDefault)
        {
            Dictionary<string, string> section;
            string strValue;
            if (m_dicSections.TryGetValue(strSection, out section) && section.TryGetValue(strKey, out strValue))
            {
                return strValue;
            }
            return strDefault;
        }

        /// <summary>
        /// The value as an integer, or nDefault when it is missing or not a number.
        /// </summary>
        public int ReadInt(string strSection, string strKey, int nDefault)
        {
            int nValue;
            return int.TryParse(ReadString(strSection, strKey, null), out nValue) ? nValue : nDefault;
        }
    }
}
