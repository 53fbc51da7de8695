using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;

namespace VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects
{
    /// <summary>
    /// A user's migration script, named like a table so that it can stand in the update script
    /// cache beside the generated parts; its name is kept in TableName.
    /// </summary>
    public class MigrationMetadata : BaseMetadata
    {
        public MigrationMetadata() : base()
        {
        }

        public MigrationMetadata(IMetadataExplorer explorer, string name, string schemaName)
            : base(explorer, schemaName, name)
        {
        }
    }
}
