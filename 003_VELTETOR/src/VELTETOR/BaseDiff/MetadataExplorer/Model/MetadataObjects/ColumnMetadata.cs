/*
 * Holds one table column as read from a database and decides whether two columns match for the
 * diff. Equals first requires the same runtime type, then compares schema and table through
 * BaseMetadata, then every field this class adds. Each option flag comes from this object's
 * Explorer.MetadataOptions, so the left-hand object's options decide. Explorer must also be set,
 * by SetExplorer after deserialization, or Equals throws a NullReferenceException. Guid,
 * DatabaseName and QueryType take no part, so the same column in two differently named databases
 * can match.
 */
using System.Text.Json.Serialization;
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Utils;

namespace VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects
{
    /// <summary>
    /// A table column. IdentityDefinition is filled only by engines that keep identity apart from
    /// the default (MSSQL).
    /// </summary>
    public class ColumnMetadata : BaseMetadata
    {
        public string ColumnName { get; set; }
        public string DataType { get; set; }
        public bool IsNullable { get; set; }
        public string ColumnDefault { get; set; }
        public string Collation { get; set; }
        public int OrdinalPosition { get; set; }
        public bool IsPrimaryKey { get; set; }
        public bool IsForeignKey { get; set; }
        public string IdentityDefinition { get; set; }

        /// <summary>
        /// The data type reduced to its family, used when a value is converted between types.
        /// </summary>
        [JsonIgnore]
        public DataTypeMap DataTypeMap => TypeMapper.Map(DataType);

        public ColumnMetadata() : base()
        {
        }

        /// <summary>
        /// Schema and table go to the base constructor, which copies explorer.DatabaseName and
        /// throws ArgumentNullException on a null explorer. The remaining arguments follow the
        /// declaration order of the properties, and identityDefinition is null when a caller omits
        /// it.
        /// </summary>
        public ColumnMetadata(IMetadataExplorer explorer, string schemaName, string tableName, string columnName, string dataType, bool isNullable, string columnDefault, string collation, int ordinalPosition, bool isPrimaryKey, bool isForeignKey, string identityDefinition = null)
            : base(explorer, schemaName, tableName)
        {
            ColumnName = columnName;
            DataType = dataType;
            IsNullable = isNullable;
            ColumnDefault = columnDefault;
            Collation = collation;
            OrdinalPosition = ordinalPosition;
            IsPrimaryKey = isPrimaryKey;
            IsForeignKey = isForeignKey;
            IdentityDefinition = identityDefinition;
        }

        public override bool Equals(object obj)
        {
            // The runtime types must be exactly the same, so an instance of a class derived from
            // ColumnMetadata never equals a plain ColumnMetadata.
            if (obj is null || GetType() != obj.GetType())
            {
                return false;
            }

            var compareObj = (ColumnMetadata)obj;
            var metadataOptions = Explorer.MetadataOptions;

            // DataType is passed true where the names pass IgnoreCaseSensitivity, so its case
            // handling does not follow that option. OrdinalPosition goes to EqualsUnlessSkipped
            // with IgnoreTableColumnOrdinalPosition, which MetadataOptions sets to true by
            // default. The && chain stops at the first field that differs.
            return EqualsSchemaAndTableName(compareObj)
                && StringComparisonHelper.EqualsString(metadataOptions.IgnoreCaseSensitivity, ColumnName, compareObj.ColumnName)
                && StringComparisonHelper.EqualsString(true, DataType, compareObj.DataType)
                && IsNullable == compareObj.IsNullable
                && IsPrimaryKey == compareObj.IsPrimaryKey
                && IsForeignKey == compareObj.IsForeignKey
                && StringComparisonHelper.EqualsUnlessSkipped(metadataOptions.IgnoreTableColumnsDefault, ColumnDefault, compareObj.ColumnDefault)
                && StringComparisonHelper.EqualsUnlessSkipped(metadataOptions.IgnoreTableColumnsCollation, Collation, compareObj.Collation)
                && StringComparisonHelper.EqualsUnlessSkipped(metadataOptions.IgnoreTableColumn_MSSQL_IdentityDefinition, IdentityDefinition, compareObj.IdentityDefinition)
                && StringComparisonHelper.EqualsUnlessSkipped(metadataOptions.IgnoreTableColumnOrdinalPosition, OrdinalPosition, compareObj.OrdinalPosition);
        }

        public override string ToString()
        {
            return $"{SchemaName}.{TableName}.{ColumnName}";
        }
    }
}
