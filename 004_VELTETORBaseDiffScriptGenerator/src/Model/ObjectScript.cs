using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;
using VELTETOR.BaseDiff.ScriptGenerator.Model.Types;

namespace VELTETOR.BaseDiff.ScriptGenerator.Model
{
    /// <summary>
    /// One compared object (table, function, stored procedure or view) with its status and the
    /// metadata of both sides; a side where the object does not exist holds null. The metadata is
    /// saved with the project and matched to the loaded structures through its Guid.
    /// </summary>
    public class ObjectScript
    {
        public string SchemaName { get; set; }

        public string ObjectFullname { get; set; }

        public string Remark { get; set; }

        public ObjectScriptType ObjectScriptType { get; set; }

        public ObjectScriptStatus ObjectScriptStatus { get; set; }

        public IMetadata SourceMetadata { get; set; }

        public IMetadata DestinationMetadata { get; set; }

        public override string ToString()
        {
            return ObjectFullname;
        }
    }
}
