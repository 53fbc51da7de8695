namespace VELTETOR.BaseDiff.MetadataExplorer.Model.Types
{
    /// <summary>
    /// The first member, WindowsAuthetication, is the value of an unset field.
    /// </summary>
    public enum AuthenticationType
    {
        /// <summary>
        /// The windows authetication
        /// </summary>
        WindowsAuthetication,

        /// <summary>
        /// The microsoft SQL server
        /// </summary>
        MicrosoftSqlServer,
    }
}
