using System.Collections.Generic;

namespace MinoLix.Sqlite
{
    /// <summary>
    /// A table SqliteHelper.CreateTable creates: its name and columns in order.
    /// </summary>
    public class SqliteTable
    {
        public string Name { get; private set; }

        public List<SqliteColumn> Columns { get; private set; }

        public SqliteTable(string strName)
        {
            Name = strName;
            Columns = new List<SqliteColumn>();
        }
    }
}
