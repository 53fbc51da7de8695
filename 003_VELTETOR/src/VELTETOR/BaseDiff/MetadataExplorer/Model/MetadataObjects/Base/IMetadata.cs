namespace VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base
{
    /// <summary>
    /// Interface for metadata entities.
    /// </summary>
    public interface IMetadata : IRootMetadata
    {
        /// <summary>
        /// Gets the name of the table.
        /// </summary>
        /// <value>
        /// The name of the table.
        /// </value>
        string TableName { get; }
    }
}
