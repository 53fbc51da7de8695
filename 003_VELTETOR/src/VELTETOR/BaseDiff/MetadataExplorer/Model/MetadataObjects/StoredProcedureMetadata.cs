/*
 * Holds one stored procedure and compares two of them for the diff. The schema and name are
 * checked through BaseMetadata, which reads this object's Explorer options and so needs Explorer
 * set. ArgumentTypes and Definition are compared after that.
 */
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Utils;

namespace VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects
{
    /// <summary>
    /// A stored procedure; its name is kept in TableName.
    /// </summary>
    public class StoredProcedureMetadata : BaseMetadata
    {
        public string Definition { get; set; }
        public string ArgumentTypes { get; set; }

        public StoredProcedureMetadata() : base()
        {
        }

        public StoredProcedureMetadata(IMetadataExplorer explorer, string schemaName, string procedureName, string definition, string argumentTypes)
            : base(explorer, schemaName, procedureName)
        {
            Definition = definition;
            ArgumentTypes = argumentTypes;
        }

        public override bool Equals(object obj)
        {
            if (obj is null || GetType() != obj.GetType())
            {
                return false;
            }

            var compareObj = (StoredProcedureMetadata)obj;

            // Unlike FunctionMetadata, a stored procedure has no kind code to compare. The &&
            // chain reaches Definition only after schema, name and arguments match.
            return EqualsSchemaAndTableName(compareObj)
                && ArgumentTypes.IsTextEqual(compareObj.ArgumentTypes)
                && Definition.IsTextEqual(compareObj.Definition);
        }
    }
}
