/*
 * Builds a compare project for console commands that work with a source and a destination
 * database, and provides helpers that add a migration script to that project or write its
 * generated update script. GetCompareProject either loads a saved project file or creates a
 * project from the two groups of connection properties, and then reloads it. The helpers take the
 * returned project and do nothing when their path argument is null, empty or whitespace. The
 * shared Silent property controls whether yellow progress lines are printed. The help methods
 * write sections and examples and expose virtual hooks so derived commands can extend them.
 */
using System.Text;
using App.Strings;
using BaseDiffLauncher;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.ScriptGenerator;
using VELTETOR.BaseDiff.ScriptGenerator.Utils;
using VELTETOR.BaseDiff.Tools.BaseDiffConsole.Cli;

namespace VELTETOR.BaseDiff.Tools.BaseDiffConsole.Commands;

/// <summary>
/// Abstract, so only derived commands run; they can override the example hooks and the single-file
/// save helper.
/// </summary>
public abstract class BaseDefinedAbstractCommand : ConsoleCommand
{
    /// <summary>
    /// When true, the yellow progress lines written by GetCompareProject and the two save helpers
    /// are skipped, but exceptions are still thrown as usual.
    /// </summary>
    public bool Silent { get; set; }

    /// <summary>
    /// Any non-whitespace value makes GetCompareProject load this file and ignore every Source and
    /// Destination property below.
    /// </summary>
    public string BaseDiffProjectFilePath { get; set; }

    /// <summary>
    /// Source connection settings are copied into a DatabaseConnection only when no project file
    /// path is given.
    /// </summary>
    public DatabaseType SourceDatabaseType { get; set; }
    public string SourceServerName { get; set; }
    public uint SourcePort { get; set; }
    public bool SourceUseSid { get; set; }
    public AuthenticationType SourceAuthentication { get; set; }
    public string SourceLogin { get; set; }
    public string SourcePassword { get; set; }
    public string SourceDatabaseName { get; set; }

    /// <summary>
    /// Destination settings are used the same way as the source group, for the second connection.
    /// </summary>
    public DatabaseType DestinationDatabaseType { get; set; }
    public string DestinationServerName { get; set; }
    public uint DestinationPort { get; set; }
    public bool DestinationUseSid { get; set; }
    public AuthenticationType DestinationAuthentication { get; set; }
    public string DestinationLogin { get; set; }
    public string DestinationPassword { get; set; }
    public string DestinationDatabaseName { get; set; }

    public BaseDefinedAbstractCommand()
    {
        // One flag and seventeen options are registered. The type arguments of each eight-option
        // group follow the same order as the Source and Destination property types: DatabaseType,
        // string, uint, bool, AuthenticationType, then three strings.
        AddFlag(StringTable.GetString75(), StringTable.GetString76(), StringTable.GetString77());

        AddOption<string>(StringTable.GetString78(), StringTable.GetString79(), StringTable.GetString80());

        AddOption<DatabaseType>(StringTable.GetString81(), StringTable.GetString82(), StringTable.GetString83());
        AddOption<string>(StringTable.GetString84(), StringTable.GetString85(), StringTable.GetString86());
        AddOption<uint>(StringTable.GetString87(), StringTable.GetString88(), StringTable.GetString89());
        AddOption<bool>(StringTable.GetString90(), StringTable.GetString91(), StringTable.GetString92());
        AddOption<AuthenticationType>(StringTable.GetString93(), StringTable.GetString94(), StringTable.GetString95());
        AddOption<string>(StringTable.GetString96(), StringTable.GetString97(), StringTable.GetString98());
        AddOption<string>(StringTable.GetString99(), StringTable.GetString100(), StringTable.GetString101());
        AddOption<string>(StringTable.GetString102(), StringTable.GetString103(), StringTable.GetString104());

        // The destination database-type option reuses the same second string as the source
        // database-type option.
        AddOption<DatabaseType>(StringTable.GetString105(), StringTable.GetString82(), StringTable.GetString106());
        AddOption<string>(StringTable.GetString107(), StringTable.GetString108(), StringTable.GetString109());
        AddOption<uint>(StringTable.GetString110(), StringTable.GetString111(), StringTable.GetString112());
        AddOption<bool>(StringTable.GetString113(), StringTable.GetString114(), StringTable.GetString115());
        AddOption<AuthenticationType>(StringTable.GetString116(), StringTable.GetString117(), StringTable.GetString118());
        AddOption<string>(StringTable.GetString119(), StringTable.GetString120(), StringTable.GetString121());
        AddOption<string>(StringTable.GetString122(), StringTable.GetString123(), StringTable.GetString124());
        AddOption<string>(StringTable.GetString125(), StringTable.GetString126(), StringTable.GetString127());
    }

    /// <summary>
    /// This empty hook is called last inside the examples section, so a derived command can append
    /// its own example after the three shared ones.
    /// </summary>
    protected virtual void AppendCompareOutputExample(StringBuilder examplesSb)
    {
    }

    /// <summary>
    /// Writes two help sections and then the examples block; AppendAdvancedHelp routes through this
    /// method.
    /// </summary>
    protected void AppendCompareCommandHelpBody(StringBuilder sb)
    {
        AppendHelpSection(sb, StringTable.GetString128(), StringTable.GetString129());
        AppendHelpSection(sb, StringTable.GetString130(), StringTable.GetString131());
        AppendCompareExamples(sb);
    }

    /// <summary>
    /// Virtual, so a derived command can replace the whole examples block; overriding only
    /// AppendCompareOutputExample keeps the three shared examples.
    /// </summary>
    protected virtual void AppendCompareExamples(StringBuilder sb)
    {
        AppendHelpExamplesSection(sb, StringTable.GetString132(), examplesSb =>
        {
            AppendHelpExampleSubsection(examplesSb, StringTable.GetString135(), false, HelpSyntax(StringTable.GetString136()));
            // This example and the next one share one syntax string and differ only in the flag
            // and the extra lines passed after it.
            AppendHelpExampleSubsection(examplesSb, StringTable.GetString137(), true, HelpSyntax(StringTable.GetString138()), StringTable.GetString139(), StringTable.GetString140());
            AppendHelpExampleSubsection(examplesSb, StringTable.GetString141(), true, HelpSyntax(StringTable.GetString138()), StringTable.GetString142(), StringTable.GetString143());

            AppendCompareOutputExample(examplesSb);
        });
    }

    protected override void AppendAdvancedHelp(StringBuilder sb)
    {
        AppendCompareCommandHelpBody(sb);
    }

    /// <summary>
    /// Returns a reloaded project, ready to be passed to the Try helpers below.
    /// </summary>
    protected ICompareProject GetCompareProject()
    {
        if (!Silent)
            Application.WriteLine(StringTable.GetString133(), ConsoleColor.Yellow);

        ICompareProject compareProject;

        // A whitespace-only path counts as absent, so the project is then created from the
        // command-line connection settings.
        if (!string.IsNullOrWhiteSpace(BaseDiffProjectFilePath))
        {
            compareProject = CompareProject.Load(BaseDiffProjectFilePath);
        }
        else
        {
            // Each connection is built from its own property group, and the metadata options are a
            // fresh default instance that cannot be configured from here.
            compareProject = CompareProject.Create(
                new DatabaseConnection
                {
                    DatabaseType = SourceDatabaseType,
                    Authentication = SourceAuthentication,
                    DatabaseName = SourceDatabaseName,
                    Login = SourceLogin,
                    Password = SourcePassword,
                    Port = SourcePort,
                    ServerName = SourceServerName,
                    UseSid = SourceUseSid
                },
            new DatabaseConnection
            {
                DatabaseType = DestinationDatabaseType,
                Authentication = DestinationAuthentication,
                DatabaseName = DestinationDatabaseName,
                Login = DestinationLogin,
                Password = DestinationPassword,
                Port = DestinationPort,
                ServerName = DestinationServerName,
                UseSid = DestinationUseSid,
            },
                new MetadataOptions());
        }

        if (!Silent)
            Application.WriteLine(StringTable.GetString134(), ConsoleColor.Yellow);

        // Reload runs on both branches, so a loaded project and a newly created one are both
        // refreshed before being returned.
        compareProject.Reload(false);

        return compareProject;
    }

    protected async Task TryAddingMigrationScriptAsync(ICompareProject compareProject, string migrationUpdateScriptPath)
    {
        // An absent path makes the method a no-op, so callers can pass the option value without
        // checking it first.
        if (!string.IsNullOrWhiteSpace(migrationUpdateScriptPath))
        {
            // The file check runs before the null check, so a missing file is reported even when
            // the project is null.
            if (!File.Exists(migrationUpdateScriptPath))
                throw new FileNotFoundException(StringTable.GetString185(), migrationUpdateScriptPath);

            if (compareProject == null)
                throw new ArgumentNullException(StringTable.GetString186());

            var migrationUpdateScriptName = Path.GetFileName(migrationUpdateScriptPath);

            // The file is read with Encoding.Default, and its whole text becomes the migration
            // part.
            var migrationUpdateScriptContent = await File.ReadAllTextAsync(migrationUpdateScriptPath, System.Text.Encoding.Default);
            // The part is stored under MigrateData and named after the file name without its
            // directory; for example, a path ending in "scripts/m1.sql" gives "m1.sql". It is
            // attached to the first destination schema, or to a null schema name when the
            // destination has no schemas.
            compareProject.Cache.AddOrUpdateGeneratedPart(UpdateScriptType.MigrateData, new MigrationMetadata(compareProject.DestinationMetadataExplorer, migrationUpdateScriptName, compareProject.DestinationSchemas.FirstOrDefault()?.SchemaName), migrationUpdateScriptContent);
        }
    }

    /// <summary>
    /// Virtual, so a derived command can change how the single update script is saved.
    /// </summary>
    protected virtual async Task TrySaveUpdateScriptToFileAsync(ICompareProject compareProject, string outputUpdateScriptPath)
    {
        if (!string.IsNullOrWhiteSpace(outputUpdateScriptPath))
        {
            if (compareProject == null)
                throw new ArgumentNullException(StringTable.GetString186());

            if (!Silent)
                Application.WriteLine(StringTable.GetString188(), ConsoleColor.Yellow);

            // The whole script is generated in memory before anything is written, then written
            // with the project's ENCODING.
            var updateScript = compareProject.UpdateScriptGenerator.Generate();
            await FileWriter.WriteTextAsync(outputUpdateScriptPath, updateScript, CompareProject.ENCODING);
        }
    }

    protected async Task TrySaveSeparatelyUpdateScriptsToFolderAsync(ICompareProject compareProject, string outputSeparatelyUpdateScriptsFolderPath)
    {
        if (!string.IsNullOrWhiteSpace(outputSeparatelyUpdateScriptsFolderPath))
        {
            if (compareProject == null)
                throw new ArgumentNullException(StringTable.GetString186());

            if (!Silent)
                Application.WriteLine(StringTable.GetString187(), ConsoleColor.Yellow);

            // Splitting into parts and writing each file are left to the generator, which receives
            // the folder path exactly as given.
            await compareProject.UpdateScriptGenerator.GenerateToSeparatelyFilesAsync(outputSeparatelyUpdateScriptsFolderPath);
        }
    }
}
