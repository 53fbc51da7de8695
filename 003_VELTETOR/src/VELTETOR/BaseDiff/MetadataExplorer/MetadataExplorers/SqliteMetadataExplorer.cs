using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.MetadataExplorer.Utils;
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers
{
	/// <summary>
	/// SQLite metadata database explorer. A SQLite file holds a single schema, "main". The
	/// metadata is read from sqlite_master and the pragma table functions. SQLite keeps no names
	/// for primary key, unique and foreign key constraints, so those get PostgreSQL style names
	/// built from the table and column names; CHECK constraints are parsed from the table's
	/// CREATE statement.
	/// </summary>
	internal class SqliteMetadataExplorer : BaseMetadataExplorer, IMetadataExplorer
	{
		/// <summary>
		/// The name of the schema of the opened database file.
		/// </summary>
		public const string MAIN_SCHEMA = "main";

		private const string CONSTRAINT_TYPE_PRIMARY_KEY = "PRIMARY KEY";
		private const string CONSTRAINT_TYPE_FOREIGN_KEY = "FOREIGN KEY";
		private const string CONSTRAINT_TYPE_UNIQUE = "UNIQUE";
		private const string CONSTRAINT_TYPE_CHECK = "CHECK";
		private const string CONSTRAINT_TYPE_NOT_NULL = "NOT NULL";
		private const string IDENTITY_AUTOINCREMENT = "AUTOINCREMENT";

		/// <summary>
		/// User tables of sqlite_master aliased as m. Internal tables (sqlite_sequence,
		/// sqlite_stat1, ...) start with "sqlite_" and are left out.
		/// </summary>
		private const string USER_TABLES_FILTER = @"m.type = 'table' AND m.name NOT LIKE 'sqlite\_%' ESCAPE '\'";

		public SqliteMetadataExplorer(string connectionString, IMetadataOptions metadataOptions) : base(connectionString, metadataOptions) { }

		public SqliteMetadataExplorer(IDatabaseConnection databaseConnection, IMetadataOptions metadataOptions) : base(databaseConnection, metadataOptions) { }


		/// <inheritdoc/>
		protected override string GetDatabaseName() => Path.GetFileName(new SqliteConnectionStringBuilder(ConnectionString).DataSource);


		/// <inheritdoc/>
		protected override string GetConnectionString(IDatabaseConnection databaseConnection)
		{
			// The desktop program keeps the chosen database file in ServerName. Pooling is off, so
			// disposing a connection closes the file and the explorer never keeps it open.
			SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder
			{
				DataSource = databaseConnection.ServerName,
				DefaultTimeout = (int)Math.Round(DEFAULT_CONNECTION_TIMEOUT.TotalSeconds),
				Pooling = false,
			};

			return builder.ConnectionString;
		}


		/// <summary>
		/// Get a new opened connection
		/// </summary>
		/// <returns>Opened connection</returns>
		private SqliteConnection CreateOpenedSqliteConnection()
		{
			// Each caller disposes the connection it gets.
			SqliteConnection connection = new SqliteConnection(ConnectionString);
			connection.Open();

			return connection;
		}


		/// <summary>
		/// Get all schemas
		/// </summary>
		/// <returns></returns>
		protected override IEnumerable<SchemaMetadata> GetAllSchemas()
		{
			// A database file has exactly one schema; attached databases belong to other files.
			List<SchemaMetadata> result = new List<SchemaMetadata>
			{
				new SchemaMetadata(this, MAIN_SCHEMA)
			};

			return result.AsReadOnly();
		}


		/// <summary>
		/// Get all tables
		/// </summary>
		/// <returns></returns>
		protected override IEnumerable<TableMetadata> GetAllTables()
		{
			List<TableMetadata> result = new List<TableMetadata>();

			using (SqliteConnection connection = CreateOpenedSqliteConnection())
			{
				using (SqliteCommand command = new SqliteCommand(@$"
SELECT m.name
FROM sqlite_master m
WHERE {USER_TABLES_FILTER}
ORDER BY m.name
", connection))
				{
					using (SqliteDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							string tableName = reader.GetString(0);

							result.Add(new TableMetadata(this, MAIN_SCHEMA, tableName));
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

			using (SqliteConnection connection = CreateOpenedSqliteConnection())
			{
				// pk is the column's position in the primary key (0 when it is not part of it).
				// AUTOINCREMENT is allowed only on a single INTEGER PRIMARY KEY column, so a table
				// whose CREATE text holds the word and whose key has one column has it there.
				using (SqliteCommand command = new SqliteCommand(@$"
SELECT
    m.name AS table_name,
    p.name AS column_name,
    p.type AS data_type,
    p.""notnull"" = 0 AS is_nullable,
    p.dflt_value AS column_default,
    p.cid + 1 AS ordinal_position,
    p.pk > 0 AS is_primary_key,
    EXISTS (SELECT 1 FROM pragma_foreign_key_list(m.name) f WHERE f.""from"" = p.name) AS is_foreign_key,
    p.pk = 1
        AND m.sql LIKE '%{IDENTITY_AUTOINCREMENT}%'
        AND (SELECT COUNT(*) FROM pragma_table_info(m.name) k WHERE k.pk > 0) = 1 AS is_autoincrement
FROM sqlite_master m
JOIN pragma_table_info(m.name) p
WHERE {USER_TABLES_FILTER}
ORDER BY m.name, p.cid
", connection))
				{
					using (SqliteDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							string tableName = reader.GetString(0);
							string column = reader.GetString(1);
							// A column may be declared without a type; it is kept as an empty
							// string.
							string columnDataType = reader.GetString(2);
							bool isNullable = reader.GetBoolean(3);
							// The default is the expression text without its outer parentheses,
							// e.g. DEFAULT (datetime('now')) gives datetime('now').
							string? columnDefault = reader.IsDBNull(4) ? null : reader.GetString(4);
							int ordinalPosition = reader.GetInt32(5);
							bool isPrimaryKey = reader.GetBoolean(6);
							bool isForeignKey = reader.GetBoolean(7);
							string? identityDefinition = reader.GetBoolean(8) ? IDENTITY_AUTOINCREMENT : null;

							// pragma_table_info does not report a column's collation, so it stays
							// null.
							result.Add(new ColumnMetadata(this, MAIN_SCHEMA, tableName, column, columnDataType, isNullable, columnDefault, null, ordinalPosition, isPrimaryKey, isForeignKey, identityDefinition));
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

			using (SqliteConnection connection = CreateOpenedSqliteConnection())
			{
				// Only indexes made by CREATE INDEX (origin 'c') are read. The automatic indexes
				// behind PRIMARY KEY and UNIQUE constraints (origin 'pk' and 'u', named
				// sqlite_autoindex_...) come with their constraints and cannot be created by name.
				// pragma_index_info returns one row per key column, in key order.
				using (SqliteCommand command = new SqliteCommand(@$"
SELECT
    m.name AS table_name,
    il.name AS index_name,
    il.""unique"" AS is_unique,
    ii.name AS column_name
FROM sqlite_master m
JOIN pragma_index_list(m.name) il
JOIN pragma_index_info(il.name) ii
WHERE {USER_TABLES_FILTER}
    AND il.origin = 'c'
ORDER BY m.name, il.name, ii.seqno
", connection))
				{
					using (SqliteDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							string tableName = reader.GetString(0);
							string indexName = reader.GetString(1);
							bool isUnique = reader.GetBoolean(2);

							// An expression key has no column name and is left out.
							if (reader.IsDBNull(3))
							{
								continue;
							}

							string column = reader.GetString(3);

							// Rows come one per index column. The first row creates the entry and
							// later rows append their column.
							IndexMetadata? metadata = result.FirstOrDefault(i => i.IndexName == indexName && i.TableName == tableName);
							if (metadata == null)
							{
								result.Add(new IndexMetadata(this, MAIN_SCHEMA, tableName, indexName, column, isUnique, false));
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

			using (SqliteConnection connection = CreateOpenedSqliteConnection())
			{
				// Primary keys: the key columns in key order. Named {table}_pkey.
				using (SqliteCommand command = new SqliteCommand(@$"
SELECT m.name AS table_name, p.name AS column_name
FROM sqlite_master m
JOIN pragma_table_info(m.name) p
WHERE {USER_TABLES_FILTER}
    AND p.pk > 0
ORDER BY m.name, p.pk
", connection))
				{
					using (SqliteDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							string tableName = reader.GetString(0);
							string column = reader.GetString(1);

							string constraintName = $"{tableName}_pkey";
							AddConstraintColumn(result, tableName, constraintName, column, CONSTRAINT_TYPE_PRIMARY_KEY, null, null, null);
						}
					}
				}

				// Unique constraints: the columns of their automatic indexes (origin 'u'). Named
				// {table}_{columns}_key once all columns are known.
				using (SqliteCommand command = new SqliteCommand(@$"
SELECT m.name AS table_name, il.name AS index_name, ii.name AS column_name
FROM sqlite_master m
JOIN pragma_index_list(m.name) il
JOIN pragma_index_info(il.name) ii
WHERE {USER_TABLES_FILTER}
    AND il.origin = 'u'
ORDER BY m.name, il.name, ii.seqno
", connection))
				{
					List<ConstraintMetadata> uniqueConstraints = new List<ConstraintMetadata>();

					using (SqliteDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							string tableName = reader.GetString(0);
							string indexName = reader.GetString(1);
							string column = reader.GetString(2);

							AddConstraintColumn(uniqueConstraints, tableName, indexName, column, CONSTRAINT_TYPE_UNIQUE, null, null, null);
						}
					}

					foreach (ConstraintMetadata constraint in uniqueConstraints)
					{
						constraint.ConstraintName = $"{constraint.TableName}_{constraint.ColumnNames.Replace(',', '_')}_key";
						result.Add(constraint);
					}
				}

				// Foreign keys: one row per column pair, grouped by id. "to" is NULL when the key
				// refers to the parent's primary key without naming its columns. Named
				// {table}_{columns}_fkey.
				using (SqliteCommand command = new SqliteCommand(@$"
SELECT m.name AS table_name, f.id, f.""table"" AS referenced_table, f.""from"" AS column_name, f.""to"" AS referenced_column
FROM sqlite_master m
JOIN pragma_foreign_key_list(m.name) f
WHERE {USER_TABLES_FILTER}
ORDER BY m.name, f.id, f.seq
", connection))
				{
					Dictionary<string, ConstraintMetadata> foreignKeys = new Dictionary<string, ConstraintMetadata>();

					using (SqliteDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							string tableName = reader.GetString(0);
							long id = reader.GetInt64(1);
							string refTable = reader.GetString(2);
							string column = reader.GetString(3);
							string? refColumn = reader.IsDBNull(4) ? null : reader.GetString(4);

							string key = $"{tableName}\n{id}";
							if (foreignKeys.TryGetValue(key, out ConstraintMetadata? metadata))
							{
								metadata.AddColumn(column);
								// RefColumn holds the referenced columns comma separated, like
								// ColumnNames.
								metadata.RefColumn = (metadata.RefColumn == null || refColumn == null) ? null : $"{metadata.RefColumn},{refColumn}";
							}
							else
							{
								foreignKeys.Add(key, new ConstraintMetadata(this, MAIN_SCHEMA, tableName, null, column, CONSTRAINT_TYPE_FOREIGN_KEY, null, MAIN_SCHEMA, refTable, refColumn));
							}
						}
					}

					foreach (ConstraintMetadata constraint in foreignKeys.Values)
					{
						constraint.ConstraintName = $"{constraint.TableName}_{constraint.ColumnNames.Replace(',', '_')}_fkey";
						result.Add(constraint);
					}
				}

				// Check constraints: SQLite keeps them only in the CREATE TABLE text.
				using (SqliteCommand command = new SqliteCommand(@$"
SELECT m.name AS table_name, m.sql
FROM sqlite_master m
WHERE {USER_TABLES_FILTER}
ORDER BY m.name
", connection))
				{
					using (SqliteDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							string tableName = reader.GetString(0);
							string sql = reader.IsDBNull(1) ? string.Empty : reader.GetString(1);

							// Unnamed checks are named like PostgreSQL names table checks:
							// {table}_check, {table}_check1, {table}_check2, ...
							int unnamedCount = 0;
							foreach ((string? name, string condition) in ParseCheckConstraints(sql))
							{
								string constraintName = name;
								if (constraintName == null)
								{
									constraintName = unnamedCount == 0 ? $"{tableName}_check" : $"{tableName}_check{unnamedCount}";
									unnamedCount++;
								}

								result.Add(new ConstraintMetadata(this, MAIN_SCHEMA, tableName, constraintName, null, CONSTRAINT_TYPE_CHECK, condition, null, null, null));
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

			using (SqliteConnection connection = CreateOpenedSqliteConnection())
			{
				// The definition is the stored CREATE TRIGGER text. SQLite stores it without IF
				// NOT EXISTS and without a schema name, starting with "CREATE TRIGGER ".
				using (SqliteCommand command = new SqliteCommand(@"
SELECT name AS trigger_name, tbl_name AS table_name, sql AS definition
FROM sqlite_master
WHERE type = 'trigger'
ORDER BY tbl_name, name
", connection))
				{
					using (SqliteDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							string triggerName = reader.GetString(0);
							string tableName = reader.GetString(1);
							string definition = reader.GetString(2);

							// A trigger fires on one event. Without a timing keyword SQLite runs
							// it BEFORE the event.
							Match match = TriggerHeaderRegex.Match(definition);
							string timing = match.Groups[1].Success ? Regex.Replace(match.Groups[1].Value.ToUpperInvariant(), @"\s+", " ") : "BEFORE";
							string triggerEvent = match.Groups[2].Value.ToUpperInvariant();

							bool isInsert = triggerEvent == "INSERT";
							bool isUpdate = triggerEvent == "UPDATE";
							bool isDelete = triggerEvent == "DELETE";

							// SQLite triggers cannot be disabled.
							result.Add(new TriggerMetadata(this, MAIN_SCHEMA, tableName, triggerName, isUpdate, isDelete, isInsert, timing, true, definition));
						}
					}
				}
			}

			return result.AsReadOnly();
		}


		/// <summary>
		/// Get all functions. SQLite has no stored functions.
		/// </summary>
		/// <returns></returns>
		protected override IEnumerable<FunctionMetadata> GetAllFunctions()
		{
			return new List<FunctionMetadata>().AsReadOnly();
		}


		/// <summary>
		/// Get all procedures. SQLite has no stored procedures.
		/// </summary>
		/// <returns></returns>
		protected override IEnumerable<StoredProcedureMetadata> GetAllStoredProcedures()
		{
			return new List<StoredProcedureMetadata>().AsReadOnly();
		}


		/// <summary>
		/// Get all views
		/// </summary>
		/// <returns></returns>
		protected override IEnumerable<ViewMetadata> GetAllViews()
		{
			List<ViewMetadata> result = new List<ViewMetadata>();

			using (SqliteConnection connection = CreateOpenedSqliteConnection())
			{
				// The definition is the stored CREATE VIEW text, starting with "CREATE VIEW ".
				using (SqliteCommand command = new SqliteCommand(@"
SELECT name AS view_name, sql AS definition
FROM sqlite_master
WHERE type = 'view'
ORDER BY name
", connection))
				{
					using (SqliteDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							string viewName = reader.GetString(0);
							string? viewDefinition = reader.IsDBNull(1) ? null : reader.GetString(1);

							result.Add(new ViewMetadata(this, MAIN_SCHEMA, viewName, viewDefinition));
						}
					}
				}
			}

			return result.AsReadOnly();
		}


		/// <summary>
		/// Matches the head of a stored CREATE TRIGGER text: group 1 is the timing (may be
		/// missing), group 2 the event. For example "CREATE TRIGGER "t r" AFTER UPDATE OF a ON
		/// x ..." gives AFTER and UPDATE.
		/// </summary>
		private static readonly Regex TriggerHeaderRegex = new Regex(
			@"^\s*CREATE\s+TRIGGER\s+(?:""(?:[^""]|"""")*""|`(?:[^`]|``)*`|\[[^\]]*\]|'(?:[^']|'')*'|[^\s]+)\s+(?:(BEFORE|AFTER|INSTEAD\s+OF)\s+)?(DELETE|INSERT|UPDATE)\b",
			RegexOptions.IgnoreCase | RegexOptions.Singleline);


		/// <summary>
		/// Finds the CHECK constraints of a CREATE TABLE text, column constraints and table
		/// constraints alike, in the order they are written. Each gives the name of its CONSTRAINT
		/// clause (null when it has none) and the condition between its parentheses. Quoted text
		/// and comments are skipped, so "CHECK" inside a string literal is not taken.
		/// For example "CREATE TABLE t (a INT CHECK (a > 0), CONSTRAINT c CHECK (a &lt; 9))" gives
		/// (null, "a > 0") and ("c", "a &lt; 9").
		/// </summary>
		private static List<(string? Name, string Condition)> ParseCheckConstraints(string createTableSql)
		{
			List<(string? Name, string Condition)> result = new List<(string? Name, string Condition)>();

			int depth = 0;
			bool expectingName = false;
			string? constraintName = null;
			int i = 0;

			while (i < createTableSql.Length)
			{
				char c = createTableSql[i];

				if (c == '\'' || c == '"' || c == '`' || c == '[')
				{
					int end = SkipQuoted(createTableSql, i);
					if (depth == 1 && expectingName)
					{
						constraintName = Unquote(createTableSql.Substring(i, end - i));
						expectingName = false;
					}
					else
					{
						constraintName = null;
					}
					i = end;
				}
				else if (c == '-' && i + 1 < createTableSql.Length && createTableSql[i + 1] == '-')
				{
					int end = createTableSql.IndexOf('\n', i);
					i = end < 0 ? createTableSql.Length : end + 1;
				}
				else if (c == '/' && i + 1 < createTableSql.Length && createTableSql[i + 1] == '*')
				{
					int end = createTableSql.IndexOf("*/", i + 2, StringComparison.Ordinal);
					i = end < 0 ? createTableSql.Length : end + 2;
				}
				else if (char.IsLetterOrDigit(c) || c == '_')
				{
					int start = i;
					while (i < createTableSql.Length && (char.IsLetterOrDigit(createTableSql[i]) || createTableSql[i] == '_' || createTableSql[i] == '$'))
					{
						i++;
					}
					string word = createTableSql.Substring(start, i - start);

					if (depth != 1)
					{
						continue;
					}

					if (expectingName)
					{
						constraintName = word;
						expectingName = false;
					}
					else if (string.Equals(word, "CONSTRAINT", StringComparison.OrdinalIgnoreCase))
					{
						expectingName = true;
					}
					else if (string.Equals(word, CONSTRAINT_TYPE_CHECK, StringComparison.OrdinalIgnoreCase))
					{
						// The name belongs to this check only when CHECK follows it directly.
						string? name = constraintName;
						constraintName = null;

						while (i < createTableSql.Length && char.IsWhiteSpace(createTableSql[i]))
						{
							i++;
						}
						if (i < createTableSql.Length && createTableSql[i] == '(')
						{
							int end = SkipParenthesized(createTableSql, i);
							result.Add((name, createTableSql.Substring(i + 1, end - i - 2).Trim()));
							i = end;
						}
					}
					else
					{
						constraintName = null;
					}
				}
				else
				{
					if (c == '(')
					{
						depth++;
					}
					else if (c == ')')
					{
						depth--;
					}

					if (char.IsWhiteSpace(c) == false)
					{
						constraintName = null;
					}
					i++;
				}
			}

			return result;
		}


		/// <summary>
		/// Returns the index after the quoted text starting at start. The quote is closed by the
		/// same character (or ']' for '['); a doubled quote inside stays part of the text.
		/// </summary>
		private static int SkipQuoted(string sql, int start)
		{
			char close = sql[start] == '[' ? ']' : sql[start];
			int i = start + 1;

			while (i < sql.Length)
			{
				if (sql[i] == close)
				{
					if (close != ']' && i + 1 < sql.Length && sql[i + 1] == close)
					{
						i += 2;
						continue;
					}
					return i + 1;
				}
				i++;
			}

			return sql.Length;
		}


		/// <summary>
		/// Returns the index after the ')' that closes the '(' at start, skipping quoted text.
		/// </summary>
		private static int SkipParenthesized(string sql, int start)
		{
			int depth = 0;
			int i = start;

			while (i < sql.Length)
			{
				char c = sql[i];

				if (c == '\'' || c == '"' || c == '`' || c == '[')
				{
					i = SkipQuoted(sql, i);
					continue;
				}
				if (c == '(')
				{
					depth++;
				}
				else if (c == ')')
				{
					depth--;
					if (depth == 0)
					{
						return i + 1;
					}
				}
				i++;
			}

			return sql.Length;
		}


		/// <summary>
		/// Removes the quotes around an identifier, e.g. "a""b" gives a"b and [a b] gives a b.
		/// </summary>
		private static string Unquote(string identifier)
		{
			char open = identifier[0];
			char close = open == '[' ? ']' : open;
			string inner = identifier.Substring(1, Math.Max(0, identifier.Length - 2));

			return open == '[' ? inner : inner.Replace(new string(close, 2), close.ToString());
		}


		/// <summary>
		/// Column definition as written in CREATE TABLE and ADD COLUMN, e.g. "price" REAL NOT NULL
		/// DEFAULT (0). The default goes in parentheses because SQLite reports expression defaults
		/// without them, e.g. datetime('now'), which is accepted after DEFAULT only in parentheses.
		/// </summary>
		private string GetColumnDefinition(ColumnMetadata column)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append($"{BeginQuote}{column.ColumnName}{EndQuote}");

			if (string.IsNullOrWhiteSpace(column.DataType) == false)
			{
				sb.Append($" {column.DataType}");
			}
			if (column.IsNullable == false)
			{
				sb.Append($" {CONSTRAINT_TYPE_NOT_NULL}");
			}
			if (string.IsNullOrWhiteSpace(column.ColumnDefault) == false)
			{
				sb.Append($" DEFAULT ({column.ColumnDefault})");
			}

			return sb.ToString();
		}


		/// <summary>
		/// Name of an index, trigger or view with its schema, e.g. "main"."ix_a". Unlike tables,
		/// these objects are named in their own statements.
		/// </summary>
		private string GetObjectFullname(string schemaName, string objectName)
		{
			string? schema = !MetadataOptions.SkipSchemaName ? (BeginQuote + schemaName + EndQuote + ".") : null;

			return $"{schema}{BeginQuote}{objectName}{EndQuote}";
		}


		/// <summary>
		/// Adds a column to the constraint of that table and name, or adds the constraint.
		/// </summary>
		private void AddConstraintColumn(List<ConstraintMetadata> constraints, string tableName, string constraintName, string column, string constraintType, string? refTableSchema, string? refTable, string? refColumn)
		{
			ConstraintMetadata? metadata = constraints.FirstOrDefault(i => i.ConstraintName == constraintName && i.TableName == tableName);
			if (metadata == null)
			{
				constraints.Add(new ConstraintMetadata(this, MAIN_SCHEMA, tableName, constraintName, column, constraintType, null, refTableSchema, refTable, refColumn));
			}
			else
			{
				metadata.AddColumn(column);
			}
		}


		/// <summary>
		/// Inline constraint of CREATE TABLE, e.g. CONSTRAINT "a_b_fkey" FOREIGN KEY ("b")
		/// REFERENCES "b" ("id"). The referenced table is written without its schema, as SQLite
		/// requires; the referenced columns are left out when the key refers to the parent's
		/// primary key.
		/// </summary>
		private string GetConstraintDefinition(ConstraintMetadata constraint)
		{
			string definition = $"CONSTRAINT {BeginQuote}{constraint.ConstraintName}{EndQuote} {constraint.ConstraintType}";

			if (constraint.ConstraintType == CONSTRAINT_TYPE_CHECK)
			{
				return $"{definition} ({constraint.CheckCondition})";
			}

			definition += $" ({constraint.GetColumnsString()})";

			if (constraint.ConstraintType == CONSTRAINT_TYPE_FOREIGN_KEY)
			{
				string? refColumns = string.IsNullOrWhiteSpace(constraint.RefColumn) == false ? $" ({constraint.RefColumn.GetColumnsString(BeginQuote, EndQuote)})" : null;
				definition += $" REFERENCES {BeginQuote}{constraint.RefTable}{EndQuote}{refColumns}";
			}

			return definition;
		}


		/// <summary>
		/// Script for a change SQLite cannot make: an SQL comment saying so, so that the update
		/// script shows it and still runs.
		/// </summary>
		private static string GetNotSupportedScript(string text)
		{
			return $"-- SQLite: {text}";
		}


		/// <summary>
		/// Adds IF NOT EXISTS after the leading keywords of a stored CREATE text (for example
		/// "CREATE VIEW "), unless existence checks are skipped or the text does not start so.
		/// </summary>
		private string AddIfNotExists(string definition, string createKeywords)
		{
			if (MetadataOptions.SkipObjectExistenceCheck || definition == null || definition.StartsWith(createKeywords, StringComparison.OrdinalIgnoreCase) == false)
			{
				return definition;
			}

			return createKeywords + "IF NOT EXISTS " + definition.Substring(createKeywords.Length);
		}


		/// <summary>
		/// IF EXISTS
		/// </summary>
		/// <returns></returns>
		private string? IF_EXISTS()
		{
			// Both existence helpers return the clause with a leading space, so "DROP TABLE" +
			// result gives "DROP TABLE IF EXISTS".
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
		/// Opening quote for identifiers
		/// </summary>
		public override string BeginQuote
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
		public override DatabaseType DatabaseType => DatabaseType.Sqlite;


		/// <summary>
		/// Get DB database names: the file names of the databases open on the connection, which
		/// is the opened file unless others are attached.
		/// </summary>
		/// <returns></returns>
		public override IEnumerable<string> GetDatabaseNames()
		{
			List<string> result = new List<string>();

			using (SqliteConnection connection = CreateOpenedSqliteConnection())
			{
				// The temporary database has no file and is left out.
				using (SqliteCommand command = new SqliteCommand(@"
SELECT file
FROM pragma_database_list
WHERE file <> ''
ORDER BY seq
", connection))
				{
					using (SqliteDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							string databaseName = Path.GetFileName(reader.GetString(0));
							result.Add(databaseName);
						}
					}
				}
			}

			return result.AsReadOnly();
		}


		/// <summary>
		/// Get comment script
		/// </summary>
		/// <param name="comment"></param>
		/// <returns></returns>
		public override string GetCommentScript(string comment)
		{
			StringBuilder sb = new StringBuilder();

			if (MetadataOptions.SkipComments == false)
			{
				// Every line of the comment gets its own "-- ".
				sb.AppendLine($"-- {comment?.Replace("\n", "\n-- ")}");
			}

			return sb.ToString();
		}


		/// <summary>
		/// Execute query with results. The text may hold several statements; the rows of the first
		/// statement that returns rows are loaded.
		/// </summary>
		/// <param name="query"></param>
		/// <returns></returns>
		public override DataTable ExecuteQuery(string query)
		{
			DataTable result = new DataTable();

			using (SqliteConnection connection = CreateOpenedSqliteConnection())
			{
				// SQLite has no GO. The alter templates of the base class still write GO lines
				// between their statements, so lines holding only GO are removed.
				using (SqliteCommand command = new SqliteCommand(Regex.Replace(query, @"^\s*GO\s*$", "", RegexOptions.Multiline | RegexOptions.IgnoreCase), connection))
				{
					using (SqliteDataReader reader = command.ExecuteReader())
					{
						result.Load(reader);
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
			StringBuilder sb = new StringBuilder();

			// Comment

			sb.Append(@$"/*
Run this script on:

        {DatabaseName}    -  This database will be modified

You are recommended to back up your database before running this script

Script created by BaseDiff from VELTETOR SOLUTIONS s.r.o. at {DateTime.Now.ToString("G")}

*/
");

			// Start script with transaction

			if (MetadataOptions.SkipTransactionForUpdateScript == false)
			{
				sb.AppendLine("BEGIN TRANSACTION;");
			}

			return sb.ToString();
		}


		/// <summary>
		/// Get end part of update script
		/// </summary>
		/// <returns></returns>
		public override string GetEndPartOfUpdateScript()
		{
			StringBuilder sb = new StringBuilder();

			// Both parts read SkipTransactionForUpdateScript, so BEGIN and COMMIT pair up.
			if (MetadataOptions.SkipTransactionForUpdateScript == false)
			{
				sb.AppendLine("COMMIT;");
			}

			return sb.ToString();
		}


		/// <summary>
		/// SQLite has no batch separator; every statement ends with ';'.
		/// </summary>
		/// <returns></returns>
		public override string GetScriptGroupSeparator()
		{
			return string.Empty;
		}


		/// <summary>
		/// Generate CREATE script [ SIMPLE ]
		/// SQLite cannot add constraints to an existing table, so every constraint is written
		/// inside CREATE TABLE; indexes and triggers follow.
		/// </summary>
		/// <param name="table"></param>
		/// <returns></returns>
		protected override string GenerateCreateScriptSimple(TableMetadata table)
		{
			StringBuilder sbCreateObject = new StringBuilder();
			StringBuilder sbCreateObjectWithComment = new StringBuilder();
			string tableFullName = GetTableFullname(table);

			// Table with columns and constraints

			sbCreateObject.AppendLine(@$"CREATE TABLE{IF_NOT_EXISTS()} {tableFullName} (");

			// The separator is written before each entry: four spaces for the first line and "  ,
			// " after that, so no trailing comma has to be removed.
			string sql_column_comma = "    ";
			bool isPrimaryKeyInline = false;
			foreach (ColumnMetadata columnMetadata in table.Columns.OrderBy(i => i.OrdinalPosition))
			{
				// AUTOINCREMENT exists only as a column constraint of an INTEGER PRIMARY KEY, so
				// that key is written on its column instead of as a table constraint.
				string? identity = null;
				if (columnMetadata.IdentityDefinition == IDENTITY_AUTOINCREMENT)
				{
					ConstraintMetadata? primaryKey = table.Constraints.FirstOrDefault(i => i.ConstraintType == CONSTRAINT_TYPE_PRIMARY_KEY);
					identity = $" {(primaryKey != null ? $"CONSTRAINT {BeginQuote}{primaryKey.ConstraintName}{EndQuote} " : null)}{CONSTRAINT_TYPE_PRIMARY_KEY} {IDENTITY_AUTOINCREMENT}";
					isPrimaryKeyInline = true;
				}

				sbCreateObject.AppendLine(@$"{sql_column_comma}{GetColumnDefinition(columnMetadata)}{identity}");
				sql_column_comma = "  , ";
			}

			// Constraints in the order primary key, unique, foreign keys, checks.
			foreach (ConstraintMetadata constraint in table.Constraints.OrderBy(i => Array.IndexOf(new[] { CONSTRAINT_TYPE_PRIMARY_KEY, CONSTRAINT_TYPE_UNIQUE, CONSTRAINT_TYPE_FOREIGN_KEY, CONSTRAINT_TYPE_CHECK }, i.ConstraintType)))
			{
				if (constraint.ConstraintType == CONSTRAINT_TYPE_PRIMARY_KEY && isPrimaryKeyInline)
				{
					continue;
				}

				sbCreateObject.AppendLine(@$"{sql_column_comma}{GetConstraintDefinition(constraint)}");
				sql_column_comma = "  , ";
			}

			// sbCreateObject holds only the CREATE TABLE statement, which is what the CreateTable
			// event receives. The returned text also carries the index and trigger scripts, and
			// each of those raises its own event.
			sbCreateObject.Append(@$");");

			sbCreateObjectWithComment.Append(sbCreateObject.ToString());
			sbCreateObjectWithComment.AppendLine();

			// Indexes

			if (table.Indexes.Count > 0)
			{
				sbCreateObjectWithComment.AppendLine(@$"-- ");
				sbCreateObjectWithComment.AppendLine(@$"-- CREATE INDEXES");
				sbCreateObjectWithComment.AppendLine(@$"-- ");

				foreach (IndexMetadata index in table.Indexes)
				{
					sbCreateObjectWithComment.AppendLine(GenerateCreateScript(index));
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
		/// Generate DROP script. Dropping a table also drops its indexes and triggers.
		/// </summary>
		/// <param name="table"></param>
		/// <returns></returns>
		public override string GenerateDropScript(TableMetadata table)
		{
			string tableFullName = GetTableFullname(table);
			string sql = $"DROP TABLE{IF_EXISTS()} {tableFullName};";

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.DropTable, table, sql);

			// Return result

			return sql;
		}


		/// <summary>
		/// Generate script for rename
		/// </summary>
		/// <param name="table"></param>
		/// <param name="newTableName"></param>
		/// <returns></returns>
		public override string GenerateRenameScript(TableMetadata table, string newTableName)
		{
			StringBuilder sb = new StringBuilder();
			string tableFullName = GetTableFullname(table);

			sb.AppendLine($"-- ############################################################################");

			if (MetadataOptions.SkipComments == false)
			{
				sb.AppendLine();
				sb.Append(GetCommentScript($"Rename table {tableFullName} to {BeginQuote}{newTableName}{EndQuote}"));
			}

			sb.AppendLine();

			// The new name is written without a schema: a table is renamed within its schema.
			sb.AppendLine($"ALTER TABLE {tableFullName} RENAME TO {BeginQuote}{newTableName}{EndQuote};");

			sb.AppendLine();
			sb.Append($"-- ############################################################################");

			// Return result

			return sb.ToString();
		}


		/// <summary>
		/// Build SELECT query for table
		/// </summary>
		public override string SelectQuery(TableMetadata table, int maxTopRowCount = 1000)
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine($"SELECT");
			sb.AppendLine($"  {string.Join("\r\n  , ", table.Columns.Select((i) => $"t0.{BeginQuote}{i.ColumnName}{EndQuote}"))}");
			sb.AppendLine($"FROM {GetTableFullname(table)} t0");
			// maxTopRowCount defaults to 1000 rows.
			sb.AppendLine($"LIMIT {maxTopRowCount};");

			return sb.ToString();
		}


		/// <summary>
		/// Generate CREATE script
		/// </summary>
		/// <param name="column"></param>
		/// <returns></returns>
		public override string GenerateCreateScript(ColumnMetadata column)
		{
			string columnFullname = GetTableFullname(column);
			string sql;

			// ADD COLUMN cannot add a PRIMARY KEY column.
			if (column.IsPrimaryKey)
			{
				sql = GetNotSupportedScript($"a primary key column cannot be added to an existing table: {columnFullname}.{BeginQuote}{column.ColumnName}{EndQuote}");
			}
			else
			{
				sql = $"ALTER TABLE {columnFullname} ADD COLUMN {GetColumnDefinition(column)};";
			}

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.CreateColumn, column, sql);

			// Return result

			return sql;
		}


		/// <summary>
		/// Generate ALTER script. SQLite cannot alter a column; the table has to be rebuilt.
		/// </summary>
		/// <param name="column"></param>
		/// <returns></returns>
		public override string GenerateAlterScript(ColumnMetadata column)
		{
			string columnFullname = GetTableFullname(column);
			string sql = GetNotSupportedScript($"a column cannot be altered, the table has to be rebuilt: {columnFullname}.{GetColumnDefinition(column)}");

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.AlterColumn, column, sql);

			// Return result

			return sql;
		}


		/// <summary>
		/// Generate DROP script
		/// </summary>
		/// <param name="column"></param>
		/// <returns></returns>
		public override string GenerateDropScript(ColumnMetadata column)
		{
			string columnFullname = GetTableFullname(column);
			string sql;

			// DROP COLUMN fails on a column of the primary key or of a foreign key.
			if (column.IsPrimaryKey || column.IsForeignKey)
			{
				sql = GetNotSupportedScript($"a primary key or foreign key column cannot be dropped, the table has to be rebuilt: {columnFullname}.{BeginQuote}{column.ColumnName}{EndQuote}");
			}
			else
			{
				sql = $"ALTER TABLE {columnFullname} DROP COLUMN {BeginQuote}{column.ColumnName}{EndQuote};";
			}

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.DropColumn, column, sql);

			// Return result

			return sql;
		}


		/// <summary>
		/// Generate script for rename
		/// </summary>
		/// <param name="column"></param>
		/// <param name="newColumnName"></param>
		/// <returns></returns>
		public override string GenerateRenameScript(ColumnMetadata column, string newColumnName)
		{
			StringBuilder sb = new StringBuilder();
			string columnFullname = GetTableFullname(column);

			sb.AppendLine($"-- ############################################################################");

			if (MetadataOptions.SkipComments == false)
			{
				sb.AppendLine();
				sb.Append(GetCommentScript($"Rename column {columnFullname}.{BeginQuote}{column.ColumnName}{EndQuote} to {columnFullname}.{BeginQuote}{newColumnName}{EndQuote}"));
			}

			sb.AppendLine();

			sb.AppendLine($"ALTER TABLE {columnFullname} RENAME COLUMN {BeginQuote}{column.ColumnName}{EndQuote} TO {BeginQuote}{newColumnName}{EndQuote};");

			sb.AppendLine();
			sb.Append($"-- ############################################################################");

			// Return result

			return sb.ToString();
		}


		/// <inheritdoc cref="IMetadataExplorer.GenerateColumnChangeDataTypeScript(ColumnMetadata, string?)"/>
		public override string GenerateColumnChangeDataTypeScript(ColumnMetadata column, string newDataType)
		{
			string columnFullname = GetTableFullname(column);

			return GetNotSupportedScript($"the data type of a column cannot be changed, the table has to be rebuilt: {columnFullname}.{BeginQuote}{column.ColumnName}{EndQuote} {column.DataType} to {newDataType}");
		}


		/// <inheritdoc cref="IMetadataExplorer.GenerateIdentityToPrimaryKeyColumnScript(ColumnMetadata, int, int, bool)"/>
		public override string GenerateIdentityToPrimaryKeyColumnScript(ColumnMetadata column, int seed, int increment, bool isCreateNewRowIdentityValueEnabled)
		{
			string columnFullname = GetTableFullname(column);

			return GetNotSupportedScript($"an identity (INTEGER PRIMARY KEY {IDENTITY_AUTOINCREMENT}) can be declared only in CREATE TABLE, the table has to be rebuilt: {columnFullname}.{BeginQuote}{column.ColumnName}{EndQuote}");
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

			// The clone keeps the source type, nullability and default. Only the table and
			// column name are replaced with the destination ones.
			ColumnMetadata destinationColumnMetadata = new ColumnMetadata(sourceColumn.Explorer, sourceColumn.SchemaName, destinationTable.TableName, destinationColumnName, sourceColumn.DataType, sourceColumn.IsNullable, sourceColumn.ColumnDefault, sourceColumn.Collation, sourceColumn.OrdinalPosition, false, false);

			StringBuilder sb = new StringBuilder();
			string sourceTableFullname = GetTableFullname(sourceColumn);
			string destinationTableFullname = GetTableFullname(destinationColumnMetadata);

			sb.AppendLine($"-- ############################################################################");

			// Comment

			if (MetadataOptions.SkipComments == false)
			{
				sb.AppendLine();
				sb.AppendLine(GetCommentScript($"Copy column from {sourceTableFullname}.{BeginQuote}{sourceColumn.ColumnName}{EndQuote} to {destinationTableFullname}.{BeginQuote}{destinationColumnName}{EndQuote} joined on {BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote}={BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote}"));
			}

			// Create [destination] column

			sb.AppendLine(GenerateCreateScript(destinationColumnMetadata));

			// UPDATE fills the rows that match on the integrity columns (UPDATE ... FROM), and
			// INSERT adds the source rows that have no match.

			sb.Append(@$"UPDATE {destinationTableFullname} AS a SET {BeginQuote}{destinationColumnName}{EndQuote} = b.{BeginQuote}{sourceColumn.ColumnName}{EndQuote}
    FROM {sourceTableFullname} AS b
    WHERE a.{BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote} = b.{BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote};
");
			sb.Append(@$"INSERT INTO {destinationTableFullname} ({BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote}, {BeginQuote}{destinationColumnName}{EndQuote})
    SELECT b.{BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote}, b.{BeginQuote}{sourceColumn.ColumnName}{EndQuote}
      FROM {sourceTableFullname} AS b
      WHERE NOT EXISTS (SELECT 1 FROM {destinationTableFullname} AS a WHERE a.{BeginQuote}{destinationIntegrityColumn.ColumnName}{EndQuote} = b.{BeginQuote}{sourceIntegrityColumn.ColumnName}{EndQuote});
");

			// Return result

			sb.AppendLine();
			sb.Append($"-- ############################################################################");

			return sb.ToString();
		}


		/// <summary>
		/// Generate CREATE script. SQLite cannot add a constraint to an existing table; the
		/// constraints are written inside CREATE TABLE.
		/// </summary>
		/// <param name="constraint"></param>
		/// <returns></returns>
		public override string GenerateCreateScript(ConstraintMetadata constraint)
		{
			string constraintFullname = GetTableFullname(constraint);
			string sql = GetNotSupportedScript($"a constraint cannot be added to an existing table, the table has to be rebuilt: {constraintFullname} {GetConstraintDefinition(constraint)}");

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.CreateConstraint, constraint, sql);

			// Return result

			return sql;
		}


		/// <summary>
		/// Generate DROP script. SQLite cannot drop a constraint of an existing table.
		/// </summary>
		/// <param name="constraint"></param>
		/// <returns></returns>
		public override string GenerateDropScript(ConstraintMetadata constraint)
		{
			string constraintFullname = GetTableFullname(constraint);
			string sql = GetNotSupportedScript($"a constraint cannot be dropped from an existing table, the table has to be rebuilt: {constraintFullname}.{BeginQuote}{constraint.ConstraintName}{EndQuote}");

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.DropConstraint, constraint, sql);

			// Return result

			return sql;
		}


		/// <summary>
		/// Generate script for rename. SQLite cannot rename a constraint.
		/// </summary>
		/// <param name="constraint"></param>
		/// <param name="newConstraintName"></param>
		/// <returns></returns>
		public override string GenerateRenameScript(ConstraintMetadata constraint, string newConstraintName)
		{
			string constraintFullname = GetTableFullname(constraint);

			return GetNotSupportedScript($"a constraint cannot be renamed, the table has to be rebuilt: {constraintFullname}.{BeginQuote}{constraint.ConstraintName}{EndQuote} to {BeginQuote}{newConstraintName}{EndQuote}");
		}


		/// <summary>
		/// Generate CREATE script
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public override string GenerateCreateScript(IndexMetadata index)
		{
			// The schema goes before the index name; the table after ON must be unqualified.
			string sql = $"CREATE{(index.IsUnique ? " UNIQUE" : null)} INDEX{IF_NOT_EXISTS()} {GetObjectFullname(index.SchemaName, index.IndexName)} ON {BeginQuote}{index.TableName}{EndQuote} ({index.GetColumnsString()});";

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
		public override string GenerateDropScript(IndexMetadata index)
		{
			string sql = $"DROP INDEX{IF_EXISTS()} {GetObjectFullname(index.SchemaName, index.IndexName)};";

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.DropIndex, index, sql);

			// Return result

			return sql;
		}


		/// <summary>
		/// Generate CREATE script from the stored CREATE TRIGGER text
		/// </summary>
		/// <param name="trigger"></param>
		/// <returns></returns>
		public override string GenerateCreateScript(TriggerMetadata trigger)
		{
			string sql = AddIfNotExists(trigger.Definition, "CREATE TRIGGER ") + ";";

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
		public override string GenerateDropScript(TriggerMetadata trigger)
		{
			string sql = $"DROP TRIGGER{IF_EXISTS()} {GetObjectFullname(trigger.SchemaName, trigger.TriggerName)};";

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.DropTrigger, trigger, sql);

			// Return result

			return sql;
		}


		/// <summary>
		/// Generate CREATE script. SQLite has no stored functions.
		/// </summary>
		/// <param name="function"></param>
		/// <returns></returns>
		public override string GenerateCreateScript(FunctionMetadata function)
		{
			string sql = GetNotSupportedScript($"there are no stored functions, {GetTableFullname(function)} is not created");

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.CreateFunction, function, sql);

			// Return result

			return sql;
		}


		/// <summary>
		/// Generate DROP script. SQLite has no stored functions.
		/// </summary>
		/// <param name="function"></param>
		/// <returns></returns>
		public override string GenerateDropScript(FunctionMetadata function)
		{
			string sql = GetNotSupportedScript($"there are no stored functions, {GetTableFullname(function)} is not dropped");

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.DropFunction, function, sql);

			// Return result

			return sql;
		}


		/// <summary>
		/// SQLite has no stored functions to call.
		/// </summary>
		/// <param name="function"></param>
		/// <returns></returns>
		public override string SelectQuery(FunctionMetadata function)
		{
			throw new NotSupportedException(DatabaseType.ToString());
		}


		/// <summary>
		/// Generate CREATE script. SQLite has no stored procedures.
		/// </summary>
		/// <param name="storedProcedure"></param>
		/// <returns></returns>
		public override string GenerateCreateScript(StoredProcedureMetadata storedProcedure)
		{
			string sql = GetNotSupportedScript($"there are no stored procedures, {GetTableFullname(storedProcedure)} is not created");

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.CreateStoredProcedure, storedProcedure, sql);

			// Return result

			return sql;
		}


		/// <summary>
		/// Generate DROP script. SQLite has no stored procedures.
		/// </summary>
		/// <param name="storedProcedure"></param>
		/// <returns></returns>
		public override string GenerateDropScript(StoredProcedureMetadata storedProcedure)
		{
			string sql = GetNotSupportedScript($"there are no stored procedures, {GetTableFullname(storedProcedure)} is not dropped");

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.DropStoredProcedure, storedProcedure, sql);

			// Return result

			return sql;
		}


		/// <summary>
		/// SQLite has no stored procedures to call.
		/// </summary>
		/// <param name="storedProcedure"></param>
		/// <returns></returns>
		public override string SelectQuery(StoredProcedureMetadata storedProcedure)
		{
			throw new NotSupportedException(DatabaseType.ToString());
		}


		/// <summary>
		/// Generate CREATE script from the stored CREATE VIEW text
		/// </summary>
		/// <param name="view"></param>
		/// <returns></returns>
		public override string GenerateCreateScript(ViewMetadata view)
		{
			string sql = AddIfNotExists(view.Definition, "CREATE VIEW ") + ";";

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
		public override string GenerateDropScript(ViewMetadata view)
		{
			string viewFullName = GetTableFullname(view);
			string sql = $"DROP VIEW{IF_EXISTS()} {viewFullName};";

			// Raise update script event

			OnUpdateScriptPartCreated(UpdateScriptType.DropView, view, sql);

			// Return result

			return sql;
		}
	}
}
