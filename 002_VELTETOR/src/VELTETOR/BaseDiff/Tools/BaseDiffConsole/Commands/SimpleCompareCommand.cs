/*
 * Runs a compare project through the inherited migration and save helpers, then prints a summary
 * of cached update scripts grouped by type and sets the exit code to how many it listed. Created
 * and dropped tables come first, and their full names are collected. Altered columns, dropped
 * triggers and created triggers follow, minus any item whose full name is in that collection.
 * Silent only hides output; counting still happens. The summary reads the generator cache only
 * after the three helpers have finished.
 */
using System.Text;
using App.Strings;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.ScriptGenerator;
using VELTETOR.BaseDiff.Tools.BaseDiffConsole.Cli;

namespace VELTETOR.BaseDiff.Tools.BaseDiffConsole.Commands;

public class SimpleCompareCommand : FullCompareCommand
{
    public override string Description => StringTable.GetString220();

    public SimpleCompareCommand()
    {

    }

    /// <summary>
    /// Help text is one advanced section with a single entry, followed by the help body shared by
    /// compare commands.
    /// </summary>
    protected override void AppendAdvancedHelp(StringBuilder sb)
    {
        ConsoleCommand.AppendHelpSection(
            sb,
            StringTable.GetString211(),
            new[]
            {
                StringTable.GetString221()
            });
        AppendCompareCommandHelpBody(sb);
    }

    protected override async Task ExecuteAsync(
        CancellationToken cancellationToken = default)
    {
        // Counts listed items, not lines of script text, one per item in each of the five groups.
        // It is incremented whether or not Silent is set and becomes the exit code.
        var totalUpdateScriptLines = 0;

        if (!Silent)
            Application.WriteLine(StringTable.GetString202(), ConsoleColor.Yellow);

        var compareProject = GetCompareProject();

        // These helpers run in this fixed order. Their paths come from inherited properties.
        await TryAddingMigrationScriptAsync(
            compareProject: compareProject,
            migrationUpdateScriptPath: MigrationUpdateScriptPath);

        await TrySaveUpdateScriptToFileAsync(
            compareProject: compareProject,
            outputUpdateScriptPath: OutputUpdateScriptPath);

        await TrySaveSeparatelyUpdateScriptsToFolderAsync(
            compareProject: compareProject,
            outputSeparatelyUpdateScriptsFolderPath: OutputSeparatelyUpdateScriptsFolderPath);

        if (!Silent)
        {
            Application.WriteLine();
            Application.WriteLine(StringTable.GetString228(), ConsoleColor.White);
            Application.WriteLine(StringTable.GetString229(), ConsoleColor.White);
        }

        // One list is reused for every group, and each group clears and refills it from the cache
        // for one UpdateScriptType.
        var updateScriptListItems = new List<VELTETOR.BaseDiff.ScriptGenerator.Model.ScriptItems.IUpdateScriptItem>();
        updateScriptListItems.Clear();
        updateScriptListItems.AddRange(compareProject.UpdateScriptGenerator.GetListFromCache(UpdateScriptType.CreateTable));

        // Full names of install-created objects are kept so the runtime lists below can skip the
        // same objects.
        var createdObjectList = updateScriptListItems.Select(x => x.ObjectFullname).ToList();

        // Created tables are never filtered, so each cached CreateTable item is counted.
        foreach (var item in updateScriptListItems)
        {
            totalUpdateScriptLines++;

            if (!Silent)
                Application.WriteLine(StringTable.GetString224() + item.Title, ConsoleColor.Green);
        }

        updateScriptListItems.Clear();
        updateScriptListItems.AddRange(compareProject.UpdateScriptGenerator.GetListFromCache(UpdateScriptType.DropTable));

        // Install-deleted full names join the same list, so the skip set covers both created and
        // deleted objects.
        createdObjectList.AddRange(updateScriptListItems.Select(x => x.ObjectFullname).ToList());

        // Dropped tables are also counted in full; their names only feed the skip list.
        foreach (var item in updateScriptListItems)
        {
            totalUpdateScriptLines++;

            if (!Silent)
                Application.WriteLine(StringTable.GetString226() + item.Title, ConsoleColor.Red);
        }

        if (!Silent)
        {
            Application.WriteLine();
            Application.WriteLine(StringTable.GetString222(), ConsoleColor.White);
            Application.WriteLine(StringTable.GetString223(), ConsoleColor.White);
        }

        updateScriptListItems.Clear();
        updateScriptListItems.AddRange(compareProject.UpdateScriptGenerator.GetListFromCache(UpdateScriptType.AlterColumn));
        // Runtime updates for objects already listed as created or deleted by install scripts are
        // dropped, so one object is never counted twice.
        updateScriptListItems = updateScriptListItems.Where(x => !createdObjectList.Contains(x.ObjectFullname)).ToList();

        foreach (var item in updateScriptListItems)
        {
            totalUpdateScriptLines++;

            if (!Silent)
                Application.WriteLine(StringTable.GetString224() + item.Title, ConsoleColor.Green);
        }

        updateScriptListItems.Clear();
        updateScriptListItems.AddRange(compareProject.UpdateScriptGenerator.GetListFromCache(UpdateScriptType.DropTrigger));
        // Same filter as the altered-column group. An item is skipped only when its ObjectFullname
        // equals one of the collected table names, so a trigger whose own full name differs is
        // still listed.
        updateScriptListItems = updateScriptListItems.Where(x => !createdObjectList.Contains(x.ObjectFullname)).ToList();

        foreach (var item in updateScriptListItems)
        {
            totalUpdateScriptLines++;

            if (!Silent)
                Application.WriteLine(StringTable.GetString226() + item.Title, ConsoleColor.Red);
        }

        updateScriptListItems.Clear();
        updateScriptListItems.AddRange(compareProject.UpdateScriptGenerator.GetListFromCache(UpdateScriptType.CreateTrigger));
        // Created triggers get the same filter and are printed in a third colour, separate from
        // the green and red used above.
        updateScriptListItems = updateScriptListItems.Where(x => !createdObjectList.Contains(x.ObjectFullname)).ToList();

        foreach (var item in updateScriptListItems)
        {
            totalUpdateScriptLines++;

            if (!Silent)
                Application.WriteLine(StringTable.GetString61() + item.Title, ConsoleColor.Cyan);
        }

        if (!Silent)
        {
            Application.WriteLine();
            // The total is printed between two string-table fragments and only when not silent.
            Application.WriteLine($"{StringTable.GetString218()}{totalUpdateScriptLines}{StringTable.GetString219()}", ConsoleColor.Yellow);
        }

        // The exit code equals the item count, so zero means nothing was listed. For example, two
        // created tables plus one altered column on another object give 3.
        ExitCode = totalUpdateScriptLines;
    }
}
