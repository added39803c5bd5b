using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using Mono.Data.Sqlite;

namespace MinoLix.Sqlite
{
    /// <summary>
    /// The local database over Mono.Data.Sqlite: creates tables, inserts, updates, deletes and
    /// reads rows into objects whose public properties are named after the columns. Values always
    /// travel as parameters. Between BeginTransaction and Commit every statement joins the one
    /// transaction; outside it each statement commits on its own.
    /// </summary>
    public class SqliteHelper
    {
        private SqliteConnection m_Connection;
        private SqliteTransaction m_Transaction = null;
        private Dictionary<string, HashSet<string>> m_dicColumns = new Dictionary<string, HashSet<string>>();

        /// <summary>
        /// Opens the database named by the connection string ("data source=&lt;file&gt;"),
        /// creating the file when it does not exist.
        /// </summary>
        public SqliteHelper(string strConnection)
        {
            m_Connection = new SqliteConnection(strConnection);
            m_Connection.Open();
        }

        /// <summary>
        /// Starts a transaction; does nothing when one is already open.
        /// </summary>
        public void BeginTransaction()
        {
            if (m_Transaction == null)
            {
                m_Transaction = m_Connection.BeginTransaction();
            }
        }

        /// <summary>
        /// Commits the open transaction; does nothing when none is open.
        /// </summary>
        public void Commit()
        {
            if (m_Transaction != null)
            {
                m_Transaction.Commit();
                m_Transaction.Dispose();
                m_Transaction = null;
            }
        }

        /// <summary>
        /// Creates the table unless it exists, and adds the columns an older copy of it lacks.
        /// </summary>
        public void CreateTable(SqliteTable table)
        {
            List<string> lstDefs = new List<string>();
            foreach (SqliteColumn column in table.Columns)
            {
                lstDefs.Add(ColumnDefinition(column));
            }
            Execute("CREATE TABLE IF NOT EXISTS " + Quote(table.Name) + " (" + string.Join(", ", lstDefs.ToArray()) + ")", null);
            m_dicColumns.Remove(table.Name);
            HashSet<string> setColumns = GetColumns(table.Name);
            foreach (SqliteColumn column in table.Columns)
            {
                if (!setColumns.Contains(column.Name) && !column.IsPrimaryKey)
                {
                    Execute("ALTER TABLE " + Quote(table.Name) + " ADD COLUMN " + ColumnDefinition(column), null);
                }
            }
            m_dicColumns.Remove(table.Name);
        }

        private static string ColumnDefinition(SqliteColumn column)
        {
            if (column.IsPrimaryKey)
            {
                return Quote(column.Name) + " INTEGER PRIMARY KEY AUTOINCREMENT";
            }
            string[] arrTypes = { "TEXT", "DATETIME", "INTEGER", "DECIMAL", "BLOB" };
            StringBuilder sb = new StringBuilder(Quote(column.Name) + " " + arrTypes[(int)column.Type]);
            if (column.IsUnique)
            {
                sb.Append(" UNIQUE");
            }
            if (column.IsNotNull)
            {
                sb.Append(" NOT NULL");
            }
            if (column.DefaultValue != null)
            {
                sb.Append(" DEFAULT '" + column.DefaultValue.Replace("'", "''") + "'");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Inserts one row; keys the table has no column for are left out.
        /// </summary>
        public void Insert(string strTable, Dictionary<string, object> dicValues)
        {
            HashSet<string> setColumns = GetColumns(strTable);
            List<string> lstNames = new List<string>();
            List<string> lstParams = new List<string>();
            Dictionary<string, object> dicParams = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> pair in dicValues)
            {
                if (setColumns.Contains(pair.Key))
                {
                    string strParam = "@v" + dicParams.Count;
                    lstNames.Add(Quote(pair.Key));
                    lstParams.Add(strParam);
                    dicParams[strParam] = pair.Value;
                }
            }
            Execute("INSERT INTO " + Quote(strTable) + " (" + string.Join(", ", lstNames.ToArray()) + ") VALUES ("
                + string.Join(", ", lstParams.ToArray()) + ")", dicParams);
        }

        /// <summary>
        /// Sets the given columns on every row matching all conditions (every row when there are
        /// none).
        /// </summary>
        public void Update(string strTable, Dictionary<string, object> dicValues, Dictionary<string, object> dicCond)
        {
            Dictionary<string, object> dicParams = new Dictionary<string, object>();
            List<string> lstSets = new List<string>();
            foreach (KeyValuePair<string, object> pair in dicValues)
            {
                string strParam = "@v" + dicParams.Count;
                lstSets.Add(Quote(pair.Key) + " = " + strParam);
                dicParams[strParam] = pair.Value;
            }
            Execute("UPDATE " + Quote(strTable) + " SET " + string.Join(", ", lstSets.ToArray()) + Where(dicCond, dicParams), dicParams);
        }

        /// <summary>
        /// Deletes every row matching all conditions (every row when there are none).
        /// </summary>
        public void Delete(string strTable, Dictionary<string, object> dicCond)
        {
            Dictionary<string, object> dicParams = new Dictionary<string, object>();
            Execute("DELETE FROM " + Quote(strTable) + Where(dicCond, dicParams), dicParams);
        }

        /// <summary>
        /// The rows matching all conditions, in insertion order.
        /// </summary>
        public IList<T> Select<T>(string strTable, Dictionary<string, object> dicCond) where T : new()
        {
            Dictionary<string, object> dicParams = new Dictionary<string, object>();
            return Query<T>("SELECT * FROM " + Quote(strTable) + Where(dicCond, dicParams), dicParams);
        }

        /// <summary>
        /// The first row matching all conditions, or null (default) when none does.
        /// </summary>
        public T SelectOne<T>(string strTable, Dictionary<string, object> dicCond) where T : new()
        {
            Dictionary<string, object> dicParams = new Dictionary<string, object>();
            IList<T> lstRows = Query<T>("SELECT * FROM " + Quote(strTable) + Where(dicCond, dicParams) + " LIMIT 1", dicParams);
            return lstRows.Count > 0 ? lstRows[0] : default(T);
        }

        /// <summary>
        /// Every row of the table.
        /// </summary>
        public IList<T> SelectTable<T>(string strTable) where T : new()
        {
            return Query<T>("SELECT * FROM " + Quote(strTable), null);
        }

        /// <summary>
        /// Commits an open transaction and closes the database.
        /// </summary>
        public void CloseConnection()
        {
            Commit();
            if (m_Connection != null)
            {
                m_Connection.Close();
                m_Connection.Dispose();
                m_Connection = null;
            }
        }

        private static string Quote(string strName)
        {
            return "\"" + strName.Replace("\"", "\"\"") + "\"";
        }

        private static string Where(Dictionary<string, object> dicCond, Dictionary<string, object> dicParams)
        {
            if (dicCond == null || dicCond.Count == 0)
            {
                return "";
            }
            List<string> lstConds = new List<string>();
            foreach (KeyValuePair<string, object> pair in dicCond)
            {
                string strParam = "@w" + dicParams.Count;
                lstConds.Add(Quote(pair.Key) + " = " + strParam);
                dicParams[strParam] = pair.Value;
            }
            return " WHERE " + string.Join(" AND ", lstConds.ToArray());
        }

        private SqliteCommand CreateCommand(string strSql, Dictionary<string, object> dicParams)
        {
            SqliteCommand cmd = m_Connection.CreateCommand();
            cmd.CommandText = strSql;
            cmd.Transaction = m_Transaction;
            if (dicParams != null)
            {
                foreach (KeyValuePair<string, object> pair in dicParams)
                {
                    cmd.Parameters.Add(new SqliteParameter(pair.Key, pair.Value ?? DBNull.Value));
                }
            }
            return cmd;
        }

        private void Execute(string strSql, Dictionary<string, object> dicParams)
        {
            using (SqliteCommand cmd = CreateCommand(strSql, dicParams))
            {
                cmd.ExecuteNonQuery();
            }
        }

        private HashSet<string> GetColumns(string strTable)
        {
            HashSet<string> setColumns;
            if (!m_dicColumns.TryGetValue(strTable, out setColumns))
            {
                setColumns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                using (SqliteCommand cmd = CreateCommand("PRAGMA table_info(" + Quote(strTable) + ")", null))
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        setColumns.Add(reader["name"].ToString());
                    }
                }
                m_dicColumns[strTable] = setColumns;
            }
            return setColumns;
        }

        /// <summary>
        /// Reads rows into new T objects, filling each public settable property named like a
        /// column; NULL values leave the property as it is.
        /// </summary>
        private IList<T> Query<T>(string strSql, Dictionary<string, object> dicParams) where T : new()
        {
            List<T> lstRows = new List<T>();
            using (SqliteCommand cmd = CreateCommand(strSql, dicParams))
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    T row = new T();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        PropertyInfo prop = typeof(T).GetProperty(reader.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                        object value = reader.GetValue(i);
                        if (prop != null && prop.CanWrite && value != DBNull.Value)
                        {
                            prop.SetValue(row, Convert.ChangeType(value, prop.PropertyType, CultureInfo.InvariantCulture), null);
                        }
                    }
                    lstRows.Add(row);
                }
            }
            return lstRows;
        }
    }
}
