/*
 * Reads database metadata and generates SQL change scripts for it, leaving the engine-specific
 * querying and script text to derived classes through abstract hooks. The constructors validate
 * the options, create a per-instance cache, and obtain the connection string or database name
 * through an abstract hook. Each Get method loads the full list of one metadata kind on first use,
 * stores it in the cache and filters it per call. ReloadCache fills the cache from a supplied
 * structure instead of querying, and GetDatabaseStructure empties it so the next reads query
 * again. The alter generators combine the derived drop and create scripts, and the static
 * script-generation flag is shared by every instance.
 */
using System.Data;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.MetadataExplorer.Utils;

namespace VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base
{
    public abstract partial class BaseMetadataExplorer : IMetadataExplorer
    {
        #region Fields & Properties

        /// <summary>
        /// Assigned only through SetInfo, together with _opositeMetadataExplorer; both keep their
        /// defaults (false and null) until SetInfo is called.
        /// </summary>
        private bool _isDestination;
        private IMetadataExplorer _opositeMetadataExplorer;

        /// <summary>
        /// Static, so a value set through IsGeneratingFinallyUpdateScripts is seen by every
        /// explorer instance in the process, not just the one it was set through.
        /// </summary>
        private static bool _isGeneratingFinallyUpdateScripts;

        /// <summary>
        /// Holds one full list per metadata kind under a fixed key; the Get methods fill it lazily,
        /// and ReloadCache and GetDatabaseStructure clear it.
        /// </summary>
        private readonly CacheManager _cache;
        private readonly IMetadataOptions _metadataOptions;

        /// <summary>
        /// Both are assigned once, in a constructor; which public constructor runs decides whether
        /// the connection string or the database name comes from an abstract hook.
        /// </summary>
        private readonly string _connectionString;
        private readonly string _databaseName;

        public abstract string BeginQuote { get; }
        public abstract string EndQuote { get; }

        public abstract DatabaseType DatabaseType { get; }

        public bool IsDestination { get => _isDestination; private set => _isDestination = value; }
        public IMetadataExplorer OpositeMetadataExplorer { get => _opositeMetadataExplorer; private set => _opositeMetadataExplorer = value; }

        public static bool IsGeneratingFinallyUpdateScripts { get => _isGeneratingFinallyUpdateScripts; set => _isGeneratingFinallyUpdateScripts = value; }

        public static readonly TimeSpan DEFAULT_CONNECTION_TIMEOUT = TimeSpan.FromSeconds(5);

        #endregion

        #region Protected Properties

        private CacheManager Cache => _cache;

        public IMetadataOptions MetadataOptions => _metadataOptions;

        public string ConnectionString => _connectionString;
        public string DatabaseName => _databaseName;

        #endregion

        #region Constructors

        /// <summary>
        /// Both public constructors chain here, so a null metadataOptions throws before either one
        /// checks its own argument, and every instance gets its own empty cache.
        /// </summary>
        private BaseMetadataExplorer(IMetadataOptions metadataOptions)
        {
            if (metadataOptions == null)
            {
                throw new ArgumentNullException(nameof(metadataOptions));
            }

            _metadataOptions = metadataOptions;
            _cache = new CacheManager();
        }

        /// <summary>
        /// A whitespace-only string throws ArgumentNullException like null does. GetDatabaseName
        /// runs after _connectionString is set, so an override can read ConnectionString, but it
        /// runs before the derived constructor body, so fields assigned there are not yet set.
        /// </summary>
        public BaseMetadataExplorer(string connectionString, IMetadataOptions metadataOptions)
            : this(metadataOptions)
        {
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                throw new ArgumentNullException(nameof(connectionString));
            }

            _connectionString = connectionString;
            _databaseName = GetDatabaseName();
        }

        /// <summary>
        /// The connection string is produced by the derived GetConnectionString hook, again from
        /// inside the base constructor, while the database name is taken directly from the
        /// connection object.
        /// </summary>
        public BaseMetadataExplorer(IDatabaseConnection databaseConnection, IMetadataOptions metadataOptions)
            : this(metadataOptions)
        {
            if (databaseConnection == null)
            {
                throw new ArgumentNullException(nameof(databaseConnection));
            }

            _connectionString = GetConnectionString(databaseConnection);
            _databaseName = databaseConnection.DatabaseName;
        }

        #endregion

        #region Events

        public event MetadataExplorerUpdateScriptPartCreatedHandler UpdateScriptPartCreated;

        /// <summary>
        /// Raises UpdateScriptPartCreated with this explorer as sender; when no handler is
        /// attached, the null check makes this a no-op.
        /// </summary>
        protected void OnUpdateScriptPartCreated(UpdateScriptType updateScriptType, IMetadata metadataObject, string updateScript)
        {
            if (UpdateScriptPartCreated != null)
            {
                UpdateScriptPartCreated.Invoke(this, updateScriptType, metadataObject, updateScript);
            }
        }

        #endregion

        #region Protected Methods

        protected abstract string GetConnectionString(IDatabaseConnection databaseConnection);
        protected abstract string GetDatabaseName();

        #endregion

        #region Other Methods

        /// <summary>
        /// Pairs this explorer with the one on the other side of the comparison; the values are
        /// stored as given, with no null check.
        /// </summary>
        public void SetInfo(bool isDestination, IMetadataExplorer opositeMetadataExplorer)
        {
            IsDestination = isDestination;
            OpositeMetadataExplorer = opositeMetadataExplorer;
        }

        /// <summary>
        /// Splits a script on semicolons that are outside single-quoted literals, trimming each
        /// piece and dropping the semicolons. For example, "CREATE TABLE t(a int); INSERT INTO t
        /// VALUES('x;y');" gives "CREATE TABLE t(a int)" and "INSERT INTO t VALUES('x;y')". sql
        /// must not be null, because sql.Length is read first.
        /// </summary>
        public static List<string> SplitSql(string sql)
        {
            var result = new List<string>();
            var builder = new StringBuilder();

            bool inQuotes = false;

            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];

                // HANDLE QUOTES
                if (c == '\'')
                {
                    // Inside a literal, a doubled quote is an escaped quote: both characters are
                    // copied and skipped together, so the literal stays open. For example, 'it''s'
                    // is read as a single literal.
                    if (inQuotes && i + 1 < sql.Length && sql[i + 1] == '\'')
                    {
                        builder.Append("''"); // escaped quote
                        i++;
                        continue;
                    }
                    else
                    {
                        inQuotes = !inQuotes;
                        builder.Append(c);
                        continue;
                    }
                }

                // SPLIT WHEN SEMICOLON AND NOT INSIDE QUOTES
                if (c == ';' && !inQuotes)
                {
                    if (builder.Length > 0)
                    {
                        result.Add(builder.ToString().Trim());
                        builder.Clear();
                    }
                    continue;
                }

                builder.Append(c);
            }

            // Keeps the last statement even when the script does not end with a semicolon.
            if (builder.Length > 0)
                result.Add(builder.ToString().Trim());

            return result;
        }

        /// <summary>
        /// The lazy group takes the text after FROM up to the first whitespace-preceded WHERE,
        /// ORDER, GROUP, LIMIT or JOIN, or up to the end of input, and Singleline lets it span
        /// newlines. For example, "SELECT * FROM [dbo].[Users] WHERE Id = 1" with quote marks as
        /// brackets gives "dbo"."Users". It returns null when there is no FROM.
        /// </summary>
        public static string TryExtractTableNameFromSelectQuery(string selectQuery, string identifierOpenBracket, string identifierCloseBracket)
        {
            var match = Regex.Match(selectQuery, @"\bFROM\s+(.+?)($|\s+WHERE|\s+ORDER|\s+GROUP|\s+LIMIT|\s+JOIN)", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            if (!match.Success)
                return null;

            string raw = match.Groups[1].Value.Trim();

            // Each dot-separated part loses surrounding whitespace and any [ ] " ` characters at
            // its ends, so the original quoting style is replaced by the brackets passed in.
            string[] parts = raw.Split('.').Select(p => p.Trim().Trim('[', ']', '"', '`')).ToArray();
            if (parts.Length == 0)
                return null;
            return string.Join(".", parts.Select(p => identifierOpenBracket + p + identifierCloseBracket));
        }

        /// <summary>
        /// Schema names are taken only from tables, functions, stored procedures and views, and
        /// columns, indexes, constraints and triggers add none. Distinct compares names exactly and
        /// keeps the order of first appearance, and each SchemaMetadata receives the whole
        /// structure.
        /// </summary>
        public static IReadOnlyList<SchemaMetadata> GetSchemasFromDatabaseStructure(IMetadataExplorer explorer, IEnumerable<IMetadata> databaseStructure)
        {
            if (explorer == null)
            {
                throw new ArgumentNullException(nameof(explorer));
            }
            if (databaseStructure == null)
            {
                throw new ArgumentNullException(nameof(databaseStructure));
            }

            IEnumerable<string> schemaNames = databaseStructure.Where(metadataObject => metadataObject is TableMetadata || metadataObject is FunctionMetadata || metadataObject is StoredProcedureMetadata || metadataObject is ViewMetadata).Select((metadataObject) => metadataObject.SchemaName).Distinct();

            List<SchemaMetadata> result = new List<SchemaMetadata>();

            foreach (string schemaName in schemaNames)
            {
                result.Add(new SchemaMetadata(explorer, schemaName, databaseStructure));
            }

            return result.AsReadOnly();
        }

        /// <summary>
        /// Quotes are used only when the caller asks for them and SkipQuotes is off; a null quote
        /// interpolates as nothing. With schema "dbo", table "Users" and quotes [ ], this gives
        /// "[dbo].[Users]"; with SkipQuotes it gives "dbo.Users"; with SkipSchemaName it gives
        /// "[Users]".
        /// </summary>
        public string GetTableFullname(IMetadata obj, bool useQuotes = true)
        {
            if (useQuotes)
            {
                useQuotes = !MetadataOptions.SkipQuotes;
            }

            string? beginQuote = useQuotes ? BeginQuote : null;
            string? endQuote = useQuotes ? EndQuote : null;

            StringBuilder tableFullnameBuilder = new StringBuilder();

            if (!MetadataOptions.SkipSchemaName)
            {
                tableFullnameBuilder.Append($"{beginQuote}{obj.SchemaName}{endQuote}.");
            }

            tableFullnameBuilder.Append($"{beginQuote}{obj.TableName}{endQuote}");

            return tableFullnameBuilder.ToString();
        }

        /// <summary>
        /// The base version returns null, so the overload below also returns null unless a derived
        /// class overrides this one.
        /// </summary>
        public virtual string GetCommentScript(string comment)
        {
            return null;
        }

        /// <summary>
        /// Builds the comment text from the description of updateScriptType, a space and the object
        /// name, then passes it to the virtual overload.
        /// </summary>
        public string GetCommentScript(UpdateScriptType updateScriptType, string objectFullName)
        {
            return GetCommentScript($"{updateScriptType.GetDescription()} {objectFullName}");
        }

        #endregion

        #region Own Methods

        /// <summary>
        /// Replaces every cached list with the objects of the supplied structure, so the Get
        /// methods serve those objects without calling the GetAll hooks. ToList copies each kind,
        /// so later changes to the source do not reach the cache. A null structure throws only
        /// after the cache has been cleared, which leaves the cache empty.
        /// </summary>
        public void ReloadCache(IEnumerable<IMetadata> databaseStructure)
        {
            Cache.Clear();

            Cache.Set(_SCHEMAS_KEY, GetSchemasFromDatabaseStructure(this, databaseStructure));
            Cache.Set(_TABLES_KEY, databaseStructure.OfType<TableMetadata>().ToList().AsReadOnly());
            Cache.Set(_COLUMNS_KEY, databaseStructure.OfType<ColumnMetadata>().ToList().AsReadOnly());
            Cache.Set(_INDEXES_KEY, databaseStructure.OfType<IndexMetadata>().ToList().AsReadOnly());
            Cache.Set(_CONSTRAINTS_KEY, databaseStructure.OfType<ConstraintMetadata>().ToList().AsReadOnly());
            Cache.Set(_TRIGGERS_KEY, databaseStructure.OfType<TriggerMetadata>().ToList().AsReadOnly());
            Cache.Set(_FUNCTIONS_KEY, databaseStructure.OfType<FunctionMetadata>().ToList().AsReadOnly());
            Cache.Set(_STORED_PROCEDURES_KEY, databaseStructure.OfType<StoredProcedureMetadata>().ToList().AsReadOnly());
            Cache.Set(_VIEWS_KEY, databaseStructure.OfType<ViewMetadata>().ToList().AsReadOnly());
        }

        /// <summary>
        /// Clearing first forces fresh queries. Only the schemas are loaded here; every other kind
        /// is queried on its first Get call.
        /// </summary>
        public IEnumerable<SchemaMetadata> GetDatabaseStructure()
        {
            Cache.Clear();

            return GetSchemas();
        }

        public virtual string FinalizeSqlQuery(string query)
        {
            return query;
        }

        #endregion

        #region Schemas

        /// <summary>
        /// A null from the cache means the schemas are not loaded yet. The loaded value is stored
        /// as returned and cast to IReadOnlyList, so GetAllSchemas must return a type that
        /// implements it, or the cast throws InvalidCastException.
        /// </summary>
        public IReadOnlyList<SchemaMetadata> GetSchemas()
        {
            IEnumerable<SchemaMetadata> schemas = Cache.Get<IEnumerable<SchemaMetadata>>(_SCHEMAS_KEY);
            if (schemas == null)
            {
                schemas = GetAllSchemas();
                Cache.Set(_SCHEMAS_KEY, schemas);
            }

            return (IReadOnlyList<SchemaMetadata>)schemas;
        }

        protected abstract IEnumerable<SchemaMetadata> GetAllSchemas();

        #endregion

        #region Tables

        /// <summary>
        /// Loads all tables once and then filters them on every call with an exact, case-sensitive
        /// match on the schema name. Each call returns a new read-only copy, and an unknown schema
        /// gives an empty list rather than null.
        /// </summary>
        public IReadOnlyList<TableMetadata> GetTables(string schemaName)
        {
            IEnumerable<TableMetadata> tables = Cache.Get<IEnumerable<TableMetadata>>(_TABLES_KEY);
            if (tables == null)
            {
                tables = GetAllTables();
                Cache.Set(_TABLES_KEY, tables);
            }

            return tables.Where((table) => table.SchemaName == schemaName).ToList().AsReadOnly();
        }

        protected abstract IEnumerable<TableMetadata> GetAllTables();

        #endregion

        #region Columns

        /// <summary>
        /// Uses the same lazy load as GetTables, but a column must match both the schema name and
        /// the table name exactly.
        /// </summary>
        public IReadOnlyList<ColumnMetadata> GetColumns(string schemaName, string tableName)
        {
            IEnumerable<ColumnMetadata> columns = Cache.Get<IEnumerable<ColumnMetadata>>(_COLUMNS_KEY);
            if (columns == null)
            {
                columns = GetAllColumns();
                Cache.Set(_COLUMNS_KEY, columns);
            }

            return columns.Where((column) => column.SchemaName == schemaName && column.TableName == tableName).ToList().AsReadOnly();
        }

        protected abstract IEnumerable<ColumnMetadata> GetAllColumns();

        #endregion

        #region Indexes

        /// <summary>
        /// Loads and filters like GetColumns, matching each index on both its schema name and its
        /// table name.
        /// </summary>
        public IReadOnlyList<IndexMetadata> GetIndexes(string schemaName, string tableName)
        {
            IEnumerable<IndexMetadata> indexes = Cache.Get<IEnumerable<IndexMetadata>>(_INDEXES_KEY);
            if (indexes == null)
            {
                indexes = GetAllIndexes();
                Cache.Set(_INDEXES_KEY, indexes);
            }

            return indexes.Where((index) => index.SchemaName == schemaName && index.TableName == tableName).ToList().AsReadOnly();
        }

        protected abstract IEnumerable<IndexMetadata> GetAllIndexes();

        #endregion

        #region Constraints

        /// <summary>
        /// Loads and filters like GetColumns, matching each constraint on both its schema name and
        /// its table name.
        /// </summary>
        public IReadOnlyList<ConstraintMetadata> GetConstraints(string schemaName, string tableName)
        {
            IEnumerable<ConstraintMetadata> constraints = Cache.Get<IEnumerable<ConstraintMetadata>>(_CONSTRAINTS_KEY);
            if (constraints == null)
            {
                constraints = GetAllConstraints();
                Cache.Set(_CONSTRAINTS_KEY, constraints);
            }

            return constraints.Where((constraint) => constraint.SchemaName == schemaName && constraint.TableName == tableName).ToList().AsReadOnly();
        }

        protected abstract IEnumerable<ConstraintMetadata> GetAllConstraints();

        #endregion

        #region Triggers

        /// <summary>
        /// Loads and filters like GetColumns, matching each trigger on both its schema name and its
        /// table name.
        /// </summary>
        public IReadOnlyList<TriggerMetadata> GetTriggers(string schemaName, string tableName)
        {
            IEnumerable<TriggerMetadata> triggers = Cache.Get<IEnumerable<TriggerMetadata>>(_TRIGGERS_KEY);
            if (triggers == null)
            {
                triggers = GetAllTriggers();
                Cache.Set(_TRIGGERS_KEY, triggers);
            }

            return triggers.Where((trigger) => trigger.SchemaName == schemaName && trigger.TableName == tableName).ToList().AsReadOnly();
        }

        protected abstract IEnumerable<TriggerMetadata> GetAllTriggers();

        #endregion

        #region Functions

        /// <summary>
        /// Loads and filters like GetTables, so functions are selected by schema name alone.
        /// </summary>
        public IReadOnlyList<FunctionMetadata> GetFunctions(string schemaName)
        {
            IEnumerable<FunctionMetadata> functions = Cache.Get<IEnumerable<FunctionMetadata>>(_FUNCTIONS_KEY);
            if (functions == null)
            {
                functions = GetAllFunctions();
                Cache.Set(_FUNCTIONS_KEY, functions);
            }

            return functions.Where((function) => function.SchemaName == schemaName).ToList().AsReadOnly();
        }

        protected abstract IEnumerable<FunctionMetadata> GetAllFunctions();

        #endregion

        #region Stored Procedures

        /// <summary>
        /// Loads and filters like GetTables, so stored procedures are selected by schema name
        /// alone.
        /// </summary>
        public IReadOnlyList<StoredProcedureMetadata> GetStoredProcedures(string schemaName)
        {
            IEnumerable<StoredProcedureMetadata> storedProcedures = Cache.Get<IEnumerable<StoredProcedureMetadata>>(_STORED_PROCEDURES_KEY);
            if (storedProcedures == null)
            {
                storedProcedures = GetAllStoredProcedures();
                Cache.Set(_STORED_PROCEDURES_KEY, storedProcedures);
            }

            return storedProcedures.Where((storedProcedure) => storedProcedure.SchemaName == schemaName).ToList().AsReadOnly();
        }

        protected abstract IEnumerable<StoredProcedureMetadata> GetAllStoredProcedures();

        #endregion

        #region Views

        /// <summary>
        /// Loads and filters like GetTables, so views are selected by schema name alone.
        /// </summary>
        public IReadOnlyList<ViewMetadata> GetViews(string schemaName)
        {
            IEnumerable<ViewMetadata> views = Cache.Get<IEnumerable<ViewMetadata>>(_VIEWS_KEY);
            if (views == null)
            {
                views = GetAllViews();
                Cache.Set(_VIEWS_KEY, views);
            }

            return views.Where((view) => view.SchemaName == schemaName).ToList().AsReadOnly();
        }

        protected abstract IEnumerable<ViewMetadata> GetAllViews();

        #endregion

        #region Databases

        public abstract IEnumerable<string> GetDatabaseNames();

        #endregion

        #region Methods

        public virtual string GetBeginPartOfUpdateScript()
        {
            StringBuilder partOfUpdateScriptBuilder = new StringBuilder();

            if (!MetadataOptions.SkipInitialSets)
            {
            }
            if (!MetadataOptions.SkipTransactionForUpdateScript)
            {
            }

            return partOfUpdateScriptBuilder.ToString();
        }

        public virtual string GetPartAfterEachQueryOfUpdateScript()
        {
            StringBuilder partOfUpdateScriptBuilder = new StringBuilder();

            if (!MetadataOptions.SkipTransactionForUpdateScript)
            {
            }

            return partOfUpdateScriptBuilder.ToString();
        }

        public virtual string GetEndPartOfUpdateScript()
        {
            StringBuilder partOfUpdateScriptBuilder = new StringBuilder();

            if (!MetadataOptions.SkipTransactionForUpdateScript)
            {
            }

            return partOfUpdateScriptBuilder.ToString();
        }

        /// <summary>
        /// Returns "GO", or an empty string when SkipScriptGroupSeparator is set.
        /// </summary>
        public virtual string GetScriptGroupSeparator()
        {
            StringBuilder result = new StringBuilder();

            if (!MetadataOptions.SkipScriptGroupSeparator)
            {
                result.Append("GO");
            }

            return result.ToString();
        }

        #endregion

        #region Query methods

        public abstract DataTable ExecuteQuery(string query);

        #endregion

        #region Script Generators

        #region Schemas

        #endregion

        #region Tables

        /// <summary>
        /// The CreateScriptWithColumnDefinitionScriptsSeparately option picks the path, but the
        /// base separate path falls back to the simple script, so the option changes the output
        /// only when a derived class overrides it.
        /// </summary>
        public string GenerateCreateScript(TableMetadata table)
        {
            if (MetadataOptions.CreateScriptWithColumnDefinitionScriptsSeparately)
            {
                return GenerateCreateScriptWithColumnScriptsSeparately(table);
            }

            return GenerateCreateScriptSimple(table);
        }

        protected virtual string GenerateCreateScriptWithColumnScriptsSeparately(TableMetadata table)
        {
            return GenerateCreateScriptSimple(table);
        }

        protected abstract string GenerateCreateScriptSimple(TableMetadata table);

        public abstract string GenerateDropScript(TableMetadata table);

        public abstract string GenerateRenameScript(TableMetadata table, string newTableName);

        public abstract string SelectQuery(TableMetadata table, int maxTopRowCount = 1000);

        #endregion

        #region Columns

        public abstract string GenerateCreateScript(ColumnMetadata column);

        public abstract string GenerateAlterScript(ColumnMetadata column);

        public abstract string GenerateDropScript(ColumnMetadata column);

        public abstract string GenerateRenameScript(ColumnMetadata column, string newColumnName);

        public abstract string GenerateColumnChangeDataTypeScript(ColumnMetadata column, string newDataType);

        public abstract string GenerateIdentityToPrimaryKeyColumnScript(ColumnMetadata column, int seed, int increment, bool isCreateNewRowIdentityValueEnabled);

        public abstract string GenerateCopyScript(
            ColumnMetadata sourceColumn,
            ColumnMetadata sourceIntegrityColumn,
            TableMetadata destinationTable,
            string destinationColumnName,
            ColumnMetadata destinationIntegrityColumn);

        #endregion

        #region Constraints

        /// <summary>
        /// The alter script is the drop script, then GO, then the create script, then GO. These GO
        /// lines are written literally and ignore SkipScriptGroupSeparator, and the index, trigger,
        /// function, procedure and view overloads below repeat the same shape.
        /// </summary>
        public virtual string GenerateAlterScript(ConstraintMetadata constraint)
        {
            return $@"{GenerateDropScript(constraint)}
GO

{GenerateCreateScript(constraint)}
GO";
        }

        public abstract string GenerateCreateScript(ConstraintMetadata constraint);

        public abstract string GenerateDropScript(ConstraintMetadata constraint);

        public abstract string GenerateRenameScript(ConstraintMetadata constraint, string newConstraintName);

        #endregion

        #region Indexes

        public virtual string GenerateAlterScript(IndexMetadata index)
        {
            return $@"{GenerateDropScript(index)}
GO

{GenerateCreateScript(index)}
GO";
        }

        public abstract string GenerateCreateScript(IndexMetadata index);

        public abstract string GenerateDropScript(IndexMetadata index);

        #endregion

        #region Triggers

        public virtual string GenerateAlterScript(TriggerMetadata trigger)
        {
            return $@"{GenerateDropScript(trigger)}
GO

{GenerateCreateScript(trigger)}
GO";
        }

        public abstract string GenerateCreateScript(TriggerMetadata index);

        public abstract string GenerateDropScript(TriggerMetadata index);

        #endregion

        #region Functions

        public virtual string GenerateAlterScript(FunctionMetadata function)
        {
            return $@"{GenerateDropScript(function)}
GO

{GenerateCreateScript(function)}
GO";
        }

        public abstract string GenerateCreateScript(FunctionMetadata function);

        public abstract string GenerateDropScript(FunctionMetadata function);

        public abstract string SelectQuery(FunctionMetadata function);

        #endregion

        #region Stored Procedures

        public virtual string GenerateAlterScript(StoredProcedureMetadata storedProcedure)
        {
            return $@"{GenerateDropScript(storedProcedure)}
GO

{GenerateCreateScript(storedProcedure)}
GO";
        }

        public abstract string GenerateCreateScript(StoredProcedureMetadata storedProcedure);

        public abstract string GenerateDropScript(StoredProcedureMetadata storedProcedure);

        public abstract string SelectQuery(StoredProcedureMetadata storedProcedure);

        #endregion

        #region Views

        public virtual string GenerateAlterScript(ViewMetadata view)
        {
            return $@"{GenerateDropScript(view)}
GO

{GenerateCreateScript(view)}
GO";
        }

        public abstract string GenerateCreateScript(ViewMetadata view);

        public abstract string GenerateDropScript(ViewMetadata view);

        /// <summary>
        /// Passing true still lets SkipQuotes and SkipSchemaName shape the name; with defaults and
        /// [ ] quotes, view "v" in "dbo" gives "SELECT * FROM [dbo].[v]".
        /// </summary>
        public virtual string SelectQuery(ViewMetadata view)
        {
            return $@"SELECT * FROM {GetTableFullname(view, true)}";
        }

        #endregion

        /// <summary>
        /// The base version returns null for any query; only a derived class produces the insert
        /// statements.
        /// </summary>
        public virtual string GenerateInsertQueriesFromSelectQueryInSourceDatabase(string selectQuery, string skipInsertIfExistsColumns = null)
        {
            return null;
        }

        #endregion
    }
}
