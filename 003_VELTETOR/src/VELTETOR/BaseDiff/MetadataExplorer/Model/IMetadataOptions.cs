namespace VELTETOR.BaseDiff.MetadataExplorer.Model
{
    /// <summary>
    /// Options controlling what is read and what the generated scripts contain. Members with only a
    /// getter can be changed only through the implementation, for example by ResetSettingsToDefault
    /// or ApplyDefaultSettingsForCrossDatabaseTypes; the setters are for user choices.
    /// </summary>
    public interface IMetadataOptions
    {
        /// <summary>
        /// Gets or sets a value indicating whether scripts has to have table column changetype Helpers/templates.
        /// </summary>
        bool HelpWithTableColumnChangeType { get; set; }

        /// <summary>
        /// Gets the not supported features by types.
        /// </summary>
        bool SkipSchemaName { get; set; }
        /// <summary>
        /// When set, generated scripts do not check whether an object exists before acting on it.
        /// </summary>
        bool SkipObjectExistenceCheck { get; }
        /// <summary>
        /// When set, the update script is not wrapped in a transaction, so a failure partway leaves
        /// earlier statements applied.
        /// </summary>
        bool SkipTransactionForUpdateScript { get; }
        bool SkipInitialSets { get; }
        /// <summary>
        /// Cross-engine defaults may turn this on, since comment syntax can be a problem in the
        /// other engine.
        /// </summary>
        bool SkipComments { get; }
        /// <summary>
        /// Cross-engine defaults may turn this on, because a separator valid in one engine can
        /// break another.
        /// </summary>
        bool SkipScriptGroupSeparator { get; }
        /// <summary>
        /// When set, object names are written without BeginQuote and EndQuote, so case-sensitive
        /// names lose their quoting.
        /// </summary>
        bool SkipQuotes { get; }
        bool IgnoreCaseSensitivity { get; }
        /// <summary>
        /// When set, migration scripts are written to separate files instead of one script.
        /// </summary>
        bool SaveMigrationScriptsSeparatelyInSeparatelyFiles { get; }

        /// <summary>
        /// Gets the options, which could be changed by user, or autochanged.
        /// </summary>
        bool SkipTables { get; }

        #region Ignores

        /// <summary>
        /// Gets a value indicating whether build definition script will be created for user.
        /// </summary>
        bool CreateScriptWithColumnDefinitionScriptsSeparately { get; }

        /// <summary>
        /// Gets or sets a value indicating whether ignore table columns default.
        /// </summary>
        bool IgnoreTableColumnsDefault { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether ignore table columns collation.
        /// </summary>
        bool IgnoreTableColumnsCollation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether ignore table column identity seed/increment.
        /// </summary>
        bool IgnoreTableColumn_MSSQL_IdentityDefinition { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether it is ignored table columns ordinal position.
        /// </summary>
        bool IgnoreTableColumnOrdinalPosition { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether skip table objects.
        /// </summary>
        bool SkipTableIndexes { get; set; }
        /// <summary>
        /// Constraint options; the two MSSQL-specific flags matter only for MSSQL databases.
        /// </summary>
        bool SkipTableConstraints { get; set; }
        bool SkipTableConstraintsIs_MSSQL_NotForReplication { get; set; }
        bool SkipTableConstraints_MSSQL_CheckStatus { get; set; }
        /// <summary>
        /// Skipping triggers also removes their drop, create and alter parts from the output.
        /// </summary>
        bool SkipTableTriggers { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether skip other objects.
        /// </summary>
        bool SkipFunctions { get; set; }
        /// <summary>
        /// Procedures and views are skipped independently of functions.
        /// </summary>
        bool SkipStoredProcedures { get; set; }
        bool SkipViews { get; set; }

        #endregion

        /// <summary>
        /// Ignores batch separators "GO" in MSSQL. Example: GO
        /// </summary>
        bool Skip_MSSQL_GoBatchSeparator { get; }

        /// <summary>
        /// Ignores Schema "guest" for MSSQL. Example: [guest].[tablename]
        /// </summary>
        bool IgnoreSchema_MSSQL_Guest { get; }

        /// <summary>
        /// Ignores Schema "sys" for MSSQL. Example: [sys].[tablename]
        /// </summary>
        bool IgnoreSchema_MSSQL_Systems { get; }

        /// <summary>
        /// Allows the exec sql generation for MSSQL. Example: EXECUTE('SELECT * FROM MyTable')
        /// </summary>
        bool Allow_MSSQL_Exec_Sql_Generation { get; }

        /// <summary>
        /// Ignores the extension "postgis" for Postgres. Example: "public"."postgis"
        /// </summary>
        bool IgnoreExtension_Postgres_Postgis { get; }

        /// <summary>
        /// Ignores the extension "unaccent" for Postgres. Example: "public"."unaccent"
        /// </summary>
        bool IgnoreExtension_Postgres_Unaccent { get; }

        /// <summary>
        /// Ignores the extension "timescaledb" for Postgres. Example: "public"."timescaledb"
        /// </summary>
        bool IgnoreExtension_Postgres_TimescaleDb { get; }

        /// <summary>
        /// Ignores the schema "spatial_ref_sys" for Postgres. Example: "spatial_ref_sys"."spatial_ref_sys"
        /// </summary>
        bool IgnoreSchema_Postgres_Spatial { get; }

        /// <summary>
        /// Ignores the schema "pg_catalog" for Postgres. Exampel: "pg_catalog"."pg_trigger"
        /// </summary>
        bool IgnoreSchema_Postgres_PgCatalog { get; }

        /// <summary>
        /// Ignores the schema "pgToast" for Postgres. Example: "pgToast"."pgToast"
        /// </summary>
        bool IgnoreSchema_Postgres_PgToast { get; }

        /// <summary>
        /// Ignores the schema "information_schema" for Postgres. Example: "information_schema"."usage_privileges"
        /// </summary>
        bool IgnoreSchema_Postgres_InformationSchema { get; }

        /// <summary>
        /// Ignores the schema "sys" for Oracle. Example: "sys"."dba_mviews"
        /// </summary>
        bool IgnoreSchema_Oracle_Systems { get; }

        /// <summary>
        /// Ignores the schema "sys" for MySQL. Exampel: "information_schema"
        /// </summary>
        bool IgnoreSchema_MySql_Systems { get; }

        /// <summary>
        /// Reset all settings to default.
        /// </summary>
        void ResetSettingsToDefault();

        /// <summary>
        /// Applies the default settings for cross database types.
        /// For example: Skip update script separators, and skip skipComments, because in other type, it could be problem.
        /// </summary>
        void ApplyDefaultSettingsForCrossDatabaseTypes();
    }
}
