/*
 * Compares two databases from JSON metadata files, never connecting to either one, and lists every
 * pending change by script type with the count as the exit code. GetCompareProject builds the
 * project from the two file paths and database types, then reloads it before ExecuteAsync reads
 * the cached script lists. The listing follows the same rules as the full compare: migration data
 * is skipped, constraint titles hide later same-titled items, and a name prefix picks the label
 * and color. No script files are written.
 */
using System.Text;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.ScriptGenerator;
using VELTETOR.BaseDiff.ScriptGenerator.Model.ScriptItems;
using VELTETOR.BaseDiff.Tools.BaseDiffConsole.Cli;

namespace VELTETOR.BaseDiff.Tools.BaseDiffConsole.Commands;

/// <summary>Run BaseDiff compare command via command line</summary>
public class JsonCompareCommand : ConsoleCommand
{
    /// <summary>Write command description</summary>
    public override string Description => "NO ACCESS TO ANY DATABASE. METADATA READS FROM JSON FILES.";

    /// <summary>
    /// When set, nothing is written to the console, so callers must read the exit code.
    /// </summary>
    public bool Silent { get; set; }

    /// <summary>
    /// Both are required options, yet stay nullable because binding assigns them after
    /// construction.
    /// </summary>
    public string? SourceDatabaseJsonFilePath { get; set; }
    public string? DestinationDatabaseJsonFilePath { get; set; }
    /// <summary>
    /// If the option is omitted, this keeps the enum's default value.
    /// </summary>
    public DatabaseType SourceDatabaseType { get; set; }
    public DatabaseType DestinationDatabaseType { get; set; }

    /// <summary>Constructor</summary>
    public JsonCompareCommand()
    {
        // A flag takes no value; its presence alone sets Silent.
        AddFlag("silent", "Removes any console writing action. Execution should use <c>$LAST_EXIT_CODE</c> outside of the command line.", nameof(Silent));
        AddRequiredOption<string>("sjpath", "The path for the original will be the file path of json metadata which is currently containing Migration aka Production Database.", nameof(SourceDatabaseJsonFilePath));
        AddRequiredOption<string>("djpath", "The path for the result will be the file path of json metadata which is currently containing Development Database.", nameof(DestinationDatabaseJsonFilePath));
        AddOption<DatabaseType>("sct", "Defines the behaviour for script command for original database, including these enum values: None, 'INSERT', 'BULK_INSERT', 'INSERT_UPDATE', UPDATE' and 'BULK_INSERT_UPDATE'.", nameof(SourceDatabaseType));
        AddOption<DatabaseType>("dct", "Defines the behaviour for script command for destination database, including these enum values: None, 'INSERT', 'BULK_INSERT', 'INSERT_UPDATE', 'UPDATE' and 'BULK_INSERT_UPDATE'.", nameof(DestinationDatabaseType));
    }

    /// <summary>Append custom help commandset to commands section</summary>
    /// <param name="sb">StringBuilder</param>
    protected override void AppendAdvancedHelp(StringBuilder sb)
    {
        AppendHelpSection(sb, "These enum values can be used in -sct and -dct options:", new[] { "None, 'INSERT', 'BULK_INSERT', 'INSERT_UPDATE', 'UPDATE', 'BULK_INSERT_UPDATE'" });
        AppendHelpSection(sb, "Connection strings can be used in jcompare command line options as value:", new[] { "\"Data Source=localhost,1433;Initial Catalog=AdventureWorks2017;user id=<uname>;password=<pass>;encrypt=True;TrustServerCertificate=True;\"" });
        // The examples are built by the private method below, passed as a callback.
        AppendHelpExamplesSection(sb, "Json data comparing scenarios:", AppendCompareOutputExample);
    }

    /// <summary>Execute the command desired</summary>
    protected override async Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        // Every listed item adds one here, even in silent mode.
        var counter = 0;
        // Constraint titles gathered from earlier types hide same-titled items of later types, so
        // enum order matters.
        List<string> autoConstraintNames = new();

        #region Start Messages
        var updateString = "UPDATE";
        var updateColor = ConsoleColor.Gray;

        if (!Silent) Application.WriteLine("Getting database metadata and comparing...", ConsoleColor.Yellow);

        #endregion Start Messages

        #region Get Compare Items
        // Builds and reloads the project before any cached list is read.
        var compareProject = GetCompareProject();
        #endregion Get Compare Items

        #region Output Values
        // WriteLine display model and update scripts
        foreach (var eItem in Enum.GetValues<UpdateScriptType>())
        {
            // Migration data is neither printed nor counted.
            if (eItem == UpdateScriptType.MigrateData)
                continue;

            var updateScriptItems = compareProject.UpdateScriptGenerator.GetListFromCache(eItem);
            // Any type whose enum name ends in "Constraint" adds to the list; every other type is
            // filtered by the titles gathered so far.
            if (eItem.ToString().EndsWith("Constraint"))
            {
                autoConstraintNames.AddRange(updateScriptItems.Select(i => i.Title));
            }
            else
            {
                // The lazy filter is consumed by Any and the foreach within this iteration, so
                // later additions to the list do not reach it.
                updateScriptItems = updateScriptItems.Where(i => !autoConstraintNames.Contains(i.Title));
            }

            // Types left empty by the filter print no header.
            if (!updateScriptItems.Any())
                continue;

            if (!Silent)
            {
                Application.WriteLine(null, ConsoleColor.Gray);
                // Interpolation gives the same enum name that the underline below measures.
                Application.WriteLine($"{eItem}", ConsoleColor.White);
                Application.WriteLine(CONSTANTS.STR_EMPTY.PadLeft(eItem.ToString().Length, '-'), ConsoleColor.White);
            }

            // The name prefix picks the label: Create is green, Drop is red, Alter is cyan
            // "UPDATE", anything else is gray "UPDATE".
            if (eItem.ToString().StartsWith("Create"))
            {
                updateString = "CREATE";
                updateColor = ConsoleColor.Green;
            }
            else if (eItem.ToString().StartsWith("Drop"))
            {
                updateString = "DROP";
                updateColor = ConsoleColor.Red;
            }
            else if (eItem.ToString().StartsWith("Alter"))
            {
                updateString = "UPDATE";
                updateColor = ConsoleColor.Cyan;
            }
            else
            {
                updateString = "UPDATE";
                updateColor = ConsoleColor.Gray;
            }

            foreach (var item in updateScriptItems)
            {
                counter++;
                if (!Silent)
                    Application.WriteLine($"{updateString}: {item.Title}", updateColor);
            }
        }

        if (!Silent)
        {
            Application.WriteLine(null, ConsoleColor.Gray);
            Application.WriteLine($"JCompare: Comparing has found {counter} conflict items.", ConsoleColor.Yellow);
        }
        // Zero means both metadata files describe the same schema; otherwise the value is the
        // number of listed items.
        ExitCode = counter;
        #endregion Write Table
    }

    /// <summary>
    /// Builds the project from the two JSON paths and database types, and calls Reload with false
    /// before returning it.
    /// </summary>
    protected ICompareProject GetCompareProject()
    {
        if (!Silent) Application.WriteLine("Getting metadata..", ConsoleColor.Yellow);

        // The empty initializer leaves every metadata option at its default.
        var metadataOptions = new VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataOptions()
        {
        };
        // The paths are passed as bound; both options are required, so the command line must
        // supply them.
        var compareProject = CompareProject.Create(SourceDatabaseJsonFilePath, DestinationDatabaseJsonFilePath, SourceDatabaseType, DestinationDatabaseType, metadataOptions);

        if (!Silent) Application.WriteLine("Comparing has started..", ConsoleColor.Yellow);
        compareProject.Reload(false);

        return compareProject;
    }

    /// <summary>Append custom help examples to examples section</summary>
    /// <param name="examplesSb">StringBuilder</param>
    private void AppendCompareOutputExample(System.Text.StringBuilder examplesSb)
    {
        // Only the second example gets a gap before it; the first sits directly under the title.
        AppendHelpExampleSubsection(examplesSb, "Compare and print pgsql to mssql metadata result (only output warns executed program when there is a difference)", prependGap: false,
            HelpSyntax(CONSTANTS.STR_EMPTY), "jcompare -sjpath metadata.pgsql.json -djpath metadata.mssql.json -sct INSERT_UPDATE -dct INSERT");
        // Only this example is preceded by a gap, which separates it from the first one.
        AppendHelpExampleSubsection(examplesSb, "Compare and print mssql to mssql metadata result and also get exit code (only output warns executed program when there is a difference)", prependGap: true,
            HelpSyntax(CONSTANTS.STR_EMPTY), "jcompare -sjpath metadata.mssql_token_is_echo.json -djpath metadata.mssql_token_is_delta.json -sct INSERT_UPDATE -dct BULK_INSERT_UPDATE");
    }
}
