/*
 * Holds one trigger with its events, timing, enabled state and body, and compares two of them for
 * the diff. Equals requires the same runtime type and a set Explorer. That Explorer's options
 * decide how the schema, table and trigger names are compared.
 */
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Utils;

namespace VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects
{
    /// <summary>
    /// A table trigger. FunctionName and FunctionDefinition are filled by engines whose triggers
    /// call a separate function (PostgreSQL).
    /// </summary>
    public class TriggerMetadata : BaseMetadata
    {
        public string TriggerName { get; set; }
        public bool IsUpdate { get; set; }
        public bool IsDelete { get; set; }
        public bool IsInsert { get; set; }
        public bool IsTruncate { get; set; }
        public string Timing { get; set; }
        public bool IsEnabled { get; set; }
        public string Definition { get; set; }
        public string FunctionName { get; set; }
        public string FunctionDefinition { get; set; }

        public TriggerMetadata() : base()
        {
        }

        /// <summary>
        /// isTruncate comes after definition rather than beside the other event flags, and it
        /// defaults to false. The optional function fields default to null. Callers that pass
        /// arguments by position must keep this order.
        /// </summary>
        public TriggerMetadata(IMetadataExplorer explorer, string schemaName, string tableName, string triggerName, bool isUpdate, bool isDelete, bool isInsert, string timing, bool isEnabled, string definition, bool isTruncate = false, string functionName = null, string functionDefinition = null)
            : base(explorer, schemaName, tableName)
        {
            TriggerName = triggerName;
            IsUpdate = isUpdate;
            IsDelete = isDelete;
            IsInsert = isInsert;
            Timing = timing;
            IsEnabled = isEnabled;
            Definition = definition;
            IsTruncate = isTruncate;
            FunctionName = functionName;
            FunctionDefinition = functionDefinition;
        }

        public override bool Equals(object obj)
        {
            if (obj is null || GetType() != obj.GetType())
            {
                return false;
            }

            var compareObj = (TriggerMetadata)obj;
            var metadataOptions = Explorer.MetadataOptions;

            // Every event flag and IsEnabled must match, so disabling a trigger on one side makes
            // the two differ. Timing is passed true where the names pass IgnoreCaseSensitivity.
            // FunctionName is not compared, only FunctionDefinition, so triggers whose functions
            // have different names but the same body still match.
            return EqualsSchemaAndTableName(compareObj)
                && StringComparisonHelper.EqualsString(metadataOptions.IgnoreCaseSensitivity, TriggerName, compareObj.TriggerName)
                && IsUpdate == compareObj.IsUpdate
                && IsDelete == compareObj.IsDelete
                && IsInsert == compareObj.IsInsert
                && IsTruncate == compareObj.IsTruncate
                && IsEnabled == compareObj.IsEnabled
                && StringComparisonHelper.EqualsString(true, Timing, compareObj.Timing)
                && Definition.IsTextEqual(compareObj.Definition)
                && FunctionDefinition.IsTextEqual(compareObj.FunctionDefinition);
        }

        public override string ToString()
        {
            return $"{SchemaName}.{TableName}.{TriggerName}";
        }
    }
}
