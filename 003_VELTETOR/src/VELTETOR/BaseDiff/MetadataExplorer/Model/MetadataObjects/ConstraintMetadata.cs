/*
 * Models one table constraint and compares two of them for the diff. The constructor's columnName
 * seeds ColumnNames, and AddColumn appends further columns to the comma separated list.
 * GetColumnsString quotes that list with the BeginQuote and EndQuote of this object's Explorer.
 * Equals reads every option flag from this object's Explorer.MetadataOptions, so Explorer must be
 * set before any comparison.
 */
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Utils;

namespace VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects
{
    /// <summary>
    /// A table constraint (primary key, foreign key, unique, check). The columns are collected with
    /// AddColumn; the reference is filled for foreign keys, the condition for checks.
    /// </summary>
    public class ConstraintMetadata : BaseMetadata
    {
        public string ConstraintName { get; set; }
        public string ColumnNames { get; set; }
        public string ConstraintType { get; set; }
        public string CheckCondition { get; set; }
        public string RefTableSchema { get; set; }
        public string RefTable { get; set; }
        public string RefColumn { get; set; }
        public bool IsNotForReplication { get; set; }
        public string CheckStatus { get; set; }

        public ConstraintMetadata() : base()
        {
        }

        /// <summary>
        /// columnName becomes the first entry of ColumnNames. Null or empty may be passed when all
        /// columns will come through AddColumn, because AddColumn treats both as an empty list.
        /// </summary>
        public ConstraintMetadata(IMetadataExplorer explorer, string schemaName, string tableName, string constraintName, string columnName, string constraintType, string checkCondition, string refTableSchema, string refTable, string refColumn, bool isNotForReplication = false, string checkStatus = null)
            : base(explorer, schemaName, tableName)
        {
            ConstraintName = constraintName;
            ColumnNames = columnName;
            ConstraintType = constraintType;
            CheckCondition = checkCondition;
            RefTableSchema = refTableSchema;
            RefTable = refTable;
            RefColumn = refColumn;
            IsNotForReplication = isNotForReplication;
            CheckStatus = checkStatus;
        }

        public void AddColumn(string columnName)
        {
            // Example: with ColumnNames null, AddColumn("a") gives "a", and then AddColumn("b")
            // gives "a,b". An empty string also counts as no columns yet. Nothing checks for
            // duplicates, so adding "a" twice yields "a,a".
            ColumnNames = string.IsNullOrEmpty(ColumnNames) ? columnName : $"{ColumnNames},{columnName}";
        }

        /// <summary>
        /// The columns quoted for the explorer's engine, for example "a","b".
        /// </summary>
        public string GetColumnsString()
        {
            // The quotes come from this object's Explorer, so the result depends on the engine of
            // the side that read the constraint. A null Explorer throws here.
            return ColumnNames.GetColumnsString(Explorer.BeginQuote, Explorer.EndQuote);
        }

        public override bool Equals(object obj)
        {
            // The runtime types must be exactly the same, and null is rejected before any cast.
            if (obj is null || GetType() != obj.GetType())
            {
                return false;
            }

            var compareObj = (ConstraintMetadata)obj;
            var metadataOptions = Explorer.MetadataOptions;

            // ConstraintType is passed true where the names pass IgnoreCaseSensitivity. The
            // referenced schema follows SkipSchemaName like the own schema, and RefTable and
            // RefColumn follow IgnoreCaseSensitivity like the names. IsColumnNamesEqual and
            // IsTextEqual are extension methods, so they are reached even when the left value is
            // null. The two MSSQL flags are filed under Filter in MetadataOptions but are read
            // here as comparison options.
            return EqualsSchemaAndTableName(compareObj)
                && StringComparisonHelper.EqualsString(metadataOptions.IgnoreCaseSensitivity, ConstraintName, compareObj.ConstraintName)
                && StringComparisonHelper.EqualsString(true, ConstraintType, compareObj.ConstraintType)
                && ColumnNames.IsColumnNamesEqual(compareObj.ColumnNames)
                && CheckCondition.IsTextEqual(compareObj.CheckCondition)
                && StringComparisonHelper.EqualsUnlessSkipped(metadataOptions.SkipSchemaName, RefTableSchema, compareObj.RefTableSchema)
                && StringComparisonHelper.EqualsString(metadataOptions.IgnoreCaseSensitivity, RefTable, compareObj.RefTable)
                && StringComparisonHelper.EqualsString(metadataOptions.IgnoreCaseSensitivity, RefColumn, compareObj.RefColumn)
                && StringComparisonHelper.EqualsUnlessSkipped(metadataOptions.SkipTableConstraintsIs_MSSQL_NotForReplication, IsNotForReplication, compareObj.IsNotForReplication)
                && StringComparisonHelper.EqualsUnlessSkipped(metadataOptions.SkipTableConstraints_MSSQL_CheckStatus, CheckStatus, compareObj.CheckStatus);
        }

        public override string ToString()
        {
            return $"{SchemaName}.{TableName}.{ConstraintName}";
        }
    }
}
