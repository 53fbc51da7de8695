/*
 * Reads schema metadata from an Oracle database and writes Oracle DDL scripts that create, alter,
 * rename, drop, copy or query the objects it describes. Each GetAll reader opens its own
 * connection, runs one data-dictionary query, can leave out built-in accounts, and maps rows to
 * model objects that refer back to this explorer; index and constraint rows are grouped by name.
 * MetadataOptions shape what the generators write, and they often wrap a statement in a PL/SQL
 * block that runs it through EXECUTE IMMEDIATE and ignores chosen SQLCODE values. Most generators
 * report their text through OnUpdateScriptPartCreated.
 */
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using System.Data;
using System.Text;

namespace VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers;

/// <summary>
/// Oracle version of the base explorer. It overrides the abstract readers, quoting, the
/// update-script framing and the per-object script generators. Every reader and generator reads
/// MetadataOptions when it is called, so a change to the options affects the next call.
/// </summary>
internal class OracleMetadataExplorer : BaseMetadataExplorer,IMetadataExplorer
{
    /// <summary>
    /// Written between the object name and the word CONSTRAINTS in DROP TABLE and DROP COLUMN
    /// statements, which gives the form "CASCADE CONSTRAINTS".
    /// </summary>
    const string DROP_CASCADE = "CASCADE";
    /// <summary>
    /// These texts must match what the CASE in the GetAllConstraints query returns for types 'P'
    /// and 'R'. Every ConstraintType comparison in this class depends on that match, so changing
    /// one side alone breaks the PK and FK handling.
    /// </summary>
    const string CONSTRAINT_TYPE_PRIMARY_KEY= "PRIMARY KEY";
    const string CONSTRAINT_TYPE_FOREIGN_KEY = "FOREIGN KEY";
    /// <summary>
    /// Matches the text the constraint query returns for type 'C'.
    /// GenerateCreateScript(ConstraintMetadata) uses it to choose the CHECK form, which writes
    /// CheckCondition in place of the column list.
    /// </summary>
    const string CONSTRAINT_TYPE_CHECK = "CHECK";
    /// <summary>
    /// Takes a ready connection string and passes it to the base class unchanged, so the pooling
    /// and timeout settings built by GetConnectionString are not applied on this path.
    /// </summary>
    public OracleMetadataExplorer(string connectionString, IMetadataOptions metadataOptions):base(connectionString, metadataOptions)
    {
    }
    /// <summary>
    /// Takes a connection description. The base class receives it, and GetConnectionString below
    /// shows how such a description becomes an Oracle connection string.
    /// </summary>
    public OracleMetadataExplorer(IDatabaseConnection databaseConnection, IMetadataOptions metadataOptions) : base(databaseConnection, metadataOptions)
    {
    }
    /// <summary>
    /// Builds the connection string from login, password, host, port and database name. The timeout
    /// comes from the base default, rounded to whole seconds because the builder property is an
    /// int; for example 15.6 seconds becomes 16. Pooling is switched on, so connections closed by
    /// the readers go back to the pool instead of closing the session.
    /// </summary>
    protected override string GetConnectionString(IDatabaseConnection databaseConnection)
    {
        Oracle.ManagedDataAccess.Client.OracleConnectionStringBuilder sb = new Oracle.ManagedDataAccess.Client.OracleConnectionStringBuilder
        {
            UserID = databaseConnection.Login,
            Password = databaseConnection.Password,
            ConnectionTimeout = (int)Math.Round(DEFAULT_CONNECTION_TIMEOUT.TotalSeconds,0), // https://docs.oracle.com/cd/E86888_01/doc-veu-SA/c1983/toc.htm
            Pooling = true
        };

        // UseSid chooses between two data-source forms. The true branch writes a full TNS connect
        // descriptor whose CONNECT_DATA names a SID. Otherwise an easy-connect string of the form
        // ServerName:Port/DatabaseName is used, where the last part is taken as a service name.
        if (databaseConnection.UseSid)
        {
            sb.DataSource= $"(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST={databaseConnection.ServerName})(PORT={databaseConnection.Port}))(CONNECT_DATA=(SID={databaseConnection.DatabaseName})))";
        }
        else
        {
            sb.DataSource= $"{databaseConnection.ServerName}:{databaseConnection.Port}/{databaseConnection.DatabaseName}";
        }
        return sb.ConnectionString;
    }

    /// <summary>
    /// Parses ConnectionString again and returns its Data Source. The result is the whole
    /// descriptor or the easy-connect text built above, not a bare database name, and that text is
    /// what the update-script header shows as DatabaseName.
    /// </summary>
    protected override string GetDatabaseName()
    {
        var sb = new Oracle.ManagedDataAccess.Client.OracleConnectionStringBuilder(ConnectionString);
        return sb.DataSource;
    }

    /// <summary>
    /// Lists every account in all_users as a schema, whether or not it owns objects. The connection
    /// is disposed before the read-only wrapper is returned, so callers get a finished list and no
    /// open reader.
    /// </summary>
    protected override IEnumerable<SchemaMetadata> GetAllSchemas()
    {
        List<SchemaMetadata> schemas = new List<SchemaMetadata>();
        using (Oracle.ManagedDataAccess.Client.OracleConnection connection = CreateOpenedOracleConnection())
        {
            string optionalSchemaFilter = null;
            // The filter is written after "WHERE 1=1" so it can start with AND. When the option is
            // off the variable stays null, and interpolating null inserts nothing, which leaves
            // the query unfiltered.
            if (MetadataOptions.IgnoreSchema_Oracle_Systems)
            {
                optionalSchemaFilter = """
                                        AND username NOT IN (
                                            'SYS','SYSTEM','OUTLN','XDB','WMSYS','ORDDATA','ORDSYS','CTXSYS','MDSYS','OLAPSYS','LBACSYS',
                                            'DVSYS','DVF','DBSNMP','GSMADMIN_INTERNAL','GSMCATUSER','GSMUSER','AUDSYS','OJVMSYS',
                                            'REMOTE_SCHEDULER_AGENT','DIP','FLOWS_FILES','ANONYMOUS','APPQOSSYS','SI_INFORMTN_SCHEMA',
                                            'MDDATA','ORDPLUGINS','ORACLE_OCM','XS$NULL','MGMT_VIEW','SYSMAN','AUDIT_VIEWER',
                                            'SYSBACKUP','SYSDG','SYSKM','SYSRAC','DBSFWUSER','SYS$UMF','DGPDB_INT','GGSYS','OPS$ORACLE',
                                            'PDBADMIN')
                """;
            }
            using (var command = new Oracle.ManagedDataAccess.Client.OracleCommand($@"
SELECT username AS schema_name
FROM all_users
WHERE 1=1
    {optionalSchemaFilter}
    --AND username = SYS_CONTEXT('USERENV','CURRENT_SCHEMA')
", connection))
            {
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    string? schemaName = reader.GetString(0);
                    schemas.Add(new SchemaMetadata(this, schemaName));
                }
            }
        }
        // AsReadOnly wraps the list, so callers cannot add or remove schemas through the returned
        // sequence.
        return schemas.AsReadOnly();
    }
    /// <summary>
    /// Returns one TableMetadata for each owner and table pair visible in all_tables. The filter
    /// uses the same account list as GetAllSchemas, applied to the owner column.
    /// </summary>
    protected override IEnumerable<TableMetadata> GetAllTables()
    {
        List<TableMetadata> tables = new List<TableMetadata>();
        using (Oracle.ManagedDataAccess.Client.OracleConnection connection = CreateOpenedOracleConnection())
        {
            string optionalSchemaFilter = null;
            if (MetadataOptions.IgnoreSchema_Oracle_Systems)
            {
                optionalSchemaFilter = """
                                        AND owner NOT IN (
                                            'SYS','SYSTEM','OUTLN','XDB','WMSYS','ORDDATA','ORDSYS','CTXSYS','MDSYS','OLAPSYS','LBACSYS',
                                            'DVSYS','DVF','DBSNMP','GSMADMIN_INTERNAL','GSMCATUSER','GSMUSER','AUDSYS','OJVMSYS',
                                            'REMOTE_SCHEDULER_AGENT','DIP','FLOWS_FILES','ANONYMOUS','APPQOSSYS','SI_INFORMTN_SCHEMA',
                                            'MDDATA','ORDPLUGINS','ORACLE_OCM','XS$NULL','MGMT_VIEW','SYSMAN','AUDIT_VIEWER',
                                            'SYSBACKUP','SYSDG','SYSKM','SYSRAC','DBSFWUSER','SYS$UMF','DGPDB_INT','GGSYS','OPS$ORACLE',
                                            'PDBADMIN')
                """;
            }
            using (var command = new Oracle.ManagedDataAccess.Client.OracleCommand($@"
SELECT
    owner AS table_schema,
    table_name
FROM
    all_tables
WHERE 1=1
    {optionalSchemaFilter}
    --AND owner = SYS_CONTEXT('USERENV','CURRENT_SCHEMA')
", connection))
            {
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    string? schemaName = reader.GetString(0);
                    string? tableName = reader.GetString(1);
                    tables.Add(new TableMetadata(this, schemaName, tableName));
                }
            }
        }
        return tables.AsReadOnly();
    }

    /// <summary>
    /// Returns one ColumnMetadata for each row of all_tab_columns. The query builds a full type
    /// text and uses two outer joins to flag primary-key and foreign-key columns. Rows come back
    /// ordered only by column_id, so columns of different tables are mixed and the model objects
    /// must be grouped by schema and table name elsewhere.
    /// </summary>
    protected override IEnumerable<ColumnMetadata> GetAllColumns()
    {
        List<ColumnMetadata> columns = [];
        using (Oracle.ManagedDataAccess.Client.OracleConnection connection = CreateOpenedOracleConnection())
        {
            string? optionalSchemaFilter = null;
            if (MetadataOptions.IgnoreSchema_Oracle_Systems)
            {
                optionalSchemaFilter = """
                                        AND c.owner NOT IN (
                                            'SYS','SYSTEM','OUTLN','XDB','WMSYS','ORDDATA','ORDSYS','CTXSYS','MDSYS','OLAPSYS','LBACSYS',
                                            'DVSYS','DVF','DBSNMP','GSMADMIN_INTERNAL','GSMCATUSER','GSMUSER','AUDSYS','OJVMSYS',
                                            'REMOTE_SCHEDULER_AGENT','DIP','FLOWS_FILES','ANONYMOUS','APPQOSSYS','SI_INFORMTN_SCHEMA',
                                            'MDDATA','ORDPLUGINS','ORACLE_OCM','XS$NULL','MGMT_VIEW','SYSMAN','AUDIT_VIEWER',
                                            'SYSBACKUP','SYSDG','SYSKM','SYSRAC','DBSFWUSER','SYS$UMF','DGPDB_INT','GGSYS','OPS$ORACLE',
                                            'PDBADMIN')
                """;
            }
            // The data_type_full CASE appends sizes where Oracle DDL needs them. VARCHAR2 with
            // data_length 50 gives VARCHAR2(50). NUMBER with precision 10 and scale 2 gives
            // NUMBER(10,2), with scale 0 gives NUMBER(10), and with null precision stays NUMBER.
            // The PK and FK subqueries select columns of 'P' and 'R' constraints, and a match
            // makes the flag 1.
            using (var command = new Oracle.ManagedDataAccess.Client.OracleCommand($@"
SELECT
    c.column_name,
    CASE 
      WHEN c.data_type IN ('VARCHAR2', 'NVARCHAR2') THEN c.data_type || '(' || c.data_length || ')'
      WHEN c.data_type IN ('CHAR', 'NCHAR') THEN c.data_type || '(' || c.data_length || ')'
      WHEN c.data_type = 'NUMBER' THEN 
            CASE 
                WHEN c.data_precision IS NULL THEN c.data_type
                WHEN c.data_scale > 0 THEN c.data_type || '(' || c.data_precision || ',' || c.data_scale || ')'
                ELSE c.data_type || '(' || c.data_precision || ')'
            END
      ELSE c.data_type
    END AS data_type_full,
    c.data_type AS data_type_short,
    c.nullable AS is_nullable,
    c.data_default AS column_default,
    c.owner AS schema_name,
    c.table_name,
    NULL AS collation_name,
    c.column_id AS ordinal_position,
    CASE WHEN pk.column_name IS NOT NULL THEN 1 ELSE 0 END AS is_primary_key,
    CASE WHEN fk.column_name IS NOT NULL THEN 1 ELSE 0 END AS is_foreign_key,
    c.data_length AS character_maximum_length,
    c.data_precision AS numeric_precision,
    c.data_scale AS numeric_scale
FROM all_tab_columns c

-- PK
LEFT JOIN (
    SELECT acc.owner, acc.table_name, acc.column_name
    FROM all_constraints ac
    JOIN all_cons_columns acc
      ON ac.owner = acc.owner
     AND ac.constraint_name = acc.constraint_name
    WHERE ac.constraint_type = 'P'
) pk
  ON c.owner = pk.owner
 AND c.table_name = pk.table_name
 AND c.column_name = pk.column_name

-- FK
LEFT JOIN (
    SELECT acc.owner, acc.table_name, acc.column_name
    FROM all_constraints ac
    JOIN all_cons_columns acc
      ON ac.owner = acc.owner
     AND ac.constraint_name = acc.constraint_name
    WHERE ac.constraint_type = 'R'
) fk
  ON c.owner = fk.owner
 AND c.table_name = fk.table_name
 AND c.column_name = fk.column_name
WHERE 1=1
    {optionalSchemaFilter}
    --AND c.owner NOT IN ('SYS', 'SYSTEM')
ORDER BY c.column_id
", connection))
            {
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    string? columnName = reader.GetString(0);
                    // If the full type text is null, the raw data_type is used instead. The CASE
                    // concatenates only non-null parts for the listed types, so in practice the
                    // second column is rarely chosen.
                    string? dataType = reader.IsDBNull(1) ? reader.GetString(2) : reader.GetString(1);
                    // all_tab_columns.nullable holds 'Y' or 'N'. Only 'Y' maps to true.
                    bool isNullable = reader.GetString(3) == "Y";
                    // A null data_default gives a null ColumnDefault. The table generators test
                    // that value before they write a DEFAULT clause.
                    string? columnDefault = reader.IsDBNull(4) ? null : reader.GetString(4);
                    string? schemaName = reader.GetString(5);
                    string? tableName = reader.GetString(6);
                    // The query selects NULL for collation_name, so this value is null on every
                    // row.
                    string? collation = reader.IsDBNull(7) ? null : reader.GetString(7);
                    int ordinalPosition = reader.GetInt32(8);
                    // The CASE columns hold only 1 or 0, so comparing with 1 turns them into
                    // booleans.
                    bool isPrimaryKey = reader.GetInt32(9) == 1;
                    bool isForeignKey = reader.GetInt32(10) == 1;

                    columns.Add(new ColumnMetadata(this, schemaName, tableName, columnName, dataType, isNullable, columnDefault, collation, ordinalPosition, isPrimaryKey, isForeignKey));
                }
            }
        }
        return columns.AsReadOnly();
    }
    /// <summary>
    /// Returns one IndexMetadata per index. The join yields one row per index column, and the first
    /// row of an index creates the object while later rows append columns. ORDER BY column_position
    /// sorts across all indexes, so all first columns come before any second column. Within one
    /// index, columns are still appended in position order: an index on (A, B) is created with A,
    /// and B is added later.
    /// </summary>
    protected override IEnumerable<IndexMetadata> GetAllIndexes()
    {
        List<IndexMetadata> indexes = [];
        using (Oracle.ManagedDataAccess.Client.OracleConnection connection = CreateOpenedOracleConnection())
        {
            string? optionalSchemaFilter = null;
            if (MetadataOptions.IgnoreSchema_Oracle_Systems)
            {
                optionalSchemaFilter = """
                                        AND ind.table_owner NOT IN (
                                            'SYS','SYSTEM','OUTLN','XDB','WMSYS','ORDDATA','ORDSYS','CTXSYS','MDSYS','OLAPSYS','LBACSYS',
                                            'DVSYS','DVF','DBSNMP','GSMADMIN_INTERNAL','GSMCATUSER','GSMUSER','AUDSYS','OJVMSYS',
                                            'REMOTE_SCHEDULER_AGENT','DIP','FLOWS_FILES','ANONYMOUS','APPQOSSYS','SI_INFORMTN_SCHEMA',
                                            'MDDATA','ORDPLUGINS','ORACLE_OCM','XS$NULL','MGMT_VIEW','SYSMAN','AUDIT_VIEWER',
                                            'SYSBACKUP','SYSDG','SYSKM','SYSRAC','DBSFWUSER','SYS$UMF','DGPDB_INT','GGSYS','OPS$ORACLE',
                                            'PDBADMIN')
                """;
            }
            // The outer join with all_constraints also returns indexes that no constraint uses;
            // their constraint type is NULL. One row comes back per index column, in column
            // order.
            using (var command = new Oracle.ManagedDataAccess.Client.OracleCommand($@"
SELECT
    ind.index_name,
    col.column_name,
    ind.uniqueness AS is_unique,
    cons.constraint_type,
    ind.table_owner AS schema_name,
    ind.table_name
FROM all_indexes ind
JOIN all_ind_columns col
    ON ind.index_name = col.index_name
    AND ind.table_owner = col.table_owner
    AND ind.table_name = col.table_name
LEFT JOIN all_constraints cons
    ON cons.index_name = ind.index_name
    AND cons.owner = ind.table_owner
WHERE 1=1
    {optionalSchemaFilter}
    --AND ind.table_owner NOT IN ('SYS', 'SYSTEM')
ORDER BY col.column_position
", connection))
            {
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    string? indexName = reader.GetString(0);
                    string? columnName = reader.GetString(1);
                    // all_indexes.uniqueness is either UNIQUE or NONUNIQUE. Only an exact UNIQUE
                    // sets the flag.
                    bool isUnique = reader.GetString(2) == "UNIQUE";
                    // The constraint type is null for an index that no constraint uses. The null
                    // test runs first because GetString would throw on a DBNull value.
                    bool isPrimaryKey = !reader.IsDBNull(3) && reader.GetString(3) == "P";
                    string? schemaName = reader.GetString(4);
                    string? tableName = reader.GetString(5);

                    // The grouping key is index name plus schema plus table. The search is linear
                    // over the indexes collected so far, so the cost grows with the square of the
                    // row count.
                    IndexMetadata? existingIndex = indexes.FirstOrDefault(i => i.IndexName == indexName && i.SchemaName == schemaName && i.TableName == tableName);
                    if (existingIndex == null)
                    {
                        indexes.Add(new IndexMetadata(this, schemaName,  tableName, indexName, columnName, isUnique, isPrimaryKey));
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
    /// Returns one ConstraintMetadata per primary-key, foreign-key, unique or check constraint,
    /// with one row per constraint column. The referenced column is matched by position: FK columns
    /// (A, B) that point to a key (X, Y) pair A with X and B with Y. Type letters become the full
    /// words that the class constants compare against.
    /// </summary>
    protected override IEnumerable<ConstraintMetadata> GetAllConstraints()
    {
        List<ConstraintMetadata> constraints = [];
        using (Oracle.ManagedDataAccess.Client.OracleConnection connection = CreateOpenedOracleConnection())
        {
            string? optionalSchemaFilter = null;
            if (MetadataOptions.IgnoreSchema_Oracle_Systems)
            {
                optionalSchemaFilter = """
                                        AND cons.owner NOT IN (
                                            'SYS','SYSTEM','OUTLN','XDB','WMSYS','ORDDATA','ORDSYS','CTXSYS','MDSYS','OLAPSYS','LBACSYS',
                                            'DVSYS','DVF','DBSNMP','GSMADMIN_INTERNAL','GSMCATUSER','GSMUSER','AUDSYS','OJVMSYS',
                                            'REMOTE_SCHEDULER_AGENT','DIP','FLOWS_FILES','ANONYMOUS','APPQOSSYS','SI_INFORMTN_SCHEMA',
                                            'MDDATA','ORDPLUGINS','ORACLE_OCM','XS$NULL','MGMT_VIEW','SYSMAN','AUDIT_VIEWER',
                                            'SYSBACKUP','SYSDG','SYSKM','SYSRAC','DBSFWUSER','SYS$UMF','DGPDB_INT','GGSYS','OPS$ORACLE',
                                            'PDBADMIN')
                """;
            }
            using (var command = new Oracle.ManagedDataAccess.Client.OracleCommand($@"
SELECT
    cons.constraint_name,
    col.column_name,
    CASE cons.constraint_type
        WHEN 'P' THEN 'PRIMARY KEY'
        WHEN 'R' THEN 'FOREIGN KEY'
        WHEN 'U' THEN 'UNIQUE'
        WHEN 'C' THEN 'CHECK'
        ELSE cons.constraint_type
    END AS constraint_type,
    cons.search_condition AS check_condition,
    rcons.owner AS referenced_table_schema,
    rcol.table_name AS referenced_table,
    rcol.column_name AS referenced_column,
    cons.owner AS schema_name,
    cons.table_name,
    CASE 
        WHEN cons.constraint_type IN ('P', 'U') THEN col.position
        WHEN cons.constraint_type = 'R' THEN col.position
        ELSE NULL
    END AS column_ordinal
FROM all_constraints cons
JOIN all_cons_columns col
    ON cons.constraint_name = col.constraint_name
    AND cons.owner = col.owner
    AND cons.table_name = col.table_name
LEFT JOIN all_constraints rcons
    ON cons.r_constraint_name = rcons.constraint_name
    AND cons.r_owner = rcons.owner
LEFT JOIN all_cons_columns rcol
    ON rcons.constraint_name = rcol.constraint_name
    AND rcons.owner = rcol.owner
    AND rcons.table_name = rcol.table_name
    AND rcol.position = col.position
WHERE cons.constraint_type IN ('P', 'R', 'U', 'C')
    {optionalSchemaFilter}
    -- AND cons.owner NOT IN ('SYS', 'SYSTEM')    
ORDER BY col.position
", connection))
            {
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    string? constraintName = reader.GetString(0);
                    string? columnName = reader.GetString(1);
                    // This holds the mapped text, for example PRIMARY KEY. Any letter outside the
                    // CASE would pass through unchanged, but the WHERE clause keeps only P, R, U
                    // and C.
                    string? constraintType = reader.GetString(2);
                    string? checkCondition = reader.IsDBNull(3) ? null : reader.GetString(3);
                    string? refTableSchema = reader.IsDBNull(4) ? null : reader.GetString(4);
                    string? refTable = reader.IsDBNull(5) ? null : reader.GetString(5);
                    string? refColumn = reader.IsDBNull(6) ? null : reader.GetString(6);
                    string? schemaName = reader.GetString(7);
                    string? tableName = reader.GetString(8);

                    // Rows are grouped by constraint name, schema and table in the same way as
                    // indexes.
                    var existingConstraint = constraints.FirstOrDefault(i => i.ConstraintName == constraintName && i.SchemaName == schemaName && i.TableName == tableName);
                    if (existingConstraint == null)
                    {
                        // The check condition and referenced table and column are taken from the
                        // first row of each constraint only.
                        constraints.Add(new ConstraintMetadata(this, schemaName, tableName, constraintName,
                            columnName, constraintType, checkCondition, refTableSchema, refTable, refColumn));
                    }
                    else
                    {
                        // Later rows of the same constraint add just their column name. Their
                        // referenced column is not stored, so RefColumn keeps the value from the
                        // first position.
                        existingConstraint.AddColumn(columnName);
                    }
                }
            }
        }
        return constraints.AsReadOnly();
    }

    /// <summary>
    /// Returns one TriggerMetadata for each trigger defined on a table; rows with a null table_name
    /// are excluded. Each event flag is found by a substring LIKE on triggering_event, so "INSERT
    /// OR UPDATE" sets both is_insert and is_update. Any trigger_type that does not contain BEFORE
    /// is reported as AFTER. The function columns are selected as NULL.
    /// </summary>
    protected override IEnumerable<TriggerMetadata> GetAllTriggers()
    {
        List<TriggerMetadata> triggers = [];
        using (Oracle.ManagedDataAccess.Client.OracleConnection connection = CreateOpenedOracleConnection())
        {
            string? optionalSchemaFilter = null;
            if (MetadataOptions.IgnoreSchema_Oracle_Systems)
            {
                optionalSchemaFilter = """
                                        AND owner NOT IN (
                                            'SYS','SYSTEM','OUTLN','XDB','WMSYS','ORDDATA','ORDSYS','CTXSYS','MDSYS','OLAPSYS','LBACSYS',
                                            'DVSYS','DVF','DBSNMP','GSMADMIN_INTERNAL','GSMCATUSER','GSMUSER','AUDSYS','OJVMSYS',
                                            'REMOTE_SCHEDULER_AGENT','DIP','FLOWS_FILES','ANONYMOUS','APPQOSSYS','SI_INFORMTN_SCHEMA',
                                            'MDDATA','ORDPLUGINS','ORACLE_OCM','XS$NULL','MGMT_VIEW','SYSMAN','AUDIT_VIEWER',
                                            'SYSBACKUP','SYSDG','SYSKM','SYSRAC','DBSFWUSER','SYS$UMF','DGPDB_INT','GGSYS','OPS$ORACLE',
                                            'PDBADMIN')
                """;
            }
            using (var command = new Oracle.ManagedDataAccess.Client.OracleCommand($@"
SELECT
    trigger_name,
    table_owner AS schema_name,
    table_name,
    CASE 
        WHEN triggering_event LIKE '%INSERT%' THEN 1 ELSE 0 
    END AS is_insert,
    CASE 
        WHEN triggering_event LIKE '%UPDATE%' THEN 1 ELSE 0 
    END AS is_update,
    CASE 
        WHEN triggering_event LIKE '%DELETE%' THEN 1 ELSE 0 
    END AS is_delete,
    CASE 
        WHEN triggering_event LIKE '%TRUNCATE%' THEN 1 ELSE 0 
    END AS is_truncate,
    CASE
        WHEN trigger_type LIKE '%BEFORE%' THEN 'BEFORE'
        ELSE 'AFTER'
    END AS timing,
    CASE WHEN STATUS = 'ENABLED' THEN 1 ELSE 0 END AS is_enabled,
    trigger_body AS definition,
    NULL AS function_name,
    NULL AS function_definition
FROM all_triggers
WHERE table_name IS NOT NULL
    {optionalSchemaFilter}
    --AND owner NOT IN ('SYS', 'SYSTEM')
", connection))
            {
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    string? triggerName = reader.GetString(0);
                    string? schemaName = reader.GetString(1);
                    string? tableName = reader.GetString(2);
                    bool isInsert = reader.GetInt32(3) == 1;
                    bool isUpdate = reader.GetInt32(4) == 1;
                    bool isDelete = reader.GetInt32(5) == 1;
                    bool isTruncate = reader.GetInt32(6) == 1;
                    // Timing is either BEFORE or AFTER, as set by the CASE.
                    // GenerateCreateScript(TriggerMetadata) writes it directly into the CREATE
                    // TRIGGER text.
                    string? timing = reader.GetString(7);
                    bool isEnabled = reader.GetInt32(8) == 1;
                    string? definition = reader.IsDBNull(9) ? null : reader.GetString(9);
                    string? functionName = reader.IsDBNull(10) ? null : reader.GetString(10);
                    string? functionDefinition = reader.IsDBNull(11) ? null : reader.GetString(11);

                    // Arguments follow the constructor's order, with update, delete and insert
                    // before timing and truncate after the definition. That differs from the
                    // column order read above, so moving either list needs care.
                    triggers.Add(new TriggerMetadata(this, 
                        schemaName,
                        tableName,
                        triggerName,
                        isUpdate,
                        isDelete,
                        isInsert,
                        timing,
                        isEnabled,
                        definition,
                        isTruncate,
                        functionName,
                        functionDefinition));
                }
            }
        }
        return triggers.AsReadOnly();
    }
    /// <summary>
    /// Joins the set event flags in the fixed order INSERT, UPDATE, DELETE, TRUNCATE. Insert plus
    /// delete gives "INSERT OR DELETE". With no flags set the result is an empty string.
    /// </summary>
    private string GetTriggerEventList(TriggerMetadata trigger)
    {
        var events = new List<string>();
        if (trigger.IsInsert) events.Add("INSERT");
        if (trigger.IsUpdate) events.Add("UPDATE");
        if (trigger.IsDelete) events.Add("DELETE");
        if (trigger.IsTruncate) events.Add("TRUNCATE");
        return string.Join(" OR ", events);
    }
    /// <summary>
    /// Reads both FUNCTION and PROCEDURE objects from all_objects, so procedures show up here as
    /// well as in GetAllStoredProcedures. Each definition is the full DDL returned by
    /// dbms_metadata.get_ddl for that object type, name and owner.
    /// </summary>
    protected override IEnumerable<FunctionMetadata> GetAllFunctions()
    {
        List<FunctionMetadata> storedProcedures = new List<FunctionMetadata>();
        using (Oracle.ManagedDataAccess.Client.OracleConnection connection = CreateOpenedOracleConnection())
        {
            string optionalSchemaFilter = null;
            if (MetadataOptions.IgnoreSchema_Oracle_Systems)
            {
                optionalSchemaFilter = """
                                        AND owner NOT IN (
                                            'SYS','SYSTEM','OUTLN','XDB','WMSYS','ORDDATA','ORDSYS','CTXSYS','MDSYS','OLAPSYS','LBACSYS',
                                            'DVSYS','DVF','DBSNMP','GSMADMIN_INTERNAL','GSMCATUSER','GSMUSER','AUDSYS','OJVMSYS',
                                            'REMOTE_SCHEDULER_AGENT','DIP','FLOWS_FILES','ANONYMOUS','APPQOSSYS','SI_INFORMTN_SCHEMA',
                                            'MDDATA','ORDPLUGINS','ORACLE_OCM','XS$NULL','MGMT_VIEW','SYSMAN','AUDIT_VIEWER',
                                            'SYSBACKUP','SYSDG','SYSKM','SYSRAC','DBSFWUSER','SYS$UMF','DGPDB_INT','GGSYS','OPS$ORACLE',
                                            'PDBADMIN')
                """;
            }
            using (var command = new Oracle.ManagedDataAccess.Client.OracleCommand($@"
SELECT
    owner AS schema_name,
    object_name AS function_name,
    dbms_metadata.get_ddl(object_type, object_name, owner) AS definition,
    NULL AS argument_types,
    object_type
FROM
    all_objects
WHERE
    object_type IN ('FUNCTION','PROCEDURE')
    {optionalSchemaFilter}
    --AND owner = SYS_CONTEXT('USERENV','CURRENT_SCHEMA')
", connection))
            {
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    string schemaName = reader.GetString(0);
                    string functionName = reader.GetString(1);
                    string? definition = reader.IsDBNull(2) ? null : reader.GetString(2);
                    string? argumentTypes = reader.IsDBNull(3) ? null : reader.GetString(3);
                    // "FUNCTION" becomes "f" and "PROCEDURE" becomes "p".
                    // SelectQuery(FunctionMetadata) switches on this letter.
                    string objectType = reader.GetString(4).ToLower().Substring(0,1); //f or p
                    storedProcedures.Add(new FunctionMetadata(this, schemaName, functionName, definition, argumentTypes, objectType));
                }
            }
        }
        return storedProcedures.AsReadOnly();
    }
    /// <summary>
    /// Returns only PROCEDURE objects, each with DDL from dbms_metadata.get_ddl. Argument types are
    /// selected as NULL.
    /// </summary>
    protected override IEnumerable<StoredProcedureMetadata> GetAllStoredProcedures()
    {
        List<StoredProcedureMetadata> storedProcedures = new List<StoredProcedureMetadata>();
        using (Oracle.ManagedDataAccess.Client.OracleConnection connection = CreateOpenedOracleConnection())
        {
            string optionalSchemaFilter = null;
            if (MetadataOptions.IgnoreSchema_Oracle_Systems)
            {
                optionalSchemaFilter = """
                                        AND owner NOT IN (
                                            'SYS','SYSTEM','OUTLN','XDB','WMSYS','ORDDATA','ORDSYS','CTXSYS','MDSYS','OLAPSYS','LBACSYS',
                                            'DVSYS','DVF','DBSNMP','GSMADMIN_INTERNAL','GSMCATUSER','GSMUSER','AUDSYS','OJVMSYS',
                                            'REMOTE_SCHEDULER_AGENT','DIP','FLOWS_FILES','ANONYMOUS','APPQOSSYS','SI_INFORMTN_SCHEMA',
                                            'MDDATA','ORDPLUGINS','ORACLE_OCM','XS$NULL','MGMT_VIEW','SYSMAN','AUDIT_VIEWER',
                                            'SYSBACKUP','SYSDG','SYSKM','SYSRAC','DBSFWUSER','SYS$UMF','DGPDB_INT','GGSYS','OPS$ORACLE',
                                            'PDBADMIN')
                """;
            }
            using (var command = new Oracle.ManagedDataAccess.Client.OracleCommand($@"
SELECT
    owner AS schema_name,
    object_name AS procedure_name,
    dbms_metadata.get_ddl('PROCEDURE', object_name, owner) AS definition,
    NULL AS argument_types
FROM
    all_objects
WHERE
    object_type = 'PROCEDURE'
    {optionalSchemaFilter}
    --AND owner = SYS_CONTEXT('USERENV','CURRENT_SCHEMA')
", connection))
            {
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    string schemaName = reader.GetString(0);
                    string procedureName = reader.GetString(1);
                    string? definition = reader.IsDBNull(2) ? null : reader.GetString(2);
                    string? argumentTypes = reader.IsDBNull(3) ? null : reader.GetString(3);
                    storedProcedures.Add(new StoredProcedureMetadata(this, schemaName, procedureName, definition, argumentTypes));
                }
            }
        }
        return storedProcedures.AsReadOnly();
    }
    /// <summary>
    /// Two query shapes depend on IgnoreSchema_Oracle_Systems. When it is on, the query reads
    /// all_views with the owner as schema and passes the owner to get_ddl. When it is off, it reads
    /// user_views, reports USER as schema and calls get_ddl without an owner. In LIKE, '_' matches
    /// any single character, so 'MVIEW_%' excludes any name that starts with MVIEW and has at least
    /// one more character.
    /// </summary>
    protected override IEnumerable<ViewMetadata> GetAllViews()
    {
        List<ViewMetadata> views = new List<ViewMetadata>();
        using (Oracle.ManagedDataAccess.Client.OracleConnection connection = CreateOpenedOracleConnection())
        {
            string? optionalSchemaFilter = null;
            if (MetadataOptions.IgnoreSchema_Oracle_Systems)
            {
                optionalSchemaFilter = """
                                        AND owner NOT IN (
                                            'SYS','SYSTEM','OUTLN','XDB','WMSYS','ORDDATA','ORDSYS','CTXSYS','MDSYS','OLAPSYS','LBACSYS',
                                            'DVSYS','DVF','DBSNMP','GSMADMIN_INTERNAL','GSMCATUSER','GSMUSER','AUDSYS','OJVMSYS',
                                            'REMOTE_SCHEDULER_AGENT','DIP','FLOWS_FILES','ANONYMOUS','APPQOSSYS','SI_INFORMTN_SCHEMA',
                                            'MDDATA','ORDPLUGINS','ORACLE_OCM','XS$NULL','MGMT_VIEW','SYSMAN','AUDIT_VIEWER',
                                            'SYSBACKUP','SYSDG','SYSKM','SYSRAC','DBSFWUSER','SYS$UMF','DGPDB_INT','GGSYS','OPS$ORACLE',
                                            'PDBADMIN')
                """;
            }
            // Using declarations dispose the command and reader at the end of the enclosing using
            // block, before the list is returned.
            using var command = new Oracle.ManagedDataAccess.Client.OracleCommand($@"
SELECT
    {(MetadataOptions.IgnoreSchema_Oracle_Systems ? "owner" : "USER")} AS table_schema,
    view_name AS table_name,
    dbms_metadata.get_ddl('VIEW', view_name{(MetadataOptions.IgnoreSchema_Oracle_Systems ? ", owner" : null)}) AS view_definition
FROM
    {(MetadataOptions.IgnoreSchema_Oracle_Systems ? "all_views" : "user_views")}
WHERE view_name NOT LIKE 'MVIEW_%'
    AND view_name NOT LIKE 'SCHEDULER%'
    {optionalSchemaFilter}
    --AND owner = SYS_CONTEXT('USERENV','CURRENT_SCHEMA')
", connection);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                string schemaName= reader.GetString(0);
                string tableName = reader.GetString(1);
                // GetString is called without a DBNull check, so this relies on get_ddl returning
                // text for every view the query selects.
                string viewDefinition = reader.GetString(2);
                views.Add(new ViewMetadata(this, schemaName, tableName, viewDefinition));
            }
        }
        return views.AsReadOnly();
    }
    /// <summary>
    /// Returns an already opened connection that the caller owns. Every caller in this class wraps
    /// it in using, so it is disposed, or returned to the pool when the connection string enables
    /// pooling.
    /// </summary>
    private Oracle.ManagedDataAccess.Client.OracleConnection CreateOpenedOracleConnection()
    {
        var connection = new Oracle.ManagedDataAccess.Client.OracleConnection(ConnectionString);
        connection.Open();
        return connection;
    }

    /// <summary>
    /// When SkipQuotes is set, both quote properties return null, and interpolation then writes
    /// identifiers bare. Otherwise they are wrapped in double quotes, which Oracle treats as
    /// case-sensitive quoted identifiers.
    /// </summary>
    public override string BeginQuote => MetadataOptions.SkipQuotes ?  null:  "\"";
    public override string EndQuote => MetadataOptions.SkipQuotes ? null : "\"";
    public override DatabaseType DatabaseType => DatabaseType.Oracle;

    /// <summary>
    /// Lists the names in v$containers. The connected account needs read access to that view.
    /// </summary>
    public override IEnumerable<string> GetDatabaseNames()
    {
        List<string> databaseNames = [];
        using (Oracle.ManagedDataAccess.Client.OracleConnection connection = CreateOpenedOracleConnection())
        {
            using (var command = new Oracle.ManagedDataAccess.Client.OracleCommand($@"
SELECT name
FROM v$containers
", connection))
            {
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    var dbName = reader.GetString(0);
                    databaseNames.Add(dbName);
                }
            }
        }
        return databaseNames.AsReadOnly();
    }

    /// <summary>
    /// Wraps the text in an anonymous block that prints it with DBMS_OUTPUT.PUT_LINE. For example,
    /// "Rename" becomes "BEGIN DBMS_OUTPUT.PUT_LINE('Rename'); END;". When SkipComments is set the
    /// result is an empty string. The text goes inside a string literal without its single quotes
    /// being doubled.
    /// </summary>
    public override string GetCommentScript(string comment)
    {
        var sb = new StringBuilder();
        if (!MetadataOptions.SkipComments)
        {
            sb.AppendLine($"BEGIN DBMS_OUTPUT.PUT_LINE('{comment}'); END;");

        }
        return sb.ToString();
    }

    /// <summary>
    /// Runs any query text on a new connection and fills a DataTable through OracleDataAdapter. The
    /// connection is disposed before the filled table is returned.
    /// </summary>
    public override DataTable ExecuteQuery(string query)
    {
        DataTable dataTable = new DataTable();
        using (Oracle.ManagedDataAccess.Client.OracleConnection connection = CreateOpenedOracleConnection())
        {
            using (var command = new Oracle.ManagedDataAccess.Client.OracleCommand(query, connection))
            {
                using (var adapter = new Oracle.ManagedDataAccess.Client.OracleDataAdapter(command))
                {
                    adapter.Fill(dataTable);
                }
            }
        }

        return dataTable;
    }
    /// <summary>
    /// Builds the script header: a block comment naming DatabaseName and the current local time in
    /// the "G" pattern of the current culture, an optional SET TRANSACTION, and the outer BEGIN.
    /// Unless SkipTransactionForUpdateScript is set, it also opens an inner DECLARE/BEGIN with a
    /// success flag. GetEndPartOfUpdateScript must be called with the same options to close those
    /// blocks.
    /// </summary>
    public override string GetBeginPartOfUpdateScript()
    {
        var sb = new StringBuilder();
        sb.Append($"""
/*
Run this script on:

        {DatabaseName}    -  This database will be modified

You are recommended to back up your database before running this script

Script created by BaseDiff from VELTETOR SOLUTIONS s.r.o. at {DateTime.Now.ToString("G")}

*/

""");
        if (!MetadataOptions.SkipInitialSets)
        {
            // Uses an explicit CRLF rather than AppendLine, so this line ends with CRLF on every
            // platform.
            sb.Append("SET TRANSACTION ISOLATION LEVEL SERIALIZABLE;\r\n");
        }
        // This outer BEGIN is closed by the final END; that GetEndPartOfUpdateScript writes in
        // both of its branches.
        sb.AppendLine("BEGIN");
        if (!MetadataOptions.SkipTransactionForUpdateScript)
        {
            sb.AppendLine("""
    DECLARE
        success BOOLEAN := TRUE;
    BEGIN
""");
        }
        return sb.ToString();
    }
    /// <summary>
    /// Returns the text placed after each generated statement: one line break when comments are on,
    /// and an empty string when SkipComments is set.
    /// </summary>
    public override string GetPartAfterEachQueryOfUpdateScript()
    {
        var sb = new StringBuilder();
        if (!MetadataOptions.SkipComments)
        { sb.AppendLine(); }
        return sb.ToString();
    }
    /// <summary>
    /// With the transaction on, it closes the inner block opened by the begin part. The inner
    /// EXCEPTION handler turns any error into success := FALSE, after which the outer block commits
    /// or rolls back and prints the outcome. Without the transaction it closes only the outer
    /// BEGIN.
    /// </summary>
    public override string GetEndPartOfUpdateScript()
    {
        var sb = new StringBuilder();
        if (!MetadataOptions.SkipTransactionForUpdateScript)
        {
            sb.AppendLine("""
    EXCEPTION
        WHEN OTHERS THEN success := FALSE;
    END;

    IF success THEN
        COMMIT;
        DBMS_OUTPUT.PUT_LINE('The database update succeeded');
    ELSE
        ROLLBACK;
        DBMS_OUTPUT.PUT_LINE('The database update failed');
    END IF;
END;
""");
        }
        else
        {
            sb.AppendLine("END;");
        }
        return sb.ToString();
    }
    /// <summary>
    /// Builds a full CREATE TABLE script. Sequences for nextval defaults come first, then one
    /// CREATE TABLE holding every column plus the primary key inline. Non-PK constraints, non-PK
    /// indexes and triggers follow, each from its own generator, and each of those reports its own
    /// part. Only the sequence and table text is reported as the CreateTable part.
    /// </summary>
    protected override string GenerateCreateScriptSimple(TableMetadata table)
    {
        var sb = new StringBuilder();
        var undoSb = new StringBuilder();
        string tableFullName = GetTableFullname(table, true);
        // if table has column with default value from sequence
        foreach (ColumnMetadata column in table.Columns.Where(i => i.ColumnDefault?.Contains("nextval") == true))
        {
            // Contains("nextval") is case-sensitive, so a default written with NEXTVAL is not
            // picked up. Example: the default "ORDERS_SEQ".nextval splits on the double quote into
            // "", ORDERS_SEQ and .nextval, so parts[^2] is the bare sequence name. A default
            // containing nextval but no double quote yields a single part, and parts[^2] throws
            // IndexOutOfRangeException.
            string[] parts = column.ColumnDefault.Split('\"');
            // With the existence check on, each sequence is created inside a block that swallows
            // only SQLCODE -955 and re-raises any other error. The slash line runs the block in
            // script runners that execute PL/SQL on a slash.
            if (!MetadataOptions.SkipObjectExistenceCheck)
            {
                sb.AppendLine($"""
BEGIN
    EXECUTE IMMEDIATE 'CREATE SEQUENCE {BeginQuote}{parts[^2]}{EndQuote}';
EXCEPTION
    WHEN OTHERS THEN
        IF SQLCODE != -955 THEN RAISE; END IF;
END;
/
""");
            }
            else
            {
                // Without the existence check the sequence statement is written bare, and the
                // quotes come from BeginQuote and EndQuote as usual.
                sb.AppendLine($"CREATE SEQUENCE {BeginQuote}{parts[^2]}{EndQuote};");
            }
        }
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            // Opens the EXECUTE IMMEDIATE string literal. Everything appended to createSb lands
            // inside it, so that text is escaped before it is closed with ")';".
            sb.AppendLine($"BEGIN\r\n    EXECUTE IMMEDIATE 'CREATE TABLE {tableFullName} (");
        }
        else
        {
            sb.AppendLine($"CREATE TABLE {tableFullName} (");
        }
        // The first entry gets four spaces and every later entry a leading comma. Columns ID and
        // NAME give "    ID ..." and then "  , NAME ...", so no trailing comma is ever written.
        string prefix = "    ";
        var createSb = new StringBuilder();
        // create columns
        foreach (var column in table.Columns)
        {
            // Each column line holds the name, type and NULL or NOT NULL, plus DEFAULT with the
            // stored default text when that text is not blank.
            createSb.AppendLine($"{prefix}{BeginQuote}{column.ColumnName}{EndQuote} {column.DataType} {(column.IsNullable ? "NULL" : "NOT NULL")}{(!string.IsNullOrWhiteSpace(column.ColumnDefault) ? " DEFAULT " + column.ColumnDefault : null)}");
            prefix = "  , ";
        }
        // Only the primary key goes inline. It continues the same prefix sequence, so it gets a
        // leading comma after the columns.
        foreach (ConstraintMetadata constraint in table.Constraints)
        {
            if (constraint.ConstraintType == CONSTRAINT_TYPE_PRIMARY_KEY)
            {
                createSb.AppendLine($"{prefix}CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote} PRIMARY KEY ({constraint.GetColumnsString()})");
                prefix = "  , ";
            }
        }
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            // Single quotes in types or defaults are doubled because the whole column list sits
            // inside the EXECUTE IMMEDIATE literal. A default of 'A' becomes ''A''.
            string createSbstring = createSb.ToString().Replace("'", "''");
            sb.AppendLine($"{createSbstring})';");
            sb.AppendLine("""

EXCEPTION
    WHEN OTHERS THEN
        IF SQLCODE != -955 THEN RAISE; END IF;
END;
/
""");
        }
        else
        {
            // Without the existence check the statement is plain SQL and the closing ");" ends it
            // directly.
            sb.Append(createSb.ToString());
            sb.Append(");");
        }

        // The undo text is copied here, before the constraint, index and trigger sections, because
        // those sections are reported separately by their own generators.
        undoSb.Append(sb.ToString());
        sb.AppendLine();

        if (table.Constraints.Count > 0)
        {
            sb.AppendLine("-- ");
            sb.AppendLine("-- CREATE CONSTRAINTS");
            sb.AppendLine("-- ");

            foreach (ConstraintMetadata constraint in table.Constraints)
            {
                // The primary key is skipped because it is already inline in the CREATE TABLE.
                if (constraint.ConstraintType != CONSTRAINT_TYPE_PRIMARY_KEY)
                    sb.AppendLine(GenerateCreateScript(constraint));
            }
        }
        if (table.Indexes.Count > 0)
        {
            sb.AppendLine("-- ");
            sb.AppendLine("-- CREATE INDEXES");
            sb.AppendLine("-- ");

            foreach (IndexMetadata index in table.Indexes)
            {
                // Indexes flagged as primary key are skipped because creating the primary-key
                // constraint already builds that index.
                if (!index.IsPrimaryKey)
                    sb.AppendLine(GenerateCreateScript(index));
            }
        }
        if (table.Triggers.Count > 0)
        {
            sb.AppendLine("-- ");
            sb.AppendLine("-- CREATE TRIGGERS");
            sb.AppendLine("-- ");

            foreach (TriggerMetadata trigger in table.Triggers)
            {
                sb.AppendLine(GenerateCreateScript(trigger));
            }
        }
        // The CreateTable part holds only the sequences and the CREATE TABLE statement.
        OnUpdateScriptPartCreated(UpdateScriptType.CreateTable, table, undoSb.ToString());
        return sb.ToString();
    }
    /// <summary>
    /// Variant used to produce one script part per column. Tables without a primary-key constraint
    /// fall back to GenerateCreateScriptSimple. Otherwise CREATE TABLE holds only the primary-key
    /// columns and constraint, every other column is added by GenerateCreateScript(ColumnMetadata),
    /// and the constraint, index and trigger sections follow as in the simple version.
    /// </summary>
    protected override string GenerateCreateScriptWithColumnScriptsSeparately(TableMetadata table)
    {
        if (!table.Constraints.Any(i => i.ConstraintType == CONSTRAINT_TYPE_PRIMARY_KEY))
            return GenerateCreateScriptSimple(table);
        var sb = new StringBuilder();
        var undoSb = new StringBuilder();
        string tableFullName = GetTableFullname(table, true);
        // if table has column with default value from sequence
        foreach (ColumnMetadata column in table.Columns.Where(i => i.ColumnDefault?.Contains("nextval") == true))
        {
            // Same rule as in GenerateCreateScriptSimple: parts[^2] is the text between the last
            // pair of double quotes, and a default without a double quote throws.
            string[] parts = column.ColumnDefault.Split('\"');
            if (!MetadataOptions.SkipObjectExistenceCheck)
            {
                sb.AppendLine($"""
BEGIN
    EXECUTE IMMEDIATE 'CREATE SEQUENCE {BeginQuote}{parts[^2]}{EndQuote}';
EXCEPTION
    WHEN OTHERS THEN
        IF SQLCODE != -955 THEN RAISE; END IF;
END;
/
""");
            }
            else
            {
                sb.AppendLine($"CREATE SEQUENCE {BeginQuote}{parts[^2]}{EndQuote};");
            }
        }
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            sb.AppendLine($"BEGIN\r\n    EXECUTE IMMEDIATE 'CREATE TABLE {tableFullName} (");
        }
        else
        {
            sb.AppendLine($"CREATE TABLE {tableFullName} (");
        }
        string prefix = "    ";
        var createSb = new StringBuilder();
        // create primary key columns
            foreach (ConstraintMetadata constraint in table.Constraints)
            {
            if (constraint.ConstraintType == CONSTRAINT_TYPE_PRIMARY_KEY)
            {
                // ColumnNames is split on commas, and each piece must equal a ColumnName in
                // table.Columns exactly. FirstOrDefault returns null for a name that does not
                // match, and the next lines read members of the result.
                var columnNames = constraint.ColumnNames.Split(',');
                for (int i = 0; i < columnNames.Length; i++)
                {
                    var columnName = columnNames[i];
                    var column = table.Columns.FirstOrDefault(i=>i.ColumnName == columnName);
                    createSb.AppendLine($"{prefix}{BeginQuote}{column.ColumnName}{EndQuote} {column.DataType} {(column.IsNullable ? "NULL" : "NOT NULL")}{(!string.IsNullOrWhiteSpace(column.ColumnDefault) ? " DEFAULT " + column.ColumnDefault : null)}");
                    prefix = "  , ";
                }
                // The constraint line comes after its columns and keeps the comma prefix.
                createSb.AppendLine($"{prefix}CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote} PRIMARY KEY ({constraint.GetColumnsString()})");
                prefix = "  , ";
            }
        }
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            // Single quotes are doubled for the same reason as in the simple version: the text
            // sits inside the EXECUTE IMMEDIATE literal.
            string createSbstring = createSb.ToString().Replace("'", "''");
            sb.AppendLine($"{createSbstring})';");
            sb.AppendLine("""

EXCEPTION
    WHEN OTHERS THEN
        IF SQLCODE != -955 THEN RAISE; END IF;
END;
/
""");
        }
        else
        {
            sb.Append(createSb.ToString());
            sb.Append(");");
        }

        undoSb.Append(sb.ToString());
        sb.AppendLine();

        if (table.Columns.Count > 0)
        {
            sb.AppendLine("-- ");
            sb.AppendLine("-- CREATE COLUMNS");
            sb.AppendLine("-- ");

            foreach (ColumnMetadata column in table.Columns)
            {
                // The IsPrimaryKey flag from the column reader decides which columns are added
                // separately. It must agree with the PK constraint's column list, or a column
                // would be defined twice or left out.
                if (!column.IsPrimaryKey)
                    sb.AppendLine(GenerateCreateScript(column));
            }
        }
        if (table.Constraints.Count > 0)
        {
            sb.AppendLine("-- ");
            sb.AppendLine("-- CREATE CONSTRAINTS");
            sb.AppendLine("-- ");

            foreach (ConstraintMetadata constraint in table.Constraints)
            {
                if (constraint.ConstraintType != CONSTRAINT_TYPE_PRIMARY_KEY)
                    sb.AppendLine(GenerateCreateScript(constraint));
            }
        }
        if (table.Indexes.Count > 0)
        {
            sb.AppendLine("-- ");
            sb.AppendLine("-- CREATE INDEXES");
            sb.AppendLine("-- ");

            foreach (IndexMetadata index in table.Indexes)
            {
                if (!index.IsPrimaryKey)
                    sb.AppendLine(GenerateCreateScript(index));
            }
        }
        if (table.Triggers.Count > 0)
        {
            sb.AppendLine("-- ");
            sb.AppendLine("-- CREATE TRIGGERS");
            sb.AppendLine("-- ");

            foreach (TriggerMetadata trigger in table.Triggers)
            {
                sb.AppendLine(GenerateCreateScript(trigger));
            }
        }
        OnUpdateScriptPartCreated(UpdateScriptType.CreateTable, table, undoSb.ToString());
        return sb.ToString();
    }

    /// <summary>
    /// Builds drop statements in dependency order: triggers, non-PK indexes, non-PK constraints,
    /// non-PK columns, then DROP TABLE with CASCADE CONSTRAINTS. Each section header is written
    /// only when that section has something to drop. Each sub-drop reports its own part, and only
    /// the final DROP TABLE text is reported as DropTable.
    /// </summary>
    public override string GenerateDropScript(TableMetadata table)
    {
        var sb = new StringBuilder();
        string tableFullName = GetTableFullname(table, true);

        if (table.Triggers.Count > 0)
        {
            sb.AppendLine("-- ");
            sb.AppendLine("-- DROP TRIGGERS");
            sb.AppendLine("-- ");

            foreach (TriggerMetadata trigger in table.Triggers)
            {
                sb.AppendLine(GenerateDropScript(trigger));
            }
        }
        if (table.Indexes.Count > 0)
        {
            if (table.Indexes.Any(i => !i.IsPrimaryKey))
            {
                sb.AppendLine("-- ");
                sb.AppendLine("-- DROP INDEXES");
                sb.AppendLine("-- ");
            }
            foreach (IndexMetadata index in table.Indexes)
            {
                if (!index.IsPrimaryKey)
                    sb.AppendLine(GenerateDropScript(index));
            }
        }
        if (table.Constraints.Count > 0)
        {
            if (table.Constraints.Any(i => i.ConstraintType != CONSTRAINT_TYPE_PRIMARY_KEY))
            {
                sb.AppendLine("-- ");
                sb.AppendLine("-- DROP CONSTRAINTS");
                sb.AppendLine("-- ");
            }

            foreach (ConstraintMetadata constraint in table.Constraints)
            {
                if (constraint.ConstraintType != CONSTRAINT_TYPE_PRIMARY_KEY)
                    sb.AppendLine(GenerateDropScript(constraint));
            }
        }
        // drop columns
        if (table.Columns.Count > 0)
        {
            if (table.Columns.Any(i => !i.IsPrimaryKey))
            {
                sb.AppendLine("-- ");
                sb.AppendLine("-- DROP COLUMNS");
                sb.AppendLine("-- ");
            }
            foreach (ColumnMetadata column in table.Columns)
            {
                if (!column.IsPrimaryKey)
                    sb.AppendLine(GenerateDropScript(column));
            }
        }

        var dropSb = new StringBuilder();
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            // The block swallows only SQLCODE -942, so any other failure of DROP TABLE is
            // re-raised.
            dropSb.AppendLine($"""
BEGIN
    EXECUTE IMMEDIATE 'DROP TABLE {tableFullName} {DROP_CASCADE} CONSTRAINTS';
EXCEPTION
    WHEN OTHERS THEN
        IF SQLCODE != -942 THEN RAISE; END IF;
END;
/
""");
        }
        else
        {
            dropSb.Append($"DROP TABLE {tableFullName} {DROP_CASCADE} CONSTRAINTS;");
        }
        sb.AppendLine("-- ");
        sb.AppendLine("-- DROP TABLE");
        sb.AppendLine("-- ");
        sb.Append(dropSb);

        OnUpdateScriptPartCreated(UpdateScriptType.DropTable, table, dropSb.ToString());
        return sb.ToString();
    }
    /// <summary>
    /// Renames a table with ALTER TABLE ... RENAME TO. The new name gets no schema prefix, and the
    /// optional message gives the target as schema.newName. With the existence check on, only
    /// SQLCODE -942 is ignored.
    /// </summary>
    public override string GenerateRenameScript(TableMetadata table, string newTableName)
    {
        var sb = new StringBuilder();
        string tableFullname = GetTableFullname(table, true);
        if (!MetadataOptions.SkipComments)
        {
            sb.AppendLine($"BEGIN DBMS_OUTPUT.PUT_LINE('Rename table {tableFullname} to {BeginQuote}{table.SchemaName}{EndQuote}.{BeginQuote}{newTableName}{EndQuote}'); END;");
        }
        if (!MetadataOptions.SkipObjectExistenceCheck) // https://dba.stackexchange.com/questions/79551/rename-column-in-table-if-exists
        {
            sb.AppendLine($"""
BEGIN
    EXECUTE IMMEDIATE 'ALTER TABLE {tableFullname} RENAME TO {BeginQuote}{newTableName}{EndQuote}';
EXCEPTION
    WHEN OTHERS THEN
        IF SQLCODE != -942 THEN RAISE; END IF;
END;
/
""");
        }
        else
            sb.Append($"ALTER TABLE {tableFullname} RENAME TO {BeginQuote}{newTableName}{EndQuote};");
        return sb.ToString();
    }
    
    /// <summary>
    /// Builds a preview query. Base table columns use alias t0, and each foreign key adds a LEFT
    /// JOIN with the next alias, so two keys give t1 and t2. Joined columns appear only in
    /// commented lines and are not selected. The join writes ColumnNames as one quoted identifier,
    /// so the condition is built for a single-column key.
    /// </summary>
    public override string SelectQuery(TableMetadata table, int maxTopRowCount = 1000)
    {
        
        var sb = new StringBuilder();
        var sbFrom = new StringBuilder();

        int aliasIndex = 0;
        sb.AppendLine($"SELECT");
        // string.Join runs the Select at once, while aliasIndex is still 0, so every column is
        // prefixed t0 before the increment on the next line.
        sb.AppendLine(string.Join(", ", table.Columns.Select(c => $"t{aliasIndex}.{BeginQuote}{c.ColumnName}{EndQuote}")));
        sbFrom.AppendLine($"FROM {GetTableFullname(table, true)} t{aliasIndex++}");
        foreach (var constraint in table.Constraints)
        {
            if (constraint.ConstraintType == CONSTRAINT_TYPE_FOREIGN_KEY)
            {
                // Looks the referenced table up through the base class's GetTables for that
                // schema. When no table is found, relColumns stays null and the commented line
                // ends with nothing after "--".
                var relTable = GetTables(constraint.RefTableSchema).FirstOrDefault(t => t.SchemaName == constraint.RefTableSchema && t.TableName == constraint.RefTable);
                var relColumns = relTable != null ? string.Join(", ", relTable.Columns.Select(c => $"t{aliasIndex}.{BeginQuote}{c.ColumnName}{EndQuote}")) : null;
                sb.AppendLine($"-- , t{aliasIndex}.* -- {relColumns}");
                sbFrom.AppendLine($"LEFT JOIN {BeginQuote}{constraint.RefTableSchema}{EndQuote}.{BeginQuote}{constraint.RefTable}{EndQuote} t{aliasIndex} ON t{aliasIndex}.{BeginQuote}{constraint.RefColumn}{EndQuote} = t0.{BeginQuote}{constraint.ColumnNames}{EndQuote}");
                aliasIndex++;
            }
        }
        sb.AppendLine(sbFrom.ToString());
        // ROWNUM limits the rows: the default maxTopRowCount of 1000 writes WHERE ROWNUM<=1000. A
        // zero or negative value returns no rows.
        sb.AppendLine($"WHERE ROWNUM<={maxTopRowCount};");
        return sb.ToString();
    }
    /// <summary>
    /// Writes ALTER TABLE ... ADD for one column. In the wrapped form only the default text has its
    /// single quotes doubled, and only SQLCODE -1430 is swallowed. The plain form writes the
    /// default as stored. Both forms are reported as a CreateColumn part.
    /// </summary>
    public override string GenerateCreateScript(ColumnMetadata column)
    {
        var sb = new StringBuilder();
        string tableFullname = GetTableFullname(column, true);
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            sb.AppendLine($"""
BEGIN
    EXECUTE IMMEDIATE 'ALTER TABLE {tableFullname} ADD {BeginQuote}{column.ColumnName}{EndQuote} {column.DataType} {(column.IsNullable ? "NULL" : "NOT NULL")}{(!string.IsNullOrWhiteSpace(column.ColumnDefault) ? " DEFAULT " + column.ColumnDefault.Replace("'", "''") : null)}';
EXCEPTION
    WHEN OTHERS THEN
        IF SQLCODE != -1430 THEN RAISE; END IF;
END;
/
""");
        }
        else
            sb.Append($"ALTER TABLE {tableFullname} ADD {BeginQuote}{column.ColumnName}{EndQuote} {column.DataType} {(column.IsNullable ? "NULL" : "NOT NULL")}{(!string.IsNullOrWhiteSpace(column.ColumnDefault) ? " DEFAULT " + column.ColumnDefault : null)};");
        string result = sb.ToString();
        OnUpdateScriptPartCreated(UpdateScriptType.CreateColumn, column, result);
        return result;
    }

    /// <summary>
    /// Writes ALTER TABLE ... MODIFY with the type, then the optional DEFAULT, then NULL or NOT
    /// NULL. The wrapped form doubles single quotes in the default and swallows only SQLCODE -1430.
    /// </summary>
    public override string GenerateAlterScript(ColumnMetadata column)
    {
        var sb = new StringBuilder();
        string tableFullname = GetTableFullname(column, true);
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            sb.AppendLine($"""
BEGIN
    EXECUTE IMMEDIATE 'ALTER TABLE {tableFullname} MODIFY ({BeginQuote}{column.ColumnName}{EndQuote} {column.DataType}{(!string.IsNullOrWhiteSpace(column.ColumnDefault) ? " DEFAULT " + column.ColumnDefault.Replace("'", "''") : null)} {(column.IsNullable ? "NULL" : "NOT NULL")})';
EXCEPTION
    WHEN OTHERS THEN
        IF SQLCODE != -1430 THEN RAISE; END IF;
END;
/
""");
        }
        else
            sb.AppendLine($"ALTER TABLE {tableFullname} MODIFY ({BeginQuote}{column.ColumnName}{EndQuote} {column.DataType}{(!string.IsNullOrWhiteSpace(column.ColumnDefault) ? " DEFAULT " + column.ColumnDefault : null)} {(column.IsNullable ? "NULL" : "NOT NULL")});");
        string result = sb.ToString();
        OnUpdateScriptPartCreated(UpdateScriptType.AlterColumn, column, result);
        return result;
    }
    /// <summary>
    /// Drops one column with CASCADE CONSTRAINTS. The wrapped form re-raises every error except
    /// SQLCODE -904.
    /// </summary>
    public override string GenerateDropScript(ColumnMetadata column)
    {
        var sb = new StringBuilder();
        string tableFullname = GetTableFullname(column, true);
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            sb.AppendLine($"""
BEGIN
    EXECUTE IMMEDIATE 'ALTER TABLE {tableFullname} DROP COLUMN {BeginQuote}{column.ColumnName}{EndQuote} {DROP_CASCADE} CONSTRAINTS';
EXCEPTION
    WHEN OTHERS THEN
        IF SQLCODE != -904 THEN RAISE; END IF;
END;
/
""");
        }
        else
            sb.Append($"ALTER TABLE {tableFullname} DROP COLUMN {BeginQuote}{column.ColumnName}{EndQuote} {DROP_CASCADE} CONSTRAINTS;");
        string result = sb.ToString();
        OnUpdateScriptPartCreated(UpdateScriptType.DropColumn, column, result);
        return result;
    }
    /// <summary>
    /// Renames a column with an optional DBMS_OUTPUT message first. The new name is quoted the same
    /// way as the old one. This generator does not call OnUpdateScriptPartCreated.
    /// </summary>
    public override string GenerateRenameScript(ColumnMetadata column, string newColumnName)
    {
        var sb = new StringBuilder();
        string tableFullname = GetTableFullname(column, true);
        if (!MetadataOptions.SkipComments)
        {
            sb.AppendLine($"BEGIN DBMS_OUTPUT.PUT_LINE('Rename column {tableFullname}.{BeginQuote}{column.ColumnName}{EndQuote} to {tableFullname}.{BeginQuote}{newColumnName}{EndQuote}'); END;");
        }
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            sb.AppendLine($"""
BEGIN
    EXECUTE IMMEDIATE 'ALTER TABLE {tableFullname} RENAME COLUMN {BeginQuote}{column.ColumnName}{EndQuote} TO {BeginQuote}{newColumnName}{EndQuote}';
EXCEPTION
    WHEN OTHERS THEN
        IF SQLCODE != -1430 THEN RAISE; END IF;
END;
/
""");
        }
        else
            sb.Append($"ALTER TABLE {tableFullname} RENAME COLUMN {BeginQuote}{column.ColumnName}{EndQuote} TO {BeginQuote}{newColumnName}{EndQuote};");
        return sb.ToString();
    }
    /// <summary>
    /// Writes a type change between banner lines, with an optional message. For a primary-key
    /// column it drops the primary key, modifies the column as NOT NULL and adds a primary key on
    /// this one column again. Other columns get a single MODIFY that keeps their nullability. Each
    /// statement goes through AppendOracleDdlStatement.
    /// </summary>
    public override string GenerateColumnChangeDataTypeScript(ColumnMetadata column, string newDataType)
    {
        var sb = new StringBuilder();
        string tableFullname = GetTableFullname(column, true);
        string columnNameQuoted = BeginQuote + column.ColumnName + EndQuote;
        string nullability = column.IsNullable ? "NULL" : "NOT NULL";

        // ALTER TABLE - modify datatype
        // If the column is PRIMARY KEY: drop PK → alter → re-add PK
        string alterScript = $"ALTER TABLE {tableFullname} MODIFY ({columnNameQuoted} {newDataType} {nullability})";

        // The banner lines are written whatever SkipComments is set to.
        sb.AppendLine("-- ############################################################################");
        if (!MetadataOptions.SkipComments)
        {
            sb.AppendLine();
            sb.Append(GetCommentScript($"Change datatype for column {tableFullname}.{columnNameQuoted} from {column.DataType} to {newDataType}"));
        }

        sb.AppendLine();
        if (column.IsPrimaryKey)
        {
            // The order matters: the primary key is dropped before the modify and added back after
            // it.
            AppendOracleDdlStatement(sb, $"ALTER TABLE {tableFullname} DROP PRIMARY KEY");
            AppendOracleDdlStatement(sb, $"ALTER TABLE {tableFullname} MODIFY ({columnNameQuoted} {newDataType} NOT NULL)");
            AppendOracleDdlStatement(sb, $"ALTER TABLE {tableFullname} ADD PRIMARY KEY ({columnNameQuoted})");
        }
        else
        {
            AppendOracleDdlStatement(sb, alterScript);
        }
        sb.AppendLine();
        sb.Append("-- ############################################################################");

        OnUpdateScriptPartCreated(UpdateScriptType.AlterColumn, column, sb.ToString());
        return sb.ToString();
    }
    /// <summary>
    /// Writes two alternatives for an identity key. The first adds a primary key if missing and
    /// switches the column to AS IDENTITY. The second creates a sequence and sets DEFAULT to its
    /// NEXTVAL. Both are written as runnable statements, and this generator does not call
    /// OnUpdateScriptPartCreated.
    /// </summary>
    public override string GenerateIdentityToPrimaryKeyColumnScript(ColumnMetadata column, int seed, int increment, bool isCreateNewRowIdentityValueEnabled)
    {
        var sb = new StringBuilder();
        string tableFullname = GetTableFullname(column, true);
        string columnNameQuoted = BeginQuote + column.ColumnName + EndQuote;
        // SEQUENCE name = TABLE_COLUMN_SEQ (e.g. UM_U_SEQ)
        string sequenceName = column.TableName + "_" + column.ColumnName + "_SEQ";
        // The sequence name takes the table and column names as they are, so table ORDERS and
        // column ID give ORDERS_ID_SEQ, qualified by the column's schema.
        string sequenceFullname = $"{BeginQuote}{column.SchemaName}{EndQuote}.{BeginQuote}{sequenceName}{EndQuote}";
        // A true flag gives GENERATED ALWAYS. A false flag gives GENERATED BY DEFAULT, which still
        // accepts explicit values.
        string generatedKeyword = isCreateNewRowIdentityValueEnabled ? "GENERATED ALWAYS" : "GENERATED BY DEFAULT";

        sb.AppendLine("-- ############################################################################");
        if (!MetadataOptions.SkipComments)
        {
            sb.AppendLine();
            sb.Append(GetCommentScript($"Generate identity primary key column {tableFullname}.{columnNameQuoted}"));
        }

        sb.AppendLine();

        // Option 1: IDENTITY column (Oracle 12c+) - recommended
        sb.AppendLine("-- ============================================================================");
        sb.AppendLine("-- Option 1: Oracle IDENTITY (12c+, doporučeno)");
        sb.AppendLine("-- ============================================================================");
        if (!column.IsPrimaryKey)
        {
            AppendOracleDdlStatement(sb, $"ALTER TABLE {tableFullname} ADD PRIMARY KEY ({columnNameQuoted})");
        }
        // Seed and increment go straight into the text: seed 1 and increment 1 give START WITH 1
        // INCREMENT BY 1.
        AppendOracleDdlStatement(sb, $"ALTER TABLE {tableFullname} MODIFY ({columnNameQuoted} {column.DataType} {generatedKeyword} AS IDENTITY (START WITH {seed} INCREMENT BY {increment}))");

        sb.AppendLine();

        // Option 2: SEQUENCE + DEFAULT (Oracle <12c)
        sb.AppendLine("-- ============================================================================");
        sb.AppendLine("-- Option 2: SEQUENCE + DEFAULT (legacy)");
        sb.AppendLine("-- ============================================================================");
        // The wrapped CREATE SEQUENCE swallows only SQLCODE -955 and re-raises every other error.
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            sb.AppendLine($"""
BEGIN
    EXECUTE IMMEDIATE 'CREATE SEQUENCE {sequenceFullname} START WITH {seed} INCREMENT BY {increment}';
EXCEPTION
    WHEN OTHERS THEN
        IF SQLCODE != -955 THEN RAISE; END IF;
END;
/
""");
        }
        else
        {
            sb.AppendLine($"CREATE SEQUENCE {sequenceFullname} START WITH {seed} INCREMENT BY {increment};");
        }
        // This statement sets only the DEFAULT. The column's type and nullability are not
        // repeated.
        AppendOracleDdlStatement(sb, $"ALTER TABLE {tableFullname} MODIFY ({columnNameQuoted} DEFAULT {sequenceFullname}.NEXTVAL)");
        sb.AppendLine();
        sb.Append("-- ############################################################################");

        return sb.ToString();
    }

    /// <summary>
    /// Appends one DDL statement. With the existence check on, it doubles single quotes and runs
    /// the statement through EXECUTE IMMEDIATE in a block that ignores the fixed SQLCODE list
    /// shown, whatever kind of statement it is. Otherwise it writes the statement followed by a
    /// semicolon.
    /// </summary>
    private void AppendOracleDdlStatement(StringBuilder sb, string ddlStatement)
    {
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            string escapedExpression = ddlStatement.Replace("'", "''");
            sb.AppendLine($"""
BEGIN
    EXECUTE IMMEDIATE '{escapedExpression}';
EXCEPTION
    WHEN OTHERS THEN
        IF SQLCODE NOT IN (-1430, -942, -2441, -2260, -2261, -2275) THEN RAISE; END IF;
END;
/
""");
            return;
        }

        sb.AppendLine($"{ddlStatement};");
    }
    /// <summary>
    /// Copies values of one column into another table, matching rows on a pair of integrity
    /// columns. It first adds the destination column, then updates matched rows and inserts rows
    /// whose integrity value is missing. With the existence check on, both DML steps sit inside a
    /// block that requires the source column in user_tab_columns. This generator does not report
    /// its own text, although the nested column creation does.
    /// </summary>
    public override string GenerateCopyScript(ColumnMetadata sourceColumn, ColumnMetadata sourceIntegrityColumn, TableMetadata destinationTable, string destinationColumnName, ColumnMetadata destinationIntegrityColumn)
    {
        // Copies the source column and then changes only its table and column names, so the new
        // column keeps the source schema, type, nullability and default.
        var newColumn = new ColumnMetadata(sourceColumn.Explorer, sourceColumn.SchemaName, sourceColumn.TableName, sourceColumn.ColumnName, sourceColumn.DataType, sourceColumn.IsNullable, sourceColumn.ColumnDefault, sourceColumn.Collation, sourceColumn.OrdinalPosition, sourceColumn.IsPrimaryKey, sourceColumn.IsForeignKey);
        newColumn.TableName = destinationTable.TableName;
        newColumn.ColumnName = destinationColumnName;

        var sb = new StringBuilder();
        string sourceTable = GetTableFullname(sourceColumn, true);
        string destinationTableFullName = GetTableFullname(newColumn, true);
        string sourceIntegrityTable = GetTableFullname(sourceIntegrityColumn, true);
        string destinationIntegrityTable = GetTableFullname(destinationIntegrityColumn, true);
        if(!MetadataOptions.SkipComments)
        {
            sb.AppendLine($"BEGIN DBMS_OUTPUT.PUT_LINE('Copy column from {sourceTable}.{BeginQuote}{sourceColumn.ColumnName}{EndQuote} to {destinationTableFullName}.{BeginQuote}{newColumn.ColumnName}{EndQuote} joined on {sourceIntegrityTable}.{BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote}={destinationIntegrityTable}.{BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote}'); END;");
        }
        sb.AppendLine(GenerateCreateScript(newColumn));

        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            // The table and column names are upper-cased for the dictionary lookup. Quoted
            // mixed-case names therefore only match if they are stored in upper case.
            sb.AppendLine($"""
BEGIN
    IF EXISTS (SELECT 1 FROM user_tab_columns WHERE table_name = '{sourceColumn.TableName.ToUpper()}' AND column_name = '{sourceColumn.ColumnName.ToUpper()}') THEN
""");
        }

        // The WHERE EXISTS clause limits the update to rows that have a matching source row, so
        // rows with no match keep their current value. The subquery must return at most one row
        // per integrity value.
        sb.AppendLine($"""
        UPDATE {destinationTableFullName} SET {BeginQuote}{destinationColumnName}{EndQuote} = (
            SELECT {sourceColumn.ColumnName} FROM {sourceTable} 
            WHERE {destinationIntegrityTable}.{BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote} = {sourceIntegrityTable}.{BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote}
        )
        WHERE EXISTS (
            SELECT 1 FROM {sourceTable} 
            WHERE {destinationIntegrityTable}.{BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote} = {sourceIntegrityTable}.{BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote}
        );
""");

        // The insert fills only the integrity column and the copied column, so any other NOT NULL
        // column of the destination must have a default.
        sb.AppendLine($"""
        INSERT INTO {destinationTableFullName} ({BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote}, {BeginQuote}{destinationColumnName}{EndQuote})
        SELECT {sourceIntegrityColumn.ColumnName}, {sourceColumn.ColumnName}
        FROM {sourceTable}
        WHERE NOT EXISTS (
            SELECT 1 FROM {destinationTableFullName} 
            WHERE {destinationTableFullName}.{BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote} = {sourceTable}.{BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote}
        );
""");
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            sb.AppendLine("""
    END IF;
END;
/
""");
        }
        return sb.ToString();
    }
    /// <summary>
    /// Builds ALTER TABLE ... ADD CONSTRAINT. A foreign key adds REFERENCES with the schema prefix
    /// unless SkipSchemaName is set. A CHECK writes its condition. Any other type writes its text,
    /// PRIMARY KEY or UNIQUE, with the column list. The wrapped form ignores only SQLCODE -2260,
    /// -2264 and -2275.
    /// </summary>
    public override string GenerateCreateScript(ConstraintMetadata constraint)
    {
        var sb = new StringBuilder();
        string tableFullname = GetTableFullname(constraint, true);
        string constraintString;
        if (constraint.ConstraintType == CONSTRAINT_TYPE_FOREIGN_KEY)
        {
            constraintString = $"ALTER TABLE {tableFullname} ADD CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote} FOREIGN KEY ({constraint.GetColumnsString()}) REFERENCES {(MetadataOptions.SkipSchemaName ? null : BeginQuote + constraint.RefTableSchema + EndQuote + ".")}{BeginQuote}{constraint.RefTable}{EndQuote}({BeginQuote}{constraint.RefColumn}{EndQuote})";
        }
        else if (constraint.ConstraintType == CONSTRAINT_TYPE_CHECK)
        {
            constraintString = $"ALTER TABLE {tableFullname} ADD CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote} CHECK ({constraint.CheckCondition})";
        }
        else
        {
            constraintString = $"ALTER TABLE {tableFullname} ADD CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote} {constraint.ConstraintType} ({constraint.GetColumnsString()})";
        }
        if (!MetadataOptions.SkipObjectExistenceCheck)
        { 
            // The whole statement is escaped, because a check condition can contain string
            // literals. A condition STATUS IN ('A') is written inside the literal as ''A''.
            sb.AppendLine($"""
BEGIN
    EXECUTE IMMEDIATE '{constraintString.Replace("'", "''")}';
EXCEPTION
    WHEN OTHERS THEN 
        IF SQLCODE NOT IN (-2260, -2264, -2275) THEN RAISE; END IF; 
END;
/
""");
        }
        else
            sb.Append($"{constraintString};");
        string result = sb.ToString();
        OnUpdateScriptPartCreated(UpdateScriptType.CreateConstraint, constraint, result);
        return result;
    }
    /// <summary>
    /// Drops a constraint by name on its table. The wrapped form re-raises every error except
    /// SQLCODE -2443.
    /// </summary>
    public override string GenerateDropScript(ConstraintMetadata constraint)
    {
        var sb = new StringBuilder();
        string tableFullname = GetTableFullname(constraint, true);
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            sb.AppendLine($"""
BEGIN
    EXECUTE IMMEDIATE 'ALTER TABLE {tableFullname} DROP CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote}';
EXCEPTION
    WHEN OTHERS THEN 
        IF SQLCODE != -2443 THEN RAISE; END IF;
END;
/
""");
        }
        else
            sb.Append($"ALTER TABLE {tableFullname} DROP CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote};");
        string result = sb.ToString();
        OnUpdateScriptPartCreated(UpdateScriptType.DropConstraint, constraint, result);
        return result;
    }
    /// <summary>
    /// Renames a constraint with an optional message first. It ignores SQLCODE -2443 and does not
    /// call OnUpdateScriptPartCreated.
    /// </summary>
    public override string GenerateRenameScript(ConstraintMetadata constraint, string newConstraintName)
    {
        var sb = new StringBuilder();
        string tableFullname = GetTableFullname(constraint, true);
        if (!MetadataOptions.SkipComments)
        {
            sb.AppendLine($"BEGIN DBMS_OUTPUT.PUT_LINE('Rename constraint {tableFullname}.{BeginQuote}{constraint.ConstraintName}{EndQuote} to {tableFullname}.{BeginQuote}{newConstraintName}{EndQuote}'); END;");
        }
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            sb.AppendLine($"""
BEGIN
    EXECUTE IMMEDIATE 'ALTER TABLE {tableFullname} RENAME CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote} TO {BeginQuote}{newConstraintName}{EndQuote}';
EXCEPTION
    WHEN OTHERS THEN 
        IF SQLCODE != -2443 THEN RAISE; END IF;
END;
/
""");
        }
        else
            sb.Append($"ALTER TABLE {tableFullname} RENAME CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote} TO {BeginQuote}{newConstraintName}{EndQuote};");
        return sb.ToString();
    }
    /// <summary>
    /// A non-unique index leaves an empty slot, which gives two spaces between CREATE and INDEX.
    /// Oracle accepts that. The statement is not escaped before it goes into the literal, and the
    /// wrapped form ignores only SQLCODE -955.
    /// </summary>
    public override string GenerateCreateScript(IndexMetadata index)
    {
        var sb = new StringBuilder();
        string indCreate = $"CREATE {(index.IsUnique ? "UNIQUE" : "")} INDEX {BeginQuote}{index.IndexName}{EndQuote} ON {GetTableFullname(index, true)}({index.GetColumnsString()})";
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            sb.AppendLine($"""
BEGIN
    EXECUTE IMMEDIATE '{indCreate}';
EXCEPTION
    WHEN OTHERS THEN 
        IF SQLCODE != -955 THEN RAISE; END IF;
END;
/
""");
        }
        else
            sb.Append($"{indCreate};");
        string result = sb.ToString();
        OnUpdateScriptPartCreated(UpdateScriptType.CreateIndex, index, result);
        return result;
    }

    /// <summary>
    /// The index name is written without a schema, so it resolves in the schema of the session that
    /// runs the script. The wrapped form ignores only SQLCODE -1418.
    /// </summary>
    public override string GenerateDropScript(IndexMetadata index)
    {
        var sb = new StringBuilder();
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            sb.AppendLine($"""
BEGIN
    EXECUTE IMMEDIATE 'DROP INDEX {BeginQuote}{index.IndexName}{EndQuote}';
EXCEPTION
    WHEN OTHERS THEN
        IF SQLCODE != -1418 THEN RAISE; END IF;
END;
/
""");
        }
        else
            sb.Append($"DROP INDEX {BeginQuote}{index.IndexName}{EndQuote};");
        string result = sb.ToString();
        OnUpdateScriptPartCreated(UpdateScriptType.DropIndex, index, result);
        return result;
    }

    /// <summary>
    /// Writes any FunctionDefinition first; triggers read by GetAllTriggers never carry one. It
    /// then builds CREATE OR REPLACE TRIGGER from the timing, event list and table, always as a row
    /// trigger, and wraps the stored body in BEGIN ... END. In the wrapped form only the body has
    /// its quotes doubled, and SQLCODE -4080 is ignored.
    /// </summary>
    public override string GenerateCreateScript(TriggerMetadata trigger)
    {
        var sb = new StringBuilder();
        string tableFullname = GetTableFullname(trigger, true);
        if (!string.IsNullOrWhiteSpace(trigger.FunctionDefinition))
        {
            sb.AppendLine($"{trigger.FunctionDefinition}");
        }
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            sb.AppendLine($"""
BEGIN
    EXECUTE IMMEDIATE 'CREATE OR REPLACE TRIGGER {BeginQuote}{trigger.TriggerName}{EndQuote} {trigger.Timing} {GetTriggerEventList(trigger)} ON {tableFullname} FOR EACH ROW BEGIN {trigger.Definition?.Replace("'", "''")} END;';
EXCEPTION
    WHEN OTHERS THEN
        IF SQLCODE != -4080 THEN RAISE; END IF;
END;
/
""");
        }
        else
        {
            sb.Append($"CREATE OR REPLACE TRIGGER {BeginQuote}{trigger.TriggerName}{EndQuote} {trigger.Timing} {GetTriggerEventList(trigger)} ON {tableFullname} FOR EACH ROW BEGIN {trigger.Definition} END;");
        }
        string result = sb.ToString();
        OnUpdateScriptPartCreated(UpdateScriptType.CreateTrigger, trigger, result);

        return result;
    }
    /// <summary>
    /// Drops a trigger by name without a schema. The wrapped form ignores only SQLCODE -4080.
    /// </summary>
    public override string GenerateDropScript(TriggerMetadata trigger)
    {
        var sb = new StringBuilder();
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            sb.AppendLine($"""
BEGIN
    EXECUTE IMMEDIATE 'DROP TRIGGER {BeginQuote}{trigger.TriggerName}{EndQuote}';
EXCEPTION
    WHEN OTHERS THEN
        IF SQLCODE != -4080 THEN RAISE; END IF;
END;
/
""");
        }
        else
            sb.Append($"DROP TRIGGER {BeginQuote}{trigger.TriggerName}{EndQuote};");
        string result = sb.ToString();
        OnUpdateScriptPartCreated(UpdateScriptType.DropTrigger, trigger, result);
        return result;
    }

    /// <summary>
    /// The definition is the complete DDL text read from get_ddl, so it runs as one EXECUTE
    /// IMMEDIATE with its quotes doubled. A null definition writes empty quotes. The wrapped form
    /// ignores only SQLCODE -955.
    /// </summary>
    public override string GenerateCreateScript(FunctionMetadata function)
    {
        var sb = new StringBuilder();
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            sb.AppendLine($"""
BEGIN
    EXECUTE IMMEDIATE '{function.Definition?.Replace("'", "''")}';
EXCEPTION
    WHEN OTHERS THEN
        IF SQLCODE != -955 THEN RAISE; END IF;
END;
/
""");
        }
        else
            sb.Append($"{function.Definition}");
        string result = sb.ToString();
        OnUpdateScriptPartCreated(UpdateScriptType.CreateFunction, function, result);
        return result;
    }
    /// <summary>
    /// Drops the object with DROP FUNCTION, using the schema-qualified name from GetTableFullname.
    /// The wrapped form ignores only SQLCODE -4043.
    /// </summary>
    public override string GenerateDropScript(FunctionMetadata function)
    {
        var sb = new StringBuilder();
        string funcFullname = GetTableFullname(function, true);
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            sb.AppendLine($"""
BEGIN
    EXECUTE IMMEDIATE 'DROP FUNCTION {funcFullname}';
EXCEPTION
    WHEN OTHERS THEN
        IF SQLCODE != -4043 THEN RAISE; END IF;
END;
/
""");
        }
        else
            sb.Append($"DROP FUNCTION {funcFullname};");
        string result = sb.ToString();
        OnUpdateScriptPartCreated(UpdateScriptType.DropFunction, function, result);
        return result;
    }
    /// <summary>
    /// Switches on the letter set by GetAllFunctions. 'f' gives a SELECT of the function from DUAL,
    /// and 'p' gives an anonymous block that calls the procedure with empty parentheses. Neither
    /// form passes arguments. Any other value throws NotSupportedException with that value as its
    /// message.
    /// </summary>
    public override string SelectQuery(FunctionMetadata function)
    {
        switch (function.FunctionType)
        {
            case "f":
                return $"SELECT {GetTableFullname(function, true)} FROM DUAL";
            case "p":
                return $"BEGIN {GetTableFullname(function, true)}(); END;";
            default:
                throw new NotSupportedException(function.FunctionType);
        }
    }
    /// <summary>
    /// Same pattern as the function create: the full stored DDL runs through EXECUTE IMMEDIATE with
    /// quotes doubled, and SQLCODE -955 is ignored. The plain form writes the definition with no
    /// added terminator.
    /// </summary>
    public override string GenerateCreateScript(StoredProcedureMetadata storedProcedure)
    {
        var sb = new StringBuilder();
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            sb.AppendLine($"""
BEGIN
    EXECUTE IMMEDIATE '{storedProcedure.Definition?.Replace("'", "''")}';
EXCEPTION
    WHEN OTHERS THEN
        IF SQLCODE != -955 THEN RAISE; END IF;
END;
/
""");
        }
        else
            sb.Append($"{storedProcedure.Definition}");
        string result = sb.ToString();
        OnUpdateScriptPartCreated(UpdateScriptType.CreateStoredProcedure, storedProcedure, result);
        return result;
    }

    /// <summary>
    /// Drops a procedure by its schema-qualified name. The wrapped form ignores only SQLCODE -4043.
    /// </summary>
    public override string GenerateDropScript(StoredProcedureMetadata storedProcedure)
    {
        var sb = new StringBuilder();
        string spFullName = GetTableFullname(storedProcedure, true);
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            sb.AppendLine($"""
BEGIN
    EXECUTE IMMEDIATE 'DROP PROCEDURE {spFullName}';
EXCEPTION
    WHEN OTHERS THEN
        IF SQLCODE != -4043 THEN RAISE; END IF;
END;
/
""");
        }
        else
            sb.Append($"DROP PROCEDURE {spFullName};");
        string result = sb.ToString();
        OnUpdateScriptPartCreated(UpdateScriptType.DropStoredProcedure, storedProcedure, result);
        return result;
    }
    /// <summary>
    /// Writes a call with empty parentheses, so a procedure with required parameters would fail
    /// when the text is run.
    /// </summary>
    public override string SelectQuery(StoredProcedureMetadata storedProcedure)
    {
        return $"BEGIN {GetTableFullname(storedProcedure, true)}(); END;";
    }
    /// <summary>
    /// Runs the view DDL read from get_ddl. The wrapped form doubles its quotes and ignores only
    /// SQLCODE -942. The plain form writes the definition as it is, with no semicolon added.
    /// </summary>
    public override string GenerateCreateScript(ViewMetadata view)
    {
        var sb = new StringBuilder();
        string tableFullname = GetTableFullname(view, true);
        if (!MetadataOptions.SkipObjectExistenceCheck) // https://dba.stackexchange.com/questions/15981/create-or-replace-view-if-not-exists
        {
            sb.AppendLine($"""
BEGIN
    EXECUTE IMMEDIATE '{view.Definition?.Replace("'", "''")}';
EXCEPTION
    WHEN OTHERS THEN
        IF SQLCODE != -942 THEN RAISE; END IF;
END;
/
""");
        }
        else
        {
            sb.Append($"""
{view.Definition}
""");
        }
        string result = sb.ToString();
        OnUpdateScriptPartCreated(UpdateScriptType.CreateView, view, result);
        return result;
    }
    /// <summary>
    /// Drops a view by its full name. The wrapped form ignores only SQLCODE -942 and re-raises
    /// every other error.
    /// </summary>
    public override string GenerateDropScript(ViewMetadata view)
    {
        var sb = new StringBuilder();
        string tableFullname = GetTableFullname(view, true);
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            sb.AppendLine($"""
BEGIN
    EXECUTE IMMEDIATE 'DROP VIEW {tableFullname}';
EXCEPTION
    WHEN OTHERS THEN
        IF SQLCODE != -942 THEN RAISE; END IF;
END;
/
""");
        }
        else
            sb.Append($"DROP VIEW {tableFullname};");
        string result = sb.ToString();
        OnUpdateScriptPartCreated(UpdateScriptType.DropView, view, result);
        return result;

    }
}
