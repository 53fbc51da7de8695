namespace VELTETOR.BaseDiff.MetadataExplorer.Model.Types
{
    /// <summary>
    /// QueryType is serialized by System.Text.Json as a number, so reordering members changes
    /// stored values.
    /// </summary>
    public enum QueryType
    {
        /// <summary>
        /// The none
        /// </summary>
        None,

        /// <summary>
        /// The insert
        /// </summary>
        Insert,

        /// <summary>
        /// The alter
        /// </summary>
        Alter,

        /// <summary>
        /// Drop the specified remove.
        /// </summary>
        Drop
    }
}
