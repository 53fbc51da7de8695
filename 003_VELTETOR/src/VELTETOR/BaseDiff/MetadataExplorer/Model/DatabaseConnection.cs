using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;

namespace VELTETOR.BaseDiff.MetadataExplorer.Model
{
    /// <summary>
    /// Connection settings for one side of a comparison. For SQLite, ServerName holds the path of
    /// the database file.
    /// </summary>
    public class DatabaseConnection : IDatabaseConnection
    {
        public DatabaseType DatabaseType { get; set; }
        public string ServerName { get; set; }
        public uint Port { get; set; }
        public bool UseSid { get; set; }
        public AuthenticationType Authentication { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public string DatabaseName { get; set; }

        public DatabaseConnection()
        {
        }

        public DatabaseConnection(IDatabaseConnection databaseConnection)
        {
            if (databaseConnection == null)
            {
                throw new ArgumentNullException(nameof(databaseConnection));
            }

            DatabaseType = databaseConnection.DatabaseType;
            ServerName = databaseConnection.ServerName;
            Port = databaseConnection.Port;
            UseSid = databaseConnection.UseSid;
            Authentication = databaseConnection.Authentication;
            Login = databaseConnection.Login;
            Password = databaseConnection.Password;
            DatabaseName = databaseConnection.DatabaseName;
        }

        /// <summary>
        /// A connection needs a server (or a file for SQLite).
        /// </summary>
        public bool CheckModel()
        {
            return !string.IsNullOrWhiteSpace(ServerName);
        }
    }
}
