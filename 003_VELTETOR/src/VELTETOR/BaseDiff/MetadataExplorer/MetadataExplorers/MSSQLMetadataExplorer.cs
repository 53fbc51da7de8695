namespace VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers
{
    using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
    using VELTETOR.BaseDiff.MetadataExplorer.Model;
    using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
    using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
    using Microsoft.Data.SqlClient;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// SQL Server flavour of the explorer. Identifiers are wrapped in square brackets unless
    /// SkipQuotes is set. Column defaults and check expressions written in PostgreSQL form, with
    /// nextval( calls or :: casts, are rewritten into T-SQL before they are written out.
    /// </summary>
    internal class MSSQLMetadataExplorer : BaseMetadataExplorer, IMetadataExplorer
    {
        /// <summary>
        /// These are compared with ordinal string equality against the CONSTRAINT_TYPE text read
        /// from INFORMATION_SCHEMA.TABLE_CONSTRAINTS, so they must match its upper-case spelling
        /// exactly; UNIQUE is compared as a literal where it is needed.
        /// </summary>
        private const string CONSTRAINT_TYPE_PRIMARY_KEY = "PRIMARY KEY";
        private const string CONSTRAINT_TYPE_FOREIGN_KEY = "FOREIGN KEY";
        private const string CONSTRAINT_TYPE_CHECK = "CHECK";

        /// <summary>
        /// Batch separator understood by client tools, not by the server. It is written on its own
        /// line after statements unless Skip_MSSQL_GoBatchSeparator is set, and removed again where
        /// text is sent straight to the server or must stay in one batch.
        /// </summary>
        private const string GO = "GO";

        /// <summary>
        /// Takes a ready connection string; the setup is left entirely to the base class.
        /// </summary>
        public MSSQLMetadataExplorer(string connectionString, IMetadataOptions metadataOptions) : base(connectionString, metadataOptions)
        {
        }

        /// <summary>
        /// Takes connection details instead of a string; GetConnectionString below maps such
        /// details onto a SQL Server connection string.
        /// </summary>
        public MSSQLMetadataExplorer(IDatabaseConnection databaseConnection, IMetadataOptions metadataOptions) : base(databaseConnection, metadataOptions)
        {
        }

        
        protected override string GetDatabaseName()
        {
            // SqlConnectionStringBuilder yields an empty string when Initial Catalog is absent, so
            // a connection string without a database gives an empty name rather than null.
            return new SqlConnectionStringBuilder(this.ConnectionString).InitialCatalog;
        }

        /// <summary>
        /// Builds the connection string from the authentication mode. Both modes share the server,
        /// the database and optional encryption, so servers without encryption still accept the
        /// connection. They also share a timeout rounded to whole seconds, e.g. a timeout of 30.6
        /// seconds becomes 31. PersistSecurityInfo keeps the password in the ConnectionString
        /// property of an opened connection.
        /// </summary>
        protected override string GetConnectionString(IDatabaseConnection databaseConnection)
        {
            switch (databaseConnection.Authentication)
            {
                    // Windows login of the running process; no user name or password goes into the
                    // string.
                    case AuthenticationType.WindowsAuthetication:            
                        return new SqlConnectionStringBuilder()
                        {
                            DataSource = databaseConnection.ServerName,            // Server name
                            InitialCatalog = databaseConnection.DatabaseName,      // Database name
                            IntegratedSecurity = true,
                            ConnectTimeout = (int)Math.Round(DEFAULT_CONNECTION_TIMEOUT.TotalSeconds,0),
                            PersistSecurityInfo =true,
                            Encrypt = SqlConnectionEncryptOption.Optional
                        }.ConnectionString;
                    // SQL Server login: Login and Password are copied in as given.
                    case AuthenticationType.MicrosoftSqlServer:
                        return new SqlConnectionStringBuilder()
                        {
                            DataSource = databaseConnection.ServerName,            // Server name
                            InitialCatalog = databaseConnection.DatabaseName,      // Database name
                            UserID = databaseConnection.Login,
                            Password = databaseConnection.Password,
                            ConnectTimeout = (int)Math.Round(DEFAULT_CONNECTION_TIMEOUT.TotalSeconds, 0),
                            PersistSecurityInfo = true,
                            Encrypt = SqlConnectionEncryptOption.Optional
                        }.ConnectionString;
                    // Any other authentication value is rejected, with the enum name as the
                    // exception message.
                    default:
                        throw new NotSupportedException(databaseConnection.Authentication.ToString());
            }
        }

        /// <summary>
        /// Opens a fresh connection from ConnectionString on each call. The caller owns it and
        /// disposes it with using, so no connection is kept between catalog queries. A failed open
        /// throws out of the calling reader.
        /// </summary>
        private SqlConnection CreateOpenedSqlConnection()
        {
            var conn = new SqlConnection(ConnectionString);
            conn.Open();
            return conn;
        }

        /// <summary>
        /// Lists schemas from sys.schemas. The guest schema can be left out, and so can the
        /// built-in schemas and the fixed database role schemas.
        /// </summary>
        protected override IEnumerable<SchemaMetadata> GetAllSchemas()
        {
            var schemas = new List<SchemaMetadata>();

            // A disabled filter stays null and interpolates as nothing, which is why the query
            // starts with WHERE 1=1: each optional fragment begins with AND and can be dropped
            // without breaking the syntax.
            string ignoreSchema_MSSQL_Guest = null;
            if (this.MetadataOptions.IgnoreSchema_MSSQL_Guest)
            {
                ignoreSchema_MSSQL_Guest = "AND name NOT IN ('guest')";
            }
            string ignoreSchema_MSSQL_Systems = null;
            if (this.MetadataOptions.IgnoreSchema_MSSQL_Systems)
            {
                // The role schemas such as db_owner are listed by name because they exist in every
                // database and would otherwise be listed next to the user schemas.
                ignoreSchema_MSSQL_Systems = "AND name NOT IN ('INFORMATION_SCHEMA', 'sys', 'db_owner', 'db_accessadmin', 'db_securityadmin', 'db_ddladmin', 'db_backupoperator', 'db_datareader', 'db_datawriter', 'db_denydatareader', 'db_denydatawriter')";
            }

            using (var conn = CreateOpenedSqlConnection())
            {
                using (var cmd = new SqlCommand($@"
SELECT name AS schema_name
FROM sys.schemas
WHERE 1=1
    {ignoreSchema_MSSQL_Guest}
    {ignoreSchema_MSSQL_Systems}
", conn))
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var schemaName = reader.GetString(0);
                        schemas.Add(new SchemaMetadata(this, schemaName));
                    }
                }
            }

            // The read-only wrapper keeps callers from adding to the list; a query without rows
            // gives an empty collection, never null.
            return schemas.AsReadOnly();
        }

        /// <summary>
        /// Lists base tables from INFORMATION_SCHEMA.TABLES; the TABLE_TYPE filter leaves views
        /// out. The schema filters here name TABLE_SCHEMA directly because this query uses no s
        /// alias.
        /// </summary>
        protected override IEnumerable<TableMetadata> GetAllTables()
        {
            var tables = new List<TableMetadata>();

            string ignoreSchema_MSSQL_Guest = null;
            if (this.MetadataOptions.IgnoreSchema_MSSQL_Guest)
            {
                ignoreSchema_MSSQL_Guest = "AND TABLE_SCHEMA NOT IN ('guest')";
            }
            string ignoreSchema_MSSQL_Systems = null;
            if (this.MetadataOptions.IgnoreSchema_MSSQL_Systems)
            {
                ignoreSchema_MSSQL_Systems = "AND TABLE_SCHEMA NOT IN ('INFORMATION_SCHEMA', 'sys', 'db_owner', 'db_accessadmin', 'db_securityadmin', 'db_ddladmin', 'db_backupoperator', 'db_datareader', 'db_datawriter', 'db_denydatareader', 'db_denydatawriter')";
            }

            using (var conn = CreateOpenedSqlConnection())
            {
                using (var cmd =
                       new SqlCommand($@"
SELECT
    TABLE_SCHEMA,
    TABLE_NAME
FROM
    INFORMATION_SCHEMA.TABLES
WHERE
    TABLE_TYPE = 'BASE TABLE'
    {ignoreSchema_MSSQL_Guest}
    {ignoreSchema_MSSQL_Systems}
", conn))
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var schemaName = reader.GetString(0);
                        var tableName = reader.GetString(1);
                        tables.Add(new TableMetadata(this, schemaName, tableName));
                    }
                }
            }

            return tables.AsReadOnly();
        }

        /// <summary>
        /// Reads every column of every user table in one query; o.type = 'U' keeps views and system
        /// objects out. The query itself formats the type text, the identity clause and the key
        /// flags, so the reader loop only maps columns by position. Rows are ordered by column_id,
        /// so within one table the columns arrive in declaration order.
        /// </summary>
        protected override IEnumerable<ColumnMetadata> GetAllColumns()
        {
            var columns = new List<ColumnMetadata>();
            
            string ignoreSchema_MSSQL_Guest = null;
            if (this.MetadataOptions.IgnoreSchema_MSSQL_Guest) {
                ignoreSchema_MSSQL_Guest = "AND s.name NOT IN ('guest')";
            }
            string ignoreSchema_MSSQL_Systems = null;
            if (this.MetadataOptions.IgnoreSchema_MSSQL_Systems)
            {
                ignoreSchema_MSSQL_Systems = "AND s.name NOT IN ('INFORMATION_SCHEMA', 'sys', 'db_owner', 'db_accessadmin', 'db_securityadmin', 'db_ddladmin', 'db_backupoperator', 'db_datareader', 'db_datawriter', 'db_denydatareader', 'db_denydatawriter')";
            }

            using (var conn = CreateOpenedSqlConnection())
            {
                // DATA_TYPE is a ready-to-use type. A max_length of -1 gives (max). For nvarchar
                // and nchar max_length counts bytes and is halved, so a stored 100 becomes
                // nvarchar(50). Decimal and numeric get precision and scale, e.g. decimal(18,2).
                // IDENTITY_DEFINITION is an empty string, not NULL, for columns without identity.
                // The foreign key subquery is DISTINCT, so a column in two foreign keys still
                // yields one row.
                using (var cmd = new SqlCommand($@"
SELECT 
    c.name AS COLUMN_NAME,

    CASE 
        WHEN t.name IN ('varchar', 'char', 'varbinary') AND c.max_length = -1
            THEN t.name + '(max)'
        WHEN t.name IN ('nvarchar', 'nchar') AND c.max_length = -1
            THEN t.name + '(max)'
        WHEN t.name IN ('varchar', 'char', 'varbinary', 'binary')
            THEN t.name + '(' + CAST(c.max_length AS VARCHAR) + ')'
        WHEN t.name IN ('nvarchar', 'nchar')
            THEN t.name + '(' + CAST(c.max_length / 2 AS VARCHAR) + ')'
        WHEN t.name IN ('decimal', 'numeric')
            THEN t.name + '(' + CAST(c.precision AS VARCHAR) + ',' + CAST(c.scale AS VARCHAR) + ')'
        ELSE t.name
    END AS DATA_TYPE,
    
    t.name AS DATA_TYPE_SHORT,

    CASE WHEN c.is_nullable = 1 THEN 'YES' ELSE 'NO' END AS IS_NULLABLE,
    
    dc.definition AS COLUMN_DEFAULT,

    -- IDENTITY definice
    CASE 
        WHEN ic.is_identity = 1 THEN 
            'IDENTITY(' + CAST(ic.seed_value AS VARCHAR) + ',' + CAST(ic.increment_value AS VARCHAR) + ')' +
            CASE WHEN ic.is_not_for_replication = 1 THEN ' NOT FOR REPLICATION' ELSE '' END
        ELSE ''
    END AS IDENTITY_DEFINITION,

    s.name AS SCHEMA_NAME,

    o.name AS TABLE_NAME,

    c.collation_name,

    c.column_id AS ORDINAL_POSITION,

    CASE WHEN pk.column_id IS NOT NULL THEN 1 ELSE 0 END AS IS_PRIMARY_KEY,
    CASE WHEN fk.parent_column_id IS NOT NULL THEN 1 ELSE 0 END AS IS_FOREIGN_KEY
FROM 
    sys.columns c
JOIN 
    sys.types t ON c.user_type_id = t.user_type_id
JOIN 
    sys.objects o ON c.object_id = o.object_id AND o.type = 'U'  -- jen tabulky (typ = 'U')
JOIN
    sys.schemas s ON o.schema_id = s.schema_id
LEFT JOIN 
    sys.identity_columns ic ON c.object_id = ic.object_id AND c.column_id = ic.column_id
LEFT JOIN 
    sys.default_constraints dc ON c.default_object_id = dc.object_id
-- PK
LEFT JOIN (
    SELECT ic.object_id, ic.column_id
    FROM sys.index_columns ic
    JOIN sys.indexes i ON ic.object_id = i.object_id AND ic.index_id = i.index_id
    JOIN sys.key_constraints kc ON i.object_id = kc.parent_object_id AND i.name = kc.name
    WHERE kc.type = 'PK'
) pk ON c.object_id = pk.object_id AND c.column_id = pk.column_id
-- FK
LEFT JOIN (SELECT DISTINCT parent_object_id, parent_column_id FROM sys.foreign_key_columns) fk
    ON c.object_id = fk.parent_object_id AND c.column_id = fk.parent_column_id
WHERE 1=1
    {ignoreSchema_MSSQL_Guest}
    {ignoreSchema_MSSQL_Systems}
ORDER BY c.column_id
", conn))
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var columnName = reader.GetString(0);
                        // Falls back to the bare type name when the composed type text is NULL.
                        var dataType = reader.IsDBNull(1) ? reader.GetString(2) : reader.GetString(1);
                        // The query turns is_nullable into 'YES' or 'NO', so only the exact text
                        // YES counts as nullable.
                        var isNullable = reader.GetString(3) == "YES";
                        // The default comes back as SQL Server stores it, usually wrapped in
                        // parentheses such as ((0)); columns without a default constraint get
                        // null.
                        var defaultValue = reader.IsDBNull(4) ? null : reader.GetString(4);
                        // Columns without identity get an empty string here, which the generators
                        // treat like no identity because they test it with IsNullOrWhiteSpace; a
                        // seed of 1 and increment of 1 reads IDENTITY(1,1).
                        var identityDefinition = reader.IsDBNull(5) ? null : reader.GetString(5);
                        var schemaName = reader.GetString(6);
                        var tableName = reader.GetString(7);
                        // collation_name is NULL for non-character types, so only text columns
                        // carry a collation.
                        var collation = reader.IsDBNull(8) ? null : reader.GetString(8);
                        var ordinalPosition = reader.GetInt32(9);
                        // The key flags arrive as the integers 1 or 0 produced by the CASE
                        // expressions.
                        var isPrimaryKey = reader.GetInt32(10) == 1;
                        var isForeignKey = reader.GetInt32(11) == 1;

                        columns.Add(new ColumnMetadata(this,
                            schemaName,
                            tableName,
                            columnName,
                            dataType,
                            isNullable,
                            defaultValue,
                            collation,
                            ordinalPosition,
                            isPrimaryKey,
                            isForeignKey,
                            identityDefinition));
                    }
                }
            }

            return columns.AsReadOnly();
        }

        /// <summary>
        /// Reads index key columns of user tables. INCLUDE columns are filtered out, and heaps have
        /// no key rows, so neither is captured. The query yields one row per index column, and the
        /// rows are merged by index, schema and table name into one IndexMetadata.
        /// </summary>
        protected override IEnumerable<IndexMetadata> GetAllIndexes()
        {
            var indexes = new List<IndexMetadata>();
            
            string ignoreSchema_MSSQL_Guest = null;
            if (this.MetadataOptions.IgnoreSchema_MSSQL_Guest) {
                ignoreSchema_MSSQL_Guest = "AND s.name NOT IN ('guest')";
            }
            string ignoreSchema_MSSQL_Systems = null;
            if (this.MetadataOptions.IgnoreSchema_MSSQL_Systems)
            {
                ignoreSchema_MSSQL_Systems = "AND s.name NOT IN ('INFORMATION_SCHEMA', 'sys', 'db_owner', 'db_accessadmin', 'db_securityadmin', 'db_ddladmin', 'db_backupoperator', 'db_datareader', 'db_datawriter', 'db_denydatareader', 'db_denydatawriter')";
            }
            using (var conn = CreateOpenedSqlConnection())
            {
                using (var cmd = new SqlCommand($@"
SELECT
    i.name AS index_name,
    c.name AS column_name,
    i.is_unique AS is_unique,
    i.is_primary_key AS is_primary,
    s.name AS SCHEMA_NAME,
    t.name AS TABLE_NAME,
    i.type_desc AS index_type,
    ic.key_ordinal
FROM
    sys.indexes i
    INNER JOIN sys.index_columns ic ON i.object_id = ic.object_id AND i.index_id = ic.index_id AND ic.is_included_column = 0
    INNER JOIN sys.columns c ON ic.object_id = c.object_id AND ic.column_id = c.column_id
    INNER JOIN sys.tables t ON i.object_id = t.object_id
    INNER JOIN sys.schemas s ON t.schema_id = s.schema_id
WHERE 1=1
    {ignoreSchema_MSSQL_Guest}
    {ignoreSchema_MSSQL_Systems}
ORDER BY ic.key_ordinal
", conn))
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string indexName = reader.GetString(0);
                        string columnName = reader.GetString(1);
                        bool isUnique = reader.GetBoolean(2);
                        bool isPrimary = reader.GetBoolean(3);
                        string schemaName = reader.GetString(4);
                        string tableName = reader.GetString(5);
                        // type_desc is text such as CLUSTERED or NONCLUSTERED and is later written
                        // between CREATE and INDEX.
                        string indexType = reader.GetString(6);

                        // Ordering by key_ordinal makes each index's first key column arrive
                        // before its second, so the list built by AddColumn keeps key order; e.g.
                        // an index on (B, A) yields B from the ordinal 1 row and A from the
                        // ordinal 2 row.
                        IndexMetadata existingIndex = indexes.FirstOrDefault(i => i.IndexName == indexName && i.SchemaName == schemaName && i.TableName == tableName);

                        // The first row of an index creates the object with its first column, and
                        // later rows only append columns. Uniqueness, the primary key flag and the
                        // type are therefore taken from the first row.
                        if (existingIndex == null)
                        {
                            indexes.Add(new IndexMetadata(
                                this,
                                schemaName,
                                tableName,
                                indexName,
                                columnName,
                                isUnique,
                                isPrimary,
                                indexType));
                        }
                        else
                        {
                            existingIndex.AddColumn(columnName);
                        }
                    }
                }
            }

            return indexes.AsReadOnly();
        }

        /// <summary>
        /// Reads primary key, unique, check and foreign key constraints, with one row per
        /// constraint column, and merges the rows like GetAllIndexes. COLUMN_ORDINAL takes
        /// key_ordinal for key constraints and constraint_column_id for foreign keys, so ordering
        /// by it keeps each constraint's columns in definition order. Check constraints have a NULL
        /// ordinal, which SQL Server sorts first.
        /// </summary>
        protected override IEnumerable<ConstraintMetadata> GetAllConstraints()
        {
            var constraints = new List<ConstraintMetadata>();

            string ignoreSchema_MSSQL_Guest = null;
            if (this.MetadataOptions.IgnoreSchema_MSSQL_Guest) {
                ignoreSchema_MSSQL_Guest = "AND tc.TABLE_SCHEMA NOT IN ('guest')";
            }
            string ignoreSchema_MSSQL_Systems = null;
            if (this.MetadataOptions.IgnoreSchema_MSSQL_Systems)
            {
                ignoreSchema_MSSQL_Systems = "AND tc.TABLE_SCHEMA NOT IN ('INFORMATION_SCHEMA', 'sys', 'db_owner', 'db_accessadmin', 'db_securityadmin', 'db_ddladmin', 'db_backupoperator', 'db_datareader', 'db_datawriter', 'db_denydatareader', 'db_denydatawriter')";
            }

            using (var conn = CreateOpenedSqlConnection())
            {
                // CHECK_STATUS becomes the text placed after ALTER TABLE in create scripts: WITH
                // NOCHECK for an untrusted foreign key, WITH CHECK for a trusted one, an empty
                // string for a disabled one and NULL for other constraint types. ISNULL turns the
                // replication flag into 0 where no foreign key matched, so the reader can call
                // GetBoolean without a null check.
                using (var cmd = new SqlCommand($@"
SELECT 
    tc.CONSTRAINT_NAME,
    kcu.COLUMN_NAME,
    tc.CONSTRAINT_TYPE,
    cc.definition AS CHECK_CONDITION,
    
    -- FOREIGN KEY detaily
    ref_schema.name AS REFERENCED_TABLE_SCHEMA,
    rt.name AS REFERENCED_TABLE,
    rc.name AS REFERENCED_COLUMN,

    CAST(ISNULL(fk.is_not_for_replication, 0) AS BIT) AS IS_NOT_FOR_REPLICATION,
    CASE 
        WHEN fk.is_disabled = 1 THEN ''
        WHEN fk.is_not_trusted = 1 THEN 'WITH NOCHECK'
        WHEN fk.name IS NOT NULL THEN 'WITH CHECK'
        ELSE NULL
    END AS CHECK_STATUS,

    tc.TABLE_SCHEMA AS SCHEMA_NAME,
    tc.TABLE_NAME,

    CASE 
        WHEN tc.CONSTRAINT_TYPE IN ('PRIMARY KEY', 'UNIQUE') THEN ic.key_ordinal
        WHEN tc.CONSTRAINT_TYPE = 'FOREIGN KEY' THEN fkc.constraint_column_id
        ELSE NULL
    END AS COLUMN_ORDINAL
FROM 
    INFORMATION_SCHEMA.TABLE_CONSTRAINTS tc
LEFT JOIN 
    INFORMATION_SCHEMA.KEY_COLUMN_USAGE kcu 
    ON tc.CONSTRAINT_NAME = kcu.CONSTRAINT_NAME 
    AND tc.TABLE_NAME = kcu.TABLE_NAME
    AND tc.TABLE_SCHEMA = kcu.TABLE_SCHEMA
LEFT JOIN 
    sys.indexes i 
    ON i.name = tc.CONSTRAINT_NAME 
    AND i.object_id = OBJECT_ID(QUOTENAME(tc.TABLE_SCHEMA) + '.' + QUOTENAME(tc.TABLE_NAME))
LEFT JOIN 
    sys.index_columns ic 
    ON ic.object_id = i.object_id 
    AND ic.index_id = i.index_id
    AND ic.column_id = COLUMNPROPERTY(OBJECT_ID(QUOTENAME(tc.TABLE_SCHEMA) + '.' + QUOTENAME(tc.TABLE_NAME)), kcu.COLUMN_NAME, 'ColumnId')
LEFT JOIN 
    sys.check_constraints cc 
    ON cc.name = tc.CONSTRAINT_NAME
LEFT JOIN 
    sys.foreign_keys fk 
    ON fk.name = tc.CONSTRAINT_NAME
LEFT JOIN 
    sys.foreign_key_columns fkc 
    ON fkc.constraint_object_id = fk.object_id
    AND fkc.parent_column_id = COLUMNPROPERTY(OBJECT_ID(QUOTENAME(tc.TABLE_SCHEMA) + '.' + QUOTENAME(tc.TABLE_NAME)), kcu.COLUMN_NAME, 'ColumnId')
LEFT JOIN 
    sys.columns rc 
    ON rc.object_id = fkc.referenced_object_id 
    AND rc.column_id = fkc.referenced_column_id
LEFT JOIN 
    sys.tables rt 
    ON rt.object_id = fkc.referenced_object_id
LEFT JOIN 
    sys.schemas ref_schema 
    ON ref_schema.schema_id = rt.schema_id
WHERE 
    tc.CONSTRAINT_TYPE IN ('PRIMARY KEY', 'UNIQUE', 'CHECK', 'FOREIGN KEY')
    {ignoreSchema_MSSQL_Guest}
    {ignoreSchema_MSSQL_Systems}
ORDER BY COLUMN_ORDINAL
", conn))
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string constraintName = reader.GetString(0);
                        // Check constraints have no KEY_COLUMN_USAGE row, so their column name is
                        // null.
                        string columnName = reader.IsDBNull(1) ? null : reader.GetString(1);
                        string constraintType = reader.GetString(2);
                        string checkCondition = reader.IsDBNull(3) ? null : reader.GetString(3);
                        // The referenced schema, table and column are filled only for foreign keys
                        // and are taken from the first row of each constraint.
                        string refSchema = reader.IsDBNull(4) ? null : reader.GetString(4);
                        string refTable = reader.IsDBNull(5) ? null : reader.GetString(5);
                        string refColumn = reader.IsDBNull(6) ? null : reader.GetString(6);
                        bool isNotForReplication = reader.GetBoolean(7);
                        string checkStatus = reader.IsDBNull(8) ? null : reader.GetString(8);

                        string schemaName = reader.GetString(9);
                        string tableName = reader.GetString(10);

                        // Same merge as for indexes: a new name on a table creates the object, and
                        // a repeated name appends its column.
                        ConstraintMetadata existingConstraint = constraints.FirstOrDefault(i => i.ConstraintName == constraintName && i.SchemaName == schemaName && i.TableName == tableName);

                        if (existingConstraint == null)
                        {
                            constraints.Add(new ConstraintMetadata(
                                this,
                                schemaName,
                                tableName,
                                constraintName,
                                columnName,
                                constraintType,
                                checkCondition,
                                refSchema,
                                refTable,
                                refColumn,
                                isNotForReplication,
                                checkStatus
                            ));
                        }
                        else
                        {
                            existingConstraint.AddColumn(columnName);
                        }
                    }
                }
            }

            return constraints.AsReadOnly();
        }

        /// <summary>
        /// Reads DML triggers attached to user tables, together with their full source text from
        /// sys.sql_modules. The event flags and the timing come from OBJECTPROPERTY, and is_enabled
        /// is the inverse of is_disabled.
        /// </summary>
        protected override IEnumerable<TriggerMetadata> GetAllTriggers()
        {
            var triggers = new List<TriggerMetadata>();
            
            string ignoreSchema_MSSQL_Guest = null;
            if (this.MetadataOptions.IgnoreSchema_MSSQL_Guest) {
                ignoreSchema_MSSQL_Guest = "AND s.name NOT IN ('guest')";
            }
            string ignoreSchema_MSSQL_Systems = null;
            if (this.MetadataOptions.IgnoreSchema_MSSQL_Systems)
            {
                ignoreSchema_MSSQL_Systems = "AND s.name NOT IN ('INFORMATION_SCHEMA', 'sys', 'db_owner', 'db_accessadmin', 'db_securityadmin', 'db_ddladmin', 'db_backupoperator', 'db_datareader', 'db_datawriter', 'db_denydatareader', 'db_denydatawriter')";
            }

            using (var conn = CreateOpenedSqlConnection())
            {
                using (var cmd = new SqlCommand($@"
SELECT
    tr.name AS trigger_name,
    s.name AS schema_name,
    t.name AS table_name,
    CAST(OBJECTPROPERTY(tr.object_id, 'ExecIsInsertTrigger') AS bit) AS is_insert,
    CAST(OBJECTPROPERTY(tr.object_id, 'ExecIsUpdateTrigger') AS bit) AS is_update,
    CAST(OBJECTPROPERTY(tr.object_id, 'ExecIsDeleteTrigger') AS bit) AS is_delete,
    CAST(0 AS bit) AS is_truncate, -- MSSQL nepodporuje TRUNCATE triggery
    CASE
        WHEN OBJECTPROPERTY(tr.object_id, 'ExecIsInsteadOfTrigger') = 1 THEN 'INSTEAD OF'
        WHEN OBJECTPROPERTY(tr.object_id, 'ExecIsAfterTrigger') = 1 THEN 'AFTER'
        ELSE 'UNKNOWN'
    END AS timing,
    CAST(CASE WHEN tr.is_disabled = 0 THEN 1 ELSE 0 END AS bit) AS is_enabled,
    m.definition AS trigger_body,
    NULL AS function_name, -- MSSQL nemá separátní funkci jako PG
    NULL AS trigger_function_body -- MSSQL nemá separátní funkci jako PG
FROM
    sys.triggers tr
JOIN
    sys.tables t ON tr.parent_id = t.object_id
JOIN
    sys.schemas s ON t.schema_id = s.schema_id
JOIN
    sys.sql_modules m ON tr.object_id = m.object_id
WHERE 1=1
    {ignoreSchema_MSSQL_Guest}
    {ignoreSchema_MSSQL_Systems}
", conn))
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var triggerName = reader.GetString(0);
                        var schemaName = reader.GetString(1);
                        var tableName = reader.GetString(2);
                        var isInsert = reader.GetBoolean(3);
                        var isUpdate = reader.GetBoolean(4);
                        var isDelete = reader.GetBoolean(5);
                        var isTruncate = reader.GetBoolean(6); // MSSQL nepodporuje TRUNCATE triggery
                        var timing = reader.GetString(7);
                        var isEnabled = reader.GetBoolean(8);
                        var triggerBody = reader.GetString(9);
                        var functionName = reader.IsDBNull(10) ? null : reader.GetString(10); // MSSQL nemá funkci
                        var functionBody = reader.IsDBNull(11) ? null : reader.GetString(11); // MSSQL nemá funkci

                        // TriggerMetadata takes the flags as update, delete, insert, an order
                        // different from the one they are read in; keep that in mind when changing
                        // the arguments.
                        triggers.Add(new TriggerMetadata(
                            this,
                            schemaName,
                            tableName,
                            triggerName,
                            isUpdate,
                            isDelete,
                            isInsert,
                            timing,
                            isEnabled,
                            triggerBody
                        ));
                    }
                }
            }

            return triggers.AsReadOnly();
        }

        /// <summary>
        /// Reads scalar, inline and multi-statement table-valued functions with their source text
        /// and a parameter list. The parameter text is built by FOR XML PATH concatenation of ',
        /// name type' pieces, and STUFF removes the leading two characters. No schema filter is
        /// applied here.
        /// </summary>
        protected override IEnumerable<FunctionMetadata> GetAllFunctions()
        {
            var functions = new List<FunctionMetadata>();

            using (var conn = CreateOpenedSqlConnection())
            {
                using (var cmd = new SqlCommand(@"
SELECT 
    SCHEMA_NAME(o.schema_id) AS schema_name,
    o.name AS function_name,
    m.definition AS definition,
    -- argument_types
    STUFF((
        SELECT 
            ', ' + p.name + ' ' + TYPE_NAME(p.user_type_id)
                + CASE 
                    WHEN TYPE_NAME(p.user_type_id) IN ('varchar', 'char', 'nvarchar', 'nchar') 
                         AND p.max_length > 0 
                    THEN '(' + 
                         CASE WHEN p.max_length = -1 THEN 'MAX' 
                              ELSE CAST(p.max_length AS VARCHAR) END 
                         + ')'
                    ELSE ''
                  END
        FROM sys.parameters p
        WHERE p.object_id = o.object_id
        ORDER BY p.parameter_id
        FOR XML PATH(''), TYPE).value('.', 'NVARCHAR(MAX)'), 1, 2, '') AS argument_types,
        o.type as functionType
FROM 
    sys.objects o
JOIN 
    sys.sql_modules m ON o.object_id = m.object_id
WHERE 
    o.type IN ('FN', 'IF', 'TF') -- Scalar, Inline Table-Valued, Multistatement Table-Valued functions
", conn))
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var schemaName = reader.GetString(0);
                        var functionName = reader.GetString(1);
                        var definition = reader.IsDBNull(2) ? null : reader.GetString(2);
                        var argumentTypes = reader.IsDBNull(3) ? null : reader.GetString(3);
                        // o.type is a two-character code such as FN. It is later used both as the
                        // type argument of OBJECT_ID and to choose the form of the SELECT.
                        var functionType = reader.GetString(4);

                        functions.Add(new FunctionMetadata(
                            this,
                            schemaName,
                            functionName,
                            definition,
                            argumentTypes,
                            functionType
                        ));
                    }
                }
            }

            return functions.AsReadOnly();
        }
        
        protected override IEnumerable<StoredProcedureMetadata> GetAllStoredProcedures()
        {
            var procedures = new List<StoredProcedureMetadata>();

            using (var conn = CreateOpenedSqlConnection())
            {
                using (var cmd = new SqlCommand(@"
SELECT 
    SCHEMA_NAME(p.schema_id) AS schema_name,
    p.name AS procedure_name,
    m.definition AS definition,
    STUFF((
        SELECT 
            ', ' + param.name + ' ' + TYPE_NAME(param.user_type_id) 
                + CASE 
                    WHEN TYPE_NAME(param.user_type_id) IN ('varchar', 'char', 'nvarchar', 'nchar') 
                         AND param.max_length > 0 
                    THEN '(' + 
                         CASE WHEN param.max_length = -1 THEN 'MAX' 
                              ELSE CAST(param.max_length AS VARCHAR) END 
                         + ')'
                    ELSE ''
                  END
        FROM sys.parameters param
        WHERE param.object_id = p.object_id
        ORDER BY param.parameter_id
        FOR XML PATH(''), TYPE).value('.', 'NVARCHAR(MAX)'), 1, 2, '') AS argument_types
FROM 
    sys.procedures p
LEFT JOIN 
    sys.sql_modules m ON p.object_id = m.object_id
", conn))
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var schemaName = reader.GetString(0);
                        var procedureName = reader.GetString(1);
                        var definition = reader.IsDBNull(2) ? null : reader.GetString(2);
                        var argumentTypes = reader.IsDBNull(3) ? null : reader.GetString(3);

                        procedures.Add(new StoredProcedureMetadata(
                            this,
                            schemaName,
                            procedureName,
                            definition,
                            argumentTypes
                        ));
                    }
                }
            }

            return procedures.AsReadOnly();
        }

        /// <summary>
        /// Reads views with their schema and the CREATE VIEW text from sys.sql_modules; the schema
        /// filter options are not applied here.
        /// </summary>
        protected override IEnumerable<ViewMetadata> GetAllViews()
        {
            var views = new List<ViewMetadata>();

            using (var conn = CreateOpenedSqlConnection())
            {
                using (var cmd = new SqlCommand(@"
SELECT 
    s.name AS schema_name,
    v.name AS view_name,
    m.definition AS view_definition
FROM 
    sys.views v
JOIN 
    sys.sql_modules m ON v.object_id = m.object_id
JOIN 
    sys.schemas s ON v.schema_id = s.schema_id
", conn))
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var schemaName = reader.GetString(0);
                        var viewName = reader.GetString(1);
                        var viewDefinition = reader.GetString(2);

                        views.Add(new ViewMetadata(
                            this,
                            schemaName,
                            viewName,
                            viewDefinition
                        ));
                    }
                }
            }

            return views.AsReadOnly();
        }
        
        /// <summary>
        /// sys.sql_modules.definition holds the full CREATE text of a trigger, function or
        /// procedure, so it is written as stored. After an existence check it runs through
        /// EXEC(N'...') with its quotes doubled, as CREATE must start its batch.
        /// </summary>
        private string GetStoredDefinitionScript(string definition)
        {
            // For a definition containing 'a', the output holds ''a'' inside EXEC(N'...'). With
            // SkipObjectExistenceCheck the text is returned untouched.
            return this.MetadataOptions.SkipObjectExistenceCheck ? definition : $"EXEC(N'{definition?.Replace("'", "''")}')";
        }
        
        /// <summary>
        /// Returns the word UNIQUE with a leading space, or null, so the interpolation gives CREATE
        /// UNIQUE or a plain CREATE without a doubled space.
        /// </summary>
        private string CONSTRAINT_TYPE_UNIQUE(IndexMetadata index)
        {
            if (!index.IsUnique)
            {
                return null;
            }
            return " UNIQUE";
        }
        
        /// <summary>
        /// Turns a PostgreSQL-style check expression into T-SQL. It removes :: casts, drops double
        /// quotes, deletes the words without time zone and then brackets reserved words. E.g.
        /// ("key"::integer &gt; 0) becomes (key &gt; 0) and then ([key] &gt; 0). Null or blank
        /// input gives an empty string.
        /// </summary>
        private string NormalizePgColumnCheckExpression(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return "";

            string s = Regex.Replace(input, @"::\w+", "");

            s = s.Replace("\"", "");
            s = s.Replace("without time zone", "");

            return this.EscapeIdentifiers(s);
        }

        private string EscapeIdentifiers(string expr)
        {
            // Only these three words are bracketed; any other reserved word in the expression
            // passes through unchanged.
            string[] pgReserved = { "key", "user", "order" };

            foreach (string name in pgReserved)
            {
                // Whole-word and case-insensitive, so "key > 0" becomes "[key] > 0" but "keys" and
                // an already bracketed "[key]" are left alone. With SkipQuotes the quotes are null
                // and the word is unchanged.
                expr = Regex.Replace(expr, $@"(?<!\[)\b{name}\b(?!\])", this.BeginQuote + name + this.EndQuote, RegexOptions.IgnoreCase);
            }

            return expr;
        }
        
        /// <summary>
        /// Any default containing nextval( is read as a sequence-backed column and replaced by an
        /// IDENTITY clause with a trailing space, e.g. seed 1 and increment 1 give IDENTITY(1,1).
        /// NormalizePgColumnDefault drops the same default, so the sequence call is not also
        /// written as DEFAULT. Null input gives null.
        /// </summary>
        private string TryGetIdentityFromPgColumnDefault(string input, int seed = 1, int increment = 1)
        {
            if (input?.Contains("nextval(") == true)
            {
                return $"IDENTITY({seed},{increment}) ";
            }
            return null;
        }

        /// <summary>
        /// Returns the default as a clause with a leading space, e.g. ((0)) becomes DEFAULT ((0)),
        /// so it can be appended straight after NULL or NOT NULL. A nextval( default gives null
        /// because TryGetIdentityFromPgColumnDefault turns it into IDENTITY. Null or blank input is
        /// returned as it is.
        /// </summary>
        private string NormalizePgColumnDefault(string input)
        {
            if (string.IsNullOrWhiteSpace(input) == false)
            {
                if (input?.Contains("nextval(") == true)
                {
                    return null;
                }
                return " DEFAULT " + input;
            }
            return input;
        }

        /// <summary>
        /// Writes a .NET value as a T-SQL literal for generated INSERT statements. Strings become
        /// N'...' with quotes doubled, so O'Hara becomes N'O''Hara'. Bools become 1 or 0, and bytes
        /// 0A and FF become 0x0AFF. Numbers use the invariant culture, so 1.5 is never written as
        /// 1,5. Dates keep milliseconds only, and null or DBNull gives NULL.
        /// </summary>
        private static string FormatInsertSqlLiteral(object value)
        {
            if (value == null || value is DBNull)
            {
                return "NULL";
            }

            switch (value)
            {
                case string s:
                    return "N'" + s.Replace("'", "''") + "'";
                case bool b:
                    return b ? "1" : "0";
                case DateTime dt:
                    return $"N'{dt:yyyy-MM-dd HH:mm:ss.fff}'";
                case DateTimeOffset dto:
                    return $"N'{dto:yyyy-MM-dd HH:mm:ss.fff zzz}'";
                case byte[] bytes:
                    return "0x" + BitConverter.ToString(bytes).Replace("-", "", StringComparison.Ordinal);
                case Guid g:
                    return $"N'{g}'";
                case byte:
                case sbyte:
                case short:
                case ushort:
                case int:
                case uint:
                case long:
                case ulong:
                case float:
                case double:
                case decimal:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                default:
                    // Any other type falls back to its ToString text as a quoted Unicode string,
                    // with quotes doubled like plain strings.
                    return "N'" + (value.ToString() ?? string.Empty).Replace("'", "''") + "'";
            }
        }

        /// <summary>
        /// Splits a semicolon-separated list of SELECT column aliases into non-empty trimmed names (DataTable column names).
        /// </summary>
        private static string[] ParseSkipInsertIfExistsColumns(string skipInsertIfExistsColumns)
        {
            if (string.IsNullOrWhiteSpace(skipInsertIfExistsColumns))
            {
                return Array.Empty<string>();
            }

            // Entries are trimmed before empty ones are removed, so " Id ; ;Code" gives Id and
            // Code.
            return skipInsertIfExistsColumns.Split(
                new[] { ';' },
                StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        }

        /// <summary>
        /// Resolves column metadata for the existence check (same order as the configured alias list).
        /// </summary>
        private static DataColumn[] ResolveExistenceCheckColumns(DataTable dataTable, string skipInsertIfExistsColumns)
        {
            // An empty list means no existence check, and the caller then writes plain INSERT
            // statements.
            var names = ParseSkipInsertIfExistsColumns(skipInsertIfExistsColumns);
            if (names.Length == 0)
            {
                return Array.Empty<DataColumn>();
            }

            var result = new DataColumn[names.Length];
            for (var i = 0; i < names.Length; i++)
            {
                var name = names[i];
                // Names match result columns case-insensitively, so id finds a column named Id; a
                // name listed twice yields the same column twice.
                var col = dataTable.Columns.Cast<DataColumn>().FirstOrDefault(c =>
                    string.Equals(c.ColumnName, name, StringComparison.OrdinalIgnoreCase));
                if (col == null)
                {
                    // The exception aborts generation of the whole insert script, not just the
                    // current query.
                    throw new ArgumentException(
                        $"Column '{name}' was not found in the SELECT query result.",
                        nameof(skipInsertIfExistsColumns));
                }

                result[i] = col;
            }

            return result;
        }

        /// <summary>
        /// Builds a T-SQL predicate for row existence using the same values as in the current <paramref name="row"/>.
        /// </summary>
        /// <param name="checkColumns">Columns to compare.</param>
        /// <param name="row">Current row from the SELECT result.</param>
        /// <param name="tableAlias">Optional table alias/prefix for joined existence check.</param>
        private string BuildInsertExistenceWhereClause(DataColumn[] checkColumns, DataRow row, string tableAlias = null)
        {
            // E.g. with alias a and a row whose Id is 7 and whose Code is NULL, the result is
            // a.[Id] = 7 AND a.[Code] IS NULL. NULL values get IS NULL because = NULL never
            // matches in T-SQL. An empty column array yields an empty string.
            var prefix = string.IsNullOrEmpty(tableAlias) ? string.Empty : $"{tableAlias}.";
            var parts = checkColumns.Select(c =>
            {
                var columnRef = $"{prefix}{this.BeginQuote}{c.ColumnName}{this.EndQuote}";
                var v = row[c];
                if (v == null || v is DBNull)
                {
                    return $"{columnRef} IS NULL";
                }

                return $"{columnRef} = {FormatInsertSqlLiteral(v)}";
            });
            return string.Join(" AND ", parts);
        }

        /// <summary>
        /// Returning null when SkipQuotes is set makes every interpolation of BeginQuote and
        /// EndQuote print bare names, e.g. dbo.T instead of [dbo].[T].
        /// </summary>
        public override string BeginQuote { get { return this.MetadataOptions.SkipQuotes ? null : "[" ; } }
        public override string EndQuote { get { return this.MetadataOptions.SkipQuotes ? null : "]" ; } }
        public override DatabaseType DatabaseType { get { return DatabaseType.MSSQL; } }

        /// <summary>
        /// Lists the databases on the server; database_id above 4 skips master, tempdb, model and
        /// msdb, which hold ids 1 to 4.
        /// </summary>
        public override IEnumerable<string> GetDatabaseNames()
        {
            var result = new List<string>();
            
            using (var conn = CreateOpenedSqlConnection())
            {
                using (var cmd = new SqlCommand(@"
SELECT name
FROM sys.databases
WHERE database_id>4;
", conn))
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string dbName = reader.GetString(0);
                        result.Add(dbName);
                    }
                }
            }

            return result.AsReadOnly();
        }

        /// <summary>
        /// Writes a PRINT so the comment shows up in the output while the script runs, e.g. Rename
        /// table X becomes PRINT N'Rename table X', with quotes doubled. With SkipComments the
        /// result is an empty string, not null.
        /// </summary>
        public override string GetCommentScript(string comment) {
            var result = new StringBuilder();
            if (this.MetadataOptions.SkipComments == false)
            {
                result.AppendLine($"PRINT N'{comment?.Replace("'", "''")}'");
                if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
                {
                    result.AppendLine(MSSQLMetadataExplorer.GO);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Runs a query on this database and returns all result rows in a DataTable; a blank query
        /// returns an empty table without connecting.
        /// </summary>
        public override DataTable ExecuteQuery(string query)
        {
            var result = new DataTable();
            if (string.IsNullOrWhiteSpace(query) == false) {
                using (var conn = CreateOpenedSqlConnection()) {
                    // Lines holding only GO are removed first because the server does not
                    // understand GO. Multiline makes ^ and $ match at each line, and the match is
                    // case-sensitive, so a lower-case go line stays.
                    using (var cmd = new SqlCommand(
                               Regex.Replace(query, @"^\s*GO\s*$", "", RegexOptions.Multiline),
                               conn))
                    using (var adapter = new SqlDataAdapter(cmd)) {
                        adapter.Fill(result);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// With Allow_MSSQL_Exec_Sql_Generation the query is wrapped in EXEC('...') with quotes
        /// doubled. Each line break is followed by six spaces, the width of EXEC(', so continuation
        /// lines line up. E.g. SELECT 'a' becomes EXEC('SELECT ''a'''). Blank queries go to the
        /// base class.
        /// </summary>
        public override string FinalizeSqlQuery(string query) {

            if (string.IsNullOrWhiteSpace(query) == false)
            {
                var result = new StringBuilder();
                if (this.MetadataOptions.Allow_MSSQL_Exec_Sql_Generation == true)
                {
                    result.AppendLine($"EXEC('{query.Replace("'", "''").Replace("\n", "\n      ")}')");
                }
                else
                {
                    result.AppendLine(query);
                }
                return result.ToString();
            }

            return base.FinalizeSqlQuery(query);
        }

        /// <summary>
        /// Starts an update script with a comment block naming the target database and the
        /// generation time, in the current culture's general format. The SET options and BEGIN
        /// TRANSACTION follow, each optionally followed by GO.
        /// </summary>
        public override string GetBeginPartOfUpdateScript()
        {
            var sql = new StringBuilder();
            sql.Append($@"/*
Run this script on:

        {this.DatabaseName}    -  This database will be modified

You are recommended to back up your database before running this script

Script created by BaseDiff from VELTETOR SOLUTIONS s.r.o. at {DateTime.Now.ToString("G")}

*/
");

            // The SET statements come before BEGIN TRANSACTION and are session settings, so they
            // stay in force across the GO batches that follow. XACT_ABORT ON makes a runtime error
            // roll back the open transaction.
            if (this.MetadataOptions.SkipInitialSets == false ) {
                sql.AppendLine(@"SET NUMERIC_ROUNDABORT OFF");
                if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
                {
                    sql.AppendLine(GO);
                }
                sql.AppendLine(@"SET ANSI_PADDING, ANSI_WARNINGS, CONCAT_NULL_YIELDS_NULL, ARITHABORT, QUOTED_IDENTIFIER, ANSI_NULLS ON");
                if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
                {
                    sql.AppendLine(GO);
                }
                sql.AppendLine(@"SET XACT_ABORT ON");
                if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
                {
                    sql.AppendLine(MSSQLMetadataExplorer.GO);
                }
                sql.AppendLine(@"SET TRANSACTION ISOLATION LEVEL SERIALIZABLE");
                if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
                {
                    sql.AppendLine(MSSQLMetadataExplorer.GO);
                }
            }
            // BEGIN TRANSACTION is opened here and committed only by GetEndPartOfUpdateScript, so
            // both parts must be generated with the same SkipTransactionForUpdateScript value.
            if (this.MetadataOptions.SkipTransactionForUpdateScript == false
            ) {
                sql.AppendLine(@"BEGIN TRANSACTION");
                if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
                {
                    sql.AppendLine(MSSQLMetadataExplorer.GO);
                }
            }
            return sql.ToString();
        }
        
        /// <summary>
        /// Text placed after each statement of an update script. If the preceding batch failed, SET
        /// NOEXEC ON makes the server compile but no longer run the rest of the script until the
        /// end part switches it off again. Without a transaction the check is left out and an empty
        /// string is returned.
        /// </summary>
        public override string GetPartAfterEachQueryOfUpdateScript() {
            var sql = new StringBuilder();
            if (this.MetadataOptions.SkipTransactionForUpdateScript == false)
            {
                sql.AppendLine(@"IF @@ERROR <> 0 SET NOEXEC ON");
                if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
                {
                    sql.AppendLine(GO);
                }
            }
            return sql.ToString();
        }

        /// <summary>
        /// Closes the update script with COMMIT and one more error check, then a trailer that
        /// reports the outcome.
        /// </summary>
        public override string GetEndPartOfUpdateScript()
        {
            var sql = new StringBuilder();
            if (this.MetadataOptions.SkipTransactionForUpdateScript == false)
            {
                sql.AppendLine(@"COMMIT TRANSACTION");
                if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
                {
                    sql.AppendLine(GO);
                }
                sql.Append($"{this.GetPartAfterEachQueryOfUpdateScript()}");
                // The trailer relies on NOEXEC. While NOEXEC is ON, SET @Success = 1 is compiled
                // but not run, so @Success stays NULL. SET NOEXEC OFF still takes effect, the test
                // fails, and the ELSE branch rolls back any open transaction and raises an error
                // of severity 16. After a clean run @Success is 1 and only the success message is
                // printed.
                sql.Append(@"DECLARE @Success AS BIT
SET @Success = 1
SET NOEXEC OFF
IF (@Success = 1) PRINT 'The database update succeeded'
ELSE BEGIN
	IF @@TRANCOUNT > 0 ROLLBACK TRANSACTION
	PRINT 'The database update failed'
    RAISERROR ('The database update failed', 16, 1)
END");
                if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
                {
                    sql.AppendLine();
                    sql.AppendLine(GO);
                }
            }

            return sql.ToString();
        }

        /// <summary>
        /// Writes a CREATE TABLE with every column and the primary key inline, then the remaining
        /// constraints, the non-key indexes and the triggers through their own generators. Only the
        /// CREATE TABLE text up to its GO goes to OnUpdateScriptPartCreated as CreateTable; the
        /// other objects are reported by their generators. The returned string holds all of it.
        /// </summary>
        protected override string GenerateCreateScriptSimple(TableMetadata table)
        {
            var sql = new StringBuilder();
            var insertSql = new StringBuilder();

            var tableFullname = this.GetTableFullname(table, true);

            if (this.MetadataOptions.SkipObjectExistenceCheck == false)
            {
                // The existence check guards only the CREATE TABLE statement; the dependent
                // objects carry their own checks.
                sql.AppendLine($"IF OBJECT_ID('{this.GetTableFullname(table, false)}', 'U') IS NULL");
            }
            sql.AppendLine($"CREATE TABLE {tableFullname} (");
            // The first line is indented by four spaces and each later one starts with a comma, so
            // columns and constraints form a leading-comma list.
            var separator = "    ";
            foreach (var column in table.Columns)
            {
                // E.g. a non-nullable int identity column Id gives [Id] int IDENTITY(1,1) NOT
                // NULL. The type is followed by an optional COLLATE, an IDENTITY made from a
                // nextval( default or from the stored identity clause, the nullability and an
                // optional DEFAULT.
                sql.AppendLine($"{separator}{this.BeginQuote}{column.ColumnName}{this.EndQuote} {column.DataType} {(!string.IsNullOrWhiteSpace(column.Collation) ? "COLLATE " + column.Collation + " " : null)}{this.TryGetIdentityFromPgColumnDefault(column.ColumnDefault, 1, 1)}{(!string.IsNullOrWhiteSpace(column.IdentityDefinition) ? column.IdentityDefinition + " " : null)}{(column.IsNullable ? "NULL" : "NOT NULL")}{this.NormalizePgColumnDefault(column.ColumnDefault)}");
                separator = "  , ";
            }
            foreach (var constraint in table.Constraints)
            {
                if (constraint.ConstraintType == CONSTRAINT_TYPE_PRIMARY_KEY)
                {
                    sql.AppendLine($"{separator}CONSTRAINT {this.BeginQuote}{constraint.ConstraintName}{this.EndQuote} {constraint.ConstraintType} ({constraint.GetColumnsString()})");
                    separator = "  , ";
                }
            }
            sql.Append(")");
            if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
            {
                sql.AppendLine();
                sql.Append(MSSQLMetadataExplorer.GO);
            }
            // The copy is taken before the newline and the dependent objects are appended, so the
            // reported part is the table statement alone.
            insertSql.Append(sql.ToString());

            sql.AppendLine();

            if (table.Constraints.Count > 0)
            {
                sql.AppendLine("-- ");
                sql.AppendLine("-- CREATE CONSTRAINTS");
                sql.AppendLine("-- ");
                foreach (var constraint in table.Constraints)
                {
                    if (constraint.ConstraintType != CONSTRAINT_TYPE_PRIMARY_KEY)
                    {
                        // Primary keys are already inline in CREATE TABLE and are skipped here;
                        // GenerateCreateScript returns null for NOT NULL constraints, which leaves
                        // only an empty line.
                        sql.AppendLine(this.GenerateCreateScript(constraint));
                    }
                }
            }

            if (table.Indexes.Count > 0)
            {
                sql.AppendLine("-- ");
                sql.AppendLine("-- CREATE INDEXES");
                sql.AppendLine("-- ");
                foreach (var index in table.Indexes)
                {
                    if (index.IsPrimaryKey == false)
                    {
                        // Indexes behind a primary key are created by the key constraint itself
                        // and are skipped.
                        sql.AppendLine(this.GenerateCreateScript(index));
                    }
                }
            }

            if (table.Triggers.Count > 0)
            {
                sql.AppendLine("-- ");
                sql.AppendLine("-- CREATE TRIGGERS");
                sql.AppendLine("-- ");
                foreach (var trigger in table.Triggers)
                {
                    sql.AppendLine(this.GenerateCreateScript(trigger));
                }
            }

            this.OnUpdateScriptPartCreated(UpdateScriptType.CreateTable, table, insertSql.ToString());

            return sql.ToString();
        }

        /// <summary>
        /// Variant that creates the table with only its primary key columns and its key, then adds
        /// each other column with its own ALTER TABLE ADD, so every column is reported as a
        /// separate CreateColumn part. A table without a primary key falls back to
        /// GenerateCreateScriptSimple, since the CREATE TABLE here would otherwise have no columns.
        /// </summary>
        protected override string GenerateCreateScriptWithColumnScriptsSeparately(TableMetadata table)
        {
            if (!table.Constraints.Any(c => c.ConstraintType == CONSTRAINT_TYPE_PRIMARY_KEY))
            {
                return this.GenerateCreateScriptSimple(table);
            }

            var sql = new StringBuilder();
            var insertSql = new StringBuilder();

            var tableFullname = this.GetTableFullname(table, true);

            if (this.MetadataOptions.SkipObjectExistenceCheck == false)
            {
                sql.AppendLine($"IF OBJECT_ID('{this.GetTableFullname(table, false)}', 'U') IS NULL");
            }
            sql.AppendLine($"CREATE TABLE {tableFullname} (");
            var separator = "    ";
            foreach (var constraint in table.Constraints)
            {
                if (constraint.ConstraintType == CONSTRAINT_TYPE_PRIMARY_KEY)
                {
                    // ColumnNames is split on commas and each name is looked up by exact match
                    // among the table's columns, e.g. Id,Code writes the Id and Code column lines
                    // before the key constraint.
                    var constraintColumnNames = constraint.ColumnNames.Split(',');
                    for (int i = 0; i < constraintColumnNames.Length; i++)
                    {
                        var constraintColumnName = constraintColumnNames[i];
                        var column = table.Columns.FirstOrDefault(c => c.ColumnName == constraintColumnName);
                        sql.AppendLine($"{separator}{this.BeginQuote}{column.ColumnName}{this.EndQuote} {column.DataType} {(!string.IsNullOrWhiteSpace(column.Collation) ? "COLLATE " + column.Collation + " " : null)}{this.TryGetIdentityFromPgColumnDefault(column.ColumnDefault, 1, 1)}{(!string.IsNullOrWhiteSpace(column.IdentityDefinition) ? column.IdentityDefinition + " " : null)}{(column.IsNullable ? "NULL" : "NOT NULL")}{this.NormalizePgColumnDefault(column.ColumnDefault)}");
                        separator = "  , ";
                    }
                    sql.AppendLine($"{separator}CONSTRAINT {this.BeginQuote}{constraint.ConstraintName}{this.EndQuote} {constraint.ConstraintType} ({constraint.GetColumnsString()})");
                    separator = "  , ";
                }
            }
            sql.Append(")");
            if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
            {
                sql.AppendLine();
                sql.Append(MSSQLMetadataExplorer.GO);
            }
            insertSql.Append(sql.ToString());

            sql.AppendLine();

            if (table.Columns.Count > 0)
            {
                sql.AppendLine("-- ");
                sql.AppendLine("-- CREATE COLUMNS");
                sql.AppendLine("-- ");
                foreach (var column in table.Columns)
                {
                    // Key columns were written into CREATE TABLE above, so only the other columns
                    // are added here.
                    if (column.IsPrimaryKey == false)
                    {
                        sql.AppendLine(this.GenerateCreateScript(column));
                    }
                }
            }

            if (table.Constraints.Count > 0)
            {
                sql.AppendLine("-- ");
                sql.AppendLine("-- CREATE CONSTRAINTS");
                sql.AppendLine("-- ");
                foreach (var constraint in table.Constraints)
                {
                    if (constraint.ConstraintType != CONSTRAINT_TYPE_PRIMARY_KEY)
                    {
                        sql.AppendLine(this.GenerateCreateScript(constraint));
                    }
                }
            }

            if (table.Indexes.Count > 0)
            {
                sql.AppendLine("-- ");
                sql.AppendLine("-- CREATE INDEXES");
                sql.AppendLine("-- ");
                foreach (var index in table.Indexes)
                {
                    if (index.IsPrimaryKey == false)
                    {
                        sql.AppendLine(this.GenerateCreateScript(index));
                    }
                }
            }

            if (table.Triggers.Count > 0)
            {
                sql.AppendLine("-- ");
                sql.AppendLine("-- CREATE TRIGGERS");
                sql.AppendLine("-- ");
                foreach (var trigger in table.Triggers)
                {
                    sql.AppendLine(this.GenerateCreateScript(trigger));
                }
            }

            this.OnUpdateScriptPartCreated(UpdateScriptType.CreateTable, table, insertSql.ToString());

            return sql.ToString();
        }

        /// <summary>
        /// Drops the table's triggers, non-key indexes, non-key constraints and non-key columns
        /// through their own generators, each with its own existence check, and then the table
        /// itself. A heading is written only when its group has something to drop. Only the DROP
        /// TABLE text is reported as the DropTable part.
        /// </summary>
        public override string GenerateDropScript(TableMetadata table)
        {
            var sql = new StringBuilder();

            var tableFullname = this.GetTableFullname(table, true);

            if (table.Triggers.Count > 0)
            {
                sql.AppendLine("-- ");
                sql.AppendLine("-- DROP TRIGGERS");
                sql.AppendLine("-- ");
                foreach (var trigger in table.Triggers)
                {
                    sql.AppendLine(this.GenerateDropScript(trigger));
                }
            }

            if (table.Indexes.Any(i => i.IsPrimaryKey == false))
            {
                sql.AppendLine("-- ");
                sql.AppendLine("-- DROP INDEXES");
                sql.AppendLine("-- ");
            }
            foreach (var index in table.Indexes)
            {
                if (index.IsPrimaryKey == false)
                {
                    sql.AppendLine(this.GenerateDropScript(index));
                }
            }

            if (table.Constraints.Any(i => i.ConstraintType != CONSTRAINT_TYPE_PRIMARY_KEY))
            {
                sql.AppendLine("-- ");
                sql.AppendLine("-- DROP CONSTRAINTS");
                sql.AppendLine("-- ");
            }
            foreach (var constraint in table.Constraints)
            {
                if (constraint.ConstraintType != CONSTRAINT_TYPE_PRIMARY_KEY)
                {
                    sql.AppendLine(this.GenerateDropScript(constraint));
                }
            }

            if (table.Columns.Any(i => i.IsPrimaryKey == false))
            {
                sql.AppendLine("-- ");
                sql.AppendLine("-- DROP COLUMNS");
                sql.AppendLine("-- ");
            }
            foreach (var column in table.Columns)
            {
                if (column.IsPrimaryKey == false)
                {
                    sql.AppendLine(this.GenerateDropScript(column));
                }
            }

            var insertSql = new StringBuilder();

            if (this.MetadataOptions.SkipObjectExistenceCheck == false)
            {
                // IS NOT NULL makes the drop a no-op when the table is already gone.
                insertSql.AppendLine($"IF OBJECT_ID('{this.GetTableFullname(table, false)}', 'U') IS NOT NULL");
            }
            insertSql.Append($"DROP TABLE {tableFullname}");

            if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
            {
                insertSql.AppendLine();
                insertSql.Append(MSSQLMetadataExplorer.GO);
            }

            sql.AppendLine("-- ");
            sql.AppendLine("-- DROP TABLE");
            sql.AppendLine("-- ");
            sql.Append(insertSql);

            OnUpdateScriptPartCreated(UpdateScriptType.DropTable, table, insertSql.ToString());

            return sql.ToString();
        }

        /// <summary>
        /// Renames a table with sp_rename. The new name is passed without a schema because
        /// sp_rename keeps the object in its schema. The check requires the old table to exist and
        /// the new name to be free in the same schema.
        /// </summary>
        public override string GenerateRenameScript(TableMetadata table, string newTableName)
        {
            var sql = new StringBuilder();

            var tableFullname = this.GetTableFullname(table, true);
            sql.AppendLine("-- ############################################################################");
            if (this.MetadataOptions.SkipComments == false)
            {
                sql.AppendLine();
                sql.Append(this.GetCommentScript( $"Rename table {tableFullname} to {this.BeginQuote}{table.SchemaName}{this.EndQuote}.{this.BeginQuote}{newTableName}{this.EndQuote}"));
            }
            sql.AppendLine();
            if (this.MetadataOptions.SkipObjectExistenceCheck == false)
            {
                sql.AppendLine($"IF OBJECT_ID('{this.GetTableFullname(table, false)}', 'U') IS NOT NULL AND OBJECT_ID('{table.SchemaName}.{newTableName}', 'U') IS NULL");
                // The two-space indent marks the EXEC as the statement governed by the IF above.
                sql.Append("  ");
            }
            sql.AppendLine($"EXEC sp_rename N'{tableFullname}', N'{newTableName}', N'OBJECT'");
            if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
            {
                sql.AppendLine(MSSQLMetadataExplorer.GO);
            }
            sql.AppendLine();
            sql.Append("-- ############################################################################");

            return sql.ToString();
        }

        /// <summary>
        /// Builds a browse query: TOP maxTopRowCount rows of the table under alias t0, plus one
        /// LEFT JOIN per foreign key with aliases t1, t2 and so on. The joined tables' columns
        /// appear only in commented-out select lines, so the query returns the base table's columns
        /// until someone uncomments them. WITH(NOLOCK) reads without taking shared locks.
        /// </summary>
        public override string SelectQuery(TableMetadata table, int maxTopRowCount = 1000)
        {
            var tableAliasIndex = 0;
            var sql = new StringBuilder();
            var joins = new StringBuilder();
            sql.AppendLine($"SELECT TOP {maxTopRowCount}");
            sql.AppendLine($"  {string.Join("\r\n  , ", table.Columns.Select(i => $"t{tableAliasIndex}.{this.BeginQuote}{i.ColumnName}{this.EndQuote}"))}");
            joins.AppendLine($"FROM {this.GetTableFullname(table, true)} t{tableAliasIndex} WITH(NOLOCK)");
            tableAliasIndex++;
            foreach (var constraint in table.Constraints)
            {
                if (constraint.ConstraintType == CONSTRAINT_TYPE_FOREIGN_KEY)
                {
                    string refColumns = null;
                    // The referenced table is looked up in this explorer's metadata; if it is not
                    // found, the commented line simply lists no columns.
                    var refTable = this.GetTables(constraint.RefTableSchema).FirstOrDefault(i => i.SchemaName == constraint.RefTableSchema && i.TableName == constraint.RefTable);
                    if (refTable != null) {
                        refColumns = string.Join(", ", refTable.Columns.Select(i => $"t{tableAliasIndex}.{this.BeginQuote}{i.ColumnName}{this.EndQuote}"));
                    }
                    sql.AppendLine($"--  , t{tableAliasIndex}.* -- {refColumns}" );
                    joins.AppendLine($"  LEFT JOIN {this.BeginQuote}{constraint.RefTableSchema}{this.EndQuote}.{this.BeginQuote}{constraint.RefTable}{this.EndQuote} t{tableAliasIndex} WITH(NOLOCK) ON t{tableAliasIndex}.{this.BeginQuote}{constraint.RefColumn}{this.EndQuote} = t0.{this.BeginQuote}{constraint.ColumnNames}{this.EndQuote}");
                    // The alias counter grows only for foreign keys, so a table with two foreign
                    // keys joins t1 and t2.
                    tableAliasIndex++;
                }
            }
            sql.AppendLine(joins.ToString());
            return sql.ToString();
        }

        #region Column

        /// <summary>
        /// Adds one column with ALTER TABLE ADD, using the same column clause as CREATE TABLE,
        /// guarded by a sys.columns lookup on the column name and the table.
        /// </summary>
        public override string GenerateCreateScript(ColumnMetadata column)
        {
            var sql = new StringBuilder();

            var tableFullname = this.GetTableFullname(column, true);

            if (this.MetadataOptions.SkipObjectExistenceCheck == false)
            {
                sql.AppendLine($"IF NOT EXISTS (SELECT 1 FROM sys.columns WHERE name = '{column.ColumnName}' AND object_id = OBJECT_ID('{this.GetTableFullname(column, false)}'))");
            }
            sql.Append($"ALTER TABLE {tableFullname} ADD {this.BeginQuote}{column.ColumnName}{this.EndQuote} {column.DataType} {(!string.IsNullOrWhiteSpace(column.Collation) ? "COLLATE " + column.Collation + " " : null)}{this.TryGetIdentityFromPgColumnDefault(column.ColumnDefault, 1, 1)}{(!string.IsNullOrWhiteSpace(column.IdentityDefinition) ? column.IdentityDefinition + " " : null)}{(column.IsNullable ? "NULL" : "NOT NULL")}{this.NormalizePgColumnDefault(column.ColumnDefault)}");
            if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
            {
                sql.AppendLine();
                sql.Append(MSSQLMetadataExplorer.GO);
            }

            this.OnUpdateScriptPartCreated(UpdateScriptType.CreateColumn, column, sql.ToString());

            return sql.ToString();
        }

        /// <summary>
        /// Changes the type, collation and nullability of an existing column; primary key columns
        /// return null and get no script and no event.
        /// </summary>
        public override string GenerateAlterScript(ColumnMetadata column)
        {
            var sql = new StringBuilder();

            var tableFullname = this.GetTableFullname(column, true);

            if (column.IsPrimaryKey)
            {
                return null;
            }

            if (this.MetadataOptions.SkipObjectExistenceCheck == false)
            {
                sql.AppendLine($"IF EXISTS (SELECT 1 FROM sys.columns WHERE name = '{column.ColumnName}' AND object_id = OBJECT_ID('{this.GetTableFullname(column, false)}'))");
            }
            // ALTER COLUMN takes no IDENTITY or DEFAULT clause, so only type, collation and
            // nullability are written.
            sql.Append($"ALTER TABLE {tableFullname} ALTER COLUMN {this.BeginQuote}{column.ColumnName}{this.EndQuote} {column.DataType} {(!string.IsNullOrWhiteSpace(column.Collation) ? "COLLATE " + column.Collation + " " : null)}{(column.IsNullable ? "NULL" : "NOT NULL")}");
            if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
            {
                sql.AppendLine();
                sql.Append(MSSQLMetadataExplorer.GO);
            }

            this.OnUpdateScriptPartCreated(UpdateScriptType.AlterColumn, column, sql.ToString());

            return sql.ToString();
        }

        /// <summary>
        /// Drops one column, guarded by the same sys.columns lookup as the create script.
        /// </summary>
        public override string GenerateDropScript(ColumnMetadata column)
        {
            var sql = new StringBuilder();

            var tableFullname = this.GetTableFullname(column, true);

            if (this.MetadataOptions.SkipObjectExistenceCheck == false)
            {
                sql.AppendLine($"IF EXISTS (SELECT 1 FROM sys.columns WHERE name = '{column.ColumnName}' AND object_id = OBJECT_ID('{this.GetTableFullname(column, false)}'))");
            }
            sql.Append($"ALTER TABLE {tableFullname} DROP COLUMN {this.BeginQuote}{column.ColumnName}{this.EndQuote}");
            if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
            {
                sql.AppendLine();
                sql.Append(MSSQLMetadataExplorer.GO);
            }

            this.OnUpdateScriptPartCreated(UpdateScriptType.DropColumn, column, sql.ToString());

            return sql.ToString();
        }

        /// <summary>
        /// Renames a column with sp_rename and type COLUMN. COL_LENGTH returns NULL for a missing
        /// column, so the check needs the old name present and the new name absent. The new name is
        /// passed bare because it only names the column.
        /// </summary>
        public override string GenerateRenameScript(ColumnMetadata column, string newColumnName)
        {
            var sql = new StringBuilder();

            var tableFullname = this.GetTableFullname(column, true);
            sql.AppendLine("-- ############################################################################");
            if (this.MetadataOptions.SkipComments == false)
            {
                sql.AppendLine();
                sql.Append(this.GetCommentScript($"Rename column {tableFullname}.{this.BeginQuote}{column.ColumnName}{this.EndQuote} to {tableFullname}.{this.BeginQuote}{newColumnName}{this.EndQuote}"));
            }
            sql.AppendLine();
            if (this.MetadataOptions.SkipObjectExistenceCheck == false)
            {
                sql.AppendLine($"IF COL_LENGTH('{this.GetTableFullname(column, false)}', '{column.ColumnName}') IS NOT NULL AND COL_LENGTH('{this.GetTableFullname(column, false)}', '{newColumnName}') IS NULL");
                sql.Append("  ");
            }
            sql.AppendLine($"EXEC sp_rename N'{tableFullname}.{this.BeginQuote}{column.ColumnName}{this.EndQuote}', N'{newColumnName}', N'COLUMN'");
            if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
            {
                sql.AppendLine(MSSQLMetadataExplorer.GO);
            }
            sql.AppendLine();
            sql.Append("-- ############################################################################");

            return sql.ToString();
        }

        /// <summary>
        /// Changes a column's type with the help of a helper column named after the column plus a
        /// fixed suffix. The guard needs the column present and the helper name free. Each step
        /// runs inside EXEC so it is compiled on its own, after the previous step has changed the
        /// table; a single batch would be compiled up front against the old shape.
        /// </summary>
        public override string GenerateColumnChangeDataTypeScript(ColumnMetadata column, string newDataType)
        {
            var sql = new StringBuilder();

            var tableFullname = this.GetTableFullname(column, true);
            var columnTempName = column.ColumnName + "_TEMP_BASEDIFF";
            sql.AppendLine("-- ############################################################################");
            if (this.MetadataOptions.SkipComments == false)
            {
                sql.AppendLine();
                sql.Append(this.GetCommentScript($"Change datatype for column {tableFullname} {column.DataType} to {newDataType}"));
            }
            sql.AppendLine();
            if (this.MetadataOptions.SkipObjectExistenceCheck == false)
            {
                sql.AppendLine($"IF COL_LENGTH('{this.GetTableFullname(column, false)}', '{column.ColumnName}') IS NOT NULL AND COL_LENGTH('{this.GetTableFullname(column, false)}', '{columnTempName}') IS NULL");
            }
            // For a key column, the primary key is dropped and later re-added under the name PK_
            // followed by the table name. Meanwhile the helper column is added with the new type
            // and made NOT NULL, the old column is dropped and the helper is renamed to the old
            // name.
            if (column.IsPrimaryKey)
            {
                sql.Append($@"BEGIN
  EXEC('ALTER TABLE {tableFullname} DROP CONSTRAINT {this.BeginQuote}PK_{column.TableName}{this.EndQuote}')
  EXEC('ALTER TABLE {tableFullname} ADD {this.BeginQuote}{columnTempName}{this.EndQuote} {newDataType} NULL')


  ---- Try fill column {tableFullname}.{this.BeginQuote}{columnTempName}{this.EndQuote} with number sequence
  --EXEC('
  --  WITH cte AS (
  --    SELECT *, ROW_NUMBER() OVER (ORDER BY Id) AS rn
  --    FROM {tableFullname}
  --  )
  --  UPDATE cte SET {this.BeginQuote}{columnTempName}{this.EndQuote} = rn;
  --')  


  ---- Try copy data from temporary column {tableFullname}.{this.BeginQuote}{column.ColumnName}{this.EndQuote} with old datatype to column {tableFullname}.{this.BeginQuote}{columnTempName}{this.EndQuote}
  --EXEC('UPDATE {tableFullname} SET {this.BeginQuote}{columnTempName}{this.EndQuote}={this.BeginQuote}{column.ColumnName}{this.EndQuote}')


  EXEC('ALTER TABLE {tableFullname} ALTER COLUMN {this.BeginQuote}{columnTempName}{this.EndQuote} {newDataType} NOT NULL')
  EXEC('ALTER TABLE {tableFullname} DROP COLUMN {this.BeginQuote}{column.ColumnName}{this.EndQuote}')
  EXEC sp_rename N'{tableFullname}.{this.BeginQuote}{columnTempName}{this.EndQuote}', N'{column.ColumnName}', N'COLUMN'
  EXEC('ALTER TABLE {tableFullname} ADD CONSTRAINT {this.BeginQuote}PK_{column.TableName}{this.EndQuote} PRIMARY KEY ({column.ColumnName})')
END
");
            }
            else
            {
                // For other columns, the old column is renamed to the helper name and a new
                // nullable column with the new type takes the original name.
                sql.Append($@"BEGIN
  EXEC sp_rename N'{tableFullname}.{this.BeginQuote}{column.ColumnName}{this.EndQuote}', N'{columnTempName}', N'COLUMN';

  EXEC('ALTER TABLE {tableFullname} ADD {this.BeginQuote}{column.ColumnName}{this.EndQuote} {newDataType} NULL')
  

  ---- Try fill column {tableFullname}.{this.BeginQuote}{column.ColumnName}{this.EndQuote} with number sequence
  --EXEC('
  --  WITH cte AS (
  --    SELECT *, ROW_NUMBER() OVER (ORDER BY Id) AS rn
  --    FROM {tableFullname}
  --  )
  --  UPDATE cte SET {this.BeginQuote}{column.ColumnName}{this.EndQuote} = rn;
  --')  


  ---- Try copy data from temporary column {tableFullname}.{this.BeginQuote}{columnTempName}{this.EndQuote} with old datatype to column {tableFullname}.{this.BeginQuote}{column.ColumnName}{this.EndQuote}
  --EXEC('UPDATE {tableFullname} SET {this.BeginQuote}{column.ColumnName}{this.EndQuote}={this.BeginQuote}{columnTempName}{this.EndQuote}')


  --EXEC('ALTER TABLE {tableFullname} DROP COLUMN {this.BeginQuote}{columnTempName}{this.EndQuote}')
END
");
            }
            if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
            {
                sql.AppendLine(MSSQLMetadataExplorer.GO);
            }
            sql.AppendLine();
            sql.Append("-- ############################################################################");

            return sql.ToString();
        }

        /// <summary>
        /// Rebuilds a table so that a column becomes an identity key. The opposite explorer's copy
        /// of the table is scripted under a _NEW suffix and the data is copied across. The old
        /// table is then renamed with an _OLD suffix and dropped, and the new one takes the
        /// original name. If the opposite side has no such table, an empty string is returned.
        /// </summary>
        public override string GenerateIdentityToPrimaryKeyColumnScript(ColumnMetadata column, int seed, int increment, bool isCreateNewRowIdentityValueEnabled)
        {
            var sql = new StringBuilder();

            var tableFullname = this.GetTableFullname(column, true);
            // The table metadata comes from the explorer on the other side of the comparison,
            // matched by schema and table name.
            var oldTableMetadata = column.Explorer.OpositeMetadataExplorer.GetTables(column.SchemaName).FirstOrDefault(i => i.TableName == column.TableName);
            if (oldTableMetadata == null)
            {
                return sql.ToString();
            }
            var tableName = oldTableMetadata.TableName;
            // Thirty-two hex characters make the @sql_ and @cols_ variable names unique, so
            // several such scripts can share one batch without clashing declarations.
            var uniqueId = Guid.NewGuid().ToString().Replace("-", "");
            var tableNameOld = "_OLD_BASEDIFF";
            var tableNameNew = "_NEW_BASEDIFF";
            var schemaName = column.SchemaName;
            var tableNameWithoutSuffix = column.TableName;
            sql.AppendLine("-- ############################################################################");
            if (this.MetadataOptions.SkipComments == false)
            {
                sql.AppendLine();
                sql.Append(this.GetCommentScript($"Generate identity to primary key column {tableFullname}.{this.BeginQuote}{column.ColumnName}{this.EndQuote}"));
            }
            sql.AppendLine($@"
DECLARE @sql_{uniqueId} NVARCHAR(MAX);
DECLARE @cols_{uniqueId} NVARCHAR(MAX)

-- ----------------
");
            // Existing constraints get the "_OLD_BASEDIFF" suffix first. Constraint names must be
            // unique within a schema, so the new table can then be created with the original
            // names.
            foreach (var constraint in oldTableMetadata.Constraints)
            {
                if (constraint.ConstraintType == CONSTRAINT_TYPE_PRIMARY_KEY || constraint.ConstraintType == "UNIQUE")
                {
                    sql.AppendLine($@"IF EXISTS (SELECT 1 FROM sys.key_constraints WHERE name = '{constraint.ConstraintName}' AND parent_object_id = OBJECT_ID('{constraint.SchemaName}.{constraint.TableName}'))
EXEC sp_rename '{constraint.SchemaName}.{constraint.TableName}.{constraint.ConstraintName}', '{constraint.ConstraintName}{tableNameOld}'
");
                }
                else
                {
                    // Foreign keys and check constraints: sp_rename receives schema.constraint
                    // here, with object type 'OBJECT'. The key branch above passes
                    // schema.table.constraint instead.
                    sql.AppendLine($@"IF EXISTS (SELECT 1 FROM sys.objects WHERE name = '{constraint.ConstraintName}' AND parent_object_id = OBJECT_ID('{constraint.SchemaName}.{constraint.TableName}'))
EXEC sp_rename '{constraint.SchemaName}.{constraint.ConstraintName}', '{constraint.ConstraintName}{tableNameOld}', 'OBJECT'
");
                }
            }

            sql.AppendLine($@"
-- ----------------

-- Creating new table ''{schemaName}.{tableNameWithoutSuffix}{tableNameNew}''
");
            
            try
            {
                // The metadata objects are renamed in place so the generated CREATE script targets
                // the _NEW table. Every child object gets the same TableName because its scripts
                // use its own table name.
                oldTableMetadata.TableName = oldTableMetadata.TableName + tableNameNew;
                foreach (var item in oldTableMetadata.Columns)
                {
                    item.TableName = oldTableMetadata.TableName;
                }
                foreach (var item in oldTableMetadata.Indexes)
                {
                    item.TableName = oldTableMetadata.TableName;
                }
                foreach (var item in oldTableMetadata.Constraints)
                {
                    item.TableName = oldTableMetadata.TableName;
                }
                foreach (var item in oldTableMetadata.Triggers)
                {
                    item.TableName = oldTableMetadata.TableName;
                }
                // All GO separator lines are split out and joined back with newlines. A GO would
                // end the batch and drop the @sql_/@cols_ variables declared above.
                sql.AppendLine($@"{string.Join(Environment.NewLine, Regex.Split(column.Explorer.GenerateCreateScript(oldTableMetadata), $@"(?m)^{MSSQLMetadataExplorer.GO}\r?$"))}
");
            }
            finally
            {
                // The finally block restores the original names even if script generation throws,
                // so the shared metadata is not left pointing at the _NEW table.
                oldTableMetadata.TableName = tableName;
                foreach (var item in oldTableMetadata.Columns)
                {
                    item.TableName = oldTableMetadata.TableName;
                }
                foreach (var item in oldTableMetadata.Indexes)
                {
                    item.TableName = oldTableMetadata.TableName;
                }
                foreach (var item in oldTableMetadata.Constraints)
                {
                    item.TableName = oldTableMetadata.TableName;
                }
                foreach (var item in oldTableMetadata.Triggers)
                {
                    item.TableName = oldTableMetadata.TableName;
                }
            }

            // Identity clauses written as IDENTITY(1,1) between spaces, which is how the column
            // scripts emit them, are rewritten with the requested values, e.g. seed 1000 and
            // increment 10 give IDENTITY(1000,10). The replacement covers all the text built so
            // far.
            var sqlInsertText = sql.ToString().Replace(" IDENTITY(1,1) ", $" IDENTITY({seed},{increment}) ").TrimEnd();
            sql.Clear();
            sql.AppendLine(sqlInsertText);

            // STRING_AGG collects every column of the new table except the key column, each
            // wrapped by QUOTENAME, e.g. [Name],[Code]. The copy is built as dynamic SQL because
            // that list is known only when the script runs.
            sql.AppendLine($@"
-- ----------------

-- Copy data to new table ''{schemaName}.{tableNameWithoutSuffix} {tableNameNew}''

SELECT @cols_{uniqueId} = STRING_AGG(CAST(QUOTENAME(name) AS NVARCHAR(MAX)), ',')
FROM sys.columns
WHERE object_id = OBJECT_ID('{schemaName}.{tableNameWithoutSuffix}{tableNameNew}')
  AND name <> '{column.ColumnName}'

SET @sql_{uniqueId} = '");

            // When enabled, the key column is copied too under IDENTITY_INSERT, so rows keep their
            // old key values; otherwise it is left out and the new table numbers the rows from the
            // seed.
            if (isCreateNewRowIdentityValueEnabled == true)
            {
                sql.AppendLine($@"
SET IDENTITY_INSERT {schemaName}.{tableNameWithoutSuffix}{tableNameNew} ON

INSERT INTO {schemaName}.{tableNameWithoutSuffix}{tableNameNew} (' + QUOTENAME('{column.ColumnName}') + ',' + @cols_{uniqueId} + ')
SELECT ' + QUOTENAME('{column.ColumnName}') + ',' + @cols_{uniqueId} + '
FROM {schemaName}.{tableNameWithoutSuffix}

SET IDENTITY_INSERT {schemaName}.{tableNameWithoutSuffix}{tableNameNew} OFF");
            }
            else
            {
                sql.AppendLine($@"
INSERT INTO {schemaName}.{tableNameWithoutSuffix}{tableNameNew} (' + @cols_{uniqueId} + ')
SELECT ' + @cols_{uniqueId} + '
FROM {schemaName}.{tableNameWithoutSuffix}");
            }

            // After the copy the two tables swap names. Foreign keys that reference the _OLD table
            // are dropped, because DROP TABLE fails while a foreign key references the table, and
            // then the _OLD table is dropped.
            sql.Append($@"'
EXEC sp_executesql @sql_{uniqueId}

-- ----------------

-- Rename table ''{schemaName}.{tableNameWithoutSuffix}'' to ''{tableNameWithoutSuffix}{tableNameOld}''
SET @sql_{uniqueId} = 'EXEC sp_rename ''{schemaName}.{tableNameWithoutSuffix}'', ''{tableNameWithoutSuffix}{tableNameOld}'''
EXEC sp_executesql @sql_{uniqueId}

-- Rename table ''{schemaName}.{tableNameWithoutSuffix}{tableNameNew}'' to ''{tableNameWithoutSuffix}''
SET @sql_{uniqueId} = 'EXEC sp_rename ''{schemaName}.{tableNameWithoutSuffix}{tableNameNew}'', ''{tableNameWithoutSuffix}'''
EXEC sp_executesql @sql_{uniqueId}

-- ----------------

-- Clean foreign keys for table ''{schemaName}.{tableNameWithoutSuffix}{tableNameOld}''
SET @sql_{uniqueId} = ''

SELECT @sql_{uniqueId} += '
ALTER TABLE ' + QUOTENAME(OBJECT_SCHEMA_NAME(fk.parent_object_id)) + '.' + QUOTENAME(OBJECT_NAME(fk.parent_object_id)) + ' DROP CONSTRAINT ' + QUOTENAME(fk.name) + ';'
FROM sys.foreign_keys fk
WHERE fk.referenced_object_id = OBJECT_ID('{schemaName}.{tableNameWithoutSuffix}{tableNameOld}')

EXEC sp_executesql @sql_{uniqueId}

-- ----------------

-- Drop table ''{schemaName}.{tableNameWithoutSuffix}{tableNameOld}''
SET @sql_{uniqueId} = 'DROP TABLE {schemaName}.{tableNameWithoutSuffix}{tableNameOld}'
EXEC sp_executesql @sql_{uniqueId}
");

            if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
            {
                sql.AppendLine(MSSQLMetadataExplorer.GO);
            }
            sql.AppendLine();
            sql.Append("-- ############################################################################");

            return sql.ToString();
        }

        /// <summary>
        /// Copies one column's values into another table. The column is first created on the
        /// destination under the given name. Destination rows are then updated from source rows
        /// that match on the two integrity columns, and source rows with no match are inserted with
        /// just the integrity value and the copied value.
        /// </summary>
        public override string GenerateCopyScript(ColumnMetadata sourceColumn, ColumnMetadata sourceIntegrityColumn, TableMetadata destinationTable, string destinationColumnName, ColumnMetadata destinationIntegrityColumn)
        {
            // A separate copy of the source column's metadata, so renaming it for the destination
            // leaves the source object unchanged.
            var destinationColumn = new ColumnMetadata(sourceColumn.Explorer, sourceColumn.SchemaName, sourceColumn.TableName, sourceColumn.ColumnName, sourceColumn.DataType, sourceColumn.IsNullable, sourceColumn.ColumnDefault, sourceColumn.Collation, sourceColumn.OrdinalPosition, sourceColumn.IsPrimaryKey, sourceColumn.IsForeignKey, sourceColumn.IdentityDefinition);
            destinationColumn.TableName = destinationTable.TableName;
            destinationColumn.ColumnName = destinationColumnName;

            var sql = new StringBuilder();

            var sourceTableFullname = this.GetTableFullname(sourceColumn, true);
            var destinationTableFullname = this.GetTableFullname(destinationColumn, true);
            var sourceIntegrityTableFullname = this.GetTableFullname(sourceIntegrityColumn, true);
            var destinationIntegrityTableFullname = this.GetTableFullname(destinationIntegrityColumn, true);
            sql.AppendLine("-- ############################################################################");
            if (this.MetadataOptions.SkipComments == false)
            {
                sql.AppendLine();
                sql.Append(this.GetCommentScript($"Copy column from {sourceTableFullname}.{this.BeginQuote}{sourceColumn.ColumnName}{this.EndQuote} to {destinationTableFullname}.{this.BeginQuote}{destinationColumn.ColumnName}{this.EndQuote} joined on {sourceIntegrityTableFullname}.{this.BeginQuote}{sourceIntegrityColumn.ColumnName}{this.EndQuote}={destinationIntegrityTableFullname}.{this.BeginQuote}{destinationIntegrityColumn.ColumnName}{this.EndQuote}"));
            }
            sql.AppendLine();

            // This also reports a CreateColumn part for the new column.
            sql.AppendLine(this.GenerateCreateScript(destinationColumn));

            // When the source integrity column is a key, IDENTITY_INSERT is switched on so the
            // INSERT below may write explicit key values. The setting belongs to the session, so
            // it spans the GO batches until it is switched off below.
            if (sourceIntegrityColumn.IsPrimaryKey)
            {
                sql.AppendLine($"SET IDENTITY_INSERT {destinationTableFullname} ON");
                if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
                {
                    sql.AppendLine(MSSQLMetadataExplorer.GO);
                }
            }

            if (this.MetadataOptions.SkipObjectExistenceCheck == false)
            {
                sql.AppendLine();
                sql.AppendLine($@"IF EXISTS (SELECT 1 FROM sys.columns WHERE name = '{sourceColumn.ColumnName}' AND object_id = OBJECT_ID('{sourceColumn.SchemaName}.{sourceColumn.TableName}'))
BEGIN");
                sql.Append("  ");
            }

            // A and B stand for the destination and the source; the UPDATE fills rows present on
            // both sides.
            sql.Append($@"UPDATE {destinationTableFullname} SET {this.BeginQuote}{destinationColumnName}{this.EndQuote} = B.{this.BeginQuote}{sourceColumn.ColumnName}{this.EndQuote}
    FROM {destinationTableFullname} A
      INNER JOIN {sourceTableFullname} B ON A.{this.BeginQuote}{destinationIntegrityColumn.ColumnName}{this.EndQuote} = B.{this.BeginQuote}{sourceIntegrityColumn.ColumnName}{this.EndQuote}
");
            // NOT EXISTS limits the INSERT to source rows whose integrity value is missing in the
            // destination, so after both statements every source row has a matching destination
            // row.
            sql.Append($@"INSERT INTO {destinationTableFullname} ({this.BeginQuote}{destinationIntegrityColumn.ColumnName}{this.EndQuote}, {this.BeginQuote}{destinationColumnName}{this.EndQuote})
    SELECT {this.BeginQuote}{sourceIntegrityColumn.ColumnName}{this.EndQuote}, {this.BeginQuote}{sourceColumn.ColumnName}{this.EndQuote}
      FROM {sourceTableFullname} b
      WHERE NOT EXISTS(SELECT 1 FROM {destinationTableFullname} a WHERE a.{this.BeginQuote}{destinationIntegrityColumn.ColumnName}{this.EndQuote}=b.{this.BeginQuote}{sourceIntegrityColumn.ColumnName}{this.EndQuote})
");

            if (this.MetadataOptions.SkipObjectExistenceCheck == false)
            {
                sql.AppendLine("END");
            }
            if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
            {
                sql.AppendLine(MSSQLMetadataExplorer.GO);
            }

            if (sourceIntegrityColumn.IsPrimaryKey)
            {

                sql.AppendLine();
                sql.AppendLine($"SET IDENTITY_INSERT {destinationTableFullname} OFF");
                if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
                {
                    sql.AppendLine(MSSQLMetadataExplorer.GO);
                }
            }

            sql.AppendLine();
            sql.Append("-- ############################################################################");

            return sql.ToString();
        }

        #endregion

        #region Constraint

        /// <summary>
        /// Writes ALTER TABLE ADD CONSTRAINT for foreign key, check and unique constraints.
        /// CheckStatus is placed right after the table name, e.g. ALTER TABLE t WITH CHECK ADD
        /// CONSTRAINT [FK_A] FOREIGN KEY (...) REFERENCES [dbo].[B]([Id]) NOT FOR REPLICATION. NOT
        /// NULL and primary key constraints return null and report nothing, as the column clause
        /// and CREATE TABLE already carry them.
        /// </summary>
        public override string GenerateCreateScript(ConstraintMetadata constraint)
        {
            var sql = new StringBuilder();

            var tableFullname = this.GetTableFullname(constraint, true);
            var notForReplication = constraint.IsNotForReplication ? " NOT FOR REPLICATION" : null;
            if (this.MetadataOptions.SkipObjectExistenceCheck == false)
            {
                // The type list covers check, foreign key, primary key, unique and default
                // constraints, so a name already used by any of these on the table suppresses the
                // create.
                sql.AppendLine($"IF NOT EXISTS (SELECT 1 FROM sys.objects WHERE name = '{constraint.ConstraintName}' AND type IN ('C', 'F', 'PK', 'UQ', 'D') AND parent_object_id = OBJECT_ID('{this.GetTableFullname(constraint, false)}'))");
            }
            if (constraint.ConstraintType == CONSTRAINT_TYPE_FOREIGN_KEY)
            {
                sql.Append($"ALTER TABLE {tableFullname} {constraint.CheckStatus} ADD CONSTRAINT {this.BeginQuote}{constraint.ConstraintName}{this.EndQuote} {constraint.ConstraintType} ({constraint.GetColumnsString()}) REFERENCES {(this.MetadataOptions.SkipSchemaName ? null : this.BeginQuote + constraint.RefTableSchema + this.EndQuote + ".")}{this.BeginQuote}{constraint.RefTable}{this.EndQuote}({this.BeginQuote}{constraint.RefColumn}{this.EndQuote}){notForReplication}");
            }
            else if (constraint.ConstraintType == CONSTRAINT_TYPE_CHECK)
            {
                sql.Append($"ALTER TABLE {tableFullname} {constraint.CheckStatus} ADD CONSTRAINT {this.BeginQuote}{constraint.ConstraintName}{this.EndQuote} {constraint.ConstraintType} ({this.NormalizePgColumnCheckExpression(constraint.CheckCondition)})");
            }
            else if (constraint.ConstraintType == "NOT NULL")
            {
                return null;
            }
            else if (constraint.ConstraintType == CONSTRAINT_TYPE_PRIMARY_KEY)
            {
                return null;
            }
            else
            {
                // Of the types GetAllConstraints reads, only UNIQUE reaches this branch; it uses
                // the column list alone.
                sql.Append($"ALTER TABLE {tableFullname} {constraint.CheckStatus} ADD CONSTRAINT {this.BeginQuote}{constraint.ConstraintName}{this.EndQuote} {constraint.ConstraintType} ({constraint.GetColumnsString()})");
            }
            if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
            {
                sql.AppendLine();
                sql.Append(MSSQLMetadataExplorer.GO);
            }

            this.OnUpdateScriptPartCreated(UpdateScriptType.CreateConstraint, constraint, sql.ToString());

            return sql.ToString();
        }

        /// <summary>
        /// Drops a non-key constraint; primary keys return null and report nothing, so they stay
        /// with their table.
        /// </summary>
        public override string GenerateDropScript(ConstraintMetadata constraint)
        {
            var sql = new StringBuilder();

            var tableFullname = this.GetTableFullname(constraint, true);

            if (constraint.ConstraintType == CONSTRAINT_TYPE_PRIMARY_KEY)
            {
                return null;
            }

            if (this.MetadataOptions.SkipObjectExistenceCheck == false)
            {
                sql.AppendLine($"IF EXISTS (SELECT 1 FROM sys.objects WHERE name = '{constraint.ConstraintName}' AND type IN ('C', 'F', 'PK', 'UQ', 'D') AND parent_object_id = OBJECT_ID('{this.GetTableFullname(constraint, false)}'))");
            }
            sql.Append($"ALTER TABLE {tableFullname} DROP CONSTRAINT {this.BeginQuote}{constraint.ConstraintName}{this.EndQuote}");
            if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
            {
                sql.AppendLine();
                sql.Append(MSSQLMetadataExplorer.GO);
            }

            this.OnUpdateScriptPartCreated(UpdateScriptType.DropConstraint, constraint, sql.ToString());

            return sql.ToString();
        }

        public override string GenerateRenameScript(ConstraintMetadata constraint, string newConstraintName)
        {
            var sql = new StringBuilder();

            var tableFullname = this.GetTableFullname(constraint, true);
            sql.AppendLine("-- ############################################################################");
            if (this.MetadataOptions.SkipComments == false)
            {
                sql.AppendLine();
                sql.Append(this.GetCommentScript($"Rename constraint {tableFullname}.{this.BeginQuote}{constraint.ConstraintName}{this.EndQuote} to {tableFullname}.{this.BeginQuote}{newConstraintName}{this.EndQuote}"));
            }
            sql.AppendLine();
            if (this.MetadataOptions.SkipObjectExistenceCheck == false)
            {
                sql.AppendLine($"IF EXISTS (SELECT 1 FROM sys.objects WHERE name = '{constraint.ConstraintName}' AND parent_object_id = OBJECT_ID('{this.GetTableFullname(constraint, false)}') AND type IN ('C', 'F', 'PK', 'UQ', 'D')) AND NOT EXISTS (SELECT 1 FROM sys.objects WHERE name = '{newConstraintName}' AND parent_object_id = OBJECT_ID('{this.GetTableFullname(constraint, false)}') AND type IN ('C', 'F', 'PK', 'UQ', 'D'))");
                sql.Append("  ");
            }
            // sp_rename receives schema.constraint with type 'OBJECT' and the new name without a schema.
            sql.AppendLine($"EXEC sp_rename '{constraint.SchemaName}.{constraint.ConstraintName}', '{newConstraintName}', 'OBJECT'");
            if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
            {
                sql.AppendLine(MSSQLMetadataExplorer.GO);
            }
            sql.AppendLine();
            sql.Append("-- ############################################################################");

            return sql.ToString();
        }

        #endregion

        #region Index

        /// <summary>
        /// Creates a non-key index, e.g. CREATE UNIQUE NONCLUSTERED INDEX [IX_A] on the table and
        /// its columns. Indexes that back a primary key give an empty string and no event, since
        /// the key constraint creates them.
        /// </summary>
        public override string GenerateCreateScript(IndexMetadata index)
        {
            var sql = new StringBuilder();

            var tableFullname = this.GetTableFullname(index, true);

            if (index.IsPrimaryKey == false)
            {
                if (this.MetadataOptions.SkipObjectExistenceCheck == false)
                {
                    sql.AppendLine($"IF NOT EXISTS (SELECT 1 FROM sys.indexes WHERE name = '{index.IndexName}' AND object_id = OBJECT_ID('{this.GetTableFullname(index, false)}'))");
                }
                sql.Append($"CREATE{CONSTRAINT_TYPE_UNIQUE(index)} {index.IndexType} INDEX {this.BeginQuote}{index.IndexName}{this.EndQuote} ON {tableFullname}({index.GetColumnsString()})");
                if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
                {
                    sql.AppendLine();
                    sql.Append(MSSQLMetadataExplorer.GO);
                }

                this.OnUpdateScriptPartCreated(UpdateScriptType.CreateIndex, index, sql.ToString());
            }

            return sql.ToString();
        }

        /// <summary>
        /// Same rule as the create script: key indexes yield an empty string.
        /// </summary>
        public override string GenerateDropScript(IndexMetadata index)
        {
            var sql = new StringBuilder();

            var tableFullname = this.GetTableFullname(index, true);

            if (index.IsPrimaryKey == false)
            {
                if (this.MetadataOptions.SkipObjectExistenceCheck == false)
                {
                    sql.AppendLine($"IF EXISTS (SELECT 1 FROM sys.indexes WHERE name = '{index.IndexName}' AND object_id = OBJECT_ID('{this.GetTableFullname(index, false)}'))");
                }
                sql.Append($"DROP INDEX {this.BeginQuote}{index.IndexName}{this.EndQuote} ON {tableFullname}");
                if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
                {
                    sql.AppendLine();
                    sql.Append(MSSQLMetadataExplorer.GO);
                }

                this.OnUpdateScriptPartCreated(UpdateScriptType.DropIndex, index, sql.ToString());
            }

            return sql.ToString();
        }

        #endregion

        #region Trigger

        /// <summary>
        /// Recreates a trigger from its stored CREATE TRIGGER text. With SkipSchemaName, the
        /// existence check looks the trigger up by its bare name, which OBJECT_ID resolves in the
        /// default schema of the user running the script.
        /// </summary>
        public override string GenerateCreateScript(TriggerMetadata trigger)
        {
            var sql = new StringBuilder();

            if (this.MetadataOptions.SkipObjectExistenceCheck == false)
            {
                if (this.MetadataOptions.SkipSchemaName)
                {
                    sql.AppendLine($"IF OBJECT_ID('{trigger.TriggerName}', 'TR') IS NULL");
                }
                else
                {
                    sql.AppendLine($"IF OBJECT_ID('{trigger.SchemaName}.{trigger.TriggerName}', 'TR') IS NULL");
                }
            }
            sql.Append(this.GetStoredDefinitionScript(trigger.Definition));
            if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
            {
                sql.AppendLine();
                sql.Append(MSSQLMetadataExplorer.GO);
            }

            this.OnUpdateScriptPartCreated(UpdateScriptType.CreateTrigger, trigger, sql.ToString());

            return sql.ToString();
        }
        
        /// <summary>
        /// DROP TRIGGER takes the trigger's own schema-qualified name, not the table's.
        /// </summary>
        public override string GenerateDropScript(TriggerMetadata trigger)
        {
            var sql = new StringBuilder();

            if (this.MetadataOptions.SkipObjectExistenceCheck == false)
            {
                if (this.MetadataOptions.SkipSchemaName)
                {
                    sql.AppendLine($"IF OBJECT_ID('{trigger.TriggerName}', 'TR') IS NOT NULL");
                }
                else
                {
                    sql.AppendLine($"IF OBJECT_ID('{trigger.SchemaName}.{trigger.TriggerName}', 'TR') IS NOT NULL");
                }
            }
            if (this.MetadataOptions.SkipSchemaName)
            {
                sql.Append($"DROP TRIGGER {this.BeginQuote}{trigger.TriggerName}{this.EndQuote}");
            }
            else
            {
                sql.Append($"DROP TRIGGER {this.BeginQuote}{trigger.SchemaName}{this.EndQuote}.{this.BeginQuote}{trigger.TriggerName}{this.EndQuote}");
            }
            if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
            {
                sql.AppendLine();
                sql.Append(MSSQLMetadataExplorer.GO);
            }

            this.OnUpdateScriptPartCreated(UpdateScriptType.DropTrigger, trigger, sql.ToString());

            return sql.ToString();
        }

        #endregion

        #region Function

        /// <summary>
        /// Recreates a function from its stored text. FunctionType, such as FN, IF or TF, is passed
        /// to OBJECT_ID so the check matches only that kind of object.
        /// </summary>
        public override string GenerateCreateScript(FunctionMetadata function)
        {
            var sql = new StringBuilder();

            if (this.MetadataOptions.SkipObjectExistenceCheck == false)
            {
                sql.AppendLine($"IF OBJECT_ID('{this.GetTableFullname(function, false)}', '{function.FunctionType}') IS NULL");
            }
            sql.Append(this.GetStoredDefinitionScript(function.Definition));
            if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
            {
                sql.AppendLine();
                sql.Append(MSSQLMetadataExplorer.GO);
            }

            this.OnUpdateScriptPartCreated(UpdateScriptType.CreateFunction, function, sql.ToString());

            return sql.ToString();
        }

        /// <summary>
        /// Drops a function, guarded by the same typed OBJECT_ID lookup as the create script.
        /// </summary>
        public override string GenerateDropScript(FunctionMetadata function)
        {
            var sql = new StringBuilder();

            var tableFullname = this.GetTableFullname(function, true);

            if (this.MetadataOptions.SkipObjectExistenceCheck == false)
            {
                sql.AppendLine($"IF OBJECT_ID('{this.GetTableFullname(function, false)}', '{function.FunctionType}') IS NOT NULL");
            }
            sql.Append($"DROP FUNCTION {tableFullname}");
            if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
            {
                sql.AppendLine();
                sql.Append(MSSQLMetadataExplorer.GO);
            }

            this.OnUpdateScriptPartCreated(UpdateScriptType.DropFunction, function, sql.ToString());

            return sql.ToString();
        }

        /// <summary>
        /// Builds a trial call with the parameter list text in the argument position. Scalar
        /// functions (FN) are selected as a value, and inline and multi-statement table-valued ones
        /// (IF, TF) are selected from with SELECT *. Any other code throws NotSupportedException.
        /// </summary>
        public override string SelectQuery(FunctionMetadata function)
        {
            switch (function.FunctionType)
            {
                case "FN":
                    return $"SELECT {this.GetTableFullname(function, true)}({function.ArgumentTypes})\r\n";
                case "IF":
                    return $"SELECT *\r\nFROM {this.GetTableFullname(function, true)}({function.ArgumentTypes})\r\n";
                case "TF":
                    return $"SELECT *\r\nFROM {this.GetTableFullname(function, true)}({function.ArgumentTypes})\r\n";
                default:
                    throw new NotSupportedException(function.FunctionType);
            }
        }

        #endregion

        #region StoredProcedure

        public override string GenerateCreateScript(StoredProcedureMetadata storedProcedure)
        {
            var sql = new StringBuilder();

            if (this.MetadataOptions.SkipObjectExistenceCheck == false)
            {
                sql.AppendLine($"IF OBJECT_ID('{this.GetTableFullname(storedProcedure, false)}', 'P') IS NULL");
            }
            sql.Append(this.GetStoredDefinitionScript(storedProcedure.Definition));
            if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
            {
                sql.AppendLine();
                sql.Append(MSSQLMetadataExplorer.GO);
            }

            this.OnUpdateScriptPartCreated(UpdateScriptType.CreateStoredProcedure, storedProcedure, sql.ToString());

            return sql.ToString();
        }

        public override string GenerateDropScript(StoredProcedureMetadata storedProcedure)
        {
            var sql = new StringBuilder();

            var tableFullname = this.GetTableFullname(storedProcedure, true);

            if (this.MetadataOptions.SkipObjectExistenceCheck == false)
            {
                sql.AppendLine($"IF OBJECT_ID('{this.GetTableFullname(storedProcedure, false)}', 'P') IS NOT NULL");
            }
            sql.Append($"DROP PROCEDURE {tableFullname}");
            if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
            {
                sql.AppendLine();
                sql.Append(MSSQLMetadataExplorer.GO);
            }

            this.OnUpdateScriptPartCreated(UpdateScriptType.DropStoredProcedure, storedProcedure, sql.ToString());

            return sql.ToString();
        }

        public override string SelectQuery(StoredProcedureMetadata storedProcedure)
        {
            // Builds an EXEC line with the parameter list text in parentheses after the procedure
            // name.
            return $"EXEC {this.GetTableFullname(storedProcedure, true)}({storedProcedure.ArgumentTypes})\r\n";
        }

        #endregion

        #region View

        /// <summary>
        /// Writes the stored CREATE VIEW text as it is, with no existence check.
        /// </summary>
        public override string GenerateCreateScript(ViewMetadata view)
        {
            var sql = new StringBuilder();

            sql.Append($"{view.Definition}");
            if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
            {
                sql.AppendLine();
                sql.Append(MSSQLMetadataExplorer.GO);
            }

            this.OnUpdateScriptPartCreated(UpdateScriptType.CreateView, view, sql.ToString());

            return sql.ToString();
        }

        /// <summary>
        /// Drops a view, guarded by OBJECT_ID with type V.
        /// </summary>
        public override string GenerateDropScript(ViewMetadata view)
        {
            var sql = new StringBuilder();

            var tableFullname = this.GetTableFullname(view, true);

            if (this.MetadataOptions.SkipObjectExistenceCheck == false)
            {
                sql.AppendLine($"IF OBJECT_ID('{this.GetTableFullname(view, false)}', 'V') IS NOT NULL");
            }
            sql.Append($"DROP VIEW {tableFullname}");
            if (this.MetadataOptions.Skip_MSSQL_GoBatchSeparator == false)
            {
                sql.AppendLine();
                sql.Append(MSSQLMetadataExplorer.GO);
            }

            this.OnUpdateScriptPartCreated(UpdateScriptType.DropView, view, sql.ToString());

            return sql.ToString();
        }

        #endregion

        /// <summary>
        /// Turns the results of SELECT queries run against this database into INSERT statements.
        /// Each query split out by SplitSql needs a table name that
        /// TryExtractTableNameFromSelectQuery can read from it, and it is skipped when that fails
        /// or when it returns no rows. Rows become INSERTs with literal values from
        /// FormatInsertSqlLiteral, optionally guarded by IF NOT EXISTS on the configured columns.
        /// Blank input returns null.
        /// </summary>
        public override string GenerateInsertQueriesFromSelectQueryInSourceDatabase(string selectQueries, string skipInsertIfExistsColumns = null)
        {
            if (string.IsNullOrWhiteSpace(selectQueries))
            {
                return null;
            }
            var sql = new StringBuilder();
            sql.AppendLine("-- ############################################################################");
            if (this.MetadataOptions.SkipComments == false)
            {
                sql.AppendLine();
                sql.Append(this.GetCommentScript($"Import data for queries\r\n{selectQueries}\r\n"));
            }
            var queries = BaseMetadataExplorer.SplitSql(selectQueries);
            foreach (var query in queries)
            {
                var tableFullname = BaseMetadataExplorer.TryExtractTableNameFromSelectQuery(query, this.BeginQuote, this.EndQuote);
                if (string.IsNullOrWhiteSpace(tableFullname))
                {
                    continue;
                }
                var dataTable = this.ExecuteQuery(query);
                if (dataTable.Columns.Count == 0 || dataTable.Rows.Count == 0)
                {
                    continue;
                }
                // The column list comes from the result columns, so the SELECT aliases must match
                // the target table's column names.
                var columnNames = dataTable.Columns.Cast<DataColumn>().Select(c => $"{this.BeginQuote}{c.ColumnName}{this.EndQuote}").ToList();
                var columnsString = string.Join(", ", columnNames);
                // Resolved once per query, before any row is written, so an unknown column name
                // fails early.
                var existenceCheckColumns = ResolveExistenceCheckColumns(dataTable, skipInsertIfExistsColumns);
                sql.AppendLine();
                sql.AppendLine($"-- {tableFullname}");
                // IDENTITY_INSERT is switched only for a table with an identity column.
                var setIdentityInsert = $"IF OBJECTPROPERTY(OBJECT_ID('{tableFullname}'), 'TableHasIdentity') = 1 SET IDENTITY_INSERT {tableFullname}";
                try
                {
                    // The ON line comes before the table's rows and the OFF line after them, so
                    // explicit identity values can be inserted.
                    sql.AppendLine($"{setIdentityInsert} ON");
                    foreach (DataRow row in dataTable.Rows)
                    {
                        var valuesList = dataTable.Columns.Cast<DataColumn>().Select(c => FormatInsertSqlLiteral(row[c])).ToList();
                        var valuesString = string.Join(", ", valuesList);
                        if (existenceCheckColumns.Length > 0)
                        {
                            // E.g. with Id configured and a row whose Id is 7, this writes IF NOT
                            // EXISTS (SELECT 1 FROM t WHERE [Id] = 7) followed by the indented
                            // INSERT, so a rerun skips rows that are already present.
                            var whereClause = this.BuildInsertExistenceWhereClause(existenceCheckColumns, row);
                            sql.AppendLine($"IF NOT EXISTS (SELECT 1 FROM {tableFullname} WHERE {whereClause})");
                            sql.AppendLine($"    INSERT INTO {tableFullname} ({columnsString}) VALUES ({valuesString});");
                        }
                        else
                        {
                            sql.AppendLine($"INSERT INTO {tableFullname} ({columnsString}) VALUES ({valuesString});");
                        }
                    }
                }
                finally
                {
                    sql.AppendLine($"{setIdentityInsert} OFF");
                }
            }
            sql.AppendLine();
            sql.Append("-- ############################################################################");
            // Trailing whitespace and line breaks are trimmed from the result.
            return sql.Length == 0 ? null : sql.ToString().TrimEnd();
        }
    }
}
