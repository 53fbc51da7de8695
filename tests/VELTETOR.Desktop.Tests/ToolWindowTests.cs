/*
 * Drives the query tool and the script build helper windows against a PostgreSQL database that
 * PgTestDatabase creates for each test and that the using statement disposes afterwards. The query
 * tool gets a metadata explorer for that connection. The build helper gets a compare project whose
 * source and destination are the same database, reloaded before the window reads its tables.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views;
using VELTETOR.BaseDiff.MetadataExplorer;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.ScriptGenerator;
using VELTETOR.Tests.Shared;
using Lang = VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Lang;

namespace VELTETOR.Desktop.Tests;

/// <summary>
/// The query tool and the script build helper on a PostgreSQL database of their own.
/// </summary>
public class ToolWindowTests
{
    private static void Click(Button button) => button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

    [AvaloniaFact]
    public void QueryTool_RunsTheSearchedTablesSelect_AndShowsTheErrorOfABadQuery()
    {
        // Two customer rows make the expected row count 2 once the generated select runs.
        using var database = new PgTestDatabase(PgTestDatabase.SampleSchema + "INSERT INTO sales.customer (id, name) VALUES (1, 'Ann'), (2, 'Bob');");
        var window = new QueryToolWindow();
        window.SetData(MetadataExplorerFactory.GetMetadataExplorer(database.Connection, new MetadataOptions()));
        window.Show();

        window.SearchTable("customer");
        Click(window.ExecuteButton);

        // SearchTable puts a select for the found table into the editor. Running it reports the
        // row count and enables CSV export.
        Assert.Contains("\"customer\"", window.QueryEditor.Text);
        Assert.Equal(string.Format(Lang.Resources.QueryTool_RowsCount, 2), window.StatusText.Text);
        Assert.True(window.CanExportCsv);

        window.QueryEditor.Text = "SELECT * FROM sales.nope";
        // F5 on the window runs the query as the Execute button does. The error naming the missing
        // table lands in the status text, and CSV export is disabled again.
        window.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, Key = Key.F5 });

        Assert.Contains("sales.nope", window.StatusText.Text);
        Assert.False(window.CanExportCsv);
    }

    [AvaloniaFact]
    public void ScriptBuildHelper_RenameTable_HandsTheScriptBackOnceANewNameIsGiven()
    {
        using var database = new PgTestDatabase(PgTestDatabase.SampleSchema);
        var project = CompareProject.Create(database.Connection, database.Connection, new MetadataOptions());
        project.Reload();
        var window = new ScriptBuildHelperWindow();
        window.SetData(project);
        window.Show();

        // The table is picked by setting the combo's selected item directly.
        window.tableRenameCombo.SelectedItem = window.tableRenameCombo.Items.OfType<TableMetadata>().Single(t => t.TableName == "customer");
        Click(window.renameTableButton);

        // Without a new name the window stays open and hands nothing back.
        Assert.Null(window.Output);
        Assert.True(window.IsVisible);

        window.newTableNameBox.Text = "client";
        Click(window.renameTableButton);

        // With a new name, the output holds the rename statement with the quoted name and the
        // window closes.
        Assert.Contains("RENAME TO \"client\"", window.Output);
        Assert.False(window.IsVisible);
    }
}
