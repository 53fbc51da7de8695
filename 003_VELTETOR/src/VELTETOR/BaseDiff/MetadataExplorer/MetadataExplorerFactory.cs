/*
 * Picks the database-specific metadata explorer for a database type, so callers work only against
 * IMetadataExplorer. One overload builds the explorer from a raw connection string. The other
 * overload hands over an existing connection object and reads its DatabaseType. Both switch over
 * the same five database types and throw NotSupportedException for any other value, with the
 * value's name in the message.
 */
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers;
using App.SqlServer;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using System;

namespace VELTETOR.BaseDiff.MetadataExplorer
{
    /// <summary>
    /// Factory method for MetadataExplorers
    /// </summary>
    public static class MetadataExplorerFactory
    {
        /// <summary>
        /// Returns a MetadataExplorer for the specified database type.
        /// </summary>
        /// <param name="databaseType">Type of the database.</param>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="metadataOptions">The metadata options.</param>
        /// <returns></returns>
        /// <exception cref="System.NotSupportedException"></exception>
        public static IMetadataExplorer GetMetadataExplorer(DatabaseType databaseType, string connectionString, IMetadataOptions metadataOptions)
        {
            // The null initial value is never returned, because every case assigns an explorer and
            // the default branch throws.
            IMetadataExplorer metadataExplorer = null;

            // A new DatabaseType member needs a case here and in the other overload; without one
            // it reaches the default branch and throws.
            switch (databaseType)
            {
                case DatabaseType.MSSQL:
                    metadataExplorer = new MSSQLMetadataExplorer(connectionString, metadataOptions);
                    break;
                case DatabaseType.PostgreSQL:
                    metadataExplorer = new PostgreSqlMetadataExplorer(connectionString, metadataOptions);
                    break;
                case DatabaseType.MySQL:
                    metadataExplorer = new MySqlMetadataExplorer(connectionString, metadataOptions);
                    break;
                case DatabaseType.Oracle:
                    metadataExplorer = new OracleMetadataExplorer(connectionString, metadataOptions);
                    break;
                case DatabaseType.Sqlite:
                    metadataExplorer = new SqliteMetadataExplorer(connectionString, metadataOptions);
                    break;

                default:
                    // The enum's ToString gives the member name, or its number when the value is
                    // not a defined member. That text becomes the exception message.
                    throw new NotSupportedException(databaseType.ToString());
            }

            return metadataExplorer;
        }

        /// <summary>
        /// Returns a MetadataExplorer for the specified database connection.
        /// </summary>
        /// <param name="databaseConnection">The database connection.</param>
        /// <param name="metadataOptions">The metadata options.</param>
        /// <returns></returns>
        /// <exception cref="System.NotSupportedException"></exception>
        public static IMetadataExplorer GetMetadataExplorer(IDatabaseConnection databaseConnection, IMetadataOptions metadataOptions)
        {
            IMetadataExplorer metadataExplorer = null;

            // A null connection raises NullReferenceException at this property access, before any
            // case is chosen.
            switch (databaseConnection.DatabaseType)
            {
                case DatabaseType.MSSQL:
                    // Here each constructor gets the connection object itself instead of a
                    // connection string. The mapping from type to explorer class must stay the
                    // same as in the string-based overload.
                    metadataExplorer = new MSSQLMetadataExplorer(databaseConnection, metadataOptions);
                    break;
                case DatabaseType.PostgreSQL:
                    metadataExplorer = new PostgreSqlMetadataExplorer(databaseConnection, metadataOptions);
                    break;
                case DatabaseType.MySQL:
                    metadataExplorer = new MySqlMetadataExplorer(databaseConnection, metadataOptions);
                    break;
                case DatabaseType.Oracle:
                    metadataExplorer = new OracleMetadataExplorer(databaseConnection, metadataOptions);
                    break;
                case DatabaseType.Sqlite:
                    metadataExplorer = new SqliteMetadataExplorer(databaseConnection, metadataOptions);
                    break;

                default:
                    throw new NotSupportedException(databaseConnection?.DatabaseType.ToString());
            }

            return metadataExplorer;
        }
    }
}
