using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;

namespace VELTETOR.BaseDiff.MetadataExplorer.Model
{
    /// <summary>
    /// Connection settings for one side of a comparison. Port is unsigned, so a negative port
    /// cannot be stored. Authentication, Login and Password are not used when a connection string
    /// has already been set elsewhere, which allows connection types the enum does not list.
    /// CheckModel reports validity as a bool instead of throwing.
    /// </summary>
    public interface IDatabaseConnection
    {
        /// <summary>
        /// Gets or sets the type of the database.
        /// </summary>
        DatabaseType DatabaseType { get; set; }

        /// <summary>
        /// Gets or sets the name of the server.
        /// </summary>
        string ServerName { get; set; }

        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        uint Port { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [use SID].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use SID]; otherwise, <c>false</c>.
        /// </value>
        bool UseSid { get; set; }

        /// <summary>
        /// Gets or sets the authentication.
        /// Note: [Authentication], Login and Password is not used, when the Connection string was already set in DeploymentSettingsModel => to allow (for example) Non-Windows connection.
        /// </summary>
        AuthenticationType Authentication { get; set; }

        /// <summary>
        /// Gets or sets the login.
        /// </summary>
        /// <value>
        /// The login.
        /// </value>
        string Login { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        string Password { get; set; }

        /// <summary>
        /// Gets or sets the name of the database.
        /// </summary>
        /// <value>
        /// The name of the database.
        /// </value>
        string DatabaseName { get; set; }

        /// <summary>
        /// Checks the model.
        /// </summary>
        /// <returns></returns>
        bool CheckModel();
    }
}
