/*
 * Loads two database descriptions from JSON files into a compare project, then walks the
 * update-script types in enum order. For each type it prints the cached items under a heading,
 * with a label and colour chosen from the type's name, and the exit code is set to the number of
 * items listed. GetCompareProject builds and reloads the project before any cache is read.
 * Schema-change types record their item titles, and later types leave out items whose full object
 * name matches one of those titles, so the order of the enum values decides which types filter
 * which.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VELTETOR.BaseDiff.MetadataExplorer.JsonReader;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.ScriptGenerator;
using VELTETOR.BaseDiff.ScriptGenerator.JsonWriter;
using VELTETOR.BaseDiff.ScriptGenerator.Model.ScriptItems;
using VELTETOR.BaseDiff.ScriptGenerator.TSQLWriter;
using VELTETOR.BaseDiff.Tools.BaseDiffConsole.Cli;

namespace VELTETOR.BaseDiff.Tools.BaseDiffConsole.Commands;

/// <summary>
/// Silent suppresses console output only; the counting and the exit code do not depend on it.
/// </summary>
public class JsonCompareDatabasesCommand : ConsoleCommand
{
    private bool silent;

    public override string Description => JsonCompareDatabasesCommandText.Description;

    public bool Silent { get => silent; set => silent = value; }
    private string? sourceDatabaseJsonFilePath;

    public string? SourceDatabaseJsonFilePath { get => sourceDatabaseJsonFilePath; set => sourceDatabaseJsonFilePath = value; }
    private string? destinationDatabaseJsonFilePath;

    public string? DestinationDatabaseJsonFilePath { get => destinationDatabaseJsonFilePath; set => destinationDatabaseJsonFilePath = value; }

    private DatabaseType sourceDatabaseType;

    public DatabaseType SourceDatabaseType { get => sourceDatabaseType; set => sourceDatabaseType = value; }
    private DatabaseType destinationDatabaseType;

    public DatabaseType DestinationDatabaseType { get => destinationDatabaseType; set => destinationDatabaseType = value; }

    /// <summary>
    /// Registers the silent flag, the two JSON file paths as required options and the two database
    /// types as plain options, each with help text from JsonCompareDatabasesCommandText.
    /// </summary>
    public JsonCompareDatabasesCommand()
    {

        AddFlag(JsonCompareDatabasesCommandText.SilentFlag, JsonCompareDatabasesCommandText.SilentFlagAlias, JsonCompareDatabasesCommandText.SilentFlagDescription);

        this.AddRequiredOption<string>(JsonCompareDatabasesCommandText.SourceDatabaseFilePathArg, JsonCompareDatabasesCommandText.SourceDatabaseFilePathArgAlias, JsonCompareDatabasesCommandText.SourceDatabaseFilePathArgAliasDescription);
        this.AddRequiredOption<string>(JsonCompareDatabasesCommandText.DestinationDatabaseFilePathArg, JsonCompareDatabasesCommandText.DestinationDatabaseFilePathArgAlias, JsonCompareDatabasesCommandText.DestinationDatabaseFilePathArgDescription);

        this.AddOption<DatabaseType>(JsonCompareDatabasesCommandText.SourceDatabaseTypeArg, JsonCompareDatabasesCommandText.SourceDatabaseTypeArgDescription, JsonCompareDatabasesCommandText.SourceDatabaseTypeArgAndValuesDescription);
        this.AddOption<DatabaseType>(JsonCompareDatabasesCommandText.DestinationDatabaseTypeArg, JsonCompareDatabasesCommandText.DestinationDatabaseTypeArgDescription, JsonCompareDatabasesCommandText.DestinationDatabaseTypeArgAndValuesDescription);

    }



    protected override async Task ExecuteAsync(CancellationToken cancellationToken = default)
    {

        // Counts every item listed, or that would be listed when silent, and becomes the exit
        // code, so 0 means no differences were listed.
        int totalChanges = 0;
        // Titles gathered from schema-change types, compared by exact, case-sensitive string
        // equality against the ObjectFullname of items in later types.
        List<string> itemsExists = [];
        string title = JsonCompareDatabasesCommandText.ScriptTitleNoChanges;
        ConsoleColor chageColor = ConsoleColor.Gray;
        if (!Silent) { Application.WriteLine(JsonCompareDatabasesCommandText.Processschemas, ConsoleColor.Yellow); }

        ICompareProject compareProject = GetCompareProject();

        // Enum.GetValues returns the values sorted by their underlying numbers, so a schema-change
        // type can only filter types that come after it.
        foreach (UpdateScriptType item in Enum.GetValues<UpdateScriptType>())
        {
            // These types are skipped entirely: they are neither printed nor counted in the exit code.
            if (item == UpdateScriptType.CharactersToNormalize || item == UpdateScriptType.Migration) { continue; }

            IEnumerable<IUpdateScriptItem> list = compareProject.UpdateScriptGenerator.GetListFromCache(item);

            // A type whose name ends with the schema-change suffix adds its titles and is itself
            // never filtered; if two titles are recorded here, a later item with either one as its
            // ObjectFullname is dropped from both the output and the count.
            if (item.ToString().EndsWith(JsonCompareDatabasesCommandText.SchemaChange))
            {
                itemsExists.AddRange(list.Select(s => s.Title));
            }
            else
            {
                // Where is lazy, so itemsExists is read when Any and the foreach below enumerate
                // the list, which happens within this same iteration.
                list = list.Where(s => !itemsExists.Contains(s.ObjectFullname));
            }

            bool hasList = list.Any();
            if (hasList)
            {
                if (!Silent)
                {
                    Application.WriteLine();
                    Application.WriteLine(item.ToString(), ConsoleColor.White);
                    // PadLeft fills with '-' on the left until the line is at least as long as the
                    // type name; a line that is already longer is kept as it is.
                    Application.WriteLine(DrawString.DrawLine().PadLeft(item.ToString().Length, '-'), ConsoleColor.White);
                }

                // The label and colour come from the prefix of the type name: New is green, Drop
                // is red, Different is cyan with the no-changes label, and anything else is grey.
                if (item.ToString().StartsWith(JsonCompareDatabasesCommandText.New))
                {
                    title = JsonCompareDatabasesCommandText.ScriptTitleAdd;
                    chageColor = ConsoleColor.Green;
                }
                else if (item.ToString().StartsWith(JsonCompareDatabasesCommandText.Drop))
                {
                    title = JsonCompareDatabasesCommandText.ScriptTitleRemove;
                    chageColor = ConsoleColor.Red;
                }
                else if (item.ToString().StartsWith(JsonCompareDatabasesCommandText.Different))
                {
                    title = JsonCompareDatabasesCommandText.ScriptTitleNoChanges;
                    chageColor = ConsoleColor.Cyan;
                }
                else
                {
                    title = JsonCompareDatabasesCommandText.ScriptTitleNoChanges;
                    chageColor = ConsoleColor.Gray;
                }

                foreach (IUpdateScriptItem updateItem in list)
                {
                    // Counted even when Silent is set, so the exit code is the same with or
                    // without output.
                    totalChanges++;
                    if (!Silent) { Application.WriteLine($"{title}{JsonCompareDatabasesCommandText.Separator}{updateItem.Title}", chageColor); }
                }
            }
        }

        if (!Silent)
        {
            Application.WriteLine();
            Application.WriteLine(JsonCompareDatabasesCommandText.FinishedCompare, ConsoleColor.Yellow);
        }

        ExitCode = totalChanges;

    }

    protected ICompareProject GetCompareProject()
    {
        if (!Silent) { Application.WriteLine(JsonCompareDatabasesCommandText.CreateCompareProject, ConsoleColor.Yellow); }
        // The ! operators only silence nullable warnings; a null path would still be passed on to
        // CompareProject.Create.
        ICompareProject compareProject = CompareProject.Create(SourceDatabaseJsonFilePath!, DestinationDatabaseJsonFilePath!, SourceDatabaseType, DestinationDatabaseType, new MetadataOptions());

        if (!Silent) { Application.WriteLine(JsonCompareDatabasesCommandText.RefreshDataBaseCompare, ConsoleColor.Yellow); }
        // Called before the project is returned, so ExecuteAsync reads its caches only after
        // Reload has finished.
        compareProject.Reload(false);

        return compareProject;
    }



}
