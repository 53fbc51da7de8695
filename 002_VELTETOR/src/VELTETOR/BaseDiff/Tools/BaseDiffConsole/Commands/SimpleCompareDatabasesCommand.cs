/*
 * Prints a short comparison made of new and dropped tables, then added and dropped keys, then
 * changed object properties, and counts each printed item into the exit code. The table sections
 * must run first, because their titles fill newAndDropOtherObject. The three later sections use
 * that list to skip items whose ObjectFullname matches a new or dropped table. A single list is
 * cleared and refilled for each section, so each loop sees only its own type.
 */
using System.Threading;
using System.Threading.Tasks;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.ScriptGenerator.Model.ScriptItems;

namespace VELTETOR.BaseDiff.Tools.BaseDiffConsole.Commands;

public class SimpleCompareDatabasesCommand : FullCompareDatabasesCommand
{
    public override string Description => SimpleCompareDatabasesCommandText.Description;

    public SimpleCompareDatabasesCommand() : base()
    {

    }

    protected override async Task ExecuteAsync(CancellationToken cancellationToken = default)
    {

        int totalChanges = 0;

        List<IUpdateScriptItem> list = [];
        // Titles of new and dropped tables; List.Contains compares them with ObjectFullname by
        // exact, case-sensitive string equality.
        List<string> newAndDropOtherObject = [];

        if (!Silent) { Application.WriteLine(JsonCompareDatabasesCommandText.Processschemas, ConsoleColor.Yellow); }

        ICompareProject compareProject = GetCompareProject();


        if (!Silent)
        {
            Application.WriteLine();
            Application.WriteLine(SimpleCompareDatabasesCommandText.CreateAddNewTables, ConsoleColor.White);
            Application.WriteLine(SimpleCompareDatabasesCommandText.CreateAddNewTablesDrawLine, ConsoleColor.White);
        }
        // Clearing before each refill keeps the previous section's items out of the next loop; at
        // this point the list is still empty.
        list.Clear();
        list.AddRange(compareProject.UpdateScriptGenerator.GetListFromCache(UpdateScriptType.CreateTable));
        newAndDropOtherObject.AddRange(list.Select(s => s.Title));

        foreach (var item in list)
        {
            // Counted whether or not Silent is set, so the output mode never changes the exit
            // code.
            totalChanges++;
            if (!Silent)
            {
                Application.WriteLine($"{SimpleCompareDatabasesCommandText.NewObjectDescPreFix}{item.Title}", ConsoleColor.Green);
            }
        }

        list.Clear();
        list.AddRange(compareProject.UpdateScriptGenerator.GetListFromCache(UpdateScriptType.DropTable));
        newAndDropOtherObject.AddRange(list.Select(s => s.Title));

        foreach (IUpdateScriptItem item in list)
        {
            totalChanges++;
            if (!Silent)
            {
                Application.WriteLine($"{SimpleCompareDatabasesCommandText.DropObjectDescPreFix}{item.Title}", ConsoleColor.Red);
            }
        }

        if (!Silent)
        {
            Application.WriteLine();
            // This header covers both key sections and the property-change section that follows
            // them, which prints no header of its own.
            Application.WriteLine(SimpleCompareDatabasesCommandText.PKWarning, ConsoleColor.White);
            Application.WriteLine(SimpleCompareDatabasesCommandText.PKWarningDrawLine, ConsoleColor.White);
        }

        list.Clear();
        list.AddRange(compareProject.UpdateScriptGenerator.GetListFromCache(UpdateScriptType.AddKey));

        // A key whose ObjectFullname equals the title of a new or dropped table is skipped here,
        // so it is neither printed nor counted.
        foreach (var item in list.Where(s => !newAndDropOtherObject.Contains(s.ObjectFullname)))
        {
            totalChanges++;
            if (!Silent)
            {
                Application.WriteLine($"{SimpleCompareDatabasesCommandText.NewObjectDescPreFix}{item.Title}", ConsoleColor.Green);
            }
        }

        list.Clear();
        list.AddRange(compareProject.UpdateScriptGenerator.GetListFromCache(UpdateScriptType.DropKey));

        foreach (var item in list.Where(s => !newAndDropOtherObject.Contains(s.ObjectFullname)))
        {
            totalChanges++;
            if (!Silent)
            {
                Application.WriteLine($"{SimpleCompareDatabasesCommandText.DropObjectDescPreFix}{item.Title}", ConsoleColor.Red);
            }
        }

        list.Clear();
        list.AddRange(compareProject.UpdateScriptGenerator.GetListFromCache(UpdateScriptType.ChangeObjectProperty));

        // Property changes use the same filter, so a change whose ObjectFullname matches a listed
        // table title adds nothing to the count.
        foreach (IUpdateScriptItem item in list.Where(s => !newAndDropOtherObject.Contains(s.ObjectFullname)))
        {
            totalChanges++;
            if (!Silent)
            {
                Application.WriteLine($"{SimpleCompareDatabasesCommandText.ChangeDescPreFix}{item.Title}", ConsoleColor.Cyan);
            }
        }


        if (!Silent)
        {
            Application.WriteLine();
            Application.WriteLine(JsonCompareDatabasesCommandText.FinishedCompare, ConsoleColor.Yellow);
        }

        // The exit code is the sum of all five sections after filtering; for example, 2 new
        // tables, 1 dropped key and 3 property changes give 6.
        ExitCode = totalChanges;

    }

}
