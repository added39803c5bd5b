/*
 * Looks up strings by key and reads named fields out of LitJson objects, turning a missing key, a
 * wrong JSON type or an exception into a default value instead of an error. DataMgr answers
 * unknown keys with an empty string. The three JsonDataWrapper readers each catch every exception
 * and fall back to "", 0 or 0f.
 */
using System.Collections.Generic;
using LitJson;

namespace MinoLix.DataMgr
{
    public class DataMgr
    {
        private Dictionary<string, string> m_dataList = new Dictionary<string, string>();

        public bool InitData()
        {
            return true;
        }

        /// <summary>
        /// Checking ContainsKey first keeps a missing key from throwing KeyNotFoundException, so a
        /// caller cannot tell a stored empty string from an absent key.
        /// </summary>
        public string GetData(string key)
        {
            if (m_dataList.ContainsKey(key))
            {
                return m_dataList[key];
            }
            return "";
        }
    }

    class JsonDataWrapper
    {
        /// <summary>
        /// Any value found is rendered with ToString, so numbers come back as text. An exception
        /// anywhere leaves the result as "".
        /// </summary>
        public static string GetValue(JsonData data, string name)
        {
            string result = "";
            try
            {
                if (data.ContainsKey(name))
                {
                    result = data[name].ToString();
                }
            }
            catch
            {

            }
            return result;
        }

        /// <summary>
        /// Only values LitJson holds as int are parsed. A long or double field, or a numeric string
        /// such as "5", yields 0.
        /// </summary>
        public static int GetInt(JsonData data, string name)
        {
            int result = 0;

            try
            {
                if (data.ContainsKey(name))
                {
                    if (data[name].IsInt)
                        result = int.Parse(data[name].ToString());
                }
            }
            catch
            {
            }

            return result;
        }

        public static float GetFloat(JsonData data, string name)
        {
            float result = 0;

            try
            {
                if (data.ContainsKey(name))
                {
                    // Only numeric JSON values count; a string such as "3" gives 0.
                    if (data[name].IsDouble || data[name].IsInt || data[name].IsLong)
                        result = float.Parse(data[name].ToString());
                }
            }
            catch
            {
            }

            return result;

        }
    }
}
