/*
 * Lists the column types a SQLite table column can hold.
 */
namespace MinoLix.Sqlite
{
    public enum ColType
    {
        Text,
        DateTime,
        Integer,
        Decimal,
        BLOB
    }
}
