/*
 * Holds one view and compares two of them for the diff. The runtime types must match, and the
 * schema and name are checked through BaseMetadata, which reads this object's Explorer options.
 * The Definition text is then compared through IsTextEqual.
 */
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Utils;

namespace VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects
{
    /// <summary>
    /// A view; its name is kept in TableName.
    /// </summary>
    public class ViewMetadata : BaseMetadata
    {
        public string Definition { get; set; }

        public ViewMetadata() : base()
        {
        }

        public ViewMetadata(IMetadataExplorer explorer, string schemaName, string viewName, string definition)
            : base(explorer, schemaName, viewName)
        {
            Definition = definition;
        }

        public override bool Equals(object obj)
        {
            if (obj is null || GetType() != obj.GetType())
            {
                return false;
            }

            var compareObj = (ViewMetadata)obj;

            // Definition is the only field a view adds, so two views with matching names differ
            // only when that text does.
            return EqualsSchemaAndTableName(compareObj)
                && Definition.IsTextEqual(compareObj.Definition);
        }
    }
}
