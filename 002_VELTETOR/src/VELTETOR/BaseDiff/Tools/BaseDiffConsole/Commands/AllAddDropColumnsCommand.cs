/*
 * Runs a full database comparison and reports only the column additions and removals it finds,
 * printing each to the console and writing them as plain lines to the output script file.
 * ExecuteAsync reads the generator's cached CreateColumn and DropColumn items. It matches each
 * item to a table and column, formats one line per match, and collects the lines in a shared
 * builder. The overridden save method writes that builder, so it must run after both loops have
 * filled it. The number of matched columns becomes the process exit code.
 */
using App.Strings;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.ScriptGenerator;
using VELTETOR.BaseDiff.ScriptGenerator.Model.ScriptItems;
using VELTETOR.BaseDiff.Tools.BaseDiffConsole.Cli;
using System.Text;

namespace VELTETOR.BaseDiff.Tools.BaseDiffConsole.Commands;

public class AllAddDropColumnsCommand : FullCompareCommand
{
    public override string Description => StringTable.GetString210();

    /// <summary>
    /// Holds one line per matched column. ExecuteAsync fills it and the save override reads it.
    /// </summary>
    private readonly StringBuilder _addDropColumnsUpdateScriptBuilder = new StringBuilder();

    public AllAddDropColumnsCommand()
    {
    }

    protected override void AppendAdvancedHelp(StringBuilder sb)
    {
        ConsoleCommand.AppendHelpSection(sb, StringTable.GetString211(), new[] { StringTable.GetString212(), StringTable.GetString213() });
        AppendCompareCommandHelpBody(sb);
    }

    private void DrawHeaders()
    {
        Application.WriteLine(
            StringTable.GetString214(),
            ConsoleColor.White);
        Application.WriteLine(
            StringTable.GetString215(),
            ConsoleColor.DarkGray);
        Application.WriteEmptyLine();
        Application.WriteEmptyLine();
        Application.WriteLine(
            StringTable.GetString216(),
            ConsoleColor.White);
        Application.WriteLine(
            StringTable.GetString217(),
            ConsoleColor.DarkGray);
    }

    protected override async Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        // Clearing here keeps a second run on the same instance from repeating the previous run's
        // lines.
        _addDropColumnsUpdateScriptBuilder.Clear();
        var totalCount = 0;
        var updateScriptItems = new List<IUpdateScriptItem>();

        if (!Silent)
        {
            DrawHeaders();
            Application.WriteLine(StringTable.GetString202(), ConsoleColor.Yellow);
        }

        var compareProject = GetCompareProject();

        await TryAddingMigrationScriptAsync(compareProject, MigrationUpdateScriptPath);
        // The builder is still empty at this point, so this call writes at most an empty file,
        // which the later call replaces. Under the override below it writes no column lines.
        await TrySaveUpdateScriptToFileAsync(compareProject, OutputUpdateScriptPath);
        await TrySaveSeparatelyUpdateScriptsToFolderAsync(compareProject, OutputSeparatelyUpdateScriptsFolderPath);

        if (!Silent)
        {
            Application.WriteLine(null, ConsoleColor.Gray);
            Application.WriteLine(
                StringTable.GetString222(),
                ConsoleColor.White);
            Application.WriteLine(
                StringTable.GetString223(),
                ConsoleColor.White);
        }

        updateScriptItems.Clear();
        // Create items are looked up in the source structure, and drop items in the loop below are
        // looked up in the destination structure. An item whose table or column is not found there
        // is skipped.
        updateScriptItems.AddRange(compareProject.UpdateScriptGenerator.GetListFromCache(UpdateScriptType.CreateColumn));

        // Items are sorted by Title, so the output is ordered by column text rather than grouped
        // by table.
        foreach (var updateScriptItem in updateScriptItems.OrderBy(m => m.Title))
        {
            var table = compareProject.SourceDatabaseStructure
                .FirstOrDefault(m => ((IRootMetadata)m).Explorer.GetTableFullname(m, true) == updateScriptItem.ObjectFullname) as TableMetadata;
            if (table != null)
            {
                // A column matches when its ToString text equals the item's Title exactly.
                var column = table.Columns.FirstOrDefault(m => m.ToString() == updateScriptItem.Title);
                if (column != null)
                {
                    // Only matched columns are counted. For example, 3 create items with one
                    // unmatched plus 2 matched drops give a total of 4.
                    totalCount++;
                    // Each line is built from string-table pieces around the column's full table
                    // name, column name and data type.
                    var itemText = $"{StringTable.GetString224()}{table.Explorer.GetTableFullname(column, true)}{StringTable.GetString44()}{column.ColumnName}{StringTable.GetString71()}{column.DataType}{StringTable.GetString225()}";

                    _addDropColumnsUpdateScriptBuilder.AppendLine(itemText);
                    if (!Silent)
                        Application.WriteLine(itemText, ConsoleColor.Green);
                }
            }
        }

        updateScriptItems.Clear();
        updateScriptItems.AddRange(compareProject.UpdateScriptGenerator.GetListFromCache(UpdateScriptType.DropColumn));

        // Same steps as the create loop, but these lines are printed in red.
        foreach (var updateScriptItem in updateScriptItems.OrderBy(m => m.Title))
        {
            var table = compareProject.DestinationDatabaseStructure
                .FirstOrDefault(m => ((IRootMetadata)m).Explorer.GetTableFullname(m, true) == updateScriptItem.ObjectFullname) as TableMetadata;
            if (table != null)
            {
                var column = table.Columns.FirstOrDefault(m => m.ToString() == updateScriptItem.Title);
                if (column != null)
                {
                    totalCount++;
                    var itemText = $"{StringTable.GetString226()}{table.Explorer.GetTableFullname(column, true)}{StringTable.GetString44()}{column.ColumnName}{StringTable.GetString71()}{column.DataType}{StringTable.GetString225()}";

                    _addDropColumnsUpdateScriptBuilder.AppendLine(itemText);
                    if (!Silent)
                        Application.WriteLine(itemText, ConsoleColor.Red);
                }
            }
        }

        Application.WriteEmptyLine();

        // The project argument is null because the override below never uses it; this call writes
        // the lines from both loops.
        await TrySaveUpdateScriptToFileAsync(null, OutputUpdateScriptPath);

        if (!Silent)
        {
            Application.WriteLine(null, ConsoleColor.Gray);
            Application.WriteLine(
                $"{StringTable.GetString218()}{totalCount}{StringTable.GetString219()}",
                ConsoleColor.Yellow);
            Application.WriteEmptyLine();
            Application.WriteEmptyLine();
        }

        // Callers can treat a nonzero exit code as "column changes exist", and its value is the
        // count, such as 4 in the example above.
        ExitCode = totalCount;
    }

    /// <summary>
    /// Replaces the base save so that the file holds only the collected column lines, written in
    /// CompareProject.ENCODING. The compareProject parameter is ignored.
    /// </summary>
    protected override async Task TrySaveUpdateScriptToFileAsync(
        ICompareProject compareProject,
        string outputUpdateScriptPath)
    {
        // A null, empty or whitespace path skips writing entirely.
        if (!string.IsNullOrWhiteSpace(outputUpdateScriptPath))
        {
            if (!Silent)
                Application.WriteLine(StringTable.GetString227(), ConsoleColor.Yellow);

            // With no column changes an empty file is written, so any file already at that
            // path does not keep an earlier run's lines.
            await File.WriteAllTextAsync(outputUpdateScriptPath,
                _addDropColumnsUpdateScriptBuilder.ToString(),
                CompareProject.ENCODING);
        }
    }
}
