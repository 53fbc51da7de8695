/*
 * Reads schema metadata from an Oracle database through its data dictionary views and turns
 * metadata objects back into script text. Each GetAll* method opens its own connection with
 * GetConnection and runs one dictionary query. When MetadataOptions.IgnoreSchema_Oracle_Systems is
 * set, the query is narrowed by an extra owner filter, and each row is mapped to a metadata
 * object; index and constraint rows are merged by name. The script generators read MetadataOptions
 * flags such as SkipObjectExistenceCheck, SkipComments, SkipQuotes and SkipSchemaName. These flags
 * choose between a form guarded by an "if (@creationDate ...)" prefix and a plain statement. The
 * create, drop and alter generators also pass their text to OnUpdateScriptPartCreated, and the
 * table-level generators build their output by calling the per-object generators.
 */
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using Oracle.ManagedDataAccess.Client;
using System.Data;
using System.Data.Common;
using System.Text;





namespace App.SqlServer
{
    /// <summary>
    /// Manages Oracle metadata.
    /// </summary>
    internal class OracleMetadataExplorer : BaseMetadataExplorer, IMetadataExplorer
    {
        const string CASCADE = "CASCADE";
        /// <summary>
        /// These texts are compared with ConstraintMetadata.ConstraintType. The table generators
        /// write PRIMARY_KEY constraints inside CREATE TABLE and script every other type as a
        /// separate statement.
        /// </summary>
        const string PRIMARY_KEY = "PRIMARY KEY";
        const string FOREIGN_KEY = "FOREIGN KEY";
        const string CHECK = "CHECK";

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="metadataOptions"></param>
        public OracleMetadataExplorer(string connectionString, IMetadataOptions metadataOptions) : base(connectionString, metadataOptions)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="databaseConnection"></param>
        /// <param name="metadataOptions"></param>
        public OracleMetadataExplorer(IDatabaseConnection databaseConnection, IMetadataOptions metadataOptions) : base(databaseConnection, metadataOptions)
        {
        }

        #region abstract methods

        /// <summary>
        /// Creates the connection string from the database connection informations.
        /// </summary>
        /// <param name="databaseConnection"></param>
        /// <returns></returns>
        protected override string GetConnectionString(IDatabaseConnection databaseConnection)
        {
            // Login and password come straight from the connection description. The timeout is the
            // base default rounded to whole seconds, so a 30.4 second default gives 30. Pooling
            // lets the many short-lived connections opened by GetConnection reuse physical
            // connections.
            var connectionStringBuilder = new OracleConnectionStringBuilder
            {
                UserID = databaseConnection.Login,
                Password = databaseConnection.Password,
                ConnectionTimeout = (int)Math.Round(BaseMetadataExplorer.DEFAULT_CONNECTION_TIMEOUT.TotalSeconds, 0),
                Pooling = true
            };

            // UseSid selects a full TNS descriptor that names the database as a SID. Otherwise the
            // easy-connect form host:port/name is used, so server db1, port 1521 and database ORCL
            // give "db1:1521/ORCL".
            if (databaseConnection.UseSid)
            {
                connectionStringBuilder.DataSource =
                    "(DESCRIPTION=" +
                    "(ADDRESS=" +
                    $"(PROTOCOL=TCP)(HOST={databaseConnection.ServerName})(PORT={databaseConnection.Port})" +
                    ")" +
                    $"(CONNECT_DATA=(SID={databaseConnection.DatabaseName}))" +
                    ")";
            }
            else
            {
                connectionStringBuilder.DataSource =
                    $"{databaseConnection.ServerName}:{databaseConnection.Port}/" +
                    $"{databaseConnection.DatabaseName}";
            }

            // The builder serialises user, password, timeout, pooling and data source into a
            // single connection string, which the base class stores as ConnectionString.
            return connectionStringBuilder.ConnectionString;
        }

        /// <summary>
        /// Gets the database name.
        /// </summary>
        /// <returns></returns>
        protected override string GetDatabaseName()
        {
            // The stored connection string is parsed again, and its Data Source is returned as the
            // database name. The result is therefore the host:port/name text or the whole
            // descriptor, not a bare database name.
            var builder = new OracleConnectionStringBuilder(ConnectionString);

            return builder.DataSource;
        }

        /// <summary>
        /// Gets all schemas.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<SchemaMetadata> GetAllSchemas()
        {
            // The list is filled while the reader is open and returned only after the connection
            // has been disposed.
            var result = new List<SchemaMetadata>();

            using (var connection = GetConnection())
            {
                string? ignoreSchemas = null;
                // This filter leaves out a fixed list of three owners by name. The other GetAll*
                // methods instead use the ORACLE_MAINTAINED flag from ALL_USERS.
                if (MetadataOptions.IgnoreSchema_Oracle_Systems)
                {
                    ignoreSchemas = "where    OWNER NOT IN ('SYS', 'SYSTEM', 'BLAULICHT_360_SYS')";
                }

                // Grouping DBA_OBJECTS by OWNER yields each owner that has at least one object
                // exactly once, in name order. A user who owns no objects is not returned as a
                // schema. DBA_OBJECTS is a DBA view, so the login needs the privilege to read it.
                using (var cmd = new OracleCommand(
                    "select   OWNER " +
                    "from     SYS.DBA_OBJECTS " +
                    $"{ignoreSchemas}" +
                    "group by OWNER " +
                    "order by OWNER", connection))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // OWNER is the only selected column, so ordinal 0 is the schema name.
                            var schemaName = reader.GetString(0);

                            result.Add(new SchemaMetadata(this, schemaName));
                        }
                    }
                }
            }

            // AsReadOnly wraps the list, so callers cannot add or remove schemas through the
            // returned sequence.
            return result.AsReadOnly();
        }

        /// <summary>
        /// Gets all tables.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<TableMetadata> GetAllTables()
        {
            // One TableMetadata is created per ALL_TABLES row. The schema comes from OWNER and the
            // name from TABLE_NAME.
            var result = new List<TableMetadata>();

            using (var connection = GetConnection())
            {
                string? ignoreSchemas = null;
                if (MetadataOptions.IgnoreSchema_Oracle_Systems)
                {
                    // The condition starts with "and" because it follows the TEMPORARY filter. It
                    // leaves out objects owned by the users that Oracle itself maintains.
                    ignoreSchemas = "and      OWNER not in (select USERNAME from ALL_USERS where ORACLE_MAINTAINED = 'Y')";
                }

                // ALL_TABLES lists only tables the current login can access, so the result depends
                // on its privileges. TEMPORARY = 'N' leaves out temporary tables, and rows come
                // ordered by owner and then table name.
                using (var cmd = new OracleCommand(
                    "select TABLE_NAME as TABLE_NAME, " +
                           "OWNER as TABLE_SCHEMA " +
                    "from ALL_TABLES " +
                    $"where TEMPORARY = 'N' " +
                    $"{ignoreSchemas} " +
                    "order by OWNER, TABLE_NAME", connection))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The select list puts the name at ordinal 0 and the owner at ordinal
                            // 1, so the reads are crossed here.
                            var schemaName = reader.GetString(1);
                            var tableName = reader.GetString(0);

                            result.Add(new TableMetadata(this, schemaName, tableName));
                        }
                    }
                }
            }

            return result.AsReadOnly();
        }

        /// <summary>
        /// Gets all columns.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<ColumnMetadata> GetAllColumns()
        {
            // Each column of each accessible table becomes one ColumnMetadata, ordered by schema,
            // table and COLUMN_ID.
            var result = new List<ColumnMetadata>();

            using (var connection = GetConnection())
            {
                string? ignoreSchemas = null;
                if (MetadataOptions.IgnoreSchema_Oracle_Systems)
                {
                    // This text starts with "where" because the column query has no other where
                    // clause to append to.
                    ignoreSchemas = "where    sysTabCol.OWNER not in (select USERNAME from ALL_USERS where ORACLE_MAINTAINED = 'Y')";
                }

                // DATA_TYPE is built in SQL. A built-in type other than DATE gets a size suffix:
                // DECIMAL precision 10 and scale 2 gives "DECIMAL(10,2)", and VARCHAR2 length 50
                // gives "VARCHAR2(50)". Other types stay bare, because CONCAT with NULL returns
                // the type alone. Types with an owner, and DATE, keep the raw name. The two scalar
                // subqueries return '1' when the column belongs to a 'P' (primary key) or an 'R'
                // (foreign key) constraint of the same owner and table, and NULL otherwise.
                using (var cmd = new OracleCommand(
                    "select   sysTabCol.OWNER as TABLE_SCHEMA, " +
                    "         sysTabCol.TABLE_NAME as TABLE_NAME, " +
                    "         sysCons.TABLE_NAME as REF_TABLE_NAME, " +
                    "         sysTabCol.COLUMN_NAME as COLUMN_NAME, " +
                    "         (CASE " +
                    "             WHEN LOWER(sysTabCol.DATA_TYPE) != 'date' AND sysTabCol.DATA_TYPE_OWNER IS NULL THEN " +
                    "                 concat(sysTabCol.DATA_TYPE, " +
                    "                        case lower(sysTabCol.DATA_TYPE) " +
                    "                            when 'decimal' then concat(concat('(',TO_CHAR(sysTabCol.DATA_PRECISION)), concat(',',concat(TO_CHAR(sysTabCol.DATA_SCALE),')'))) " +
                    "                            when 'varchar2' then concat(concat('(',TO_CHAR(sysTabCol.DATA_LENGTH)),')') " +
                    "                            else NULL " +
                    "                        end) " +
                    "             WHEN LOWER(sysTabCol.DATA_TYPE) != 'date' AND sysTabCol.DATA_TYPE_OWNER IS NOT NULL THEN " +
                    "                  sysTabCol.DATA_TYPE " +
                    "             WHEN LOWER(sysTabCol.DATA_TYPE) = 'date' THEN " +
                    "                  sysTabCol.DATA_TYPE " +
                    "             ELSE NULL " +
                    "          END) as DATA_TYPE, " +
                    "         sysTabCol.NULLABLE as IS_NULLABLE, " +
                    "         sysTabCol.DATA_DEFAULT as COLUMN_DEFAULT, " +
                    "         sysTabCol.COLLATION as COLLATION, " +
                    "         sysTabCol.COLUMN_ID as ORDINAL_POSITION, " +
                    "         (select   CASE WHEN CONSTRAINT_TYPE = 'P' THEN '1' ELSE NULL END " +
                    "          from     SYS.ALL_CONS_COLUMNS sysConsCol " +
                    "                   left outer join " +
                    "                   SYS.ALL_CONSTRAINTS sysCons " +
                    "                   on sysConsCol.OWNER = sysCons.OWNER " +
                    "                   and sysConsCol.TABLE_NAME = sysCons.TABLE_NAME " +
                    "                   and sysConsCol.CONSTRAINT_NAME = sysCons.CONSTRAINT_NAME " +
                    "          where    sysCons.CONSTRAINT_TYPE = 'P' " +
                    "          and      sysConsCol.OWNER = sysTabCol.OWNER " +
                    "          and      sysConsCol.TABLE_NAME = sysTabCol.TABLE_NAME " +
                    "          and      sysConsCol.COLUMN_NAME = sysTabCol.COLUMN_NAME) as IS_PRIMARY_KEY, " +
                    "         (select   CASE WHEN CONSTRAINT_TYPE = 'R' THEN '1' ELSE NULL END " +
                    "          from     SYS.ALL_CONS_COLUMNS sysConsCol " +
                    "                   left outer join " +
                    "                   SYS.ALL_CONSTRAINTS sysCons " +
                    "                   on sysConsCol.OWNER = sysCons.OWNER " +
                    "                   and sysConsCol.TABLE_NAME = sysCons.TABLE_NAME " +
                    "                   and sysConsCol.CONSTRAINT_NAME = sysCons.CONSTRAINT_NAME " +
                    "          where    sysCons.CONSTRAINT_TYPE = 'R' " +
                    "          and      sysConsCol.OWNER = sysTabCol.OWNER " +
                    "          and      sysConsCol.TABLE_NAME = sysTabCol.TABLE_NAME " +
                    "          and      sysConsCol.COLUMN_NAME = sysTabCol.COLUMN_NAME) as IS_FOREIGN_KEY " +
                    "from     SYS.ALL_TAB_COLUMNS sysTabCol " +
                    "         left outer join " +
                    "        (select   OWNER, " +
                    "                 TABLE_NAME, " +
                    "                 R_OWNER, " +
                    "                 CONSTRAINT_NAME " +
                    "         from     SYS.ALL_CONSTRAINTS) sysCons " +
                    "         on sysTabCol.OWNER = sysCons.OWNER " +
                    $"{ignoreSchemas} " +
                    "order by TABLE_SCHEMA, TABLE_NAME, ORDINAL_POSITION", connection))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Ordinals follow the select list: 0 schema, 1 table, 3 column, 4
                            // computed type, 5 NULLABLE, 6 default, 7 collation, 8 COLUMN_ID, 9
                            // and 10 the key flags.
                            var columnName = reader.GetString(3);
                            // The computed type can be NULL when the CASE matches no branch, so it
                            // is read as nullable.
                            var dataType = reader.IsDBNull(4) ? null : reader.GetString(4);
                            // Oracle stores NULLABLE as a 'Y' or 'N' code, which is compared with
                            // the inherited Yes constant to get a boolean.
                            var isNullable = reader.GetString(5) == Yes;
                            // DATA_DEFAULT holds the default as the SQL text Oracle stored for it.
                            // That text is later pasted after " DEFAULT " in the generated column
                            // scripts.
                            var columnDefault = reader.IsDBNull(6) ? null : reader.GetString(6);
                            var schemaName = reader.GetString(0);
                            var tableName = reader.GetString(1);
                            var collation = reader.IsDBNull(7) ? null : reader.GetString(7);
                            // COLUMN_ID is the column's position within its table, starting at 1,
                            // and it also drives the order by.
                            var ordinalPosition = reader.GetInt32(8);
                            // A column counts as a key only when the subquery produced exactly the
                            // string "1". Both NULL and any other text count as false.
                            var isPrimaryKey = !reader.IsDBNull(9) && reader.GetString(9) == "1";
                            var isForeignKey = !reader.IsDBNull(10) && reader.GetString(10) == "1";

                            result.Add(new ColumnMetadata(this, schemaName, tableName, columnName, dataType, isNullable, columnDefault, collation, ordinalPosition, isPrimaryKey, isForeignKey));
                        }
                    }
                }
            }

            return result.AsReadOnly();
        }

        /// <summary>
        /// Gets all indexes.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<IndexMetadata> GetAllIndexes()
        {
            // Each index arrives as one row per indexed column and is merged below into a single
            // IndexMetadata.
            var result = new List<IndexMetadata>();

            using (var connection = GetConnection())
            {
                string? ignoreSchemas = null;
                if (MetadataOptions.IgnoreSchema_Oracle_Systems)
                {
                    // TABLE_TYPE='TABLE' limits the result to indexes on tables. The optional
                    // filter leaves out indexes on tables owned by Oracle-maintained users.
                    ignoreSchemas = "and      sysIndCol.TABLE_OWNER not in (select USERNAME from ALL_USERS where ORACLE_MAINTAINED = 'Y')";
                }

                // ALL_INDEXES is joined to ALL_IND_COLUMNS on index owner and name, which gives
                // one row per index column. IS_UNIQUE is '1' when UNIQUENESS is 'UNIQUE'. IS_PK is
                // '1' when a constraint that uses this index by name is a 'P' constraint.
                using (var cmd = new OracleCommand(
                    "select   sysInd.INDEX_NAME as INDEX_NAME, " +
                    "         sysIndCol.COLUMN_NAME as COLUMN_NAME, " +
                    "         (CASE WHEN sysInd.UNIQUENESS = 'UNIQUE' THEN '1' ELSE NULL END) as IS_UNIQUE, " +
                    "         (CASE WHEN sysCons.CONSTRAINT_TYPE = 'P' THEN '1' ELSE NULL END) as IS_PK, " +
                    "         sysIndCol.TABLE_OWNER as TABLE_SCHEMA, " +
                    "         sysIndCol.TABLE_NAME as TABLE_NAME " +
                    "from SYS.ALL_INDEXES sysInd " +
                    "left outer join (select INDEX_OWNER, " +
                    "                        INDEX_NAME, " +
                    "                        TABLE_OWNER, " +
                    "                        TABLE_NAME, " +
                    "                        COLUMN_POSITION, " +
                    "                        COLUMN_NAME " +
                    "                 from SYS.ALL_IND_COLUMNS) sysIndCol " +
                    "on sysInd.OWNER = sysIndCol.INDEX_OWNER and sysInd.INDEX_NAME = sysIndCol.INDEX_NAME " +
                    "left outer join (select OWNER, " +
                    "                        INDEX_NAME, " +
                    "                        INDEX_TYPE, " +
                    "                        TABLE_OWNER, " +
                    "                        TABLE_NAME, " +
                    "                        UNIQUENESS " +
                    "                 from SYS.ALL_INDEXES) sysIndData " +
                    "on sysInd.INDEX_NAME = sysIndData.OWNER and sysIndCol.INDEX_NAME = sysIndData.INDEX_NAME " +
                    "left outer join SYS.ALL_CONSTRAINTS sysCons " +
                    "on sysInd.INDEX_NAME = sysCons.INDEX_NAME " +
                    $"where TABLE_TYPE='TABLE' {ignoreSchemas} " +
                    "order by TABLE_NAME, INDEX_NAME", connection))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var indexName = reader.GetString(0);
                            var columnName = reader.GetString(1);
                            // A flag is true only when the CASE produced "1"; NULL means false.
                            var isUnique = !reader.IsDBNull(2) && reader.GetString(2) == "1";
                            var isPrimaryKey = !reader.IsDBNull(3) && reader.GetString(3) == "1";
                            var schemaName = reader.GetString(4);
                            var tableName = reader.GetString(5);

                            // A row whose index name, schema and table match an earlier object
                            // only adds its column. For an index IX on (A, B), the first row
                            // creates IX with A and the second calls AddColumn with B. Column
                            // order therefore follows the order in which the rows arrive.
                            var existingRow = result.FirstOrDefault(x => x.IndexName == indexName && x.SchemaName == schemaName && x.TableName == tableName);
                            if (existingRow == null)
                            {
                                result.Add(new IndexMetadata(this, schemaName, tableName, indexName, columnName, isUnique, isPrimaryKey));
                            }
                            else
                            {
                                existingRow.AddColumn(columnName);
                            }
                        }
                    }
                }
            }

            return result.AsReadOnly();
        }

        /// <summary>
        /// Gets all constraints.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<ConstraintMetadata> GetAllConstraints()
        {
            // Constraints are collected like indexes: one row per constraint column, merged by
            // constraint, schema and table.
            var result = new List<ConstraintMetadata>();

            using (var connection = GetConnection())
            {
                string? ignoreSchemas = null;
                if (MetadataOptions.IgnoreSchema_Oracle_Systems)
                {
                    // This text is appended right after the CONSTRAINT_TYPE test in the where
                    // clause.
                    ignoreSchemas = "and sysConsCol.OWNER not in (select USERNAME from ALL_USERS where ORACLE_MAINTAINED = 'Y')";
                }

                // ALL_CONS_COLUMNS is joined to ALL_CONSTRAINTS by constraint name.
                // CONSTRAINT_TYPE 'C' rows are excluded; in Oracle these hold check conditions,
                // including NOT NULL. REF_TABLE and REF_COLUMN resolve R_CONSTRAINT_NAME to the
                // table and column of the referenced 'P' constraint outside SYS. R_OWNER gives the
                // schema of the referenced table.
                using (var cmd = new OracleCommand(
                    "select   sysConsCol.CONSTRAINT_NAME as CONS_NAME, " +
                    "         sysConsCol.COLUMN_NAME as COLUMN_NAME, " +
                    "         sysCons.CONSTRAINT_TYPE as CONS_TYPE, " +
                    "         sysConsCol.OWNER as TABLE_SCHEMA, " +
                    "         sysConsCol.TABLE_NAME as TABLE_NAME, " +
                    "         sysCons.SEARCH_CONDITION as CHECK_CONDITION, " +
                    "         (CASE " +
                    "             WHEN sysConsCol.CONSTRAINT_NAME IN (select CONSTRAINT_NAME from SYS.ALL_CONS_COLUMNS) THEN " +
                    "                (select TABLE_NAME from SYS.ALL_CONSTRAINTS where OWNER != 'SYS' and CONSTRAINT_TYPE = 'P' and CONSTRAINT_NAME = sysCons.R_CONSTRAINT_NAME) " +
                    "             ELSE NULL " +
                    "          END) as REF_TABLE, " +
                    "         (CASE " +
                    "             WHEN sysConsCol.CONSTRAINT_NAME IN (select CONSTRAINT_NAME from SYS.ALL_CONS_COLUMNS) THEN " +
                    "                (select COLUMN_NAME from SYS.ALL_CONS_COLUMNS where CONSTRAINT_NAME = (select CONSTRAINT_NAME from SYS.ALL_CONSTRAINTS where OWNER != 'SYS' and CONSTRAINT_TYPE = 'P' and CONSTRAINT_NAME = sysCons.R_CONSTRAINT_NAME)) " +
                    "             ELSE NULL " +
                    "          END) as REF_COLUMN, " +
                    "         sysCons.DELETE_RULE as DELETE_RULE, " +
                    "         sysCons.R_OWNER as REF_TABLE_SCHEMA " +
                    "from     SYS.ALL_CONS_COLUMNS sysConsCol " +
                    "         left outer join " +
                    "         SYS.ALL_CONSTRAINTS sysCons " +
                    "         on sysConsCol.CONSTRAINT_NAME = sysCons.CONSTRAINT_NAME " +
                    $"where   sysCons.CONSTRAINT_TYPE != 'C' {ignoreSchemas} " +
                    "order by CONS_NAME", connection))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Ordinals follow the select list. DELETE_RULE at ordinal 8 is
                            // skipped, and REF_TABLE_SCHEMA is ordinal 9.
                            var consName = reader.GetString(0);
                            var columnName = reader.GetString(1);
                            // The raw dictionary code for the constraint type is passed to
                            // ConstraintMetadata unchanged.
                            var consType = reader.GetString(2);
                            var checkCondition = reader.IsDBNull(5) ? null : reader.GetString(5);
                            var refTableSchema = reader.IsDBNull(9) ? null : reader.GetString(9);
                            var refTable = reader.IsDBNull(6) ? null : reader.GetString(6);
                            var refColumn = reader.IsDBNull(7) ? null : reader.GetString(7);
                            var schemaName = reader.GetString(3);
                            var tableName = reader.GetString(4);

                            // Sorting by CONS_NAME keeps the rows of one constraint together. The
                            // first row builds the object, carrying its type and reference data,
                            // and later rows only add columns, so reference values on those later
                            // rows are not used.
                            var existingRow = result.FirstOrDefault(x => x.ConstraintName == consName && x.SchemaName == schemaName && x.TableName == tableName);
                            if (existingRow == null)
                            {
                                result.Add(new ConstraintMetadata(this, schemaName, tableName, consName, columnName, consType, checkCondition, refTableSchema, refTable, refColumn));
                            }
                            else
                            {
                                existingRow.AddColumn(columnName);
                            }
                        }
                    }
                }
            }

            return result.AsReadOnly();
        }

        /// <summary>
        /// Gets all triggers.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<TriggerMetadata> GetAllTriggers()
        {
            // One TriggerMetadata is created per trigger defined on a table, in table name order.
            var result = new List<TriggerMetadata>();

            using (var connection = GetConnection())
            {
                string? ignoreSchemas = null;
                if (MetadataOptions.IgnoreSchema_Oracle_Systems)
                {
                    ignoreSchemas = "and      OWNER not in (select USERNAME from ALL_USERS where ORACLE_MAINTAINED = 'Y')";
                }

                // BASE_OBJECT_TYPE = 'TABLE' leaves out triggers on views, schemas and the
                // database. The event, timing, edition, body, WHEN clause and description columns
                // are all read by ordinal below.
                using (var cmd = new OracleCommand(
                    "select TRIGGER_NAME as TRIGGER_NAME, " +
                           "TABLE_NAME as TABLE_NAME, " +
                           "TABLE_OWNER as TABLE_SCHEMA, " +
                           "INSERTING as TRIGGER_INSERT, " +
                           "UPDATING as TRIGGER_UPDATE, " +
                           "DELETING as TRIGGER_DELETE, " +
                           "REFERENCING_NAMES as TRIGGER_OTHERS, " +
                           "TRIGGER_TYPE as TRIGGER_TYPE, " +
                           "CROSSEDITION as TRIGGER_CROSSEDITION, " +
                           "TRIGGER_BODY as TRIGGER_BODY, " +
                           "WHEN_CLAUSE as TRIGGER_ACTIVATION_CONDITION, " +
                           "DESCRIPTION as TRIGGER_DESCRIPTION " +
                    "from SYS.ALL_TRIGGERS " +
                    $"where BASE_OBJECT_TYPE = 'TABLE' {ignoreSchemas} " +
                    "order by TABLE_NAME", connection))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var triggerName = reader.GetString(0);
                            var tableName = reader.GetString(1);
                            var schemaName = reader.GetString(2);
                            // The event flags are read as integers, and only the value 1 sets a
                            // flag.
                            var isDelete = reader.GetInt32(5) == 1;
                            var isInsert = reader.GetInt32(3) == 1;
                            var isUpdate = reader.GetInt32(4) == 1;
                            // Truncate is inferred from the text of REFERENCING_NAMES: any value
                            // that contains "TRUNCATE" sets it, and NULL leaves it false.
                            var isTruncate = !reader.IsDBNull(6) && reader.GetString(6).Contains("TRUNCATE");
                            // TRIGGER_TYPE is kept as read and later written between the trigger
                            // name and the event list in GenerateCreateScript.
                            var timing = reader.GetString(7);
                            // Any CROSSEDITION value other than "NO" counts as cross-edition,
                            // while NULL counts as not cross-edition.
                            var isCrossEdition = !reader.IsDBNull(8) && reader.GetString(8) != "NO";
                            var activationCondition = reader.IsDBNull(10) ? null : reader.GetString(10);
                            var description = reader.IsDBNull(11) ? null : reader.GetString(11);
                            var definition = reader.IsDBNull(9) ? null : reader.GetString(9);

                            // TriggerMetadata receives the table name before the schema name,
                            // which is the reverse of the order the other metadata constructors
                            // here use.
                            result.Add(new TriggerMetadata(this, tableName, schemaName, triggerName, isInsert, isUpdate, isDelete, timing, isCrossEdition, activationCondition, isTruncate, description, definition));
                        }
                    }
                }
            }

            return result.AsReadOnly();
        }

        /// <summary>
        /// Gets all functions.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<FunctionMetadata> GetAllFunctions()
        {
            // Rows of ALL_SOURCE with TYPE 'FUNCTION' are mapped to FunctionMetadata objects, in
            // name order.
            var result = new List<FunctionMetadata>();

            using (var connection = GetConnection())
            {
                string? ignoreSchemas = null;
                if (MetadataOptions.IgnoreSchema_Oracle_Systems)
                {
                    ignoreSchemas = "and      OWNER not in (select USERNAME from ALL_USERS where ORACLE_MAINTAINED = 'Y')";
                }

                // SOURCE is selected as a NULL literal, so the source value read at ordinal 3 is
                // null for every row.
                using (var cmd = new OracleCommand(
                    "select   NAME as FUNCTION_NAME, " +
                    "         OWNER as FUNCTION_SCHEMA, " +
                    "         TEXT as TEXT, " +
                    "         NULL as SOURCE, " +
                    "         TYPE as TYPE " +
                    "from     SYS.ALL_SOURCE " +
                    $"where    TYPE = 'FUNCTION' {ignoreSchemas} " +
                    "order by TYPE, NAME", connection))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var schemaName = reader.GetString(1);
                            var functionName = reader.GetString(0);
                            var text = reader.IsDBNull(2) ? null : reader.GetString(2);
                            var source = reader.IsDBNull(3) ? null : reader.GetString(3);
                            // The type code is the first letter of TYPE in lower case, so
                            // "FUNCTION" becomes "f". SelectQuery(FunctionMetadata) switches on
                            // this code.
                            var functionType = reader.GetString(4).ToLower().Substring(0, 1);

                            result.Add(new FunctionMetadata(this, schemaName, functionName, text, source, functionType));
                        }
                    }
                }
            }

            return result.AsReadOnly();
        }

        /// <summary>
        /// Gets all stored procedures.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<StoredProcedureMetadata> GetAllStoredProcedures()
        {
            // This works like GetAllFunctions, but reads rows of type 'PROCEDURE' and has no type
            // column.
            var result = new List<StoredProcedureMetadata>();

            using (var connection = GetConnection())
            {
                string? ignoreSchemas = null;
                if (MetadataOptions.IgnoreSchema_Oracle_Systems)
                {
                    ignoreSchemas = "and      OWNER not in (select USERNAME from ALL_USERS where ORACLE_MAINTAINED = 'Y')";
                }

                using (var cmd = new OracleCommand(
                    "select   NAME as STORED_PROCEDURE_NAME, " +
                    "         OWNER as STORED_PROCEDURE_SCHEMA, " +
                    "         TEXT as TEXT, " +
                    "         NULL as SOURCE " +
                    "from     SYS.ALL_SOURCE " +
                    $"where    TYPE = 'PROCEDURE' {ignoreSchemas} " +
                    "order by TYPE, NAME", connection))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var schemaName = reader.GetString(1);
                            var storedProcedureName = reader.GetString(0);
                            var text = reader.IsDBNull(2) ? null : reader.GetString(2);
                            var source = reader.IsDBNull(3) ? null : reader.GetString(3);

                            result.Add(new StoredProcedureMetadata(this, schemaName, storedProcedureName, text, source));
                        }
                    }
                }
            }

            return result.AsReadOnly();
        }

        /// <summary>
        /// Gets all views.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<ViewMetadata> GetAllViews()
        {
            // One ViewMetadata is created per accessible view, ordered by owner and view name.
            var result = new List<ViewMetadata>();

            using (var connection = GetConnection())
            {
                string? ignoreSchemas = null;
                if (MetadataOptions.IgnoreSchema_Oracle_Systems)
                {
                    ignoreSchemas = "and      OWNER not in (select USERNAME from ALL_USERS where ORACLE_MAINTAINED = 'Y')";
                }

                // When the system-schema option is set, TEXT_VC and ORIGIN_CON_ID are selected;
                // otherwise TEXT and a NULL literal are. The "1 = 1" lets the optional filter
                // start with "and" in both cases. OBJECT_ID at ordinal 3 is not read.
                using (var cmd = new OracleCommand(
                    "select   VIEW_NAME as VIEW_NAME, " +
                    "         OWNER as VIEW_SCHEMA, " +
                    $"{(MetadataOptions.IgnoreSchema_Oracle_Systems ? "TEXT_VC" : "TEXT")} as SQL_DEFINITION, " +
                    $"{(MetadataOptions.IgnoreSchema_Oracle_Systems ? "ORIGIN_CON_ID" : "null")} as OBJECT_ID " +
                    "from     SYS.ALL_VIEWS " +
                    $"where    1 = 1 {ignoreSchemas} " +
                    "order by OWNER, VIEW_NAME", connection))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var schemaName = reader.GetString(1);
                            var viewName = reader.GetString(0);
                            // The definition is read without a NULL check, so a NULL definition
                            // column makes GetString throw.
                            var sqlDefinition = reader.GetString(2);

                            result.Add(new ViewMetadata(this, schemaName, viewName, sqlDefinition));
                        }
                    }
                }
            }

            return result.AsReadOnly();
        }

        #endregion abstract methods


        #region private methods (help methodes)

        /// <summary>
        /// Every call opens a new connection, and the caller owns it and must dispose it, which
        /// each caller here does with using. Pooling from GetConnectionString keeps the repeated
        /// opens cheap.
        /// </summary>
        private OracleConnection GetConnection()
        {
            var connection = new OracleConnection(ConnectionString);
            connection.Open();

            return connection;
        }

        /// <summary>
        /// The event list is built in the fixed order INSERT, UPDATE, DELETE, TRUNCATE and joined
        /// with " OR ". Insert plus delete gives "INSERT OR DELETE". With no flags set the result
        /// is an empty string, not null.
        /// </summary>
        private string? GetTriggerEvent(TriggerMetadata trigger)
        {
            var list = new List<string>();

            if (trigger.IsInsert)
                list.Add("INSERT");
            if (trigger.IsUpdate)
                list.Add("UPDATE");
            if (trigger.IsDelete)
                list.Add("DELETE");
            if (trigger.IsTruncate)
                list.Add("TRUNCATE");

            return string.Join(" OR ", list);
        }

        /// <summary>
        /// Returns "UNIQUE" for a unique index and null otherwise, so in string interpolation a
        /// non-unique index contributes nothing.
        /// </summary>
        private string? GetIndexUnique(IndexMetadata index)
        {
            if (!index.IsUnique)
                return null;

            return "UNIQUE";
        }

        #endregion private methods


        #region public methods

        /// <summary>
        /// Gets the string to begin a quotation.
        /// </summary>
        public override string BeginQuote => MetadataOptions.SkipQuotes ? null : "\"";

        /// <summary>
        /// Gets the string to end a quotation.
        /// </summary>
        public override string EndQuote => MetadataOptions.SkipQuotes ? null : "\"";

        /// <summary>
        /// Gets the database type.
        /// </summary>
        public override DatabaseType DatabaseType => DatabaseType.Oracle;

        /// <summary>
        /// Gets all database names.
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<string> GetDatabaseNames()
        {
            // Reads the distinct DB_NAME values from SYS.REGISTRY$, so the login needs read access
            // to that SYS table.
            var result = new List<string>();

            using (var connection = GetConnection())
            {
                using (var cmd = new OracleCommand(
                    "select distinct DB_NAME from SYS.REGISTRY$", connection))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var databaseName = reader.GetString(0);

                            result.Add(databaseName);
                        }
                    }
                }
            }

            return result.AsReadOnly();
        }

        /// <summary>
        /// Gets the script string of the given comment.
        /// </summary>
        /// <param name="comment"></param>
        /// <returns></returns>
        public override string GetCommentScript(string comment)
        {
            // With SkipComments set the result is an empty string, so callers can append it
            // without checking the flag themselves.
            var sb = new StringBuilder();

            if (!MetadataOptions.SkipComments)
                sb.AppendLine($"-- {comment}");

            return sb.ToString();
        }

        /// <summary>
        /// Executes a query.
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public override DataTable ExecuteQuery(string query)
        {
            // The query text is run exactly as given. OracleDataAdapter.Fill builds the
            // DataTable's columns from the result set and loads every row.
            var dataTable = new DataTable();

            using (var connection = GetConnection())
            {
                using (var cmd = new OracleCommand(query, connection))
                {
                    using (var adapter = new OracleDataAdapter(cmd))
                    {
                        adapter.Fill(dataTable);
                    }
                }
            }

            return dataTable;
        }

        /// <summary>
        /// Gets the part before each update script which ends with 'GO'.
        /// </summary>
        /// <returns></returns>
        public override string GetBeginPartOfUpdateScript()
        {
            var sb = new StringBuilder();

            // The header names DatabaseName, which GetDatabaseName takes from the data source, and
            // stamps it with local time as yyyy-MM-dd HH:mm:ss.
            sb.AppendLine($"-- Update script of {DatabaseName}, created at {DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}");
            if (!MetadataOptions.SkipInitialSets)
                sb.Append("SET ANSI_NULLS ON GO SET QUOTED_IDENTIFIER ON GO");
            sb.AppendLine("GO");
            // The BEGIN TRANSACTION written here and the COMMIT in GetEndPartOfUpdateScript are
            // controlled by the same flag, so both appear or neither does.
            if (!MetadataOptions.SkipTransactionForUpdateScript)
                sb.AppendLine("GO BEGIN TRANSACTION");

            return sb.ToString();
        }

        /// <summary>
        /// Gets the each query of the update script begins with 'GO'.
        /// </summary>
        /// <returns></returns>
        public override string GetPartAfterEachQueryOfUpdateScript()
        {
            var sb = new StringBuilder();

            // The separator between queries is a single newline, and it is left out when comments
            // are skipped.
            if (!MetadataOptions.SkipComments)
                sb.AppendLine();

            return sb.ToString();
        }

        /// <summary>
        /// Gets the part at the end of each update script which ends with 'GO'.
        /// </summary>
        /// <returns></returns>
        public override string GetEndPartOfUpdateScript()
        {
            var sb = new StringBuilder();

            // This is the closing half of the transaction opened in GetBeginPartOfUpdateScript.
            if (!MetadataOptions.SkipTransactionForUpdateScript)
                sb.AppendLine($"GO COMMIT TRANSACTION");

            return sb.ToString();
        }

        /// <summary>
        /// Gets the script to create the given table simply.
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        protected override string GenerateCreateScriptSimple(TableMetadata table)
        {
            // sb collects the whole table script, while historyItems receives only the CREATE
            // TABLE part, which is reported as CreateTable at the end.
            var sb = new StringBuilder();
            var historyItems = new StringBuilder();

            var tableName = GetTableFullname(table, true);

            // update script history
            foreach (var column in table.Columns.Where(x => x.ColumnDefault?.Contains(IDENTITY) ?? false))
            {
                // The default text is split on double quotes and the second piece is used as a
                // schema name, so a default containing "X" gives X. A default with no double quote
                // splits into one piece, and identity[1] throws.
                var identity = column.ColumnDefault.Split('"');
                if (!MetadataOptions.SkipObjectExistenceCheck)
                    sb.AppendLine($"if (@creationDate IS null) CREATE SCHEMA {BeginQuote}{identity[1]}{EndQuote}");
                else
                    sb.AppendLine($"create schema {BeginQuote}{identity[1]}{EndQuote};");
            }

            // table
            if (!MetadataOptions.SkipObjectExistenceCheck)
                sb.AppendLine($"if (@creationDate = '{tableName}') BEGIN" +
                    $"");
            else
                sb.AppendLine($"BEGIN {tableName}" +
                    $"");

            // ... columns
            var createScript = $"CREATE TABLE {tableName} (";
            // createScript holds "CREATE TABLE name (" only until the first item is written and ",
            // " afterwards. Columns ID NUMBER NOT NULL and NAME VARCHAR2(50) NULL thus produce
            // CREATE TABLE t ("ID" NUMBER NOT NULL, then , "NAME" VARCHAR2(50) NULL, each on its
            // own line.
            var columnString = new StringBuilder();
            foreach (ColumnMetadata column in table.Columns)
            {
                // The DEFAULT clause is added only when ColumnDefault has non-blank text.
                // Otherwise the null in the interpolation adds nothing.
                columnString.Append($"{createScript}{BeginQuote}{column.ColumnName}{EndQuote} {column.DataType} {(column.IsNullable ? "NULL" : "NOT NULL")}{(!string.IsNullOrWhiteSpace(column.ColumnDefault) ? " DEFAULT " + column.ColumnDefault : null)}");
                columnString.AppendLine();
                createScript = ", ";
            }

            // ... constraints
            foreach (ConstraintMetadata constraint in table.Constraints)
            {
                // Only primary key constraints are written inside CREATE TABLE. The constraint
                // section further down skips them, so each constraint is scripted once.
                if (constraint.ConstraintType == PRIMARY_KEY)
                {
                    columnString.Append($"{createScript}CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote} PRIMARY KEY ({constraint.GetColumnsString()})");
                    columnString.AppendLine();
                    createScript = ", ";
                }
            }

            if (!MetadataOptions.SkipObjectExistenceCheck)
            {
                // In the guarded form the column list is closed with "')", and every apostrophe in
                // it is doubled first. A default of 'abc' therefore becomes ''abc''. A table with
                // no columns and no primary key leaves columnString empty, and no CREATE TABLE
                // text is produced.
                var tableContent = columnString.ToString().Replace("\x0027", "\x0027\x0027");
                sb.AppendLine($"{tableContent}')");
                sb.AppendLine($"END");
            }
            else
            {
                sb.Append(columnString.ToString());
                sb.Append($")");
            }

            // The snapshot is taken before the constraint, index and trigger sections are added,
            // because those generators report their own parts.
            historyItems.Append(sb.ToString());
            sb.AppendLine();

            // ... constraints
            if (table.Constraints.Count > 0)
            {
                sb.AppendLine($"GO");
                sb.AppendLine($"---------------------------------------- CONSTRAINT ----------------------------------------");
                sb.AppendLine($"GO");
                foreach (var item in table.Constraints)
                {
                    // Only constraints that are not primary keys are scripted here, since the
                    // primary key is already in CREATE TABLE. The banner still appears when the
                    // table has only a primary key.
                    if (item.ConstraintType != PRIMARY_KEY)
                        sb.AppendLine(GenerateCreateScript(item));
                }
            }

            // ... indexes
            if (table.Indexes.Count > 0)
            {
                sb.AppendLine($"GO");
                sb.AppendLine($"---------------------------------------- INDEX ---------------------------------------------");
                sb.AppendLine($"GO");
                foreach (var item in table.Indexes)
                {
                    // Indexes flagged as primary keys are skipped because the primary key
                    // constraint already creates them.
                    if (!item.IsPrimaryKey)
                        sb.AppendLine(GenerateCreateScript(item));
                }
            }

            // ... triggers
            if (table.Triggers.Count > 0)
            {
                sb.AppendLine($"GO");
                sb.AppendLine($"---------------------------------------- TRIGGER -------------------------------------------");
                sb.AppendLine($"GO");
                foreach (var item in table.Triggers)
                {
                    sb.AppendLine(GenerateCreateScript(item));
                }
            }

            // This reports the table part only after the nested generators have reported theirs,
            // so listeners receive constraints, indexes and triggers before the table.
            OnUpdateScriptPartCreated(UpdateScriptType.CreateTable, table, historyItems.ToString());

            return sb.ToString();
        }

        /// <summary>
        /// Gets the script to create the given table with seperated columns.
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        protected override string GenerateCreateScriptWithColumnScriptsSeparately(TableMetadata table)
        {
            // This variant puts only the primary key columns and the primary key into CREATE
            // TABLE. Every other column is added afterwards by its own ALTER TABLE ... ADD script.
            var sb = new StringBuilder();
            var historyItems = new StringBuilder();

            var tableName = GetTableFullname(table, true);

            // update script history
            foreach (var column in table.Columns.Where(x => x.ColumnDefault?.Contains(IDENTITY) ?? false))
            {
                var identity = column.ColumnDefault.Split('"');
                if (!MetadataOptions.SkipObjectExistenceCheck)
                    sb.AppendLine($"if (@creationDate IS null) CREATE SCHEMA {BeginQuote}{identity[1]}{EndQuote}");
                else
                    sb.AppendLine($"create schema {BeginQuote}{identity[1]}{EndQuote};");
            }

            // table
            if (!MetadataOptions.SkipObjectExistenceCheck)
                sb.AppendLine($"if (@creationDate = '{tableName}') BEGIN" +
                    $"");
            else
                sb.AppendLine($"BEGIN {tableName}" +
                    $"");

            // ... columns
            var createScript = $"CREATE TABLE {tableName} (";
            var columnString = new StringBuilder();

            foreach (var constraint in table.Constraints)
            {
                if (constraint.ConstraintType == PRIMARY_KEY)
                {
                    // ColumnNames is split on commas, and each piece must equal a ColumnName
                    // exactly, with no surrounding spaces. If a piece matches no column, cols is
                    // null and the next line throws.
                    var columnNames = constraint.ColumnNames.Split(',');
                    for (int i = 0; i < columnNames.Length; i++)
                    {
                        var cols = table.Columns.FirstOrDefault(x => x.ColumnName == columnNames[i]);
                        columnString.Append($"{createScript}{BeginQuote}{cols.ColumnName}{EndQuote} {cols.DataType} {(cols.IsNullable ? "NULL" : "NOT NULL")}{(!string.IsNullOrWhiteSpace(cols.ColumnDefault) ? " DEFAULT " + cols.ColumnDefault : null)}");
                        columnString.AppendLine();
                        createScript = ", ";
                    }

                    // The constraint line follows its own columns. A table without a primary key
                    // constraint therefore gets no CREATE TABLE text from this method at all.
                    columnString.Append($"{createScript}CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote} PRIMARY KEY ({constraint.GetColumnsString()})");
                    columnString.AppendLine();
                    createScript = ", ";
                }
            }
            if (!MetadataOptions.SkipObjectExistenceCheck)
            {
                // Apostrophes are doubled as in GenerateCreateScriptSimple, because the guarded
                // form closes the column text with "')".
                var tableContent = columnString.ToString().Replace("\x0027", "\x0027\x0027");
                sb.AppendLine($"{tableContent}')");
                sb.AppendLine($"END");
            }
            else
            {
                sb.Append(columnString.ToString());
                sb.Append($")");
            }

            historyItems.Append(sb.ToString());
            sb.AppendLine();

            // ... columns
            if (table.Columns.Count > 0)
            {
                sb.AppendLine($"GO");
                sb.AppendLine($"---------------------------------------- COLUMN --------------------------------------------");
                sb.AppendLine($"GO");
                foreach (var item in table.Columns)
                {
                    // Primary key columns were already written into CREATE TABLE, so only the
                    // other columns get ALTER TABLE ... ADD scripts, each reported as
                    // CreateColumn.
                    if (!item.IsPrimaryKey)
                        sb.AppendLine(GenerateCreateScript(item));
                }
            }

            // ... constraints
            if (table.Constraints.Count > 0)
            {
                sb.AppendLine($"GO");
                sb.AppendLine($"---------------------------------------- CONSTRAINT ----------------------------------------");
                sb.AppendLine($"GO");
                foreach (var item in table.Constraints)
                {
                    if (item.ConstraintType != PRIMARY_KEY)
                        sb.AppendLine(GenerateCreateScript(item));
                }
            }

            // ... indexes
            if (table.Indexes.Count > 0)
            {
                sb.AppendLine($"GO");
                sb.AppendLine($"---------------------------------------- INDEX ---------------------------------------------");
                sb.AppendLine($"GO");
                foreach (var item in table.Indexes)
                {
                    if (!item.IsPrimaryKey)
                        sb.AppendLine(GenerateCreateScript(item));
                }
            }

            // ... triggers
            if (table.Triggers.Count > 0)
            {
                sb.AppendLine($"GO");
                sb.AppendLine($"---------------------------------------- TRIGGER -------------------------------------------");
                sb.AppendLine($"GO");
                foreach (var item in table.Triggers)
                {
                    sb.AppendLine(GenerateCreateScript(item));
                }
            }

            OnUpdateScriptPartCreated(UpdateScriptType.CreateTable, table, historyItems.ToString());

            return sb.ToString();
        }

        /// <summary>
        /// Creates db script to drop table.
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public override string GenerateDropScript(TableMetadata table)
        {
            // Objects are dropped in reverse dependency order: triggers, indexes, constraints,
            // columns and last the table. Each section banner appears only if it has at least one
            // item to drop.
            var sb = new StringBuilder();

            var tableName = GetTableFullname(table, true);

            // triggers
            if (table.Triggers.Count > 0)
            {
                sb.AppendLine($"GO");
                sb.AppendLine($"---------------------------------------- TRIGGER -------------------------------------------");
                sb.AppendLine($"GO");
                foreach (var item in table.Triggers)
                {
                    sb.AppendLine(GenerateDropScript(item));
                }
            }

            // indexes
            if (table.Indexes.Count > 0)
            {
                // The banner depends on the same filter as the loop, so a table whose only index
                // backs the primary key gets no INDEX section.
                if (table.Indexes.Any(x => !x.IsPrimaryKey))
                {
                    sb.AppendLine($"GO");
                    sb.AppendLine($"---------------------------------------- INDEX ---------------------------------------------");
                    sb.AppendLine($"GO");
                }
                foreach (var item in table.Indexes)
                {
                    if (!item.IsPrimaryKey)
                        sb.AppendLine(GenerateDropScript(item));
                }
            }

            // constraints
            if (table.Constraints.Count > 0)
            {
                if (table.Constraints.Any(x => x.ConstraintType != PRIMARY_KEY))
                {
                    sb.AppendLine($"GO");
                    sb.AppendLine($"---------------------------------------- CONSTRAINT ----------------------------------------");
                    sb.AppendLine($"GO");
                }
                foreach (var item in table.Constraints)
                {
                    if (item.ConstraintType != PRIMARY_KEY)
                        sb.AppendLine(GenerateDropScript(item));
                }
            }

            // columns
            if (table.Columns.Count > 0)
            {
                // Primary key columns are not dropped one by one; they go away with DROP TABLE.
                if (table.Columns.Any(x => !x.IsPrimaryKey))
                {
                    sb.AppendLine($"GO");
                    sb.AppendLine($"---------------------------------------- COLUMN --------------------------------------------");
                    sb.AppendLine($"GO");
                }
                foreach (var item in table.Columns)
                {
                    if (!item.IsPrimaryKey)
                        sb.AppendLine(GenerateDropScript(item));
                }
            }

            // table
            var historyItems = new StringBuilder();
            // Only the DROP TABLE line goes into historyItems and is reported as DropTable. The
            // nested drop generators report their own parts.
            if (!MetadataOptions.SkipObjectExistenceCheck)
                historyItems.AppendLine($"if (@creationDate IS null) DROP TABLE {tableName}");
            else
                historyItems.Append($"DROP TABLE {tableName}");
            sb.AppendLine($"GO");
            sb.AppendLine($"---------------------------------------- TABLE ---------------------------------------------");
            sb.AppendLine($"GO");
            sb.Append(historyItems);

            OnUpdateScriptPartCreated(UpdateScriptType.DropTable, table, historyItems.ToString());

            return sb.ToString();
        }

        /// <summary>
        /// Creates db script to rename table.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="newTableName"></param>
        /// <returns></returns>
        public override string GenerateRenameScript(TableMetadata table, string newTableName)
        {
            var sb = new StringBuilder();

            // Builds the rename text for a table. A comment line shows the intended RENAME, and
            // then comes the statement in guarded or plain form; nothing is passed to
            // OnUpdateScriptPartCreated.
            var tableName = GetTableFullname(table, true);

            if (!MetadataOptions.SkipComments)
                sb.AppendLine($"-- RENAME TABLE {tableName} TO {BeginQuote}{table.SchemaName}{EndQuote}.{BeginQuote}{newTableName}{EndQuote};");
            if (!MetadataOptions.SkipObjectExistenceCheck)
                sb.AppendLine($"if (@creationDate = '{tableName}') sp_rename {BeginQuote}{newTableName}{EndQuote}, 'TABLE';");
            else
                sb.Append($"sp_rename {tableName}, {BeginQuote}{newTableName}{EndQuote}, 'TABLE';");
            return sb.ToString();
        }

        /// <summary>
        /// Gets the script for inner joining tables of given columns.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="maxTopRowCount"></param>
        /// <returns></returns>
        public override string SelectQuery(TableMetadata table, int maxTopRowCount = 1000)
        {
            var sb = new StringBuilder();
            var value = new StringBuilder();

            // num numbers the table aliases: t0 is the base table, and each foreign key constraint
            // adds t1, t2 and so on.
            var num = 0;
            sb.AppendLine($"SELECT");
            // The lambdas capture num, but string.Join enumerates them at once, so every column
            // gets the alias num has at that moment. Deferring the enumeration would give later
            // alias numbers.
            sb.AppendLine(string.Join($",{Environment.NewLine}", table.Columns.Select(x => $"t{num}.{BeginQuote}{x.ColumnName}{EndQuote}")));
            value.AppendLine($"FROM {GetTableFullname(table, true)} t{num}");
            num++;
            foreach (var constraint in table.Constraints)
            {
                if (constraint.ConstraintType == FOREIGN_KEY)
                {
                    // The referenced table is looked up with the base class's GetTables. If it is
                    // not found, the alias comment is written with an empty column list while the
                    // join is still added.
                    var noneFkTable = GetTables(constraint.RefTableSchema).FirstOrDefault(x => x.SchemaName == constraint.RefTableSchema && x.TableName == constraint.RefTable);
                    var noneFkTableColumns = noneFkTable != null ? string.Join(",", noneFkTable.Columns.Select(x => $"t{num}.{BeginQuote}{x.ColumnName}{EndQuote}")) : null;
                    sb.AppendLine($", /* t{num} */ {noneFkTableColumns}");

                    // The join matches the referenced column to the constrained column of t0. A
                    // constraint to CUSTOMERS on CUSTOMER_ID gives INNER JOIN "S"."CUSTOMERS" t1
                    // ON t1."ID" = t0."CUSTOMER_ID".
                    value.AppendLine($"INNER JOIN {BeginQuote}{constraint.RefTableSchema}{EndQuote}.{BeginQuote}{constraint.RefTable}{EndQuote} t{num} ON t{num}.{BeginQuote}{constraint.RefColumn}{EndQuote} = t0.{BeginQuote}{constraint.ColumnNames}{EndQuote}");

                    num++;
                }
            }

            sb.AppendLine(value.ToString());
            // The result is sorted by its first selected column and limited to maxTopRowCount
            // rows, which is 1000 by default.
            sb.AppendLine($"ORDER BY 1 FETCH FIRST {maxTopRowCount} ROWS ONLY;");
            return sb.ToString();
        }

        /// <summary>
        /// Gets the script to add the given column.
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        public override string GenerateCreateScript(ColumnMetadata column)
        {
            // Produces one ALTER TABLE ... ADD line. Column PRICE of type NUMBER, not nullable,
            // with default 0 gives ALTER TABLE t ADD "PRICE" NUMBER NOT NULL DEFAULT 0;.
            var sb = new StringBuilder();

            var tableName = GetTableFullname(column, true);
            string result;

            // The guarded form ends with a newline and the plain form does not, so callers joining
            // statements see different line endings.
            if (!MetadataOptions.SkipObjectExistenceCheck)
                sb.AppendLine($"if (@creationDate IS null) ALTER TABLE {tableName} ADD {BeginQuote}{column.ColumnName}{EndQuote} {column.DataType} {(column.IsNullable ? "NULL" : "NOT NULL")}{(!string.IsNullOrWhiteSpace(column.ColumnDefault) ? " DEFAULT " + column.ColumnDefault : null)};");
            else
                sb.Append($"ALTER TABLE {tableName} ADD {BeginQuote}{column.ColumnName}{EndQuote} {column.DataType} {(column.IsNullable ? "NULL" : "NOT NULL")}{(!string.IsNullOrWhiteSpace(column.ColumnDefault) ? " DEFAULT " + column.ColumnDefault : null)};");

            result = sb.ToString();

            OnUpdateScriptPartCreated(UpdateScriptType.CreateColumn, column, result);

            return result;
        }

        /// <summary>
        /// Gets the script to modify the given column.
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        public override string GenerateAlterScript(ColumnMetadata column)
        {
            // Mirrors the ADD script, but with ALTER COLUMN, and ends with a newline in both
            // forms. It is reported as AlterColumn.
            var sb = new StringBuilder();

            var tableName = GetTableFullname(column, true);
            string result;

            if (!MetadataOptions.SkipObjectExistenceCheck)
                sb.AppendLine($"if (@creationDate IS null) ALTER TABLE {tableName} ALTER COLUMN {BeginQuote}{column.ColumnName}{EndQuote} {column.DataType} {(column.IsNullable ? "NULL" : "NOT NULL")}{(!string.IsNullOrWhiteSpace(column.ColumnDefault) ? " DEFAULT " + column.ColumnDefault : null)};");
            else
                sb.AppendLine($"ALTER TABLE {tableName} ALTER COLUMN {BeginQuote}{column.ColumnName}{EndQuote} {column.DataType} {(column.IsNullable ? "NULL" : "NOT NULL")}{(!string.IsNullOrWhiteSpace(column.ColumnDefault) ? " DEFAULT " + column.ColumnDefault : null)};");

            result = sb.ToString();

            OnUpdateScriptPartCreated(UpdateScriptType.AlterColumn, column, result);

            return result;
        }

        /// <summary>
        /// Gets the script to delete the given column.
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        public override string GenerateDropScript(ColumnMetadata column)
        {
            var sb = new StringBuilder();

            // Drops the column by name from its table and reports the text as DropColumn.
            var tableName = GetTableFullname(column, true);
            string result;

            if (!MetadataOptions.SkipObjectExistenceCheck)
                sb.AppendLine($"if (@creationDate IS null) ALTER TABLE {tableName} DROP COLUMN {BeginQuote}{column.ColumnName}{EndQuote};");
            else
                sb.Append($"ALTER TABLE {tableName} DROP COLUMN {BeginQuote}{column.ColumnName}{EndQuote};");

            result = sb.ToString();

            OnUpdateScriptPartCreated(UpdateScriptType.DropColumn, column, result);

            return result;
        }

        /// <summary>
        /// Creates db script to rename column.
        /// </summary>
        /// <param name="column"></param>
        /// <param name="newColumnName"></param>
        /// <returns></returns>
        public override string GenerateRenameScript(ColumnMetadata column, string newColumnName)
        {
            var sb = new StringBuilder();

            // Returns rename text without reporting it. SkipComments only removes the explanatory
            // comment line, not the statement.
            var tableName = GetTableFullname(column, true);

            if (!MetadataOptions.SkipComments)
                sb.AppendLine($"-- RENAME COLUMN {tableName}.{BeginQuote}{column.ColumnName}{EndQuote} TO {tableName}.{BeginQuote}{newColumnName}{EndQuote};");
            if (!MetadataOptions.SkipObjectExistenceCheck)
                sb.AppendLine($"if (@creationDate = '{tableName}') sp_rename '{BeginQuote}{column.ColumnName}{EndQuote}', '{BeginQuote}{newColumnName}{EndQuote}', 'COLUMN';");
            else
                sb.Append($"sp_rename '{tableName}.{BeginQuote}{column.ColumnName}{EndQuote}', '{BeginQuote}{newColumnName}{EndQuote}', 'COLUMN';");
            return sb.ToString();
        }

        /// <summary>
        /// Gets the script of the given column contains the change of the data type.
        /// </summary>
        /// <param name="column"></param>
        /// <param name="newDataType"></param>
        /// <returns></returns>
        public override string GenerateColumnChangeDataTypeScript(ColumnMetadata column, string newDataType)
        {
            var sb = new StringBuilder();

            var tableName = GetTableFullname(column, true);
            var columnName = BeginQuote + column.ColumnName + EndQuote;
            var isNullable = column.IsNullable ? "NULL" : "NOT NULL";
            // This single-statement form is used only for columns that are not primary keys.
            var createlScript = $"ALTER TABLE {tableName} ALTER COLUMN {columnName} {newDataType} {isNullable};";

            sb.AppendLine($"GO");
            if (!MetadataOptions.SkipComments)
            {
                sb.AppendLine();
                sb.Append(GetCommentScript($"Change data type of {tableName}.{columnName} from {column.DataType} to {newDataType}"));
            }
            sb.AppendLine();
            // A primary key column is handled in three steps: drop the table's primary key, change
            // the type with NOT NULL forced, then add a primary key on this column alone. Each
            // step passes through Check.
            if (column.IsPrimaryKey)
            {
                Check(sb, $"ALTER TABLE {tableName} DROP PRIMARY KEY");
                Check(sb, $"ALTER TABLE {tableName} ALTER COLUMN {columnName} {newDataType} NOT NULL");
                Check(sb, $"ALTER TABLE {tableName} ADD PRIMARY KEY ({columnName})");
            }
            else
            {
                Check(sb, createlScript);
            }
            sb.AppendLine();
            sb.Append($"GO");

            // The whole block, including its GO lines, is reported as AlterColumn.
            OnUpdateScriptPartCreated(UpdateScriptType.AlterColumn, column, sb.ToString());

            return sb.ToString();
        }

        /// <summary>
        /// Gets the script to change the given column data type to identity.
        /// </summary>
        /// <param name="column"></param>
        /// <param name="seed"></param>
        /// <param name="increment"></param>
        /// <param name="isCreateNewRowIdentityValueEnabled"></param>
        /// <returns></returns>
        public override string GenerateIdentityToPrimaryKeyColumnScript(ColumnMetadata column, int seed, int increment, bool isCreateNewRowIdentityValueEnabled)
        {
            var sb = new StringBuilder();

            var tableName = GetTableFullname(column, true);
            var columnName = BeginQuote + column.ColumnName + EndQuote;
            // The sequence name is derived from the table and column, so table ORDERS and column
            // ID give ORDERS_IDENTITY_ID, qualified by the column's schema.
            var constraintName = column.TableName + "_IDENTITY_" + column.ColumnName;
            var constraintNameWithQuotation = $"{BeginQuote}{column.SchemaName}{EndQuote}.{BeginQuote}{constraintName}{EndQuote}";
            // When new-row identity values are enabled the clause reads ADD; otherwise it reads
            // NOCHECK.
            var constraintAction = isCreateNewRowIdentityValueEnabled ? "ADD" : "NOCHECK";

            sb.AppendLine($"GO");
            if (!MetadataOptions.SkipComments)
            {
                sb.AppendLine();
                sb.Append(GetCommentScript($"Change {tableName}.{columnName}"));
            }
            sb.AppendLine();
            sb.AppendLine($"GO");
            sb.AppendLine($"BEGIN TRANSACTION");
            sb.AppendLine($"GO");
            // A primary key is added first when the column is not already one, so the identity
            // column ends up as a key either way.
            if (!column.IsPrimaryKey)
                Check(sb, $"ALTER TABLE {tableName} ADD PRIMARY KEY ({columnName})");
            // Seed and increment go into the identity clause here and again into the RESTART
            // statement below. A seed of 1 and an increment of 1 give START WITH 1 INCREMENT BY 1.
            Check(sb, $"ALTER TABLE {tableName} ALTER COLUMN {columnName} {column.DataType} {constraintAction} GENERATED ALWAYS AS IDENTITY (START WITH {seed} INCREMENT BY {increment})");
            sb.AppendLine();
            sb.AppendLine($"GO");
            sb.AppendLine($"COMMIT TRANSACTION");
            sb.AppendLine($"GO");
            if (!MetadataOptions.SkipObjectExistenceCheck)
            {
                sb.AppendLine($"if (@creationDate IS null) ALTER TABLE {constraintNameWithQuotation} RESTART WITH {seed} INCREMENT BY {increment})");
            }
            else
            {
                sb.AppendLine($"ALTER TABLE {constraintNameWithQuotation} RESTART WITH {seed} INCREMENT BY {increment})");
            }
            Check(sb, $"ALTER TABLE {tableName} ALTER COLUMN {columnName} DEFAULT {constraintNameWithQuotation}");
            sb.AppendLine();
            sb.Append($"GO");

            // Unlike the column generators above, this method returns its text without calling
            // OnUpdateScriptPartCreated.
            return sb.ToString();
        }
        /// <summary>
        /// Check writes one statement. In the guarded form it wraps the statement in EXEC('...')
        /// and doubles its apostrophes, so DEFAULT 'x' becomes EXEC('... DEFAULT ''x''');. In the
        /// plain form it only appends a semicolon.
        /// </summary>
        private void Check(StringBuilder sb, string input)
        {
            if (!MetadataOptions.SkipObjectExistenceCheck)
            {
                var script = input.Replace("\x0027", "\x0027\x0027");
                sb.AppendLine($"EXEC('{script}');");
            }
            else
            {
                sb.AppendLine($"{input};");
            }
        }

        /// <summary>
        /// Gets the script to copy from source column and sets the given target columns.
        /// </summary>
        /// <param name="sourceColumn"></param>
        /// <param name="sourceIntegrityColumn"></param>
        /// <param name="destinationTable"></param>
        /// <param name="destinationColumnName"></param>
        /// <param name="destinationIntegrityColumn"></param>
        /// <returns></returns>
        public override string GenerateCopyScript(ColumnMetadata sourceColumn, ColumnMetadata sourceIntegrityColumn, TableMetadata destinationTable, string destinationColumnName, ColumnMetadata destinationIntegrityColumn)
        {
            // destinationColumn
            var destinationColumn = new ColumnMetadata(sourceColumn.Explorer, sourceColumn.SchemaName, sourceColumn.TableName, sourceColumn.ColumnName, sourceColumn.DataType, sourceColumn.IsNullable, sourceColumn.ColumnDefault, sourceColumn.Collation, sourceColumn.OrdinalPosition, sourceColumn.IsPrimaryKey, sourceColumn.IsForeignKey);
            // The copy keeps the source's schema, type, nullability and default, and only the
            // table and column names are retargeted to the destination.
            destinationColumn.TableName = destinationTable.TableName;
            destinationColumn.ColumnName = destinationColumnName;

            // select from
            var query = new StringBuilder();
            // All four full names are computed up front because the comment line, the UPDATE and
            // the INSERT each use them.
            var tableName = GetTableFullname(sourceColumn, true);
            var destinationTableName = GetTableFullname(destinationColumn, true);
            var sourceIntegrityTableName = GetTableFullname(sourceIntegrityColumn, true);
            var destinationIntegrityTableName = GetTableFullname(destinationIntegrityColumn, true);

            if (!MetadataOptions.SkipComments)
                query.AppendLine($"-- Copies the data from {tableName}.{BeginQuote}{sourceColumn.ColumnName}{EndQuote} to {destinationTableName}.{BeginQuote}{destinationColumn.ColumnName}{EndQuote} using {sourceIntegrityTableName}.{BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote} and {destinationIntegrityTableName}.{BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote}");

            // destination column
            query.AppendLine(GenerateCreateScript(destinationColumn));

            // begin condition
            if (!MetadataOptions.SkipObjectExistenceCheck)
                query.AppendLine($"if (@creationDate = '{sourceColumn.TableName.ToUpper()}.{sourceColumn.ColumnName.ToUpper()}') BEGIN");

            // copy script
            query.AppendLine($"if (@creationDate IS null) UPDATE {destinationTableName} set {BeginQuote}{destinationColumnName}{EndQuote} = (select {sourceColumn.ColumnName} from {tableName} where {destinationIntegrityTableName}.{BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote} = {sourceIntegrityTableName}.{BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote}) where exists (select 1 from {tableName} where {destinationIntegrityTableName}.{BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote} = {sourceIntegrityTableName}.{BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote})");
            query.AppendLine($"INSERT INTO {destinationTableName} ({BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote}, {BeginQuote}{destinationColumnName}{EndQuote}) select {sourceIntegrityColumn.ColumnName}, {sourceColumn.ColumnName} from {tableName} where not exists (select 1 from {destinationTableName} where {destinationTableName}.{BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote} = {tableName}.{BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote})");

            // end condition
            if (!MetadataOptions.SkipObjectExistenceCheck)
                query.AppendLine("END");

            return query.ToString();
        }

        /// <summary>
        /// Gets the script string to create the given constraint.
        /// </summary>
        /// <param name="constraint"></param>
        /// <returns></returns>
        public override string GenerateCreateScript(ConstraintMetadata constraint)
        {
            var sb = new StringBuilder();

            var tableName = GetTableFullname(constraint, true);
            string core;
            // Foreign keys get a REFERENCES clause; the schema prefix is omitted when
            // SkipSchemaName is set. CHECK uses CheckCondition as written. Any other type text is
            // placed before the column list as is, so "UNIQUE" gives ADD CONSTRAINT "N" UNIQUE
            // (cols).
            if (constraint.ConstraintType == FOREIGN_KEY)
                core = $"ALTER TABLE {tableName} ADD CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote} FOREIGN KEY ({constraint.GetColumnsString()}) REFERENCES {(MetadataOptions.SkipSchemaName ? "" : BeginQuote + constraint.RefTableSchema + EndQuote + ".")}{BeginQuote}{constraint.RefTable}{EndQuote} ({BeginQuote}{constraint.RefColumn}{EndQuote})";
            else if (constraint.ConstraintType == CHECK)
                core = $"ALTER TABLE {tableName} ADD CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote} CHECK ({constraint.CheckCondition})";
            else
                core = $"ALTER TABLE {tableName} ADD CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote} {constraint.ConstraintType} ({constraint.GetColumnsString()})";
            // Only the plain form ends with a semicolon; the guarded form ends with a newline
            // instead.
            if (!MetadataOptions.SkipObjectExistenceCheck)
                sb.AppendLine($"if (@creationDate IS null) {core}");
            else
                sb.Append($"{core};");

            var result = sb.ToString();

            OnUpdateScriptPartCreated(UpdateScriptType.CreateConstraint, constraint, result);

            return result;
        }

        /// <summary>
        /// Gets the script to delete the given constraint.
        /// </summary>
        /// <param name="constraint"></param>
        /// <returns></returns>
        public override string GenerateDropScript(ConstraintMetadata constraint)
        {
            var sb = new StringBuilder();

            // Drops the constraint by name within its table and reports the text as
            // DropConstraint.
            var tableName = GetTableFullname(constraint, true);

            if (!MetadataOptions.SkipObjectExistenceCheck)
                sb.AppendLine($"if (@creationDate IS null) ALTER TABLE {tableName} DROP CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote};");
            else
                sb.Append($"ALTER TABLE {tableName} DROP CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote};");

            var result = sb.ToString();

            OnUpdateScriptPartCreated(UpdateScriptType.DropConstraint, constraint, result);

            return result;
        }

        /// <summary>
        /// Creates db script to rename constraint.
        /// </summary>
        /// <param name="constraint"></param>
        /// <param name="newConstraintName"></param>
        /// <returns></returns>
        public override string GenerateRenameScript(ConstraintMetadata constraint, string newConstraintName)
        {
            var sb = new StringBuilder();

            // Like the other rename methods, this one returns text without reporting it through
            // OnUpdateScriptPartCreated.
            var tableName = GetTableFullname(constraint, true);

            if (!MetadataOptions.SkipComments)
                sb.AppendLine($"-- RENAME CONSTRAINT {tableName}.{BeginQuote}{constraint.ConstraintName}{EndQuote} TO {tableName}.{BeginQuote}{newConstraintName}{EndQuote};");
            if (!MetadataOptions.SkipObjectExistenceCheck)
                sb.AppendLine($"if (@creationDate = '{tableName}') sp_rename '{BeginQuote}{constraint.ConstraintName}{EndQuote}', '{BeginQuote}{newConstraintName}{EndQuote}';");
            else
                sb.Append($"sp_rename '{tableName}.{BeginQuote}{constraint.ConstraintName}{EndQuote}', '{BeginQuote}{newConstraintName}{EndQuote}';");

            return sb.ToString();
        }

        /// <summary>
        /// Gets the script to create the given index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public override string GenerateCreateScript(IndexMetadata index)
        {
            var sb = new StringBuilder();

            var tableName = GetTableFullname(index, true);
            // A non-unique index leaves an empty string between CREATE and INDEX. The column list
            // comes from the index's GetColumnsString, in the order AddColumn collected the
            // columns.
            var core = $"CREATE {(index.IsUnique ? "UNIQUE" : string.Empty)} INDEX {BeginQuote}{index.IndexName}{EndQuote} ON {tableName} ({index.GetColumnsString()})";
            if (!MetadataOptions.SkipObjectExistenceCheck)
                sb.AppendLine($"if (@creationDate IS null) {core}");
            else
                sb.Append($"{core};");

            var result = sb.ToString();

            OnUpdateScriptPartCreated(UpdateScriptType.CreateIndex, index, result);

            return result;
        }

        /// <summary>
        /// Gets the script to delete the given index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public override string GenerateDropScript(IndexMetadata index)
        {
            var sb = new StringBuilder();

            // The index is named without its table or schema, and the plain form has no closing
            // semicolon.
            if (!MetadataOptions.SkipObjectExistenceCheck)
                sb.AppendLine($"if (@creationDate IS null) DROP INDEX {BeginQuote}{index.IndexName}{EndQuote}");
            else
                sb.Append($"DROP INDEX {BeginQuote}{index.IndexName}{EndQuote}");

            var result = sb.ToString();

            OnUpdateScriptPartCreated(UpdateScriptType.DropIndex, index, result);

            return result;
        }

        /// <summary>
        /// Gets the script to create the given trigger.
        /// </summary>
        /// <param name="trigger"></param>
        /// <returns></returns>
        public override string GenerateCreateScript(TriggerMetadata trigger)
        {
            var sb = new StringBuilder();

            var tableName = GetTableFullname(trigger, true);
            // A non-blank FunctionDefinition is written on its own line before the CREATE TRIGGER
            // statement.
            if (!string.IsNullOrWhiteSpace(trigger.FunctionDefinition))
                sb.AppendLine($"{trigger.FunctionDefinition}");
            // Timing comes from TRIGGER_TYPE and the event list from GetTriggerEvent. A trigger
            // with no event flags therefore leaves an empty event slot before ON.
            if (!MetadataOptions.SkipObjectExistenceCheck)
                sb.AppendLine($"if (@creationDate IS null) CREATE TRIGGER {BeginQuote}{trigger.TriggerName}{EndQuote} {trigger.Timing} {GetTriggerEvent(trigger)} ON {tableName} AS {trigger.Definition} GO");
            else
                sb.Append($"CREATE TRIGGER {BeginQuote}{trigger.TriggerName}{EndQuote} {trigger.Timing} {GetTriggerEvent(trigger)} ON {tableName} AS {trigger.Definition} ;");

            var result = sb.ToString();

            OnUpdateScriptPartCreated(UpdateScriptType.CreateTrigger, trigger, result);

            return result;
        }

        /// <summary>
        /// Gets the script to delete the given trigger.
        /// </summary>
        /// <param name="trigger"></param>
        /// <returns></returns>
        public override string GenerateDropScript(TriggerMetadata trigger)
        {
            var sb = new StringBuilder();

            // The trigger is dropped by name alone and reported as DropTrigger.
            if (!MetadataOptions.SkipObjectExistenceCheck)
                sb.AppendLine($"if (@creationDate IS null) DROP TRIGGER {BeginQuote}{trigger.TriggerName}{EndQuote}");
            else
                sb.Append($"DROP TRIGGER {BeginQuote}{trigger.TriggerName}{EndQuote}");

            var result = sb.ToString();

            OnUpdateScriptPartCreated(UpdateScriptType.DropTrigger, trigger, result);

            return result;
        }

        /// <summary>
        /// Gets the script to create the given function.
        /// </summary>
        /// <param name="function"></param>
        /// <returns></returns>
        public override string GenerateCreateScript(FunctionMetadata function)
        {
            var sb = new StringBuilder();

            // The stored definition is used as the whole create statement. In the guarded form its
            // apostrophes are doubled inside EXEC('...'), and a null definition becomes EXEC('').
            if (!MetadataOptions.SkipObjectExistenceCheck)
                sb.AppendLine($"if (@creationDate IS null) EXEC('{function.Definition?.Replace("\x0027", "\x0027\x0027")}')");
            else
                sb.Append($"{function.Definition}");

            var result = sb.ToString();

            OnUpdateScriptPartCreated(UpdateScriptType.CreateFunction, function, result);

            return result;
        }

        /// <summary>
        /// Gets the script to delete the given function.
        /// </summary>
        /// <param name="function"></param>
        /// <returns></returns>
        public override string GenerateDropScript(FunctionMetadata function)
        {
            var sb = new StringBuilder();

            // The function is dropped by its full name, built by GetTableFullname, and the text is
            // reported as DropFunction.
            var tableName = GetTableFullname(function, true);

            if (!MetadataOptions.SkipObjectExistenceCheck)
                sb.AppendLine($"if (@creationDate IS null) DROP FUNCTION {tableName}");
            else
                sb.Append($"DROP FUNCTION {tableName};");

            var result = sb.ToString();

            OnUpdateScriptPartCreated(UpdateScriptType.DropFunction, function, result);

            return result;
        }

        /// <summary>
        /// Gets the script string to inner join columns of the given function.
        /// </summary>
        /// <param name="function"></param>
        /// <returns></returns>
        public override string SelectQuery(FunctionMetadata function)
        {
            // Only the codes "f", "s" and "t" are mapped; any other value, null included, throws
            // NotSupportedException. "f" calls the function from DUAL, "s" appends an empty
            // argument list, while "t" selects from the name as from a table.
            var result = function.FunctionType switch
            {
                "f" => $"SELECT {GetTableFullname(function, true)}() FROM DUAL",
                "s" => $"SELECT * FROM {GetTableFullname(function, true)}()",
                "t" => $"SELECT * FROM {GetTableFullname(function, true)}",
                _ => throw new NotSupportedException(function.FunctionType),
            };

            return result;
        }

        /// <summary>
        /// Gets the script to create the given procedure.
        /// </summary>
        /// <param name="storedProcedure"></param>
        /// <returns></returns>
        public override string GenerateCreateScript(StoredProcedureMetadata storedProcedure)
        {
            // The procedure text is written out like a function definition: as is in the plain
            // form, or with doubled apostrophes inside EXEC('...') in the guarded form.
            var sb = new StringBuilder();

            if (!MetadataOptions.SkipObjectExistenceCheck)
                sb.AppendLine($"if (@creationDate IS null) EXEC('{storedProcedure.Definition?.Replace("\x0027", "\x0027\x0027")}')");
            else
                sb.Append($"{storedProcedure.Definition}");

            var result = sb.ToString();

            OnUpdateScriptPartCreated(UpdateScriptType.CreateStoredProcedure, storedProcedure, result);

            return result;
        }

        /// <summary>
        /// Gets the script to delete the given procedure.
        /// </summary>
        /// <param name="storedProcedure"></param>
        /// <returns></returns>
        public override string GenerateDropScript(StoredProcedureMetadata storedProcedure)
        {
            var sb = new StringBuilder();

            // The procedure is dropped by its full name and the text is reported as
            // DropStoredProcedure.
            var tableName = GetTableFullname(storedProcedure, true);

            if (!MetadataOptions.SkipObjectExistenceCheck)
                sb.AppendLine($"if (@creationDate IS null) DROP PROCEDURE {tableName}");
            else
                sb.Append($"DROP PROCEDURE {tableName};");

            var result = sb.ToString();

            OnUpdateScriptPartCreated(UpdateScriptType.DropStoredProcedure, storedProcedure, result);

            return result;
        }

        /// <summary>
        /// Gets the script string to inner join columns of the given procedure.
        /// </summary>
        /// <param name="storedProcedure"></param>
        /// <returns></returns>
        public override string SelectQuery(StoredProcedureMetadata storedProcedure)
        {
            // The result is the procedure's full name after EXEC, with no arguments.
            return $"EXEC {GetTableFullname(storedProcedure, true)}";
        }

        /// <summary>
        /// Gets the script to create the given view.
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public override string GenerateCreateScript(ViewMetadata view)
        {
            var sb = new StringBuilder();

            // Only the view definition has its apostrophes doubled. The CREATE VIEW name AS prefix
            // is added around it, inside EXEC in the guarded form.
            var tableName = GetTableFullname(view, true);

            if (!MetadataOptions.SkipObjectExistenceCheck)
                sb.AppendLine($"if (@creationDate IS null) EXEC('CREATE VIEW {tableName} AS {view.Definition?.Replace("\x0027", "\x0027\x0027")}')");
            else
                sb.Append($"CREATE VIEW {tableName} AS {view.Definition}");

            var result = sb.ToString();

            OnUpdateScriptPartCreated(UpdateScriptType.CreateView, view, result);

            return result;
        }

        /// <summary>
        /// Gets the script to delete the given view.
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public override string GenerateDropScript(ViewMetadata view)
        {
            var sb = new StringBuilder();
            var tableName = GetTableFullname(view, true);

            // The guarded form runs the DROP through EXEC, and the plain form ends with a
            // semicolon. Both are reported as DropView.
            if (!MetadataOptions.SkipObjectExistenceCheck)
                sb.AppendLine($"if (@creationDate IS null) EXEC('DROP VIEW {tableName}')");
            else
                sb.Append($"DROP VIEW {tableName};");

            var result = sb.ToString();

            OnUpdateScriptPartCreated(UpdateScriptType.DropView, view, result);

            return result;
        }

        #endregion
    }
}
