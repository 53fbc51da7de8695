using System.Collections.Generic;
using System.Data;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;

namespace VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base
{
    public delegate void MetadataExplorerUpdateScriptPartCreatedHandler(object sender, UpdateScriptType updateScriptType, IMetadata metadataObject, string updateScript);

    /// <summary>
    /// Interface for metadata explorers.
    /// </summary>
    public interface IMetadataExplorer
    {
        /// <summary>
        /// Occurs when UpdateScript part has been created.
        /// </summary>
        event MetadataExplorerUpdateScriptPartCreatedHandler UpdateScriptPartCreated;

        /// <summary>
        /// Gets a value indicating whether this instance is destination.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is destination; otherwise, <c>false</c>.
        /// </value>
        bool IsDestination { get; }

        /// <summary>
        /// Gets the oposite metadataexplorer.
        /// </summary>
        /// <value>
        /// The oposite metadataexplorer.
        /// </value>
        IMetadataExplorer OpositeMetadataExplorer { get; }

        /// <summary>
        /// Gets the begin quote string for an object name.
        /// For example: For MSSQL: [, For MySQL: `, For PostgreSQL: "
        /// </summary>
        /// <value>
        /// The begin quote map character.
        /// </value>
        string BeginQuote { get; }

        /// <summary>
        /// Gets the end quote string for an object name.
        /// For example: For MSSQL: ], For MySQL: `, For PostgreSQL: "
        /// </summary>
        /// <value>
        /// The end quote map character.
        /// </value>
        string EndQuote { get; }

        /// <summary>
        /// Gets the metadata options.
        /// </summary>
        /// <value>
        /// The metadata options.
        /// </value>
        IMetadataOptions MetadataOptions { get; }

        /// <summary>
        /// Gets the database connection string.
        /// </summary>
        /// <value>
        /// The database connection string.
        /// </value>
        string ConnectionString { get; }

        /// <summary>
        /// Gets the name of the database.
        /// </summary>
        /// <value>
        /// The name of the database.
        /// </value>
        string DatabaseName { get; }

        /// <summary>
        /// Gets the type of the database.
        /// </summary>
        /// <value>
        /// The type of the database.
        /// </value>
        DatabaseType DatabaseType { get; }

        /// <summary>
        /// Sets the info.
        /// </summary>
        /// <param name="isDestination">if set to <c>true</c> [is destination].</param>
        /// <param name="opositeMetadataExplorer">The oposite metadataexplorer.</param>
        void SetInfo(bool isDestination, IMetadataExplorer opositeMetadataExplorer);

        /// <summary>
        /// Gets the database names.
        /// </summary>
        /// <returns></returns>
        IEnumerable<string> GetDatabaseNames();

        /// <summary>
        /// Gets the table fullname.
        /// Note: name has to be readed from database, because database can be Case-sensitive.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        string GetTableFullname(IMetadata obj, bool useQuotes = true);

        /// <summary>
        /// Gets/Generates the comment script
        /// For example: For MSSQL: " -- {comment}\n" , For MySQL: " -- {comment}\n"  , For PostgreSQL: " -- {comment}\n"
        /// </summary>
        /// <param name="comment">The comment.</param>
        /// <returns></returns>
        string GetCommentScript(string comment);

        /// <summary>
        /// Gets/Generates the comment script
        /// </summary>
        /// <param name="updateScriptType">Type of the update script.</param>
        /// <param name="objectFullName">Full name of the object.</param>
        /// <returns></returns>
        string GetCommentScript(UpdateScriptType updateScriptType, string objectFullName);

        /// <summary>
        /// Reloads the cache
        /// </summary>
        void ReloadCache(IEnumerable<IMetadata> databaseStructure);

        /// <summary>
        /// Gets the database structure.
        /// </summary>
        /// <returns></returns>
        IEnumerable<SchemaMetadata> GetDatabaseStructure();

        /// <summary>
        /// Executes the query.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns></returns>
        DataTable ExecuteQuery(string query);

        /// <summary>
        /// Finalizes the SQL query.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns></returns>
        string FinalizeSqlQuery(string query);

        /// <summary>
        /// Gets the schemas.
        /// </summary>
        /// <returns></returns>
        IReadOnlyList<SchemaMetadata> GetSchemas();

        /// <summary>
        /// Gets the tables by schema name.
        /// </summary>
        /// <param name="schemaName">The name of the schema.</param>
        /// <returns></returns>
        IReadOnlyList<TableMetadata> GetTables(string schemaName);

        /// <summary>
        /// Gets the columns by schema name and table name.
        /// </summary>
        /// <param name="schemaName">The name of the schema.</param>
        /// <param name="tableName">The name of the table.</param>
        /// <returns></returns>
        IReadOnlyList<ColumnMetadata> GetColumns(string schemaName, string tableName);

        /// <summary>
        /// Gets the indexes by schema name and table name.
        /// </summary>
        /// <param name="schemaName">The name of the schema.</param>
        /// <param name="tableName">The name of the table.</param>
        /// <returns></returns>
        IReadOnlyList<IndexMetadata> GetIndexes(string schemaName, string tableName);

        /// <summary>
        /// Gets the constraints by schema name and table name.
        /// </summary>
        /// <param name="schemaName">The name of the schema.</param>
        /// <param name="tableName">The name of the table.</param>
        /// <returns></returns>
        IReadOnlyList<ConstraintMetadata> GetConstraints(string schemaName, string tableName);

        /// <summary>
        /// Gets the triggers by schema name and table name.
        /// </summary>
        /// <param name="schemaName">The name of the schema.</param>
        /// <param name="tableName">The name of the table.</param>
        /// <returns></returns>
        IReadOnlyList<TriggerMetadata> GetTriggers(string schemaName, string tableName);

        /// <summary>
        /// Gets the functions by schema name.
        /// </summary>
        /// <param name="schemaName">The name of the schema.</param>
        /// <returns></returns>
        IReadOnlyList<FunctionMetadata> GetFunctions(string schemaName);

        /// <summary>
        /// Gets the stored procedures by schema name.
        /// </summary>
        /// <param name="schemaName">The name of the schema.</param>
        /// <returns></returns>
        IReadOnlyList<StoredProcedureMetadata> GetStoredProcedures(string schemaName);

        /// <summary>
        /// Gets the views by schema name.
        /// </summary>
        /// <param name="schemaName">The name of the schema.</param>
        /// <returns></returns>
        IReadOnlyList<ViewMetadata> GetViews(string schemaName);

        /// <summary>
        /// Gets the begin part of update script.
        /// </summary>
        /// <returns></returns>
        string GetBeginPartOfUpdateScript();

        /// <summary>
        /// Gets the part after each query of update script.
        /// </summary>
        /// <returns></returns>
        string GetPartAfterEachQueryOfUpdateScript();

        /// <summary>
        /// Gets the end part of update script.
        /// </summary>
        /// <returns></returns>
        string GetEndPartOfUpdateScript();

        /// <summary>
        /// Gets the script group separator.
        /// </summary>
        /// <returns></returns>
        string GetScriptGroupSeparator();

        /// <summary>
        /// Generates the create script.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <returns></returns>
        string GenerateCreateScript(TableMetadata table);

        /// <summary>
        /// Generates the drop script.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <returns></returns>
        string GenerateDropScript(TableMetadata table);

        /// <summary>
        /// Generates the rename script.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="newTableName">New name of the table.</param>
        /// <returns></returns>
        string GenerateRenameScript(TableMetadata table, string newTableName);

        /// <summary>
        /// Selects the query.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="maxTopRowCount">The maximum count of objects to return.</param>
        /// <returns></returns>
        string SelectQuery(TableMetadata table, int maxTopRowCount = 1000);

        /// <summary>
        /// Generates the create script.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns></returns>
        string GenerateCreateScript(ColumnMetadata column);

        /// <summary>
        /// Generates the alter script.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns></returns>
        string GenerateAlterScript(ColumnMetadata column);

        /// <summary>
        /// Generates the drop script.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns></returns>
        string GenerateDropScript(ColumnMetadata column);

        /// <summary>
        /// Generates the rename script.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="newColumnName">New name of the column.</param>
        /// <returns></returns>
        string GenerateRenameScript(ColumnMetadata column, string newColumnName);

        /// <summary>
        /// Generates the column change data type script.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="newDataType">New type of the data.</param>
        /// <returns></returns>
        string GenerateColumnChangeDataTypeScript(ColumnMetadata column, string newDataType);

        /// <summary>
        /// Generates the identity to primary key column script.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="seed">The seed.</param>
        /// <param name="increment">The increment.</param>
        /// <param name="isCreateNewRowIdentityValueEnabled">if set to <c>true</c> [is create new row identity value enabled].</param>
        /// <returns></returns>
        string GenerateIdentityToPrimaryKeyColumnScript(ColumnMetadata column, int seed, int increment, bool isCreateNewRowIdentityValueEnabled);

        /// <summary>
        /// Generates the update of query.
        /// </summary>
        /// <param name="sourceColumn">The source column.</param>
        /// <param name="sourceIntegrityColumn">The source integrity column.</param>
        /// <param name="destinationTable">The destination table.</param>
        /// <param name="destinationColumnName">Name of the destination column.</param>
        /// <param name="destinationIntegrityColumn">The destination integrity column.</param>
        /// <returns></returns>
        string GenerateCopyScript(ColumnMetadata sourceColumn, ColumnMetadata sourceIntegrityColumn, TableMetadata destinationTable, string destinationColumnName, ColumnMetadata destinationIntegrityColumn);

        /// <summary>
        /// Generates the create script.
        /// </summary>
        /// <param name="constraint">The constraint.</param>
        /// <returns></returns>
        string GenerateCreateScript(ConstraintMetadata constraint);

        /// <summary>
        /// Generates the alter script.
        /// Note: it is used DropScript + CreateScript.
        /// </summary>
        /// <param name="constraint">The constraint.</param>
        /// <returns></returns>
        string GenerateAlterScript(ConstraintMetadata constraint);

        /// <summary>
        /// Generates the drop script.
        /// </summary>
        /// <param name="constraint">The constraint.</param>
        /// <returns></returns>
        string GenerateDropScript(ConstraintMetadata constraint);

        /// <summary>
        /// Generates the rename script.
        /// </summary>
        /// <param name="constraint">The constraint.</param>
        /// <param name="newConstraintName">New name of the constraint.</param>
        /// <returns></returns>
        string GenerateRenameScript(ConstraintMetadata constraint, string newConstraintName);

        /// <summary>
        /// Generates the create script.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        string GenerateCreateScript(IndexMetadata index);

        /// <summary>
        /// Generates the alter script.
        /// Note: it is used DropScript + CreateScript.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        string GenerateAlterScript(IndexMetadata index);

        /// <summary>
        /// Generates the drop script.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        string GenerateDropScript(IndexMetadata index);

        /// <summary>
        /// Generates the create script.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        string GenerateCreateScript(TriggerMetadata index);

        /// <summary>
        /// Generates the alter script.
        /// Note: it is used DropScript + CreateScript.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        string GenerateAlterScript(TriggerMetadata index);

        /// <summary>
        /// Generates the drop script.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        string GenerateDropScript(TriggerMetadata index);

        /// <summary>
        /// Generates the create script.
        /// </summary>
        /// <param name="function">The function.</param>
        /// <returns></returns>
        string GenerateCreateScript(FunctionMetadata function);

        /// <summary>
        /// Generates the alter script.
        /// Note: it is used DropScript + CreateScript.
        /// </summary>
        /// <param name="function">The function.</param>
        /// <returns></returns>
        string GenerateAlterScript(FunctionMetadata function);

        /// <summary>
        /// Generates the drop script.
        /// </summary>
        /// <param name="function">The function.</param>
        /// <returns></returns>
        string GenerateDropScript(FunctionMetadata function);

        /// <summary>
        /// Selects the query.
        /// </summary>
        /// <param name="function">The function.</param>
        /// <returns></returns>
        string SelectQuery(FunctionMetadata function);

        /// <summary>
        /// Generates the create script.
        /// </summary>
        /// <param name="storedProcedure">The stored procedure.</param>
        /// <returns></returns>
        string GenerateCreateScript(StoredProcedureMetadata storedProcedure);

        /// <summary>
        /// Generates the alter script.
        /// Note: it is used DropScript + CreateScript.
        /// </summary>
        /// <param name="storedProcedure">The stored procedure.</param>
        /// <returns></returns>
        string GenerateAlterScript(StoredProcedureMetadata storedProcedure);

        /// <summary>
        /// Generates the drop script.
        /// </summary>
        /// <param name="storedProcedure">The stored procedure.</param>
        /// <returns></returns>
        string GenerateDropScript(StoredProcedureMetadata storedProcedure);

        /// <summary>
        /// Selects the query.
        /// </summary>
        /// <param name="storedProcedure">The stored procedure.</param>
        /// <returns></returns>
        string SelectQuery(StoredProcedureMetadata storedProcedure);

        /// <summary>
        /// Generates the create script.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <returns></returns>
        string GenerateCreateScript(ViewMetadata view);

        /// <summary>
        /// Generates the alter script.
        /// Note: it is used DropScript + CreateScript.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <returns></returns>
        string GenerateAlterScript(ViewMetadata view);

        /// <summary>
        /// Generates the drop script.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <returns></returns>
        string GenerateDropScript(ViewMetadata view);

        /// <summary>
        /// Selects the query.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <returns></returns>
        string SelectQuery(ViewMetadata view);

        /// <summary>
        /// Generates the insert queries from select query.
        /// </summary>
        /// <param name="selectQuery">The select query.</param>
        /// <param name="skipInsertIfExistsColumns">The skip insert if exists columns.</param>
        /// <returns></returns>
        string GenerateInsertQueriesFromSelectQueryInSourceDatabase(string selectQuery, string skipInsertIfExistsColumns = null);
    }
}
