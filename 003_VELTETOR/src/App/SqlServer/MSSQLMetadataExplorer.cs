/*
 * Reads a SQL Server database's catalog into metadata objects and turns those objects back into
 * T-SQL scripts. Each catalog reader opens its own connection through GetConnection, runs one
 * query and returns a read-only list of metadata objects that point back to this explorer. When
 * the MetadataOptions flags say so, the readers leave out the guest schema and the fixed role
 * schemas. The script generators build create, drop, alter, rename, copy and migration text, often
 * guarded by an existence check and ended by a GO separator. Most of them hand each finished part
 * to OnUpdateScriptPartCreated. Update scripts are framed by the begin, per-query and end parts,
 * and row data is exported as insert statements built from typed literals.
 */
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using static VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base.BaseMetadataExplorer;

namespace App.SqlServer;

/// <summary>
/// SQL Server flavour of the base explorer. Every member reads MetadataOptions at call time, so
/// quoting, comments, GO separators, existence checks and schema qualification follow the options
/// in force when each script is produced.
/// </summary>
internal class MssqlMetadataExplorer : BaseMetadataExplorer, IMetadataExplorer
{
    #region Contants

    /// <summary>
    /// Compared with == against CONSTRAINT_TYPE values from information_schema.table_constraints,
    /// so the spelling and casing must match the catalog text exactly.
    /// </summary>
    private const string constTableConstraint_Type_PrimaryKey = "PRIMARY KEY";
    private const string constTableConstraint_Type_ForeignKey = "FOREIGN KEY";
    private const string constTableConstraint_Type_Check = "CHECK";
    /// <summary>
    /// Client tools such as sqlcmd and SSMS treat GO as a batch separator; the server does not. It
    /// is appended after each statement only when Skip_MSSQL_GoBatchSeparator is off, and the
    /// identity migration splits generated text on it to remove it again.
    /// </summary>
    private const string constBatchSeparator_GO = "GO";

    #endregion

    #region Constructors

    public MssqlMetadataExplorer(string connectionString, IMetadataOptions metadataOptions)
        : base(connectionString, metadataOptions)
    {
    }

    /// <summary>
    /// Takes connection details instead of a ready connection string; GetConnectionString below
    /// shows how such details are turned into a SqlClient string.
    /// </summary>
    public MssqlMetadataExplorer(IDatabaseConnection databaseConnection, IMetadataOptions metadataOptions)
        : base(databaseConnection, metadataOptions)
    {
    }

    #endregion

    #region Base Methods

    protected override string GetDatabaseName()
    {
        // The database name is whatever Initial Catalog the connection string names, parsed by
        // SqlConnectionStringBuilder rather than read from the server.
        return new SqlConnectionStringBuilder(ConnectionString).InitialCatalog;
    }

    protected override string GetConnectionString(IDatabaseConnection databaseConnection)
    {
        // The two supported branches build identical strings except for credentials: Windows
        // authentication sets IntegratedSecurity, and SQL Server authentication sets UserID and
        // Password.
        switch (databaseConnection.Authentication)
        {
            case AuthenticationType.WindowsAuthetication:
                return new SqlConnectionStringBuilder()
                {
                    DataSource = databaseConnection.ServerName,
                    InitialCatalog = databaseConnection.DatabaseName,
                    IntegratedSecurity = true,
                    ConnectTimeout = (int)Math.Round(DEFAULT_CONNECTION_TIMEOUT.TotalSeconds, 0),
                    PersistSecurityInfo = true,
                    Encrypt = false,
                }.ConnectionString;

            case AuthenticationType.MicrosoftSqlServer:
                return new SqlConnectionStringBuilder()
                {
                    DataSource = databaseConnection.ServerName,
                    InitialCatalog = databaseConnection.DatabaseName,
                    UserID = databaseConnection.Login,
                    Password = databaseConnection.Password,
                    ConnectTimeout = (int)Math.Round(DEFAULT_CONNECTION_TIMEOUT.TotalSeconds, 0),
                    PersistSecurityInfo = true,
                    Encrypt = false,
                }.ConnectionString;
            default:
                // Any other AuthenticationType value throws NotSupportedException, with the enum
                // member name as the message.
                throw new NotSupportedException(databaseConnection.Authentication.ToString());
        }
    }

    /// <summary>
    /// Returns an already opened connection that the caller owns and must dispose; every reader
    /// below wraps it in using, so each catalog query gets its own connection from the SqlClient
    /// pool. Open throws if the server cannot be reached or login fails.
    /// </summary>
    private SqlConnection GetConnection()
    {
        var conn = new SqlConnection(ConnectionString);
        conn.Open();
        return conn;
    }

    protected override IEnumerable<SchemaMetadata> GetAllSchemas()
    {
        // Filled row by row and returned wrapped, so the caller receives one SchemaMetadata per
        // returned schema name in reader order.
        List<SchemaMetadata> list = new List<SchemaMetadata>();

        // Each filter fragment stays null when its option is off, and a null interpolated into the
        // SQL text adds nothing to the statement.
        string ignoreGuestSchemaWhereClause = null;
        if (MetadataOptions.IgnoreSchema_MSSQL_Guest)
        {
            // Drops the built-in guest schema by name.
            ignoreGuestSchemaWhereClause = "  AND	(SCHEMA_NAME!='guest')";
        }
        string ignoreSysSchemaWhereClause = null;
        if (MetadataOptions.IgnoreSchema_MSSQL_Systems)
        {
            // The excluded names are the fixed database role schemas plus information_schema. The
            // same list is repeated in every reader below, so a change here must be copied to each
            // of them.
            ignoreSysSchemaWhereClause = "  AND (SCHEMA_NAME not in ('db_accessadmin','db_backupoperator','db_datareader','db_datawriter','db_ddladmin','db_denydatareader','db_denydatawriter','db_owner','db_securityadmin','information_schema'))";
        }

        // The connection, command and reader are disposed in reverse order when the block ends,
        // including when ExecuteReader or Read throws.
        using (SqlConnection conn = GetConnection())
        using (SqlCommand cmd = new SqlCommand(
        $@"
        select
	         SCHEMA_NAME
        from
	         information_schema.schemata
        where
{ignoreGuestSchemaWhereClause}
{ignoreSysSchemaWhereClause}
        ", conn))
        using (SqlDataReader reader = cmd.ExecuteReader())
        {
            while (reader.Read())
            {
                var name = reader.GetString(0);
                // Each schema object gets a reference to this explorer, so later script generation
                // for it goes back through the same options and quoting.
                list.Add(new SchemaMetadata(this, name));
            }
        }
        // AsReadOnly wraps the list without copying it; callers cannot add or remove items through
        // the returned collection.
        return list.AsReadOnly();
    }

    protected override IEnumerable<TableMetadata> GetAllTables()
    {
        List<TableMetadata> list = new List<TableMetadata>();

        // Same filter scheme as for schemas, but the column is aliased t.table_schema because the
        // query reads information_schema.tables under the alias t.
        string ignoreGuestSchemaWhereClause = null;
        if (MetadataOptions.IgnoreSchema_MSSQL_Guest)
        {
            ignoreGuestSchemaWhereClause = "  and	(t.table_schema!='guest')";
        }
        string ignoreSysSchemaWhereClause = null;
        if (MetadataOptions.IgnoreSchema_MSSQL_Systems)
        {
            ignoreSysSchemaWhereClause = "  and t.TABLE_SCHEMA not in ('db_accessadmin','db_backupoperator','db_datareader','db_datawriter','db_ddladmin','db_denydatareader','db_denydatawriter','db_owner','db_securityadmin','information_schema')";
        }

        // Returns only base tables of the current catalog (db_name()), so views are excluded. Rows
        // are ordered by table name alone, so equally named tables in different schemas sit next
        // to each other. With nolock, the catalog is read without shared locks.
        using (SqlConnection conn = GetConnection())
        using (SqlCommand cmd = new SqlCommand(
        $@"
        select
               	t.table_schema
               	, t.table_name
        from 
	        information_schema.tables as t with (nolock)
        where	
	        t.table_catalog=db_name()
	        and	t.table_type='BASE TABLE'
{ignoreGuestSchemaWhereClause}
{ignoreSysSchemaWhereClause}
        order by 
	        t.table_name
        ", conn))
        using (SqlDataReader reader = cmd.ExecuteReader())
        {
            while (reader.Read())
            {
                string schemaName = reader.GetString(0);
                string tableName = reader.GetString(1);
                // One TableMetadata per row: column 0 is the schema and column 1 the table,
                // matching the select list.
                list.Add(new TableMetadata(this, schemaName, tableName));
            }
        }
        return list.AsReadOnly();
    }

    protected override IEnumerable<ColumnMetadata> GetAllColumns()
    {
        List<ColumnMetadata> list = new List<ColumnMetadata>();

        // The filter fragments refer to the alias cols of information_schema.columns used in the
        // query below.
        string ignoreGuestSchemaWhereClause = null;
        if (MetadataOptions.IgnoreSchema_MSSQL_Guest)
        {
            ignoreGuestSchemaWhereClause = "	and	(cols.table_schema!='guest')";
        }
        string ignoreSysSchemaWhereClause = null;
        if (MetadataOptions.IgnoreSchema_MSSQL_Systems)
        {
            ignoreSysSchemaWhereClause = "	and cols.TABLE_SCHEMA not in ('db_accessadmin','db_backupoperator','db_datareader','db_datawriter','db_ddladmin','db_denydatareader','db_denydatawriter','db_owner','db_securityadmin','information_schema')";
        }

        // The query builds a display type in SQL. nvarchar, varchar, char and nchar get their
        // length, with -1 shown as max, so nvarchar of -1 becomes nvarchar(max) and varchar of 50
        // becomes varchar(50). Decimal gets precision and scale, so 18 and 2 become decimal(18,
        // 2). BYTE_SIZE gives fixed sizes per type, such as int 4, bigint 8 and uniqueidentifier
        // 16. Rows are sorted by table name and ordinal position.
        using (SqlConnection conn = GetConnection())
        using (SqlCommand cmd = new SqlCommand(
        $@"

        select
	          cols.TABLE_SCHEMA
	        , cols.TABLE_NAME
	        , cols.COLUMN_NAME
	        , cols.ORDINAL_POSITION

	        , case when cols.DATA_TYPE in ('nvarchar','varchar','char','nchar') then cols.DATA_TYPE + '(' +  replace(cast(cols.CHARACTER_MAXIMUM_LENGTH as VARCHAR), '-1', 'max') + ')'
			        when cols.DATA_TYPE in ('time','date','datetime','datetime2','datetimoffset') then cols.DATA_TYPE + '(' +  cast(cols.DATETIME_PRECISION as VARCHAR) + ')'
			        when cols.DATA_TYPE in ('float') then cols.DATA_TYPE + '(' +  cast(cols.CHARACTER_MAXIMUM_LENGTH as VARCHAR) + ')'
			        when cols.DATA_TYPE in ('decimal') then cols.DATA_TYPE + '(' +  cast(cols.NUMERIC_PRECISION as varchar) + ', ' + cast(cols.NUMERIC_SCALE as varchar) + ')'
			        else cols.DATA_TYPE
	        end as DATA_TYPE

	        , cols.CHARACTER_SET_NAME
	        , cols.COLLATION_NAME
	        , cols.NUMERIC_PRECISION
	        , cols.NUMERIC_SCALE
	        , cols.DATETIME_PRECISION
	        , cols.COLUMN_DEFAULT
	        , cols.IS_NULLABLE
	        , cols.IS_IDENTITY
	        , cols.GENERATED_ALWAYS_TYPE_DESC
	        , cols.IDENTITY_SEED
	        , cols.IDENTITY_INCREMENT
	        , case when cols.DATA_TYPE in ('nvarchar','varchar','char','nchar') then CAST(cols.CHARACTER_MAXIMUM_LENGTH as int)
			        when cols.DATA_TYPE in ('time') then cast(cols.DATETIME_PRECISION as int) + 9
			        when cols.DATA_TYPE in ('datetime','datetime2','datetimoffset') then cast(cols.DATETIME_PRECISION as int)
			        when cols.DATA_TYPE in ('float') then 0
			        when cols.DATA_TYPE in ('real') then 0
			        when cols.DATA_TYPE in ('decimal') then cor.byte_size
			        when cols.DATA_TYPE in ('int') then 4
			        when cols.DATA_TYPE in ('bigint') then 8
			        when cols.DATA_TYPE in ('smallint') then 2
			        when cols.DATA_TYPE in ('tinyint') then 1
			        when cols.DATA_TYPE in ('binary') then 1
			        when cols.DATA_TYPE in ('bit') then 1
			        when cols.DATA_TYPE in ('money') then 8
			        when cols.DATA_TYPE in ('smallmoney') then 4
			        when cols.DATA_TYPE in ('smalldatetime') then 8
			        when cols.DATA_TYPE in ('datetime') then 4
			        when cols.DATA_TYPE in ('datetime2') then 8
			        when cols.DATA_TYPE in ('xml') then -1
			        when cols.DATA_TYPE in ('uniqueidentifier') then 16
			        else null
	        end as BYTE_SIZE
	        , ORDINAL_POSITION
        from 
	        information_schema.columns as cols with (nolock)
	        left join sys.columns as syscols with(nolock) on 
		        syscols.object_id=object_id(cols.TABLE_SCHEMA+'.'+cols.TABLE_NAME)
		        and syscols.name=cols.COLUMN_NAME
	        left outer join (	
				        select so.name, scc.name column_name, col_name(scc.object_id, scc.column_id) esemeny_oszlop_nev, is_persisted
				        from sys.computed_columns scc with (nolock)
				        inner join sys.objects so with (nolock) on so.object_id=scc.object_id) s on 
						
		        s.name=cols.TABLE_NAME and s.esemeny_oszlop_nev=cols.COLUMN_NAME
	        left outer join 
	        (
		        select
			        t.name AS type_name,
				        case when t.name in ('date','time','timestamp','integer','bigint','smallint','decimal')	THEN t.name
					        when t.name='char'		THEN 'character' 						+ '(' + CAST(c.max_length AS VARCHAR(30)) + ')'
					        when t.name='nvarchar'		THEN 'character varying'					+ '(' + replace(CAST(c.max_length/2 AS VARCHAR(30)), '-1', 'max') + ')'
					        when t.name='varchar'		THEN 'character varying'					+ '(' + CAST(c.max_length AS VARCHAR(30)) + ')'
					        when t.name='nchar'		THEN 'character'						+ '(' + CAST(c.max_length/2 AS VARCHAR(30)) + ')'
					        when t.name='float'		THEN 'double precision'
					        when t.name='real'		THEN 'real'
					        when t.name='numeric'		THEN 'double precision'
					        ELSE NULL 
				        END as value,
				        c.max_length byte_size
		        from	sys.types AS t
		        inner join sys.columns as c on t.system_type_id = c.system_type_id and t.user_type_id = c.user_type_id
	        ) cor on cor.type_name = cols.DATA_TYPE
	        left outer join
	        (	
	        select st.name xy, smn.definition, t.name,c.name,c.column_id 
	        from
	        sys.default_constraints smn
	        inner join sys.columns as c on c.default_object_id = smn.object_id
	        inner join sys.types as t on save_type_id = t.system_type_id and t.user_type_id = c.user_type_id
	        inner join sys.tables as st on st.object_id = c.object_id) d on cols.TABLE_NAME=d.xy and cols.COLUMN_NAME=d.name
        where 
{ignoreGuestSchemaWhereClause}
{ignoreSysSchemaWhereClause}
        order by 
	        TABLE_NAME, ORDINAL_POSITION
        ", conn))
        using (SqlDataReader reader = cmd.ExecuteReader())
        {
            while (reader.Read())
            {
                var schemaName = reader.GetString(0);
                var tableName = reader.IsDBNull(1) ? reader.GetString(2) : reader.GetString(1);
                var isPk = reader.GetString(3) == "YES";
                var characterSetName = reader.IsDBNull(4) ? null : reader.GetString(4);
                var collationString = reader.IsDBNull(5) ? null : reader.GetString(5);
                var columnName = reader.GetString(6);
                var dataType = reader.GetString(7);
                var columnDefault = reader.IsDBNull(8) ? null : reader.GetString(8);
                var characterMaximumLength = reader.GetInt32(9);
                var isNullable = reader.GetInt32(10) == 1;
                var isIdentity = reader.GetInt32(11) == 1;
                // One ColumnMetadata is added per result row; unlike indexes and constraints, rows
                // are not merged.
                list.Add(new ColumnMetadata(this, columnName, dataType, schemaName, tableName, isPk, characterSetName, columnDefault, characterMaximumLength, isNullable, isIdentity, collationString));
            }
        }
        return list.AsReadOnly();
    }

    protected override IEnumerable<IndexMetadata> GetAllIndexes()
    {
        List<IndexMetadata> list = new List<IndexMetadata>();

        string ignoreGuestSchemaWhereClause = null;
        if (MetadataOptions.IgnoreSchema_MSSQL_Guest)
        {
            // Index rows come from sys.objects, so the schema is resolved with
            // SCHEMA_NAME(o.[schema_id]) rather than an information_schema column.
            ignoreGuestSchemaWhereClause = "  and	(SCHEMA_NAME(o.[schema_id])!='guest')";
        }
        string ignoreSysSchemaWhereClause = null;
        if (MetadataOptions.IgnoreSchema_MSSQL_Systems)
        {
            ignoreSysSchemaWhereClause = "  and SCHEMA_NAME(o.[schema_id]) not in ('db_accessadmin','db_backupoperator','db_datareader','db_datawriter','db_ddladmin','db_denydatareader','db_denydatawriter','db_owner','db_securityadmin','information_schema')";
        }

        // Returns one row per index column, only for user tables ('u') that are not shipped with
        // SQL Server. Rows are ordered by schema, table, index name and index type, so all rows of
        // one index arrive together.
        using (SqlConnection conn = GetConnection())
        using (SqlCommand cmd = new SqlCommand(
        $@"
select
	  schema_name(o.schema_id) as SCHEMA_NAME
	, o.name as TABLE_NAME
	, i.is_primary_key as IS_PRIMARY_KEY
	, i.is_unique as IS_UNIQUE
	, i.name as INDEX_NAME
	, c.name as COLUMN_NAME
	, type_desc as INDEX_TYPE
from 
	sys.indexes as i with (nolock)
	inner join sys.index_columns as ic with (nolock) on i.object_id=ic.object_id and i.index_id=ic.index_id
	inner join sys.columns as c with (nolock) on ic.object_id=c.object_id and ic.column_id=c.column_id
	inner join sys.objects as o with (nolock) on i.[object_id]=o.[object_id]
where	
	o.type in ('u')
	and o.is_ms_shipped=0
{ignoreGuestSchemaWhereClause}
{ignoreSysSchemaWhereClause}
order by 
	SCHEMA_NAME, TABLE_NAME, INDEX_NAME, INDEX_TYPE
        ", conn))
        using (SqlDataReader reader = cmd.ExecuteReader())
        {
            while (reader.Read())
            {
                var tableName = reader.GetString(0);
                var columnName = reader.GetString(1);
                var isPrimaryKey = reader.GetBoolean(2);
                var isUnique = reader.GetBoolean(3);
                var schemaName = reader.GetString(4);
                var otherTableName = reader.GetString(5);
                var indexType = reader.GetString(6);
                // Linear search of the entries built so far, comparing IndexName, SchemaName and
                // TableName with the values the entry was created from; the cost grows with the
                // square of the number of index columns.
                var existed = list.FirstOrDefault(i => i.IndexName == tableName && i.SchemaName == schemaName && i.TableName == otherTableName);
                if (existed == null)
                {
                    // The first row of an index creates the entry together with its first column.
                    list.Add(new IndexMetadata(this, schemaName, otherTableName, tableName, columnName, isPrimaryKey, isUnique, indexType));
                }
                else
                {
                    // Later rows of the same index append their column, so an index over A, B and
                    // C read as three rows ends up as one entry with columns A, B and C in arrival
                    // order.
                    existed.AddColumn(columnName);
                }
            }
        }
        return list.AsReadOnly();
    }

    protected override IEnumerable<ConstraintMetadata> GetAllConstraints()
    {
        List<ConstraintMetadata> list = new List<ConstraintMetadata>();

        string ignoreGuestSchemaWhereClause = null;
        if (MetadataOptions.IgnoreSchema_MSSQL_Guest)
        {
            // SQL AND binds tighter than OR, so a row passes when its own schema is not guest and
            // it has no referenced column usage, or when the referenced schema equals the unique
            // constraint's schema and is not guest.
            ignoreGuestSchemaWhereClause = "	and	(sc.TABLE_SCHEMA!='guest' and ccu.TABLE_SCHEMA is null or (ccu.TABLE_SCHEMA =rc.UNIQUE_CONSTRAINT_SCHEMA and ccu.TABLE_SCHEMA!='guest'))";
        }
        string ignoreSysSchemaWhereClause = null;
        if (MetadataOptions.IgnoreSchema_MSSQL_Systems)
        {
            // Unlike the guest fragment, this one parenthesises the OR. The owning schema must be
            // outside the list in every case, and a referenced schema, when present, must match
            // the unique constraint's schema and also be outside the list.
            ignoreSysSchemaWhereClause = "	and sc.TABLE_SCHEMA not in ('db_accessadmin','db_backupoperator','db_datareader','db_datawriter','db_ddladmin','db_denydatareader','db_denydatawriter','db_owner','db_securityadmin','information_schema') and (ccu.TABLE_SCHEMA is null or (ccu.TABLE_SCHEMA =rc.UNIQUE_CONSTRAINT_SCHEMA and ccu.TABLE_SCHEMA not in ('db_accessadmin','db_backupoperator','db_datareader','db_datawriter','db_ddladmin','db_denydatareader','db_denydatawriter','db_owner','db_securityadmin','information_schema')))";
        }

        // Starts from table_constraints. The key columns come from key_column_usage, and the index
        // column names are concatenated with FOR XML PATH in key_ordinal order. Foreign-key
        // targets come from referential_constraints and constraint_column_usage, and check
        // constraints join check_constraints. Rows are ordered by schema, table and constraint
        // name.
        using (SqlConnection conn = GetConnection())
        using (SqlCommand cmd = new SqlCommand(
        $@"


	select
	          sc.TABLE_SCHEMA
	        , sc.TABLE_NAME
	        , COLUMN_NAME
	        , sc.CONSTRAINT_TYPE
	        , ColumnNames
	        , ccu.TABLE_NAME
	        , ccu.COLUMN_NAME
	        , sys.len, sys.[definition], sys.[name], sys.[schema_name]

		from 
			information_schema.table_constraints as sc with (nolock)
			inner join information_schema.key_column_usage as kcu on 
				sc.CONSTRAINT_TYPE in ('PRIMARY KEY')
				and sc.CONSTRAINT_NAME=kcu.CONSTRAINT_NAME and sc.TABLE_SCHEMA= kcu.TABLE_SCHEMA
			left outer join (SELECT
				STUFF((SELECT ',' + c.name
				FROM sys.index_columns AS ic WITH (NOLOCK)
					inner JOIN sys.columns AS c WITH (NOLOCK) ON ic.[object_id] = c.[object_id] AND ic.column_id = c.column_id
				where ic.index_id=i.index_id and ic.object_id=i.object_id  
				order by ic.key_ordinal
				FOR XML PATH(''), TYPE).value('.', 'NVARCHAR(MAX)'), 1, 2, '') [ColumnNames]
			FROM sys.indexes AS i WITH (NOLOCK)
			WHERE OBJECT_NAME([object_id])=sc.TABLE_NAME) pk on 1=1
			left outer join 
		( select
		  s.name as [schema_name]
		, p.name as [name]
		, m.definition as [definition]
		, t.name as [type]
		, p.type_desc as [type_desc]
		, pa.len as [len]
	from 
		sys.procedures as p WITH (NOLOCK)
		left join sys.sql_modules as m WITH (NOLOCK) on m.object_id = p.object_id
		left join sys.numbered_procedures as np WITH (NOLOCK) on np.procedure_id = m.object_id
		left join sys.schemas as s WITH (NOLOCK) on s.schema_id = p.schema_id
		left join (	select p.object_id
		,(
			select coalesce(sum(pc.max_length),0) from sys.parameters as pc 
			where pc.object_id=p.object_id and pc.is_output=0
		) as len 
	from sys.procedures as p
	left join sys.sql_modules as m on m.object_id = p.object_id
	left join sys.numbered_procedures as np on np.procedure_id = m.object_id
	left join sys.schemas as s on s.schema_id = p.schema_id) as pa on pa.object_id = m.object_id

		) sys on sc.CONSTRAINT_CATALOG=sys.[schema_name] and sc.CONSTRAINT_SCHEMA=sys.[name]
		left outer join 
		INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS rc with (nolock)
		inner join information_schema.table_constraints as scr with (nolock) on rc.CONSTRAINT_NAME=scr.CONSTRAINT_NAME
		inner join information_schema.key_column_usage as kcur with (nolock) on rc.UNIQUE_CONSTRAINT_NAME=kcur.CONSTRAINT_NAME and scr.TABLE_SCHEMA=kcur.TABLE_SCHEMA
		inner join information_schema.constraint_column_usage as ccu with (nolock) on rc.CONSTRAINT_NAME=ccu.CONSTRAINT_NAME and kcur.ORDINAL_POSITION=ccu.ORDINAL_POSITION
		 ON
				 sc.CONSTRAINT_TYPE in ('FOREIGN KEY')
				and sc.CONSTRAINT_NAME=kcu.CONSTRAINT_NAME and sc.TABLE_SCHEMA= kcu.TABLE_SCHEMA
				and rc.CONSTRAINT_NAME=kcu.CONSTRAINT_NAME and rc.CONSTRAINT_SCHEMA = kcu.TABLE_SCHEMA

	
		left outer join information_schema.check_constraints as scc with (nolock) ON
				sc.CONSTRAINT_TYPE in ('CHECK')
				and sc.CONSTRAINT_NAME=scc.CONSTRAINT_NAME and sc.CONSTRAINT_SCHEMA =scc.CONSTRAINT_SCHEMA

where 
		sc.TABLE_CATALOG = db_name()
{ignoreGuestSchemaWhereClause}
{ignoreSysSchemaWhereClause}
order by	
	 sc.TABLE_SCHEMA, sc.TABLE_NAME
	, sc.CONSTRAINT_NAME


        ", conn))
        using (SqlDataReader reader = cmd.ExecuteReader())
        {
            while (reader.Read())
            {
                var constraintName = reader.GetString(0);
                var columnName = reader.IsDBNull(1) ? null : reader.GetString(1);
                var constraintType = reader.GetString(2);
                var columnNames = reader.IsDBNull(3) ? null : reader.GetString(3);
                var refTable = reader.IsDBNull(4) ? null : reader.GetString(4);
                var refColumn = reader.IsDBNull(5) ? null : reader.GetString(5);
                var checkDeffinition = reader.IsDBNull(6) ? null : reader.GetString(6);
                var isNotForReplication = reader.GetBoolean(7);
                var checkStatus = reader.IsDBNull(8) ? null : reader.GetString(8);
                var schemaName = reader.GetString(9);
                var tableName = reader.GetString(10);
                // A constraint is identified by name, schema and table, so a key spanning several
                // columns, which key_column_usage returns as one row per column, collapses into
                // one entry.
                var existed = list.FirstOrDefault(i => i.ConstraintName == constraintName && i.SchemaName == schemaName && i.TableName == tableName);
                if (existed == null)
                {
                    list.Add(new ConstraintMetadata(this, schemaName, tableName, constraintName, columnName, constraintType, columnNames, refTable, refColumn, checkDeffinition, isNotForReplication, checkStatus));
                }
                else
                {
                    // Later rows for the same constraint contribute only their column name; every
                    // other value is taken from the first row.
                    existed.AddColumn(columnName);
                }
            }
        }
        return list.AsReadOnly();
    }

    protected override IEnumerable<TriggerMetadata> GetAllTriggers()
    {
        List<TriggerMetadata> list = new List<TriggerMetadata>();

        string ignoreGuestSchemaWhereClause = null;
        if (MetadataOptions.IgnoreSchema_MSSQL_Guest)
        {
            ignoreGuestSchemaWhereClause = "	and	(schema_name(o.schema_id)!='guest')";
        }
        string ignoreSysSchemaWhereClause = null;
        if (MetadataOptions.IgnoreSchema_MSSQL_Systems)
        {
            ignoreSysSchemaWhereClause = "	and schema_name(o.schema_id) not in ('db_accessadmin','db_backupoperator','db_datareader','db_datawriter','db_ddladmin','db_denydatareader','db_denydatawriter','db_owner','db_securityadmin','information_schema')";
        }

        // The pa subquery sums max_length over input parameters only (is_output=0), and COALESCE
        // turns the empty sum of a routine without parameters into 0 instead of null.
        using (SqlConnection conn = GetConnection())
        using (SqlCommand cmd = new SqlCommand(
        $@"

select
	  s.name as [schema_name]
	, p.name as [name]
	, m.definition as [definition]
	, t.name as [type]
	, p.type_desc as [type_desc]
	, pa.len as [len_parameter]
from sys.procedures as p WITH (NOLOCK)
	inner join sys.sql_modules as m WITH (NOLOCK) on m.object_id=p.object_id  
	left join sys.numbered_procedures as np WITH (NOLOCK) on np.procedure_id=m.object_id
	left join sys.schemas as s WITH (NOLOCK) on s.schema_id=p.schema_id
	left join (SELECT
	  p.object_id
	, (
		(SELECT COALESCE(sum(pc.max_length),0) from sys.parameters as pc where pc.object_id=p.object_id  and pc.is_output=0 ) 
	) as len FROM sys.procedures as p
	inner join sys.sql_modules as m on m.object_id=p.object_id  
	left join sys.numbered_procedures as np on np.procedure_id=m.object_id
	left join sys.schemas as s on s.schema_id=p.schema_id
	) as pa on pa.object_id = m.object_id
	where {ignoreGuestSchemaWhereClause}
	{ignoreSysSchemaWhereClause}

        ", conn))
        using (SqlDataReader reader = cmd.ExecuteReader())
        {
            while (reader.Read())
            {
                var objectType = reader.GetString(0);
                var schemaName = reader.GetString(1);
                var functionName = reader.GetString(2);
                var isInstead = reader.GetBoolean(3);
                var isDelete = reader.GetBoolean(4);
                var isInsert = reader.GetBoolean(5);
                var isTrunkate = reader.GetBoolean(6);
                var timing = reader.GetString(7);
                var isDisabled = reader.GetBoolean(8);
                var functionString = reader.GetString(9);
                var nativeHandler = reader.IsDBNull(10) ? null : reader.GetString(10);
                var execId = reader.IsDBNull(11) ? null : reader.GetString(11);
                list.Add(new TriggerMetadata(this, schemaName, functionName, objectType, isDelete, isInsert, isInstead, timing, isDisabled, functionString));
            }
        }
        return list.AsReadOnly();
    }

    protected override IEnumerable<FunctionMetadata> GetAllFunctions()
    {
        List<FunctionMetadata> list = new List<FunctionMetadata>();
        using (SqlConnection conn = GetConnection())
        {
            // The statement text is the base class's SELECT_ALL_FUNCTIONS_SQL_STATEMENT. Columns 2
            // and 3 may be null, but columns 0, 1 and 4 must not be, because GetString on a null
            // column throws SqlNullValueException.
            using (SqlCommand cmd = new SqlCommand(this.SELECT_ALL_FUNCTIONS_SQL_STATEMENT, conn))
            using (SqlDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    var schemaName = reader.GetString(0);
                    var functionName = reader.GetString(1);
                    var routineEnvName = reader.IsDBNull(2) ? null : reader.GetString(2);
                    var arguments = reader.IsDBNull(3) ? null : reader.GetString(3);
                    var funcDef = reader.GetString(4);
                    list.Add(new FunctionMetadata(this, schemaName, functionName, routineEnvName, arguments, funcDef));
                }
            }
        }
        return list.AsReadOnly();
    }

    protected override IEnumerable<StoredProcedureMetadata> GetAllStoredProcedures()
    {
        List<StoredProcedureMetadata> list = new List<StoredProcedureMetadata>();
        using (SqlConnection conn = GetConnection())
        {
            // Uses the base class's SELECT_ALL_STORED_PROCEDURES_SQL_STATEMENT. The environment
            // name and the argument text are optional, while the schema and procedure name must be
            // present.
            using (SqlCommand cmd = new SqlCommand(this.SELECT_ALL_STORED_PROCEDURES_SQL_STATEMENT, conn))
            using (SqlDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    var schemaName = reader.GetString(0);
                    var procName = reader.GetString(1);
                    var routineEnvName = reader.IsDBNull(2) ? null : reader.GetString(2);
                    var arguments = reader.IsDBNull(3) ? null : reader.GetString(3);
                    list.Add(new StoredProcedureMetadata(this, schemaName, procName, routineEnvName, arguments));
                }
            }
        }
        return list.AsReadOnly();
    }

    protected override IEnumerable<ViewMetadata> GetAllViews()
    {
        List<ViewMetadata> list = new List<ViewMetadata>();
        using (SqlConnection conn = GetConnection())
        {
            // Uses the base class's SELECT_ALL_VIEWS_TABLES_SQL_STATEMENT. All three columns are
            // read with GetString, so a row with a null view definition throws.
            using (SqlCommand cmd = new SqlCommand(this.SELECT_ALL_VIEWS_TABLES_SQL_STATEMENT, conn))
            using (SqlDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    var schemaName = reader.GetString(0);
                    var viewName = reader.GetString(1);
                    var viewDef = reader.GetString(2);
                    list.Add(new ViewMetadata(this, schemaName, viewName, viewDef));
                }
            }
        }
        return list.AsReadOnly();
    }

    /// <summary>
    /// Lists the events in the fixed order INSERT, UPDATE, DELETE, joined with the base separator;
    /// a trigger flagged for insert and delete yields INSERT{separator}DELETE, and one with no
    /// flags yields an empty string.
    /// </summary>
    private string GetTriggerTiming(TriggerMetadata trigger)
    {
        List<string> list = new List<string>();
        if (trigger.IsInsert)
            list.Add("INSERT");
        if (trigger.IsUpdate)
            list.Add("UPDATE");
        if (trigger.IsDelete)
            list.Add("DELETE");
        return String.Join(separator, list);
    }

    private string GetIndexUnique(IndexMetadata index)
    {
        // A non-unique index gives null, which the create statement interpolates as nothing,
        // leaving two spaces between create and the index type.
        if (!index.IsUnique)
            return null;
        return "unique";
    }

    /// <summary>
    /// Turns a stored check condition into script text. Null or blank input gives an empty string.
    /// Otherwise every run of apostrophes and the literal calls getdate() and getutcdate() are
    /// removed, and the words date, timestamp and time are then quoted by ApplyQuotes.
    /// </summary>
    private string ApplyOracleFunctions(string defaultValue)
    {
        if (String.IsNullOrWhiteSpace(defaultValue))
            return String.Empty;
        // The pattern ['']+ is a character class holding a single apostrophe, so it matches any
        // run of one or more apostrophes.
        var m = Regex.Replace(defaultValue, @"['']+", String.Empty)
            .Replace("getdate()", String.Empty)
            .Replace("getutcdate()", String.Empty);
        return ApplyQuotes(m);
    }

    private string ApplyQuotes(string defaultValue)
    {
        // The words are handled one after another as whole words, ignoring case. The replacement
        // is the lowercase word, so DATE becomes [date]. With SkipQuotes both quotes are null and
        // the word is only lowercased.
        foreach (var item in new string[] { "date", "timestamp", "time" })
        {
            // \b needs a word boundary on both sides, so datetime is untouched because the t after
            // date is a word character. Inside [timestamp], time is followed by s and is also left
            // alone.
            defaultValue = Regex.Replace(defaultValue, @"\b" + item + @"\b", BeginQuote + item + EndQuote, RegexOptions.IgnoreCase);
        }
        return defaultValue;
    }

    private string ApplyTimecharacteropusAfterTimestamps(string columnDefault, int scale = 1, int leftPrecision = 1)
    {
        // The Contains check is ordinal and case-sensitive, so only a default containing lowercase
        // getdate produces the fragment. Callers pass only the default, so scale and leftPrecision
        // keep their value of 1; every other default yields null, which adds nothing to the column
        // line.
        if (columnDefault?.Contains("getdate") == true)
        {
            return $"null::timestamp({scale},{leftPrecision} with time zone)";
        }
        return null;
    }

    private string ApplyTimecharacteropusAfterTimestampsToDefault(string columnDefault)
    {
        // Null, empty or whitespace-only input is returned unchanged, so null stays null and adds
        // nothing to the interpolated column line.
        if (!String.IsNullOrWhiteSpace(columnDefault))
        {
            if (columnDefault?.Contains("getdate") == true)
            {
                // A default that mentions lowercase getdate gets no default clause here, since the
                // timestamp fragment above handles it; GETDATE() in upper case falls through to
                // the plain clause.
                return null;
            }
            // Any other default is prefixed verbatim; a stored default of ((0)) becomes default
            // ((0)).
            return "default " + columnDefault;
        }
        return columnDefault;
    }

    /// <summary>
    /// Renders one cell value as a T-SQL literal for the generated inserts and the if-not-exists
    /// conditions. Null and DBNull both give the bare word null.
    /// </summary>
    private static string GetValueCommaSeparatedLiteral(object value)
    {
        if (value == null || value == DBNull.Value)
            return "null";
        if (value is string stringValue)
        {
            // Strings become Unicode literals with embedded apostrophes doubled, so O'Neil is
            // written as N'O''Neil'.
            return "N'" + stringValue.Replace("'", "''") + "'";
        }
        if (value is bool boolValue)
        {
            return boolValue ? "1" : "0";
        }
        if (value is DateTime dateTimeValue)
        {
            // Seven fractional-second digits keep the full resolution of a .NET DateTime tick in
            // the text.
            return "N'" + dateTimeValue.ToString("yyyy-MM-dd HH:mm:ss.fffffff") + "'";
        }
        if (value is DateTimeOffset dateTimeOffsetValue)
        {
            // zzz appends the offset as a signed hours:minutes value such as +02:00, so the
            // literal carries its own time zone.
            return "N'" + dateTimeOffsetValue.ToString("yyyy-MM-dd HH:mm:ss.fffffffzzz") + "'";
        }
        if (value is byte[] byteArrayValue)
        {
            // BitConverter writes hyphen-separated hex pairs and the hyphens are then removed;
            // bytes 0A and FF give 0x0AFF, and an empty array gives just 0x.
            return "0x" + BitConverter.ToString(byteArrayValue).Replace("-", string.Empty, StringComparison.Ordinal);
        }
        if (value is Guid guidValue)
        {
            return "N'" + guidValue.ToString() + "'";
        }
        // Numbers are formatted with the invariant culture, so 1.5 is written as 1.5 even under a
        // culture that uses a decimal comma. Char is not in the list and falls to the quoted
        // string branch below.
        if (value is byte || value is sbyte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong || value is float || value is double || value is decimal)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
        // Every other type is quoted through ToString with apostrophes doubled; a TimeSpan of one
        // hour, two minutes and three seconds becomes N'01:02:03'.
        return "N'" + (value.ToString() ?? String.Empty).Replace("'", "''") + "'";
    }

    private static string[] ParseSkipInsertIfExistsColumns(string skipInsertIfExistsColumns)
    {
        if (String.IsNullOrWhiteSpace(skipInsertIfExistsColumns))
        {
            return Array.Empty<string>();
        }
        // The list is separated by semicolons, with entries trimmed and empty entries dropped; "
        // Id ; ;Code " gives Id and Code.
        return skipInsertIfExistsColumns.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
    }

    /// <summary>
    /// Maps the requested key column names onto the result set's DataColumns, in the order the
    /// names were given.
    /// </summary>
    private static DataColumn[] ResolveSkipInsertIfExistsColumnsForData(DataTable table, string skipInsertIfExistsColumns)
    {
        var columnNames = ParseSkipInsertIfExistsColumns(skipInsertIfExistsColumns);
        if (columnNames.Length == 0)
        {
            return Array.Empty<DataColumn>();
        }
        var dataColumns = new DataColumn[columnNames.Length];
        for (var i = 0; i < columnNames.Length; i++)
        {
            var columnName = columnNames[i];
            // Matching ignores case. When the table has names differing only by case, the first
            // such column wins, and a name listed twice maps to the same column twice.
            var dataColumn = table.Columns.Cast<DataColumn>().FirstOrDefault(c => String.Equals(c.ColumnName, columnName, StringComparison.OrdinalIgnoreCase));
            if (dataColumn == null)
            {
                // An unknown name stops the whole export with an ArgumentException naming the
                // skipInsertIfExistsColumns parameter, before any row of that result is written.
                throw new ArgumentException("Column not found in result set: " + columnName, nameof(skipInsertIfExistsColumns));
            }
            dataColumns[i] = dataColumn;
        }
        return dataColumns;
    }

    /// <summary>
    /// Builds the condition that decides whether a row is already present, from the given key
    /// columns and the row's values.
    /// </summary>
    private string BuildWhereClauseForIfNotExistsInsert(DataColumn[] skipColumns, DataRow dataRow, string tableAlias = null)
    {
        var alias = String.IsNullOrEmpty(tableAlias) ? String.Empty : tableAlias + ".";
        var conditions = skipColumns.Select(column =>
        {
            var colName = alias + BeginQuote + column.ColumnName + EndQuote;
            var value = dataRow[column];
            // A missing value becomes is null, because = null never evaluates to true in SQL.
            if (value == null || value == DBNull.Value)
            {
                return colName + " is null";
            }
            return colName + " = " + GetValueCommaSeparatedLiteral(value);
        });
        // With columns Id and Code, a row with Id 5 and a null Code gives [Id] = 5 and [Code] is
        // null; with alias t the names become t.[Id] and t.[Code]. An empty column array gives an
        // empty string, so callers only use it when at least one key column exists.
        return String.Join(" and ", conditions);
    }

    #endregion

    #region IMetadataExplorer Methods

    /// <summary>
    /// SkipQuotes makes both quote properties null, and every interpolation that uses them then
    /// emits bare identifiers.
    /// </summary>
    public override string BeginQuote => (MetadataOptions.SkipQuotes) ? null : "[";
    public override string EndQuote => (MetadataOptions.SkipQuotes) ? null : "]";

    public override DatabaseType DatabaseType { get { return DatabaseType.MSSQL; } }

    /// <summary>
    /// Lists every database on the server except master, tempdb, model and msdb, using the
    /// connection built for the configured catalog.
    /// </summary>
    public override IEnumerable<string> GetDatabaseNames()
    {
        List<string> list = new List<string>();
        using (SqlConnection conn = GetConnection())
        using (SqlCommand cmd = new SqlCommand(
        @"
SELECT	
	  d.name as DB_NAME
FROM 
	sys.databases AS d
WHERE	d.name not in ('master','tempdb','model','msdb');
        ", conn))
        using (SqlDataReader reader = cmd.ExecuteReader())
        {
            while (reader.Read())
            {
                var databaseName = reader.GetString(0);
                list.Add(databaseName);
            }
        }
        return list.AsReadOnly();
    }

    /// <summary>
    /// Returns an empty string when comments are skipped. Otherwise it prefixes the text with --
    /// and, unless GO is skipped, adds a GO line after it.
    /// </summary>
    public override string GetCommentScript(string comment)
    {
        StringBuilder sb = new StringBuilder();
        if (!MetadataOptions.SkipComments)
        {
            sb.AppendLine($"-- {comment}");
            if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
                sb.AppendLine(constBatchSeparator_GO);
        }
        return sb.ToString();
    }

    /// <summary>
    /// A blank query returns an empty DataTable without opening a connection.
    /// </summary>
    public override DataTable ExecuteQuery(string query)
    {
        DataTable dt = new DataTable();
        // Every match of create followed by whitespace and table is cut from the text before it
        // runs; the match is case-sensitive, so CREATE TABLE in upper case stays. The adapter
        // fills the table over the already opened connection, which the using block then disposes.
        if (!String.IsNullOrWhiteSpace(query))
            using (SqlConnection conn = GetConnection())
            using (SqlCommand cmd = new SqlCommand(Regex.Replace(query, @"(create\s+table)", "", RegexOptions.Multiline), conn))
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                da.Fill(dt);

        return dt;
    }

    /// <summary>
    /// When Allow_MSSQL_Exec_Sql_Generation is set, the query is wrapped in sp_executesql as one
    /// Unicode literal, so select 'a' becomes exec sp_executesql N'select ''a''';. A blank query is
    /// left to the base implementation.
    /// </summary>
    public override string FinalizeSqlQuery(string query)
    {
        if (!String.IsNullOrWhiteSpace(query))
        {
            StringBuilder sb = new StringBuilder();
            if (MetadataOptions.Allow_MSSQL_Exec_Sql_Generation)
            {
                sb.AppendLine($"exec sp_executesql N'{query.Replace("'", "''").Replace("\"", "\"\"")}';");
            }
            else
            {
                sb.AppendLine(query);
            }
            return sb.ToString();
        }
        return base.FinalizeSqlQuery(query);
    }

    /// <summary>
    /// Starts an update script with a header line naming the database and the local time. The / in
    /// the time format is the culture's date separator. The header ends with an explicit \r\n
    /// rather than AppendLine.
    /// </summary>
    public override string GetBeginPartOfUpdateScript()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append($"-- Datebase \"{DatabaseName}\" Update Script\t\t\t\t\t\t\t\t\t\t\t{DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")}\r\n");
        // The SET block is emitted unless SkipInitialSets is on, and each SET is followed by its
        // own GO when separators are on, so every setting runs as a separate batch.
        if (!MetadataOptions.SkipInitialSets)
        {
            sb.AppendLine("SET DATEFORMAT ymd;");
            if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
                sb.AppendLine(constBatchSeparator_GO);
            sb.AppendLine("SET ARITHABORT, CONCAT_NULL_YIELDS_NULL, QUOTED_IDENTIFIER, ANSI_NULLS, ANSI_PADDING, ANSI_WARNINGS ON;");
            if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
                sb.AppendLine(constBatchSeparator_GO);
            sb.AppendLine("SET NOCOUNT ON;");
            if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
                sb.AppendLine(constBatchSeparator_GO);
            sb.AppendLine("SET NUMERIC_ROUNDABORT, IMPLICIT_TRANSACTIONS, XACT_ABORT OFF;");
            if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
                sb.AppendLine(constBatchSeparator_GO);
        }
        // Opens the transaction that the per-query part commits; both are controlled by
        // SkipTransactionForUpdateScript.
        if (!MetadataOptions.SkipTransactionForUpdateScript)
        {
            sb.AppendLine("BEGIN TRANSACTION;");
            if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
                sb.AppendLine(constBatchSeparator_GO);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Emitted after each query of an update script; it yields an empty string when transactions
    /// are skipped.
    /// </summary>
    public override string GetPartAfterEachQueryOfUpdateScript()
    {
        StringBuilder sb = new StringBuilder();
        if (!MetadataOptions.SkipTransactionForUpdateScript)
        {
            sb.AppendLine("COMMIT TRANSACTION;");
            if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
                sb.AppendLine(constBatchSeparator_GO);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Returns an empty string when transactions are skipped. Otherwise it emits ROLLBACK, then the
    /// per-query part and the word END, and a trailing GO when separators are on.
    /// </summary>
    public override string GetEndPartOfUpdateScript()
    {
        StringBuilder sb = new StringBuilder();
        if (!MetadataOptions.SkipTransactionForUpdateScript)
        {
            sb.AppendLine("ROLLBACK TRANSACTION;");
            if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
                sb.AppendLine(constBatchSeparator_GO);
            sb.Append($"{GetPartAfterEachQueryOfUpdateScript()}END");
            if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
            {
                sb.AppendLine("");
                sb.AppendLine(constBatchSeparator_GO);
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Builds one create table statement holding all columns and the primary key constraints
    /// inline, then appends the remaining constraints, the non-key indexes and the triggers under
    /// banner sections.
    /// </summary>
    protected override string GenerateCreateScriptSimple(TableMetadata table)
    {
        StringBuilder sb = new StringBuilder();
        StringBuilder uploadingSb = new StringBuilder();
        var tableFullQualifiedTableName = GetTableFullname(table, true);

        if (!MetadataOptions.SkipObjectExistenceCheck)
            sb.AppendLine($"if OBJECT_ID('{GetTableFullname(table, false)}') is null");
        sb.AppendLine($"create table {tableFullQualifiedTableName}");
        // The first item opens the column list with ( and each later item starts with a comma, so
        // the list needs no trailing-comma cleanup.
        string c = "(";
        foreach (var column in table.Columns)
        {
            // For a non-nullable int Id defined as identity(1,1), with no collation and no
            // default, this gives ([Id] int identity(1,1) not null followed by one trailing space.
            sb.AppendLine($"{c}{$"{BeginQuote}{column.ColumnName}{EndQuote}"} {column.DataType} {((!String.IsNullOrWhiteSpace(column.Collation)) ? "collate " + column.Collation + " " : null)}{ApplyTimecharacteropusAfterTimestamps(column.ColumnDefault)}{((!String.IsNullOrWhiteSpace(column.IdentityDefinition)) ? $"{column.IdentityDefinition} " : null)}{((column.IsNullable) ? "null" : "not null")} {ApplyTimecharacteropusAfterTimestampsToDefault(column.ColumnDefault)}");
            c = ",";
        }
        foreach (var constraint in table.Constraints)
        {
            if (constraint.ConstraintType == constTableConstraint_Type_PrimaryKey)
            {
                // Primary keys are written inline, so the later constraint section and the index
                // section both skip them to avoid creating the key twice.
                sb.AppendLine($"{c}constraint {BeginQuote}{constraint.ConstraintName}{EndQuote} {constraint.ConstraintType} ({constraint.GetColumnsString()})");
                c = ",";
            }
        }
        sb.Append(")");
        if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
        {
            sb.AppendLine();
            sb.Append(constBatchSeparator_GO);
        }
        // The snapshot holds only the create table statement and its GO; it is the text reported
        // as the CreateTable part, while the returned string carries the dependent objects as
        // well.
        uploadingSb.Append(sb.ToString());

        sb.AppendLine();

        // A banner section appears whenever the collection is not empty, even if all of its
        // members are primary keys and nothing follows it.
        if (table.Constraints.Count > 0)
        {
            sb.AppendLine(NewCreateScriptPart);
            sb.AppendLine(CONSTRAINT_DOUBLE_STAR);
            sb.AppendLine(NewCreateScriptPart);
            foreach (var constraint in table.Constraints)
            {
                if (constraint.ConstraintType != constTableConstraint_Type_PrimaryKey)
                    sb.AppendLine(GenerateCreateScript(constraint));
            }
        }
        if (table.Indexes.Count > 0)
        {
            sb.AppendLine(NewCreateScriptPart);
            sb.AppendLine(INDEX_DOUBLE_STAR);
            sb.AppendLine(NewCreateScriptPart);
            foreach (var index in table.Indexes)
            {
                if (!index.IsPrimaryKey)
                    sb.AppendLine(GenerateCreateScript(index));
            }
        }
        if (table.Triggers.Count > 0)
        {
            sb.AppendLine(NewCreateScriptPart);
            sb.AppendLine(TRIGGER_DOUBLE_STAR);
            sb.AppendLine(NewCreateScriptPart);
            foreach (var trigger in table.Triggers)
            {
                sb.AppendLine(GenerateCreateScript(trigger));
            }
        }
        // The table part is reported only after all nested generators have reported theirs, so
        // listeners receive the CreateTable part last.
        OnUpdateScriptPartCreated(UpdateScriptType.CreateTable, table, uploadingSb.ToString());
        return sb.ToString();
    }

    /// <summary>
    /// Variant of table creation in which the create table statement holds only the primary key
    /// columns and their constraint, and every other column is added afterwards with its own alter
    /// table statement.
    /// </summary>
    protected override string GenerateCreateScriptWithColumnScriptsSeparately(TableMetadata table)
    {
        StringBuilder sb = new StringBuilder();
        StringBuilder uploadingSb = new StringBuilder();
        var tableFullQualifiedTableName = GetTableFullname(table, true);

        if (!MetadataOptions.SkipObjectExistenceCheck)
            sb.AppendLine($"if OBJECT_ID('{GetTableFullname(table, false)}') is null");
        sb.AppendLine($"create table {tableFullQualifiedTableName}");
        string c = "(";
        foreach (var constraint in table.Constraints)
        {
            if (constraint.ConstraintType == constTableConstraint_Type_PrimaryKey)
            {
                // The key's ColumnNames is split on bare commas and each name must equal a
                // ColumnName exactly. A name that matches no column leaves column null, and
                // reading its ColumnName then throws NullReferenceException.
                string[] columnList = constraint.ColumnNames.Split(',');
                for (var i = 0; i < columnList.Length; i++)
                {
                    var column = table.Columns.FirstOrDefault(col => col.ColumnName == columnList[i]);
                    sb.AppendLine($"{c}{$"{BeginQuote}{column.ColumnName}{EndQuote}"} {column.DataType} {((!String.IsNullOrWhiteSpace(column.Collation)) ? "collate " + column.Collation + " " : null)}{ApplyTimecharacteropusAfterTimestamps(column.ColumnDefault)}{((!String.IsNullOrWhiteSpace(column.IdentityDefinition)) ? $"{column.IdentityDefinition} " : null)}{((column.IsNullable) ? "null" : "not null")} {ApplyTimecharacteropusAfterTimestampsToDefault(column.ColumnDefault)}");
                    c = ",";
                }
                sb.AppendLine($"{c}constraint {BeginQuote}{constraint.ConstraintName}{EndQuote} {constraint.ConstraintType} ({constraint.GetColumnsString()})");
                c = ",";
            }
        }
        sb.Append(")");
        if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
        {
            sb.AppendLine();
            sb.Append(constBatchSeparator_GO);
        }
        // As in the simple variant, only the create table statement with its GO is reported as the
        // CreateTable part.
        uploadingSb.Append(sb.ToString());
        sb.AppendLine();

        if (table.Columns.Count > 0)
        {
            sb.AppendLine(NewCreateScriptPart);
            sb.AppendLine(COLUMN_DOUBLE_STAR);
            sb.AppendLine(NewCreateScriptPart);
            foreach (var column in table.Columns)
            {
                // Key columns already sit in the create table statement, so only non-key columns
                // get an alter table add script, each with its own if-not-exists guard.
                if (!column.IsPrimaryKey)
                    sb.AppendLine(GenerateCreateScript(column));
            }
        }
        if (table.Constraints.Count > 0)
        {
            sb.AppendLine(NewCreateScriptPart);
            sb.AppendLine(CONSTRAINT_DOUBLE_STAR);
            sb.AppendLine(NewCreateScriptPart);
            foreach (var constraint in table.Constraints)
            {
                if (constraint.ConstraintType != constTableConstraint_Type_PrimaryKey)
                    sb.AppendLine(GenerateCreateScript(constraint));
            }
        }
        if (table.Indexes.Count > 0)
        {
            sb.AppendLine(NewCreateScriptPart);
            sb.AppendLine(INDEX_DOUBLE_STAR);
            sb.AppendLine(NewCreateScriptPart);
            foreach (var index in table.Indexes)
            {
                if (!index.IsPrimaryKey)
                    sb.AppendLine(GenerateCreateScript(index));
            }
        }
        if (table.Triggers.Count > 0)
        {
            sb.AppendLine(NewCreateScriptPart);
            sb.AppendLine(TRIGGER_DOUBLE_STAR);
            sb.AppendLine(NewCreateScriptPart);
            foreach (var trigger in table.Triggers)
            {
                sb.AppendLine(GenerateCreateScript(trigger));
            }
        }
        OnUpdateScriptPartCreated(UpdateScriptType.CreateTable, table, uploadingSb.ToString());
        return sb.ToString();
    }

    /// <summary>
    /// Drops in the order triggers, non-key indexes, non-key constraints, non-key columns and
    /// finally the table. SQL Server refuses to drop a column that a constraint or index still
    /// references, so the dependent objects come first.
    /// </summary>
    public override string GenerateDropScript(TableMetadata table)
    {
        StringBuilder sb = new StringBuilder();
        var tableFullQualifiedTableName = GetTableFullname(table, true);
        // Triggers
        if (table.Triggers.Count > 0)
        {
            sb.AppendLine(NewCreateScriptPart);
            sb.AppendLine($"-- Remove Triggers");
            sb.AppendLine(NewCreateScriptPart);
            foreach (var trigger in table.Triggers)
            {
                sb.AppendLine(GenerateDropScript(trigger));
            }
        }
        // Indexes
        if (table.Indexes.Count > 0)
        {
            // The Remove Indexes banner is printed only when at least one non-key index exists,
            // unlike the trigger banner above.
            if (table.Indexes.Any(i => !i.IsPrimaryKey))
            {
                sb.AppendLine(NewCreateScriptPart);
                sb.AppendLine($"-- Remove Indexes");
                sb.AppendLine(NewCreateScriptPart);
            }
            foreach (var index in table.Indexes)
            {
                if (!index.IsPrimaryKey)
                    sb.AppendLine(GenerateDropScript(index));
            }
        }
        // Constraints
        if (table.Constraints.Count > 0)
        {
            if (table.Constraints.Any(c => c.ConstraintType != constTableConstraint_Type_PrimaryKey))
            {
                sb.AppendLine(NewCreateScriptPart);
                sb.AppendLine($"-- Remove Constraints");
                sb.AppendLine(NewCreateScriptPart);
            }
            foreach (var constraint in table.Constraints)
            {
                if (constraint.ConstraintType != constTableConstraint_Type_PrimaryKey)
                    sb.AppendLine(GenerateDropScript(constraint));
            }
        }

        // Columns
        if (table.Columns.Count > 0)
        {
            // Key columns are skipped because the key constraint is never dropped separately; they
            // disappear with the table.
            if (table.Columns.Any(c => !c.IsPrimaryKey))
            {
                sb.AppendLine(NewCreateScriptPart);
                sb.AppendLine($"-- Remove Columns");
                sb.AppendLine(NewCreateScriptPart);
            }
            foreach (var column in table.Columns)
            {
                if (!column.IsPrimaryKey)
                    sb.AppendLine(GenerateDropScript(column));
            }
        }
        // Only the drop table statement, with its guard and GO, is reported as the DropTable part;
        // the nested drop generators report their own parts.
        StringBuilder uploadingSb = new StringBuilder();
        if (!MetadataOptions.SkipObjectExistenceCheck)
            uploadingSb.AppendLine($"if OBJECT_ID('{GetTableFullname(table, false)}') is not null");
        uploadingSb.Append($"drop table {tableFullQualifiedTableName}");
        if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
        {
            uploadingSb.AppendLine();
            uploadingSb.Append(constBatchSeparator_GO);
        }

        sb.AppendLine(NewCreateScriptPart);
        sb.AppendLine($"-- Remove Table");
        sb.AppendLine(NewCreateScriptPart);

        sb.Append(uploadingSb);

        OnUpdateScriptPartCreated(UpdateScriptType.DropTable, table, uploadingSb.ToString());
        return sb.ToString();
    }

    /// <summary>
    /// Renames a table with sp_rename. The guard requires the old name to exist as a user table
    /// ('U') and the new name to be free in the same schema.
    /// </summary>
    public override string GenerateRenameScript(TableMetadata table, string newTableName)
    {
        StringBuilder sb = new StringBuilder();
        var tableFullQualifiedTableName = GetTableFullname(table, true);
        // Banner
        sb.AppendLine(NewCreateScriptPart);

        if (!MetadataOptions.SkipComments)
        {
            sb.AppendLine();
            sb.Append(GetCommentScript($"Rename table {tableFullQualifiedTableName} to {BeginQuote}{table.SchemaName}{EndQuote}.{BeginQuote}{newTableName}{EndQuote}"));
        }
        // Script with check
        sb.AppendLine();
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            sb.AppendLine($"if OBJECT_ID('{GetTableFullname(table, false)}', 'U') is not null and OBJECT_ID('{table.SchemaName}.{newTableName}', 'U') is null");
            // The guard line is followed by BEGIN_MARKER from the base class, appended without a
            // line break of its own.
            sb.Append($"{BEGIN_MARKER}");
        }
        // sp_rename takes the qualified old name but only the bare new name, so the table keeps
        // its schema.
        sb.AppendLine($"exec sp_rename N'{tableFullQualifiedTableName}', N'{newTableName}';");
        if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
            sb.AppendLine(constBatchSeparator_GO);
        sb.AppendLine();
        // Banner
        sb.Append(NewCreateScriptPart);

        return sb.ToString();
    }

    /// <summary>
    /// Builds a preview select of at most maxTopRowCount rows from the table as t0, with a left
    /// join for every foreign key. Each join gets the next alias, so two foreign keys give t1 and
    /// t2.
    /// </summary>
    public override string SelectQuery(TableMetadata table, int maxTopRowCount = 1000)
    {
        int i = 0;
        StringBuilder sbCTE = new StringBuilder();
        StringBuilder sbBig = new StringBuilder();
        sbCTE.AppendLine($"select top {maxTopRowCount}");
        // String.Join enumerates the Select at once, so each lambda sees the current value of i
        // before the following increment.
        sbCTE.AppendLine($"	{String.Join(", ", table.Columns.Select(c => $"t{i}.{BeginQuote}{c.ColumnName}{EndQuote}"))}");
        sbBig.AppendLine($"from {GetTableFullname(table, true)} as t{i}");
        i++;
        foreach (var constraint in table.Constraints)
        {
            if (constraint.ConstraintType == constTableConstraint_Type_ForeignKey)
            {
                string columns = null;
                // The referenced table is looked up through the base GetTables for the
                // constraint's reference schema, matching both schema and table name exactly.
                var referencedTable = GetTables(constraint.RefTableSchema).FirstOrDefault(t => t.SchemaName == constraint.RefTableSchema && t.TableName == constraint.RefTable);
                if (referencedTable != null)
                {
                    columns = String.Join(separator, referencedTable.Columns.Select(c => $"t{i}.{BeginQuote}{c.ColumnName}{EndQuote}"));
                }
                sbCTE.AppendLine($"\t, /* t{i} */ {columns}");
                // The join pairs the referenced RefColumn with the constraint's ColumnNames used
                // as one column name on t0.
                sbBig.AppendLine($"left join {BeginQuote}{constraint.RefTableSchema}{EndQuote}.{BeginQuote}{constraint.RefTable}{EndQuote} as t{i} on t{i}.{BeginQuote}{constraint.RefColumn}{EndQuote} = t0.{BeginQuote}{constraint.ColumnNames}{EndQuote}");
                i++;
            }
        }
        sbCTE.AppendLine(sbBig.ToString());
        return sbCTE.ToString();
    }

    /// <summary>
    /// Adds one column with alter table add, guarded by a sys.columns lookup on the name and the
    /// table's Object_ID. The column text is built the same way as inside create table.
    /// </summary>
    public override string GenerateCreateScript(ColumnMetadata column)
    {
        StringBuilder sb = new StringBuilder();
        var tableFullQualifiedTableName = GetTableFullname(column, true);
        if (!MetadataOptions.SkipObjectExistenceCheck)
            sb.AppendLine($"if not exists(SELECT 1 FROM SYS.COLUMNS WHERE Name = N'{column.ColumnName}' AND Object_ID = Object_ID(N'{GetTableFullname(column, false)}'))");
        sb.Append($"alter table {tableFullQualifiedTableName} add {BeginQuote}{column.ColumnName}{EndQuote} {column.DataType} {((!String.IsNullOrWhiteSpace(column.Collation)) ? "collate " + column.Collation + " " : null)}{ApplyTimecharacteropusAfterTimestamps(column.ColumnDefault)}{((!String.IsNullOrWhiteSpace(column.IdentityDefinition)) ? $"{column.IdentityDefinition} " : null)}{((column.IsNullable) ? "null" : "not null")} {ApplyTimecharacteropusAfterTimestampsToDefault(column.ColumnDefault)}");
        if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
        {
            sb.AppendLine();
            sb.Append(constBatchSeparator_GO);
        }
        OnUpdateScriptPartCreated(UpdateScriptType.CreateColumn, column, sb.ToString());
        return sb.ToString();
    }

    public override string GenerateAlterScript(ColumnMetadata column)
    {
        StringBuilder sb = new StringBuilder();
        var tableFullQualifiedTableName = GetTableFullname(column, true);
        // Key columns are never altered: the method returns null and reports nothing.
        if (column.IsPrimaryKey)
            return null;
        if (!MetadataOptions.SkipObjectExistenceCheck)
            sb.AppendLine($"if exists(SELECT 1 FROM SYS.COLUMNS WHERE Name = N'{column.ColumnName}' AND Object_ID = Object_ID(N'{GetTableFullname(column, false)}'))");
        // The alter text is the create text without the getdate-based timestamp fragment; a
        // default clause, if present, is still appended.
        sb.Append($"alter table {tableFullQualifiedTableName} alter column {BeginQuote}{column.ColumnName}{EndQuote} {column.DataType} {((!String.IsNullOrWhiteSpace(column.Collation)) ? "collate " + column.Collation + " " : null)}{((!String.IsNullOrWhiteSpace(column.IdentityDefinition)) ? $"{column.IdentityDefinition} " : null)}{((column.IsNullable) ? "null" : "not null")} {ApplyTimecharacteropusAfterTimestampsToDefault(column.ColumnDefault)}");
        if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
        {
            sb.AppendLine();
            sb.Append(constBatchSeparator_GO);
        }
        OnUpdateScriptPartCreated(UpdateScriptType.AlterColumn, column, sb.ToString());
        return sb.ToString();
    }

    /// <summary>
    /// Drops one column, guarded by the same sys.columns lookup used for creation, and reports the
    /// statement as a DropColumn part.
    /// </summary>
    public override string GenerateDropScript(ColumnMetadata column)
    {
        StringBuilder sb = new StringBuilder();
        var tableFullQualifiedTableName = GetTableFullname(column, true);
        if (!MetadataOptions.SkipObjectExistenceCheck)
            sb.AppendLine($"if exists(SELECT 1 FROM SYS.COLUMNS WHERE Name = N'{column.ColumnName}' AND Object_ID = Object_ID(N'{GetTableFullname(column, false)}'))");
        sb.Append($"alter table {tableFullQualifiedTableName} drop column {BeginQuote}{column.ColumnName}{EndQuote}");
        if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
        {
            sb.AppendLine();
            sb.Append(constBatchSeparator_GO);
        }
        OnUpdateScriptPartCreated(UpdateScriptType.DropColumn, column, sb.ToString());
        return sb.ToString();
    }

    /// <summary>
    /// Renames a column. COL_LENGTH returns null for a missing column, so the guard requires the
    /// old name to exist and the new name to be absent.
    /// </summary>
    public override string GenerateRenameScript(ColumnMetadata column, string newColumnName)
    {
        StringBuilder sb = new StringBuilder();
        var tableFullQualifiedTableName = GetTableFullname(column, true);
        // Banner
        sb.AppendLine(NewCreateScriptPart);

        if (!MetadataOptions.SkipComments)
        {
            sb.AppendLine();
            sb.Append(GetCommentScript($"Rename colum {tableFullQualifiedTableName}.{BeginQuote}{column.ColumnName}{EndQuote} to {tableFullQualifiedTableName}.{BeginQuote}{newColumnName}{EndQuote}"));
        }
        // Script with check
        sb.AppendLine();
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            sb.AppendLine($"if COL_LENGTH('{GetTableFullname(column, false)}', '{column.ColumnName}') is not null and COL_LENGTH('{GetTableFullname(column, false)}', '{newColumnName}') is null");
            sb.Append($"{BEGIN_MARKER}");
        }
        // The 'COLUMN' object type tells sp_rename that the qualified name ends in a column, and
        // the new name is given bare.
        sb.AppendLine($"exec sp_rename N'{tableFullQualifiedTableName}.{BeginQuote}{column.ColumnName}{EndQuote}', N'{newColumnName}', 'COLUMN';");
        if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
            sb.AppendLine(constBatchSeparator_GO);
        sb.AppendLine();
        // Banner
        sb.Append(NewCreateScriptPart);

        return sb.ToString();
    }

    /// <summary>
    /// Changes a column's type by copying its data through a temporary column named after the
    /// original with _new appended; for a column Price the helper is Price_new.
    /// </summary>
    public override string GenerateColumnChangeDataTypeScript(ColumnMetadata column, string newDataType)
    {
        StringBuilder sb = new StringBuilder();
        var tableFullQualifiedTableName = GetTableFullname(column, true);
        var newColumnName = $"{column.ColumnName}_new";
        // Banner
        sb.AppendLine(NewCreateScriptPart);

        if (!MetadataOptions.SkipComments)
        {
            sb.AppendLine();
            sb.Append(GetCommentScript($"Change colum {tableFullQualifiedTableName} {column.DataType} to {newDataType}"));
        }
        // Script with check
        sb.AppendLine();
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            sb.AppendLine($"if COL_LENGTH('{GetTableFullname(column, false)}', '{column.ColumnName}') is not null and COL_LENGTH('{GetTableFullname(column, false)}', '{newColumnName}') is null");
        }
        // Transfer
        if (column.IsPrimaryKey)
        {
            // For a key column the key constraint is dropped and re-added under the name PK_ plus
            // the table name, so this path only matches tables whose key uses that name. The new
            // column is filled, made not null, and renamed back before the key is restored.
            sb.Append($@"
alter table {tableFullQualifiedTableName} drop  constraint {BeginQuote}PK_{column.TableName}{EndQuote};
alter table {tableFullQualifiedTableName} add {BeginQuote}{newColumnName}{EndQuote} {newDataType};
update {tableFullQualifiedTableName} set {BeginQuote}{newColumnName}{EndQuote} = {BeginQuote}{column.ColumnName}{EndQuote};
alter table {tableFullQualifiedTableName} alter column {BeginQuote}{newColumnName}{EndQuote} {newDataType} not null;
alter table {tableFullQualifiedTableName} drop  column {BeginQuote}{column.ColumnName}{EndQuote};
exec sp_rename N'{tableFullQualifiedTableName}.{BeginQuote}{newColumnName}{EndQuote}', N'{column.ColumnName}', 'COLUMN';
alter table {tableFullQualifiedTableName} add constraint {BeginQuote}PK_{column.TableName}{EndQuote} primary key ({column.ColumnName});
");
        }
        else
        {
            // For other columns the old column is renamed to the helper name, a column with the
            // original name and the new type is added and filled through implicit conversion, and
            // the helper column is dropped.
            sb.Append($@"
exec sp_rename N'{tableFullQualifiedTableName}.{BeginQuote}{column.ColumnName}{EndQuote}', N'{newColumnName}', 'COLUMN';
alter table {tableFullQualifiedTableName} add {BeginQuote}{column.ColumnName}{EndQuote} {newDataType};
update {tableFullQualifiedTableName} set {BeginQuote}{column.ColumnName}{EndQuote} = {BeginQuote}{newColumnName}{EndQuote};
alter table {tableFullQualifiedTableName} drop  column {BeginQuote}{newColumnName}{EndQuote};
");
        }

        if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
            sb.AppendLine(constBatchSeparator_GO);
        sb.AppendLine();
        sb.Append(NewCreateScriptPart);

        return sb.ToString();
    }

    /// <summary>
    /// Moves a table onto a copy that has a new identity definition. The existing key names are
    /// renamed away, a table named with the _PK_new suffix is created from the opposite explorer's
    /// metadata, and the rows are switched into it. The two tables then swap names inside a named
    /// transaction.
    /// </summary>
    public override string GenerateIdentityToPrimaryKeyColumnScript(ColumnMetadata column, int seed, int increment, bool isCreateNewRowIdentityValueEnabled)
    {
        StringBuilder sb = new StringBuilder();
        var tableFullQualifiedTableName = GetTableFullname(column, true);
        // The layout of the new table comes from the table with the same name in the same schema,
        // seen through the column's explorer's OpositeMetadataExplorer.
        var oposite = column.Explorer.OpositeMetadataExplorer.GetTables(column.SchemaName);
        TableMetadata oppositeTable = oposite.FirstOrDefault(t => t.TableName == column.TableName);
        if (oppositeTable == null)
        {
            // When no such table exists, an empty string is returned and nothing is reported.
            return sb.ToString();
        }
        var childTableName = oppositeTable.TableName;
        // Removing the hyphens from a new Guid leaves 32 hex characters, which keeps the generated
        // variable and transaction names unique for each script.
        var generatedCode = Guid.NewGuid().ToString().Replace("-", "");
        var schemaName = column.SchemaName;
        var tableName = column.TableName;
        // Appended to the old constraint names and to the old table name, so the originals are
        // kept under a new name instead of being dropped.
        var migrationEndCharacters = "_2024";
        var newPrimaryKeyName = "_PK_new";
        // Banner
        sb.AppendLine(NewCreateScriptPart);

        if (!MetadataOptions.SkipComments)
        {
            sb.AppendLine();
            sb.Append(GetCommentScript($"Transfer IDENTITY to new PK {tableFullQualifiedTableName}.{BeginQuote}{column.ColumnName}{EndQuote}"));
        }
        sb.AppendLine($"declare @migration_{generatedCode} nvarchar(32) = N'{generatedCode}';");
        // Rename the key constraints of the original table so that the new table can take over their names
        foreach (var childConstraint in oppositeTable.Constraints)
        {
            if (childConstraint.ConstraintType == constTableConstraint_Type_PrimaryKey)
            {
                // Primary keys are renamed with the 'INDEX' type and a table-qualified name,
                // because the key is backed by an index on that table.
                sb.AppendLine($"if exists(select 1 from sys.objects where name = N'{childConstraint.ConstraintName}' AND object_id = OBJECT_ID(N'{childConstraint.SchemaName}.{childConstraint.TableName}')) exec sp_rename N'{childConstraint.SchemaName}.{childConstraint.TableName}.{childConstraint.ConstraintName}', N'{childConstraint.ConstraintName}{migrationEndCharacters}', 'INDEX';");
            }
            else if (childConstraint.ConstraintType == constTableConstraint_Type_ForeignKey)
            {
                // Foreign keys are renamed with the 'OBJECT' type by their bare name, since they
                // are schema-scoped objects.
                sb.AppendLine($"if exists(select 1 from sys.objects where name = N'{childConstraint.ConstraintName}' AND object_id = OBJECT_ID(N'{childConstraint.SchemaName}.{childConstraint.TableName}')) exec sp_rename N'{childConstraint.ConstraintName}', N'{childConstraint.ConstraintName}{migrationEndCharacters}', 'OBJECT';");
            }
        }
        // The new table is created only if no object with the suffixed name exists yet.
        sb.AppendLine($"if OBJECT_ID('{schemaName}.{tableName}{newPrimaryKeyName}') is null begin");
        // Create new table
        try
        {
            // The table, its columns, indexes, constraints and triggers are renamed in the shared
            // metadata so that the create script targets the suffixed name.
            oppositeTable.TableName = oppositeTable.TableName + newPrimaryKeyName;
            foreach (var newColumn in oppositeTable.Columns)
            {
                newColumn.TableName = oppositeTable.TableName;
            }
            foreach (var newIndex in oppositeTable.Indexes)
            {
                newIndex.TableName = oppositeTable.TableName;
            }
            foreach (var newConstraint in oppositeTable.Constraints)
            {
                newConstraint.TableName = oppositeTable.TableName;
            }
            foreach (var newTrigger in oppositeTable.Triggers)
            {
                newTrigger.TableName = oppositeTable.TableName;
            }
            // Splitting on GO and rejoining with line breaks removes the separators, because GO
            // cannot stand inside the begin...end block this text is placed in.
            sb.AppendLine(String.Join(Environment.NewLine, column.Explorer.GenerateCreateScript(oppositeTable).Split(new[] { constBatchSeparator_GO }, StringSplitOptions.None)));
        }
        finally
        {
            // Restore the original names of the table and its parts
            oppositeTable.TableName = childTableName;
            // The finally block puts the original table name back on the table and on every part,
            // even if script generation throws, so the shared metadata is not left pointing at the
            // suffixed name.
            foreach (var newColumn in oppositeTable.Columns)
            {
                newColumn.TableName = oppositeTable.TableName;
            }
            foreach (var newIndex in oppositeTable.Indexes)
            {
                newIndex.TableName = oppositeTable.TableName;
            }
            foreach (var newConstraint in oppositeTable.Constraints)
            {
                newConstraint.TableName = oppositeTable.TableName;
            }
            foreach (var newTrigger in oppositeTable.Triggers)
            {
                newTrigger.TableName = oppositeTable.TableName;
            }
        }
        var createdEndOfSql = sb.ToString();
        var defaultIdentityDefinition = "identity(1,1)";
        // Only the exact text identity(1,1) is replaced; with seed 1000 and increment 1 it becomes
        // identity(1000,1), and an identity written with other values stays as it was.
        var scriptWithIdentity = createdEndOfSql.Replace(defaultIdentityDefinition, $"identity({seed},{increment})").TrimEnd();
        sb.Clear();
        sb.AppendLine(scriptWithIdentity);

        // Closes the creation block, prints a progress message and prints the number of rows in
        // the new table that have a value in the key column.
        sb.AppendLine($@"end;
print 'migrálás {schemaName}.{tableName} -> {tableName}{newPrimaryKeyName}';
declare @rows_{generatedCode} int;
select @rows_{generatedCode} = count(*) from {schemaName}.{tableName}{newPrimaryKeyName} where {column.ColumnName} is not null;
print @rows_{generatedCode};");

        if (isCreateNewRowIdentityValueEnabled)
        {
            // Constraints are switched off during the switch. The identity is then reseeded to the
            // largest key value, or 0 for an empty table, so new rows continue after the moved
            // ones, and the constraints are revalidated with check.
            sb.AppendLine($@"alter table {schemaName}.{tableName}{newPrimaryKeyName} nocheck constraint all;
alter table {schemaName}.{tableName} switch to {schemaName}.{tableName}{newPrimaryKeyName};
declare @max_{generatedCode} bigint = (select isnull(max({column.ColumnName}), 0) from {schemaName}.{tableName}{newPrimaryKeyName});
dbcc checkident ('{schemaName}.{tableName}{newPrimaryKeyName}', reseed, @max_{generatedCode});
alter table {schemaName}.{tableName}{newPrimaryKeyName} with check check constraint all;");
        }
        else
        {
            // ALTER TABLE SWITCH moves the rows as a metadata operation; SQL Server requires the
            // target to be empty and to have a matching structure.
            sb.AppendLine($@"alter table {schemaName}.{tableName} switch to {schemaName}.{tableName}{newPrimaryKeyName};");
        }

        // Both renames run in one transaction named with the generated code, so the original table
        // name is taken over by the new table in one step.
        sb.Append($@"begin transaction migration_{generatedCode};
exec sp_rename N'{schemaName}.{tableName}', N'{tableName}{migrationEndCharacters}';
exec sp_rename N'{schemaName}.{tableName}{newPrimaryKeyName}', N'{tableName}';
commit transaction migration_{generatedCode};
");

        if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
            sb.AppendLine(constBatchSeparator_GO);

        sb.AppendLine();
        sb.Append(NewCreateScriptPart);
        return sb.ToString();
    }

    /// <summary>
    /// Copies one column's data into another table, pairing rows through an integrity column on
    /// each side. The destination column is created first; then matched rows are updated, and
    /// source rows with no match are inserted.
    /// </summary>
    public override string GenerateCopyScript(ColumnMetadata sourceColumn, ColumnMetadata sourceIntegrityColumn, TableMetadata destinationTable, string destinationColumnName, ColumnMetadata destinationIntegrityColumn)
    {
        // A separate ColumnMetadata is built so that the destination table and column name can be
        // set without changing sourceColumn itself.
        ColumnMetadata temporarySourceColumn = new ColumnMetadata(sourceColumn.Explorer, sourceColumn.SchemaName, sourceColumn.TableName, sourceColumn.ColumnName, sourceColumn.DataType, sourceColumn.IsNullable, sourceColumn.ColumnDefault, sourceColumn.Collation, sourceColumn.OrdinalPosition, sourceColumn.IsPrimaryKey, sourceColumn.IsForeignKey, sourceColumn.IdentityDefinition);
        temporarySourceColumn.TableName = destinationTable.TableName;
        temporarySourceColumn.ColumnName = destinationColumnName;

        StringBuilder sb = new StringBuilder();
        var tableFullQualifiedTableName = GetTableFullname(sourceColumn, true);
        var tableFullQualifiedTableNameDestination = GetTableFullname(temporarySourceColumn, true);
        var tableFullQualifiedTableNameIntegrityColumnSource = GetTableFullname(sourceIntegrityColumn, true);
        var tableFullQualifiedTableNameIntegrityColumnDestination = GetTableFullname(destinationIntegrityColumn, true);
        // Banner
        sb.AppendLine(NewCreateScriptPart);

        if (!MetadataOptions.SkipComments)
        {
            sb.AppendLine();
            sb.Append(GetCommentScript($"Transfer colum from {tableFullQualifiedTableName}.{BeginQuote}{sourceColumn.ColumnName}{EndQuote} to {tableFullQualifiedTableNameDestination}.{BeginQuote}{temporarySourceColumn.ColumnName}{EndQuote} based on {tableFullQualifiedTableNameIntegrityColumnSource}.{BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote} = {tableFullQualifiedTableNameIntegrityColumnDestination}.{BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote}"));
        }
        // Step 1: Create destination column
        sb.AppendLine();
        // The column create script reports its own CreateColumn part as a side effect of being
        // embedded here.
        sb.AppendLine(GenerateCreateScript(temporarySourceColumn));
        // Script with check
        if (sourceIntegrityColumn.IsPrimaryKey)
        {
            // When the source integrity column is a primary key, the destination's constraints are
            // switched off during the copy and switched back on with check afterwards.
            sb.AppendLine($"alter table {tableFullQualifiedTableNameDestination} nocheck constraint all;");
            if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
                sb.AppendLine(constBatchSeparator_GO);
        }
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            sb.AppendLine();
            sb.AppendLine($"if exists(SELECT 1 FROM SYS.COLUMNS WHERE Name = N'{sourceColumn.ColumnName}' AND Object_ID = Object_ID(N'{sourceColumn.SchemaName}.{sourceColumn.TableName}'))");
            sb.Append($"{BEGIN_MARKER}");
        }
        // Rows whose integrity values match get the source value. The join compares unqualified
        // column names, so the two integrity column names must each resolve to one table.
        sb.Append($"update {tableFullQualifiedTableNameDestination} set {BeginQuote}{destinationColumnName}{EndQuote} = {BeginQuote}{sourceColumn.ColumnName}{EndQuote} from {tableFullQualifiedTableNameDestination} inner join {tableFullQualifiedTableName} on {BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote} = {BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote};");
        // Source rows whose integrity value has no counterpart in the destination are inserted
        // with just the integrity value and the copied value.
        sb.Append($@"
insert into {tableFullQualifiedTableNameDestination} ({BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote}{separator}{BeginQuote}{destinationColumnName}{EndQuote}) select {BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote}{separator}{BeginQuote}{sourceColumn.ColumnName}{EndQuote} from {tableFullQualifiedTableName} where not exists (select 1 from {tableFullQualifiedTableNameDestination} where {BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote} = {BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote});");
        // END_MARKER closes the BEGIN_MARKER written after the existence guard, and both appear
        // only when the guard is enabled.
        if (!MetadataOptions.SkipObjectExistenceCheck)
            sb.AppendLine(END_MARKER);
        if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
            sb.AppendLine(constBatchSeparator_GO);
        if (sourceIntegrityColumn.IsPrimaryKey)
        {
            sb.AppendLine();
            sb.AppendLine($"alter table {tableFullQualifiedTableNameDestination} with check check constraint all;");
            if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
                sb.AppendLine(constBatchSeparator_GO);
        }
        sb.AppendLine();
        sb.Append(NewCreateScriptPart);
        return sb.ToString();
    }

    /// <summary>
    /// Builds an alter table add constraint statement, with CheckStatus placed verbatim between the
    /// table name and add.
    /// </summary>
    public override string GenerateCreateScript(ConstraintMetadata constraint)
    {
        StringBuilder sb = new StringBuilder();
        var tableFullQualifiedTableName = GetTableFullname(constraint, true);
        var notForReplication = constraint.IsNotForReplication ? " not for replication" : null;
        if (!MetadataOptions.SkipObjectExistenceCheck)
            sb.AppendLine($"if not exists(select 1 from sys.objects where name = N'{constraint.ConstraintName}' AND object_id = OBJECT_ID(N'{GetTableFullname(constraint, false)}'))");
        if (constraint.ConstraintType == constTableConstraint_Type_ForeignKey)
        {
            // For foreign keys the referenced table carries its schema unless SkipSchemaName is
            // set, and NOT FOR REPLICATION is appended when the constraint has it.
            sb.Append($"alter table {tableFullQualifiedTableName} {constraint.CheckStatus} add constraint {BeginQuote}{constraint.ConstraintName}{EndQuote} {constraint.ConstraintType} ({constraint.GetColumnsString()}) REFERENCES {(MetadataOptions.SkipSchemaName ? null : BeginQuote + constraint.RefTableSchema + EndQuote + ".")}{BeginQuote}{constraint.RefTable}{EndQuote}({BeginQuote}{constraint.RefColumn}{EndQuote}){notForReplication}");
        }
        else if (constraint.ConstraintType == constTableConstraint_Type_Check)
        {
            // Check conditions pass through ApplyOracleFunctions before they are written.
            sb.Append($"alter table {tableFullQualifiedTableName} {constraint.CheckStatus} add constraint {BeginQuote}{constraint.ConstraintName}{EndQuote} {constraint.ConstraintType} ({ApplyOracleFunctions(constraint.CheckCondition)})");
        }
        else
        {
            // A not null constraint or a primary key yields null and no report; keys are written
            // inside create table instead.
            if (constraint.ConstraintType == "not null")
                return null;
            if (constraint.ConstraintType == constTableConstraint_Type_PrimaryKey)
                return null;
            sb.Append($"alter table {tableFullQualifiedTableName} {constraint.CheckStatus} add constraint {BeginQuote}{constraint.ConstraintName}{EndQuote} {constraint.ConstraintType} ({constraint.GetColumnsString()})");
        }
        if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
        {
            sb.AppendLine();
            sb.Append(constBatchSeparator_GO);
        }
        OnUpdateScriptPartCreated(UpdateScriptType.CreateConstraint, constraint, sb.ToString());
        return sb.ToString();
    }

    /// <summary>
    /// Drops a non-key constraint, guarded by a sys.objects lookup by name within the table. A
    /// primary key returns null and is not reported.
    /// </summary>
    public override string GenerateDropScript(ConstraintMetadata constraint)
    {
        StringBuilder sb = new StringBuilder();
        var tableFullQualifiedTableName = GetTableFullname(constraint, true);
        if (constraint.ConstraintType == constTableConstraint_Type_PrimaryKey)
            return null;
        if (!MetadataOptions.SkipObjectExistenceCheck)
            sb.AppendLine($"if exists(select 1 from sys.objects where name = N'{constraint.ConstraintName}' AND object_id = OBJECT_ID(N'{GetTableFullname(constraint, false)}'))");
        sb.Append($"alter table {tableFullQualifiedTableName} drop constraint {BeginQuote}{constraint.ConstraintName}{EndQuote}");
        if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
        {
            sb.AppendLine();
            sb.Append(constBatchSeparator_GO);
        }
        OnUpdateScriptPartCreated(UpdateScriptType.DropConstraint, constraint, sb.ToString());
        return sb.ToString();
    }

    public override string GenerateRenameScript(ConstraintMetadata constraint, string newConstraintName)
    {
        StringBuilder sb = new StringBuilder();
        var tableFullQualifiedTableName = GetTableFullname(constraint, true);
        // Banner
        sb.AppendLine(NewCreateScriptPart);

        if (!MetadataOptions.SkipComments)
        {
            sb.AppendLine();
            sb.Append(GetCommentScript($"Rename constraint {tableFullQualifiedTableName}.{BeginQuote}{constraint.ConstraintName}{EndQuote} to {tableFullQualifiedTableName}.{BeginQuote}{newConstraintName}{EndQuote}"));
        }
        // Script with check
        sb.AppendLine();
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            sb.AppendLine($"if exists(select 1 from sys.objects where name = N'{constraint.ConstraintName}' AND object_id = OBJECT_ID(N'{GetTableFullname(constraint, false)}')) AND NOT exists(select 1 from sys.objects where name = N'{newConstraintName}' AND object_id = OBJECT_ID(N'{GetTableFullname(constraint, false)}'))");
            sb.Append($"{BEGIN_MARKER}");
        }
        // sp_rename is given the schema-qualified constraint name and the bare new name.
        sb.AppendLine($"EXEC sp_rename '{constraint.SchemaName}.{constraint.ConstraintName}', '{newConstraintName}';");
        if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
            sb.AppendLine(constBatchSeparator_GO);
        sb.AppendLine();
        // Banner
        sb.Append(NewCreateScriptPart);

        return sb.ToString();
    }

    public override string GenerateCreateScript(IndexMetadata index)
    {
        StringBuilder sb = new StringBuilder();
        var tableFullQualifiedTableName = GetTableFullname(index, true);
        // Key indexes yield an empty string rather than null and are not reported, because the
        // primary key constraint creates them.
        if (!index.IsPrimaryKey)
        {
            if (!MetadataOptions.SkipObjectExistenceCheck)
                sb.AppendLine($"if not exists(select name from sys.indexes where name = N'{index.IndexName}' AND object_id = OBJECT_ID(N'{GetTableFullname(index, false)}'))");
            // The statement is create, then unique or nothing, then the index type and the name; a
            // unique NONCLUSTERED index IX on T gives create unique NONCLUSTERED index [IX] on
            // T(...).
            sb.Append($"create {GetIndexUnique(index)} {index.IndexType} index {BeginQuote}{index.IndexName}{EndQuote} on {tableFullQualifiedTableName}({index.GetColumnsString()})");
            if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
            {
                sb.AppendLine();
                sb.Append(constBatchSeparator_GO);
            }
            OnUpdateScriptPartCreated(UpdateScriptType.CreateIndex, index, sb.ToString());
        }
        return sb.ToString();
    }

    public override string GenerateDropScript(IndexMetadata index)
    {
        StringBuilder sb = new StringBuilder();
        var tableFullQualifiedTableName = GetTableFullname(index, true);
        // As for creation, key indexes produce an empty string and no DropIndex report.
        if (!index.IsPrimaryKey)
        {
            if (!MetadataOptions.SkipObjectExistenceCheck)
                sb.AppendLine($"if exists(select name from sys.indexes where name = N'{index.IndexName}' AND object_id = OBJECT_ID(N'{GetTableFullname(index, false)}'))");
            sb.Append($"drop index {BeginQuote}{index.IndexName}{EndQuote} on {tableFullQualifiedTableName}");
            if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
            {
                sb.AppendLine();
                sb.Append(constBatchSeparator_GO);
            }
            OnUpdateScriptPartCreated(UpdateScriptType.DropIndex, index, sb.ToString());
        }
        return sb.ToString();
    }

    public override string GenerateCreateScript(TriggerMetadata trigger)
    {
        StringBuilder sb = new StringBuilder();
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            // With SkipSchemaName the guard and the statement both use the unqualified trigger
            // name, so object resolution follows the executing user's default schema.
            if (MetadataOptions.SkipSchemaName)
                sb.AppendLine($"if OBJECT_ID('{trigger.TriggerName}', 'TR') is null");
            else
                sb.AppendLine($"if OBJECT_ID('{trigger.SchemaName}.{trigger.TriggerName}', 'TR') is null");
        }
        // The header is create trigger, the target table, Timing, the event list from
        // GetTriggerTiming, then as and the stored body.
        if (MetadataOptions.SkipSchemaName)
            sb.Append($"create trigger {BeginQuote}{trigger.TriggerName}{EndQuote} on {BeginQuote}{trigger.TableName}{EndQuote} {trigger.Timing} {GetTriggerTiming(trigger)} as {trigger.Definition}");
        else
            sb.Append($"create trigger {BeginQuote}{trigger.SchemaName}{EndQuote}.{BeginQuote}{trigger.TriggerName}{EndQuote} on {BeginQuote}{trigger.SchemaName}{EndQuote}.{BeginQuote}{trigger.TableName}{EndQuote} {trigger.Timing} {GetTriggerTiming(trigger)} as {trigger.Definition}");

        if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
        {
            sb.AppendLine();
            sb.Append(constBatchSeparator_GO);
        }
        OnUpdateScriptPartCreated(UpdateScriptType.CreateTrigger, trigger, sb.ToString());
        return sb.ToString();
    }

    public override string GenerateDropScript(TriggerMetadata trigger)
    {
        StringBuilder sb = new StringBuilder();
        if (!MetadataOptions.SkipObjectExistenceCheck)
        {
            if (MetadataOptions.SkipSchemaName)
                sb.AppendLine($"if OBJECT_ID('{trigger.TriggerName}', 'TR') is not null");
            else
                sb.AppendLine($"if OBJECT_ID('{trigger.SchemaName}.{trigger.TriggerName}', 'TR') is not null");
        }
        // The drop uses the same qualification rule as the creation above, so a trigger created
        // with SkipSchemaName is also dropped by its bare name.
        if (MetadataOptions.SkipSchemaName)
            sb.Append($"drop trigger {BeginQuote}{trigger.TriggerName}{EndQuote}");
        else
            sb.Append($"drop trigger {BeginQuote}{trigger.SchemaName}{EndQuote}.{BeginQuote}{trigger.TriggerName}{EndQuote}");
        if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
        {
            sb.AppendLine();
            sb.Append(constBatchSeparator_GO);
        }
        OnUpdateScriptPartCreated(UpdateScriptType.DropTrigger, trigger, sb.ToString());
        return sb.ToString();
    }

    public override string GenerateCreateScript(FunctionMetadata function)
    {
        StringBuilder sb = new StringBuilder();
        if (!MetadataOptions.SkipObjectExistenceCheck)
            sb.AppendLine($"if OBJECT_ID('{GetTableFullname(function, false)}', '{function.FunctionType}') is null");
        // The stored definition is emitted verbatim, so the function is recreated exactly as its
        // text reads, including its own create keyword.
        sb.Append($"{function.Definition}");
        if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
        {
            sb.AppendLine();
            sb.Append(constBatchSeparator_GO);
        }
        OnUpdateScriptPartCreated(UpdateScriptType.CreateFunction, function, sb.ToString());
        return sb.ToString();
    }

    public override string GenerateDropScript(FunctionMetadata function)
    {
        StringBuilder sb = new StringBuilder();
        var tableFullQualifiedTableName = GetTableFullname(function, true);
        if (!MetadataOptions.SkipObjectExistenceCheck)
            sb.AppendLine($"if OBJECT_ID('{GetTableFullname(function, false)}', '{function.FunctionType}') is not null");
        sb.Append($"drop function {tableFullQualifiedTableName}");
        if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
        {
            sb.AppendLine();
            sb.Append(constBatchSeparator_GO);
        }
        OnUpdateScriptPartCreated(UpdateScriptType.DropFunction, function, sb.ToString());
        return sb.ToString();
    }

    /// <summary>
    /// Builds a sample call. Scalar functions (FN) are selected directly and table-valued functions
    /// (IF, TF) with select *; any other type throws NotSupportedException.
    /// </summary>
    public override string SelectQuery(FunctionMetadata function)
    {
        string startAsLine = null;
        switch (function.FunctionType)
        {
            case "FN":
                // ArgumentTypes is inserted verbatim as the argument list, so the call text shows
                // whatever the metadata holds for it.
                startAsLine = $"select {GetTableFullname(function, true)}({function.ArgumentTypes});";
                break;
            case "IF":
            case "TF":
                startAsLine = $"select * from {GetTableFullname(function, true)}({function.ArgumentTypes});";
                break;
            default:
                throw new NotSupportedException(function.FunctionType);
        }

        return startAsLine;
    }

    public override string GenerateCreateScript(StoredProcedureMetadata storedProcedure)
    {
        StringBuilder sb = new StringBuilder();
        if (!MetadataOptions.SkipObjectExistenceCheck)
            sb.AppendLine($"if OBJECT_ID('{GetTableFullname(storedProcedure, false)}', 'P') is null");
        // The procedure definition is emitted verbatim; the 'P' type code limits the guard to
        // stored procedures.
        sb.Append($"{storedProcedure.Definition}");
        if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
        {
            sb.AppendLine();
            sb.Append(constBatchSeparator_GO);
        }
        OnUpdateScriptPartCreated(UpdateScriptType.CreateStoredProcedure, storedProcedure, sb.ToString());
        return sb.ToString();
    }

    public override string GenerateDropScript(StoredProcedureMetadata storedProcedure)
    {
        StringBuilder sb = new StringBuilder();
        var tableFullQualifiedTableName = GetTableFullname(storedProcedure, true);
        if (!MetadataOptions.SkipObjectExistenceCheck)
            sb.AppendLine($"if OBJECT_ID('{GetTableFullname(storedProcedure, false)}', 'P') is not null");
        sb.Append($"drop procedure {tableFullQualifiedTableName}");
        if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
        {
            sb.AppendLine();
            sb.Append(constBatchSeparator_GO);
        }
        OnUpdateScriptPartCreated(UpdateScriptType.DropStoredProcedure, storedProcedure, sb.ToString());
        return sb.ToString();
    }

    public override string SelectQuery(StoredProcedureMetadata storedProcedure)
    {
        string startAsLine = null;
        // The exec line uses the qualified procedure name followed by ArgumentTypes in
        // parentheses.
        startAsLine = $"exec {GetTableFullname(storedProcedure, true)}({storedProcedure.ArgumentTypes});";
        return startAsLine;
    }

    public override string GenerateCreateScript(ViewMetadata view)
    {
        StringBuilder sb = new StringBuilder();
        // Unlike the other create generators, views get no existence guard; the definition is
        // emitted as stored.
        sb.Append($"{view.Definition}");
        if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
        {
            sb.AppendLine();
            sb.Append(constBatchSeparator_GO);
        }
        OnUpdateScriptPartCreated(UpdateScriptType.CreateView, view, sb.ToString());
        return sb.ToString();
    }

    public override string GenerateDropScript(ViewMetadata view)
    {
        StringBuilder sb = new StringBuilder();
        var tableFullQualifiedTableName = GetTableFullname(view, true);
        // The drop is guarded by OBJECT_ID with the 'V' view type code and reported as a DropView
        // part.
        if (!MetadataOptions.SkipObjectExistenceCheck)
            sb.AppendLine($"if OBJECT_ID('{GetTableFullname(view, false)}', 'V') is not null");
        sb.Append($"drop view {tableFullQualifiedTableName}");
        if (!MetadataOptions.Skip_MSSQL_GoBatchSeparator)
        {
            sb.AppendLine();
            sb.Append(constBatchSeparator_GO);
        }
        OnUpdateScriptPartCreated(UpdateScriptType.DropView, view, sb.ToString());
        return sb.ToString();
    }

    /// <summary>
    /// Runs each select in the input against this database and turns every returned row into an
    /// insert statement for the table named in that select. When key columns are given, each insert
    /// is guarded by an if-not-exists check on them.
    /// </summary>
    public override string GenerateInsertQueriesFromSelectQueryInSourceDatabase(string selectQueries, string skipInsertIfExistsColumns = null)
    {
        if (String.IsNullOrWhiteSpace(selectQueries))
        {
            // Blank input is the only case that returns null, since the banner below always leaves
            // the builder non-empty.
            return null;
        }
        StringBuilder sb = new StringBuilder();
        sb.AppendLine(NewCreateScriptPart);
        if (!MetadataOptions.SkipComments)
        {
            sb.AppendLine();
            sb.Append(GetCommentScript($"The script includes all table data included in the query:\r\n\r\n{selectQueries};"));
        }
        // Statements are split by the base SplitSql, and a statement whose table name cannot be
        // extracted is skipped without running it.
        foreach (var item in BaseMetadataExplorer.SplitSql(selectQueries))
        {
            var tableName = BaseMetadataExplorer.TryExtractTableNameFromSelectQuery(item, BeginQuote, EndQuote);
            if (!String.IsNullOrWhiteSpace(tableName))
            {
                DataTable dt = ExecuteQuery(item);
                // A result with no columns or no rows adds nothing, not even a banner.
                if (dt.Columns.Count > 0 && dt.Rows.Count > 0)
                {
                    // The column list is built once per result and reused for every row, so each
                    // insert names the columns in result-set order.
                    string columns = String.Join(separator, dt.Columns.Cast<DataColumn>().Select(c => $"{BeginQuote}{c.ColumnName}{EndQuote}").ToList());
                    var skipInsertIfExistsDataColumns = ResolveSkipInsertIfExistsColumnsForData(dt, skipInsertIfExistsColumns);
                    sb.AppendLine();
                    sb.AppendLine($"{TABLE_DOUBLE_STAR}");
                    sb.AppendLine($"{BEGIN_MARKER}");
                    try
                    {
                        foreach (DataRow rows in dt.Rows)
                        {
                            // Values are rendered in the same column order as the column list,
                            // through GetValueCommaSeparatedLiteral.
                            string values = String.Join(separator, dt.Columns.Cast<DataColumn>().Select(c => GetValueCommaSeparatedLiteral(rows[c]).ToString()).ToList());
                            if (skipInsertIfExistsDataColumns.Length > 0)
                            {
                                var ifNotExistsWhere = BuildWhereClauseForIfNotExistsInsert(skipInsertIfExistsDataColumns, rows);
                                // With key column Id, a row with Id 1 and Name A gives if not
                                // exists (select 1 from the table where [Id] = 1), followed by the
                                // insert it guards.
                                sb.AppendLine($@"if not exists (select 1 from {tableName} where {ifNotExistsWhere})");
                                sb.AppendLine($"insert into {tableName} ({columns})values({values});");
                            }
                            else
                            {
                                sb.AppendLine($"insert into {tableName} ({columns})values({values});");
                            }
                        }
                    }
                    finally
                    {
                        sb.AppendLine($"{END_MARKER}");
                    }
                }
            }
        }
        sb.AppendLine();
        sb.Append(NewCreateScriptPart);
        // The trailing newlines and whitespace after the final banner are trimmed from the
        // returned script.
        return sb.Length > 0 ? sb.ToString().TrimEnd() : null;
    }
    #endregion
}
