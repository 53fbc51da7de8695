/*
 * Reads MySQL schema metadata from information_schema into the shared metadata model, and turns
 * that model back into MySQL script text for creating, altering, dropping, renaming and querying
 * tables, columns, constraints, indexes, triggers, functions, procedures and views. Each GetAll
 * method opens its own pooled connection through GetMySqlConnection and runs one query. When
 * MetadataOptions.IgnoreSchema_MySql_Systems is set, the query also gets a filter that skips the
 * system schemas. The rows are folded into metadata objects and returned as read-only lists. The
 * script generators build on each other: table scripts call the column, constraint, index and
 * trigger generators. Most generators also pass each statement to the inherited
 * OnUpdateScriptPartCreated, and they follow the MetadataOptions flags for quoting, comments,
 * existence checks and transactions.
 */
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace App.SqlServer
{
    /// <summary>
    /// IMetadataExplorer class for MySql databases
    /// </summary>
    internal class MySqlMetadataExplorer : BaseMetadataExplorer, IMetadataExplorer
    {
        #region CONST STRINGS      

        private const string CASCADE = "CASCADE";
        /// <summary>
        /// These literals must equal, character for character, the CONSTRAINT_TYPE strings built by
        /// the CASE expressions in GetAllConstraints ('PRIMARY KEY', 'FOREIGN KEY', 'CHECK'). Every
        /// generator branches on string equality with them, so a changed spelling on either side
        /// silently sends constraints down the wrong branch.
        /// </summary>
        private const string PRIMARY_KEY = "PRIMARY KEY";
        private const string FOREIGN_KEY = "FOREIGN KEY";
        private const string CHECK = "CHECK";

        #endregion

        /// <summary>
        /// Class ctor
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="metadataOptions"></param>
        public MySqlMetadataExplorer(string connectionString, IMetadataOptions metadataOptions) : base(connectionString, metadataOptions)
        {
        }

        /// <summary>
        /// Class ctor
        /// </summary>
        /// <param name="databaseConnection"></param>
        /// <param name="metadataOptions"></param>
        public MySqlMetadataExplorer(IDatabaseConnection databaseConnection, IMetadataOptions metadataOptions) : base(databaseConnection, metadataOptions)
        {
        }             

        #region ABSTRACT IMPLEMENTATIONS
        /// <summary>
        /// Method for getting an connection string depending on specified properties
        /// </summary>        
        /// <param name="databaseConnection">properties</param>
        /// <returns></returns>        
        #pragma warning disable CA1720 // Type name contains type name: MySqlConnectionStringBuilder
        protected override string GetConnectionString(IDatabaseConnection databaseConnection)
        {
            // Assembles the connection string from the connection properties rather than taking
            // one verbatim. The timeout is DEFAULT_CONNECTION_TIMEOUT rounded to whole seconds
            // with Math.Round's default to-even rule (30.4 s gives 30, 30.5 s gives 30, 31.5 s
            // gives 32) and then cast to uint. The utf8mb4 character set covers the full Unicode
            // range, including four-byte characters. Pooling is on because every metadata query
            // opens and disposes its own short-lived connection.
            MySqlConnectionStringBuilder mySqlConnectionStringBuilder = new()
            {
                Server = databaseConnection.ServerName,
                Port = databaseConnection.Port,
                UserID = databaseConnection.Login,
                Password = databaseConnection.Password,
                Database = databaseConnection.DatabaseName,
                ConnectionTimeout = (uint)Math.Round(DEFAULT_CONNECTION_TIMEOUT.TotalSeconds, 0),
                CharacterSet = "utf8mb4",
                Pooling = true,
            };

            // The builder normalises and escapes the keyword values, so a password containing
            // separators such as ';' comes out as a valid connection string.
            return mySqlConnectionStringBuilder.ConnectionString;
        }

        /// <summary>
        /// Method for getting database name
        /// </summary>
        /// <returns>database name</returns>
        protected override string GetDatabaseName()
        {
            // Parses the explorer's stored ConnectionString back into a builder and reads only its
            // Database keyword, so the result follows whatever connection string this instance
            // holds.
            return new MySqlConnectionStringBuilder(this.ConnectionString).Database;
        }

        /// <summary>
        /// Method for getting all schema metadata according to connection string
        /// </summary>       
        /// <returns>list of schema metadata</returns>
        protected override IEnumerable<SchemaMetadata> GetAllSchemas()
        {
            // Rows are accumulated here and returned wrapped with AsReadOnly, so callers can
            // enumerate the schemas but can't add to or remove from the list.
            List<SchemaMetadata> schemaMetadataList = new();

            using MySqlConnection mySqlConnection = GetMySqlConnection();
            // A null condition concatenates into the SQL as an empty string in C#, so with the
            // option off the query has no WHERE clause at all.
            string? condition = null;

            // LOWER makes the system-schema exclusion case-insensitive, so 'MySQL' or 'SYS' are
            // filtered the same as their lowercase forms.
            if (this.MetadataOptions.IgnoreSchema_MySql_Systems)
                condition = "WHERE LOWER(SCHEMA_NAME) NOT IN ('information_schema', 'mysql', 'performance_schema', 'sys')";

            // This condition starts with WHERE because the base query has none, unlike the other
            // GetAll methods whose conditions start with AND.
            using var command = new MySqlCommand("SELECT SCHEMA_NAME FROM information_schema.SCHEMATA " + condition + " ORDER BY SCHEMA_NAME", mySqlConnection);
            using var sqlDataReader = command.ExecuteReader();

            // Every schema row becomes one SchemaMetadata bound to this explorer, which later
            // script generation relies on for quoting and options.
            while (sqlDataReader.Read())
            {
                string schemaName = sqlDataReader.GetString(0);                

                schemaMetadataList.Add(new SchemaMetadata(this, schemaName));
            }
       
            return schemaMetadataList.AsReadOnly();
        }

        /// <summary>
        /// Method for getting all table metadata according to connection string and filters
        /// </summary>        
        /// <returns>list of table metadata</returns>
        protected override IEnumerable<TableMetadata> GetAllTables()
        {
            // GetAllTables follows the same pattern as GetAllSchemas: one pooled connection, one
            // query, and rows mapped into a read-only list.
            List<TableMetadata> tableMetadataList = new();

            using MySqlConnection mySqlConnection = GetMySqlConnection();
            string? condition = null;

            // The condition starts with AND because it is appended after the existing TABLE_TYPE
            // predicate in the WHERE clause.
            if (this.MetadataOptions.IgnoreSchema_MySql_Systems)
                condition = "AND TABLE_SCHEMA NOT IN ('information_schema', 'mysql', 'performance_schema', 'sys')";

            // TABLE_TYPE = 'BASE TABLE' keeps only ordinary tables and drops views, which
            // GetAllViews lists on its own. Ordering by schema and then name makes the list
            // deterministic between runs.
            using var command = new MySqlCommand(@"SELECT TABLE_SCHEMA, TABLE_NAME 
                                                   FROM information_schema.TABLES
                                                   WHERE TABLE_TYPE = 'BASE TABLE' " + condition + " ORDER BY TABLE_SCHEMA, TABLE_NAME", mySqlConnection);
        
            using var sqlDataReader = command.ExecuteReader();

            while (sqlDataReader.Read())
            {
                // Ordinal 0 is TABLE_SCHEMA and ordinal 1 is TABLE_NAME, matching the SELECT list
                // order; reordering the SELECT would silently swap these values.
                string schemaName = sqlDataReader.GetString(0);
                string tableName = sqlDataReader.GetString(1);
         
                tableMetadataList.Add(new TableMetadata(this, schemaName, tableName));
            }

            return tableMetadataList.AsReadOnly();
        }

        /// <summary>
        /// Method for getting all column metadata according to connection string and filters
        /// </summary>        
        /// <returns>list of column metadata</returns>
        protected override IEnumerable<ColumnMetadata> GetAllColumns()
        {
            List<ColumnMetadata> columnMetadataList = new();

            using MySqlConnection mySqlConnection = GetMySqlConnection();
            // The same optional system-schema filter as the other GetAll methods, appended after
            // 'WHERE 1 = 1' so it can always start with AND.
            string? condition = null;

            if (this.MetadataOptions.IgnoreSchema_MySql_Systems)
                condition = "AND TABLE_SCHEMA NOT IN ('information_schema', 'mysql', 'performance_schema', 'sys')";

            // Each row describes one column. Two correlated subqueries count the KEY_COLUMN_USAGE
            // rows for the same schema, table and column: the first counts rows in the constraint
            // named PRIMARY, and the second counts rows that have a referenced table, which marks
            // a foreign key. The result ordinals are 0 schema, 1 column name, 4 default, 5 data
            // type, 7 collation, 8 ordinal position, 9 primary-key count, 10 IS_NULLABLE and 11
            // foreign-key count. The reads below depend on these positions.
            using var command = new MySqlCommand(@"SELECT TABLE_SCHEMA, COLUMN_NAME, REFERENCED_COLUMN_NAME, COLUMN_KEY, COLUMN_DEFAULT, DATA_TYPE, CHARACTER_SET_NAME, COLLATION_NAME, ORDINAL_POSITION,
                                                          (SELECT COUNT(*) FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE WHERE CONSTRAINT_NAME = 'PRIMARY' 
                                                           AND TABLE_SCHEMA = t.TABLE_SCHEMA 
                                                           AND TABLE_NAME = t.TABLE_NAME 
                                                           AND COLUMN_NAME = t.COLUMN_NAME) AS IS_PRIMARY_KEY, 
                                                           IS_NULLABLE,   
                                                          (SELECT COUNT(*) FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE WHERE REFERENCED_TABLE_NAME IS NOT NULL 
                                                           AND TABLE_SCHEMA = t.TABLE_SCHEMA 
                                                           AND TABLE_NAME = t.TABLE_NAME 
                                                           AND COLUMN_NAME = t.COLUMN_NAME) AS IS_FOREIGN_KEY 
                                                           FROM INFORMATION_SCHEMA.COLUMNS t 
                                                           WHERE 1 = 1 " + condition + " ORDER BY TABLE_SCHEMA, TABLE_NAME, ORDINAL_POSITION", mySqlConnection);

            // The reader and the connection are released at the end of the method by their using
            // declarations, in reverse order of declaration.
            using var sqlDataReader = command.ExecuteReader();

            while (sqlDataReader.Read())
            {
                string columnName = sqlDataReader.GetString(1);
                string dataType = sqlDataReader.GetString(5);
                // IS_NULLABLE holds the text 'YES' or 'NO'. Only the exact string 'YES' makes the
                // column nullable.
                bool isNullable = sqlDataReader.GetString(10) == "YES";
                // A NULL default stays null rather than becoming an empty string. That keeps "no
                // default" apart from a default of '' and lets the generators skip the DEFAULT
                // clause.
                string? columnDefault = sqlDataReader.IsDBNull(4) ? null : sqlDataReader.GetString(4);
                string schemaName = sqlDataReader.GetString(0);
                string tableName = sqlDataReader.GetString(6);
                string? collation = sqlDataReader.IsDBNull(7) ? null : sqlDataReader.GetString(7);                
                // ORDINAL_POSITION is 1-based within its table, so the first column of a table
                // reads 1.
                int ordinalPosition = sqlDataReader.GetInt32(8);
                // A subquery count of 0 gives false. The flag is true only when the count is
                // exactly 1.
                bool isPrimaryKey = sqlDataReader.GetInt32(9) == 1;
                bool isForeignKey = sqlDataReader.GetInt32(11) == 1;

                // Each row yields exactly one ColumnMetadata. No merging is needed here, unlike
                // indexes and constraints, where one object can span several rows.
                columnMetadataList.Add(new ColumnMetadata(this, schemaName, tableName, columnName, dataType, isNullable, columnDefault, collation, ordinalPosition, isPrimaryKey, isForeignKey));
            }

            return columnMetadataList.AsReadOnly();
        }

        /// <summary>
        /// Method for getting all index metadata according to connection string and filters
        /// </summary>
        /// <returns>list of index metadata</returns>
        protected override IEnumerable<IndexMetadata> GetAllIndexes()
        {
            // Indexes that span several columns come back as several rows, one per column, and are
            // merged below into a single IndexMetadata.
            List<IndexMetadata> indexMetadataList = new();

            using MySqlConnection mySqlConnection = GetMySqlConnection();
            string? condition = null;

            if (this.MetadataOptions.IgnoreSchema_MySql_Systems)
                condition = "AND TABLE_SCHEMA NOT IN ('information_schema', 'mysql', 'performance_schema', 'sys')";

            // The query reads KEY_COLUMN_USAGE rows whose REFERENCED_TABLE_NAME is NULL, so
            // foreign key columns are left out. A constraint named PRIMARY is flagged as the
            // primary key.
            using var command = new MySqlCommand(@"SELECT CONSTRAINT_NAME, 
                                                   COLUMN_NAME,
                                                   CASE WHEN INDEX_TYPE = 'UNIQUE' THEN TRUE
                                                   ELSE FALSE
                                                   END AS IS_UNIQUE,
                                                   CASE WHEN CONSTRAINT_NAME = 'PRIMARY' THEN TRUE
                                                   ELSE FALSE
                                                   END AS IS_PRIMARY_KEY,
                                                   TABLE_SCHEMA,
                                                   TABLE_NAME
                                                   FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE 
                                                   WHERE REFERENCED_TABLE_NAME IS NULL " + condition + " ORDER BY TABLE_SCHEMA, TABLE_NAME", 
                                                   mySqlConnection);

            using var sqlDataReader = command.ExecuteReader();

            while (sqlDataReader.Read())
            {
                // Ordinals 0 to 5 follow the SELECT list: constraint name, column name, unique
                // flag, primary flag, schema and table.
                string constraintName = sqlDataReader.GetString(0);
                string columnName = sqlDataReader.GetString(1);
                bool isUnique = sqlDataReader.GetBoolean(2);
                bool isPrimaryKey = sqlDataReader.GetBoolean(3);
                string schemaName = sqlDataReader.GetString(4);
                string tableName = sqlDataReader.GetString(5);
                
                // The merge key is the triple of name, schema and table, because the same index
                // name can occur in different tables. For a PRIMARY key on (a, b), the first row
                // creates the index with column a and the second row hits this lookup and appends
                // b. The linear search makes the cost grow with the square of the row count.
                IndexMetadata? index = indexMetadataList.FirstOrDefault(i => i.IndexName == constraintName && i.SchemaName == schemaName && i.TableName == tableName);

                if (index == null)
                {
                    // Uniqueness and primary-key flags are taken from the first row of a given
                    // index; later rows only contribute columns.
                    indexMetadataList.Add(new IndexMetadata(this, schemaName, tableName, constraintName, columnName, isUnique, isPrimaryKey));
                }
                else
                {
                    index.AddColumn(columnName);
                }
            }
            

            return indexMetadataList.AsReadOnly();
        }

        /// <summary>
        /// Method for getting all constraint metadata according to connection string and filters
        /// </summary>        
        /// <returns>list of constraint metadata</returns>
        protected override IEnumerable<ConstraintMetadata> GetAllConstraints()
        {
            // Constraint rows are merged by name, schema and table into one ConstraintMetadata, in
            // the same way as indexes.
            List<ConstraintMetadata> constraintMetadataList = new();

            using MySqlConnection mySqlConnection = GetMySqlConnection();
            // Because the condition is appended at the very end of the query text, it lands in the
            // WHERE clause of the third SELECT only (the CHECK constraints), and the first two
            // SELECTs are not filtered by it.
            string? condition = null;

            if (this.MetadataOptions.IgnoreSchema_MySql_Systems)
                condition = "AND TABLE_SCHEMA NOT IN ('information_schema', 'mysql', 'performance_schema', 'sys')";

            // The query is a three-part UNION. The first part takes key-usage rows, leaving out
            // any constraint named after its table plus '_ibfk_1' (for example orders_ibfk_1 on
            // table orders), and types PRIMARY rows as 'PRIMARY KEY' and all others as ''. The
            // second part takes foreign key rows joined to REFERENTIAL_CONSTRAINTS, typed 'FOREIGN
            // KEY'. The third part takes CHECK constraints from TABLE_CONSTRAINTS, with no column
            // and the placeholder clause 'N/A'. UNION removes rows that are identical across
            // parts, and the final ORDER BY sorts the combined result.
            using var command = new MySqlCommand(@"SELECT CONSTRAINT_NAME, 
                                                   COLUMN_NAME, 
                                                   CASE WHEN CONSTRAINT_NAME = 'PRIMARY' THEN 'PRIMARY KEY'
                                                   ELSE ''
                                                   END AS CONSTRAINT_TYPE,
                                                   REFERENCED_TABLE_SCHEMA, 
                                                   REFERENCED_TABLE_NAME, 
                                                   REFERENCED_COLUMN_NAME, 
                                                   NULL AS CHECK_CLAUSE,
                                                   TABLE_SCHEMA, TABLE_NAME
                                                   FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE
                                                   WHERE 1 = 1 AND CONSTRAINT_NAME != CONCAT(TABLE_NAME, '_ibfk_1')
                                                   UNION
                                                   SELECT kcu.CONSTRAINT_NAME, 
                                                   kcu.COLUMN_NAME, 
                                                   'FOREIGN KEY' AS CONSTRAINT_TYPE,
                                                   kcu.REFERENCED_TABLE_SCHEMA,
                                                   kcu.REFERENCED_TABLE_NAME, 
                                                   kcu.REFERENCED_COLUMN_NAME, 
                                                   NULL AS CHECK_CLAUSE,
                                                   kcu.TABLE_SCHEMA, 
                                                   kcu.TABLE_NAME
                                                   FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE kcu 
                                                   JOIN INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS rc ON kcu.CONSTRAINT_NAME = rc.CONSTRAINT_NAME 
                                                   WHERE kcu.REFERENCED_TABLE_NAME IS NOT NULL
                                                   UNION SELECT CONSTRAINT_NAME AS CONSTRAINT_NAME, 
                                                   NULL AS COLUMN_NAME, 
                                                   CASE WHEN CONSTRAINT_TYPE = 'CHECK' THEN 'CHECK'
                                                   ELSE ''
                                                   END AS CONSTRAINT_TYPE,
                                                   NULL AS REFERENCED_TABLE_SCHEMA,
                                                   NULL AS REFERENCED_TABLE_NAME, 
                                                   NULL AS REFERENCED_COLUMN_NAME, 
                                                   'N/A' AS CHECK_CLAUSE,
                                                   TABLE_SCHEMA, 
                                                   TABLE_NAME 
                                                   FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS 
                                                   WHERE CONSTRAINT_TYPE = 'CHECK' " + condition + " ORDER BY TABLE_SCHEMA, TABLE_NAME, CONSTRAINT_TYPE, CONSTRAINT_NAME",
                                                   mySqlConnection);

            using var sqlDataReader = command.ExecuteReader();

            while (sqlDataReader.Read())
            {
                // The ordinals follow the shared column list of all three UNION parts: 0 name, 1
                // column, 2 type, 3 to 5 reference schema, table and column, 6 check clause, 7
                // schema and 8 table.
                string constraintName = sqlDataReader.GetString(0);
                // CHECK rows carry a NULL column, so the column name is nullable here and is
                // passed on as null.
                string? columnName = sqlDataReader.IsDBNull(1) ? null : sqlDataReader.GetString(1);
                string constraintType = sqlDataReader.GetString(2);
                string? refTableSchema = sqlDataReader.IsDBNull(3) ? null : sqlDataReader.GetString(3);
                string? refTable = sqlDataReader.IsDBNull(4) ? null : sqlDataReader.GetString(4);
                string? refColumn = sqlDataReader.IsDBNull(5) ? null : sqlDataReader.GetString(5);
                string? checkCondition = sqlDataReader.IsDBNull(6) ? null : sqlDataReader.GetString(6);
                string schemaName = sqlDataReader.GetString(7);
                string tableName = sqlDataReader.GetString(8);

                // The first row for a name, schema and table triple fixes the type, the references
                // and the check clause. Every later row with the same triple only appends its
                // column, so a two-column foreign key (a, b) becomes one constraint listing a then
                // b.
                ConstraintMetadata? constraint = constraintMetadataList.FirstOrDefault(c => c.ConstraintName == constraintName && c.SchemaName == schemaName && c.TableName == tableName);

                if (constraint == null)
                {
                    constraintMetadataList.Add(new ConstraintMetadata(this, schemaName, tableName, constraintName, columnName, constraintType, checkCondition, refTableSchema, refTable, refColumn));
                }
                else
                {
                    constraint.AddColumn(columnName);
                }
            }
            

            return constraintMetadataList.AsReadOnly();
        }

        /// <summary>
        /// Method for getting all trigger metadata according to connection string and filters
        /// </summary>        
        /// <returns>list of trigger metadata</returns>
        protected override IEnumerable<TriggerMetadata> GetAllTriggers()
        {
            // Each trigger row maps to one TriggerMetadata; triggers are never merged.
            List<TriggerMetadata> triggerMetadataList = new();

            using MySqlConnection mySqlConnection = GetMySqlConnection();
            string? condition = null;

            // The filter tests TRIGGER_SCHEMA, which is the schema that owns the trigger, not the
            // schema of the table it fires on.
            if (this.MetadataOptions.IgnoreSchema_MySql_Systems)
                condition = "AND TRIGGER_SCHEMA NOT IN ('information_schema', 'mysql', 'performance_schema', 'sys')";

            // The ordinals are 0 trigger schema, 1 catalog, 2 name, 3 table schema, 4 table, 5 to
            // 7 the AFTER, BEFORE and INSTEAD OF flags, 8 to 10 the INSERT, UPDATE and DELETE
            // flags, 11 type, 12 timing, 13 disabled flag, 14 definer, 15 body, 16 function
            // definition and 17 comment. IsDisabled, FunctionDefinition and Comment are constants
            // in the query rather than catalog values.
            using var command = new MySqlCommand(@"SELECT t.TRIGGER_SCHEMA AS 'SchemaName',		
                                                   t.TRIGGER_CATALOG AS 'DatabaseName',
                                                   t.TRIGGER_NAME AS 'TriggerName', 
                                                   t.EVENT_OBJECT_SCHEMA AS 'TableSchemaName', 
                                                   t.EVENT_OBJECT_TABLE AS 'TableName',
                                                   CASE WHEN t.ACTION_TIMING = 'AFTER' THEN 1
     	                                            ELSE 0
     	                                            END AS 'IsAfter',
                                                    CASE WHEN t.ACTION_TIMING = 'BEFORE' THEN 1
     	                                             ELSE 0
     	                                             END AS 'IsBefore',
                                                    CASE WHEN t.ACTION_TIMING = 'INSTEAD OF' THEN 1
     	                                             ELSE 0
     	                                             END AS 'IsInsteadOf',
                                                    CASE WHEN t.EVENT_MANIPULATION = 'INSERT' THEN 1
     	                                             ELSE 0
     	                                             END AS 'IsInsert',
                                                    CASE WHEN t.EVENT_MANIPULATION = 'UPDATE' THEN 1
     	                                             ELSE 0
     	                                             END AS 'IsUpdate',
                                                    CASE WHEN t.EVENT_MANIPULATION = 'DELETE' THEN 1
     	                                             ELSE 0
     	                                             END AS 'IsDelete',
                                                    '' AS 'TriggerType',
                                                    CASE WHEN t.ACTION_TIMING = 'AFTER' THEN 'AFTER'
     	                                             WHEN t.ACTION_TIMING = 'BEFORE' THEN 'BEFORE'
     	                                             WHEN t.ACTION_TIMING = 'INSTEAD OF' THEN 'INSTEAD OF'
     	                                             END AS 'Timing',
                                                    false AS 'IsDisabled',   
                                                    DEFINER AS 'Definer',
                                                    t.ACTION_STATEMENT AS 'Definition',
                                                    '' AS 'FunctionDefinition',
                                                    '' AS 'Comment'
                                                    FROM INFORMATION_SCHEMA.TRIGGERS t
                                                    WHERE 1 = 1 " + condition + " ORDER BY t.TRIGGER_SCHEMA, t.EVENT_OBJECT_TABLE", mySqlConnection);

            using var sqlDataReader = command.ExecuteReader();

            while (sqlDataReader.Read())
            {
                string schemaName = sqlDataReader.GetString(0);
                string triggerName = sqlDataReader.GetString(2);
                string tableSchema = sqlDataReader.GetString(3);
                string table = sqlDataReader.GetString(4);
                bool isAfter = sqlDataReader.GetInt32(5) == 1;
                // The event flags come from ordinals 8 (INSERT), 9 (UPDATE) and 10 (DELETE). They
                // are read out of SELECT order, so match them by ordinal and not by position in
                // this block.
                bool isUpdate = sqlDataReader.GetInt32(9) == 1;
                bool isInsert = sqlDataReader.GetInt32(8) == 1;
                bool isDelete = sqlDataReader.GetInt32(10) == 1;
                string timing = sqlDataReader.GetString(12);
                // The query always yields false here, so isDisabled is false for every row and the
                // enabled argument passed below is always true.
                bool isDisabled = sqlDataReader.GetInt32(13) == 1;
                // The query supplies an empty string rather than NULL, so the result is '' for
                // every row. The trigger create script skips it because it tests with
                // IsNullOrWhiteSpace.
                string? functionDefinition = sqlDataReader.IsDBNull(16) ? null : sqlDataReader.GetString(16);
                string? definition = sqlDataReader.IsDBNull(15) ? null : sqlDataReader.GetString(15);
                string? comment = sqlDataReader.IsDBNull(17) ? null : sqlDataReader.GetString(17);

                // The trigger is attached to the table's schema and name from ordinals 3 and 4, so
                // its full name is built from the table it fires on, not from TRIGGER_SCHEMA.
                triggerMetadataList.Add(new TriggerMetadata(this, tableSchema, table, triggerName, isUpdate, isDelete, isInsert, timing, !isDisabled, definition, false, null, functionDefinition));
            }

            

            return triggerMetadataList.AsReadOnly();
        }

        /// <summary>
        /// Method for getting all user defined function metadata according to connection string and filters
        /// </summary>
        /// <returns>list of user defined function metadata</returns>
        protected override IEnumerable<FunctionMetadata> GetAllFunctions()
        {
            // Functions are read from INFORMATION_SCHEMA.ROUTINES restricted to ROUTINE_TYPE
            // 'FUNCTION'. Stored procedures come from the same view in GetAllStoredProcedures.
            List<FunctionMetadata> functionMetadataList = new();

            using MySqlConnection mySqlConnection = GetMySqlConnection();
            string? condition = null;

            if (this.MetadataOptions.IgnoreSchema_MySql_Systems)
                condition = "AND LOWER(ROUTINE_SCHEMA) NOT IN ('information_schema', 'mysql', 'performance_schema', 'sys')";

            // Besides the schema, name and body, the query asks for two aggregated texts per
            // routine: a comma-separated description of its parameters and a comma-separated list
            // of output data types. Both are wrapped in IFNULL so that a routine with no matching
            // parameters yields '' instead of NULL.
            using var command = new MySqlCommand(@"SELECT ROUTINE_SCHEMA, ROUTINE_NAME, 
                                                   IFNULL((SELECT string_agg(PARAMETER_NAME || ' ' || PARAMETER_MODE || ' ' || DATA_TYPE, ',') AS ARGUMENT_TYPES 
                                                           FROM INFORMATION_SCHEMA.PARAMETERS p WHERE p.SPECIFIC_NAME = t.ROUTINE_NAME 
                                                           GROUP BY IN_OUT, SPECIFIC_NAME), '') AS ARGUMENT_TYPES,
                                                   ifnull((SELECT string_agg(DATA_TYPE, ',')
                                                   FROM INFORMATION_SCHEMA.PARAMETERS p WHERE p.SPECIFIC_NAME = t.ROUTINE_NAME AND IN_OUT = 'OUT'), '') AS OUTPUT_TYPE,                     
                                                   ROUTINE_DEFINITION FROM INFORMATION_SCHEMA.ROUTINES t 
                                                   WHERE ROUTINE_TYPE = 'FUNCTION' " + condition + " ORDER BY ROUTINE_SCHEMA, ROUTINE_NAME", mySqlConnection);

            using var sqlDataReader = command.ExecuteReader();

            while (sqlDataReader.Read())
            {
                string schemaName = sqlDataReader.GetString(0);
                string routineName = sqlDataReader.GetString(1);
                // A NULL aggregate is mapped to string.Empty on this side as well, so
                // argumentTypes is never null even though it is declared nullable.
                string? argumentTypes = sqlDataReader.IsDBNull(2) ? string.Empty : sqlDataReader.GetString(2);
                string? outputType = sqlDataReader.IsDBNull(3) ? string.Empty : sqlDataReader.GetString(3);
                string definition = sqlDataReader.GetString(4);                

                // Argument and output texts are stored as they arrive. SelectQuery later puts
                // ArgumentTypes straight between the call parentheses.
                functionMetadataList.Add(new FunctionMetadata(this, schemaName, routineName, definition, argumentTypes, outputType));
            }
            

            return functionMetadataList.AsReadOnly();
        }

        /// <summary>
        /// Method for getting all stored procedure metadata according to connection string and filters
        /// </summary>
        /// <returns>list of stored procedure metadata</returns>
        protected override IEnumerable<StoredProcedureMetadata> GetAllStoredProcedures()
        {
            // Same shape as GetAllFunctions, restricted to ROUTINE_TYPE 'PROCEDURE' and without
            // the output-type column.
            List<StoredProcedureMetadata> storedProcedureMetadataList = new();

            using MySqlConnection mySqlConnection = GetMySqlConnection();

            string? condition = null;

            if (this.MetadataOptions.IgnoreSchema_MySql_Systems)
                condition = "AND LOWER(ROUTINE_SCHEMA) NOT IN ('information_schema', 'mysql', 'performance_schema', 'sys')";

            using var command = new MySqlCommand(@"SELECT ROUTINE_SCHEMA, ROUTINE_NAME, 
                                                    IFNULL((SELECT string_agg(PARAMETER_NAME || ' ' || PARAMETER_MODE || ' ' || DATA_TYPE, ',') AS ARGUMENT_TYPES 
                                                            FROM INFORMATION_SCHEMA.PARAMETERS p WHERE p.SPECIFIC_NAME = t.ROUTINE_NAME 
                                                            GROUP BY IN_OUT, SPECIFIC_NAME), '') AS ARGUMENT_TYPES, ROUTINE_DEFINITION FROM INFORMATION_SCHEMA.ROUTINES t 
                                                    WHERE ROUTINE_TYPE = 'PROCEDURE' " + condition + " ORDER BY ROUTINE_SCHEMA, ROUTINE_NAME", mySqlConnection);

            using var sqlDataReader = command.ExecuteReader();

            while (sqlDataReader.Read())
            {
                string schemaName = sqlDataReader.GetString(0);
                string routineName = sqlDataReader.GetString(1);
                // A missing parameter list becomes an empty string, while a missing body stays
                // null (ordinal 3) and is turned into '' only when a create script is generated.
                string? argumentTypes = sqlDataReader.IsDBNull(2) ? string.Empty : sqlDataReader.GetString(2);
                string? definition = sqlDataReader.IsDBNull(3) ? null : sqlDataReader.GetString(3);         
               

                storedProcedureMetadataList.Add(new StoredProcedureMetadata(this, schemaName, routineName, definition, argumentTypes));
            }
            

            return storedProcedureMetadataList.AsReadOnly();
        }

        /// <summary>
        /// Method for getting all view metadata according to connection string and filters
        /// </summary>        
        /// <returns>list of view metadata</returns>
        protected override IEnumerable<ViewMetadata> GetAllViews()
        {            
            // Each view row yields one ViewMetadata holding its schema, name and definition text.
            List<ViewMetadata> viewMetadataList = new();

            using MySqlConnection mySqlConnection = GetMySqlConnection();
            string? condition = null;

            if (this.MetadataOptions.IgnoreSchema_MySql_Systems)
                condition = "AND TABLE_SCHEMA NOT IN ('information_schema', 'mysql', 'performance_schema', 'sys')";

            using var command = new MySqlCommand(@"SELECT TABLE_SCHEMA, TABLE_NAME, VIEW_DEFINITION, 
                                                  FROM INFORMATION_SCHEMA.VIEWS t 
                                                  WHERE 1 = 1 " + condition + " ORDER BY TABLE_SCHEMA, TABLE_NAME", mySqlConnection);

            using var sqlDataReader = command.ExecuteReader();

            while (sqlDataReader.Read())
            {
                string schemaName = sqlDataReader.GetString(0);
                string viewName = sqlDataReader.GetString(1);
                // A NULL VIEW_DEFINITION becomes an empty string, so the definition stored on the
                // view is never null.
                string? definition = sqlDataReader.IsDBNull(2) ? string.Empty : sqlDataReader.GetString(2);
                
                viewMetadataList.Add(new ViewMetadata(this, schemaName, viewName, definition));
            }
           

            return viewMetadataList.AsReadOnly();
        }
        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// Method for getting SqlConnection from connection string
        /// </summary>
        /// <returns></returns>
        private MySqlConnection GetMySqlConnection()
        {
            // Returns an already opened connection that the caller owns. Every caller holds it in
            // a using declaration, so disposal returns it to the pool. A failed Open throws before
            // any command runs, and the exception propagates to the GetAll method that asked.
            MySqlConnection mySqlConnection = new(this.ConnectionString);
            mySqlConnection.Open();

            return mySqlConnection;
        }

        /// <summary>
        /// Method for handling end situation for trigger events
        /// </summary>
        /// <param name="trigger">trigger</param>
        /// <returns></returns>
        private string? GetEventEndSituation(TriggerMetadata trigger)
        {
            // Builds the event list for CREATE TRIGGER in a fixed order: INSERT, UPDATE, DELETE,
            // TRUNCATE. For a trigger flagged for insert and update the result is "INSERT OR
            // UPDATE". With no flags set it returns an empty string.
            List<string> events = new();
            
            if (trigger.IsInsert)
                events.Add("INSERT");

            if (trigger.IsUpdate)
                events.Add("UPDATE");

            if (trigger.IsDelete)
                events.Add("DELETE");

            if (trigger.IsTruncate)
                events.Add("TRUNCATE");

            return string.Join($" OR ", events);
        }

        /// <summary>
        /// Method for getting exists condition for update scripts
        /// </summary>
        /// <returns></returns>
        private string? GetExistsCondition()
        {
            // Returns null when SkipObjectExistenceCheck is set, so the DROP generators
            // interpolate nothing at that spot and only a stray space remains. Otherwise it
            // returns a fixed text fragment.
            if (this.MetadataOptions.SkipObjectExistenceCheck)
                return null;
                        
            return "IF NOT EXISTS (";
        }

        /// <summary>
        /// Method for getting not exists condition for update scripts
        /// </summary>
        /// <returns></returns>
        private string? GetNotExistsCondition()
        {
            // The counterpart used by the CREATE and ADD generators. It is also null when
            // existence checks are skipped, so both helpers respond to the same option.
            if (this.MetadataOptions.SkipObjectExistenceCheck)
                return null;

            return "IF NOT EXISTS (";
        }

        /// <summary>
        /// Method for getting unique index condition for update script
        /// </summary>
        /// <param name="index">index</param>
        /// <returns></returns>
        private string? GetUniqueSituation(IndexMetadata index)
        {
            // Returns null for non-unique indexes, so the index create script reads "CREATE
            // INDEX" with a doubled space, and "CREATE UNIQUE INDEX" when IsUnique is set.
            if (!index.IsUnique)
                return null;

            return "UNIQUE";
        }

        #endregion

        #region OVERRIDE METHODS

        /// <summary>
        /// Property for getting begin quote symbol
        /// </summary>
        public override string? BeginQuote
        {
            get
            {
                // MySQL quotes identifiers with backticks, so a quoted name such as
                // `shop`.`orders` is returned as is. When SkipQuotes is set the getter returns
                // null, and every generator that interpolates BeginQuote and EndQuote then emits
                // bare names like shop.orders.
                if (this.MetadataOptions.SkipQuotes)
                    return null;

                return "`";
            }
        }

        /// <summary>
        /// Property for getting end quote symbol
        /// </summary>
        public override string? EndQuote
        {
            get
            {
                // This must stay in step with BeginQuote; both read the same SkipQuotes flag so
                // the opening and closing quotes are always present or absent together.
                if (this.MetadataOptions.SkipQuotes)
                    return null;

                return "`";
            }
        }

        /// <summary>
        /// Property for getting database type
        /// </summary>
        public override DatabaseType DatabaseType
        {
            get
            {
                // Identifies this explorer as the MySQL implementation.
                return DatabaseType.MySQL;
            }
        }

        /// <summary>
        /// Method for getting all database names according to connection string
        /// </summary>             
        /// <returns>list of database names</returns>
        public override IEnumerable<string> GetDatabaseNames()
        {
            List<string> databaseNameList = new();

            using MySqlConnection mySqlConnection = GetMySqlConnection();

            // SHOW DATABASES lists every database the login can see. IgnoreSchema_MySql_Systems
            // isn't applied here, so system databases are included.
            using var command = new MySqlCommand(@"SHOW DATABASES", mySqlConnection);
            using var sqlDataReader = command.ExecuteReader();

            while (sqlDataReader.Read())
            {
                // SHOW DATABASES returns a single column, so ordinal 0 is the database name.
                string databaseName = sqlDataReader.GetString(0);
                              
                databaseNameList.Add(databaseName);
            }

            // The list is read-only for callers, as with the GetAll methods.
            return databaseNameList.AsReadOnly();
        }

        /// <summary>
        /// Method for generating comment script
        /// </summary>
        /// <param name="comment">comment</param>
        /// <returns>comment script</returns>
        public override string GetCommentScript(string? comment)
        {
            // Produces a single "-- text;" line, ending in a semicolon and a newline, or an empty
            // string when SkipComments is set. A null comment yields "-- ;".
            StringBuilder stringBuilder = new();

            if (!this.MetadataOptions.SkipComments)
                stringBuilder.AppendLine($@"-- {comment};");

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Method for executing query
        /// </summary>
        /// <param name="query">query</param>
        /// <returns>result as a data table</returns>
        public override DataTable ExecuteQuery(string query)
        {
            // Runs the query text exactly as given, with no parameters, and returns its rows. The
            // caller is responsible for what the text contains.
            DataTable resultDataTable = new();

            using MySqlConnection mySqlConnection = GetMySqlConnection();
            using MySqlCommand command = new(query, mySqlConnection);
            using MySqlDataAdapter mySqlDataAdapter = new(command);

            // The connection is already open, so Fill runs the command on it and the using
            // declarations close everything afterwards. The first result set is loaded into the
            // table.
            mySqlDataAdapter.Fill(resultDataTable);

            return resultDataTable;
        }

        /// <summary>
        /// Method for getting first part of update script
        /// </summary>
        /// <returns></returns>
        public override string GetBeginPartOfUpdateScript()
        {
            StringBuilder stringBuilder = new();

            // The timestamp is local time formatted "yyyy-MM-dd hh:mm:ss". "hh" is the 12-hour
            // clock and no AM/PM marker is added, so 14:05 is written as 02:05.
            stringBuilder.Append($@"-- {this.DatabaseName} update script generated by TeldeLor Metadata Explorer component on {DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss")}");

            if (!this.MetadataOptions.SkipInitialSets)
                stringBuilder.Append($"SET QUOTED_IDENTIFIER ON;\nSET DATEFORMAT YMD;");

            // The opening transaction statement is controlled by the same
            // SkipTransactionForUpdateScript flag as the COMMIT in GetEndPartOfUpdateScript, so
            // the begin and end parts are meant to be generated together.
            if (!this.MetadataOptions.SkipTransactionForUpdateScript)
                stringBuilder.AppendLine($"BEGIN TRANSACTION;");

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Method for getting last part of update script after each query
        /// </summary>
        /// <returns></returns>
        public override string GetPartAfterEachQueryOfUpdateScript()
        {
            StringBuilder stringBuilder = new();

            // The separator between statements is a blank line that appears only when comments are
            // enabled. With SkipComments set the method returns an empty string.
            if (!this.MetadataOptions.SkipComments)
                stringBuilder.AppendLine();

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Method for getting last part of update script
        /// </summary>
        /// <returns></returns>
        public override string GetEndPartOfUpdateScript()
        {
            StringBuilder stringBuilder = new();
            
            // Emits COMMIT only when GetBeginPartOfUpdateScript also opened the transaction,
            // because both check the same flag.
            if (!this.MetadataOptions.SkipTransactionForUpdateScript)
                stringBuilder.AppendLine($"COMMIT;");

            return stringBuilder.ToString();
        }

        #region TABLE
        /// <summary>
        /// Method for generating table create script simple
        /// </summary>
        /// <param name="table">table</param>
        /// <returns>script</returns>
        protected override string GenerateCreateScriptSimple(TableMetadata table)
        {            
            // Two builders serve two outputs. generalStringBuilder collects the CREATE TABLE
            // statement followed by the sections for constraints, indexes and triggers, and that
            // full text is returned. updateScriptStringBuilder takes a snapshot of the CREATE
            // TABLE statement alone, which is the only part reported as the CreateTable update.
            StringBuilder generalStringBuilder = new();
            StringBuilder updateScriptStringBuilder = new();
            // The null-forgiving operator assumes GetTableFullname always produces a name for a
            // table. A null would end up as an empty name inside the script rather than throwing
            // here.
            string tableName = GetTableFullname(table, useQuotes: true)!;
            string columnSpec;

            generalStringBuilder.AppendLine($"CREATE TABLE {this.GetNotExistsCondition()} {tableName} (");
            // The first entry is prefixed with newline and tab, and every later entry with
            // newline, tab and comma, giving a leading-comma layout: for columns id and name the
            // body reads "\n\t`id` ..." then "\n\t,`name` ...". AppendLine adds its own newline,
            // so entries are separated by blank lines.
            columnSpec = "\n\t";

            foreach (ColumnMetadata column in table.Columns)
            {
                // Nullable columns get no nullability text and non-nullable ones get "NOT NULL". A
                // DEFAULT clause is added only when ColumnDefault is not null, empty or
                // whitespace.
                generalStringBuilder.AppendLine($"{columnSpec}{this.BeginQuote}{column.ColumnName}{this.EndQuote} {column.DataType} {(column.IsNullable ? "" : "NOT NULL")}{(!string.IsNullOrWhiteSpace(column.ColumnDefault) ? $"DEFAULT {column.ColumnDefault}" : null)}");
                columnSpec = "\n\t,";
            }
            foreach (ConstraintMetadata constraint in table.Constraints)
            {
                // Only the primary key is written inside CREATE TABLE. All other constraints are
                // emitted afterwards as separate ALTER TABLE statements, once the table exists.
                if (constraint.ConstraintType == PRIMARY_KEY)
                {
                    generalStringBuilder.AppendLine($"{columnSpec}CONSTRAINT {this.BeginQuote}{constraint.ConstraintName}{this.EndQuote} {constraint.ConstraintType} ({constraint.GetColumnsString()})");
                    columnSpec = "\n\t,";
                }
            }
            generalStringBuilder.Append(");");

            // The snapshot is taken before the trailing newline and the dependent sections are
            // added, so the CreateTable update holds exactly the CREATE TABLE statement.
            updateScriptStringBuilder.Append(generalStringBuilder.ToString());
            generalStringBuilder.AppendLine();

            if (table.Constraints.Count > 0)
            {
                generalStringBuilder.AppendLine("");
                // The section headings are SQL comment lines built from keys in the base class.
                // They mark where each object type's statements begin in the combined script.
                generalStringBuilder.AppendLine($"-- {_CONSTRAINTS_KEY}");
                generalStringBuilder.AppendLine("");

                foreach (ConstraintMetadata constraint in table.Constraints)
                {
                    // Primary keys are skipped here because they were already written inside
                    // CREATE TABLE above. Each remaining constraint comes from
                    // GenerateCreateScript, which reports its own CreateConstraint update as it is
                    // built.
                    if (constraint.ConstraintType != PRIMARY_KEY)
                        generalStringBuilder.AppendLine(GenerateCreateScript(constraint));
                }
            }

            if (table.Indexes.Count > 0)
            {
                generalStringBuilder.AppendLine("");
                generalStringBuilder.AppendLine($"-- {_INDEXES_KEY}");
                generalStringBuilder.AppendLine("");

                foreach (IndexMetadata index in table.Indexes)
                {
                    // The index behind the primary key is skipped, since the primary key
                    // constraint in CREATE TABLE already creates it.
                    if (!index.IsPrimaryKey)
                        generalStringBuilder.AppendLine(GenerateCreateScript(index));
                }
            }

            if (table.Triggers.Count > 0)
            {
                generalStringBuilder.AppendLine("");
                generalStringBuilder.AppendLine($"-- {_TRIGGERS_KEY}");
                generalStringBuilder.AppendLine("");

                foreach (TriggerMetadata trigger in table.Triggers)
                {
                    generalStringBuilder.AppendLine(GenerateCreateScript(trigger));
                }
            }

            // The nested generators fire their own updates while the sections are built. The
            // CreateTable update is raised last, after those constraint, index and trigger
            // updates.
            OnUpdateScriptPartCreated(UpdateScriptType.CreateTable, table, updateScriptStringBuilder.ToString());

            return generalStringBuilder.ToString();
        }

        /// <summary>
        /// Method for generating table create script with column scripts separately
        /// </summary>
        /// <param name="table">table</param>
        /// <returns>script</returns>
        protected override string GenerateCreateScriptWithColumnScriptsSeparately(TableMetadata table)
        {            
            // Differs from GenerateCreateScriptSimple in one way: CREATE TABLE contains only the
            // primary key columns and the primary key constraint. Every other column is added
            // afterwards by its own ALTER TABLE ADD statement. The constraint, index and trigger
            // sections and the update reporting work the same way.
            StringBuilder generalStringBuilder = new();
            StringBuilder updateScriptStringBuilder = new();
            string tableName = GetTableFullname(table, useQuotes: true)!;
            string columnSpec;

            generalStringBuilder.AppendLine($"CREATE TABLE {this.GetNotExistsCondition()} {tableName} (");
            columnSpec = "\n\t";     
           
            foreach (ConstraintMetadata constraint in table.Constraints)
            {
                if (constraint.ConstraintType == PRIMARY_KEY)
                {
                    // ColumnNames is split on commas and each piece is matched against ColumnName
                    // with exact, case-sensitive equality. For "id,region", both id and region
                    // must exist in table.Columns with exactly those names.
                    string[]? columns = constraint.ColumnNames.Split(',');
                    
                    for (int i = 0; i < columns.Length; i++)
                    {
                        string columnName = columns[i];
                        ColumnMetadata? column = table.Columns.FirstOrDefault(c => c.ColumnName == columnName);

                        // The null-forgiving access assumes every primary key column was found. A
                        // name with no matching column throws a NullReferenceException at this
                        // point.
                        generalStringBuilder.AppendLine($"{columnSpec}{this.BeginQuote}{column!.ColumnName}{this.EndQuote} {column.DataType} {(column.IsNullable ? "" : "NOT NULL")}{(!string.IsNullOrWhiteSpace(column.ColumnDefault) ? $"DEFAULT {column.ColumnDefault}" : null)}");
                        columnSpec = "\n\t,";
                    }

                    generalStringBuilder.AppendLine($"{columnSpec}CONSTRAINT {this.BeginQuote}{constraint.ConstraintName}{this.EndQuote} {constraint.ConstraintType} ({constraint.GetColumnsString()})");
                             
                    // After the first primary key column, every later column and the constraint
                    // line itself get the leading comma prefix.
                    columnSpec = "\n\t,";
                }
            }
            generalStringBuilder.Append(");");

            updateScriptStringBuilder.Append(generalStringBuilder.ToString());
            generalStringBuilder.AppendLine();

            if (table.Columns.Count > 0)
            {
                generalStringBuilder.AppendLine("");
                generalStringBuilder.AppendLine($"-- {_COLUMNS_KEY}");
                generalStringBuilder.AppendLine("");

                foreach (ColumnMetadata column in table.Columns)
                {
                    // Primary key columns are skipped because they were already declared inside
                    // CREATE TABLE. Each remaining column gets an ALTER TABLE ADD, which also
                    // reports a CreateColumn update.
                    if (!column.IsPrimaryKey)
                        generalStringBuilder.AppendLine(GenerateCreateScript(column));
                }
            }

            if (table.Constraints.Count > 0)
            {
                generalStringBuilder.AppendLine("");
                generalStringBuilder.AppendLine($"-- {_CONSTRAINTS_KEY}");
                generalStringBuilder.AppendLine("");

                foreach (ConstraintMetadata constraint in table.Constraints)
                {
                    if (constraint.ConstraintType != PRIMARY_KEY)
                        generalStringBuilder.AppendLine(GenerateCreateScript(constraint));
                }
            }

            if (table.Indexes.Count > 0)
            {
                generalStringBuilder.AppendLine("");
                generalStringBuilder.AppendLine($"-- {_INDEXES_KEY}");
                generalStringBuilder.AppendLine("");

                foreach (IndexMetadata index in table.Indexes)
                {
                    if (!index.IsPrimaryKey)
                        generalStringBuilder.AppendLine(GenerateCreateScript(index));
                }
            }

            if (table.Triggers.Count > 0)
            {
                generalStringBuilder.AppendLine("");
                generalStringBuilder.AppendLine($"-- {_TRIGGERS_KEY}");
                generalStringBuilder.AppendLine("");

                foreach (TriggerMetadata trigger in table.Triggers)
                {
                    generalStringBuilder.AppendLine(GenerateCreateScript(trigger));
                }
            }

            // As in the simple variant, only the CREATE TABLE snapshot is reported as CreateTable,
            // after the nested generators have reported their parts.
            OnUpdateScriptPartCreated(UpdateScriptType.CreateTable, table, updateScriptStringBuilder.ToString());

            return generalStringBuilder.ToString();
        }

        /// <summary>
        /// Method for generating table drop script
        /// </summary>
        /// <param name="table">table</param>
        /// <returns>script</returns>
        #pragma warning disable CA1820 // Test for empty strings using string length
        public override string GenerateDropScript(TableMetadata table)
        {
            // Emits the drop steps in reverse dependency order: triggers, then non-primary
            // indexes, then non-primary constraints, then non-primary columns, and finally the
            // table. Each nested drop generator reports its own update before the DropTable update
            // at the end.
            StringBuilder stringBuilder = new();
            string tableName = GetTableFullname(table, useQuotes: true)!;

            if (table.Triggers.Count > 0)
            {
                stringBuilder.AppendLine("");
                stringBuilder.AppendLine($"-- {_TRIGGERS_KEY}");
                stringBuilder.AppendLine("");

                foreach (TriggerMetadata trigger in table.Triggers)
                {
                    stringBuilder.AppendLine(GenerateDropScript(trigger));
                }
            }

            if (table.Indexes.Count > 0)
            {
                // The heading is written only when at least one non-primary index will be dropped,
                // so a table whose only index is its primary key gets no empty heading.
                if(table.Indexes.Any(i => !i.IsPrimaryKey))
                {
                    stringBuilder.AppendLine("");
                    stringBuilder.AppendLine($"-- {_INDEXES_KEY}");
                    stringBuilder.AppendLine("");
                }

                foreach (IndexMetadata index in table.Indexes)
                {
                    if (!index.IsPrimaryKey)
                        stringBuilder.AppendLine(GenerateDropScript(index));
                }
            }

            if (table.Constraints.Count > 0)
            {
                // The same guard for constraints: a table whose only constraint is its primary key
                // gets no constraints heading.
                if (table.Constraints.Any(c => c.ConstraintType != PRIMARY_KEY))
                {
                    stringBuilder.AppendLine("");
                    stringBuilder.AppendLine($"-- {_CONSTRAINTS_KEY}");
                    stringBuilder.AppendLine("");
                }

                foreach (ConstraintMetadata constraint in table.Constraints)
                {
                    if (constraint.ConstraintType != PRIMARY_KEY)
                        stringBuilder.AppendLine(GenerateDropScript(constraint));
                }
            }

            if (table.Columns.Count > 0)
            {
                // The same guard for columns: the heading appears only when there is some column
                // outside the primary key.
                if (table.Columns.Any(c => !c.IsPrimaryKey))
                {
                    stringBuilder.AppendLine("");
                    stringBuilder.AppendLine($"-- {_COLUMNS_KEY}");
                    stringBuilder.AppendLine("");
                }

                foreach (ColumnMetadata column in table.Columns)
                {
                    if (!column.IsPrimaryKey)
                        stringBuilder.AppendLine(GenerateDropScript(column));
                }
            }
            
            StringBuilder updateScriptStringBuilder = new();
            // Only the DROP TABLE statement itself goes into the DropTable update. The trigger,
            // index, constraint and column drops above were reported by their own generators.
            updateScriptStringBuilder.Append($"DROP TABLE {this.GetExistsCondition()} {tableName};");

            stringBuilder.AppendLine("");
            stringBuilder.AppendLine($"-- {_TABLES_KEY}");
            stringBuilder.AppendLine("");
            // Appending the builder copies its current text, so the returned script ends with
            // exactly the text reported in the DropTable update.
            stringBuilder.Append(updateScriptStringBuilder);

            OnUpdateScriptPartCreated(UpdateScriptType.DropTable, table, updateScriptStringBuilder.ToString());

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Method for generating table rename script
        /// </summary>
        /// <param name="table">table</param>
        /// <param name="newTableName">new table name</param>
        /// <returns>script</returns>
        public override string GenerateRenameScript(TableMetadata table, string newTableName)
        {
            // Builds the table rename text. Unlike the create and drop generators, nothing here is
            // reported through OnUpdateScriptPartCreated.
            StringBuilder stringBuilder = new();
            string tableName = GetTableFullname(table, useQuotes: true)!;

            #region comment
            // The comment shows the rename as "old --> new", naming the new table in the old
            // table's schema, since a rename here never changes the schema.
            if (!this.MetadataOptions.SkipComments)
                stringBuilder.AppendLine($"-- {tableName} --> {BeginQuote}{table.SchemaName}{EndQuote}.{BeginQuote}{newTableName}{EndQuote};");
            #endregion

            // With existence checks on, the statement is prefixed with existence tests on the old
            // and new names. With checks skipped, a plain RENAME TABLE line is emitted without a
            // trailing newline.
            if (!this.MetadataOptions.SkipObjectExistenceCheck)
                stringBuilder.AppendLine($"IF NOT EXISTS (SELECT 1 FROM [{table.SchemaName}].[{table.TableName}]) AND NOT EXISTS (SELECT 1 FROM [{table.SchemaName}].[{newTableName}]) {tableName}.{BeginQuote}{table.SchemaName}{EndQuote}.{BeginQuote}{newTableName}{EndQuote};");
            else
                stringBuilder.Append($"RENAME TABLE {tableName}.{BeginQuote}{table.SchemaName}{EndQuote}.{BeginQuote}{newTableName}{EndQuote};");

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Method for generating select query
        /// </summary>
        /// <param name="table">table</param>
        /// <param name="maxTopRowCount">max top row count for query</param>
        /// <returns>script</returns>
        public override string SelectQuery(TableMetadata table, int maxTopRowCount = 1000)
        {
            // Aliases are numbered from zero: t0 is the base table, and each foreign key join
            // takes the next number in constraint order. A table with two foreign keys therefore
            // uses t0, t1 and t2.
            int tableCharIndex = 0;
            StringBuilder stringBuilder = new();
            StringBuilder fromAndJoinsStringBuilder = new();

            stringBuilder.AppendLine("SELECT");
            // The lambda captures tableCharIndex, but string.Join runs it immediately, before the
            // increment below, so every base column is written with t0.
            stringBuilder.AppendLine($"\t{string.Join($",\n\t", table.Columns.Select(column => $"t{tableCharIndex}.{BeginQuote}{column.ColumnName}{EndQuote}"))}");

            fromAndJoinsStringBuilder.AppendLine($"FROM {GetTableFullname(table, useQuotes: true)} t{tableCharIndex}");

            tableCharIndex++;

            foreach (var constraint in table.Constraints)
            {
                if(constraint.ConstraintType == FOREIGN_KEY)
                {
                    string? columns = null;
                    // The referenced table is looked up through GetTables for the referenced
                    // schema. If no table matches by schema and name, columns stays null.
                    TableMetadata? refTable = GetTables(constraint.RefTableSchema!).FirstOrDefault(t => t.SchemaName == constraint.RefTableSchema && t.TableName == constraint.RefTable);

                    if (refTable != null)
                    {
                        // This lambda is also evaluated straight away by string.Join, so the
                        // referenced columns get the alias number current for this join, such as
                        // t1 for the first foreign key.
                        columns = string.Join(", ", refTable.Columns.Select(column => $"t{tableCharIndex}.{this.BeginQuote}{column.ColumnName}{this.EndQuote}"));
                    }

                    stringBuilder.AppendLine($"\t,t{tableCharIndex}.{columns}");
                    // LEFT JOIN keeps every base row even when no referenced row matches, and such
                    // rows show NULLs for the joined columns. The join condition pairs the
                    // referenced column with the base table's ColumnNames text on t0.
                    fromAndJoinsStringBuilder.AppendLine($"LEFT JOIN {this.BeginQuote}{constraint.RefTableSchema}{this.EndQuote}.{this.BeginQuote}{constraint.RefTable}{this.EndQuote} t{tableCharIndex} ON t{tableCharIndex}.{this.BeginQuote}{constraint.RefColumn}{this.EndQuote} = t0.{this.BeginQuote}{constraint.ColumnNames}{this.EndQuote}");

                    // Only foreign key constraints advance the alias counter. Other constraint
                    // types leave the numbering unchanged.
                    tableCharIndex++;
                }
            }

            stringBuilder.AppendLine(fromAndJoinsStringBuilder.ToString());
            // MySQL caps the rows with LIMIT at the end of the statement. maxTopRowCount defaults
            // to 1000 and is inserted as is, so 0 returns no rows.
            stringBuilder.AppendLine($"LIMIT {maxTopRowCount};");

            return stringBuilder.ToString();
        }

        #endregion

        #region COLUMN        

        /// <summary>
        /// Method for generating column create script
        /// </summary>
        /// <param name="column">column</param>
        /// <returns></returns>
        public override string GenerateCreateScript(ColumnMetadata column)
        {          
            // Passing true asks GetTableFullname for a quoted name, matching the useQuotes: true
            // calls in the table generators.
            string tableName = GetTableFullname(column, true)!;
            // Builds a single ALTER TABLE ADD statement with the same nullability and DEFAULT
            // rules as the column lines inside CREATE TABLE. The table scripts and
            // GenerateCopyScript reuse it, so each of those calls also fires a CreateColumn
            // update.
            string value = $"ALTER TABLE {tableName} ADD {this.GetNotExistsCondition()} {this.BeginQuote}{column.ColumnName}{this.EndQuote} {column.DataType} {(column.IsNullable ? "" : "NOT NULL")}{(!string.IsNullOrWhiteSpace(column.ColumnDefault) ? $"DEFAULT {column.ColumnDefault}" : null)};";

            OnUpdateScriptPartCreated(UpdateScriptType.CreateColumn, column, value);

            return value;
        }

        /// <summary>
        /// Method for generating column alter script
        /// </summary>
        /// <param name="column">column</param>
        /// <returns></returns>
        public override string GenerateAlterScript(ColumnMetadata column)
        {            
            // Produces two ALTER statements, one for the data type and one for nullability. For a
            // nullable column the second statement ends with no clause at all. Non-nullable
            // columns get SET NOT NULL.
            StringBuilder stringBuilder = new();
            string tableName = GetTableFullname(column, true)!;

            stringBuilder.AppendLine($"ALTER TABLE {tableName} ALTER COLUMN {this.BeginQuote}{column.ColumnName}{this.EndQuote} {column.DataType};");
            stringBuilder.Append($"ALTER TABLE {tableName} ALTER COLUMN {this.BeginQuote}{column.ColumnName}{this.EndQuote} {(column.IsNullable ? string.Empty : "SET NOT NULL")};");

            OnUpdateScriptPartCreated(UpdateScriptType.AlterColumn, column, stringBuilder.ToString());

            return stringBuilder.ToString();
        }
        
        /// <summary>
        /// Method for generating column drop script
        /// </summary>
        /// <param name="column">column</param>
        /// <returns></returns>
        public override string GenerateDropScript(ColumnMetadata column)
        {            
            string tableName = GetTableFullname(column, true)!;
            // The existence fragment sits between DROP COLUMN and the column name. With existence
            // checks skipped it is empty.
            string value = $"ALTER TABLE {tableName} DROP COLUMN {this.GetExistsCondition()} {this.BeginQuote}{column.ColumnName}{this.EndQuote};";

            OnUpdateScriptPartCreated(UpdateScriptType.DropColumn, column, value);

            return value;
        }

        /// <summary>
        /// Method for generating column rename script
        /// </summary>
        /// <param name="column">column</param>
        /// <param name="newColumnName">new column name</param>
        /// <returns></returns>
        public override string GenerateRenameScript(ColumnMetadata column, string newColumnName)
        {            
            // Builds the column rename text. Like the table rename, it is returned without raising
            // OnUpdateScriptPartCreated.
            StringBuilder stringBuilder = new();
            string tableName = GetTableFullname(column, useQuotes: true)!;

            #region comment
            if (!this.MetadataOptions.SkipComments)
                stringBuilder.AppendLine($"-- EXEC sp_rename '{tableName}.{BeginQuote}{column.ColumnName}{EndQuote}', '{tableName}.{BeginQuote}{newColumnName}{EndQuote}';");
            #endregion

            // With existence checks on, the statement is prefixed with existence tests on the old
            // and new column names. Otherwise a plain ALTER TABLE ... RENAME COLUMN line is
            // emitted, carrying the column's data type and nullability.
            if (!this.MetadataOptions.SkipObjectExistenceCheck)
                stringBuilder.AppendLine($"IF EXISTS (SELECT 1 FROM {column.SchemaName}.{column.TableName} WHERE {column.ColumnName}) AND NOT EXISTS (SELECT 1 FROM {column.SchemaName}.{column.TableName} WHERE {newColumnName}) ALTER TABLE {tableName} ALTER COLUMN {BeginQuote}{column.ColumnName}{EndQuote} {BeginQuote}{newColumnName}{EndQuote} {column.DataType} {column.IsNullable};");
            else
                stringBuilder.Append($"ALTER TABLE {tableName} RENAME COLUMN {BeginQuote}{column.ColumnName}{EndQuote} {BeginQuote}{newColumnName}{EndQuote} {column.DataType} {(column.IsNullable ? "" : "NOT NULL")};");
            
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Method for generating column change data type script
        /// </summary>
        /// <param name="column">column</param>
        /// <param name="newDataType">new data type</param>
        /// <returns>script</returns>
        public override string GenerateColumnChangeDataTypeScript(ColumnMetadata column, string newDataType)
        {            
            #region Variables
            StringBuilder stringBuilder = new();
            string tableName = GetTableFullname(column, useQuotes: true)!;
            // The quoted column name and the nullability text are worked out once here, because
            // several statements below repeat them.
            string columnName = BeginQuote + column.ColumnName + EndQuote;
            string nullability = column.IsNullable ? "" : "NOT NULL";
            #endregion

            #region GENERATE OR APPEND SQL COMMAND
            stringBuilder.AppendLine($"BEGIN TRY");

            #region comment
            // GetCommentScript also checks SkipComments, so the extra blank line here is added
            // only when the comment itself is emitted.
            if (!this.MetadataOptions.SkipComments)
            {
                stringBuilder.AppendLine();
                stringBuilder.Append(GetCommentScript($"{tableName}.{columnName} COLUMN CHANGING DATA TYPE OF {column.DataType} TO {newDataType}"));
            }
            #endregion

            stringBuilder.AppendLine();

            // For a primary key column, the key is dropped first and re-added after the type
            // change. The column is forced NOT NULL whatever its nullability, because MySQL
            // primary key columns can't be nullable.
            if(column.IsPrimaryKey)
            {
                stringBuilder.AppendLine($"ALTER TABLE {tableName} DROP PRIMARY KEY;");
                stringBuilder.AppendLine($"ALTER TABLE {tableName} ALTER COLUMN {columnName} {newDataType} NOT NULL");
                stringBuilder.AppendLine($"ALTER TABLE {tableName} ADD PRIMARY KEY ({columnName});");
            }
            else
            {
                // A column outside the primary key is changed with one ALTER statement that keeps
                // its current nullability. An empty nullability text means nullable.
                stringBuilder.AppendLine($"ALTER TABLE {tableName} ALTER COLUMN {columnName} {newDataType} {nullability};");
            }

            stringBuilder.AppendLine();            
            stringBuilder.Append($"BEGIN TRY");
            #endregion

            // The whole generated text, including the surrounding lines, is reported as a single
            // AlterColumn update.
            OnUpdateScriptPartCreated(UpdateScriptType.AlterColumn, column, stringBuilder.ToString());
            
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Method for generating identity to primary key column script
        /// </summary>
        /// <param name="column">column</param>
        /// <param name="seed">identity seed value</param>
        /// <param name="increment">identity increment value</param>
        /// <param name="isCreateNewRowIdentityValueEnabled">if true, script to create new row identity value is generated</param>
        /// <returns>script</returns>
        public override string GenerateIdentityToPrimaryKeyColumnScript(ColumnMetadata column, int seed, int increment, bool isCreateNewRowIdentityValueEnabled)
        {            
            #region Variables
            // Builds the text that turns a column into an auto-increment key. Nothing here is
            // reported through OnUpdateScriptPartCreated.
            StringBuilder stringBuilder = new();
            string tableName = GetTableFullname(column, useQuotes: true)!;
            string columnName = BeginQuote + column.ColumnName + EndQuote;
            #endregion

            #region GENERATE OR APPEND SQL COMMAND
            stringBuilder.AppendLine($"BEGIN TRY");

            #region comment
            if (!this.MetadataOptions.SkipComments)
            {
                stringBuilder.AppendLine();
                stringBuilder.Append(GetCommentScript($"CREATING IDENTITY PART FOR {tableName}.{columnName}"));
            }
            #endregion

            stringBuilder.AppendLine();
            stringBuilder.AppendLine($"BEGIN TRANSACTION");            
            stringBuilder.AppendLine($"ADD GENERATED ALWAYS AS IDENTITY (START WITH {seed} INCREMENT BY {increment})");
            stringBuilder.AppendLine($"BEGIN TRANSACTION");

            // MySQL requires an AUTO_INCREMENT column to be indexed, so a column that isn't
            // already the primary key is made one before the AUTO_INCREMENT change below. This
            // order must be kept.
            if (!column.IsPrimaryKey)
                stringBuilder.AppendLine($"ALTER TABLE {tableName} ADD PRIMARY KEY ({columnName});");

            // The column is made NOT NULL AUTO_INCREMENT with its existing data type, so the type
            // must be an integer type for MySQL to accept it.
            stringBuilder.AppendLine($"ALTER TABLE {tableName} ALTER COLUMN {columnName} {column.DataType} NOT NULL AUTO_INCREMENT;");

            // Only a seed above 1 moves the table's counter; 1 and below leave MySQL's default
            // start of 1. For example, seed 1000 emits "AUTO_INCREMENT = 1000" and the next
            // generated value is 1000.
            if (seed > 1)
                stringBuilder.AppendLine($"ALTER TABLE {tableName} AUTO_INCREMENT = {seed};");

            // auto_increment_increment is a session variable, so an increment above 1 (for example
            // 5 giving 1000, 1005, 1010, ...) affects every auto-increment table written to in
            // that session, not just this one.
            if (increment > 1)
                stringBuilder.AppendLine($"SET @@auto_increment_increment = {increment};");

            if (isCreateNewRowIdentityValueEnabled)
                stringBuilder.AppendLine("SELECT LAST_INSERT_ID();");

            stringBuilder.AppendLine();
            stringBuilder.Append($"BEGIN TRY");
            #endregion

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Method for generating copy script
        /// </summary>
        /// <param name="sourceColumn">source column</param>
        /// <param name="sourceIntegrityColumn">source integrity column</param>
        /// <param name="destinationTable">destination table</param>
        /// <param name="destinationColumnName">destination column name</param>
        /// <param name="destinationIntegrityColumn">destination integrity column</param>
        /// <returns>script</returns>
        public override string GenerateCopyScript(ColumnMetadata sourceColumn, ColumnMetadata sourceIntegrityColumn, TableMetadata destinationTable, string destinationColumnName, ColumnMetadata destinationIntegrityColumn)
        {            
            #region Variables
            // The destination column is a copy of the source column's attributes, and then the
            // table and column name are replaced. The schema, type, nullability, default and key
            // flags all stay those of the source.
            ColumnMetadata destinationColumn = new(sourceColumn.Explorer, sourceColumn.SchemaName, sourceColumn.TableName, sourceColumn.ColumnName, sourceColumn.DataType, sourceColumn.IsNullable, sourceColumn.ColumnDefault, sourceColumn.Collation, sourceColumn.OrdinalPosition, sourceColumn.IsPrimaryKey, sourceColumn.IsForeignKey);
            destinationColumn.TableName = destinationTable.TableName;
            destinationColumn.ColumnName = destinationColumnName;
            StringBuilder stringBuilder = new();
            string tableFullName = GetTableFullname(sourceColumn, useQuotes: true)!;
            // The four full names are, in order: the source table, the destination table, the
            // source integrity table and the destination integrity table. They are used only in
            // the comment line and the statements below.
            string tableFullName2 = GetTableFullname(destinationColumn, useQuotes: true)!;
            string tableFullName3 = GetTableFullname(sourceIntegrityColumn, useQuotes: true)!;
            string tableFullName4 = GetTableFullname(destinationIntegrityColumn, useQuotes: true)!;
            #endregion

            #region GENERATE CREATE SCRIPT
            #region comment
            if (!this.MetadataOptions.SkipComments)
                stringBuilder.AppendLine($"-- COPY {tableFullName}.{BeginQuote}{sourceColumn.ColumnName}{EndQuote} TO NEW COLUMN {tableFullName2}.{BeginQuote}{destinationColumn.ColumnName}{EndQuote} USING INTEGRITY COLUMN {tableFullName3}.{BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote} AND DESTINATION INTEGRITY COLUMN {tableFullName4}.{BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote};");
            #endregion

            // The destination column is first created through the column generator, which reports
            // it as a CreateColumn update. The copy statements that follow are not reported
            // separately.
            stringBuilder.AppendLine(GenerateCreateScript(destinationColumn));
            #endregion

            #region GENERATE INSERT INTO SCRIPT            
            // The copy runs as an UPDATE followed by an INSERT, matched on the integrity columns.
            // In the existence-checked branch the UPDATE is prefixed with an existence test on the
            // source column, while the INSERT is the same in both branches.
            if (!this.MetadataOptions.SkipObjectExistenceCheck)
            {
                stringBuilder.AppendLine($"IF EXISTS (SELECT 1 FROM {sourceColumn.SchemaName}.{sourceColumn.TableName} WHERE {sourceColumn.ColumnName}) UPDATE {tableFullName2} INNER JOIN {tableFullName} ON {BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote} = {BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote} SET {BeginQuote}{destinationColumnName}{EndQuote} = {BeginQuote}{sourceColumn.ColumnName}{EndQuote};");
                stringBuilder.AppendLine($"INSERT INTO {tableFullName2} ({BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote}, {BeginQuote}{destinationColumnName}{EndQuote}) SELECT {BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote}, {BeginQuote}{sourceColumn.ColumnName}{EndQuote} FROM {tableFullName} WHERE NOT EXISTS (SELECT 1 FROM {tableFullName2} WHERE {BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote} = {BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote});");
            }
            else
            {
                // The UPDATE fills the new column on destination rows whose integrity value
                // matches a source row. The INSERT then adds source rows that have no match yet.
                // If the source keys are 1, 2 and 3 and the destination holds 1 and 2, the UPDATE
                // sets values for 1 and 2 and the INSERT adds a row for 3.
                stringBuilder.AppendLine($"UPDATE {tableFullName2} INNER JOIN {tableFullName} ON {BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote} = {BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote} SET {BeginQuote}{destinationColumnName}{EndQuote} = {BeginQuote}{sourceColumn.ColumnName}{EndQuote};");
                // The last statement uses Append rather than AppendLine, so the script ends
                // without a trailing newline in this branch.
                stringBuilder.Append($"INSERT INTO {tableFullName2} ({BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote}, {BeginQuote}{destinationColumnName}{EndQuote}) SELECT {BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote}, {BeginQuote}{sourceColumn.ColumnName}{EndQuote} FROM {tableFullName} WHERE NOT EXISTS (SELECT 1 FROM {tableFullName2} WHERE {BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote} = {BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote});");
            }
            #endregion

            return stringBuilder.ToString();
        }
       
        #endregion

        #region CONSTRAINT
        /// <summary>
        /// Method for generating constraint create script
        /// </summary>
        /// <param name="constraint">constraint</param>
        /// <returns></returns>
        public override string GenerateCreateScript(ConstraintMetadata constraint)
        {  
            // Picks one of three statement shapes by ConstraintType. Foreign keys reference a
            // single RefColumn in RefTableSchema.RefTable. CHECK constraints put CheckCondition
            // inside the parentheses. Every other type is written as its type text followed by its
            // column list, for example PRIMARY KEY (`id`).
            string value;
            string tableName = GetTableFullname(constraint, true)!;

            // GetColumnsString supplies the referencing column list, which can hold several
            // columns after the merge in GetAllConstraints, while the referenced side always names
            // only RefColumn.
            if (constraint.ConstraintType == FOREIGN_KEY)
                value = $"ALTER TABLE {tableName} ADD CONSTRAINT {this.BeginQuote}{constraint.ConstraintName}{this.EndQuote} FOREIGN KEY ({constraint.GetColumnsString()}) REFERENCES {this.BeginQuote}{constraint.RefTableSchema}{this.EndQuote}.{this.BeginQuote}{constraint.RefTable}{this.EndQuote} ({this.BeginQuote}{constraint.RefColumn}{this.EndQuote});";
            else if (constraint.ConstraintType == CHECK)
                value = $"ALTER TABLE {tableName} ADD CONSTRAINT {this.BeginQuote}{constraint.ConstraintName}{this.EndQuote} CHECK ({constraint.CheckCondition});";
            else
                value = $"ALTER TABLE {tableName} ADD CONSTRAINT {this.BeginQuote}{constraint.ConstraintName}{this.EndQuote} {constraint.ConstraintType} ({constraint.GetColumnsString()});";

            // Every constraint shape is reported under the same CreateConstraint update type.
            OnUpdateScriptPartCreated(UpdateScriptType.CreateConstraint, constraint, value);

            return value;
        }

        /// <summary>
        /// Method for generating constraint drop script
        /// </summary>
        /// <param name="constraint">constraint</param>
        /// <returns></returns>
        public override string GenerateDropScript(ConstraintMetadata constraint)
        {            
            string tableName = GetTableFullname(constraint, true)!;
            // One DROP CONSTRAINT form serves every constraint type, and no existence fragment is
            // included here.
            string value = $"ALTER TABLE {tableName} DROP CONSTRAINT {this.BeginQuote}{constraint.ConstraintName}{this.EndQuote};";
                                    
            OnUpdateScriptPartCreated(UpdateScriptType.DropConstraint, constraint, value);

            return value;
        }

        /// <summary>
        /// Method for generating constraint rename script
        /// </summary>
        /// <param name="constraint">constraint</param>
        /// <param name="newConstraintName">new constraint name</param>
        /// <returns></returns>
        public override string GenerateRenameScript(ConstraintMetadata constraint, string newConstraintName)
        {            
            // Builds the rename from the drop and create generators, in that order, so a
            // constraint with the same name never exists twice. Both generators report their own
            // updates.
            StringBuilder stringBuilder = new();
            string tableName = GetTableFullname(constraint, true)!;

            #region comment
            // The comment line records the intended rename from the old constraint name to the new
            // one.
            if (!this.MetadataOptions.SkipComments)
                stringBuilder.AppendLine($"-- EXEC sp_rename '{tableName}.{BeginQuote}{constraint.ConstraintName}{EndQuote}', '{tableName}.{BeginQuote}{newConstraintName}{EndQuote}';");
            #endregion

            stringBuilder.AppendLine(GenerateDropScript(constraint));
            stringBuilder.AppendLine(GenerateCreateScript(constraint));
            stringBuilder.AppendLine("EXEC sp_rename;");

            return stringBuilder.ToString();
        }
        #endregion

        #region INDEX
        /// <summary>
        /// Method for generating index create script
        /// </summary>
        /// <param name="index">index</param>
        /// <returns></returns>
        public override string GenerateCreateScript(IndexMetadata index)
        {            
            string tableName = GetTableFullname(index, true)!;
            // Combines the optional UNIQUE keyword, the existence fragment, the quoted index name,
            // the table and the index's column list. For a non-unique index on email the statement
            // reads "CREATE  INDEX ... (`email`)" style text with the doubled space.
            string value = $"CREATE {this.GetUniqueSituation(index)} INDEX {this.GetNotExistsCondition()} {this.BeginQuote}{index.IndexName}{this.EndQuote} ON {tableName} ({index.GetColumnsString()});";

            OnUpdateScriptPartCreated(UpdateScriptType.CreateIndex, index, value);

            return value;
        }

        /// <summary>
        /// Method for generating index drop script
        /// </summary>
        /// <param name="index">index</param>
        /// <returns></returns>
        public override string GenerateDropScript(IndexMetadata index)
        {            
            // MySQL's DROP INDEX needs the owning table, so the statement always ends with ON and
            // the table's full name.
            string value =  $"DROP INDEX {this.GetExistsCondition()} {BeginQuote}{index.IndexName}{EndQuote} ON {GetTableFullname(index, true)};";

            OnUpdateScriptPartCreated(UpdateScriptType.DropIndex, index, value);

            return value;
        }
        #endregion

        #region TRIGGER
        /// <summary>
        /// Method for generating trigger create script
        /// </summary>
        /// <param name="trigger">trigger</param>
        /// <returns></returns>
        public override string GenerateCreateScript(TriggerMetadata trigger)
        {            
            StringBuilder stringBuilder = new();
            string tableName = GetTableFullname(trigger, true)!;
                      
            // Any function definition text is placed before the trigger, so it exists by the time
            // the trigger is created. Triggers loaded by GetAllTriggers carry an empty string
            // here, which this whitespace test skips.
            if (!string.IsNullOrWhiteSpace(trigger.FunctionDefinition))
                stringBuilder.AppendLine($"{trigger.FunctionDefinition}");

            // With existence checks on, a DROP TRIGGER is written first so the following CREATE
            // TRIGGER can be rerun over an existing trigger. With checks skipped, only the CREATE
            // is produced.
            if (!this.MetadataOptions.SkipObjectExistenceCheck)
                stringBuilder.AppendLine($"DROP TRIGGER {this.GetExistsCondition()} {BeginQuote}{trigger.TriggerName}{EndQuote};");

            // Assembles name, timing, event list and table before the body. A BEFORE trigger for
            // insert and update reads "CREATE TRIGGER `trg` BEFORE INSERT OR UPDATE ON <table>
            // <body>;".
            string value = $"CREATE TRIGGER {this.BeginQuote}{trigger.TriggerName}{this.EndQuote} {trigger.Timing} {GetEventEndSituation(trigger)} ON {tableName} {trigger.Definition};";
            stringBuilder.Append(value);

            string updateScriptValue = stringBuilder.ToString();

            // The reported update holds the whole text, including any function definition and the
            // preceding DROP, not only the CREATE statement.
            OnUpdateScriptPartCreated(UpdateScriptType.CreateTrigger, trigger, updateScriptValue);

            return updateScriptValue;
        }

        /// <summary>
        /// Method for generating trigger drop script
        /// </summary>
        /// <param name="trigger">trigger</param>
        /// <returns></returns>
        public override string GenerateDropScript(TriggerMetadata trigger)
        {            
            string tableName = GetTableFullname(trigger, true)!;
            // The drop names the trigger and appends the table it fires on. The existence fragment
            // sits between DROP TRIGGER and the name.
            string value = $"DROP TRIGGER {this.GetExistsCondition()} {this.BeginQuote}{trigger.TriggerName}{this.EndQuote} ON {tableName};";

            OnUpdateScriptPartCreated(UpdateScriptType.DropTrigger, trigger, value);

            return value;
        }
        #endregion

        #region FUNCTION
        /// <summary>
        /// Method for generating user defined function create script
        /// </summary>
        /// <param name="function">user defined function</param>
        /// <returns></returns>
        public override string GenerateCreateScript(FunctionMetadata function)
        {
            // The stored definition is returned verbatim, with no wrapping statement added. A null
            // definition becomes an empty string, which is still reported as a CreateFunction
            // update.
            string value = function.Definition ?? string.Empty;

            OnUpdateScriptPartCreated(UpdateScriptType.CreateFunction, function, value);

            return value;
        }

        /// <summary>
        /// Method for generating user defined function drop script
        /// </summary>
        /// <param name="function">user defined function</param>
        /// <returns></returns>
        public override string GenerateDropScript(FunctionMetadata function)
        {            
            string tableName = GetTableFullname(function, true)!;
            // The function is named through GetTableFullname, the same full-name helper used for
            // tables, so it follows the same quoting.
            string value = $"DROP FUNCTION {this.GetExistsCondition()} {tableName};";

            OnUpdateScriptPartCreated(UpdateScriptType.DropFunction, function, value);

            return value;
        }

        /// <summary>
        /// Method for generating user defined function select script
        /// </summary>
        /// <param name="function">user defined function</param>
        /// <returns></returns>
        public override string SelectQuery(FunctionMetadata function)
        {
            string? value = null;

            // Only functions whose FunctionType is exactly "scalar-function" get a SELECT. Any
            // other value, including null, throws NotSupportedException with the type as its
            // message.
            if (function.FunctionType == "scalar-function")
            {
                // ArgumentTypes is placed between the call parentheses as stored, with no
                // conversion.
                value = $"SELECT {GetTableFullname(function, true)}({function.ArgumentTypes});";
            }
            else
            {
                throw new NotSupportedException(function.FunctionType);
            }

            return value;
        }
        #endregion

        #region STORED PROCEDURE
        /// <summary>
        /// Method for generating stored procedure create script
        /// </summary>
        /// <param name="storedProcedure">stored procedure</param>
        /// <returns></returns>
        public override string GenerateCreateScript(StoredProcedureMetadata storedProcedure)
        {
            // As with functions, the stored definition is returned verbatim, and a null definition
            // becomes an empty string before the CreateStoredProcedure update is reported.
            string value = storedProcedure.Definition ?? string.Empty;

            OnUpdateScriptPartCreated(UpdateScriptType.CreateStoredProcedure, storedProcedure, value);

            return value;
        }

        /// <summary>
        /// Method for generating stored procedure drop script
        /// </summary>
        /// <param name="storedProcedure">stored procedure</param>
        /// <returns></returns>
        public override string GenerateDropScript(StoredProcedureMetadata storedProcedure)
        {            
            string tableName = GetTableFullname(storedProcedure, true)!;
            // The procedure's full name comes from the same helper as tables, and the existence
            // fragment sits between DROP PROCEDURE and the name.
            string value =  $"DROP PROCEDURE {this.GetExistsCondition()} {tableName};";

            OnUpdateScriptPartCreated(UpdateScriptType.DropStoredProcedure, storedProcedure, value);

            return value;
        }

        /// <summary>
        /// Method for generating stored procedure execute script execute command
        /// </summary>
        /// <param name="storedProcedure">stored procedure</param>
        /// <returns></returns>
        public override string SelectQuery(StoredProcedureMetadata storedProcedure)
        {            
            // Builds the call text with ArgumentTypes inside the parentheses. Like the other
            // SelectQuery overloads, nothing is reported through OnUpdateScriptPartCreated.
            string value = $"EXEC {GetTableFullname(storedProcedure, true)}({storedProcedure.ArgumentTypes});";
            return value;
        }
        #endregion

        #region VIEW
        /// <summary>
        /// Method for generating view create script
        /// </summary>
        /// <param name="view">view</param>
        /// <returns></returns>
        public override string GenerateCreateScript(ViewMetadata view)
        {            
            string tableName = GetTableFullname(view, true)!;
            // CREATE OR REPLACE overwrites a view that already exists, so no existence fragment is
            // needed. The stored definition is appended after AS unchanged.
            string value = $"CREATE OR REPLACE VIEW {tableName} AS " + view.Definition;

            OnUpdateScriptPartCreated(UpdateScriptType.CreateView, view, value);

            return value;
        }

        /// <summary>
        /// Method for generating view drop script
        /// </summary>
        /// <param name="view">view</param>
        /// <returns></returns>
        public override string GenerateDropScript(ViewMetadata view)
        {            
            string tableName = GetTableFullname(view, true)!;
            // The drop uses the same full-name helper as the create, so both statements name the
            // view the same way.
            string value = $"DROP VIEW {this.GetExistsCondition()} {tableName};";

            OnUpdateScriptPartCreated(UpdateScriptType.DropView, view, value);

            return value;
        }
        #endregion

        #endregion
    }
}
