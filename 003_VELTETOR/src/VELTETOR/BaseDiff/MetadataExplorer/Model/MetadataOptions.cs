/*
 * Holds the switches that steer reading, comparing and script generation, grouped by Category into
 * Generation, Compare and Filter. The constructor calls ResetSettingsToDefault, so every new
 * instance starts from the same defaults, and ApplyDefaultSettingsForCrossDatabaseTypes adds two
 * changes on top of them. The Compare options are read by the Equals methods of the metadata
 * objects through their explorer. SkipTables, SkipFunctions, SkipStoredProcedures and SkipViews
 * make SchemaMetadata store empty lists instead of querying.
 */
using System.ComponentModel;

namespace VELTETOR.BaseDiff.MetadataExplorer.Model
{
    /// <summary>
    /// Options controlling what is read and what the generated scripts contain. Every option is a
    /// public bool, so the desktop program builds its check boxes from them by reflection. The
    /// defaults leave out the engines' system schemas and extensions.
    /// </summary>
    public class MetadataOptions : IMetadataOptions
    {
        [Category("Generation")]
        public bool HelpWithTableColumnChangeType { get; set; }

        /// <summary>
        /// Read both for a table's own schema and for a foreign key's RefTableSchema during Equals.
        /// </summary>
        [Category("Compare")]
        public bool SkipSchemaName { get; set; }

        [Category("Generation")]
        public bool SkipObjectExistenceCheck { get; set; }

        [Category("Generation")]
        public bool SkipTransactionForUpdateScript { get; set; }

        [Category("Generation")]
        public bool SkipInitialSets { get; set; }

        [Category("Generation")]
        public bool SkipComments { get; set; }

        [Category("Generation")]
        public bool SkipScriptGroupSeparator { get; set; }

        [Category("Generation")]
        public bool SkipQuotes { get; set; }

        /// <summary>
        /// Passed to the name comparisons of tables, columns, indexes, constraints, referenced
        /// tables and columns, and triggers. Data types, constraint types and trigger timing are
        /// passed true instead.
        /// </summary>
        [Category("Compare")]
        public bool IgnoreCaseSensitivity { get; set; }

        [Category("Generation")]
        public bool SaveMigrationScriptsSeparatelyInSeparatelyFiles { get; set; }

        /// <summary>
        /// When true, the reading constructor of SchemaMetadata sets Tables to an empty list
        /// without calling the explorer. The tables' columns, indexes, constraints and triggers
        /// therefore also drop out of GetMetadataObjects.
        /// </summary>
        [Category("Filter")]
        public bool SkipTables { get; set; }

        [Category("Generation")]
        public bool CreateScriptWithColumnDefinitionScriptsSeparately { get; set; }

        [Category("Compare")]
        public bool IgnoreTableColumnsDefault { get; set; }

        [Category("Compare")]
        public bool IgnoreTableColumnsCollation { get; set; }

        [Category("Compare")]
        public bool IgnoreTableColumn_MSSQL_IdentityDefinition { get; set; }

        /// <summary>
        /// The only Compare option whose default is true. ColumnMetadata.Equals hands it to
        /// EqualsUnlessSkipped together with OrdinalPosition.
        /// </summary>
        [Category("Compare")]
        public bool IgnoreTableColumnOrdinalPosition { get; set; }

        [Category("Filter")]
        public bool SkipTableIndexes { get; set; }

        [Category("Filter")]
        public bool SkipTableConstraints { get; set; }

        /// <summary>
        /// Listed under Filter, yet ConstraintMetadata.Equals reads this option and the next one
        /// when comparing constraints.
        /// </summary>
        [Category("Filter")]
        public bool SkipTableConstraintsIs_MSSQL_NotForReplication { get; set; }

        [Category("Filter")]
        public bool SkipTableConstraints_MSSQL_CheckStatus { get; set; }

        [Category("Filter")]
        public bool SkipTableTriggers { get; set; }

        [Category("Filter")]
        public bool SkipFunctions { get; set; }

        [Category("Filter")]
        public bool SkipStoredProcedures { get; set; }

        [Category("Filter")]
        public bool SkipViews { get; set; }

        [Category("Generation")]
        public bool Skip_MSSQL_GoBatchSeparator { get; set; }

        [Category("Filter")]
        public bool IgnoreSchema_MSSQL_Guest { get; set; }

        [Category("Filter")]
        public bool IgnoreSchema_MSSQL_Systems { get; set; }

        [Category("Generation")]
        public bool Allow_MSSQL_Exec_Sql_Generation { get; set; }

        [Category("Filter")]
        public bool IgnoreExtension_Postgres_Postgis { get; set; }

        [Category("Filter")]
        public bool IgnoreExtension_Postgres_Unaccent { get; set; }

        [Category("Filter")]
        public bool IgnoreExtension_Postgres_TimescaleDb { get; set; }

        [Category("Filter")]
        public bool IgnoreSchema_Postgres_Spatial { get; set; }

        [Category("Filter")]
        public bool IgnoreSchema_Postgres_PgCatalog { get; set; }

        [Category("Filter")]
        public bool IgnoreSchema_Postgres_PgToast { get; set; }

        [Category("Filter")]
        public bool IgnoreSchema_Postgres_InformationSchema { get; set; }

        [Category("Filter")]
        public bool IgnoreSchema_Oracle_Systems { get; set; }

        [Category("Filter")]
        public bool IgnoreSchema_MySql_Systems { get; set; }

        public MetadataOptions()
        {
            // Without this call every option would be false, including the schema and extension
            // filters that ResetSettingsToDefault turns on.
            ResetSettingsToDefault();
        }

        /// <summary>
        /// Assigns every property, so it also undoes an earlier call to
        /// ApplyDefaultSettingsForCrossDatabaseTypes. That method therefore has to run after this
        /// one, not before.
        /// </summary>
        public void ResetSettingsToDefault()
        {
            HelpWithTableColumnChangeType = false;
            SkipSchemaName = false;
            SkipObjectExistenceCheck = false;
            SkipTransactionForUpdateScript = false;
            SkipInitialSets = false;
            SkipComments = false;
            SkipScriptGroupSeparator = false;
            SkipQuotes = false;
            IgnoreCaseSensitivity = false;
            SaveMigrationScriptsSeparatelyInSeparatelyFiles = false;
            SkipTables = false;
            CreateScriptWithColumnDefinitionScriptsSeparately = false;
            IgnoreTableColumnsDefault = false;
            IgnoreTableColumnsCollation = false;
            IgnoreTableColumn_MSSQL_IdentityDefinition = false;
            IgnoreTableColumnOrdinalPosition = true;
            SkipTableIndexes = false;
            SkipTableConstraints = false;
            SkipTableConstraintsIs_MSSQL_NotForReplication = false;
            SkipTableConstraints_MSSQL_CheckStatus = false;
            SkipTableTriggers = false;
            SkipFunctions = false;
            SkipStoredProcedures = false;
            SkipViews = false;
            Skip_MSSQL_GoBatchSeparator = false;
            // From here on, the engines' system schemas and extensions are filtered by default,
            // except Allow_MSSQL_Exec_Sql_Generation, which stays false.
            IgnoreSchema_MSSQL_Guest = true;
            IgnoreSchema_MSSQL_Systems = true;
            Allow_MSSQL_Exec_Sql_Generation = false;
            IgnoreExtension_Postgres_Postgis = true;
            IgnoreExtension_Postgres_Unaccent = true;
            IgnoreExtension_Postgres_TimescaleDb = true;
            IgnoreSchema_Postgres_Spatial = true;
            IgnoreSchema_Postgres_PgCatalog = true;
            IgnoreSchema_Postgres_PgToast = true;
            IgnoreSchema_Postgres_InformationSchema = true;
            IgnoreSchema_Oracle_Systems = true;
            IgnoreSchema_MySql_Systems = true;
        }

        /// <summary>
        /// Separators and comments of one engine can break another, so both are left out.
        /// </summary>
        public void ApplyDefaultSettingsForCrossDatabaseTypes()
        {
            // Only these two options change and nothing else is reset, so the result depends on
            // the state before the call.
            SkipScriptGroupSeparator = true;
            SkipComments = true;
        }
    }
}
