/*
 * Connects to one database described by the command's option properties, reads its structure
 * metadata and saves it as JSON to a file. The constructor registers each option under a name
 * equal to a property of this class, and the output path is the one required option. ExecuteAsync
 * packs those properties into a single DatabaseConnection and asks the factory for an explorer
 * with default metadata options. It then serializes the structure and writes it out in one step.
 */
using VELTETOR.BaseDiff.MetadataExplorer;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.ScriptGenerator;
using VELTETOR.BaseDiff.ScriptGenerator.Utils;
using VELTETOR.BaseDiff.Tools.BaseDiffConsole.Cli;

namespace VELTETOR.BaseDiff.Tools.BaseDiffConsole.Commands
{
    public class DownloadDatabaseSchemaCommand : ConsoleCommand
    {
        public override string Description => "Download database schema metadata to .bdfjson file";

        /// <summary>
        /// The null! initializer only satisfies the nullable check; the property holds null until
        /// something assigns it.
        /// </summary>
        public string OutputFilePath
        {
            get => field;
            set;
        } = null!;

        //=====================================

        public DatabaseType DatabaseType
        {
            get => field;
            set;
        }

        public string ServerName
        {
            get => field;
            set;
        } = null!;

        public uint Port
        {
            get => field;
            set;
        }

        public bool UseSid
        {
            get => field;
            set;
        }

        public AuthenticationType Authentication
        {
            get => field;
            set;
        }

        public string Login
        {
            get => field;
            set;
        } = null!;

        public string Password
        {
            get => field;
            set;
        } = null!;

        public string DatabaseName
        {
            get => field;
            set;
        } = null!;

        public DownloadDatabaseSchemaCommand()
        {
            // Required options
            AddRequiredOption<string>("outputFilePath", "Full path to the output [*.bdfjson] file.", "--outputFilePath -ofp");
            // Options
            AddOption<DatabaseType>("DatabaseType", "Database type.", $"--sourceDatabaseType -sdt");
            AddOption<string>("ServerName", "Server name.", $"--sourceServerName -ssn");
            AddOption<uint>("Port", $"--sourcePort -spt", $"--sourcePort -spt");
            AddOption<bool>("UseSid", "Use SID filed instead of Database.", $"--sourceUseSid -sus");
            AddOption<AuthenticationType>("Authentication", "Authentication method [SqlServer], [Windows].", $"--sourceAuthentication -sa");
            AddOption<string>("Login", $"--sourceLogin -sl", $"--sourceLogin -sl");
            AddOption<string>("Password", $"--sourcePassword -sp", $"--sourcePassword -sp");
            AddOption<string>("DatabaseName", "Database name.", $"--sourceDatabaseName -sdn");
        }

        /// <summary>
        /// Contains no await, so all the work runs synchronously on the calling thread before the
        /// returned task completes; the connection is built straight from the properties with no
        /// checks here.
        /// </summary>
        protected override async Task ExecuteAsync(CancellationToken cancellationToken = default)
        {
            var metadataExplorer = MetadataExplorerFactory.GetMetadataExplorer(
                new DatabaseConnection
                {
                    Authentication = Authentication,
                    ServerName = ServerName,
                    Port = Port,
                    UseSid = UseSid,
                    DatabaseName = DatabaseName,
                    DatabaseType = DatabaseType,
                    Login = Login,
                    Password = Password,
                },
                new MetadataOptions()
            );
            var sourceDatabaseStructureJson = metadataExplorer.GetDatabaseStructure().ToJson();
            // File.WriteAllText creates the file or replaces an existing one, using
            // CompareProject.ENCODING instead of the method's default UTF-8, so the output uses
            // the compare-project encoding.
            File.WriteAllText(OutputFilePath, sourceDatabaseStructureJson, CompareProject.ENCODING);
        }
    }
}
