/*
 * Exercises the compare view models and windows on two SQLite files created in a temporary folder
 * for each test. The tests cover comparing, swapping panels, input checks, error logging,
 * selection, script generation and migration scripts. CreateSqliteFile runs one multi-statement
 * batch per file, and CompareFiles builds a CompareProject from the two files and reloads it.
 * Several tests replace the view model's dialog delegates with code that fills real windows and
 * clicks their buttons, so the commands finish without user input.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Microsoft.Data.Sqlite;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Settings;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Models;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.ViewModels;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.ViewModels.Compare;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.ScriptGenerator;
using VELTETOR.BaseDiff.ScriptGenerator.Model.Types;
using VELTETOR.Tests.Shared;

namespace VELTETOR.Desktop.Tests;

/// <summary>
/// The compare view's jobs on two SQLite files: the source has a column, an index and a view more
/// than the destination, which has one table more.
/// </summary>
public class CompareViewTests
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so each test gets its own folder and the
    /// fixed file names source.db and destination.db do not clash between tests.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("veltetor-compareview-").FullName;

    private string CreateSqliteFile(string name, string sql)
    {
        var path = Path.Combine(_folder, name);
        // With Pooling=False, disposing the connection closes the file instead of returning the
        // connection to the pool.
        using var connection = new SqliteConnection($"Data Source={path};Pooling=False");
        connection.Open();
        using var command = new SqliteCommand(sql, connection);
        command.ExecuteNonQuery();
        return path;
    }

    /// <summary>
    /// Its CREATE statements have no IF NOT EXISTS, so a second call within one test would fail on
    /// the existing tables. The same holds for DestinationFile.
    /// </summary>
    private string SourceFile() => CreateSqliteFile("source.db",
        "CREATE TABLE author (id INTEGER PRIMARY KEY, name TEXT NOT NULL, born INTEGER); CREATE TABLE book (id INTEGER PRIMARY KEY, author_id INTEGER REFERENCES author(id), title TEXT NOT NULL); CREATE INDEX book_author_ix ON book(author_id); CREATE VIEW book_titles AS SELECT title FROM book;");

    private string DestinationFile() => CreateSqliteFile("destination.db",
        "CREATE TABLE author (id INTEGER PRIMARY KEY, name TEXT NOT NULL); CREATE TABLE book (id INTEGER PRIMARY KEY, author_id INTEGER REFERENCES author(id), title TEXT NOT NULL); CREATE TABLE old_note (id INTEGER PRIMARY KEY, body TEXT);");

    /// <summary>
    /// For SQLite the file path goes into ServerName, and no database name or port is set.
    /// </summary>
    private static DatabaseConnection Sqlite(string path) => new() { DatabaseType = DatabaseType.Sqlite, ServerName = path };

    private ICompareProject CompareFiles()
    {
        // Reload reads and compares both files. Tests call it before they look at ObjectScripts or
        // build a comparer view model.
        var project = CompareProject.Create(Sqlite(SourceFile()), Sqlite(DestinationFile()), new MetadataOptions());
        project.Reload();
        return project;
    }

    private static void Click(Button button) => button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

    [AvaloniaFact]
    public async Task NewComparison_FilledTheWrongWayRound_IsSwappedAndComparedIntoTheListsAndTrees()
    {
        // The panels are filled the wrong way round. SwapCommand exchanges them, and
        // CompareCommand then builds the project from the swapped panels.
        var connections = new DatabaseConnectionsViewModel();
        connections.SourcePanel.ApplyFrom(Sqlite(DestinationFile()), null);
        connections.DestinationPanel.ApplyFrom(Sqlite(SourceFile()), null);

        await connections.SwapCommand.ExecuteAsync(null);
        connections.CompareCommand.Execute(null);
        var project = connections.CompareProject!;
        // The project is reloaded here, before the comparer view model reads its lists.
        project.Reload();
        var comparer = new DatabaseComparerViewModel(project);

        // The database lists were read again after the swap.
        Assert.Equal(["source.db"], connections.SourcePanel.DatabaseNames);
        // Names are the quoted schema main and the quoted table. Order() makes the check
        // independent of list order.
        Assert.Equal(["\"main\".\"author\"", "\"main\".\"book\""], comparer.ExistsInBoth.Select(o => o.ObjectFullname).Order());
        // The single source-only entry has a node in the source tree and none in the destination
        // tree.
        var view = Assert.Single(comparer.ExistsInSource);
        Assert.Equal("\"main\".\"old_note\"", Assert.Single(comparer.ExistsInDestination).ObjectFullname);
        Assert.NotNull(comparer.FindTreeNodeForObjectScript(view, useSource: true));
        Assert.Null(comparer.FindTreeNodeForObjectScript(view, useSource: false));
    }

    [AvaloniaFact]
    public void NewComparison_WithAnEmptyServerName_IsRefusedByTheDialogsCheck()
    {
        var connections = new DatabaseConnectionsViewModel();
        var closed = false;
        connections.CloseWithOkRequested = () => closed = true;
        // The source panel has a type but an empty ServerName, so the check refuses it: no project
        // is created and closing is never requested.
        connections.SourcePanel.DatabaseType = DatabaseType.Sqlite;
        connections.DestinationPanel.ApplyFrom(Sqlite(DestinationFile()), null);

        connections.CompareCommand.Execute(null);

        Assert.Null(connections.CompareProject);
        Assert.False(closed);
    }

    [AvaloniaFact]
    public async Task DatabaseNames_ThatCannotBeRead_AreReportedOnceWhenTheFocusComesBack()
    {
        // Without a database name PostgreSQL is asked for the database named after the login,
        // which does not exist.
        var server = PgTestDatabase.ServerConnectionString;
        var panel = new DatabaseSelectionViewModel { DatabaseType = DatabaseType.PostgreSQL, ServerName = server.Host, Port = (uint)server.Port, Login = server.Username, Password = server.Password };
        // The log folder sits beside the settings file, in this run's redirected data folder.
        var logFolder = Path.Combine(Path.GetDirectoryName(AppSettingsStorage.GetSettingsFilePath())!, "Log");
        // Entry lines only: the stack trace under each entry names the method too.
        string[] LogLines() => Directory.GetFiles(logFolder).SelectMany(File.ReadAllLines).Where(line => line.Contains(": DatabaseSelectionViewModel.LoadDatabaseNamesAsync")).ToArray();
        // Entries from earlier tests are counted first, because all tests share the log folder.
        int before = LogLines().Length;

        panel.OnDatabaseNamesFocus();
        panel.OnDatabaseNamesFocus();
        // Waits up to 500 polls of 10 ms, about 5 s, for two new entry lines. Despite the two
        // focus calls, exactly one of the new lines may be an error.
        for (var i = 0; i < 500 && LogLines().Length < before + 2; i++)
        {
            await Task.Delay(10);
        }

        Assert.Single(LogLines().Skip(before), line => line.Contains("[Error]"));
        Assert.Empty(panel.DatabaseNames);
    }

    [AvaloniaFact]
    public async Task SelectedObject_ShowsItsScripts_AndIsDeactivatedRemarkedAndEdited()
    {
        // The project is saved and then opened through MainWindow, so the test works on the
        // comparer view model that the window creates.
        var projectFile = Path.Combine(_folder, "compare.bdfJson");
        CompareFiles().SaveAs(projectFile);
        var window = new MainWindow();
        window.Show();
        await window.OpenProjectAsync(projectFile);
        var project = window.CompareProject!;
        var comparer = (DatabaseComparerViewModel)window.ComparerPanel.DataContext!;
        var author = comparer.ExistsInBoth.Single(o => o.ObjectFullname == "\"main\".\"author\"");

        // Selecting in the list control sets SelectedObjectScript, records the active list,
        // selects the matching source tree node and fills the compare and script texts for author.
        window.ComparerPanel.ExistsInBothList.SelectedItem = author;

        Assert.Same(author, comparer.SelectedObjectScript);
        Assert.Equal(ObjectScriptListKind.ExistsInBoth, comparer.LastActiveObjectScriptList);
        Assert.Same(comparer.FindTreeNodeForObjectScript(author, useSource: true), comparer.SourceTreeSelectedItem);
        // author differs by the born column: the compare text adds the column, the source create
        // script contains it, and the destination drop script drops the table.
        Assert.Contains("ADD COLUMN \"born\"", comparer.CompareText);
        Assert.Contains("\"born\"", comparer.SourceCreateScript);
        Assert.Contains("DROP TABLE", comparer.DestinationDropScript);

        // Deactivating every destination-only object keeps old_note out of the script generated
        // for the checked names.
        comparer.SetAllInactiveInListCommand.Execute(ObjectScriptListKind.ExistsInDestination);
        Assert.DoesNotContain("old_note", project.UpdateScriptGenerator.Generate(comparer.GetCheckedObjectNames()));

        // Clicking Close writes the typed remark back into the object script.
        var remark = new ObjectScriptRemarkWindow();
        remark.SetData(author);
        remark.RemarkBox.Text = "year of birth";
        Click(remark.CloseButton);
        Assert.Equal("year of birth", author.Remark);

        var editor = new UpdateScriptQueryEditorWindow();
        // Setting the custom editor's text is enough to change what the generator produces; there
        // is no separate save step.
        editor.SetData(project.UpdateScriptGenerator, author);
        editor.CustomEditor.Document.Text = "ALTER TABLE author ADD COLUMN born INTEGER; -- by hand";
        Assert.Contains("-- by hand", project.UpdateScriptGenerator.Generate());
    }

    [AvaloniaFact]
    public async Task Generate_ShowsTheScriptOfTheCheckedSchemas_ThatMakesTheDestinationEqual()
    {
        var project = CompareFiles();
        var comparer = new DatabaseComparerViewModel(project);
        var viewer = new ScriptViewerWindow();
        // The delegate fills and shows a real ScriptViewerWindow with the project and the checked
        // names that the command passes to it.
        comparer.OpenScriptViewerAsync = (compareProject, checkedObjectNames) =>
        {
            viewer.SetData(compareProject, checkedObjectNames);
            viewer.Show();
            return Task.CompletedTask;
        };

        await comparer.GenerateUpdateScriptCommand.ExecuteAsync(null);
        await WaitForScriptAsync(viewer, script => script.Contains("DROP TABLE"));
        // The only schema is listed once and is checked.
        Assert.True(Assert.IsType<SchemaNameItem>(Assert.Single(viewer.SchemaListBox.Items)).IsChecked);

        // Running the generated script on the destination and reloading must leave every object
        // equal, which shows the script closes all differences. The query's returned result is
        // disposed at once.
        project.DestinationMetadataExplorer.ExecuteQuery(viewer.ScriptEditor.Text).Dispose();
        project.Reload();

        Assert.All(project.ObjectScripts, o => Assert.Equal(ObjectScriptStatus.ExistsInBothAndEqual, o.ObjectScriptStatus));
    }

    [AvaloniaFact]
    public async Task MigrationScript_AddedWithItsType_EditedAndRemoved_IsInItsGroupOfTheScript()
    {
        var project = CompareFiles();
        var comparer = new DatabaseComparerViewModel(project);
        var typeDialog = new MigrateScriptEditorWindow();
        var name = "fill_born";
        // The delegate types the current value of name into the title and clicks OK, so each call
        // returns that dialog's Result. Changing name before the edit command therefore renames
        // the script.
        comparer.OpenMigrationScriptEditorAsync = (title, type) =>
        {
            typeDialog.SetInitial(title, type);
            typeDialog.TitleTextBox.Text = name;
            Click(typeDialog.OkButton);
            return Task.FromResult<(string, UpdateScriptType)?>(typeDialog.Result);
        };
        // Removal is confirmed without asking.
        comparer.ConfirmRemoveMigrationScriptAsync = _ => Task.FromResult(true);

        await comparer.AddMigrationScriptCommand.ExecuteAsync(null);
        var item = Assert.Single(comparer.MigrationScripts);
        var sqlEditor = new MigrateScriptQueryEditorWindow();
        sqlEditor.SetData(item, project);
        sqlEditor.CustomEditor.Document.Text = "UPDATE author SET born = 1900;";
        var script = project.UpdateScriptGenerator.Generate();

        // No type asked for: the dialog's default type, the migration scripts' group.
        Assert.Equal(UpdateScriptType.MigrateData, item.UpdateScriptType);
        // The migration UPDATE must lie between ADD COLUMN and DROP TABLE in the ordinal text of
        // the script.
        Assert.InRange(script.IndexOf("UPDATE author", StringComparison.Ordinal), script.IndexOf("ADD COLUMN", StringComparison.Ordinal), script.IndexOf("DROP TABLE", StringComparison.Ordinal));

        comparer.SelectedMigrationScript = item;
        name = "set_born";
        await comparer.EditMigrationScriptCommand.ExecuteAsync(null);
        // The title is stored with the schema prefix main. and appears quoted in the generated
        // script.
        Assert.Equal("main.set_born", item.Title);
        Assert.Contains("\"main\".\"set_born\"", project.UpdateScriptGenerator.Generate());

        await comparer.RemoveMigrationScriptCommand.ExecuteAsync(null);
        Assert.Empty(comparer.MigrationScripts);
        Assert.DoesNotContain("UPDATE author", project.UpdateScriptGenerator.Generate());
    }

    /// <summary>
    /// The viewer generates on a worker thread; its editor is filled on the UI thread afterwards.
    /// </summary>
    private static async Task WaitForScriptAsync(ScriptViewerWindow viewer, Func<string, bool> isLoaded)
    {
        // Runs the queued UI jobs after each 10 ms wait, so the editor fill posted to the UI
        // thread can happen. The loop stops after 500 tries, and the assert below then fails if
        // the script never arrived.
        for (var i = 0; i < 500 && !isLoaded(viewer.ScriptEditor.Text); i++)
        {
            await Task.Delay(10);
            Dispatcher.UIThread.RunJobs();
        }

        Assert.True(isLoaded(viewer.ScriptEditor.Text));
    }
}
