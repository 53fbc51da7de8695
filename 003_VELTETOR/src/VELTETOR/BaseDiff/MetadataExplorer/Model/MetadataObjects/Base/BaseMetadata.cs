using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Utils;

namespace VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base
{
    /// <summary>
    /// Base of the objects that belong to a table, or are named like one (functions, procedures,
    /// views and migrations keep their own name in TableName).
    /// </summary>
    public abstract class BaseMetadata : BaseRootMetadata, IMetadata
    {
        public string TableName { get; set; }

        protected BaseMetadata() : base()
        {
        }

        protected BaseMetadata(IMetadataExplorer explorer, string schemaName, string tableName) : base(explorer, schemaName)
        {
            TableName = tableName;
        }

        /// <summary>
        /// Schema and name compared under the options of this object's explorer.
        /// </summary>
        protected bool EqualsSchemaAndTableName(BaseMetadata other)
        {
            var metadataOptions = Explorer.MetadataOptions;

            return StringComparisonHelper.EqualsUnlessSkipped(metadataOptions.SkipSchemaName, SchemaName, other.SchemaName)
                && StringComparisonHelper.EqualsString(metadataOptions.IgnoreCaseSensitivity, TableName, other.TableName);
        }

        public override string ToString()
        {
            return $"{SchemaName}.{TableName}";
        }
    }
}
