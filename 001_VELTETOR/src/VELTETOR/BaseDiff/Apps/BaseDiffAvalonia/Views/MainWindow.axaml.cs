using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Avalonia.Styling;
using Microsoft.Extensions.Logging;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Logging;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Settings;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Updates;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.ViewModels.Compare;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.ScriptGenerator;
using VELTETOR.BaseDiff.ScriptGenerator.Utils;
using StringTable = App.Text.StringTable;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views;

/// <summary>
/// The program's main window: menu, toolbar, status bar and the compare view of the open project.
/// </summary>
public partial class MainWindow : Window
{
    private static readonly ILogger logger = LoggerManager.GetLogger(typeof(MainWindow));

    public MainWindow()
    {
        InitializeComponent();
        Title = AppInfo.APPLICATION_NAME;

        ToolbarMenuItem.IsChecked = Toolbar.IsVisible = ViewLayoutSettings.LoadToolbarVisible();
        StatusBarMenuItem.IsChecked = StatusMatchBar.IsVisible = ViewLayoutSettings.LoadStatusBarVisible();
        ShowThemeChecks(Application.Current?.RequestedThemeVariant ?? ThemeVariant.Default);
        ShowProject();
        ShowComparison();
    }

    /// <summary>
    /// The open compare project, or null before one is opened.
    /// </summary>
    public ICompareProject? CompareProject { get; private set; }

    #region Project

    /// <summary>
    /// Opens a saved compare project and shows the comparison saved in it; a failure is logged
    /// (and so shown) and keeps the project that was open.
    /// </summary>
    public async Task OpenProjectAsync(string path)
    {
        if (!File.Exists(path))
        {
            logger.LogWarning(Lang.Resources.Log_Warning_ProjectFileMissing, path);
            return;
        }

        try
        {
            var project = ScriptGenerator.CompareProject.Load(path);
            // The saved schemas and object scripts are joined to their explorers without
            // connecting to the databases; Refresh reads them again.
            await Task.Run(() => project.Reload(offlineMode: true));
            CompareProject = project;
            ShowProject();
            ShowComparison();
        }
        catch (Exception ex)
        {
            logger.LogError(ex, Lang.Resources.Dialog_OpenProject);
        }
    }

    /// <summary>
    /// Asks for the connections of a new comparison, or edits those of the given project; after
    /// Compare both sides are read and compared, and the comparison is shown.
    /// </summary>
    public async Task EditConnectionsAsync(ICompareProject? seedProject)
    {
        var dialog = new DatabaseConnectionsWindow(seedProject);
        await dialog.ShowDialog(this);
        // The project is set only by Compare; a cancelled dialog leaves it null.
        if (dialog.ViewModel.CompareProject is not { } project)
            return;

        try
        {
            await Task.Run(() => project.Reload());
            CompareProject = project;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, Lang.Resources.Dialog_Compare);
        }

        ShowProject();
        ShowComparison();
    }

    private async void New_Click(object? sender, RoutedEventArgs e)
    {
        await EditConnectionsAsync(null);
    }

    private async void EditConnection_Click(object? sender, RoutedEventArgs e)
    {
        if (CompareProject != null)
            await EditConnectionsAsync(CompareProject);
    }

    private void ShowProject()
    {
        var project = CompareProject;
        var hasProject = project != null;
        foreach (var control in new Control[] { SaveMenuItem, SaveAsMenuItem, ExportSourceMenuItem, ExportDestinationMenuItem, OptionsMenuItem, GenerateMenuItem, RefreshMenuItem, UpdateCacheMenuItem, SaveButton, SaveAsButton, EditConnectionButton, OptionsButton, GenerateButton, RefreshButton, CacheButton, SearchBox, SearchButton })
        {
            control.IsEnabled = hasProject;
        }

        Title = hasProject && !string.IsNullOrEmpty(project!.CompareProjectFilePath)
            ? $"{AppInfo.APPLICATION_NAME} - {Path.GetFileName(project.CompareProjectFilePath)}"
            : AppInfo.APPLICATION_NAME;

        StatusProjectText.Text = $"{Lang.Resources.Status_Project} {project?.CompareProjectFilePath}";
        StatusSourceDatabaseText.Text = $"{Lang.Resources.Status_SourceDatabase} {project?.SourceDatabaseConnection?.DatabaseName}";
        StatusDestinationDatabaseText.Text = $"{Lang.Resources.Status_DestinationDatabase} {project?.DestinationDatabaseConnection?.DatabaseName}";
        var now = DateTime.Now;
        StatusDateText.Text = $"{Lang.Resources.Status_Date} {(hasProject ? now.ToShortDateString() : null)}";
        StatusTimeText.Text = $"{Lang.Resources.Status_Time} {(hasProject ? now.ToShortTimeString() : null)}";
    }

    /// <summary>
    /// Shows the open project's comparison in the compare view, or an empty compare view.
    /// </summary>
    private void ShowComparison()
    {
        ComparerPanel.DataContext = CompareProject == null ? null : new DatabaseComparerViewModel(CompareProject);
    }

    private async void Open_Click(object? sender, RoutedEventArgs e)
    {
        var files = await StorageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = Lang.Resources.Dialog_OpenProject,
            AllowMultiple = false,
            FileTypeFilter = [ProjectFileType()],
        });
        var path = files.Count > 0 ? files[0].TryGetLocalPath() : null;
        if (path != null)
            await OpenProjectAsync(path);
    }

    private void Save_Click(object? sender, RoutedEventArgs e)
    {
        if (CompareProject == null)
            return;

        // A project that was never saved asks for its file first.
        if (string.IsNullOrEmpty(CompareProject.CompareProjectFilePath))
        {
            SaveAs_Click(sender, e);
            return;
        }

        SaveProjectAs(CompareProject.CompareProjectFilePath);
    }

    private async void SaveAs_Click(object? sender, RoutedEventArgs e)
    {
        if (CompareProject == null)
            return;

        var file = await StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            Title = Lang.Resources.Menu_File_SaveAs,
            DefaultExtension = Constants.ProjectFileExtension.TrimStart('.'),
            FileTypeChoices = [ProjectFileType()],
            SuggestedFileName = Path.GetFileName(CompareProject.CompareProjectFilePath),
        });
        var path = file?.TryGetLocalPath();
        if (path != null)
            SaveProjectAs(path);
    }

    /// <summary>
    /// Writes the open project to the given file, which becomes its file.
    /// </summary>
    public void SaveProjectAs(string path)
    {
        try
        {
            CompareProject!.SaveAs(path);
            ShowProject();
        }
        catch (Exception ex)
        {
            logger.LogError(ex, Lang.Resources.Menu_File_SaveAs);
        }
    }

    private static FilePickerFileType ProjectFileType() =>
        new(Lang.Resources.Dialog_OpenProject_Filter) { Patterns = [AppInfo.COMPARE_PROJECT_FILE_GLOB] };

    private async void ExportSource_Click(object? sender, RoutedEventArgs e)
    {
        await ExportSchemaAsync(CompareProject?.SourceSchemas, CompareProject?.SourceDatabaseConnection);
    }

    private async void ExportDestination_Click(object? sender, RoutedEventArgs e)
    {
        await ExportSchemaAsync(CompareProject?.DestinationSchemas, CompareProject?.DestinationDatabaseConnection);
    }

    /// <summary>
    /// Saves one side's schemas as a JSON snapshot, the file a comparison can read instead of the
    /// database.
    /// </summary>
    private async Task ExportSchemaAsync(IEnumerable<SchemaMetadata>? schemas, IDatabaseConnection? connection)
    {
        if (schemas == null)
            return;

        var file = await StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            Title = StringTable.FilePicker_ExportSchemaTitle,
            DefaultExtension = StringTable.FilePicker_ExportSchemaDefaultExt,
            FileTypeChoices =
            [
                new FilePickerFileType(StringTable.DatabaseConnectionsWindow_BrowseFileFilterJsonFiles)
                {
                    Patterns = [StringTable.DatabaseConnectionsWindow_BrowseFilePatternJson],
                },
            ],
            SuggestedFileName = $"{connection?.DatabaseName}{StringTable.ExportSchema_SuggestedFileNameSuffix}",
        });
        var path = file?.TryGetLocalPath();
        if (path == null)
            return;

        try
        {
            File.WriteAllText(path, schemas.ToArray().ToJson(), ScriptGenerator.CompareProject.ENCODING);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, Lang.Resources.Dialog_ExportSchema_Title);
        }
    }

    private void Exit_Click(object? sender, RoutedEventArgs e)
    {
        Close();
    }

    #endregion

    #region View

    private void ToolbarMenuItem_Click(object? sender, RoutedEventArgs e)
    {
        Toolbar.IsVisible = ToolbarMenuItem.IsChecked;
        ViewLayoutSettings.SaveToolbarVisible(Toolbar.IsVisible);
    }

    private void StatusBarMenuItem_Click(object? sender, RoutedEventArgs e)
    {
        StatusMatchBar.IsVisible = StatusBarMenuItem.IsChecked;
        ViewLayoutSettings.SaveStatusBarVisible(StatusMatchBar.IsVisible);
    }

    /// <summary>
    /// The one AI chat window, while it is open.
    /// </summary>
    internal AiChatWindow? AiChatWindow { get; private set; }

    /// <summary>
    /// Opens the AI chat, or brings the open one to the front.
    /// </summary>
    private void AiChat_Click(object? sender, RoutedEventArgs e)
    {
        if (AiChatWindow != null)
        {
            AiChatWindow.Activate();
            return;
        }

        AiChatWindow = new AiChatWindow();
        AiChatWindow.Closed += (_, _) => AiChatWindow = null;
        AiChatWindow.Show();
    }

    private async void AiChatSettings_Click(object? sender, RoutedEventArgs e)
    {
        await new AiChatSettingsWindow().ShowDialog<bool>(this);
    }

    #endregion

    #region Tools

    private async void Options_Click(object? sender, RoutedEventArgs e)
    {
        if (CompareProject?.MetadataOptions is MetadataOptions options)
        {
            await new OptionsWindow(options).ShowDialog(this);
        }
    }

    /// <summary>
    /// Reads both sides again from their databases or snapshot files and compares them anew.
    /// </summary>
    private async void Refresh_Click(object? sender, RoutedEventArgs e)
    {
        var project = CompareProject;
        if (project == null)
            return;

        try
        {
            await Task.Run(() => project.Reload());
        }
        catch (Exception ex)
        {
            logger.LogError(ex, Lang.Resources.Menu_Tools_Refresh);
        }

        ShowProject();
        ShowComparison();
    }

    /// <summary>
    /// Shows the update script of the checked objects in the script viewer.
    /// </summary>
    private async void Generate_Click(object? sender, RoutedEventArgs e)
    {
        if (ComparerPanel.DataContext is DatabaseComparerViewModel viewModel)
            await viewModel.GenerateUpdateScriptCommand.ExecuteAsync(null);
    }

    /// <summary>
    /// Edits every update script item in the project's cache.
    /// </summary>
    private async void UpdateCache_Click(object? sender, RoutedEventArgs e)
    {
        if (ComparerPanel.DataContext is DatabaseComparerViewModel viewModel)
            await viewModel.OpenUpdateScriptsEditorCommand.ExecuteAsync(null);
    }

    /// <summary>
    /// Opens the query tool on the destination database with the first table whose name holds the
    /// search text selected.
    /// </summary>
    private void Search_Click(object? sender, RoutedEventArgs e)
    {
        var project = CompareProject;
        if (project?.DestinationMetadataExplorer == null || string.IsNullOrWhiteSpace(SearchBox.Text))
            return;

        var queryTool = new QueryToolWindow();
        queryTool.SetData(project.DestinationMetadataExplorer, project.DestinationSchemas);
        queryTool.SearchTable(SearchBox.Text);
        queryTool.Show(this);
    }

    #endregion

    #region Settings

    private void ThemeLight_Click(object? sender, RoutedEventArgs e) => SetTheme(ThemeVariant.Light);

    private void ThemeDark_Click(object? sender, RoutedEventArgs e) => SetTheme(ThemeVariant.Dark);

    private void ThemeDefault_Click(object? sender, RoutedEventArgs e) => SetTheme(ThemeVariant.Default);

    private void SetTheme(ThemeVariant variant)
    {
        App.ApplyTheme((string)variant.Key);
        ThemeSettings.SaveThemeVariant((string)variant.Key);
        ShowThemeChecks(variant);
    }

    private void ShowThemeChecks(ThemeVariant variant)
    {
        ThemeLightMenuItem.IsChecked = variant == ThemeVariant.Light;
        ThemeDarkMenuItem.IsChecked = variant == ThemeVariant.Dark;
        ThemeDefaultMenuItem.IsChecked = variant != ThemeVariant.Light && variant != ThemeVariant.Dark;
    }

    private void LanguageEn_Click(object? sender, RoutedEventArgs e) => SetLanguage("en");

    private void LanguageCs_Click(object? sender, RoutedEventArgs e) => SetLanguage("cs");

    private void LanguageDe_Click(object? sender, RoutedEventArgs e) => SetLanguage("de");

    /// <summary>
    /// Sets and saves the language, then replaces this window with a new one in that language that
    /// shows the same project.
    /// </summary>
    private void SetLanguage(string languageCode)
    {
        App.ApplyLanguage(languageCode);
        LanguageSettings.SaveLanguage(languageCode);

        var next = new MainWindow
        {
            CompareProject = CompareProject,
            WindowState = WindowState,
            Position = Position,
            Width = Width,
            Height = Height,
            WindowStartupLocation = WindowStartupLocation.Manual,
        };
        next.ShowProject();
        next.ShowComparison();
        if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            desktop.MainWindow = next;
        next.Show();
        Close();
    }

    #endregion

    #region Help

    /// <summary>
    /// Asks the update feed at once; a newer version, even one that was ignored, shows the update
    /// dialog.
    /// </summary>
    private async void CheckForUpdates_Click(object? sender, RoutedEventArgs e)
    {
        var update = await UpdateChecker.CheckForUpdatesAsync(showDialogAutomatically: false, this);
        if (update is { } found)
            await UpdateDialog.ShowAsync(this, found.updateInfo, found.downloadUrl);
    }

    #endregion
}
