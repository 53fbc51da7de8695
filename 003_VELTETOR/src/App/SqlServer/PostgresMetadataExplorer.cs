/*
 * Reads PostgreSQL catalog metadata into model objects and turns those objects back into DDL and
 * data scripts. Each GetAll* method builds a NOT IN filter from the ignore options and opens a
 * connection through Connection(). It then maps reader rows to metadata objects, folding several
 * rows of one index or constraint into one object. The Generate* methods write CREATE, ALTER,
 * DROP, RENAME and INSERT text, adding existence checks, quotes and comments as MetadataOptions
 * allow, and many of them report the finished part through OnUpdateScriptPartCreated. Besides the
 * options, the lazily built data source is the state shared across calls.
 */
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.MetadataExplorer.Utils;
using Npgsql;
using System.Data;
using System.Text;

namespace App.SqlServer;

/// <summary>
/// Implements IMetadataExplorer for PostgreSQL on top of BaseMetadataExplorer and relies on
/// inherited members such as ConnectionString, MetadataOptions, BoundarySep, GetTableFullname and
/// OnUpdateScriptPartCreated.
/// </summary>
internal class PostgresMetadataExplorer : BaseMetadataExplorer, IMetadataExplorer
{
    public const string DefaultSchemaName = "default";
    /// <summary>
    /// Built on the first call to Connection() and reused afterwards, so every later query draws
    /// its connections from the same data source and its pool.
    /// </summary>
    private NpgsqlDataSource? _dataSource;

    /// <summary>
    /// Constraint type texts as information_schema reports them. They are pasted into the catalog
    /// queries and also compared with ConstraintType values, so changing one changes both the SQL
    /// filter and the matching in the script generators.
    /// </summary>
    private const string CASCADE = "CASCADE";
    private const string PRIMARY_KEY = "PRIMARY KEY";
    private const string FOREIGN_KEY = "FOREIGN KEY";
    private const string CHECK = "CHECK";
    private const string NOT_NULL = "NOT NULL";

    public PostgresMetadataExplorer(string connectionString, IMetadataOptions metadataOptions)
        : base(connectionString, metadataOptions)
    { }

    /// <summary>
    /// This overload takes the connection pieces separately; the GetConnectionString override below
    /// maps them into an Npgsql connection string.
    /// </summary>
    public PostgresMetadataExplorer(IDatabaseConnection databaseConnection, IMetadataOptions metadataOptions)
        : base(databaseConnection, metadataOptions)
    { }

    protected override string GetDatabaseName()
    {
        // Takes the database name from the Database key of the stored connection string instead of
        // asking the server.
        return new NpgsqlConnectionStringBuilder(ConnectionString).Database;
    }

    protected override string GetConnectionString(IDatabaseConnection databaseConnection)
    {
        // Npgsql takes the timeout in whole seconds, so the base TimeSpan is rounded with
        // Math.Round, which rounds halves to even: 15.4 seconds becomes 15 and 14.5 becomes 14.
        // Pooling lets the many short using blocks in this class reuse physical connections.
        var builder = new NpgsqlConnectionStringBuilder
        {
            Host = databaseConnection.ServerName,
            Port = databaseConnection.Port,
            Username = databaseConnection.Login,
            Password = databaseConnection.Password,
            Database = databaseConnection.DatabaseName,
            Timeout = (int)Math.Round(DEFAULT_CONNECTION_TIMEOUT.TotalSeconds),
            Encoding = Encoding.UTF8.WebName,
            Pooling = true
        };

        return builder.ConnectionString;
    }

    /// <summary>
    /// Returns a connection that is already open. Each caller owns it and disposes it with using,
    /// which hands it back to the data source. The data source itself is created only on the first
    /// call.
    /// </summary>
    private NpgsqlConnection Connection()
    {
        if (_dataSource == null)
        {
            var dataSourceBuilder = new NpgsqlDataSourceBuilder(ConnectionString);
            // Registers the NetTopologySuite plugin so PostGIS geometry columns can be read, for
            // example when ExecuteQuery fills a DataTable from a table with spatial columns.
            dataSourceBuilder.UseNetTopologySuite();

            _dataSource = dataSourceBuilder.Build();
        }

        return _dataSource.OpenConnection();
    }

    /// <summary>
    /// Lists schema names from information_schema.schemata, leaving out each system or extension
    /// schema whose ignore option is set.
    /// </summary>
    protected override IEnumerable<SchemaMetadata> GetAllSchemas()
    {
        var list = new List<SchemaMetadata>();

        // Each option fills one slot of the NOT IN list. When the option is off the variable stays
        // null, C# interpolates it as nothing, and that name is no longer filtered out. The same
        // pattern repeats in every GetAll* method below.
        string? ignorePostgisSpatialSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_Spatial)
            ignorePostgisSpatialSchema = "spatial_ref_sys";

        string? ignorePgCatalogSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_PgCatalog)
            ignorePgCatalogSchema = "pg_catalog";

        string? ignorePgToastSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_PgToast)
            ignorePgToastSchema = "pg_toast";

        string? ignoreGstInformationSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_InformationSchema)
            ignoreGstInformationSchema = "information_schema";

        string? ignoreTimescaleDbSchema = null;
        if (MetadataOptions.IgnoreExtension_Postgres_TimescaleDb)
            ignoreTimescaleDbSchema = "timescaledb_information";

        // Five slots, one per option. spatial_ref_sys and timescaledb_information are compared
        // here as schema names. The values are literals pasted into the SQL text, not bound
        // parameters.
        string query = $"""
            SELECT
                schema_name
            FROM information_schema.schemata
            WHERE schema_name NOT IN ('{ignorePostgisSpatialSchema}', '{ignorePgCatalogSchema}', '{ignorePgToastSchema}', '{ignoreGstInformationSchema}', '{ignoreTimescaleDbSchema}')
            """;

        using var connection = Connection();
        using var command = new NpgsqlCommand(query, connection);
        using var reader = command.ExecuteReader();

        while (reader.Read())
        {
            var schemaName = reader.GetString(0);

            list.Add(new SchemaMetadata(this, schemaName));
        }

        // The list is wrapped read-only, so callers cannot add to it through the returned value.
        // The other GetAll* methods return their lists the same way.
        return list.AsReadOnly();
    }

    /// <summary>
    /// Reads user tables from pg_stat_user_tables, one row per table with its schema and relation
    /// name. Unlike GetAllSchemas, the filter also compares the schema name with extension names
    /// such as postgis and unaccent, so a schema carrying such a name is skipped when its option is
    /// on.
    /// </summary>
    protected override IEnumerable<TableMetadata> GetAllTables()
    {
        var list = new List<TableMetadata>();

        using var connection = Connection();

        string? ignorePostgisExtension = null;
        if (MetadataOptions.IgnoreExtension_Postgres_Postgis)
            ignorePostgisExtension = "postgis";

        string? ignoreUnaccentExtension = null;
        if (MetadataOptions.IgnoreExtension_Postgres_Unaccent)
            ignoreUnaccentExtension = "unaccent";

        string? ignoreTimescaleDbExtension = null;
        if (MetadataOptions.IgnoreExtension_Postgres_TimescaleDb)
            ignoreTimescaleDbExtension = "timescaledb";

        string? ignorePostgisSpatialSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_Spatial)
            ignorePostgisSpatialSchema = "spatial_ref_sys";

        string? ignorePgCatalogSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_PgCatalog)
            ignorePgCatalogSchema = "pg_catalog";

        string? ignorePgToastSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_PgToast)
            ignorePgToastSchema = "pg_toast";

        string? ignoreGstInformationSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_InformationSchema)
            ignoreGstInformationSchema = "information_schema";

        string query = $"""
            SELECT
                schemaname,
                relname as TABLE_NAME
            FROM pg_stat_user_tables
            WHERE schemaname NOT IN ('{ignorePostgisExtension}', '{ignoreUnaccentExtension}', '{ignoreTimescaleDbExtension}', '{ignorePostgisSpatialSchema}', '{ignorePgCatalogSchema}', '{ignorePgToastSchema}', '{ignoreGstInformationSchema}')
            """;

        using var command = new NpgsqlCommand(query, connection);
        using var reader = command.ExecuteReader();

        while (reader.Read())
        {
            string schemaName = reader.GetString(0);
            var tableName = reader.GetString(1);

            list.Add(new TableMetadata(this, schemaName, tableName));
        }

        return list.AsReadOnly();
    }

    /// <summary>
    /// Reads one row per column with its type text, nullability, default, owning table, collation,
    /// ordinal position and primary or foreign key flags. Key flags come from joining
    /// key_column_usage to table_constraints, limited to the four constraint types named in the
    /// constants.
    /// </summary>
    protected override IEnumerable<ColumnMetadata> GetAllColumns()
    {
        var list = new List<ColumnMetadata>();

        string? ignorePostgisSpatialSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_Spatial)
            ignorePostgisSpatialSchema = "spatial_ref_sys";

        string? ignorePgCatalogSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_PgCatalog)
            ignorePgCatalogSchema = "pg_catalog";

        string? ignorePgToastSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_PgToast)
            ignorePgToastSchema = "pg_toast";

        string? ignoreGstInformationSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_InformationSchema)
            ignoreGstInformationSchema = "information_schema";

        // The type column appends the length to varchar and char types: a varchar column with
        // character_maximum_length 50 gives varchar(50), a bpchar(3) column also matches the regex
        // and gives bpchar(3), and int4 stays int4. is_nullable YES or NO is turned into a real
        // boolean here, so GetBoolean can read it.
        string query = $"""
            SELECT
                cols.column_name,
                (cols.udt_name || CASE WHEN cols.udt_name ~ '(varchar|char)' AND cols.character_maximum_length IS NOT NULL THEN '(' || cols.character_maximum_length || ')' ELSE '' END) AS type,
                cols.data_type,
                (CASE WHEN cols.is_nullable = 'YES' THEN true ELSE false END) AS isnullable,
                cols.column_default,
                cols.table_schema,
                cols.table_name,
                (CASE WHEN cols.collation_name IS NOT NULL THEN cols.collation_name ELSE NULL END) AS collation_name,
                cols.ordinal_position,
                COALESCE(tc.constraint_type = '{PRIMARY_KEY}', false) AS is_primary_key,
                COALESCE(tc.constraint_type = '{FOREIGN_KEY}', false) AS is_foreign_key
            FROM information_schema.columns cols
                LEFT JOIN
                information_schema.key_column_usage kcu ON cols.table_schema = kcu.table_schema AND cols.table_name = kcu.table_name AND cols.column_name = kcu.column_name
                LEFT JOIN
                information_schema.table_constraints tc ON kcu.table_schema = tc.table_schema AND kcu.table_name = tc.table_name AND kcu.constraint_name = tc.constraint_name AND tc.constraint_type IN ('{PRIMARY_KEY}', '{FOREIGN_KEY}', '{CHECK}', '{NOT_NULL}')
                LEFT JOIN information_schema.character_sets cs ON cols.character_set_catalog = cs.character_set_catalog AND cols.character_set_schema = cs.character_set_schema AND cols.character_set_name = cs.character_set_name
            WHERE cols.table_schema NOT IN (
                '{ignorePostgisSpatialSchema}',
                '{ignorePgCatalogSchema}',
                '{ignorePgToastSchema}',
                '{ignoreGstInformationSchema}')
            """;

        using var connection = Connection();
        using var command = new NpgsqlCommand(query, connection);
        using var reader = command.ExecuteReader();

        while (reader.Read())
        {
            var columnName = reader.GetString(0);
            // The built type text is preferred; data_type is the fallback only when that
            // expression comes back NULL.
            var dataType = reader.IsDBNull(1) ? reader.GetString(2) : reader.GetString(1);
            var isNullable = reader.GetBoolean(3);
            var columnDefault = reader.IsDBNull(4) ? null : reader.GetString(4);
            var schemaName = reader.GetString(5);
            var tableName = reader.GetString(6);
            var collation = reader.IsDBNull(7) ? null : reader.GetString(7);
            var ordinalPosition = reader.GetInt32(8);
            bool isPrimaryKey = reader.GetBoolean(9);
            bool isForeignKey = reader.GetBoolean(10);

            // A collation reported with the text NOT NULL is treated as no collation, so the
            // script generators write no COLLATE clause for it.
            if (collation == NOT_NULL)
                collation = null;

            list.Add(new ColumnMetadata(this, schemaName, tableName, columnName, dataType, isNullable, columnDefault,
                collation, ordinalPosition, isPrimaryKey, isForeignKey));
        }

        return list.AsReadOnly();
    }

    /// <summary>
    /// Reads index definitions from pg_index with one row per indexed column, then folds rows of
    /// the same index into one IndexMetadata whose columns follow the index key order.
    /// </summary>
    protected override IEnumerable<IndexMetadata> GetAllIndexes()
    {
        var list = new List<IndexMetadata>();

        string? ignorePostgisSpatialSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_Spatial)
            ignorePostgisSpatialSchema = "spatial_ref_sys";

        string? ignorePgCatalogSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_PgCatalog)
            ignorePgCatalogSchema = "pg_catalog";

        string? ignorePgToastSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_PgToast)
            ignorePgToastSchema = "pg_toast";

        string? ignoreGstInformationSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_InformationSchema)
            ignoreGstInformationSchema = "information_schema";

        // a.attnum = ANY(ix.indkey) expands each index into its key columns, and array_position in
        // the ORDER BY keeps them in key order. For an index on (b, a), indkey lists b's number
        // first, so the rows arrive b then a and AddColumn appends them in that order. Primary key
        // indexes are included and flagged through indisprimary.
        string query = $"""
            SELECT
                i.relname AS IndexName,
                a.attname AS ColumnName,
                ix.indisunique AS IsUnique,
                ix.indisprimary AS IsPrimaryKey,
                n.nspname AS TABLE_SCHEMA,
                t.relname AS TABLE_NAME
            FROM pg_catalog.pg_index ix
                INNER JOIN pg_catalog.pg_class t ON t.oid = ix.indrelid
                INNER JOIN pg_catalog.pg_class i ON i.oid = ix.indexrelid
                INNER JOIN pg_catalog.pg_namespace n ON n.oid = t.relnamespace
                INNER JOIN pg_catalog.pg_attribute a ON a.attrelid = t.oid AND a.attnum = ANY(ix.indkey)
            WHERE n.nspname NOT IN ('{ignorePostgisSpatialSchema}', '{ignorePgCatalogSchema}', '{ignorePgToastSchema}','{ignoreGstInformationSchema}')
            ORDER BY n.nspname, t.relname, i.relname, array_position(ix.indkey::smallint[], a.attnum);
            """;

        using var connection = Connection();
        using var command = new NpgsqlCommand(query, connection);
        using var reader = command.ExecuteReader();

        while (reader.Read())
        {
            string indexName = reader.GetString(0);
            string columnName = reader.GetString(1);
            bool isUnique = reader.GetBoolean(2);
            bool isPrimaryKey = reader.GetBoolean(3);
            var schemaName = reader.GetString(4);
            var tableName = reader.GetString(5);

            // An index is identified by schema, table and name together. The first row creates the
            // object with its first column and each later row adds one more column. The search
            // scans the whole list, so it does not depend on the ORDER BY keeping rows of one
            // index together.
            var building = list.FirstOrDefault(t => t.IndexName == indexName && t.SchemaName == schemaName && t.TableName == tableName);

            if (building == null)
            {
                list.Add(new IndexMetadata(this, schemaName, tableName, indexName, columnName, isUnique, isPrimaryKey));
            }
            else
            {
                building.AddColumn(columnName);
            }
        }

        return list.AsReadOnly();
    }

    /// <summary>
    /// Reads every table constraint with its key column, type, check clause and, for foreign keys,
    /// the referenced schema, table and column. Rows sharing a constraint name, schema and table
    /// are folded into one ConstraintMetadata.
    /// </summary>
    protected override IEnumerable<ConstraintMetadata> GetAllConstraints()
    {
        var list = new List<ConstraintMetadata>();

        string? ignorePostgisSpatialSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_Spatial)
            ignorePostgisSpatialSchema = "spatial_ref_sys";

        string? ignorePgCatalogSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_PgCatalog)
            ignorePgCatalogSchema = "pg_catalog";

        string? ignorePgToastSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_PgToast)
            ignorePgToastSchema = "pg_toast";

        string? ignoreGstInformationSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_InformationSchema)
            ignoreGstInformationSchema = "information_schema";

        // The kf subquery keeps only key_column_usage rows with position_in_unique_constraint set,
        // which PostgreSQL fills only for foreign key columns, and pairs them with
        // constraint_column_usage to find the referenced column. Primary key and unique
        // constraints therefore get NULL reference fields. Check constraints have no
        // key_column_usage row, so their column is NULL and only check_clause is set.
        string query = $"""
            SELECT
                tc.constraint_name as constraint_name,
                kcu.column_name as column_name,
                tc.constraint_type as constraint_type,
                kf.foreign_table_schema AS ref_table_schema,
                kf.foreign_table_name AS ref_table,
                kf.foreign_column AS ref_column,
                cc.check_clause as check_clause,
                tc.table_schema as table_schema,
                tc.table_name as table_name
            FROM information_schema.table_constraints tc
                LEFT JOIN information_schema.key_column_usage kcu ON tc.constraint_name = kcu.constraint_name AND tc.table_schema = kcu.table_schema AND tc.table_name = kcu.table_name
                LEFT JOIN information_schema.check_constraints cc ON cc.constraint_name = tc.constraint_name AND cc.constraint_schema = tc.table_schema
                LEFT JOIN (
                SELECT
                    kcu.table_schema AS table_schema,
                    kcu.table_name AS table_name,
                    kcu.column_name AS column_name,
                    kcu.constraint_name as constraint_name,
                    kcu.position_in_unique_constraint as position_in_unique_constraint,
                    ccu.column_name AS foreign_column,
                    ccu.table_schema AS foreign_table_schema,
                    ccu.table_name AS foreign_table_name
                FROM
                    information_schema.key_column_usage AS kcu
                    INNER JOIN information_schema.constraint_column_usage AS ccu
                    ON kcu.constraint_name = ccu.constraint_name
                WHERE kcu.position_in_unique_constraint IS NOT NULL
                ) kf ON tc.constraint_name = kf.constraint_name AND tc.table_schema = kf.table_schema AND tc.table_name = kf.table_name
            WHERE tc.constraint_schema NOT IN ('{ignorePostgisSpatialSchema}', '{ignorePgCatalogSchema}', '{ignorePgToastSchema}', '{ignoreGstInformationSchema}');
            """;

        using var connection = Connection();
        using var command = new NpgsqlCommand(query, connection);
        using var reader = command.ExecuteReader();

        while (reader.Read())
        {
            // Only the constraint name and type and the owning schema and table are read without a
            // null check; every other field can be NULL depending on the constraint type.
            var auxRow = new
            {
                ConstraintName = reader.GetString(0),
                ColumnName = reader.IsDBNull(1) ? null : reader.GetString(1),
                ConstraintType = reader.GetString(2),
                RefTableSchema = reader.IsDBNull(3) ? null : reader.GetString(3),
                RefTableName = reader.IsDBNull(4) ? null : reader.GetString(4),
                RefColumnName = reader.IsDBNull(5) ? null : reader.GetString(5),
                CheckCondition = reader.IsDBNull(6) ? null : reader.GetString(6),
                SchemaName = reader.GetString(7),
                TableName = reader.GetString(8)
            };

            // A constraint over two columns arrives as two rows. The second row contributes only
            // its column name; the type, reference and check fields of the first row are kept.
            var building = list.FirstOrDefault(t => t.ConstraintName == auxRow.ConstraintName && t.SchemaName == auxRow.SchemaName && t.TableName == auxRow.TableName);

            if (building != null)
            {
                building.AddColumn(auxRow.ColumnName);
            }
            else
            {
                list.Add(new ConstraintMetadata(this, auxRow.SchemaName, auxRow.TableName, auxRow.ConstraintName, auxRow.ColumnName, auxRow.ConstraintType, auxRow.RefTableSchema, auxRow.RefTableName, auxRow.RefColumnName, auxRow.CheckCondition));
            }

        }

        return list.AsReadOnly();
    }

    /// <summary>
    /// Reads triggers from information_schema.triggers, which has one row per trigger and event,
    /// and merges them into one TriggerMetadata each with a flag per event.
    /// </summary>
    protected override IEnumerable<TriggerMetadata> GetAllTriggers()
    {
        var list = new List<TriggerMetadata>();

        string? ignorePostgisSpatialSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_Spatial)
            ignorePostgisSpatialSchema = "spatial_ref_sys";

        string? ignorePgCatalogSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_PgCatalog)
            ignorePgCatalogSchema = "pg_catalog";

        string? ignorePgToastSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_PgToast)
            ignorePgToastSchema = "pg_toast";

        string? ignoreGstInformationSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_InformationSchema)
            ignoreGstInformationSchema = "information_schema";

        // Grouping by name, table, timing and statement, combined with bool_or, merges the event
        // rows: a trigger fired on INSERT OR UPDATE comes as two rows and leaves as one row with
        // is_insert and is_update both true. function_name, function_definition and
        // action_statement are all filled from action_statement.
        string query = $"""
            SELECT
                trigger_name,
                event_object_schema as table_schema,
                event_object_table as table_name,
                action_timing = 'BEFORE' as is_before,
                bool_or(event_manipulation ILIKE '%UPDATE%') AS is_update,
                bool_or(event_manipulation ILIKE '%DELETE%') AS is_delete,
                bool_or(event_manipulation ILIKE '%TRUNCATE%') AS is_truncate,
                action_timing as timing,
                bool_or(event_manipulation ILIKE '%INSERT%') AS is_insert,
                action_statement as function_name,
                action_statement as function_definition,
                action_statement as action_statement
            FROM information_schema.triggers
            WHERE event_object_schema NOT IN ('{ignorePostgisSpatialSchema}', '{ignorePgCatalogSchema}', '{ignorePgToastSchema}', '{ignoreGstInformationSchema}')
            GROUP BY trigger_name, event_object_schema, event_object_table, action_timing, action_statement;
            """;

        using var connection = Connection();
        using var command = new NpgsqlCommand(query, connection);
        using var reader = command.ExecuteReader();

        while (reader.Read())
        {
            string triggerName = reader.GetString(0);
            string schemaName = reader.GetString(1);
            string tableName = reader.GetString(2);
            bool isBefore = reader.GetBoolean(3);
            bool isUpdate = reader.GetBoolean(4);
            bool isDelete = reader.GetBoolean(5);
            bool isTruncate = reader.GetBoolean(6);
            string timing = reader.GetString(7);
            bool isInsert = reader.GetBoolean(8);
            string functionName = reader.GetString(9);
            string functionDefinition = reader.GetString(10);
            string actionStatement = reader.GetString(11);

            list.Add(new TriggerMetadata(this, schemaName, tableName, triggerName,
                isUpdate, isDelete, isBefore, timing, isInsert, functionName, isTruncate, functionDefinition, actionStatement));
        }

        return list.AsReadOnly();
    }

    /// <summary>
    /// Lists plain functions with their argument list and result type text, leaving out the schemas
    /// named by the ignore options, extension names included.
    /// </summary>
    protected override IEnumerable<FunctionMetadata> GetAllFunctions()
    {
        var list = new List<FunctionMetadata>();

        string? ignorePostgisExtension = null;
        if (MetadataOptions.IgnoreExtension_Postgres_Postgis)
            ignorePostgisExtension = "postgis";

        string? ignoreUnaccentExtension = null;
        if (MetadataOptions.IgnoreExtension_Postgres_Unaccent)
            ignoreUnaccentExtension = "unaccent";

        string? ignoreTimescaleDbExtension = null;
        if (MetadataOptions.IgnoreExtension_Postgres_TimescaleDb)
            ignoreTimescaleDbExtension = "timescaledb";

        string? ignorePostgisSpatialSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_Spatial)
            ignorePostgisSpatialSchema = "spatial_ref_sys";

        string? ignorePgCatalogSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_PgCatalog)
            ignorePgCatalogSchema = "pg_catalog";

        string? ignorePgToastSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_PgToast)
            ignorePgToastSchema = "pg_toast";

        string? ignoreGstInformationSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_InformationSchema)
            ignoreGstInformationSchema = "information_schema";

        // The def subquery tags each pg_proc row by prokind: f becomes FUNCTION and p becomes
        // PROCEDURE. Other kinds, such as aggregates and window functions, get NULL and fail the
        // WHERE test. The outer join back to pg_proc by oid supplies the oid that
        // pg_get_function_arguments and pg_get_function_result need.
        string query = $"""
            SELECT
                def.schema_name as schema_name,
                def.function_name as function_name,
                pg_get_function_arguments(p.oid) as argument_types,
                pg_get_function_result(p.oid) as return_type,
                def.proc_type as proc_type
            FROM (
                SELECT
                    p.proname as function_name,
                    p.oid as ID,
                    n.nspname as schema_name,
                    CASE
                        WHEN p.prokind = 'f' THEN 'FUNCTION'
                        WHEN p.prokind = 'p' THEN 'PROCEDURE'
                    END AS proc_type
                FROM pg_proc p
                    LEFT JOIN pg_namespace n ON p.pronamespace = n.oid
            ) as def
                LEFT JOIN pg_proc as p on p.oid = def.ID
            WHERE def.proc_type = 'FUNCTION'
                AND def.schema_name NOT IN ('{ignorePostgisExtension}', '{ignoreUnaccentExtension}', '{ignoreTimescaleDbExtension}', '{ignorePostgisSpatialSchema}', '{ignorePgCatalogSchema}', '{ignorePgToastSchema}', '{ignoreGstInformationSchema}');
            """;

        using var connection = Connection();
        using var command = new NpgsqlCommand(query, connection);
        using var reader = command.ExecuteReader();

        while (reader.Read())
        {
            string schemaName = reader.GetString(0);
            string functionName = reader.GetString(1);
            string argumentTypes = reader.IsDBNull(2) ? null : reader.GetString(2);
            string returnType = reader.IsDBNull(3) ? null : reader.GetString(3);
            string procType = reader.GetChar(4).ToString();

            list.Add(new FunctionMetadata(this, schemaName, functionName, argumentTypes, returnType, procType));
        }

        return list.AsReadOnly();
    }

    /// <summary>
    /// Lists stored procedures with their full definition and argument list. It uses the same def
    /// shape as GetAllFunctions but keeps PROCEDURE rows.
    /// </summary>
    protected override IEnumerable<StoredProcedureMetadata> GetAllStoredProcedures()
    {
        var list = new List<StoredProcedureMetadata>();

        string? ignorePostgisExtension = null;
        if (MetadataOptions.IgnoreExtension_Postgres_Postgis)
            ignorePostgisExtension = "postgis";

        string? ignoreUnaccentExtension = null;
        if (MetadataOptions.IgnoreExtension_Postgres_Unaccent)
            ignoreUnaccentExtension = "unaccent";

        string? ignoreTimescaleDbExtension = null;
        if (MetadataOptions.IgnoreExtension_Postgres_TimescaleDb)
            ignoreTimescaleDbExtension = "timescaledb";

        string? ignorePostgisSpatialSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_Spatial)
            ignorePostgisSpatialSchema = "spatial_ref_sys";

        string? ignorePgCatalogSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_PgCatalog)
            ignorePgCatalogSchema = "pg_catalog";

        string? ignorePgToastSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_PgToast)
            ignorePgToastSchema = "pg_toast";

        string? ignoreGstInformationSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_InformationSchema)
            ignoreGstInformationSchema = "information_schema";

        // pg_get_functiondef returns the complete CREATE OR REPLACE PROCEDURE text, and
        // GenerateCreateScript for stored procedures writes it back unchanged.
        string query = $"""
            SELECT
                def.schema_name as schema_name,
                def.function_name as function_name,
                pg_get_functiondef(p.oid) as function_definition,
                pg_get_function_arguments(p.oid) as argument_types
            FROM (
                SELECT
                    p.proname as function_name,
                    p.oid as ID,
                    n.nspname as schema_name,
                    CASE
                        WHEN p.prokind = 'f' THEN 'FUNCTION'
                        WHEN p.prokind = 'p' THEN 'PROCEDURE'
                    END AS proc_type
                FROM pg_proc p
                    LEFT JOIN pg_namespace n ON p.pronamespace = n.oid
            ) as def
                LEFT JOIN pg_proc as p on p.oid = def.ID
            WHERE def.proc_type = 'PROCEDURE'
                AND def.schema_name NOT IN ('{ignorePostgisExtension}', '{ignoreUnaccentExtension}', '{ignoreTimescaleDbExtension}', '{ignorePostgisSpatialSchema}', '{ignorePgCatalogSchema}', '{ignorePgToastSchema}', '{ignoreGstInformationSchema}');
            """;

        using var connection = Connection();
        using var command = new NpgsqlCommand(query, connection);
        using var reader = command.ExecuteReader();

        while (reader.Read())
        {
            string schemaName = reader.GetString(0);
            string procedureName = reader.GetString(1);
            string definition = reader.IsDBNull(2) ? null : reader.GetString(2);
            string argumentTypes = reader.IsDBNull(3) ? null : reader.GetString(3);

            list.Add(new StoredProcedureMetadata(this, schemaName, procedureName, definition, argumentTypes));
        }

        return list.AsReadOnly();
    }

    /// <summary>
    /// Reads views from information_schema.views with their schema, name and SELECT text, leaving
    /// out the ignored schemas and extension names.
    /// </summary>
    protected override IEnumerable<ViewMetadata> GetAllViews()
    {
        var list = new List<ViewMetadata>();

        string? ignorePostgisExtension = null;
        if (MetadataOptions.IgnoreExtension_Postgres_Postgis)
            ignorePostgisExtension = "postgis";

        string? ignoreUnaccentExtension = null;
        if (MetadataOptions.IgnoreExtension_Postgres_Unaccent)
            ignoreUnaccentExtension = "unaccent";

        string? ignoreTimescaleDbExtension = null;
        if (MetadataOptions.IgnoreExtension_Postgres_TimescaleDb)
            ignoreTimescaleDbExtension = "timescaledb";

        string? ignorePostgisSpatialSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_Spatial)
            ignorePostgisSpatialSchema = "spatial_ref_sys";

        string? ignorePgCatalogSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_PgCatalog)
            ignorePgCatalogSchema = "pg_catalog";

        string? ignorePgToastSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_PgToast)
            ignorePgToastSchema = "pg_toast";

        string? ignoreGstInformationSchema = null;
        if (MetadataOptions.IgnoreSchema_Postgres_InformationSchema)
            ignoreGstInformationSchema = "information_schema";

        // view_type labels a row Materialized View when the pg_matviews join finds a matching
        // schema and name, and View otherwise. Only the first three columns are passed on to
        // ViewMetadata.
        string query = $"""
            SELECT
                v.table_schema,
                v.table_name as view_name,
                v.view_definition,
                (CASE WHEN m.schemaname IS NOT NULL THEN 'Materialized View' ELSE 'View' END) as view_type
            FROM information_schema.views v
                LEFT JOIN pg_matviews m
                ON v.table_schema = m.schemaname
                AND v.table_name = m.matviewname
            WHERE v.table_schema NOT IN ('{ignorePostgisExtension}', '{ignoreUnaccentExtension}', '{ignoreTimescaleDbExtension}', '{ignorePostgisSpatialSchema}', '{ignorePgCatalogSchema}', '{ignorePgToastSchema}', '{ignoreGstInformationSchema}');
            """;

        using var connection = Connection();
        using var command = new NpgsqlCommand(query, connection);
        using var reader = command.ExecuteReader();

        while (reader.Read())
        {
            string schemaName = reader.GetString(0);
            string viewName = reader.GetString(1);
            string definition = reader.IsDBNull(2) ? null : reader.GetString(2);

            list.Add(new ViewMetadata(this, schemaName, viewName, definition));
        }

        return list.AsReadOnly();
    }

    /// <summary>
    /// Builds the expression used after USING in ALTER COLUMN ... TYPE. columnSource is the column
    /// as the opposite explorer describes it, and its mapped type chooses the cast.
    /// columnDestination supplies the target type. Numeric or logical sources, and any target
    /// outside the listed types, get a plain cast such as "qty"::bigint.
    /// </summary>
    private string GetDataTypeAlter(string columnName, ColumnMetadata columnSource, ColumnMetadata? columnDestination)
    {
        string result = null;

        if (TypeMapper.IsNumericOrLogicalSource(columnSource.DataTypeMap.Type))
        {
            result = $"{BeginQuote}{columnName}{EndQuote}::{columnDestination.DataType}";
        }
        else if (TypeMapper.IsTextType(columnSource.DataTypeMap.Type))
        {
            // The target type is compared in lower case, so INTEGER and integer take the same
            // branch. A text column holding ' 42 ' and '' cast to integer gives 42 and NULL.
            switch (columnDestination.DataType.ToLowerInvariant())
            {
                case "integer":
                case "smallint":
                case "bigint":
                case "boolean":
                case "numeric":
                case "double precision":
                case "float8":
                case "real":
                case "float4":
                    // Trims the text and turns an empty result into NULL before the cast, so signs,
                    // decimal points and true/false words keep their meaning; text that is no
                    // value of the type fails the cast.
                    result = $"NULLIF(TRIM({BeginQuote}{columnName}{EndQuote}), '')::{columnDestination.DataType}";
                    break;
                default:
                    result = $"{BeginQuote}{columnName}{EndQuote}::{columnDestination.DataType}";
                    break;
            }
        }
        else
        {
            result = $"{BeginQuote}{columnName}{EndQuote}::{columnDestination.DataType}";
        }

        return result;
    }

    /// <summary>
    /// Joins the event flags in a fixed order, INSERT, UPDATE, DELETE, TRUNCATE, whatever order
    /// they were read in. A trigger on update and insert becomes INSERT OR UPDATE, and with no flag
    /// set the result is empty text.
    /// </summary>
    private string GetPostgreSqlTriggerEvent(TriggerMetadata trigger)
    {
        List<string> arguments = new();

        if (trigger.IsInsert)
            arguments.Add("INSERT");

        if (trigger.IsUpdate)
            arguments.Add("UPDATE");

        if (trigger.IsDelete)
            arguments.Add("DELETE");

        if (trigger.IsTruncate)
            arguments.Add("TRUNCATE");

        return string.Join(" OR ", arguments);
    }

    /// <summary>
    /// Returns the IF EXISTS fragment padded with spaces, or null when existence checks are
    /// skipped. Null interpolates as nothing, so DROP INDEX{...} becomes either DROP INDEX IF
    /// EXISTS or plain DROP INDEX.
    /// </summary>
    private string AlterIfExists()
    {
        if (MetadataOptions.SkipObjectExistenceCheck)
            return null;

        return " IF EXISTS ";
    }

    /// <summary>
    /// Mirrors AlterIfExists for CREATE statements, giving IF NOT EXISTS or nothing depending on
    /// SkipObjectExistenceCheck.
    /// </summary>
    private string IfNotExists()
    {
        if (MetadataOptions.SkipObjectExistenceCheck)
            return null;

        return " IF NOT EXISTS ";
    }

    /// <summary>
    /// Both table create scripts pass only defaults that contain nextval, in which PostgreSQL
    /// writes the sequence name inside single quotes, so the unquoted branch finds both quotes it
    /// searches for.
    /// </summary>
    private static string GetSequenceName(string columnDefault)
    {
        var parts = columnDefault.Split('"');

        if (parts.Length > 1)
            return parts[1];

        // nextval('orders_id_seq'::regclass) gives orders_id_seq, and a schema prefix is dropped.
        var start = columnDefault.IndexOf('\'') + 1;
        var name = columnDefault.Substring(start, columnDefault.IndexOf('\'', start) - start);

        return name.Substring(name.LastIndexOf('.') + 1);
    }

    /// <summary>
    /// Gives the UNIQUE keyword padded with spaces for unique indexes, or null so the CREATE INDEX
    /// text carries no keyword.
    /// </summary>
    private string GetUniqueForIndex(IndexMetadata index)
    {
        if (!index.IsUnique)
            return null;

        return " UNIQUE ";
    }

    /// <summary>
    /// Reduces a pg_get_function_arguments list to bare types for DROP FUNCTION and DROP PROCEDURE,
    /// so the right overload is named. Each comma-separated part is split on spaces and its second
    /// word is kept when there are two or more: "id integer, name text" gives "integer, text", and
    /// a lone "integer" stays as it is.
    /// </summary>
    private string GetCommaSeparatedArgumentTypes(string argumentTypes)
    {
        if (string.IsNullOrWhiteSpace(argumentTypes))
            return string.Empty;

        var types = argumentTypes.Split(',', StringSplitOptions.RemoveEmptyEntries)
           .Select(argument =>
           {
               var parts = argument.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);

               return parts.Length < 2 ? parts[0] : parts[1];
           });

        return string.Join(", ", types);
    }

    /// <summary>
    /// Renders one value as a SQL literal for the generated INSERT text. NULL and DBNull become
    /// NULL, booleans become true or false, and Guids and dates are quoted. Dates get seven
    /// fraction digits, plus the offset for DateTimeOffset values.
    /// </summary>
    private static string GetAlterScriptValue(object value)
    {
        if (value == null || value is DBNull)
            return "NULL";

        if (value is string stringValue)
            return $"'{stringValue.Replace("'", "''")}'";
        if (value is bool boolValue)
            return boolValue ? "true" : "false";
        if (value is DateTime dateTimeValue)
            return $"'{dateTimeValue.ToString("yyyy-MM-dd HH:mm:ss.fffffff")}'";
        if (value is DateTimeOffset dateTimeOffsetValue)
            return $"'{dateTimeOffsetValue:yyyy-MM-dd HH:mm:ss.fffffffzzz}'";
        if (value is byte[] byteArrayValue)
            return "'\\x" + BitConverter.ToString(byteArrayValue).Replace("-", "", StringComparison.Ordinal).ToLowerInvariant() + "'";
        if (value is Guid guidValue)
            return $"'{guidValue}'";
        // Numbers use the invariant culture, so 1.5 is written as 1.5 even on a machine whose
        // culture uses a decimal comma. Any other type falls through to its quoted ToString text.
        if (value is byte or sbyte or short or ushort or int or uint or long or ulong or float or double or decimal)
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);

        return $"'{(value.ToString() ?? string.Empty).Replace("'", "''")}'";
    }

    /// <summary>
    /// Splits the semicolon-separated list, trimming entries and dropping empty ones: " id ; code;"
    /// gives id and code. Blank or null input gives an empty array.
    /// </summary>
    private static string[] GetSkippedInsertColumns(string skipInsertIfExistsColumns)
    {
        if (string.IsNullOrWhiteSpace(skipInsertIfExistsColumns))
            return Array.Empty<string>();

        return skipInsertIfExistsColumns.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
    }

    /// <summary>
    /// Maps each configured name to a column of the query result, ignoring case and keeping the
    /// configured order. It throws instead of skipping an unknown name, so a mistyped column stops
    /// the whole script generation.
    /// </summary>
    private static DataColumn[] ResolveSkippedInsertColumns(DataTable dataTable, string skipInsertIfExistsColumns)
    {
        var configuredColumns = GetSkippedInsertColumns(skipInsertIfExistsColumns);

        if (configuredColumns.Length == 0)
            return Array.Empty<DataColumn>();

        var resolvedColumns = new DataColumn[configuredColumns.Length];

        for (int index = 0; index < configuredColumns.Length; index++)
        {
            var columnName = configuredColumns[index];
            var column = dataTable.Columns.Cast<DataColumn>()
                .FirstOrDefault(currentColumn => string.Equals(currentColumn.ColumnName, columnName, StringComparison.OrdinalIgnoreCase));

            if (column == null)
                throw new ArgumentException($"Column '{columnName}' configured in SkipedInsertIfExistsIntoConfigs was not found in the query result.", nameof(skipInsertIfExistsColumns));

            resolvedColumns[index] = column;
        }

        return resolvedColumns;
    }

    /// <summary>
    /// Builds the match condition for one row over the skip columns, joined with AND, each name
    /// prefixed by the alias when one is given. With alias __src, id 7 and code NULL it gives
    /// __src."id" = 7 AND __src."code" IS NULL.
    /// </summary>
    private string BuildUpdateWhereClause(DataColumn[] skippedInsertColumns, DataRow row, string tableAlias = null)
    {
        var aliasPrefix = string.IsNullOrEmpty(tableAlias) ? string.Empty : tableAlias + ".";
        var conditions = skippedInsertColumns.Select(column =>
        {
            var qualifiedColumnName = $"{aliasPrefix}{BeginQuote}{column.ColumnName}{EndQuote}";
            var currentValue = row[column];

            // NULL uses IS NULL because comparing with = NULL is never true in SQL, so such a row
            // would never count as already present.
            if (currentValue == null || currentValue is DBNull)
                return $"{qualifiedColumnName} IS NULL";

            return $"{qualifiedColumnName} = {GetAlterScriptValue(currentValue)}";
        });

        return string.Join(" AND ", conditions);
    }

    #region Implementación Interfaz IMetadataExplorer

    /// <summary>
    /// Gives a double quote unless SkipQuotes is set; then null leaves every identifier in the
    /// scripts bare. EndQuote mirrors this property, so the two must change together.
    /// </summary>
    public override string BeginQuote
    {
        get
        {
            if (MetadataOptions.SkipQuotes)
                return null;

            return "\"";
        }
    }

    public override string EndQuote
    {
        get
        {
            if (MetadataOptions.SkipQuotes)
                return null;

            return "\"";
        }
    }

    public override DatabaseType DatabaseType => DatabaseType.PostgreSQL;

    /// <summary>
    /// Lists every non-template database on the server the connection reaches, so template0 and
    /// template1 are left out.
    /// </summary>
    public override IEnumerable<string> GetDatabaseNames()
    {
        var list = new List<string>();

        using var connection = Connection();
        using var command = new NpgsqlCommand("SELECT datname FROM pg_database WHERE datistemplate = false;", connection);
        using var reader = command.ExecuteReader();

        while (reader.Read())
        {
            var dbName = reader.GetString(0);

            list.Add(dbName);
        }

        return list.AsReadOnly();
    }

    /// <summary>
    /// Writes one -- comment line ending with a semicolon, or empty text when comments are skipped.
    /// The rename and copy scripts also check SkipComments before calling it.
    /// </summary>
    public override string GetCommentScript(string comment)
    {
        var script = new StringBuilder();

        if (!MetadataOptions.SkipComments)
        {
            script.AppendLine($"-- {comment};");
        }

        return script.ToString();
    }

    /// <summary>
    /// Runs the given SQL text through a data adapter and returns all rows in memory.
    /// GenerateInsertQueriesFromSelectQueryInSourceDatabase uses it to fetch the source rows.
    /// </summary>
    public override DataTable ExecuteQuery(string query)
    {
        var table = new DataTable();

        using var connection = Connection();
        using var command = new NpgsqlCommand(query, connection);
        using var adapter = new NpgsqlDataAdapter(command);

        adapter.Fill(table);

        return table;
    }

    /// <summary>
    /// Opens an update script with a header comment naming the database and the local time in
    /// yyyyMMdd_HHmmss form, then writes BEGIN. When transactions are skipped, BEGIN is written
    /// only inside a block comment. GetEndPartOfUpdateScript closes the script to match.
    /// </summary>
    public override string GetBeginPartOfUpdateScript()
    {
        var script = new StringBuilder();

        script.Append($"-- DATABASE: {DatabaseName} - DATE: {DateTime.Now.ToString("yyyyMMdd_HHmmss")}");

        if (!MetadataOptions.SkipInitialSets)
        {
            script.Append($"{BoundarySep}SET NOCOUNT ON");
        }

        script.AppendLine();

        if (!MetadataOptions.SkipTransactionForUpdateScript)
        {
            script.AppendLine($"BEGIN");
        }
        else
        {
            script.AppendLine(" /*BEGIN*/");
        }

        return script.ToString();
    }

    public override string GetPartAfterEachQueryOfUpdateScript()
    {
        var script = new StringBuilder();

        if (MetadataOptions.SkipComments)
        {
        }

        return script.ToString();
    }

    /// <summary>
    /// With transactions on, the script ends in ROLLBACK, so running it leaves no change unless
    /// that line is edited. With them off, END is written and ROLLBACK and COMMIT appear only
    /// inside comments.
    /// </summary>
    public override string GetEndPartOfUpdateScript()
    {
        var script = new StringBuilder();

        if (!MetadataOptions.SkipTransactionForUpdateScript)
        {
            script.AppendLine($"{BoundarySep} ROLLBACK");
        }
        else
        {
            script.AppendLine($"END {BoundarySep}  /*ROLLBACK*/");
            script.AppendLine($" /* COMMIT */");
        }

        return script.ToString();
    }

    #region TABLE

    /// <summary>
    /// Do not apply create in 2 points, CREATE TABLE, ADD COSTRAINT, etc.
    /// </summary>
    protected override string GenerateCreateScriptSimple(TableMetadata table)
    {
        // Writes the table as one CREATE TABLE with every column inline and the primary key as a
        // table constraint. It then appends the other constraints, the non-primary indexes and the
        // triggers through their own GenerateCreateScript overloads.
        var result = new StringBuilder();
        var createPart = new StringBuilder();

        var tableName = GetTableFullname(table, true);
        string separator;

        // Each sequence behind a nextval default is dropped first. When quoted, its name is the text between
        // the first pair of double quotes: nextval('"orders_id_seq"'::regclass) splits into
        // "nextval('", "orders_id_seq" and "'::regclass)", so element 1 is the name.
        foreach (var columndefault in table.Columns.Where(x => x.ColumnDefault?.Contains("nextval") ?? false))
        {
            var sequenceName = GetSequenceName(columndefault.ColumnDefault);

            result.AppendLine($"DROP SEQUENCE{AlterIfExists()} {BeginQuote}{columndefault.SchemaName}{EndQuote}.{BeginQuote}{sequenceName}{EndQuote} {BoundarySep}");
        }

        result.AppendLine($"CREATE TABLE{this.IfNotExists()} {tableName}");
        separator = "(";

        foreach (var column in table.Columns)
        {
            // The COLLATE fragment carries its own spaces and null collapses to nothing, so a
            // column renders as ("name" text  COLLATE C NOT NULL DEFAULT 'x'::text. The first
            // column opens the list with "(" and each later line starts with ",".
            result.AppendLine($"{separator}{BeginQuote}{column.ColumnName}{EndQuote} {column.DataType} {(!string.IsNullOrWhiteSpace(column.Collation) ? " COLLATE " + column.Collation + " " : null)}{(column.IsNullable ? "NULL" : "NOT NULL")}{(!string.IsNullOrWhiteSpace(column.ColumnDefault) ? " DEFAULT " + column.ColumnDefault : null)}");
            separator = ",";
        }

        foreach (var constraint in table.Constraints)
        {
            if (constraint.ConstraintType == PRIMARY_KEY)
            {
                result.AppendLine($"{separator} CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote} {constraint.ConstraintType} ({constraint.GetColumnsString()})");
                separator = ",";
            }
        }
        result.Append(");");
        // createPart is copied here, before the constraint, index and trigger sections are
        // appended, so the CreateTable part holds only the CREATE TABLE statement and any sequence
        // drops before it.
        createPart.Append(result.ToString());

        result.AppendLine();

        // Each section header is written whenever its collection is non-empty, even when every
        // member is then filtered out, such as a table whose only constraint is its primary key.
        if (table.Constraints.Count > 0)
        {
            result.AppendLine($"{BoundarySep}");
            result.AppendLine($"/* CONSTRAINTS */");
            result.AppendLine($"{BoundarySep}");

            foreach (var constraint in table.Constraints)
            {
                if (constraint.ConstraintType != PRIMARY_KEY)
                {
                    result.AppendLine(GenerateCreateScript(constraint));
                }
            }
        }

        if (table.Indexes.Count > 0)
        {
            result.AppendLine($"{BoundarySep}");
            result.AppendLine($"/* INDEXES */");
            result.AppendLine($"{BoundarySep}");

            foreach (var index in table.Indexes)
            {
                if (!index.IsPrimaryKey)
                {
                    result.AppendLine(GenerateCreateScript(index));
                }
            }
        }

        if (table.Triggers.Count > 0)
        {
            result.AppendLine($"{BoundarySep}");
            result.AppendLine($"/* TRIGGERS */");
            result.AppendLine($"{BoundarySep}");

            foreach (var trigger in table.Triggers)
            {
                result.AppendLine(GenerateCreateScript(trigger));
            }
        }

        // The constraint, index and trigger generators have already reported their own parts while
        // the text above was built, so listeners see those parts before this table part.
        this.OnUpdateScriptPartCreated(UpdateScriptType.CreateTable, table, createPart.ToString());

        return result.ToString();
    }

    /// <summary>
    /// Create constraint in create table query
    /// </summary>
    protected override string GenerateCreateScriptWithColumnScriptsSeparately(TableMetadata table)
    {
        // Puts only the primary key columns and the key constraint inside CREATE TABLE, then adds
        // every other column with its own ALTER TABLE ADD COLUMN. Constraints, indexes and
        // triggers follow, as in the simple form.
        var result = new StringBuilder();
        var createPart = new StringBuilder();

        var tableName = GetTableFullname(table, true);
        // Holds the name of the last nextval sequence found, not a data type. Once any column
        // default uses nextval it stays set, and then no key column below is turned into an
        // identity column.
        string provisionalDataType = null;


        foreach (var provisionalColumn in table.Columns.Where(x => x.ColumnDefault?.Contains("nextval") ?? false))
        {
            provisionalDataType = GetSequenceName(provisionalColumn.ColumnDefault);

            result.AppendLine($"DROP SEQUENCE{AlterIfExists()} {BeginQuote}{provisionalColumn.SchemaName}{EndQuote}.{BeginQuote}{provisionalDataType}{EndQuote} {BoundarySep}");
        }


        result.AppendLine($"CREATE TABLE{this.IfNotExists()} {tableName}");
        string separator = "(";

        foreach (var constraint in table.Constraints)
        {
            if (constraint.ConstraintType == PRIMARY_KEY)
            {
                var columns = constraint.ColumnNames.Split(',');
                for (int i = 0; i < columns.Length; i++)
                {
                    var column = table.Columns.FirstOrDefault(x => x.ColumnName == columns[i]);
                    // An integer key column becomes GENERATED BY DEFAULT AS IDENTITY only when no
                    // column of the table has a nextval default. Otherwise the key column is
                    // written with its original type, nullability and default.
                    if (column.IsPrimaryKey && string.IsNullOrWhiteSpace(provisionalDataType) && (column.DataType?.ToLowerInvariant() is "int2" or "int4" or "int8" or "smallint" or "integer" or "bigint"))
                    {
                        result.AppendLine($"{separator}{BeginQuote}{column.ColumnName}{EndQuote} {column.DataType} GENERATED BY DEFAULT AS IDENTITY");

                    }
                    else
                    {
                        result.AppendLine($"{separator}{BeginQuote}{column.ColumnName}{EndQuote} {column.DataType} {(!string.IsNullOrWhiteSpace(column.Collation) ? " COLLATE " + column.Collation + " " : null)}{(column.IsNullable ? "NULL" : "NOT NULL")}{(!string.IsNullOrWhiteSpace(column.ColumnDefault) ? " DEFAULT " + column.ColumnDefault : null)}");
                    }

                    separator = ",";
                }
                // A two-column key writes both of its columns first and then this single
                // CONSTRAINT line that lists them.
                result.AppendLine($"{separator} CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote} {constraint.ConstraintType} ({constraint.GetColumnsString()})");
                separator = ",";
            }
        }

        result.Append(");");
        createPart.Append(result.ToString());

        result.AppendLine();

        if (table.Columns.Count > 0)
        {
            result.AppendLine($"{BoundarySep}");
            result.AppendLine($"/* COLUMNS */");
            result.AppendLine($"{BoundarySep}");

            foreach (var column in table.Columns)
            {
                // Primary key columns were already written inside CREATE TABLE, so only the
                // remaining columns are added here.
                if (!column.IsPrimaryKey)
                {
                    result.AppendLine(GenerateCreateScript(column));
                }
            }
        }

        if (table.Constraints.Count > 0)
        {
            result.AppendLine($"{BoundarySep}");
            result.AppendLine($"/* CONSTRAINTS */");
            result.AppendLine($"{BoundarySep}");

            foreach (var constraint in table.Constraints)
            {
                if (constraint.ConstraintType != PRIMARY_KEY)
                {
                    result.AppendLine(GenerateCreateScript(constraint));
                }
            }
        }

        if (table.Indexes.Count > 0)
        {
            result.AppendLine($"{BoundarySep}");
            result.AppendLine($"/* INDEXES */");
            result.AppendLine($"{BoundarySep}");

            foreach (var index in table.Indexes)
            {
                if (!index.IsPrimaryKey)
                {
                    result.AppendLine(GenerateCreateScript(index));
                }
            }
        }

        if (table.Triggers.Count > 0)
        {
            result.AppendLine($"{BoundarySep}");
            result.AppendLine($"/* TRIGGERS */");
            result.AppendLine($"{BoundarySep}");

            foreach (var trigger in table.Triggers)
            {
                result.AppendLine(GenerateCreateScript(trigger));
            }
        }

        this.OnUpdateScriptPartCreated(UpdateScriptType.CreateTable, table, createPart.ToString());

        return result.ToString();
    }

    /// <summary>
    /// Drops in dependency order: triggers, non-primary indexes, non-primary constraints and
    /// non-key columns, then the table itself with CASCADE. Only the final DROP TABLE line is
    /// reported as the DropTable part.
    /// </summary>
    public override string GenerateDropScript(TableMetadata table)
    {
        var result = new StringBuilder();
        var tableName = GetTableFullname(table, true);

        if (table.Triggers.Count > 0)
        {
            result.AppendLine($"{BoundarySep}");
            result.AppendLine($"/* TRIGGERS */");
            result.AppendLine($"{BoundarySep}");

            foreach (var trigger in table.Triggers)
            {
                result.AppendLine(GenerateDropScript(trigger));
            }
        }

        if (table.Indexes.Count > 0)
        {
            // Unlike the create scripts, each of these headers is written only when at least one
            // member will actually be dropped.
            if (table.Indexes.Any(index => !index.IsPrimaryKey))
            {
                result.AppendLine($"{BoundarySep}");
                result.AppendLine($"/* INDEXES */");
                result.AppendLine($"{BoundarySep}");
            }

            foreach (var index in table.Indexes)
            {
                if (!index.IsPrimaryKey)
                {
                    result.AppendLine(GenerateDropScript(index));
                }
            }
        }

        if (table.Constraints.Count > 0)
        {
            if (table.Constraints.Any(constraint => constraint.ConstraintType != PRIMARY_KEY))
            {
                result.AppendLine($"{BoundarySep}");
                result.AppendLine($"/* CONSTRAINTS */");
                result.AppendLine($"{BoundarySep}");
            }

            foreach (var constraint in table.Constraints)
            {
                if (constraint.ConstraintType != PRIMARY_KEY)
                {
                    result.AppendLine(GenerateDropScript(constraint));
                }
            }
        }

        if (table.Columns.Count > 0)
        {
            if (table.Columns.Any(column => !column.IsPrimaryKey))
            {
                result.AppendLine($"{BoundarySep}");
                result.AppendLine($"/* COLUMNS */");
                result.AppendLine($"{BoundarySep}");
            }

            foreach (var column in table.Columns)
            {
                if (!column.IsPrimaryKey)
                {
                    result.AppendLine(GenerateDropScript(column));
                }
            }
        }


        var createPart = new StringBuilder();
        createPart.Append($"DROP TABLE{this.AlterIfExists()} {tableName} {CASCADE}{BoundarySep}");

        result.AppendLine($"{BoundarySep}");
        result.AppendLine($"/* TABLE */");
        result.AppendLine($"{BoundarySep}");
        result.Append(createPart);

        this.OnUpdateScriptPartCreated(UpdateScriptType.DropTable, table, createPart.ToString());

        return result.ToString();
    }

    /// <summary>
    /// Renames a table within its schema. The comment line shows the old full name in quotes and
    /// the new schema-qualified name. RENAME TO takes a bare name, so the table keeps its schema.
    /// </summary>
    public override string GenerateRenameScript(TableMetadata table, string newTableName)
    {
        var result = new StringBuilder();

        var tableName = GetTableFullname(table, true);

        result.AppendLine($"{BoundarySep}");

        if (!MetadataOptions.SkipComments)
        {
            result.AppendLine();
            result.Append(GetCommentScript($"\"{tableName}\" to {BeginQuote}{table.SchemaName}{EndQuote}.{BeginQuote}{newTableName}{EndQuote}"));
        }

        result.AppendLine();

        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            result.AppendLine($"IF EXISTS(SELECT 1 FROM pg_constraint WHERE connamespace = '\"{table.SchemaName}\"'::regnamespace AND conname = '{newTableName}'){BoundarySep}");
            result.Append($"{BoundarySep}");
        }

        result.AppendLine($"ALTER TABLE {AlterIfExists()} {tableName} RENAME TO {BeginQuote}{newTableName}{EndQuote}{BoundarySep}");

        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            result.AppendLine($"{BoundarySep}");
        }

        result.AppendLine();
        result.Append($"{BoundarySep}");

        return result.ToString();
    }

    public override string SelectQuery(TableMetadata table, int maxTopRowCount = 1000)
    {
        int aliasIndex = 0;
        var query = new StringBuilder();
        var joins = new StringBuilder();

        query.AppendLine("  SELECT");
        // The lambda reads aliasIndex when it runs, and string.Join runs it at once, so every
        // column here gets ref0 before the increment below.
        query.AppendLine($"    {string.Join(", ", table.Columns.Select(column => $"ref{aliasIndex}.{BeginQuote}{column.ColumnName}{EndQuote}"))}");
        joins.AppendLine($"  FROM {GetTableFullname(table, true)} ref{aliasIndex}");
        aliasIndex++;

        foreach (var constraint in table.Constraints)
        {
            if (constraint.ConstraintType == FOREIGN_KEY)
            {
                string refColumns = null;
                // The referenced table is looked up through GetTables for its schema, matching
                // both schema and table name, only to list its columns.
                var refTable = GetTables(constraint.RefTableSchema).FirstOrDefault(t => t.SchemaName == constraint.RefTableSchema && t.TableName == constraint.RefTable);

                if (refTable != null)
                {
                    refColumns = string.Join(", ", refTable.Columns.Select(column => $"ref{aliasIndex}.{BeginQuote}{column.ColumnName}{EndQuote}"));
                }

                query.AppendLine($"    , /* ref{aliasIndex} */ {refColumns}");
                // ColumnNames is quoted as one identifier, so the join matches the single-column
                // foreign key form.
                joins.AppendLine($"  LEFT JOIN {BeginQuote}{constraint.RefTableSchema}{EndQuote}.{BeginQuote}{constraint.RefTable}{EndQuote} ref{aliasIndex} ON ref{aliasIndex}.{BeginQuote}{constraint.RefColumn}{EndQuote} = ref0.{BeginQuote}{constraint.ColumnNames}{EndQuote}");
                aliasIndex++;
            }
        }

        query.AppendLine(joins.ToString());
        query.AppendLine($" LIMIT {maxTopRowCount}{BoundarySep}");

        return query.ToString();
    }

    #endregion

    #region COLUMN

    /// <summary>
    /// Writes one ALTER TABLE ADD COLUMN with the same type, collation, nullability and default
    /// layout as the inline columns of CREATE TABLE, for example ADD COLUMN IF NOT EXISTS "qty"
    /// int4 NOT NULL DEFAULT 0.
    /// </summary>
    public override string GenerateCreateScript(ColumnMetadata column)
    {
        string tableName = GetTableFullname(column, true);
        string result;

        result = $"""
            ALTER TABLE {tableName} ADD COLUMN{IfNotExists()} {BeginQuote}{column.ColumnName}{EndQuote} {column.DataType} {(!string.IsNullOrWhiteSpace(column.Collation) ? " COLLATE " + column.Collation + " " : null)}{(column.IsNullable ? "NULL" : "NOT NULL")}{(!string.IsNullOrWhiteSpace(column.ColumnDefault) ? " DEFAULT " + column.ColumnDefault : null)}{BoundarySep}
            """;

        this.OnUpdateScriptPartCreated(UpdateScriptType.CreateColumn, column, result);

        return result;
    }

    /// <summary>
    /// Emits a type change and a nullability change for the column as this explorer describes it,
    /// plus a default when one is set. When existence checks are on, the statements are preceded by
    /// an IF EXISTS line against information_schema.columns.
    /// </summary>
    public override string GenerateAlterScript(ColumnMetadata column)
    {
        var memory = column;
        var result = new StringBuilder();

        string tableName = GetTableFullname(memory, true);

        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            result.AppendLine($"IF EXISTS(SELECT * FROM information_schema.columns WHERE table_schema = '{memory.SchemaName}' AND table_name = '{memory.TableName}' AND column_name = '{memory.ColumnName}'){BoundarySep}");
        }

        string uisngStament = null;
        var tables = column.Explorer.OpositeMetadataExplorer.GetTables(column.SchemaName);
        // The USING cast is built only when the opposite explorer has the same schema, table and
        // column. That opposite column is the source type and this column the target.
        var table = tables.FirstOrDefault(t => t.SchemaName == column.SchemaName && t.TableName == column.TableName);

        if (table != null)
        {
            var colum = table.Columns.FirstOrDefault(c => c.ColumnName == column.ColumnName);

            if (colum != null)
            {
                uisngStament = " USING" + GetDataTypeAlter(column.ColumnName, colum, column);
            }
        }

        result.AppendLine($"ALTER TABLE {tableName} ALTER COLUMN {BeginQuote}{column.ColumnName}{EndQuote} TYPE {column.DataType}{(!string.IsNullOrWhiteSpace(column.Collation) ? " COLLATE " + column.Collation : null)} {uisngStament}{BoundarySep}");
        // Nullability is restated every time, as DROP NOT NULL or SET NOT NULL, whether or not it
        // differs.
        result.Append($"ALTER TABLE {tableName} ALTER COLUMN {BeginQuote}{column.ColumnName}{EndQuote} {(column.IsNullable ? "DROP NOT NULL" : "SET NOT NULL")}{BoundarySep}");

        // An existing default is never dropped here; a default is only set when this column has a
        // non-blank one.
        if (!string.IsNullOrWhiteSpace(column.ColumnDefault))
        {
            result.AppendLine();
            result.Append($"ALTER TABLE {tableName} ALTER COLUMN {BeginQuote}{column.ColumnName}{EndQuote} SET DEFAULT {column.ColumnDefault}{BoundarySep}");
        }

        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            result.AppendLine();
            result.Append($"{BoundarySep}");
        }

        this.OnUpdateScriptPartCreated(UpdateScriptType.AlterColumn, column, result.ToString());

        return result.ToString();
    }

    /// <summary>
    /// CASCADE makes PostgreSQL drop dependent objects, such as views using the column, together
    /// with it.
    /// </summary>
    public override string GenerateDropScript(ColumnMetadata column)
    {
        var result = new StringBuilder();

        string tableName = GetTableFullname(column, true);

        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            result.AppendLine($"IF EXISTS(SELECT * FROM information_schema.columns WHERE table_schema = '{column.SchemaName}' AND table_name = '{column.TableName}' AND column_name = '{column.ColumnName}'){BoundarySep}");
        }

        result.Append($"ALTER TABLE {tableName} DROP COLUMN{AlterIfExists()} {BeginQuote}{column.ColumnName}{EndQuote} {CASCADE}{BoundarySep}");

        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            result.AppendLine();
            result.Append($"{BoundarySep}");
        }

        this.OnUpdateScriptPartCreated(UpdateScriptType.DropColumn, column, result.ToString());

        return result.ToString();
    }

    /// <summary>
    /// Renames a column within its table. The guard checks that the old name exists and the new
    /// name does not yet exist in the same table.
    /// </summary>
    public override string GenerateRenameScript(ColumnMetadata column, string newColumnName)
    {
        var result = new StringBuilder();

        var tableName = GetTableFullname(column, true);

        result.AppendLine($"{BoundarySep}");

        if (!MetadataOptions.SkipComments)
        {
            result.AppendLine();
            result.Append(GetCommentScript($"\"{tableName}.{BeginQuote}{column.ColumnName}{EndQuote}\" to {tableName}.{BeginQuote}{newColumnName}{EndQuote}"));
        }

        result.AppendLine();

        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            result.AppendLine($"IF EXISTS(SELECT * FROM information_schema.columns WHERE table_schema = '{column.SchemaName}' AND table_name = '{column.TableName}' AND column_name = '{column.ColumnName}') AND NOT EXISTS(SELECT * FROM information_schema.columns WHERE table_schema = '{column.SchemaName}' AND table_name = '{column.TableName}' AND column_name = '{newColumnName}'){BoundarySep}");
            result.Append($"{BoundarySep}");
        }

        result.AppendLine($"ALTER TABLE {AlterIfExists()} {tableName} RENAME {BeginQuote}{column.ColumnName}{EndQuote} TO {BeginQuote}{newColumnName}{EndQuote}{BoundarySep}");

        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            result.AppendLine($"{BoundarySep}");
        }

        result.AppendLine();
        result.Append($"{BoundarySep}");

        return result.ToString();
    }

    /// <summary>
    /// Changes a type by copying through a temporary column named after the column plus
    /// _rename_key_0, rather than with ALTER COLUMN TYPE. For a non-key column price: rename it to
    /// price_rename_key_0, add price with the new type, copy the values with a cast, then drop the
    /// temporary column. The new column therefore lands at the end of the table's column order.
    /// </summary>
    public override string GenerateColumnChangeDataTypeScript(ColumnMetadata column, string newDataType)
    {
        var result = new StringBuilder();

        var schemaName = column.SchemaName;
        var tableName = column.TableName;
        var columnName = column.ColumnName;
        var provisionalName = columnName + "_rename_key_0";

        var fullTableName = $"{schemaName}.{BeginQuote}{tableName}{EndQuote}";
        var columnExpr = BeginQuote + columnName + EndQuote;
        var provisionalNameExpr = BeginQuote + provisionalName + EndQuote;
        // The primary key is expected to carry the name table plus _pkey, for example orders_pkey,
        // and is dropped and re-added under that name.
        var tableMaskExpr = BeginQuote + tableName + "_pkey" + EndQuote;

        result.AppendLine($"{BoundarySep}");

        if (!MetadataOptions.SkipComments)
        {
            result.AppendLine();
            result.Append(GetCommentScript($"Changing the column type of {fullTableName} {column.DataType} to {newDataType}"));
        }

        result.AppendLine();

        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            result.AppendLine($"IF EXISTS(SELECT * FROM information_schema.columns WHERE table_schema = '{schemaName}' AND table_name = '{tableName}' AND column_name = '{columnName}') AND NOT EXISTS(SELECT * FROM information_schema.columns WHERE table_schema = '{schemaName}' AND table_name = '{tableName}' AND column_name = '{provisionalName}'){BoundarySep}");
        }

        if (column.IsPrimaryKey)
        {
            // Key column path: drop the key constraint, add the temporary column, fill it with
            // cast values, make it NOT NULL, drop the old column, rename the temporary one to the
            // original name, and re-create the key on that single column.
            result.Append($"ALTER TABLE {fullTableName} DROP CONSTRAINT {tableMaskExpr}{BoundarySep}ALTER TABLE {fullTableName} ADD COLUMN {provisionalNameExpr} {newDataType}{BoundarySep}UPDATE {fullTableName} SET {provisionalNameExpr} = {columnExpr}::{newDataType}{BoundarySep}ALTER TABLE {fullTableName} ALTER COLUMN {provisionalNameExpr} SET NOT NULL{BoundarySep}ALTER TABLE {fullTableName} DROP COLUMN {columnExpr}{BoundarySep}ALTER TABLE {fullTableName} RENAME {provisionalNameExpr} TO {columnExpr}{BoundarySep}ALTER TABLE {fullTableName} ADD CONSTRAINT {tableMaskExpr} PRIMARY KEY ({columnExpr}){BoundarySep}");
        }
        else
        {
            result.Append($"ALTER TABLE {fullTableName} RENAME {columnExpr} TO {provisionalNameExpr}{BoundarySep}ALTER TABLE {fullTableName} ADD COLUMN {columnExpr} {newDataType}{BoundarySep}UPDATE {fullTableName} SET {columnExpr} = {provisionalNameExpr}::{newDataType}{BoundarySep}ALTER TABLE {fullTableName} DROP COLUMN {provisionalNameExpr}{BoundarySep}");
        }

        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            result.AppendLine($"{BoundarySep}");
        }

        result.AppendLine();
        result.Append($"{BoundarySep}");

        return result.ToString();
    }

    /// <summary>
    /// Emits one DO block. If the column exists, it becomes the primary key and NOT NULL. If it is
    /// not an identity column, a sequence named table_column_seq is created from seed and
    /// increment, set as the default and owned by the column. For orders.id with seed 1 and
    /// increment 1 this gives CREATE SEQUENCE IF NOT EXISTS "public"."orders_id_seq" START WITH 1
    /// INCREMENT BY 1.
    /// </summary>
    public override string GenerateIdentityToPrimaryKeyColumnScript(ColumnMetadata column, int seed, int increment, bool isCreateNewRowIdentityValueEnabled)
    {
        var result = new StringBuilder();
        var tableFullName = GetTableFullname(column, true);
        var columnName = BeginQuote + column.ColumnName + EndQuote;
        var schemaName = column.SchemaName;
        var tableName = column.TableName;
        var pkColumnName = column.ColumnName;
        var sequenceName = tableName + "_" + pkColumnName + "_seq";

        var pkIdentityConstraintFull = $"{BeginQuote}{schemaName}{EndQuote}.{BeginQuote}{sequenceName}{EndQuote}";

        // resetDataStatement only ends up inside a block comment in the DO text; it changes no
        // statement that runs.
        string resetDataStatement = isCreateNewRowIdentityValueEnabled ? "SELECT SETVAL" : "SELECT RESTART WITH";

        if (!MetadataOptions.SkipComments)
            result.Append(GetCommentScript($" Changing the column {tableFullName}.{columnName}"));

        result.AppendLine($"DO $$ BEGIN IF EXISTS ( SELECT * FROM information_schema.columns WHERE table_schema = '{schemaName}' AND table_name = '{tableName}' AND column_name = '{pkColumnName}') THEN ALTER TABLE {tableFullName} ADD PRIMARY KEY ({columnName}){BoundarySep} ALTER TABLE {tableFullName} ALTER COLUMN {columnName} SET NOT NULL{BoundarySep} END IF{BoundarySep} /* {resetDataStatement} */ IF NOT EXISTS ( SELECT * FROM information_schema.columns WHERE table_schema = '{schemaName}' AND table_name = '{tableName}' AND column_name = '{pkColumnName}' AND is_identity = 'YES') THEN CREATE SEQUENCE IF NOT EXISTS {pkIdentityConstraintFull} START WITH {seed} INCREMENT BY {increment}{BoundarySep} ALTER TABLE {tableFullName} ALTER COLUMN {columnName} SET DEFAULT nextval('{schemaName}.{sequenceName}'){BoundarySep} ALTER SEQUENCE {pkIdentityConstraintFull} OWNED BY {tableFullName}.{columnName}{BoundarySep} END IF{BoundarySep} END $$;");

        return result.ToString();
    }

    /// <summary>
    /// Copies a column into another table, matching rows by a pair of integrity columns. The new
    /// column is added with the source definition, matching destination rows are updated from the
    /// source, and source rows with no match are inserted carrying only the key and the copied
    /// value.
    /// </summary>
    public override string GenerateCopyScript(ColumnMetadata sourceColumn, ColumnMetadata sourceIntegrityColumn, TableMetadata destinationTable, string destinationColumnName, ColumnMetadata destinationIntegrityColumn)
    {
        // A fresh ColumnMetadata is built so that renaming it below does not change the source
        // column object. Only the table and column names are replaced, so the destination column
        // keeps the source schema.
        var newColumn = new ColumnMetadata(
            sourceColumn.Explorer,
            sourceColumn.SchemaName,
            sourceColumn.TableName,
            sourceColumn.ColumnName,
            sourceColumn.DataType,
            sourceColumn.IsNullable,
            sourceColumn.ColumnDefault,
            sourceColumn.Collation,
            sourceColumn.OrdinalPosition,
            sourceColumn.IsPrimaryKey,
            sourceColumn.IsForeignKey
        );

        newColumn.TableName = destinationTable.TableName;
        newColumn.ColumnName = destinationColumnName;

        var result = new StringBuilder();
        var sourceTableFullName = GetTableFullname(sourceColumn, true);
        var destinationTableFullName = GetTableFullname(newColumn, true);
        var sourceTableIntegrityFullName = GetTableFullname(sourceIntegrityColumn, true);
        var destinationTableIntegrityFullName = GetTableFullname(destinationIntegrityColumn, true);

        result.AppendLine($"{BoundarySep}");

        if (!MetadataOptions.SkipComments)
        {
            result.AppendLine();
            result.AppendLine(GetCommentScript($"Copying the {sourceTableFullName}.{BeginQuote}{sourceColumn.ColumnName}{EndQuote} column to {destinationTableFullName}.{BeginQuote}{newColumn.ColumnName}{EndQuote} using {sourceTableIntegrityFullName}.{BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote} = {destinationTableIntegrityFullName}.{BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote}"));
        }

        result.AppendLine(GenerateCreateScript(newColumn));

        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            result.AppendLine();
            result.AppendLine($"IF EXISTS(SELECT * FROM information_schema.columns WHERE table_schema = '{sourceColumn.SchemaName}' AND table_name = '{sourceColumn.TableName}' AND column_name = '{sourceColumn.ColumnName}'){BoundarySep}");
            result.Append($"{BoundarySep}");
        }

        result.Append($"UPDATE {destinationTableFullName} __dst SET {BeginQuote}{destinationColumnName}{EndQuote} = __src.{BeginQuote}{sourceColumn.ColumnName}{EndQuote} FROM {sourceTableFullName} __src WHERE __dst.{BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote} = __src.{BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote}{BoundarySep}");
        // The INSERT runs after the UPDATE, so rows it adds are not updated twice. A source row
        // whose key is NULL matches no destination row and is therefore inserted.
        result.Append($"INSERT INTO {destinationTableFullName} ({BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote}, {BeginQuote}{destinationColumnName}{EndQuote}) SELECT __src.{BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote}, __src.{BeginQuote}{sourceColumn.ColumnName}{EndQuote} FROM {sourceTableFullName} __src WHERE NOT EXISTS (SELECT 1 FROM {destinationTableFullName} __dst WHERE __dst.{BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote} = __src.{BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote} AND __dst.{BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote} IS NOT NULL){BoundarySep}");

        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            result.AppendLine($"{BoundarySep}");
        }

        result.AppendLine();
        result.Append($"{BoundarySep}");

        return result.ToString();
    }

    #endregion

    #region CONSTRAINT

    /// <summary>
    /// When existence checks are on, the ADD CONSTRAINT is wrapped in a DO block that skips it if
    /// pg_constraint holds any constraint with that name, in any schema or table.
    /// </summary>
    public override string GenerateCreateScript(ConstraintMetadata constraint)
    {
        var result = new StringBuilder();

        var tableName = GetTableFullname(constraint, true);

        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            result.AppendLine($"DO $$ BEGIN IF NOT EXISTS ( SELECT 1 FROM pg_constraint WHERE conname = '{constraint.ConstraintName}') THEN");
        }

        if (constraint.ConstraintType == FOREIGN_KEY)
        {
            // SkipSchemaName leaves the referenced table unqualified, so PostgreSQL resolves it
            // through the search path.
            string refTableSchemaStr = MetadataOptions.SkipSchemaName ? null : (BeginQuote + constraint.RefTableSchema + EndQuote + ".");
            result.Append($"ALTER TABLE {tableName} ADD CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote} {constraint.ConstraintType} ({constraint.GetColumnsString()}) REFERENCES {refTableSchemaStr}{BeginQuote}{constraint.RefTable}{EndQuote} ({BeginQuote}{constraint.RefColumn}{EndQuote}){BoundarySep}");
        }
        else if (constraint.ConstraintType == CHECK)
        {
            result.Append($"ALTER TABLE {tableName} ADD CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote} {constraint.ConstraintType} ({constraint.CheckCondition}){BoundarySep}");
        }
        else if (constraint.ConstraintType == NOT_NULL)
        {
            // NOT NULL entries are written as a CHECK constraint under the same name, with the
            // column list followed by IS NOT NULL.
            result.Append($"ALTER TABLE {tableName} ADD CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote} CHECK ({constraint.GetColumnsString()} IS NOT NULL){BoundarySep}");
        }
        else if (constraint.ConstraintType == PRIMARY_KEY)
        {
            // Primary keys return null because the CREATE TABLE scripts write them inline; nothing
            // is reported for them.
            return null;
        }
        else
        {
            result.Append($"ALTER TABLE {tableName} ADD CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote} {constraint.ConstraintType} ({constraint.GetColumnsString()}){BoundarySep}");
        }

        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            result.AppendLine();
            result.Append($" END IF; END $$;");
        }

        this.OnUpdateScriptPartCreated(UpdateScriptType.CreateConstraint, constraint, result.ToString());

        return result.ToString();
    }

    /// <summary>
    /// Drops one constraint by name. NOT NULL and primary key constraints give null and report
    /// nothing, which is why the table drop script filters primary keys out before calling this
    /// method.
    /// </summary>
    public override string GenerateDropScript(ConstraintMetadata constraint)
    {
        var result = new StringBuilder();

        var tableName = GetTableFullname(constraint, true);

        if (constraint.ConstraintType == NOT_NULL || constraint.ConstraintType == PRIMARY_KEY)
            return null;

        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            result.AppendLine($"IF EXISTS(SELECT * FROM information_schema.table_constraints WHERE table_schema = '{constraint.SchemaName}' AND table_name = '{constraint.TableName}'){BoundarySep}");
        }

        result.Append($"ALTER TABLE {tableName} DROP CONSTRAINT{AlterIfExists()} {BeginQuote}{constraint.ConstraintName}{EndQuote}{BoundarySep}");

        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            result.AppendLine();
            result.Append($"{BoundarySep}");
        }

        this.OnUpdateScriptPartCreated(UpdateScriptType.DropConstraint, constraint, result.ToString());

        return result.ToString();
    }

    public override string GenerateRenameScript(ConstraintMetadata constraint, string newConstraintName)
    {
        var result = new StringBuilder();

        var tableName = GetTableFullname(constraint, true);

        result.AppendLine($"{BoundarySep}");

        if (!MetadataOptions.SkipComments)
        {
            result.AppendLine();
            result.Append(GetCommentScript($"\"{tableName}.{BeginQuote}{constraint.ConstraintName}{EndQuote}\" to {tableName}.{BeginQuote}{newConstraintName}{EndQuote}"));
        }

        result.AppendLine();

        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            result.AppendLine($"IF EXISTS(SELECT * FROM information_schema.table_constraints WHERE table_name = '{constraint.ConstraintName}' and table_name='{tableName}' and constraint_name = '{newConstraintName}' and table_name='{tableName}' ){BoundarySep}");
            result.Append($"{BoundarySep}");
        }

        result.AppendLine($"ALTER TABLE {tableName} RENAME CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote} TO {BeginQuote}{newConstraintName}{EndQuote}{BoundarySep}");

        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            result.AppendLine($"{BoundarySep}");
        }

        result.AppendLine();
        result.Append($"{BoundarySep}");

        return result.ToString();
    }

    #endregion

    #region INDEX

    /// <summary>
    /// Primary key indexes give null since the key constraint creates them. Other indexes produce a
    /// statement such as CREATE  UNIQUE  INDEX IF NOT EXISTS "ix_code" ON the table with its column
    /// list.
    /// </summary>
    public override string GenerateCreateScript(IndexMetadata index)
    {
        if (index.IsPrimaryKey)
            return null;

        string tableName = GetTableFullname(index, true);
        string result;

        result = $"CREATE {GetUniqueForIndex(index)} INDEX{IfNotExists()} {BeginQuote}{index.IndexName}{EndQuote} ON {tableName} ({index.GetColumnsString()}){BoundarySep}";

        this.OnUpdateScriptPartCreated(UpdateScriptType.CreateIndex, index, result);

        return result;
    }

    public override string GenerateDropScript(IndexMetadata index)
    {
        if (index.IsPrimaryKey)
            return null;

        string result;
        // DROP INDEX names no schema, so PostgreSQL finds the index through the session's search
        // path.
        result = $"DROP INDEX{AlterIfExists()} {BeginQuote}{index.IndexName}{EndQuote}{BoundarySep}";

        this.OnUpdateScriptPartCreated(UpdateScriptType.DropIndex, index, result);

        return result;
    }

    #endregion

    #region TRIGGER

    public override string GenerateCreateScript(TriggerMetadata trigger)
    {
        var tableName = GetTableFullname(trigger, true);
        // Writes the stored FunctionDefinition text first, then CREATE TRIGGER with the timing and
        // the events joined by OR. Every trigger is written as FOR EACH ROW, calling FunctionName
        // in quotes.
        var result = $"{trigger.FunctionDefinition}{BoundarySep} CREATE TRIGGER {BeginQuote}{trigger.TriggerName}{EndQuote} {trigger.Timing} {GetPostgreSqlTriggerEvent(trigger)} ON {tableName} FOR EACH ROW EXECUTE FUNCTION {BeginQuote}{trigger.FunctionName}{EndQuote}{BoundarySep}";

        this.OnUpdateScriptPartCreated(UpdateScriptType.CreateTrigger, trigger, result);

        return result;
    }

    public override string GenerateDropScript(TriggerMetadata trigger)
    {
        var tableName = GetTableFullname(trigger, true);
        var result = $"DROP TRIGGER{AlterIfExists()} {BeginQuote}{trigger.TriggerName}{EndQuote} ON {tableName}{BoundarySep}";

        this.OnUpdateScriptPartCreated(UpdateScriptType.DropTrigger, trigger, result);

        return result;
    }

    #endregion

    #region FUNCTION

    /// <summary>
    /// Writes the stored Definition unchanged, followed by BoundarySep.
    /// </summary>
    public override string GenerateCreateScript(FunctionMetadata function)
    {
        var result = function.Definition + BoundarySep;

        this.OnUpdateScriptPartCreated(UpdateScriptType.CreateFunction, function, result);

        return result;
    }

    public override string GenerateDropScript(FunctionMetadata function)
    {
        var tableName = GetTableFullname(function, true);

        // Naming the argument types selects one overload, for example DROP FUNCTION IF EXISTS on
        // f(integer, text).
        var result = $"DROP FUNCTION{AlterIfExists()} {tableName}({GetCommaSeparatedArgumentTypes(function.ArgumentTypes)}){BoundarySep}";

        this.OnUpdateScriptPartCreated(UpdateScriptType.DropFunction, function, result);

        return result;
    }

    /// <summary>
    /// FUNCTION_TYPE maps to SELECT and STORED_PROCEDURE to CALL, with ArgumentTypes pasted in as
    /// the argument list. Any other FunctionType throws NotSupportedException carrying that type as
    /// its message.
    /// </summary>
    public override string SelectQuery(FunctionMetadata function)
    {
        string result = null;

        switch (function.FunctionType)
        {
            case FUNCTION_TYPE:
                result = $"SELECT {GetTableFullname(function, true)}({function.ArgumentTypes}){BoundarySep}";
                break;
            case STORED_PROCEDURE:
                result = $"CALL {GetTableFullname(function, true)}({function.ArgumentTypes}){BoundarySep}";
                break;
            default:
                throw new NotSupportedException(function.FunctionType);
        }

        return result;
    }

    #endregion

    #region STORED PROCEDURE

    public override string GenerateCreateScript(StoredProcedureMetadata storedProcedure)
    {
        var result = storedProcedure.Definition + BoundarySep;

        this.OnUpdateScriptPartCreated(UpdateScriptType.CreateStoredProcedure, storedProcedure, result);

        return result;
    }

    public override string GenerateDropScript(StoredProcedureMetadata storedProcedure)
    {
        var tableName = GetTableFullname(storedProcedure, true);

        var result = $"DROP PROCEDURE{AlterIfExists()} {tableName}({GetCommaSeparatedArgumentTypes(storedProcedure.ArgumentTypes)}){BoundarySep}";

        this.OnUpdateScriptPartCreated(UpdateScriptType.DropStoredProcedure, storedProcedure, result);

        return result;
    }

    public override string SelectQuery(StoredProcedureMetadata storedProcedure)
    {
        // Unlike the function form, ArgumentTypes is appended after a space without parentheses
        // around it.
        var result = $"CALL {GetTableFullname(storedProcedure, true)} {storedProcedure.ArgumentTypes}{BoundarySep}";

        return result;
    }

    #endregion

    #region VIEW

    public override string GenerateCreateScript(ViewMetadata view)
    {
        var tableName = GetTableFullname(view, true);
        // Joins CREATE VIEW ... AS directly to the stored definition text. No BoundarySep is
        // appended here, unlike the drop script.
        var result = $"CREATE VIEW {tableName} AS{view.Definition}";

        this.OnUpdateScriptPartCreated(UpdateScriptType.CreateView, view, result);

        return result;
    }

    public override string GenerateDropScript(ViewMetadata view)
    {
        var tableName = GetTableFullname(view, true);
        var result = $"DROP VIEW{AlterIfExists()} {tableName}{BoundarySep}";

        this.OnUpdateScriptPartCreated(UpdateScriptType.DropView, view, result);

        return result;
    }

    #endregion

    /// <summary>
    /// Runs each SELECT in selectQueries against this database and turns every returned row into an
    /// INSERT for the table the SELECT reads. With skip columns set, each INSERT becomes INSERT ...
    /// SELECT values WHERE NOT EXISTS a row with equal skip-column values, so rerunning the script
    /// does not add those rows again.
    /// </summary>
    public override string GenerateInsertQueriesFromSelectQueryInSourceDatabase(string selectQueries, string skipInsertIfExistsColumns = null)
    {
        if (string.IsNullOrWhiteSpace(selectQueries))
            return null;

        var stringBuilder = new StringBuilder();

        stringBuilder.AppendLine($"{BoundarySep}");

        if (!MetadataOptions.SkipComments)
        {
            stringBuilder.AppendLine();
            stringBuilder.Append(GetCommentScript($"SelectQueries {selectQueries};"));
        }

        foreach (var query in BaseMetadataExplorer.SplitSql(selectQueries))
        {
            var tableName = BaseMetadataExplorer.TryExtractTableNameFromSelectQuery(query, BeginQuote, EndQuote);

            // A statement whose table name cannot be extracted is skipped without running it.
            if (string.IsNullOrWhiteSpace(tableName))
                continue;

            var resultSelectQueryTable = this.ExecuteQuery(query);

            // Empty results are skipped before the skip columns are resolved, so a bad skip column
            // name goes unnoticed for queries that return no rows.
            if (resultSelectQueryTable.Columns.Count == 0 || resultSelectQueryTable.Rows.Count == 0)
                continue;

            var columns = resultSelectQueryTable.Columns.Cast<DataColumn>().Select(c => $"{BeginQuote}{c.ColumnName}{EndQuote}").ToList();
            var columnsDestinationString = string.Join(", ", columns);
            // Resolved once per result, so an unknown skip column throws on the first statement
            // that returns rows, before any INSERT for that table is written.
            var skippedInsertColumns = ResolveSkippedInsertColumns(resultSelectQueryTable, skipInsertIfExistsColumns);

            stringBuilder.AppendLine();
            stringBuilder.AppendLine($"{BoundarySep}/* {tableName} */");

            foreach (DataRow row in resultSelectQueryTable.Rows)
            {
                // Values are rendered in result-column order, which matches the column list
                // written in the INSERT.
                var columnValues = resultSelectQueryTable.Columns.Cast<DataColumn>().Select(c => GetAlterScriptValue(row[c])).ToList();
                var columnValuesString = string.Join(", ", columnValues);

                if (skippedInsertColumns.Length > 0)
                {
                    var whereClause = BuildUpdateWhereClause(skippedInsertColumns, row, "__src");

                    // For id 7 with skip column id this writes INSERT INTO t ("id", "name") SELECT
                    // 7, 'a' WHERE NOT EXISTS (SELECT 1 FROM t __src WHERE __src."id" = 7);
                    stringBuilder.AppendLine($"INSERT INTO {tableName} ({columnsDestinationString}) SELECT {columnValuesString} WHERE NOT EXISTS (SELECT 1 FROM {tableName} __src WHERE {whereClause});");
                }
                else
                {
                    stringBuilder.AppendLine($"INSERT INTO {tableName} ({columnsDestinationString}) VALUES ({columnValuesString});");
                }
            }
        }

        stringBuilder.AppendLine();
        stringBuilder.AppendLine($"{BoundarySep}");

        // The builder always holds at least the opening line, so once the input is non-blank the
        // method returns the trimmed text rather than null.
        return stringBuilder.Length > 0 ? stringBuilder.ToString().TrimEnd() : null;
    }
    #endregion
}
