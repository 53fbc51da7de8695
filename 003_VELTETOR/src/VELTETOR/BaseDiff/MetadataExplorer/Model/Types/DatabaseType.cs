/*
 * Lists the database engines reported by explorers' and connections' DatabaseType property.
 */
namespace VELTETOR.BaseDiff.MetadataExplorer.Model.Types
{
    public enum DatabaseType
    {
        /// <summary>
        /// MSSQL is implicitly 0, so it is the default value.
        /// </summary>
        MSSQL,
        PostgreSQL,
        MySQL,
        Oracle,
        Sqlite
    }
}
