/*
 * Tests the main window of the headless desktop app: start-up, opening and saving a project,
 * switching theme and language, showing the toolbar and status bar, and settings round trips. All
 * tests share one settings file under TestAppBuilder.DataDirectory, so each test writes its values
 * and reads them back within the same test. CreateProject writes two JSON metadata snapshots to a
 * temporary folder and saves a compare project built from them.
 */
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Styling;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Settings;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.ViewModels.Compare;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.ScriptGenerator;
using VELTETOR.BaseDiff.ScriptGenerator.Utils;
using DesktopApp = VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.App;
using Lang = VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Lang;

namespace VELTETOR.Desktop.Tests;

public class DesktopTests
{
    /// <summary>
    /// Raises the menu item's click event, which runs its handler without the menu being opened.
    /// </summary>
    private static void Click(MenuItem item) => item.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));

    [AvaloniaFact]
    public void StartUp_CreatesTheMainWindowWithAnEmptyCompareView()
    {
        // StartUp is handed a fresh lifetime, and the test reads the MainWindow that StartUp set
        // on it.
        var lifetime = new ClassicDesktopStyleApplicationLifetime();

        ((DesktopApp)Application.Current!).StartUp(lifetime);

        var mainWindow = Assert.IsType<MainWindow>(lifetime.MainWindow);
        Assert.Null(mainWindow.CompareProject);
        // Nothing has been compared yet, so there is no project and the comparer panel has no view
        // model.
        Assert.Null(mainWindow.ComparerPanel.DataContext);
        // Logging was started first, beside the settings file in the redirected folder.
        var settingsFile = AppSettingsStorage.GetSettingsFilePath();
        Assert.StartsWith(TestAppBuilder.DataDirectory, settingsFile);
        Assert.True(Directory.Exists(Path.Combine(Path.GetDirectoryName(settingsFile)!, "Log")));
    }

    [AvaloniaFact]
    public async Task OpenProject_ShowsItsComparison_AndSaveAsWritesItBack()
    {
        var folder = Directory.CreateTempSubdirectory("veltetor-desktop-project-").FullName;
        var projectFile = CreateProject(folder);
        var window = new MainWindow();
        window.Show();

        await window.OpenProjectAsync(projectFile);

        Assert.Equal(projectFile, window.CompareProject!.CompareProjectFilePath);
        var comparer = Assert.IsType<DatabaseComparerViewModel>(window.ComparerPanel.DataContext);
        // Both headers are the formatted resource strings with a count of 1. The destination name
        // set in CreateProject appears in the status bar.
        Assert.Equal(string.Format(Lang.Resources.ExistsInBothFormat, 1), comparer.ExistsInBothHeader);
        Assert.Equal(string.Format(Lang.Resources.ExistsInSourceFormat, 1), comparer.ExistsInSourceHeader);
        Assert.Contains("shop_prod", window.StatusDestinationDatabaseText.Text);

        var savedFile = Path.Combine(folder, "saved.bdfJson");
        window.SaveProjectAs(savedFile);

        Assert.Equal(savedFile, window.CompareProject.CompareProjectFilePath);
        // Reloading the saved file yields four object scripts, one for each table name across the
        // two snapshots.
        Assert.Equal(4, CompareProject.Load(savedFile).ObjectScripts.Count());
    }

    [AvaloniaFact]
    public void ThemeAndLanguageSwitch_ApplyAtOnce_AndAreSaved()
    {
        var window = new MainWindow();
        window.Show();

        // Both switches apply at once. After the language switch, this window is no longer
        // visible.
        Click(window.ThemeDarkMenuItem);
        Click(window.LanguageDeMenuItem);

        Assert.Equal(ThemeVariant.Dark, Application.Current!.ActualThemeVariant);
        Assert.Equal("de", CultureInfo.CurrentUICulture.Name);
        Assert.False(window.IsVisible);
        // The theme is written to the settings file under its name Dark, and the language reads
        // back through LanguageSettings.
        var settings = File.ReadAllText(AppSettingsStorage.GetSettingsFilePath());
        Assert.Contains("\"Dark\"", settings);
        Assert.Equal("de", LanguageSettings.LoadLanguage());
    }

    [AvaloniaFact]
    public void ToolbarAndStatusBarVisibility_IsSavedAndRestoredOnTheNextStart()
    {
        var window = new MainWindow();
        // IsChecked is set before each click so that the handler sees the new state. The second
        // window is only constructed, so the saved values must be applied at construction.
        window.ToolbarMenuItem.IsChecked = false;
        Click(window.ToolbarMenuItem);
        window.StatusBarMenuItem.IsChecked = true;
        Click(window.StatusBarMenuItem);

        var next = new MainWindow();

        Assert.False(next.Toolbar.IsVisible);
        Assert.False(next.ToolbarMenuItem.IsChecked);
        Assert.True(next.StatusMatchBar.IsVisible);
    }

    [AvaloniaFact]
    public void Settings_RoundTripThroughTheSettingsClasses_KeepingEachOthersKeys()
    {
        // Each setter writes its own key into the shared file. Loading every value afterwards
        // shows that no save overwrote the others' keys.
        LanguageSettings.SaveLanguage("cs");
        ViewLayoutSettings.SaveStatusBarVisible(false);
        SharedScrollSettings.SaveSharedScrollEnabled(false);
        UpdateCheckSettings.AddIgnoredVersion("2.1.0.7");
        ThemeSettings.SaveThemeVariant("Dark");

        Assert.Equal("cs", LanguageSettings.LoadLanguage());
        Assert.False(ViewLayoutSettings.LoadStatusBarVisible());
        Assert.False(SharedScrollSettings.LoadSharedScrollEnabled());
        // Versions are kept as major.minor.build.
        Assert.True(UpdateCheckSettings.IsVersionIgnored("2.1.0"));
        // Theme loading compares with hidden names (see README), so a saved theme reads back as
        // the default variant.
        Assert.Equal(ThemeVariant.Default, DesktopApp.ToThemeVariant(ThemeSettings.LoadThemeVariant()));
    }

    /// <summary>
    /// Saves a project comparing two JSON snapshots: customer differs, orders is the same,
    /// only_src and only_dst are on one side each.
    /// </summary>
    private static string CreateProject(string folder)
    {
        // Builds a table with empty index, constraint and trigger lists and integer columns
        // numbered from 1 in argument order. For example, Table("customer", "id", "email") puts id
        // at position 1 and email at position 2.
        static TableMetadata Table(string name, params string[] columns) => new()
        {
            SchemaName = "public",
            TableName = name,
            Indexes = [],
            Constraints = [],
            Triggers = [],
            Columns = columns.Select((column, i) => new ColumnMetadata { SchemaName = "public", TableName = name, ColumnName = column, DataType = "integer", OrdinalPosition = i + 1 }).ToList(),
        };

        var source = Path.Combine(folder, "source.json");
        var destination = Path.Combine(folder, "destination.json");
        // Each file holds a one-element array of schemas serialized with ToJson. customer has
        // email only in the source.
        File.WriteAllText(source, new[] { new SchemaMetadata { SchemaName = "public", Tables = [Table("customer", "id", "email"), Table("orders", "id"), Table("only_src", "id")] } }.ToJson());
        File.WriteAllText(destination, new[] { new SchemaMetadata { SchemaName = "public", Tables = [Table("customer", "id"), Table("orders", "id"), Table("only_dst", "id")] } }.ToJson());

        // This overload compares the two snapshot files as PostgreSQL metadata.
        var project = CompareProject.Create(source, destination, DatabaseType.PostgreSQL, DatabaseType.PostgreSQL, new MetadataOptions());
        // The connection properties are set through a cast to DatabaseConnection. The destination
        // name shop_prod is what the status bar later shows.
        foreach (var (connection, name) in new[] { (project.SourceDatabaseConnection, "shop_dev"), (project.DestinationDatabaseConnection, "shop_prod") })
        {
            // The PostgreSQL explorer builds its connection string even for snapshots, and wants a port.
            ((DatabaseConnection)connection).Port = 5432;
            ((DatabaseConnection)connection).DatabaseName = name;
        }

        // The project is reloaded before SaveAs so that it is compared when saved.
        project.Reload();
        var projectFile = Path.Combine(folder, "compare.bdfJson");
        project.SaveAs(projectFile);
        return projectFile;
    }
}
