using System.Collections.Generic;
using System.Reflection;

namespace MinoLix.DatabaseTableObj
{
    /// <summary>
    /// Base of the rows kept in the local database: each row class names its table, and its public
    /// properties are its columns (SqliteHelper fills them back by name when reading).
    /// </summary>
    public abstract class TableBase
    {
        public int Id { get; set; }

        public abstract string GetTableName();

        /// <summary>
        /// The table of the row class T, as its GetTableName gives it.
        /// </summary>
        public static string GetTableName<T>() where T : TableBase, new()
        {
            return new T().GetTableName();
        }

        /// <summary>
        /// The row's column values by property name, for an insert; Id is left out because the
        /// database numbers new rows itself. Properties the table has no column for are dropped by
        /// SqliteHelper.Insert.
        /// </summary>
        public Dictionary<string, object> InitDic()
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            foreach (PropertyInfo prop in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (prop.CanRead && prop.GetIndexParameters().Length == 0 && prop.Name != "Id")
                {
                    dic[prop.Name] = prop.GetValue(this, null);
                }
            }
            return dic;
        }
    }
}
