namespace MinoLix.Sqlite
{
    /// <summary>
    /// One column of a table SqliteHelper.CreateTable creates. A primary key column is an
    /// auto-numbered integer.
    /// </summary>
    public class SqliteColumn
    {
        public string Name { get; private set; }

        public ColType Type { get; private set; }

        public bool IsPrimaryKey { get; private set; }

        public bool IsUnique { get; private set; }

        public bool IsNotNull { get; private set; }

        /// <summary>
        /// The value an insert that leaves the column out stores; null for none.
        /// </summary>
        public string DefaultValue { get; private set; }

        /// <summary>
        /// A text column, or with bPrimaryKey the auto-numbered integer key.
        /// </summary>
        public SqliteColumn(string strName, bool bPrimaryKey = false)
            : this(strName, bPrimaryKey ? ColType.Integer : ColType.Text, bPrimaryKey)
        {
        }

        public SqliteColumn(string strName, ColType eType, bool bPrimaryKey = false, bool bUnique = false, bool bNotNull = false, string strDefault = null)
        {
            Name = strName;
            Type = eType;
            IsPrimaryKey = bPrimaryKey;
            IsUnique = bUnique;
            IsNotNull = bNotNull;
            DefaultValue = strDefault;
        }
    }
}
