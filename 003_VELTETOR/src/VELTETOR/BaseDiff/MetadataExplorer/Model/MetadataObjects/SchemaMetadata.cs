using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;

namespace VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects
{
    /// <summary>
    /// One schema with its tables, functions, stored procedures and views. A skipped kind becomes
    /// an empty list, as in TableMetadata.
    /// </summary>
    public class SchemaMetadata : BaseRootMetadata
    {
        public IReadOnlyList<TableMetadata> Tables { get; set; } = [];
        public IReadOnlyList<FunctionMetadata> Functions { get; set; } = [];
        public IReadOnlyList<StoredProcedureMetadata> StoredProcedures { get; set; } = [];
        public IReadOnlyList<ViewMetadata> Views { get; set; } = [];

        public SchemaMetadata() : base()
        {
        }

        /// <summary>
        /// Reads the schema's objects through the explorer.
        /// </summary>
        public SchemaMetadata(IMetadataExplorer explorer, string schemaName) : base(explorer, schemaName)
        {
            var metadataOptions = explorer.MetadataOptions;

            Tables = (!metadataOptions.SkipTables) ? explorer.GetTables(schemaName) : [];
            Functions = (!metadataOptions.SkipFunctions) ? explorer.GetFunctions(schemaName) : [];
            StoredProcedures = (!metadataOptions.SkipStoredProcedures) ? explorer.GetStoredProcedures(schemaName) : [];
            Views = (!metadataOptions.SkipViews) ? explorer.GetViews(schemaName) : [];
        }

        /// <summary>
        /// Builds the schema from an already loaded structure.
        /// </summary>
        public SchemaMetadata(IMetadataExplorer explorer, string schemaName, IEnumerable<IMetadata> databaseStructure) : base(explorer, schemaName)
        {
            var schemaObjects = databaseStructure.Where(metadataObject => metadataObject.SchemaName == schemaName).ToList();

            Tables = schemaObjects.OfType<TableMetadata>().ToList().AsReadOnly();
            Functions = schemaObjects.OfType<FunctionMetadata>().ToList().AsReadOnly();
            StoredProcedures = schemaObjects.OfType<StoredProcedureMetadata>().ToList().AsReadOnly();
            Views = schemaObjects.OfType<ViewMetadata>().ToList().AsReadOnly();
        }

        /// <summary>
        /// Every object of the schema, each table followed by its columns, indexes, constraints
        /// and triggers.
        /// </summary>
        public IEnumerable<IMetadata> GetMetadataObjects()
        {
            foreach (var table in Tables)
            {
                yield return table;

                foreach (var column in table.Columns) yield return column;
                foreach (var index in table.Indexes) yield return index;
                foreach (var constraint in table.Constraints) yield return constraint;
                foreach (var trigger in table.Triggers) yield return trigger;
            }

            foreach (var function in Functions) yield return function;
            foreach (var storedProcedure in StoredProcedures) yield return storedProcedure;
            foreach (var view in Views) yield return view;
        }

        public override void SetExplorer(IMetadataExplorer explorer)
        {
            base.SetExplorer(explorer);

            // A table passes the explorer on to its columns, indexes, constraints and triggers.
            foreach (var metadataObject in Tables.Concat<BaseRootMetadata>(Functions).Concat(StoredProcedures).Concat(Views))
            {
                metadataObject.SetExplorer(explorer);
            }
        }

        public override string ToString()
        {
            return SchemaName;
        }
    }
}
