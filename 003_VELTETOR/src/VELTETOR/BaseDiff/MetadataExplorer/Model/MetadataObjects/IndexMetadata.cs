/*
 * Holds one table index and compares two of them for the diff. The constructor's columnName seeds
 * ColumnNames, and AddColumn appends later columns, comma separated. GetColumnsString quotes that
 * list with the quotes of this object's Explorer. Equals reads its options from this object's
 * Explorer, so Explorer must be set before any comparison.
 */
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Utils;

namespace VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects
{
    /// <summary>
    /// A table index. The explorers read one row per index column, so the columns are collected
    /// with AddColumn into the comma separated ColumnNames.
    /// </summary>
    public class IndexMetadata : BaseMetadata
    {
        public string IndexName { get; set; }
        public string ColumnNames { get; set; }
        public bool IsUnique { get; set; }
        public bool IsPrimaryKey { get; set; }
        public string IndexType { get; set; }

        public IndexMetadata() : base()
        {
        }

        public IndexMetadata(IMetadataExplorer explorer, string schemaName, string tableName, string indexName, string columnName, bool isUnique, bool isPrimaryKey, string indexType = null)
            : base(explorer, schemaName, tableName)
        {
            IndexName = indexName;
            ColumnNames = columnName;
            IsUnique = isUnique;
            IsPrimaryKey = isPrimaryKey;
            IndexType = indexType;
        }

        public void AddColumn(string columnName)
        {
            // Example: starting from null, AddColumn("id") gives "id" and then AddColumn("name")
            // gives "id,name". The column order follows the order of the calls, and an empty
            // string counts as no columns yet.
            ColumnNames = string.IsNullOrEmpty(ColumnNames) ? columnName : $"{ColumnNames},{columnName}";
        }

        /// <summary>
        /// The columns quoted for the explorer's engine, for example "a","b".
        /// </summary>
        public string GetColumnsString()
        {
            return ColumnNames.GetColumnsString(Explorer.BeginQuote, Explorer.EndQuote);
        }

        public override bool Equals(object obj)
        {
            if (obj is null || GetType() != obj.GetType())
            {
                return false;
            }

            var compareObj = (IndexMetadata)obj;
            var metadataOptions = Explorer.MetadataOptions;

            // IndexType uses ==, an ordinal and case-sensitive test, so null on one side and a
            // value on the other differ. IndexType is optional in the constructor, so an index
            // read without it matches on this field only another index whose IndexType is also
            // null.
            return EqualsSchemaAndTableName(compareObj)
                && StringComparisonHelper.EqualsString(metadataOptions.IgnoreCaseSensitivity, IndexName, compareObj.IndexName)
                && ColumnNames.IsColumnNamesEqual(compareObj.ColumnNames)
                && IsUnique == compareObj.IsUnique
                && IsPrimaryKey == compareObj.IsPrimaryKey
                && IndexType == compareObj.IndexType;
        }

        public override string ToString()
        {
            return $"{SchemaName}.{TableName}.{IndexName}";
        }
    }
}
