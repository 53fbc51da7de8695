/*
 * Holds one function with its definition and compares two of them for the diff. Equals matches
 * schema and name through BaseMetadata, which reads this object's Explorer options and so needs
 * Explorer set. It then compares ArgumentTypes, FunctionType and Definition.
 */
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Utils;

namespace VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects
{
    /// <summary>
    /// A function; its name is kept in TableName. FunctionType is the engine's own kind code.
    /// </summary>
    public class FunctionMetadata : BaseMetadata
    {
        public string Definition { get; set; }
        public string ArgumentTypes { get; set; }
        public string FunctionType { get; set; }

        public FunctionMetadata() : base()
        {
        }

        public FunctionMetadata(IMetadataExplorer explorer, string schemaName, string functionName, string definition, string argumentTypes, string functionType)
            : base(explorer, schemaName, functionName)
        {
            Definition = definition;
            ArgumentTypes = argumentTypes;
            FunctionType = functionType;
        }

        public override bool Equals(object obj)
        {
            if (obj is null || GetType() != obj.GetType())
            {
                return false;
            }

            var compareObj = (FunctionMetadata)obj;

            // FunctionType uses ==, an ordinal, case-sensitive test in which null equals only
            // null. Comparing ArgumentTypes keeps apart functions that share one name. Because &&
            // stops at the first mismatch, the Definition text is compared only when everything
            // else matches.
            return EqualsSchemaAndTableName(compareObj)
                && ArgumentTypes.IsTextEqual(compareObj.ArgumentTypes)
                && FunctionType == compareObj.FunctionType
                && Definition.IsTextEqual(compareObj.Definition);
        }
    }
}
