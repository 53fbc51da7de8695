using System.Text.Json.Serialization;
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;

namespace VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base
{
    /// <summary>
    /// Interface for metadata entities.
    /// </summary>
    public interface IRootMetadata
    {
        /// <summary>
        /// Gets the GUID.
        /// </summary>
        /// <value>
        /// The UID.
        /// </value>
        string Guid { get; }

        /// <summary>
        /// Gets the explorer.
        /// </summary>
        /// <value>
        /// The explorer.
        /// </value>
        [JsonIgnore]
        IMetadataExplorer Explorer { get; }

        /// <summary>
        /// Gets or sets the query object type.
        /// </summary>
        /// <value>
        /// The type of the query.
        /// </value>
        QueryType QueryType { get; set; }

        /// <summary>
        /// Gets the name of the database.
        /// </summary>
        /// <value>
        /// The name of the database.
        /// </value>
        string DatabaseName { get; }

        /// <summary>
        /// Gets the name of the schema.
        /// </summary>
        /// <value>
        /// The name of the schema.
        /// </value>
        string SchemaName { get; }

        /// <summary>
        /// Set metadata explorer.
        /// </summary>
        /// <param name="explorer">Explorer.</param>
        void SetExplorer(IMetadataExplorer explorer);
    }
}
