/*
 * Connects to one database, reads its structure through a metadata explorer and saves it as JSON
 * to a file. The constructor registers the output path as the only required option, followed by
 * optional connection options whose types match the properties. ExecuteAsync copies those
 * properties into a DatabaseConnection and gets an explorer for it from MetadataExplorerFactory
 * with default MetadataOptions. It then serializes the structure and writes it using the same
 * CompareProject.ENCODING that the compare commands use.
 */
using System.Text;
using System.Threading.Tasks;
using App.Strings;
using BaseDiffLauncher;
using VELTETOR.BaseDiff.MetadataExplorer;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.ScriptGenerator;
using VELTETOR.BaseDiff.ScriptGenerator.Utils;
using VELTETOR.BaseDiff.Tools.BaseDiffConsole.Cli;

namespace VELTETOR.BaseDiff.Tools.BaseDiffConsole.Commands;

public class DownloadSchemaCommand : ConsoleCommand
{
    public override string Description => StringTable.GetString144();

    public string OutputFilePath { get; set; }
    public DatabaseType DatabaseType { get; set; }
    public string ServerName { get; set; }
    public uint Port { get; set; }
    public bool UseSid { get; set; }
    public AuthenticationType Authentication { get; set; }
    public string Login { get; set; }
    public string Password { get; set; }
    public string DatabaseName { get; set; }

    public DownloadSchemaCommand()
    {
        // Only this option is registered as required; every connection option after it is
        // optional.
        AddRequiredOption<string>(StringTable.GetString145(), StringTable.GetString146(), StringTable.GetString147());
        AddOption<DatabaseType>(StringTable.GetString148(), StringTable.GetString82(), StringTable.GetString149());
        AddOption<string>(StringTable.GetString150(), StringTable.GetString151(), StringTable.GetString152());
        // Here and in two later options, the same string is passed as both the second and the
        // third argument.
        AddOption<uint>(StringTable.GetString153(), StringTable.GetString154(), StringTable.GetString154());
        AddOption<bool>(StringTable.GetString155(), StringTable.GetString156(), StringTable.GetString157());
        AddOption<AuthenticationType>(StringTable.GetString158(), StringTable.GetString159(), StringTable.GetString160());
        AddOption<string>(StringTable.GetString161(), StringTable.GetString162(), StringTable.GetString162());
        AddOption<string>(StringTable.GetString163(), StringTable.GetString164(), StringTable.GetString164());
        AddOption<string>(StringTable.GetString165(), StringTable.GetString166(), StringTable.GetString167());
    }

    protected override void AppendAdvancedHelp(StringBuilder sb)
    {
        sb.AppendLine(StringTable.GetString168());

        AppendHelpExamplesSection(sb, StringTable.GetString132(), examplesSb =>
        {
            // Both examples share one syntax string, and each adds a single extra line.
            AppendHelpExampleSubsection(examplesSb, StringTable.GetString137(), false, HelpSyntax(StringTable.GetString49()), StringTable.GetString169());

            AppendHelpExampleSubsection(examplesSb, StringTable.GetString141(), true, HelpSyntax(StringTable.GetString49()), StringTable.GetString170());
        });
    }

    protected override async Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        // Unlike the compare base class, there is no project file alternative, so the connection
        // always comes from the properties.
        var metadataExplorer = MetadataExplorerFactory.GetMetadataExplorer(new DatabaseConnection()
        {
            Authentication = Authentication,
            ServerName = ServerName,
            Port = Port,
            UseSid = UseSid,
            DatabaseName = DatabaseName,
            DatabaseType = DatabaseType,
            Login = Login,
            Password = Password
        },
        new MetadataOptions());

        // The whole structure is serialized into one string before writing, so the entire JSON is
        // held in memory at once.
        var structureString = JsonUtils.ToJson(metadataExplorer.GetDatabaseStructure());
        await FileWriter.WriteTextAsync(OutputFilePath, structureString, CompareProject.ENCODING);
    }
}
