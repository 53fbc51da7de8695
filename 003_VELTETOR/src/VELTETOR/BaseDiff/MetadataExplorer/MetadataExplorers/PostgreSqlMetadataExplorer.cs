/*
 * Reads schema metadata of a PostgreSQL database from its system catalogs through Npgsql and turns
 * metadata objects back into PostgreSQL DDL, rename, copy and data-import scripts. Each GetAll*
 * method opens a pooled connection from one lazily built data source and runs one catalog query
 * whose WHERE clause grows with the optional schema and extension filters set in MetadataOptions.
 * It builds metadata objects owned by this explorer, merging multi-column indexes and constraints
 * row by row. Many generated statements use IF ... THEN guards or RAISE NOTICE, which run only as
 * PL/pgSQL, so they belong between the DO $$ header of GetBeginPartOfUpdateScript and the END $$
 * of GetEndPartOfUpdateScript.
 */
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.MetadataExplorer.Utils;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;

namespace VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers
{
	/// <summary>
	/// PostgreSQL metadata database explorer
	/// </summary>
	internal class PostgreSqlMetadataExplorer : BaseMetadataExplorer, IMetadataExplorer
	{
		/// <summary>
		/// GetAllColumns compares each column's pg_collation name with this value and stores null
		/// in its place. Columns that use the database default collation then get no COLLATE clause
		/// in the CREATE, ADD COLUMN and ALTER scripts, which write COLLATE only for a non-blank
		/// collation.
		/// </summary>
		public const string DEFAULT_COLLATION = "default";

		/// <summary>
		/// Created on the first call to CreateOpenedNpgsqlConnection and reused afterwards, so
		/// every query of this explorer draws its connections from one pool. It is built once, from
		/// the ConnectionString value read at that moment.
		/// </summary>
		NpgsqlDataSource _dataSource;
		/// <summary>
		/// Appended to DROP TABLE and DROP COLUMN so that PostgreSQL also drops objects depending
		/// on the table or column, such as views or foreign keys in other tables, instead of
		/// refusing the drop.
		/// </summary>
		private const string DROP_CASCADE = "CASCADE";
		/// <summary>
		/// These labels must match the text that the CASE expression in GetAllConstraints produces
		/// from pg_constraint.contype ('p', 'f', 'c', 'n'), because the generators choose their
		/// branch by plain string equality. CONSTRAINT_TYPE_NOT_NULL is also written as the NOT
		/// NULL keyword in column definitions.
		/// </summary>
		private const string CONSTRAINT_TYPE_PRIMARY_KEY = "PRIMARY KEY";
		private const string CONSTRAINT_TYPE_FOREIGN_KEY = "FOREIGN KEY";
		private const string CONSTRAINT_TYPE_CHECK = "CHECK";
		private const string CONSTRAINT_TYPE_NOT_NULL = "NOT NULL";

		public PostgreSqlMetadataExplorer(string connectionString, IMetadataOptions metadataOptions) : base(connectionString, metadataOptions) { }

		public PostgreSqlMetadataExplorer(IDatabaseConnection databaseConnection, IMetadataOptions metadataOptions) : base(databaseConnection, metadataOptions) { }


		/// <inheritdoc/>
		protected override string GetDatabaseName() => new NpgsqlConnectionStringBuilder(ConnectionString).Database;


		/// <inheritdoc/>
		protected override string GetConnectionString(IDatabaseConnection databaseConnection)
		{
			// Builds a pooled Npgsql connection string from the connection settings. The timeout
			// is given in whole seconds, so a TimeSpan of 15.6 seconds becomes 16. Npgsql's
			// DefaultPort is 5432. Pooling lets the short-lived connections opened by each GetAll*
			// method reuse physical connections.
			NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder
			{
				Host = databaseConnection.ServerName,
				Port = databaseConnection.Port > 0 ? (int)databaseConnection.Port : NpgsqlConnection.DefaultPort, // an unset port (a snapshot-only connection) takes the default
				Username = databaseConnection.Login,
				Password = databaseConnection.Password,
				Database = databaseConnection.DatabaseName,
				Timeout = (int)Math.Round(DEFAULT_CONNECTION_TIMEOUT.TotalSeconds),
				Encoding = "UTF8",
				Pooling = true,
			};

			return builder.ConnectionString;
		}


		/// <summary>
		/// Get a new opened connection
		/// </summary>
		/// <returns>Opened connection</returns>
		private NpgsqlConnection CreateOpenedNpgsqlConnection()
		{
			// The data source is created only while the field is still null; after that, each call
			// just opens a connection from it. The caller owns the returned connection and
			// disposes it in a using block, which hands it back to the pool.
			if (_dataSource == null)
			{
				NpgsqlDataSourceBuilder builder = new NpgsqlDataSourceBuilder(ConnectionString);
				// Registers the NetTopologySuite plugin so that PostGIS geometry and geography
				// values are read as NetTopologySuite types. This matters for ExecuteQuery, whose
				// DataTable can hold such columns.
				builder.UseNetTopologySuite();
				_dataSource = builder.Build();
			}

			return _dataSource.OpenConnection();
		}


		/// <summary>
		/// Get all schemas
		/// </summary>
		/// <returns></returns>
		protected override IEnumerable<SchemaMetadata> GetAllSchemas()
		{
			List<SchemaMetadata> result = new List<SchemaMetadata>();

			// Each option either leaves its filter null or sets an AND clause. A null interpolates
			// as nothing, and the WHERE 1=1 in front lets any combination of filters, including
			// none, be appended with a leading AND. For example, with only pg_catalog ignored the
			// WHERE reads 1=1 AND schema_name NOT IN ('pg_catalog').
			string filter_spatial = null;
			if (MetadataOptions.IgnoreSchema_Postgres_Spatial) { filter_spatial = "AND schema_name NOT IN ('spatial')"; }

			string filter_pg_catalog = null;
			if (MetadataOptions.IgnoreSchema_Postgres_PgCatalog) { filter_pg_catalog = "AND schema_name NOT IN ('pg_catalog')"; }

			string filter_pg_toast = null;
			if (MetadataOptions.IgnoreSchema_Postgres_PgToast) { filter_pg_toast = "AND schema_name NOT IN ('pg_toast')"; }

			string filter_information_schema = null;
			if (MetadataOptions.IgnoreSchema_Postgres_InformationSchema) { filter_information_schema = "AND schema_name NOT IN ('information_schema')"; }

			string filter_timescaledb = null;
			// In LIKE the underscore matches any single character, so '%timescaledb_%' drops every
			// schema name containing timescaledb followed by at least one more character, such as
			// _timescaledb_catalog. The table, function, procedure and view queries filter
			// TimescaleDB by extension membership instead of by schema name.
			if (MetadataOptions.IgnoreExtension_Postgres_TimescaleDb) { filter_timescaledb = "AND schema_name NOT LIKE '%timescaledb_%' AND schema_name NOT IN ('toolkit_experimental')"; } // toolkit_experimental is TimescaleDB Toolkit schema

			using (NpgsqlConnection connection = CreateOpenedNpgsqlConnection())
			{
				using (NpgsqlCommand command = new NpgsqlCommand(@$"
SELECT schema_name
FROM information_schema.schemata
WHERE 1=1
    {filter_spatial}
    {filter_pg_catalog}
    {filter_pg_toast}
    {filter_information_schema}
    {filter_timescaledb}
", connection))
				{
					using (NpgsqlDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							string schemaName = reader.GetString(0);

							result.Add(new SchemaMetadata(this, schemaName));
						}
					}
				}
			}

			// Returns a read-only wrapper over the list, which is empty rather than null when no
			// schema passes the filters.
			return result.AsReadOnly();
		}


		/// <summary>
		/// Get all tables
		/// </summary>
		/// <returns></returns>
		protected override IEnumerable<TableMetadata> GetAllTables()
		{
			List<TableMetadata> result = new List<TableMetadata>();

			using (NpgsqlConnection connection = CreateOpenedNpgsqlConnection())
			{
				string filter_postgis = null;
				// The extension filters rely on the LEFT JOINs in the query: pg_depend rows with
				// deptype 'e' link an object to the extension that owns it. A table that belongs
				// to no extension gets a null e.extname, which the IS NULL part keeps. Only tables
				// owned by one of the named extensions are removed.
				if (MetadataOptions.IgnoreExtension_Postgres_Postgis) { filter_postgis = "AND (e.extname IS NULL OR e.extname NOT IN ('postgis', 'postgis_topology', 'postgis_raster'))"; }

				string filter_unaccent = null;
				if (MetadataOptions.IgnoreExtension_Postgres_Unaccent) { filter_unaccent = "AND (e.extname IS NULL OR e.extname NOT IN ('unaccent'))"; }

				string filter_timescaledb = null;
				if (MetadataOptions.IgnoreExtension_Postgres_TimescaleDb) { filter_timescaledb = "AND (e.extname IS NULL OR e.extname NOT IN ('timescaledb', 'timescaledb_toolkit'))"; }

				string filter_spatial = null;
				if (MetadataOptions.IgnoreSchema_Postgres_Spatial) { filter_spatial = "AND n.nspname NOT IN ('spatial')"; }

				string filter_pg_catalog = null;
				if (MetadataOptions.IgnoreSchema_Postgres_PgCatalog) { filter_pg_catalog = "AND n.nspname NOT IN ('pg_catalog')"; }

				string filter_pg_toast = null;
				if (MetadataOptions.IgnoreSchema_Postgres_PgToast) { filter_pg_toast = "AND n.nspname NOT IN ('pg_toast')"; }

				string filter_information_schema = null;
				if (MetadataOptions.IgnoreSchema_Postgres_InformationSchema) { filter_information_schema = "AND n.nspname NOT IN ('information_schema')"; }

				// Only relkind 'r' rows are read, so views, sequences, indexes and partitioned
				// parent tables ('p') are not returned as tables. The schema filters test
				// n.nspname, the pg_namespace name of the table's schema.
				using (NpgsqlCommand command = new NpgsqlCommand(@$"
SELECT
    n.nspname AS table_schema,
    c.relname AS table_name
FROM
    pg_class c
JOIN
    pg_namespace n ON n.oid = c.relnamespace
LEFT JOIN
    pg_depend d ON d.objid = c.oid AND d.deptype = 'e'
LEFT JOIN
    pg_extension e ON e.oid = d.refobjid
WHERE
    c.relkind = 'r'  -- 'r' = regular table (BASE TABLE)
    {filter_postgis}
    {filter_unaccent}
    {filter_timescaledb}
    {filter_spatial}
    {filter_pg_catalog}
    {filter_pg_toast}
    {filter_information_schema}
", connection))
				{
					using (NpgsqlDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							string tableSchema = reader.GetString(0);
							string tableName = reader.GetString(1);

							result.Add(new TableMetadata(this, tableSchema, tableName));
						}
					}
				}
			}

			return result.AsReadOnly();
		}


		/// <summary>
		/// Get all columns
		/// </summary>
		/// <returns></returns>
		protected override IEnumerable<ColumnMetadata> GetAllColumns()
		{
			List<ColumnMetadata> result = new List<ColumnMetadata>();

			string filter_spatial = null;
			if (MetadataOptions.IgnoreSchema_Postgres_Spatial) { filter_spatial = "AND n.nspname NOT IN ('spatial')"; }

			string filter_pg_catalog = null;
			if (MetadataOptions.IgnoreSchema_Postgres_PgCatalog) { filter_pg_catalog = "AND n.nspname NOT IN ('pg_catalog')"; }

			string filter_pg_toast = null;
			if (MetadataOptions.IgnoreSchema_Postgres_PgToast) { filter_pg_toast = "AND n.nspname NOT IN ('pg_toast')"; }

			string filter_information_schema = null;
			if (MetadataOptions.IgnoreSchema_Postgres_InformationSchema) { filter_information_schema = "AND n.nspname NOT IN ('information_schema')"; }

			using (NpgsqlConnection connection = CreateOpenedNpgsqlConnection())
			{
				using (NpgsqlCommand sqlQueryCommand = new NpgsqlCommand(@$"
SELECT
    a.attname AS column_name,

    format_type(a.atttypid, a.atttypmod) AS data_type_full,
    t.typname AS data_type_short,

    NOT a.attnotnull AS is_nullable,

    pg_get_expr(ad.adbin, ad.adrelid) AS column_default,

    n.nspname AS schema_name,
    c.relname AS table_name,

    coll.collname AS collation_name,

    a.attnum AS ordinal_position,

    EXISTS (
        SELECT 1
        FROM pg_constraint pc
        WHERE pc.conrelid = c.oid
          AND pc.contype = 'p'
          AND a.attnum = ANY(pc.conkey)
    ) AS is_primary_key,

    EXISTS (
        SELECT 1
        FROM pg_constraint pc
        WHERE pc.conrelid = c.oid
          AND pc.contype = 'f'
          AND a.attnum = ANY(pc.conkey)
    ) AS is_foreign_key

FROM pg_attribute a
JOIN pg_class c ON a.attrelid = c.oid
JOIN pg_namespace n ON c.relnamespace = n.oid
JOIN pg_type t ON a.atttypid = t.oid
LEFT JOIN pg_attrdef ad ON a.attrelid = ad.adrelid AND a.attnum = ad.adnum
LEFT JOIN pg_collation coll ON a.attcollation = coll.oid

WHERE a.attnum > 0
    AND NOT a.attisdropped
    AND c.relkind IN ('r', 'p') -- table + partition
    {filter_spatial}
    {filter_pg_catalog}
    {filter_pg_toast}
    {filter_information_schema}
ORDER BY n.nspname, c.relname, a.attnum
", connection))
				{
					using (NpgsqlDataReader reader = sqlQueryCommand.ExecuteReader())
					{
						while (reader.Read())
						{
							string column = reader.GetString(0);
							// format_type normally yields the full type with its modifiers, for
							// example character varying(50) or numeric(10,2). The bare pg_type
							// name, such as varchar, is read only when format_type returns NULL.
							string columnDataType = reader.IsDBNull(1) ? reader.GetString(2) : reader.GetString(1);
							bool isNullable = reader.GetBoolean(3);
							string columnDefault = reader.IsDBNull(4) ? null : reader.GetString(4);
							string tableSchema = reader.GetString(5);
							string tableName = reader.GetString(6);
							string collationName = reader.IsDBNull(7) ? null : reader.GetString(7);
							// attnum keeps the gaps left by dropped columns: after the second of
							// three columns is dropped, the remaining two report positions 1 and
							// 3.
							int ordinalPosition = reader.GetInt32(8); // attnum ordering
							bool isPrimaryKey = reader.GetBoolean(9);
							bool isForeignKey = reader.GetBoolean(10);

							if (collationName == DEFAULT_COLLATION) { collationName = null; } // skip default collation

							result.Add(new ColumnMetadata(this, tableSchema, tableName, column, columnDataType, isNullable, columnDefault, collationName, ordinalPosition, isPrimaryKey, isForeignKey));
						}
					}
				}
			}

			return result.AsReadOnly();
		}


		/// <summary>
		/// Get all indexes
		/// </summary>
		/// <returns></returns>
		protected override IEnumerable<IndexMetadata> GetAllIndexes()
		{
			List<IndexMetadata> result = new List<IndexMetadata>();

			string filter_spatial = null;
			if (MetadataOptions.IgnoreSchema_Postgres_Spatial) { filter_spatial = "AND ns.nspname NOT IN ('spatial')"; }

			string filter_pg_catalog = null;
			if (MetadataOptions.IgnoreSchema_Postgres_PgCatalog) { filter_pg_catalog = "AND ns.nspname NOT IN ('pg_catalog')"; }

			string filter_pg_toast = null;
			if (MetadataOptions.IgnoreSchema_Postgres_PgToast) { filter_pg_toast = "AND ns.nspname NOT IN ('pg_toast')"; }

			string filter_information_schema = null;
			if (MetadataOptions.IgnoreSchema_Postgres_InformationSchema) { filter_information_schema = "AND ns.nspname NOT IN ('information_schema')"; }

			using (NpgsqlConnection connection = CreateOpenedNpgsqlConnection())
			{
				// unnest(ix.indkey) WITH ORDINALITY gives one row per index key with its 1-based
				// position in k.ord. Each key is then joined to its pg_attribute row, so an
				// expression key (attnum 0) matches no column and produces no row. The result also
				// holds the indexes behind primary keys, flagged by indisprimary, which the
				// generators skip. ORDER BY k.ord puts every index's first column before any
				// second column.
				using (NpgsqlCommand sqlQueryCommand = new NpgsqlCommand(@$"
            SELECT
                i.relname AS index_name,
                a.attname AS column_name,
                ix.indisunique AS is_unique,
                ix.indisprimary AS is_primary,
                ns.nspname AS SCHEMA_NAME,
                t.relname AS TABLE_NAME
            FROM
              pg_class t
              JOIN pg_namespace ns ON t.relnamespace = ns.oid
              JOIN pg_index ix ON t.oid = ix.indrelid
              JOIN pg_class i ON i.oid = ix.indexrelid
              --JOIN pg_attribute a ON a.attrelid = t.oid AND a.attnum = ANY(ix.indkey)
              JOIN unnest(ix.indkey) WITH ORDINALITY AS k(attnum, ord) ON true
              JOIN pg_attribute a ON a.attrelid = t.oid AND a.attnum = k.attnum
            WHERE
                t.relkind = 'r'
                --AND t.oid = ix.indrelid
                --AND i.oid = ix.indexrelid
                --AND a.attrelid = t.oid
                --AND a.attnum = ANY(ix.indkey)
                {filter_spatial}
                {filter_pg_catalog}
                {filter_pg_toast}
                {filter_information_schema}
            ORDER BY k.ord
", connection))
				{
					using (NpgsqlDataReader reader = sqlQueryCommand.ExecuteReader())
					{
						while (reader.Read())
						{
							string indexName = reader.GetString(0);
							string column = reader.GetString(1);
							bool isUnique = reader.GetBoolean(2);
							bool isPrimary = reader.GetBoolean(3);
							string schemaName = reader.GetString(4);
							string tableName = reader.GetString(5);

							// Rows arrive one column at a time. The first row for a given index
							// name, schema and table creates the IndexMetadata with that column,
							// and each later row with the same key appends its column. Because the
							// query orders by key position, an index on (a, b) and an index on (c)
							// arrive as a, c, b, and a is still added before b.
							IndexMetadata? metadata = result.FirstOrDefault(i => i.IndexName == indexName && i.SchemaName == schemaName && i.TableName == tableName);
							if (metadata == null)
							{
								result.Add(new IndexMetadata(this, schemaName, tableName, indexName, column, isUnique, isPrimary));
							}
							else
							{
								metadata.AddColumn(column);
							}
						}
					}
				}
			}

			return result.AsReadOnly();
		}


		/// <summary>
		/// Get all constraints
		/// </summary>
		/// <returns></returns>
		protected override IEnumerable<ConstraintMetadata> GetAllConstraints()
		{
			List<ConstraintMetadata> result = new List<ConstraintMetadata>();

			string filter_spatial = null;
			if (MetadataOptions.IgnoreSchema_Postgres_Spatial) { filter_spatial = "AND ns.nspname NOT IN ('spatial')"; }

			string filter_pg_catalog = null;
			if (MetadataOptions.IgnoreSchema_Postgres_PgCatalog) { filter_pg_catalog = "AND ns.nspname NOT IN ('pg_catalog')"; }

			string filter_pg_toast = null;
			if (MetadataOptions.IgnoreSchema_Postgres_PgToast) { filter_pg_toast = "AND ns.nspname NOT IN ('pg_toast')"; }

			string filter_information_schema = null;
			if (MetadataOptions.IgnoreSchema_Postgres_InformationSchema) { filter_information_schema = "AND ns.nspname NOT IN ('information_schema')"; }

			using (NpgsqlConnection connection = CreateOpenedNpgsqlConnection())
			{
				// The commented-out block at the top of the SQL uses information_schema; only the
				// pg_constraint query after it runs. The CASE turns contype letters into the
				// labels that the CONSTRAINT_TYPE_* constants compare against, and unknown letters
				// pass through as text. The attribute join gives one row per constrained column.
				// pg_get_expr yields the CHECK expression and null for other kinds. The
				// referenced-table joins fill schema, table and column only for foreign keys. This
				// query has no relkind or extension filter.
				using (NpgsqlCommand sqlQueryCommand = new NpgsqlCommand(@$"
/*
SELECT
    tc.constraint_name,
    kcu.column_name,
    tc.constraint_type,
    ccu.table_schema AS referenced_table_schema,
    ccu.table_name AS referenced_table,
    ccu.column_name AS referenced_column,
    tc.table_schema,
    tc.table_name
FROM
    information_schema.table_constraints AS tc
    JOIN information_schema.key_column_usage AS kcu
        ON tc.constraint_name = kcu.constraint_name
        AND tc.table_schema = kcu.table_schema
    LEFT JOIN information_schema.constraint_column_usage AS ccu
        ON tc.constraint_name = ccu.constraint_name
        AND tc.table_schema = ccu.table_schema
--WHERE
--    tc.table_schema = 'public'
--    AND tc.table_name = @table
*/

SELECT 
    con.conname AS constraint_name,
    att.attname AS column_name,
    CASE con.contype
       WHEN 'p' THEN 'PRIMARY KEY'
       WHEN 'f' THEN 'FOREIGN KEY'
       WHEN 'u' THEN 'UNIQUE'
       WHEN 'c' THEN 'CHECK'
       WHEN 'x' THEN 'EXCLUSION'
       WHEN 't' THEN 'TRIGGER'
       WHEN 'n' THEN 'NOT NULL'
       ELSE con.contype::text
    END AS constraint_type,
    pg_get_expr(con.conbin, con.conrelid) AS check_condition,
    f.nspname AS referenced_table_schema,
    fkc.relname AS referenced_table,
    fka.attname AS referenced_column,
    ns.nspname AS SCHEMA_NAME,
    tbl.relname AS TABLE_NAME
FROM pg_constraint con
JOIN pg_class tbl ON tbl.oid = con.conrelid
JOIN pg_namespace ns ON ns.oid = tbl.relnamespace
LEFT JOIN pg_attribute att 
    ON att.attrelid = tbl.oid 
    AND att.attnum = ANY(con.conkey)
LEFT JOIN pg_class fkc ON fkc.oid = con.confrelid
LEFT JOIN pg_namespace f ON f.oid = fkc.relnamespace
LEFT JOIN pg_attribute fka 
    ON fka.attrelid = con.confrelid 
    AND fka.attnum = ANY(con.confkey)
WHERE 1=1
    {filter_spatial}
    {filter_pg_catalog}
    {filter_pg_toast}
    {filter_information_schema}
", connection))
				{
					using (NpgsqlDataReader reader = sqlQueryCommand.ExecuteReader())
					{
						while (reader.Read())
						{
							string constraintName = reader.GetString(0);
							string column = reader.GetString(1);
							string constraintType = reader.GetString(2);
							string? checkCondition = reader.IsDBNull(3) ? null : reader.GetString(3);
							string? refTableSchema = reader.IsDBNull(4) ? null : reader.GetString(4);
							string? refTable = reader.IsDBNull(5) ? null : reader.GetString(5);
							string? refColumn = reader.IsDBNull(6) ? null : reader.GetString(6);
							string schemaName = reader.GetString(7);
							string tableName = reader.GetString(8);

							// Works like the merge for indexes. The first row of a constraint
							// fixes its type, check condition and referenced table and column.
							// Later rows with the same name, schema and table only add a column.
							ConstraintMetadata? metadata = result.FirstOrDefault(i => i.ConstraintName == constraintName && i.SchemaName == schemaName && i.TableName == tableName);
							if (metadata == null)
							{
								result.Add(new ConstraintMetadata(this, schemaName, tableName, constraintName, column, constraintType, checkCondition, refTableSchema, refTable, refColumn));
							}
							else
							{
								metadata.AddColumn(column);
							}
						}
					}
				}
			}

			return result.AsReadOnly();
		}


		/// <summary>
		/// Get all triggers
		/// </summary>
		/// <returns></returns>
		protected override IEnumerable<TriggerMetadata> GetAllTriggers()
		{
			List<TriggerMetadata> result = new List<TriggerMetadata>();

			string filter_spatial = null;
			if (MetadataOptions.IgnoreSchema_Postgres_Spatial) { filter_spatial = "AND ns.nspname NOT IN ('spatial')"; }

			string filter_pg_catalog = null;
			if (MetadataOptions.IgnoreSchema_Postgres_PgCatalog) { filter_pg_catalog = "AND ns.nspname NOT IN ('pg_catalog')"; }

			string filter_pg_toast = null;
			if (MetadataOptions.IgnoreSchema_Postgres_PgToast) { filter_pg_toast = "AND ns.nspname NOT IN ('pg_toast')"; }

			string filter_information_schema = null;
			if (MetadataOptions.IgnoreSchema_Postgres_InformationSchema) { filter_information_schema = "AND ns.nspname NOT IN ('information_schema')"; }

			using (NpgsqlConnection connection = CreateOpenedNpgsqlConnection())
			{
				// tgtype is a bit mask: 2 marks BEFORE, 4 INSERT, 8 DELETE, 16 UPDATE and 32
				// TRUNCATE. For tgtype 23 (1+2+4+16) the row reads insert true, update true,
				// delete false, truncate false and timing BEFORE. tgenabled 'O' is the normal
				// enabled state, so triggers that are disabled, replica-only or set to always fire
				// all read as not enabled. NOT tgisinternal drops the triggers PostgreSQL creates
				// itself, such as those behind foreign keys.
				using (NpgsqlCommand sqlQueryCommand = new NpgsqlCommand(@$"
SELECT
    tg.tgname AS trigger_name,
    ns.nspname AS schema_name,
    tbl.relname AS table_name,
    (tg.tgtype & 4) <> 0 AS is_insert,
    (tg.tgtype & 16) <> 0 AS is_update,
    (tg.tgtype & 8) <> 0 AS is_delete,
    (tg.tgtype & 32) <> 0 AS is_truncate,
    CASE
        WHEN (tg.tgtype & 2) <> 0 THEN 'BEFORE'
        ELSE 'AFTER'
    END AS timing,
    tg.tgenabled = 'O' AS is_enabled,
    pg_get_triggerdef(tg.oid, true) AS trigger_body,
    p.proname AS function_name,
    pg_get_functiondef(p.oid) AS trigger_function_body
FROM
    pg_trigger tg
JOIN
    pg_class tbl ON tg.tgrelid = tbl.oid
JOIN
    pg_namespace ns ON tbl.relnamespace = ns.oid
JOIN
    pg_proc p ON tg.tgfoid = p.oid
WHERE
    NOT tg.tgisinternal
    {filter_spatial}
    {filter_pg_catalog}
    {filter_pg_toast}
    {filter_information_schema}
", connection))
				{
					using (NpgsqlDataReader reader = sqlQueryCommand.ExecuteReader())
					{
						while (reader.Read())
						{
							string triggerName = reader.GetString(0);
							string schemaName = reader.GetString(1);
							string tableName = reader.GetString(2);

							bool isInsert = reader.GetBoolean(3);
							bool isUpdate = reader.GetBoolean(4);
							bool isDelete = reader.GetBoolean(5);
							bool isTruncate = reader.GetBoolean(6);
							string timing = reader.GetString(7);
							bool isEnabled = reader.GetBoolean(8);
							string definition = reader.GetString(9);
							string functionName = reader.GetString(10);
							string functionDefinition = reader.GetString(11);

							// The arguments follow the constructor's order, which differs from the
							// read order: update, delete and insert first, then timing, enabled
							// flag and definition, then truncate, function name and function body.
							result.Add(new TriggerMetadata(this, schemaName, tableName, triggerName, isUpdate, isDelete, isInsert, timing, isEnabled, definition, isTruncate, functionName, functionDefinition));
						}
					}
				}
			}

			return result.AsReadOnly();
		}


		/// <summary>
		/// Get all functions
		/// </summary>
		/// <returns></returns>
		protected override IEnumerable<FunctionMetadata> GetAllFunctions()
		{
			List<FunctionMetadata> result = new List<FunctionMetadata>();

			using (NpgsqlConnection connection = CreateOpenedNpgsqlConnection())
			{
				string filter_postgis = null;
				if (MetadataOptions.IgnoreExtension_Postgres_Postgis) { filter_postgis = "AND (e.extname IS NULL OR e.extname NOT IN ('postgis', 'postgis_topology', 'postgis_raster'))"; }

				string filter_unaccent = null;
				if (MetadataOptions.IgnoreExtension_Postgres_Unaccent) { filter_unaccent = "AND (e.extname IS NULL OR e.extname NOT IN ('unaccent'))"; }

				string filter_timescaledb = null;
				if (MetadataOptions.IgnoreExtension_Postgres_TimescaleDb) { filter_timescaledb = "AND (e.extname IS NULL OR e.extname NOT IN ('timescaledb', 'timescaledb_toolkit'))"; }

				string filter_spatial = null;
				if (MetadataOptions.IgnoreSchema_Postgres_Spatial) { filter_spatial = "AND n.nspname NOT IN ('spatial')"; }

				string filter_pg_catalog = null;
				if (MetadataOptions.IgnoreSchema_Postgres_PgCatalog) { filter_pg_catalog = "AND n.nspname NOT IN ('pg_catalog')"; }

				string filter_pg_toast = null;
				if (MetadataOptions.IgnoreSchema_Postgres_PgToast) { filter_pg_toast = "AND n.nspname NOT IN ('pg_toast')"; }

				string filter_information_schema = null;
				if (MetadataOptions.IgnoreSchema_Postgres_InformationSchema) { filter_information_schema = "AND n.nspname NOT IN ('information_schema')"; }

				// prokind 'f' keeps only plain functions, so aggregates ('a'), window functions
				// ('w') and procedures ('p') are not read. Every row therefore carries 'f' as its
				// function type, and SelectQuery(FunctionMetadata) builds a SELECT for it.
				// pg_get_function_identity_arguments lists argument names and types without
				// defaults, for example a integer, b text; the DROP and SELECT builders reuse this
				// list.
				using (NpgsqlCommand sqlQueryCommand = new NpgsqlCommand(@$"
SELECT 
    n.nspname AS schema_name,
    p.proname AS function_name,
    pg_get_functiondef(p.oid) AS definition,
    pg_get_function_identity_arguments(p.oid) AS argument_types,
    p.prokind as functionType
FROM 
    pg_proc p
JOIN 
    pg_namespace n ON p.pronamespace = n.oid
LEFT JOIN 
    pg_depend d ON d.objid = p.oid AND d.deptype = 'e'
LEFT JOIN 
    pg_extension e ON e.oid = d.refobjid
WHERE 
    p.prokind = 'f'  -- 'f' = function (as opposed to 'p' = procedure)
    {filter_postgis}
    {filter_unaccent}
    {filter_timescaledb}
    {filter_spatial}
    {filter_pg_catalog}
    {filter_pg_toast}
    {filter_information_schema}
", connection))
				{
					using (NpgsqlDataReader reader = sqlQueryCommand.ExecuteReader())
					{
						while (reader.Read())
						{
							string schemaName = reader.GetString(0);
							string functionName = reader.GetString(1);
							string? definition = reader.IsDBNull(2) ? null : reader.GetString(2);
							string? argumentTypes = reader.IsDBNull(3) ? null : reader.GetString(3);
							// prokind has PostgreSQL's one-byte "char" type, so it is read with
							// GetChar and turned into a one-letter string.
							string functionType = reader.GetChar(4).ToString();

							result.Add(new FunctionMetadata(this, schemaName, functionName, definition, argumentTypes, functionType));
						}
					}
				}
			}

			return result.AsReadOnly();
		}


		/// <summary>
		/// Get all procedures
		/// </summary>
		/// <returns></returns>
		protected override IEnumerable<StoredProcedureMetadata> GetAllStoredProcedures()
		{
			List<StoredProcedureMetadata> result = new List<StoredProcedureMetadata>();

			string filter_postgis = null;
			if (MetadataOptions.IgnoreExtension_Postgres_Postgis) { filter_postgis = "AND (e.extname IS NULL OR e.extname NOT IN ('postgis', 'postgis_topology', 'postgis_raster'))"; }

			string filter_unaccent = null;
			if (MetadataOptions.IgnoreExtension_Postgres_Unaccent) { filter_unaccent = "AND (e.extname IS NULL OR e.extname NOT IN ('unaccent'))"; }

			string filter_timescaledb = null;
			if (MetadataOptions.IgnoreExtension_Postgres_TimescaleDb) { filter_timescaledb = "AND (e.extname IS NULL OR e.extname NOT IN ('timescaledb', 'timescaledb_toolkit'))"; }

			string filter_spatial = null;
			if (MetadataOptions.IgnoreSchema_Postgres_Spatial) { filter_spatial = "AND n.nspname NOT IN ('spatial')"; }

			string filter_pg_catalog = null;
			if (MetadataOptions.IgnoreSchema_Postgres_PgCatalog) { filter_pg_catalog = "AND n.nspname NOT IN ('pg_catalog')"; }

			string filter_pg_toast = null;
			if (MetadataOptions.IgnoreSchema_Postgres_PgToast) { filter_pg_toast = "AND n.nspname NOT IN ('pg_toast')"; }

			string filter_information_schema = null;
			if (MetadataOptions.IgnoreSchema_Postgres_InformationSchema) { filter_information_schema = "AND n.nspname NOT IN ('information_schema')"; }

			using (NpgsqlConnection connection = CreateOpenedNpgsqlConnection())
			{
				// Mirrors the function query with prokind 'p', so only procedures are read. Their
				// identity argument list later forms the DROP PROCEDURE signature.
				using (NpgsqlCommand sqlQueryCommand = new NpgsqlCommand(@$"
SELECT 
    n.nspname AS schema_name,
    p.proname AS procedure_name,
    pg_get_functiondef(p.oid) AS definition,
    pg_catalog.pg_get_function_identity_arguments(p.oid) AS argument_types
FROM 
    pg_proc p
JOIN 
    pg_namespace n ON p.pronamespace = n.oid
LEFT JOIN 
    pg_depend d ON d.objid = p.oid AND d.deptype = 'e'
LEFT JOIN 
    pg_extension e ON e.oid = d.refobjid
WHERE 
    p.prokind = 'p'  -- 'p' = procedure
    {filter_postgis}
    {filter_unaccent}
    {filter_timescaledb}
    {filter_spatial}
    {filter_pg_catalog}
    {filter_pg_toast}
    {filter_information_schema}
", connection))
				{
					using (NpgsqlDataReader reader = sqlQueryCommand.ExecuteReader())
					{
						while (reader.Read())
						{
							string schemaName = reader.GetString(0);
							string procedureName = reader.GetString(1);
							string? definition = reader.IsDBNull(2) ? null : reader.GetString(2);
							string? argumentTypes = reader.IsDBNull(3) ? null : reader.GetString(3);

							result.Add(new StoredProcedureMetadata(this, schemaName, procedureName, definition, argumentTypes));
						}
					}
				}
			}

			return result.AsReadOnly();
		}


		/// <summary>
		/// Get all views
		/// </summary>
		/// <returns></returns>
		protected override IEnumerable<ViewMetadata> GetAllViews()
		{
			List<ViewMetadata> result = new List<ViewMetadata>();

			using (NpgsqlConnection connection = CreateOpenedNpgsqlConnection())
			{
				string filter_postgis = null;
				if (MetadataOptions.IgnoreExtension_Postgres_Postgis) { filter_postgis = "AND (e.extname IS NULL OR e.extname NOT IN ('postgis', 'postgis_topology', 'postgis_raster'))"; }

				string filter_unaccent = null;
				if (MetadataOptions.IgnoreExtension_Postgres_Unaccent) { filter_unaccent = "AND (e.extname IS NULL OR e.extname NOT IN ('unaccent'))"; }

				string filter_timescaledb = null;
				if (MetadataOptions.IgnoreExtension_Postgres_TimescaleDb) { filter_timescaledb = "AND (e.extname IS NULL OR e.extname NOT IN ('timescaledb', 'timescaledb_toolkit'))"; }

				string filter_spatial = null;
				if (MetadataOptions.IgnoreSchema_Postgres_Spatial) { filter_spatial = "AND n.nspname NOT IN ('spatial')"; }

				string filter_pg_catalog = null;
				if (MetadataOptions.IgnoreSchema_Postgres_PgCatalog) { filter_pg_catalog = "AND n.nspname NOT IN ('pg_catalog')"; }

				string filter_pg_toast = null;
				if (MetadataOptions.IgnoreSchema_Postgres_PgToast) { filter_pg_toast = "AND n.nspname NOT IN ('pg_toast')"; }

				string filter_information_schema = null;
				if (MetadataOptions.IgnoreSchema_Postgres_InformationSchema) { filter_information_schema = "AND n.nspname NOT IN ('information_schema')"; }

				// relkind 'v' reads ordinary views only, so materialized views ('m') are not
				// included. pg_get_viewdef with true returns the pretty-printed SELECT body, which
				// GenerateCreateScript(ViewMetadata) places after CREATE OR REPLACE VIEW ... AS.
				using (NpgsqlCommand command = new NpgsqlCommand(@$"
SELECT
    n.nspname AS table_schema,
    c.relname AS table_name,
    pg_get_viewdef(c.oid, true) AS view_definition
FROM
    pg_class c
JOIN
    pg_namespace n ON n.oid = c.relnamespace
LEFT JOIN
    pg_depend d ON d.objid = c.oid AND d.deptype = 'e'
LEFT JOIN
    pg_extension e ON e.oid = d.refobjid
WHERE
    c.relkind = 'v'  -- 'v' = view
    {filter_postgis}
    {filter_unaccent}
    {filter_timescaledb}
    {filter_spatial}
    {filter_pg_catalog}
    {filter_pg_toast}
    {filter_information_schema}
", connection))
				{
					using (NpgsqlDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							string schemaName = reader.GetString(0);
							string tableName = reader.GetString(1);
							string? viewDefinition = reader.IsDBNull(2) ? null : reader.GetString(2);

							result.Add(new ViewMetadata(this, schemaName, tableName, viewDefinition));
						}
					}
				}
			}

			return result.AsReadOnly();
		}


		/// <summary>
		/// Builds the USING expression for ALTER COLUMN ... TYPE from the old column (sourceColumn)
		/// and the new one. Numeric or logical sources get a plain cast to the new type. For text
		/// sources cast to a number, boolean, uuid, date or timestamp type, the value is trimmed
		/// and a blank becomes NULL first. So '  42 ' becomes 42 and '   ' becomes NULL instead of
		/// a cast error. Every other pair gets a plain cast.
		/// </summary>
		private string GetUsingExpression(string columnName, ColumnMetadata sourceColumn, ColumnMetadata destinationColumn)
		{
			if (TypeMapper.IsNumericOrLogicalSource(sourceColumn.DataTypeMap.Type)
			)
			{
				// 'success'::IDENTIFICATION_KIND
				return $"{BeginQuote}{columnName}{EndQuote}::{destinationColumn.DataType}";
			}
			else if (TypeMapper.IsTextType(sourceColumn.DataTypeMap.Type))
			{
				// The match is on the whole lowercased type text. A destination type with
				// modifiers, such as numeric(10,2) or timestamp(3) without time zone, therefore
				// falls to the default branch and gets the plain cast.
				switch (destinationColumn.DataType.ToLowerInvariant())
				{
					case "integer":
					case "bigint":
					case "smallint":
					case "numeric":
					case "real":
					case "double precision":
						{
							// ''::INTEGER => ERROR:  invalid input syntax for type integer: ""
							// NULLIF(TRIM('')::TEXT, '')::INTEGER => NULL
							// NULLIF(TRIM('5')::TEXT, '')::NUMERIC => 5
							// NULLIF(TRIM('5.1')::TEXT, '')::NUMERIC => 5.1
							// NULLIF(TRIM('5,1')::TEXT, '')::NUMERIC => ERROR:  invalid input syntax for type numeric: "5,1"
							return $"NULLIF(TRIM({BeginQuote}{columnName}{EndQuote}::text), '')::{destinationColumn.DataType}";
						}
					case "boolean":
						{
							return $"NULLIF(TRIM({BeginQuote}{columnName}{EndQuote}::text), '')::{destinationColumn.DataType}"; // NOTE: '1' or '0' values are also parsed as true/false
						}
					case "uuid":
					case "date":
					case "timestamp":
					case "timestamp without time zone":
					case "timestamp with time zone":
					case "timestamptz":
						{
							// '0198c42b-4b59-73b8-95bd-0aa1633bdfe5'::UUID				=> invalid input syntax for type uuid
							// NULLIF(TRIM('0198c42b-4b59-73b8-95bd-0aa1633bdfe5'::TEXT), '')::UUID
							return $"NULLIF(TRIM({BeginQuote}{columnName}{EndQuote}::text), '')::{destinationColumn.DataType}";
						}
					default:
						break;
				}

				return $"{BeginQuote}{columnName}{EndQuote}::{destinationColumn.DataType}";
			}
			else
			{
				return $"{BeginQuote}{columnName}{EndQuote}::{destinationColumn.DataType}";
			}
		}


		/// <summary>
		/// TRIGGER event list of INSERT, UPDATE, DELETE, TRUNCATE
		/// </summary>
		/// <param name="trigger"></param>
		/// <returns></returns>
		private string GetTriggerEventList(TriggerMetadata trigger)
		{
			// Lists the events in a fixed order joined with OR; a trigger on insert and update
			// gives INSERT OR UPDATE. With no flag set the result is an empty string.
			List<string> result = new List<string>();

			if (trigger.IsInsert) { result.Add("INSERT"); }
			if (trigger.IsUpdate) { result.Add("UPDATE"); }
			if (trigger.IsDelete) { result.Add("DELETE"); }
			if (trigger.IsTruncate) { result.Add("TRUNCATE"); }

			return string.Join(" OR ", result);
		}


		/// <summary>
		/// IF EXISTS
		/// </summary>
		/// <returns></returns>
		private string? IF_EXISTS()
		{
			// The leading space lets callers interpolate the result right after a keyword. DROP
			// VIEW{IF_EXISTS()} gives DROP VIEW IF EXISTS, or plain DROP VIEW when the check is
			// skipped, since a null interpolates as nothing.
			if (MetadataOptions.SkipObjectExistenceCheck)
			{
				return null;
			}
			else
			{
				return " IF EXISTS";
			}
		}


		/// <summary>
		/// IF NOT EXISTS
		/// </summary>
		/// <returns></returns>
		private string? IF_NOT_EXISTS()
		{
			// Same pattern as IF_EXISTS, used after CREATE TABLE, CREATE SEQUENCE, CREATE INDEX
			// and ADD COLUMN.
			if (MetadataOptions.SkipObjectExistenceCheck)
			{
				return null;
			}
			else
			{
				return " IF NOT EXISTS";
			}
		}


		/// <summary>
		/// Constraint type UNIQUE
		/// </summary>
		/// <returns></returns>
		private string? CONSTRAINT_TYPE_UNIQUE(IndexMetadata index)
		{
			// Yields the UNIQUE keyword, with its leading space, for unique indexes, so
			// GenerateCreateScript(IndexMetadata) writes either CREATE UNIQUE INDEX or CREATE
			// INDEX.
			if (index.IsUnique == false)
			{
				return null;
			}
			else
			{
				return " UNIQUE";
			}
		}


		/// <summary>
		/// Opening quote for identifiers
		/// </summary>
		public override string BeginQuote
		{
			get
			{
				// With SkipQuotes the quote is null and identifiers are written bare. PostgreSQL
				// then folds them to lower case, so a table stored as Users is looked up as users.
				// EndQuote follows the same rule, and the identifiers in the generated scripts are
				// built from both.
				if (MetadataOptions.SkipQuotes)
				{
					return null;
				}

				return "\"";
			}
		}


		/// <summary>
		/// Closing quote for identifiers
		/// </summary>
		public override string EndQuote
		{
			get
			{
				if (MetadataOptions.SkipQuotes)
				{
					return null;
				}

				return "\"";
			}
		}


		/// <summary>
		/// Database type
		/// </summary>
		public override DatabaseType DatabaseType => DatabaseType.PostgreSQL;


		/// <summary>
		/// Get DB database names
		/// </summary>
		/// <returns></returns>
		public override IEnumerable<string> GetDatabaseNames()
		{
			List<string> result = new List<string>();

			using (NpgsqlConnection connection = CreateOpenedNpgsqlConnection())
			{
				// pg_database is shared by the whole server, so this lists every database in the
				// cluster, whichever one the connection string names. datistemplate=false leaves
				// out template databases such as template0 and template1.
				using (NpgsqlCommand command = new NpgsqlCommand(@"
SELECT
    datname
FROM
    pg_database
WHERE
    datistemplate=false;
", connection))
				{
					using (NpgsqlDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							string databaseName = reader.GetString(0);
							result.Add(databaseName);
						}
					}
				}
			}

			return result.AsReadOnly();

		}


		/// <summary>
		/// returns parameter signature like: IN p_emp bigint, x character varying
		///
		/// accepts parameter definition from pg_get_function_identity_arguments
		/// </summary>
		/// <param name="parameters"></param>
		/// <returns></returns>
		private string BuildPgDropSignature(string parameters)
		{
			// A null, empty or blank argument list yields an empty string, so a function without
			// arguments is dropped as name().
			if (string.IsNullOrWhiteSpace(parameters))
				return "";

			// Each comma-separated entry keeps its mode, name and type, which DROP FUNCTION and
			// DROP PROCEDURE accept; a DEFAULT part is cut off.
			IEnumerable<string> candidates = parameters
				.Split(',', StringSplitOptions.RemoveEmptyEntries)
				.Select(p => p.Split(" DEFAULT ", StringSplitOptions.None)[0].Trim());

			// Worked example: "a integer,  b text" splits into "a integer" and "  b text", the
			// trim removes the leading spaces, and the join gives a integer, b text.
			return string.Join(", ", candidates);
		}

		/// <summary>
		/// Renders one value as a PostgreSQL literal for the generated INSERT statements. null and
		/// DBNull become NULL. Strings get single quotes with embedded quotes doubled, so O'Neil
		/// becomes 'O''Neil'. Booleans become TRUE or FALSE, and byte arrays use the bytea hex
		/// form, so bytes 0x0A 0xFF give '\x0aff'. Guids become quoted text that PostgreSQL casts
		/// on insert. Numbers use the invariant culture, so 5.1 stays 5.1 under a decimal-comma
		/// culture. Any other type falls back to its quoted ToString text.
		/// </summary>
		private static string FormatInsertSqlLiteral(object? value)
		{
			if (value == null || value is DBNull)
			{
				return "NULL";
			}

			// DateTime values are formatted to millisecond precision behind a TIMESTAMP prefix.
			// DateTimeOffset values also carry their zzz offset, such as +02:00, behind a
			// TIMESTAMPTZ prefix. Digits below a millisecond are not written.
			return value switch
			{
				string text => "'" + text.Replace("'", "''") + "'",
				bool flag => flag ? "TRUE" : "FALSE",
				DateTime dateTime => $"TIMESTAMP '{dateTime:yyyy-MM-dd HH:mm:ss.fff}'",
				DateTimeOffset dateTimeOffset => $"TIMESTAMPTZ '{dateTimeOffset:yyyy-MM-dd HH:mm:ss.fff zzz}'",
				byte[] bytes => "'\\x" + Convert.ToHexString(bytes).ToLowerInvariant() + "'",
				Guid guid => $"'{guid}'",
				byte or sbyte or short or ushort or int or uint or long or ulong or float or double or decimal =>
					Convert.ToString(value, CultureInfo.InvariantCulture)!,
				_ => "'" + (value.ToString() ?? string.Empty).Replace("'", "''") + "'"
			};
		}

		/// <summary>
		/// Splits the ';'-separated list, trimming each entry and dropping empty ones, so ' Id;
		/// Code ;' gives Id and Code. Null or blank input gives an empty array, which turns the
		/// existence check off.
		/// </summary>
		private static string[] ParseSkipInsertIfExistsColumns(string? skipInsertIfExistsColumns)
		{
			if (string.IsNullOrWhiteSpace(skipInsertIfExistsColumns))
			{
				return Array.Empty<string>();
			}

			return skipInsertIfExistsColumns
				.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
		}

		/// <summary>
		/// Maps each requested name to the result column of the same name, compared
		/// case-insensitively, keeping the requested order; a name such as id matches a column Id.
		/// A name with no matching column throws ArgumentException, which ends
		/// GenerateInsertQueriesFromSelectQueryInSourceDatabase without a script.
		/// </summary>
		private static DataColumn[] ResolveExistenceCheckColumns(DataTable dataTable, string? skipInsertIfExistsColumns)
		{
			string[] names = ParseSkipInsertIfExistsColumns(skipInsertIfExistsColumns);
			if (names.Length == 0)
			{
				return Array.Empty<DataColumn>();
			}

			DataColumn[] result = new DataColumn[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				string name = names[i];
				DataColumn? column = dataTable.Columns.Cast<DataColumn>()
					.FirstOrDefault(c => string.Equals(c.ColumnName, name, StringComparison.OrdinalIgnoreCase));

				if (column == null)
				{
					throw new ArgumentException($"Column '{name}' was not found in the SELECT query result.", nameof(skipInsertIfExistsColumns));
				}

				result[i] = column;
			}

			return result;
		}

		/// <summary>
		/// Builds the predicate for the NOT EXISTS check, one condition per column joined with AND.
		/// A NULL value uses IS NULL, because = NULL is never true in SQL. With alias t, Code = 'A'
		/// and Parent null, and quotes on, the result is t."Code" = 'A' AND t."Parent" IS NULL.
		/// </summary>
		private string BuildInsertExistenceWhereClause(DataColumn[] checkColumns, DataRow row, string? tableAlias = null)
		{
			string prefix = string.IsNullOrEmpty(tableAlias) ? string.Empty : tableAlias + ".";

			IEnumerable<string> conditions = checkColumns.Select(c =>
			{
				string columnName = prefix + BeginQuote + c.ColumnName + EndQuote;
				object? value = row[c];
				if (value == null || value is DBNull)
				{
					return columnName + " IS NULL";
				}

				return columnName + " = " + FormatInsertSqlLiteral(value);
			});

			return string.Join(" AND ", conditions);
		}


		/// <summary>
		/// Get comment script
		/// </summary>
		/// <param name="comment"></param>
		/// <returns></returns>
		public override string GetCommentScript(string comment)
		{
			// Returns an empty string when SkipComments is set, so callers can append the result
			// unconditionally.
			StringBuilder sb = new StringBuilder();

			if (MetadataOptions.SkipComments == false)
			{
				// RAISE is PL/pgSQL, so this text is only valid between the DO $$ ... BEGIN
				// written by GetBeginPartOfUpdateScript and the END $$ written by
				// GetEndPartOfUpdateScript. Single quotes are doubled, e.g. it's becomes it''s, and
				// percent signs too, as RAISE reads a single % as a parameter placeholder.
				sb.AppendLine($"RAISE NOTICE '{comment?.Replace("'", "''").Replace("%", "%%")}';");
			}

			return sb.ToString();
		}


		/// <summary>
		/// Execute SELECT query with results 
		/// </summary>
		/// <param name="query"></param>
		/// <returns></returns>
		public override DataTable ExecuteQuery(string query)
		{
			// Runs the query text as given on a new pooled connection and loads the whole result
			// into memory. Fill creates one DataColumn per result column and one DataRow per row.
			DataTable result = new DataTable();

			using (NpgsqlConnection connection = CreateOpenedNpgsqlConnection())
			{
				using (NpgsqlCommand command = new NpgsqlCommand(query, connection))
				{
					using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(command))
					{
						adapter.Fill(result);
					}
				}
			}

			return result;
		}


		/// <summary>
		/// Get begin part of update script
		/// </summary>
		/// <returns></returns>
		public override string GetBeginPartOfUpdateScript()
		{
			// Writes the script header: a block comment naming the target database and the local
			// creation time in the current culture's general format. Then come the optional
			// isolation-level SET and the opening of the DO block that holds all generated
			// statements.
			StringBuilder sb = new StringBuilder();

			// Comment

			sb.Append(@$"/*
Run this script on:

        {DatabaseName}    -  This database will be modified

You are recommended to back up your database before running this script

Script created by BaseDiff from VELTETOR SOLUTIONS s.r.o. at {DateTime.Now.ToString("G")}

*/
");
			// SET

			if (MetadataOptions.SkipInitialSets == false)
			{
				sb.Append(@$"SET TRANSACTION ISOLATION LEVEL SERIALIZABLE;
");
			}

			// Start script with transaction

			sb.AppendLine(@$"DO $$");

			// With transactions on, the header declares two text variables and opens an outer and
			// an inner BEGIN, and the EXCEPTION handler from GetEndPartOfUpdateScript closes the
			// inner one. Both methods read SkipTransactionForUpdateScript. The option must not
			// change between the two calls, or the BEGIN and END pairs no longer match.
			if (MetadataOptions.SkipTransactionForUpdateScript == false)
			{
				sb.AppendLine(@$"DECLARE
    err_text text;
    err_state text;
BEGIN
    BEGIN");
			}
			else
			{
				sb.AppendLine(@$"BEGIN");
			}

			return sb.ToString();
		}


		/// <summary>
		/// Get part of update script after each query
		/// </summary>
		/// <returns></returns>
		public override string GetPartAfterEachQueryOfUpdateScript()
		{
			// Returns an empty string, so nothing is written between statements.
			StringBuilder sb = new StringBuilder();

			// Return result

			return sb.ToString();
		}


		/// <summary>
		/// PostgreSQL has no batch separator: the whole update script is one DO block.
		/// </summary>
		/// <returns></returns>
		public override string GetScriptGroupSeparator()
		{
			return string.Empty;
		}


		/// <summary>
		/// Get end part of update script
		/// </summary>
		/// <returns></returns>
		public override string GetEndPartOfUpdateScript()
		{
			StringBuilder sb = new StringBuilder();

			// Close script block

			if (MetadataOptions.SkipTransactionForUpdateScript == false)
			{
				// Closes the inner block with an exception handler. On any error it stores SQLERRM
				// and SQLSTATE and reports them with RAISE NOTICE, where each % takes the next
				// argument. A bare RAISE then re-raises the error, so the DO statement fails and
				// its changes are rolled back. When nothing fails, the success notice runs last.
				sb.AppendLine($@"        RAISE NOTICE 'The database update succeeded';
    EXCEPTION
        WHEN OTHERS THEN
            err_text := SQLERRM;
            err_state := SQLSTATE;

            RAISE NOTICE 'Error state: %, message: %', err_state, err_text;
            RAISE;
    END;
END $$;");
			}
			else
			{
				// Without the transaction option there is no inner block to close, so the notice
				// is followed directly by the END of the DO block.
				sb.AppendLine(@$"    RAISE NOTICE 'The database update succeeded';");
				sb.AppendLine(@$"END $$;");
			}

			// Return result

			return sb.ToString();
		}


		/// <summary>
		/// Generate CREATE script [ SIMPLE ]
		/// Merge columns and constraints into the main table creation script
		/// </summary>
		/// <param name="table"></param>
		/// <returns></returns>
		protected override string GenerateCreateScriptSimple(TableMetadata table)
		{
			// Two builders are filled. sbCreateObject holds only the sequences and the CREATE
			// TABLE statement and is what OnUpdateScriptPartCreated receives.
			// sbCreateObjectWithComment holds that text plus the constraint, index and trigger
			// scripts under comment headers and is the one returned.
			StringBuilder sbCreateObject = new StringBuilder();
			StringBuilder sbCreateObjectWithComment = new StringBuilder();
			string tableFullName = GetTableFullname(table);

			// Sequences used for PK

			foreach (ColumnMetadata column in table.Columns.Where(i => i.ColumnDefault?.Contains("nextval") == true))
			{
				// The sequence name stands between the single quotes, as in
				// nextval('orders_id_seq'::regclass) or nextval('hr."Users_Id_seq"'::regclass);
				// the schema prefix and the double quotes are left out.
				string sequenceName = column.ColumnDefault.Split('\'')[1].Split('.').Last().Trim('"');

				// Tracing nextval('hr."Users_Id_seq"'::regclass): splitting on the single quote
				// gives hr."Users_Id_seq" at index 1, the last dot-separated part is
				// "Users_Id_seq", and trimming the double quotes leaves Users_Id_seq. The sequence
				// is created before the table because the column's DEFAULT nextval(...) needs it,
				// and it goes into the column's own schema.
				sbCreateObject.AppendLine(@$"CREATE SEQUENCE{IF_NOT_EXISTS()} {BeginQuote}{column.SchemaName}{EndQuote}.{BeginQuote}{sequenceName}{EndQuote};");
			}

			// Table with columns and constraints

			sbCreateObject.AppendLine(@$"CREATE TABLE{IF_NOT_EXISTS()} {tableFullName} (");

			// Leading-comma layout: the first line inside the parentheses starts with four spaces
			// and every later column or constraint line with '  , ', so no trailing comma has to
			// be removed.
			string sql_column_comma = "    ";
			foreach (ColumnMetadata columnMetadata in table.Columns)
			{
				// Each column line holds the name, the type, an optional COLLATE, NULL or NOT
				// NULL, and an optional DEFAULT, for example "Name" character varying(50) COLLATE
				// "C" NOT NULL DEFAULT ''::character varying.
				sbCreateObject.AppendLine(@$"{sql_column_comma}{BeginQuote}{columnMetadata.ColumnName}{EndQuote} {columnMetadata.DataType} {(string.IsNullOrWhiteSpace(columnMetadata.Collation) == false ? ("COLLATE " + BeginQuote + columnMetadata.Collation + EndQuote + " ") : null)}{(columnMetadata.IsNullable ? "NULL" : CONSTRAINT_TYPE_NOT_NULL)}{(string.IsNullOrWhiteSpace(columnMetadata.ColumnDefault) == false ? " DEFAULT " + columnMetadata.ColumnDefault : null)}");
				sql_column_comma = "  , ";
			}

			foreach (ConstraintMetadata constraint in table.Constraints)
			{
				if (constraint.ConstraintType == CONSTRAINT_TYPE_PRIMARY_KEY) // Primary keys are merged here because IDENTITY columns (AUTOINCREMENT) cannot exist without being primary key. It has to be created at once as a single column primary key
				{
					sbCreateObject.AppendLine(@$"{sql_column_comma}CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote} {constraint.ConstraintType} ({constraint.GetColumnsString()})");
					sql_column_comma = "  , ";
				}
			}

			sbCreateObject.Append(@$");");

			// Add comment script with CREATE SCRIPTS for columns and constraints

			sbCreateObjectWithComment.Append(sbCreateObject.ToString());

			// Columns

			sbCreateObjectWithComment.AppendLine();

			// Constraints

			if (table.Constraints.Count > 0)
			{
				sbCreateObjectWithComment.AppendLine(@$"-- ");
				sbCreateObjectWithComment.AppendLine(@$"-- CREATE CONSTRAINTS");
				sbCreateObjectWithComment.AppendLine(@$"-- ");

				foreach (ConstraintMetadata constraint in table.Constraints)
				{
					// Each non-primary-key constraint is added afterwards as its own ALTER TABLE
					// script. If a generator returns null, AppendLine writes an empty line.
					if (constraint.ConstraintType != CONSTRAINT_TYPE_PRIMARY_KEY) // Primary keys were merged
					{
						sbCreateObjectWithComment.AppendLine(GenerateCreateScript(constraint));
					}
				}
			}

			// Indexes

			if (table.Indexes.Count > 0)
			{
				sbCreateObjectWithComment.AppendLine(@$"-- ");
				sbCreateObjectWithComment.AppendLine(@$"-- CREATE INDEXES");
				sbCreateObjectWithComment.AppendLine(@$"-- ");

				foreach (IndexMetadata index in table.Indexes)
				{
					// Indexes backing the primary key are skipped because the PRIMARY KEY
					// constraint in the table body creates its own index.
					// GenerateCreateScript(IndexMetadata) returns null for them anyway.
					if (index.IsPrimaryKey == false) // Primary keys handled by CONSTRAINTS
					{
						sbCreateObjectWithComment.AppendLine(GenerateCreateScript(index));
					}
				}
			}

			// Triggers

			if (table.Triggers.Count > 0)
			{
				sbCreateObjectWithComment.AppendLine(@$"-- ");
				sbCreateObjectWithComment.AppendLine(@$"-- CREATE TRIGGERS");
				sbCreateObjectWithComment.AppendLine(@$"-- ");

				foreach (TriggerMetadata trigger in table.Triggers)
				{
					sbCreateObjectWithComment.AppendLine(GenerateCreateScript(trigger));
				}
			}

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.CreateTable, table, sbCreateObject.ToString());

			// Return result with comment

			return sbCreateObjectWithComment.ToString();
		}


		/// <summary>
		/// Generate CREATE script
		/// Only primary key columns are merged into the main table creation script, other columns are created by separate scripts
		/// </summary>
		/// <param name="table"></param>
		/// <returns></returns>
		protected override string GenerateCreateScriptWithColumnScriptsSeparately(TableMetadata table)
		{
			// Gives the same output shape as GenerateCreateScriptSimple, but the CREATE TABLE body
			// holds only the primary key columns and the key constraint; every other column comes
			// from its own ALTER TABLE ... ADD COLUMN. The builder roles are swapped here. The
			// sequences and CREATE TABLE go into sbCreateObjectWithComment, that text is copied
			// into sbCreateObject for the event, and the remaining scripts go only into the
			// returned builder.
			StringBuilder sbCreateObject = new StringBuilder();
			StringBuilder sbCreateObjectWithComment = new StringBuilder();
			string tableFullName = GetTableFullname(table);

			// Sequences used for PK

			string? pkSequenceName = null;
			foreach (ColumnMetadata column in table.Columns.Where(i => i.ColumnDefault?.Contains("nextval") == true))
			{
				// pkSequenceName ends up holding the sequence of the last column with a nextval
				// default. The identity decision below only checks whether any such sequence was
				// found.
				pkSequenceName = column.ColumnDefault.Split('\'')[1].Split('.').Last().Trim('"');

				sbCreateObjectWithComment.AppendLine(@$"CREATE SEQUENCE{IF_NOT_EXISTS()} {BeginQuote}{column.SchemaName}{EndQuote}.{BeginQuote}{pkSequenceName}{EndQuote};");
			}

			// Table with columns and constraints

			sbCreateObjectWithComment.AppendLine(@$"CREATE TABLE{IF_NOT_EXISTS()} {tableFullName} (");

			string sql_column_comma = "    ";
			foreach (ConstraintMetadata constraint in table.Constraints)
			{
				if (constraint.ConstraintType == CONSTRAINT_TYPE_PRIMARY_KEY) // Primary keys are merged here because IDENTITY columns (AUTOINCREMENT) cannot exist without being primary key. It has to be created at once as a single column primary key
				{
					// ColumnNames is split on commas and each part is looked up by exact name in
					// table.Columns, so each part must equal a column name as stored.
					string[] columns = constraint.ColumnNames.Split(',');
					for (int i = 0; i < columns.Length; i++)
					{
						string columnName = columns[i];
						ColumnMetadata columnMetadata = table.Columns.FirstOrDefault(i => i.ColumnName == columnName);

						if (columnMetadata.IsPrimaryKey && string.IsNullOrWhiteSpace(pkSequenceName) && columnMetadata.DataType is "smallint" or "integer" or "bigint") // pkSequenceName could come from the primary key is defined on 2 or more columns
						{
							// Used only when no nextval sequence was found, and only for the
							// integer types that an identity column can have. GENERATED ALWAYS
							// rejects explicit values on INSERT unless the statement uses
							// OVERRIDING SYSTEM VALUE.
							sbCreateObjectWithComment.AppendLine(@$"{sql_column_comma}{BeginQuote}{columnMetadata.ColumnName}{EndQuote} {columnMetadata.DataType} GENERATED ALWAYS AS IDENTITY");
						}
						else
						{
							// Columns that don't qualify for an identity, such as a key whose
							// nextval sequence was found or a uuid or text key, are written
							// exactly as in the simple CREATE path.
							sbCreateObjectWithComment.AppendLine(@$"{sql_column_comma}{BeginQuote}{columnMetadata.ColumnName}{EndQuote} {columnMetadata.DataType} {(string.IsNullOrWhiteSpace(columnMetadata.Collation) == false ? ("COLLATE " + BeginQuote + columnMetadata.Collation + EndQuote + " ") : null)}{(columnMetadata.IsNullable ? "NULL" : CONSTRAINT_TYPE_NOT_NULL)}{(string.IsNullOrWhiteSpace(columnMetadata.ColumnDefault) == false ? " DEFAULT " + columnMetadata.ColumnDefault : null)}");
						}

						sql_column_comma = "  , ";
					}

					sbCreateObjectWithComment.AppendLine(@$"{sql_column_comma}CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote} {constraint.ConstraintType} ({constraint.GetColumnsString()})");
					sql_column_comma = "  , ";
				}
			}

			sbCreateObjectWithComment.Append(@$");");

			// Add comment script with CREATE SCRIPTS for columns

			sbCreateObject.Append(sbCreateObjectWithComment.ToString());

			// Columns

			sbCreateObjectWithComment.AppendLine();

			// Non-key columns come next, each through GenerateCreateScript(ColumnMetadata), which
			// also reports its own CreateColumn event. Key columns were already written in the
			// table body.
			if (table.Columns.Count > 0)
			{
				sbCreateObjectWithComment.AppendLine(@$"-- ");
				sbCreateObjectWithComment.AppendLine(@$"-- CREATE COLUMNS");
				sbCreateObjectWithComment.AppendLine(@$"-- ");

				foreach (ColumnMetadata columnMetadata in table.Columns)
				{
					if (columnMetadata.IsPrimaryKey == false)
					{
						sbCreateObjectWithComment.AppendLine(GenerateCreateScript(columnMetadata));
					}
				}
			}

			// Constraints

			if (table.Constraints.Count > 0)
			{
				sbCreateObjectWithComment.AppendLine(@$"-- ");
				sbCreateObjectWithComment.AppendLine(@$"-- CREATE CONSTRAINTS");
				sbCreateObjectWithComment.AppendLine(@$"-- ");

				foreach (ConstraintMetadata constraint in table.Constraints)
				{
					if (constraint.ConstraintType != CONSTRAINT_TYPE_PRIMARY_KEY) // Primary keys were merged
					{
						sbCreateObjectWithComment.AppendLine(GenerateCreateScript(constraint));
					}
				}
			}

			// Indexes

			if (table.Indexes.Count > 0)
			{
				sbCreateObjectWithComment.AppendLine(@$"-- ");
				sbCreateObjectWithComment.AppendLine(@$"-- CREATE INDEXES");
				sbCreateObjectWithComment.AppendLine(@$"-- ");

				foreach (IndexMetadata index in table.Indexes)
				{
					if (index.IsPrimaryKey == false) // Primary key indexes handled by IDENTITY and CONSTRAINTS
					{
						sbCreateObjectWithComment.AppendLine(GenerateCreateScript(index));
					}
				}
			}

			// Triggers

			if (table.Triggers.Count > 0)
			{
				sbCreateObjectWithComment.AppendLine(@$"-- ");
				sbCreateObjectWithComment.AppendLine(@$"-- CREATE TRIGGERS");
				sbCreateObjectWithComment.AppendLine(@$"-- ");

				foreach (TriggerMetadata trigger in table.Triggers)
				{
					sbCreateObjectWithComment.AppendLine(GenerateCreateScript(trigger));
				}
			}

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.CreateTable, table, sbCreateObject.ToString());

			// Return result with comment

			return sbCreateObjectWithComment.ToString();
		}


		/// <summary>
		/// Generate DROP script
		/// </summary>
		/// <param name="table"></param>
		/// <returns></returns>
		public override string? GenerateDropScript(TableMetadata table)
		{
			// Drops the table's parts before the table itself, in reverse order of creation:
			// triggers, non-key indexes, non-key constraints, non-key columns, then DROP TABLE ...
			// CASCADE. Each part's generator reports its own event, while the DropTable event
			// receives only the DROP TABLE statement. The headers for indexes, constraints and
			// columns appear only when at least one non-key item follows.
			StringBuilder sb = new StringBuilder();
			string tableFullName = GetTableFullname(table);

			// Triggers

			if (table.Triggers.Count > 0)
			{
				sb.AppendLine(@$"-- ");
				sb.AppendLine(@$"-- DROP TRIGGERS");
				sb.AppendLine(@$"-- ");

				foreach (TriggerMetadata trigger in table.Triggers)
				{
					sb.AppendLine(GenerateDropScript(trigger));
				}
			}

			// Indexes

			if (table.Indexes.Count > 0)
			{
				if (table.Indexes.Any(i => i.IsPrimaryKey == false))
				{
					sb.AppendLine(@$"-- ");
					sb.AppendLine(@$"-- DROP INDEXES");
					sb.AppendLine(@$"-- ");
				}

				foreach (IndexMetadata index in table.Indexes)
				{
					if (index.IsPrimaryKey == false)
					{
						sb.AppendLine(GenerateDropScript(index));
					}
				}
			}

			// Constraints

			if (table.Constraints.Count > 0)
			{
				if (table.Constraints.Any(i => i.ConstraintType != CONSTRAINT_TYPE_PRIMARY_KEY))
				{
					sb.AppendLine(@$"-- ");
					sb.AppendLine(@$"-- DROP CONSTRAINTS");
					sb.AppendLine(@$"-- ");
				}

				foreach (ConstraintMetadata constraint in table.Constraints)
				{
					if (constraint.ConstraintType != CONSTRAINT_TYPE_PRIMARY_KEY) // Primary keys will be dropped with DROP COLUMN
					{
						sb.AppendLine(GenerateDropScript(constraint));
					}
				}
			}

			// Columns

			if (table.Columns.Count > 0)
			{
				if (table.Columns.Any(i => i.IsPrimaryKey == false))
				{
					sb.AppendLine(@$"-- ");
					sb.AppendLine(@$"-- DROP COLUMNS");
					sb.AppendLine(@$"-- ");
				}

				foreach (ColumnMetadata columnMetadata in table.Columns)
				{
					if (columnMetadata.IsPrimaryKey == false) // Primary keys will be dropped with this script
					{
						sb.AppendLine(GenerateDropScript(columnMetadata));
					}
				}
			}

			// Create new script

			StringBuilder sbDropTableScript = new StringBuilder();
			// The primary key, its index and the key columns, all left out above, are removed
			// together with the table by this statement.
			sbDropTableScript.Append($"DROP TABLE{IF_EXISTS()} {tableFullName} {DROP_CASCADE};");

			// Add table drop

			sb.AppendLine(@$"-- ");
			sb.AppendLine(@$"-- DROP TABLE");
			sb.AppendLine(@$"-- ");
			sb.Append(sbDropTableScript);

			// Raise update script event
			OnUpdateScriptPartCreated(UpdateScriptType.DropTable, table, sbDropTableScript.ToString());

			return sb.ToString();
		}


		/// <summary>
		/// Generate script for rename
		/// </summary>
		/// <param name="table"></param>
		/// <param name="newTableName"></param>
		/// <returns></returns>
		public override string GenerateRenameScript(TableMetadata table, string newTableName)
		{
			// With existence checks on, the rename is guarded twice. The IF skips it when a table
			// with the new name already exists in the same schema, checked through pg_tables.
			// ALTER TABLE IF EXISTS turns a missing source table into a notice. The table keeps
			// its schema; only its name changes.
			StringBuilder sb = new StringBuilder();
			string tableFullName = GetTableFullname(table);

			sb.AppendLine($"-- ############################################################################");

			if (MetadataOptions.SkipComments == false)
			{
				sb.AppendLine();
				sb.Append(GetCommentScript($"Rename table {tableFullName} to {BeginQuote}{table.SchemaName}{EndQuote}.{BeginQuote}{newTableName}{EndQuote}"));
			}

			sb.AppendLine();

			// Main script with comment

			if (MetadataOptions.SkipObjectExistenceCheck == false)
			{
				sb.AppendLine($"IF NOT EXISTS (SELECT 1 FROM pg_tables WHERE schemaname = '{table.SchemaName}' AND tablename = '{newTableName}') THEN");
				sb.Append("  ");
			}

			sb.AppendLine($"ALTER TABLE{IF_EXISTS()} {tableFullName} RENAME TO {BeginQuote}{newTableName}{EndQuote};");

			if (MetadataOptions.SkipObjectExistenceCheck == false)
			{
				sb.AppendLine("END IF;");
			}

			sb.AppendLine();
			sb.Append($"-- ############################################################################");

			// Return result

			return sb.ToString();
		}


		/// <summary>
		/// Build SELECT query for table with joins of referenced tables
		/// </summary>
		public override string SelectQuery(TableMetadata table, int maxTopRowCount = 1000)
		{
			// The base table gets alias t0, and each foreign key constraint takes the next alias,
			// t1, t2 and so on, in constraint order. Each is joined with LEFT JOIN on tN.RefColumn
			// = t0.ColumnNames, for example t1."Id" = t0."CustomerId". The referenced columns
			// appear only in a commented-out select line, which stays empty when GetTables does
			// not find the referenced table. LIMIT caps the rows at maxTopRowCount, 1000 by
			// default.
			int alias_counter = 0;
			StringBuilder sb = new StringBuilder();
			StringBuilder joins = new StringBuilder();

			// SELECT

			sb.AppendLine($"SELECT");
			// string.Join enumerates the Select at once, so the lambda reads alias_counter while
			// it is still 0 and every column gets the t0 prefix. The referenced-column list inside
			// the loop likewise gets the current join alias.
			sb.AppendLine($"  {string.Join("\r\n  , ", table.Columns.Select((i) => $"t{alias_counter}.{BeginQuote}{i.ColumnName}{EndQuote}"))}");

			// FROM 

			joins.AppendLine($"FROM {GetTableFullname(table)} t{alias_counter}");

			alias_counter++;

			// JOIN

			foreach (ConstraintMetadata constraint in table.Constraints)
			{
				if (constraint.ConstraintType == CONSTRAINT_TYPE_FOREIGN_KEY)
				{
					string? refTableColumns = null;
					TableMetadata? refTableMetadata = GetTables(constraint.RefTableSchema).FirstOrDefault(i => i.SchemaName == constraint.RefTableSchema && i.TableName == constraint.RefTable);
					if (refTableMetadata != null)
					{
						refTableColumns = string.Join(", ", refTableMetadata.Columns.Select((i) => $"t{alias_counter}.{BeginQuote}{i.ColumnName}{EndQuote}"));
					}

					sb.AppendLine($"--  , t{alias_counter}.* -- {refTableColumns}");
					joins.AppendLine($"  LEFT JOIN {BeginQuote}{constraint.RefTableSchema}{EndQuote}.{BeginQuote}{constraint.RefTable}{EndQuote} t{alias_counter} ON t{alias_counter}.{BeginQuote}{constraint.RefColumn}{EndQuote} = t0.{BeginQuote}{constraint.ColumnNames}{EndQuote}");
					alias_counter++;
				}
			}

			// JOINS

			sb.AppendLine(joins.ToString());
			sb.AppendLine($"LIMIT {maxTopRowCount};");

			// Return result

			return sb.ToString();
		}


		/// <summary>
		/// Generate CREATE script
		/// </summary>
		/// <param name="column"></param>
		/// <returns></returns>
		public override string? GenerateCreateScript(ColumnMetadata column)
		{
			// With checks on, the result reads ALTER TABLE ... ADD COLUMN IF NOT EXISTS "Note"
			// text NULL DEFAULT ''::text;, using the same part order as a column line in CREATE
			// TABLE.
			string columnFullname = GetTableFullname(column);
			string sql = @$"ALTER TABLE {columnFullname} ADD COLUMN{IF_NOT_EXISTS()} {BeginQuote}{column.ColumnName}{EndQuote} {column.DataType} {(string.IsNullOrWhiteSpace(column.Collation) == false ? ("COLLATE " + BeginQuote + column.Collation + EndQuote + " ") : null)}{(column.IsNullable ? "NULL" : CONSTRAINT_TYPE_NOT_NULL)}{(string.IsNullOrWhiteSpace(column.ColumnDefault) == false ? " DEFAULT " + column.ColumnDefault : null)};";

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.CreateColumn, column, sql);

			// Return result

			return sql;
		}


		/// <summary>
		/// Generate ALTER script
		/// </summary>
		/// <param name="column"></param>
		/// <returns></returns>
		public override string? GenerateAlterScript(ColumnMetadata column)
		{
			// column holds the new definition. The old one is looked up in the same-named table
			// that the opposite explorer read, and a USING clause from GetUsingExpression is added
			// only when the old column exists. For an old text Age changed to integer, this gives
			// TYPE integer USING NULLIF(TRIM("Age"::text), '')::integer. Nullability and, only
			// when the new column has a default, SET DEFAULT follow as separate statements.
			StringBuilder sb = new StringBuilder();
			string columnFullname = GetTableFullname(column);

			// Main script with comment

			if (MetadataOptions.SkipObjectExistenceCheck == false)
			{
				// The guard matches schema, table and column names exactly as stored in the
				// catalog, so the names must keep their case.
				sb.AppendLine($"IF EXISTS (SELECT 1 FROM information_schema.columns WHERE table_schema = '{column.SchemaName}' AND table_name = '{column.TableName}' AND column_name = '{column.ColumnName}') THEN");
			}

			string? usingClause = null;

			// Determine USING clause based on data type mapping
			TableMetadata? oldTable = column.Explorer.OpositeMetadataExplorer.GetTables(column.SchemaName).FirstOrDefault(i => i.SchemaName == column.SchemaName && i.TableName == column.TableName);
			if (oldTable != null)
			{
				ColumnMetadata? oldColumn = oldTable.Columns.FirstOrDefault(i => i.ColumnName == column.ColumnName);
				if (oldColumn != null)
				{
					usingClause = "USING " + GetUsingExpression(column.ColumnName, oldColumn, column);
				}
			}
			
			// Change data type

			sb.AppendLine($"ALTER TABLE {columnFullname} ALTER COLUMN {BeginQuote}{column.ColumnName}{EndQuote} TYPE {column.DataType}{(string.IsNullOrWhiteSpace(column.Collation) == false ? (" COLLATE " + BeginQuote + column.Collation + EndQuote) : null)} {usingClause};");

			// Change nullability

			sb.Append($"ALTER TABLE {columnFullname} ALTER COLUMN {BeginQuote}{column.ColumnName}{EndQuote} {(column.IsNullable == true ? "DROP NOT NULL" : "SET NOT NULL")};");

			// Change default value

			if (string.IsNullOrWhiteSpace(column.ColumnDefault) == false)
			{
				string? defaultValue = column.ColumnDefault;

				sb.AppendLine();
				sb.Append($"ALTER TABLE {columnFullname} ALTER COLUMN {BeginQuote}{column.ColumnName}{EndQuote} SET DEFAULT {defaultValue};");
			}

			if (MetadataOptions.SkipObjectExistenceCheck == false)
			{
				sb.AppendLine();
				sb.Append("END IF;");
			}

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.AlterColumn, column, sb.ToString());

			// Return result with comment

			return sb.ToString();
		}


		/// <summary>
		/// Generate DROP script
		/// </summary>
		/// <param name="column"></param>
		/// <returns></returns>
		public override string? GenerateDropScript(ColumnMetadata column)
		{
			// With existence checks on, the drop is checked twice: the IF looks for the column in
			// information_schema.columns, and DROP COLUMN IF EXISTS tolerates its absence. CASCADE
			// also drops indexes, constraints and views that use the column.
			StringBuilder sb = new StringBuilder();
			string columnFullname = GetTableFullname(column);

			// Main script with comment

			if (MetadataOptions.SkipObjectExistenceCheck == false)
			{
				sb.AppendLine($"IF EXISTS (SELECT 1 FROM information_schema.columns WHERE table_schema = '{column.SchemaName}' AND table_name = '{column.TableName}' AND column_name = '{column.ColumnName}') THEN");
			}

			sb.Append($"ALTER TABLE {columnFullname} DROP COLUMN{IF_EXISTS()} {BeginQuote}{column.ColumnName}{EndQuote} {DROP_CASCADE};");

			if (MetadataOptions.SkipObjectExistenceCheck == false)
			{
				sb.AppendLine();
				sb.Append("END IF;");
			}

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.DropColumn, column, sb.ToString());

			// Return result with comment

			return sb.ToString();
		}


		/// <summary>
		/// Generate script for rename 
		/// </summary>
		/// <param name="column"></param>
		/// <param name="newColumnName"></param>
		/// <returns></returns>
		public override string GenerateRenameScript(ColumnMetadata column, string newColumnName)
		{
			// The guard requires the old column to exist and the new name to be free in the same
			// table. The IF EXISTS in ALTER TABLE refers to the table, not to the column.
			StringBuilder sb = new StringBuilder();
			string columnFullname = GetTableFullname(column);

			sb.AppendLine($"-- ############################################################################");

			if (MetadataOptions.SkipComments == false)
			{
				sb.AppendLine();
				sb.Append(GetCommentScript($"Rename column {columnFullname}.{BeginQuote}{column.ColumnName}{EndQuote} to {columnFullname}.{BeginQuote}{newColumnName}{EndQuote}"));
			}

			sb.AppendLine();

			// Main script with comment

			if (MetadataOptions.SkipObjectExistenceCheck == false)
			{
				sb.AppendLine($"IF EXISTS(SELECT 1 FROM information_schema.columns WHERE table_schema = '{column.SchemaName}' AND table_name = '{column.TableName}' AND column_name = '{column.ColumnName}') AND NOT EXISTS(SELECT 1 FROM information_schema.columns WHERE table_schema = '{column.SchemaName}' AND table_name = '{column.TableName}' AND column_name = '{newColumnName}') THEN");
				sb.Append("  ");
			}

			sb.AppendLine($"ALTER TABLE{IF_EXISTS()} {columnFullname} RENAME COLUMN {BeginQuote}{column.ColumnName}{EndQuote} TO {BeginQuote}{newColumnName}{EndQuote};");

			if (MetadataOptions.SkipObjectExistenceCheck == false)
			{
				sb.AppendLine("END IF;");
			}

			sb.AppendLine();
			sb.Append($"-- ############################################################################");

			// Return result with comment

			return sb.ToString();
		}


		/// <inheritdoc cref="IMetadataExplorer.GenerateColumnChangeDataTypeScript(ColumnMetadata, string?)"/>
		public override string? GenerateColumnChangeDataTypeScript(ColumnMetadata column, string? newDataType)
		{
			// Fill fields

			StringBuilder sb = new StringBuilder();
			// Rebuilds a column with a new type through a temporary column. In the key path, the
			// UPDATE casts each old value with ::, so a value that can't be cast, such as 'abc' to
			// integer, raises an error that ends the DO block. No OnUpdateScriptPartCreated event
			// is raised here.
			string? tableSchema = column.SchemaName;
			string? tableName = column.TableName;
			string columnName = column.ColumnName;
			// The temporary name is the column name plus a fixed suffix, so Price becomes
			// Price_TEMP_BASEDIFF. The guard below runs the change only when the column exists and
			// this name is still free; each scalar subquery returns 1 or NULL, hence the IS NOT
			// NULL and IS NULL tests.
			string tableColumnTempName = $"{columnName}_TEMP_BASEDIFF";

			string tableFullname = $"{tableSchema}.{BeginQuote}{tableName}{EndQuote}";
			string quoted_columnName = BeginQuote + columnName + EndQuote;
			string quoted_tableColumnTempName = BeginQuote + tableColumnTempName + EndQuote;
			// The key constraint name is derived as {table}_pkey, PostgreSQL's default name for a
			// primary key. The DROP CONSTRAINT IF EXISTS below keeps a differently named key from
			// making that statement fail.
			string quoted_constraintPkName = BeginQuote + tableName + "_pkey" + EndQuote;

			sb.AppendLine($"-- ############################################################################");

			if (MetadataOptions.SkipComments == false)
			{
				sb.AppendLine();
				sb.Append(GetCommentScript($"Change datatype for column {tableFullname} {column.DataType} to {newDataType}"));
			}

			sb.AppendLine();

			// Column exists

			if (MetadataOptions.SkipObjectExistenceCheck == false)
			{
				sb.AppendLine($@"IF (SELECT 1 FROM information_schema.columns
      WHERE table_schema = '{tableSchema}' AND table_name = '{tableName}' AND column_name = '{columnName}') IS NOT NULL
   AND (SELECT 1 FROM information_schema.columns
      WHERE table_schema = '{tableSchema}' AND table_name = '{tableName}' AND column_name = '{tableColumnTempName}') IS NULL
THEN");
			}

			// Change data type

			if (column.IsPrimaryKey)
			{
				// Order for a primary key column: drop the key, add the temporary column with the
				// new type, drop the old column, rename the temporary column to the old name, then
				// recreate the key on it. The values are copied into the temporary column before
				// SET NOT NULL; the number sequence fill is emitted commented out.
				sb.Append($@"
  ALTER TABLE {tableFullname} DROP CONSTRAINT IF EXISTS {quoted_constraintPkName};
  ALTER TABLE {tableFullname} ADD COLUMN {quoted_tableColumnTempName} {newDataType} NULL;


  ---- Try fill column {tableFullname}.{quoted_tableColumnTempName} with number sequence
  --UPDATE {tableFullname} t
  -- SET {quoted_tableColumnTempName} = sub.rn
  -- FROM (
  --   SELECT ctid AS _ctid, ROW_NUMBER() OVER (ORDER BY ""Id"") AS rn
  --   FROM {tableFullname}
  -- ) sub
  -- WHERE t.ctid = sub._ctid;


  ---- Copy data from column {tableFullname}.{quoted_columnName} with old datatype to temporary column {tableFullname}.{quoted_tableColumnTempName}
  UPDATE {tableFullname} SET {quoted_tableColumnTempName} = {quoted_columnName}::{newDataType};


  ALTER TABLE {tableFullname} ALTER COLUMN {quoted_tableColumnTempName} TYPE {newDataType} USING {quoted_tableColumnTempName}::{newDataType};
  ALTER TABLE {tableFullname} ALTER COLUMN {quoted_tableColumnTempName} SET NOT NULL;
  ALTER TABLE {tableFullname} DROP COLUMN {quoted_columnName};
  ALTER TABLE {tableFullname} RENAME COLUMN {quoted_tableColumnTempName} TO {quoted_columnName};
  ALTER TABLE {tableFullname} ADD CONSTRAINT {quoted_constraintPkName} PRIMARY KEY ({quoted_columnName});
");
			}
			else
			{
				// For other columns, the old column is renamed to the temporary name and a new
				// nullable column with the new type takes the old name. The copy and the drop of
				// the temporary column are written commented out. As generated, the old values
				// therefore stay in the temporary column and the new column holds NULL until those
				// lines are enabled.
				sb.Append($@"
  ALTER TABLE {tableFullname} RENAME COLUMN {quoted_columnName} TO {quoted_tableColumnTempName};

  ALTER TABLE {tableFullname} ADD COLUMN {quoted_columnName} {newDataType} NULL;


  ---- Try fill column {tableFullname}.{quoted_columnName} with number sequence
  --UPDATE {tableFullname} t
  -- SET {quoted_columnName} = sub.rn
  -- FROM (
  --   SELECT ctid AS _ctid, ROW_NUMBER() OVER (ORDER BY ""Id"") AS rn
  --   FROM {tableFullname}
  -- ) sub
  -- WHERE t.ctid = sub._ctid;


  ---- Try copy data from temporary column
  -- UPDATE {tableFullname} SET {quoted_columnName} = {quoted_tableColumnTempName}::{newDataType};


  -- ALTER TABLE {tableFullname} DROP COLUMN {quoted_tableColumnTempName};
");
			}

			if (MetadataOptions.SkipObjectExistenceCheck == false)
			{
				sb.AppendLine(@$"END IF;");
			}
			sb.AppendLine();
			sb.Append($"-- ############################################################################");

			// Return result with comment

			return sb.ToString();
		}


		/// <inheritdoc cref="IMetadataExplorer.GenerateIdentityToPrimaryKeyColumnScript(ColumnMetadata, int, int, bool)"/>
		public override string? GenerateIdentityToPrimaryKeyColumnScript(ColumnMetadata column, int seed, int increment, bool isCreateNewRowIdentityValueEnabled)
		{
			// Fill fields

			StringBuilder sb = new StringBuilder();
			// Emits two alternatives. Option 1 adds an identity only while information_schema
			// still reports is_identity = 'NO', so running the script twice does not add a second
			// one. isCreateNewRowIdentityValueEnabled picks ALWAYS, which rejects explicit INSERT
			// values unless OVERRIDING SYSTEM VALUE is given, or BY DEFAULT, which accepts them.
			// Option 2 is written fully commented out, and seed and increment appear only there.
			// No event is raised.
			string tableFullname = GetTableFullname(column);
			string quoted_columnName = BeginQuote + column.ColumnName + EndQuote;

			string? tableSchema = column.SchemaName;
			string? tableName = column.TableName;
			string? columnName = column.ColumnName;
			// {table}_{column}_seq is the name PostgreSQL gives the sequence of a serial column,
			// for example orders_id_seq for orders.id.
			string? sequenceName = $"{tableName}_{columnName}_seq";
			string seqName = $@"{BeginQuote}{tableSchema}{EndQuote}.{BeginQuote}{sequenceName}{EndQuote}";

			string generationMode =
				isCreateNewRowIdentityValueEnabled
					? "ALWAYS"
					: "BY DEFAULT";

			// Final script

			if (MetadataOptions.SkipComments == false)
			{
				sb.Append(GetCommentScript($"Generate identity to column {tableFullname}.{quoted_columnName}"));
			}

			sb.AppendLine($@"

-- ============================================================================
-- Option 1: PostgreSQL IDENTITY (recommended, PostgreSQL 10+)
-- ============================================================================

IF EXISTS (
    SELECT 1
    FROM information_schema.columns
    WHERE table_schema = '{tableSchema}'
      AND table_name = '{tableName}'
      AND column_name = '{columnName}'
      AND is_identity = 'NO'
)
THEN

    -- Uncomment if column has DEFAULT nextval(...) from serial
    -- ALTER TABLE {tableFullname}
    -- ALTER COLUMN {quoted_columnName}
    -- DROP DEFAULT;

    ALTER TABLE {tableFullname}
      ALTER COLUMN {quoted_columnName}
      ADD GENERATED {generationMode} AS IDENTITY;

END IF;


-- ============================================================================
-- Option 2: Legacy SEQUENCE approach
-- ============================================================================

IF EXISTS (
    SELECT 1
    FROM information_schema.columns
    WHERE table_schema = '{tableSchema}'
      AND table_name = '{tableName}'
      AND column_name = '{columnName}'
)
THEN

    -- CREATE SEQUENCE {seqName}
    --     START WITH {seed}
    --     INCREMENT BY {increment};

    -- ALTER TABLE {tableFullname}
    -- ALTER COLUMN {quoted_columnName}
    -- SET DEFAULT nextval('{tableSchema}.{sequenceName}');

    -- ALTER SEQUENCE {seqName}
    -- OWNED BY {tableFullname}.{quoted_columnName};

END IF;
");
			// Return result with comment

			return sb.ToString();
		}


		/// <summary>
		/// Generate script for copy
		/// </summary>
		/// <param name="sourceColumn">Source column from old database to copy from</param>
		/// <param name="sourceIntegrityColumn">Table column used in a join in the sourceTable</param>
		/// <param name="destinationTable">Destination table in new database to copy <paramref name="destinationColumnName"/> value</param>
		/// <param name="destinationColumnName">Destination column from new database to copy to</param>
		/// <param name="destinationIntegrityColumn">Table column used in a join in the destinationTable</param>
		/// <returns></returns>
		public override string GenerateCopyScript(ColumnMetadata sourceColumn, ColumnMetadata sourceIntegrityColumn, TableMetadata destinationTable, string destinationColumnName, ColumnMetadata destinationIntegrityColumn)
		{
			// Fill fields

			ColumnMetadata destinationColumnMetadata = new ColumnMetadata(sourceColumn.Explorer, sourceColumn.SchemaName, sourceColumn.TableName, sourceColumn.ColumnName, sourceColumn.DataType, sourceColumn.IsNullable, sourceColumn.ColumnDefault, sourceColumn.Collation, sourceColumn.OrdinalPosition, sourceColumn.IsPrimaryKey, sourceColumn.IsForeignKey);
			// The destination column copies the source column's definition (type, nullability,
			// default, collation and key flags) with only the table and column names replaced, so
			// it keeps the source's schema name and explorer.
			destinationColumnMetadata.TableName = destinationTable.TableName;
			destinationColumnMetadata.ColumnName = destinationColumnName;

			StringBuilder sb = new StringBuilder();
			string sourceTableFullname = GetTableFullname(sourceColumn);
			string destinationTableFullname = GetTableFullname(destinationColumnMetadata);
			string sourceIntegrityTableFullname = GetTableFullname(sourceIntegrityColumn);
			string destinationIntegrityTableFullname = GetTableFullname(destinationIntegrityColumn);

			sb.AppendLine($"-- ############################################################################");

			// Comment

			if (MetadataOptions.SkipComments == false)
			{
				sb.AppendLine();
				sb.AppendLine(GetCommentScript($"Copy column from {sourceTableFullname}.{BeginQuote}{sourceColumn.ColumnName}{EndQuote} to {destinationTableFullname}.{BeginQuote}{destinationColumnMetadata.ColumnName}{EndQuote} joined on {sourceIntegrityTableFullname}.{BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote}={destinationIntegrityTableFullname}.{BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote}"));
			}

			// Create [destination] column

			sb.AppendLine(GenerateCreateScript(destinationColumnMetadata));

			// The guard only checks that the source column exists. Inside, the UPDATE copies
			// values into destination rows whose integrity column matches a source row. The INSERT
			// adds source rows with no match, filling just the integrity column and the copied
			// column. ON CONFLICT on the destination integrity column needs a unique index or
			// constraint there, or PostgreSQL rejects the INSERT.
			if (MetadataOptions.SkipObjectExistenceCheck == false)
			{
				sb.AppendLine();
				sb.AppendLine($"IF EXISTS (SELECT 1 FROM information_schema.columns WHERE table_schema = '{sourceColumn.SchemaName}' AND table_name = '{sourceColumn.TableName}' AND column_name = '{sourceColumn.ColumnName}') THEN");
				sb.Append("  ");
			}

			// UPDATE

			sb.Append(@$"UPDATE {destinationTableFullname} AS a SET {BeginQuote}{destinationColumnName}{EndQuote} = b.{BeginQuote}{sourceColumn.ColumnName}{EndQuote}
    FROM {sourceTableFullname} AS b
    WHERE a.{BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote} = b.{BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote};
");
			// INSERT INTO

			sb.Append(@$"INSERT INTO {destinationTableFullname} ({BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote}, {BeginQuote}{destinationColumnName}{EndQuote})
    SELECT b.{BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote}, b.{BeginQuote}{sourceColumn.ColumnName}{EndQuote}
      FROM {sourceTableFullname} AS b
      WHERE NOT EXISTS (SELECT 1 FROM {destinationTableFullname} AS a WHERE a.{BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote} = b.{BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote})
    ON CONFLICT ({BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote}) DO NOTHING;
");

			// Close if

			if (MetadataOptions.SkipObjectExistenceCheck == false)
			{
				sb.AppendLine("END IF;");
			}

			// Return result

			sb.AppendLine();
			sb.Append($"-- ############################################################################");

			return sb.ToString();
		}


		/// <summary>
		/// Generate CREATE script
		/// </summary>
		/// <param name="constraint"></param>
		/// <returns></returns>
		public override string? GenerateCreateScript(ConstraintMetadata constraint)
		{
			// The existence guard looks up the constraint name in pg_constraint across all tables
			// and schemas, so a same-named constraint anywhere skips the creation. Foreign keys
			// reference a single RefColumn, schema-qualified unless SkipSchemaName is set. Any
			// kind without its own branch, such as UNIQUE, is written as ADD CONSTRAINT name TYPE
			// (columns).
			StringBuilder sb = new StringBuilder();
			string constraintFullname = GetTableFullname(constraint);

			if (MetadataOptions.SkipObjectExistenceCheck == false)
			{
				sb.AppendLine($"IF NOT EXISTS (SELECT 1 FROM pg_constraint WHERE conname = '{constraint.ConstraintName}') THEN");
			}

			if (constraint.ConstraintType == CONSTRAINT_TYPE_FOREIGN_KEY)
			{
				string? schema = !MetadataOptions.SkipSchemaName ? (BeginQuote + constraint.RefTableSchema + EndQuote + ".") : null;
				sb.Append(@$"ALTER TABLE {constraintFullname} ADD CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote} {constraint.ConstraintType} ({constraint.GetColumnsString()}) REFERENCES {schema}{BeginQuote}{constraint.RefTable}{EndQuote}({BeginQuote}{constraint.RefColumn}{EndQuote});");
			}
			else if (constraint.ConstraintType == CONSTRAINT_TYPE_CHECK)
			{
				sb.Append(@$"ALTER TABLE {constraintFullname} ADD CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote} {constraint.ConstraintType} ({constraint.CheckCondition});");
			}
			else if (constraint.ConstraintType == CONSTRAINT_TYPE_NOT_NULL)
			{
				// A NOT NULL constraint is recreated as a named CHECK (columns IS NOT NULL), which
				// has the same effect on the column.
				sb.Append(@$"ALTER TABLE {constraintFullname} ADD CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote} {CONSTRAINT_TYPE_CHECK} ({constraint.GetColumnsString()} IS NOT NULL);");
			}
			else if (constraint.ConstraintType == CONSTRAINT_TYPE_PRIMARY_KEY)
			{
				// Primary keys are written inside CREATE TABLE by the table generators, so null is
				// returned here before any event is raised, and the IF line already appended is
				// discarded with the builder.
				return null;
			}
			else
			{
				sb.Append(@$"ALTER TABLE {constraintFullname} ADD CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote} {constraint.ConstraintType} ({constraint.GetColumnsString()});");
			}

			if (MetadataOptions.SkipObjectExistenceCheck == false)
			{
				sb.AppendLine();
				sb.Append("END IF;");
			}

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.CreateConstraint, constraint, sb.ToString());

			// Return result

			return sb.ToString();
		}


		/// <summary>
		/// Generate DROP script
		/// </summary>
		/// <param name="constraint"></param>
		/// <returns></returns>
		public override string? GenerateDropScript(ConstraintMetadata constraint)
		{
			StringBuilder sb = new StringBuilder();
			string constraintFullname = GetTableFullname(constraint);

			if (constraint.ConstraintType == CONSTRAINT_TYPE_NOT_NULL || constraint.ConstraintType == CONSTRAINT_TYPE_PRIMARY_KEY) // NOT NULL and PRIMARY KEY cannot be dropped by ALTER TABLE ... DROP CONSTRAINT (always returns ERROR: cannot drop constraint \"users_customer_origin\" on table \"users\" because table \"users\" requires it HINT: You can drop table \"users\" instead.)
			{
				return null;
			}

			if (MetadataOptions.SkipObjectExistenceCheck == false)
			{
				// The guard only checks that the table exists. DROP CONSTRAINT IF EXISTS covers a
				// constraint that is already gone, and CASCADE also drops dependent foreign keys,
				// such as those that reference a UNIQUE constraint being dropped.
				sb.AppendLine($"IF EXISTS (SELECT 1 FROM information_schema.tables WHERE table_schema = '{constraint.SchemaName}' AND table_name = '{constraint.TableName}') THEN");
			}

			sb.Append($"ALTER TABLE {constraintFullname} DROP CONSTRAINT{IF_EXISTS()} {BeginQuote}{constraint.ConstraintName}{EndQuote} CASCADE;");

			if (MetadataOptions.SkipObjectExistenceCheck == false)
			{
				sb.AppendLine();
				sb.Append("END IF;");
			}

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.DropConstraint, constraint, sb.ToString());

			// Return result with comment

			return sb.ToString();
		}


		/// <summary>
		/// Generate script for rename
		/// </summary>
		/// <param name="constraint"></param>
		/// <param name="newConstraintName"></param>
		/// <returns></returns>
		public override string GenerateRenameScript(ConstraintMetadata constraint, string newConstraintName)
		{
			StringBuilder sb = new StringBuilder();
			string constraintFullname = GetTableFullname(constraint);

			sb.AppendLine($"-- ############################################################################");

			if (MetadataOptions.SkipComments == false)
			{
				sb.AppendLine();
				sb.Append(GetCommentScript($"Rename constraint {constraintFullname}.{BeginQuote}{constraint.ConstraintName}{EndQuote} to {constraintFullname}.{BeginQuote}{newConstraintName}{EndQuote}"));
			}

			sb.AppendLine();

			// Main script with comment

			if (MetadataOptions.SkipObjectExistenceCheck == false)
			{
				// Casting the full table name to regclass resolves it to the table's oid, so both
				// name checks apply to that table only. The rename runs when the old name exists
				// on it and the new one does not.
				sb.AppendLine($"IF EXISTS(SELECT 1 FROM pg_constraint WHERE conname = '{constraint.ConstraintName}' AND conrelid = '{constraintFullname}'::regclass) AND NOT EXISTS(SELECT 1 FROM pg_constraint WHERE conname = '{newConstraintName}' AND conrelid = '{constraintFullname}'::regclass) THEN");
				sb.Append("  ");
			}

			sb.AppendLine($"ALTER TABLE {constraintFullname} RENAME CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote} TO {BeginQuote}{newConstraintName}{EndQuote};");

			if (MetadataOptions.SkipObjectExistenceCheck == false)
			{
				sb.AppendLine("END IF;");
			}

			sb.AppendLine();
			sb.Append("-- ############################################################################");

			// Return result with comment

			return sb.ToString();
		}


		/// <summary>
		/// Generate CREATE script
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public override string? GenerateCreateScript(IndexMetadata index)
		{
			// Key indexes come from the PRIMARY KEY constraint in CREATE TABLE, so null is
			// returned for them without an event.
			if (index.IsPrimaryKey == true)
			{
				return null;
			}

			string indexFullname = GetTableFullname(index);
			// The index name is not schema-qualified because PostgreSQL always creates an index in
			// its table's schema. The result reads CREATE UNIQUE INDEX IF NOT EXISTS "ix_code" ON
			// followed by the table and its columns.
			string sql = $"CREATE{CONSTRAINT_TYPE_UNIQUE(index)} INDEX{IF_NOT_EXISTS()} {BeginQuote}{index.IndexName}{EndQuote} ON {indexFullname}({index.GetColumnsString()});";

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.CreateIndex, index, sql);

			// Return result

			return sql;
		}


		/// <summary>
		/// Generate DROP script
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public override string? GenerateDropScript(IndexMetadata index)
		{
			if (index.IsPrimaryKey == true)
			{
				return null;
			}

			// DROP INDEX finds the index by name alone, so the schema prefix is needed unless the
			// index's schema is on the search path. SkipSchemaName leaves the prefix out.
			string sql = $"DROP INDEX{IF_EXISTS()} {(MetadataOptions.SkipSchemaName ? null : BeginQuote + index.SchemaName + EndQuote + ".")}{BeginQuote}{index.IndexName}{EndQuote};";

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.DropIndex, index, sql);

			// Return result

			return sql;
		}


		/// <summary>
		/// Generate CREATE script
		/// </summary>
		/// <param name="trigger"></param>
		/// <returns></returns>
		public override string? GenerateCreateScript(TriggerMetadata trigger)
		{
			// The result is the function text followed by a line such as CREATE OR REPLACE TRIGGER
			// "trg" BEFORE INSERT OR UPDATE ON the table FOR EACH ROW EXECUTE FUNCTION "s"."fn"().
			// Timing and event list come from the tgtype bits read in GetAllTriggers.
			string triggerFullname = GetTableFullname(trigger);

			// The trigger function's CREATE OR REPLACE FUNCTION text is emitted first because the
			// trigger refers to it. pg_get_functiondef output has no trailing semicolon, so one is
			// added. The function is taken from the trigger's schema. CREATE OR REPLACE TRIGGER
			// needs PostgreSQL 14 or later.
			string sql = @$"{trigger.FunctionDefinition};
CREATE OR REPLACE TRIGGER {BeginQuote}{trigger.TriggerName}{EndQuote} {trigger.Timing} {GetTriggerEventList(trigger)} ON {triggerFullname} FOR EACH ROW EXECUTE FUNCTION {(MetadataOptions.SkipSchemaName ? null : BeginQuote + trigger.SchemaName + EndQuote + ".")}{BeginQuote}{trigger.FunctionName}{EndQuote}();
";

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.CreateTrigger, trigger, sql);

			// Return result

			return sql;
		}


		/// <summary>
		/// Generate DROP script
		/// </summary>
		/// <param name="trigger"></param>
		/// <returns></returns>
		public override string? GenerateDropScript(TriggerMetadata trigger)
		{
			string triggerFullname = GetTableFullname(trigger);

			// Trigger names are unique only per table, so DROP TRIGGER names the table with ON.
			string sql = $"DROP TRIGGER{IF_EXISTS()} {BeginQuote}{trigger.TriggerName}{EndQuote} ON {triggerFullname};";

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.DropTrigger, trigger, sql);

			// Return result

			return sql;
		}


		/// <summary>
		/// Generate CREATE script
		/// </summary>
		/// <param name="function"></param>
		/// <returns></returns>
		public override string? GenerateCreateScript(FunctionMetadata function)
		{
			// Definition holds the CREATE OR REPLACE FUNCTION text from pg_get_functiondef, which
			// has no trailing semicolon, so one is added.
			string sql = function.Definition + ";";

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.CreateFunction, function, sql);

			// Return result

			return sql;
		}


		/// <summary>
		/// Generate DROP script
		/// </summary>
		/// <param name="function"></param>
		/// <returns></returns>
		public override string? GenerateDropScript(FunctionMetadata function)
		{
			string functionFullname = GetTableFullname(function);
			// Overloaded functions share a name, so the argument type list is needed to pick one.
			// For example "a integer, b text" becomes DROP FUNCTION ...(a integer, b text).
			string sql = $"DROP FUNCTION{IF_EXISTS()} {functionFullname}({BuildPgDropSignature(function.ArgumentTypes)});";

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.DropFunction, function, sql);

			// Return result

			return sql;
		}


		/// <summary>
		/// Build query calling the function
		/// </summary>
		/// <param name="function"></param>
		/// <returns></returns>
		public override string SelectQuery(FunctionMetadata function)
		{
			// CALL processname;

			// CALL processname ( ` [ argument ] [, ...] ` );

			string? functionFullname = null;

			// ArgumentTypes is inserted as it is, so the result is a call template that lists
			// names and types, for example SELECT name(a integer, b text);. The arguments must be
			// replaced by values before it runs. Aggregates ('a'), window functions ('w') and any
			// other kind throw NotSupportedException carrying the kind letter.
			switch (function.FunctionType)
			{
				case "f":
					functionFullname = $"SELECT {GetTableFullname(function)}({function.ArgumentTypes});\r\n";
					break;
				case "p":
					functionFullname = $"CALL {GetTableFullname(function)}({function.ArgumentTypes});\r\n";
					break;
				case "a":
				case "w":
				default:
					throw new NotSupportedException(function.FunctionType);
			}

			return functionFullname;
		}


		/// <summary>
		/// Generate CREATE script
		/// </summary>
		/// <param name="storedProcedure"></param>
		/// <returns></returns>
		public override string? GenerateCreateScript(StoredProcedureMetadata storedProcedure)
		{
			// As for functions, the result is the pg_get_functiondef text of the procedure plus a
			// closing semicolon.
			string sql = storedProcedure.Definition + ";";

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.CreateStoredProcedure, storedProcedure, sql);

			// Return result

			return sql;
		}


		/// <summary>
		/// Generate DROP script
		/// </summary>
		/// <param name="storedProcedure"></param>
		/// <returns></returns>
		public override string? GenerateDropScript(StoredProcedureMetadata storedProcedure)
		{
			string procedureFullname = GetTableFullname(storedProcedure);
			// Uses the identity argument list just as DROP FUNCTION does, because procedures can
			// also be overloaded by argument types.
			string sql = $"DROP PROCEDURE{IF_EXISTS()} {procedureFullname}({BuildPgDropSignature(storedProcedure.ArgumentTypes)});";

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.DropStoredProcedure, storedProcedure, sql);

			// Return result

			return sql;
		}


		/// <summary>
		/// Build query calling the stored procedure
		/// </summary>
		/// <param name="storedProcedure"></param>
		/// <returns></returns>
		public override string SelectQuery(StoredProcedureMetadata storedProcedure)
		{
			// CALL processname;

			// CALL processname ( ` [ argument ] [, ...] ` );

			string? storedProcedureFullname = $"CALL {GetTableFullname(storedProcedure)} {storedProcedure.ArgumentTypes};\r\n";

			return storedProcedureFullname;
		}


		/// <summary>
		/// Generate CREATE script
		/// </summary>
		/// <param name="view"></param>
		/// <returns></returns>
		public override string? GenerateCreateScript(ViewMetadata view)
		{
			string viewFullName = GetTableFullname(view);
			// CREATE OR REPLACE VIEW keeps the view's grants and dependents. PostgreSQL accepts it
			// only when the new column list keeps the old columns' names and types in the same
			// order, adding new columns only at the end.
			string sql = "CREATE OR REPLACE VIEW " + viewFullName + " AS\r\n  " + view.Definition;

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.CreateView, view, sql);

			// Return result

			return sql;
		}


		/// <summary>
		/// Generate DROP script
		/// </summary>
		/// <param name="view"></param>
		/// <returns></returns>
		public override string? GenerateDropScript(ViewMetadata view)
		{
			string viewFullName = GetTableFullname(view);
			// No CASCADE is written, so PostgreSQL refuses the drop while other views depend on
			// this one.
			string sql = $"DROP VIEW{IF_EXISTS()} {viewFullName};";

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.DropView, view, sql);

			// Return result

			return sql;
		}


		/// <summary>
		/// Generate sql queries with INSERT INTO from selectQueries
		/// </summary>
		/// <param name="selectQueries">Select queries with format column name AS value</param>
		/// <param name="skipInsertIfExistsColumns">If provided, it's a string separated by ';' of result column names. A row is inserted only if none of the row with this columns exists</param>
		/// <returns></returns>
		public override string? GenerateInsertQueriesFromSelectQueryInSourceDatabase(string? selectQueries, string? skipInsertIfExistsColumns = null)
		{
			// Returns null for a blank input. Otherwise the text is split into single statements.
			// Each statement whose target table name can be extracted is run against this
			// explorer's own database, and each returned row becomes one INSERT into that table.
			// Statements without a recognisable table name, or with an empty result, add nothing
			// between the marker lines.
			if (string.IsNullOrWhiteSpace(selectQueries) == true)
			{
				return null;
			}

			StringBuilder sb = new StringBuilder();

			sb.AppendLine($"-- ############################################################################");

			if (MetadataOptions.SkipComments == false)
			{
				sb.AppendLine();
				// The source queries become the text of a RAISE NOTICE, in which GetCommentScript
				// doubles the quotes and percent signs.
				sb.Append(GetCommentScript($"Import data for queries\r\n{selectQueries}\r\n"));
			}

			List<string> queries = BaseMetadataExplorer.SplitSql(selectQueries);
			foreach (string query in queries)
			{
				// Try find destination table from query
				string? tableName = BaseMetadataExplorer.TryExtractTableNameFromSelectQuery(query, BeginQuote, EndQuote);

				if (string.IsNullOrWhiteSpace(tableName) == false)
				{
					// Execute query returns values to be converted

					DataTable dt = this.ExecuteQuery(query);

					if (dt.Columns.Count > 0 && dt.Rows.Count > 0)
					{
						List<string> columns = dt.Columns.Cast<DataColumn>()
						.Select(c => BeginQuote + c.ColumnName + EndQuote)
						.ToList();
						string columnsList = string.Join(", ", columns);

						// The check columns are resolved once per result set, before any row is
						// written. An unknown name throws and ends the whole generation.
						DataColumn[] existenceCheckColumns = ResolveExistenceCheckColumns(dt, skipInsertIfExistsColumns);

						sb.AppendLine();
						sb.AppendLine($"-- {tableName}");

						// Add INSERT INTO ... VALUES

						foreach (DataRow row in dt.Rows)
						{
							// Add row to insert into values

							List<string> values = dt.Columns.Cast<DataColumn>()
								.Select(c => FormatInsertSqlLiteral(row[c]))
								.ToList();
							string valuesList = string.Join(", ", values);

							// With check columns, each row becomes INSERT ... SELECT values WHERE
							// NOT EXISTS (SELECT 1 FROM table t WHERE t."Code" = 'A'), so it is
							// skipped when a row with the same check values is already present.
							// Without check columns it is a plain INSERT ... VALUES.
							if (existenceCheckColumns.Length > 0)
							{
								string existsWhere = BuildInsertExistenceWhereClause(existenceCheckColumns, row, "t");
								sb.AppendLine($"INSERT INTO {tableName} ({columnsList})");
								sb.AppendLine($"SELECT {valuesList}");
								sb.AppendLine($"WHERE NOT EXISTS (SELECT 1 FROM {tableName} t WHERE {existsWhere});");
							}
							else
							{
								sb.AppendLine($"INSERT INTO {tableName} ({columnsList}) VALUES ({valuesList});");
							}
						}
					}
				}
			}

			sb.AppendLine();
			sb.Append($"-- ############################################################################");

			return sb.Length > 0 ? sb.ToString().TrimEnd() : null;
		}

	}
}
