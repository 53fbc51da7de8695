using System.Text.Json.Serialization;
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;

namespace VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base
{
    /// <summary>
    /// Base of every metadata object: its identity, its database and schema, and the explorer that
    /// read it. The explorer is not serialized, so a deserialized object needs SetExplorer.
    /// </summary>
    public abstract class BaseRootMetadata : IRootMetadata
    {
        public string Guid { get; set; } = System.Guid.NewGuid().ToString();

        [JsonIgnore]
        public IMetadataExplorer Explorer { get; protected set; }

        public QueryType QueryType { get; set; }

        public string DatabaseName { get; set; }

        public string SchemaName { get; set; }

        protected BaseRootMetadata()
        {
        }

        protected BaseRootMetadata(IMetadataExplorer explorer, string schemaName)
        {
            Explorer = explorer ?? throw new ArgumentNullException(nameof(explorer));
            DatabaseName = explorer.DatabaseName;
            SchemaName = schemaName;
        }

        public virtual void SetExplorer(IMetadataExplorer explorer)
        {
            Explorer = explorer ?? throw new ArgumentNullException(nameof(explorer));
        }
    }
}
