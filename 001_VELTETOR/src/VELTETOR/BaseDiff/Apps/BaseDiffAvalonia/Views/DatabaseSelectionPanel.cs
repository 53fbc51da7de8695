/*
 * Code-behind for one database selection panel, acting on the DatabaseSelectionViewModel found in
 * its DataContext. Its click handlers open platform file pickers and write the chosen local path
 * into the view model: either a JSON file path or, for SQLite, a database file as the server name.
 * The owning window calls SynchronizeDatabaseNameComboFromViewModel after an A/B swap to realign
 * the combo box. Schema export asks for a save location and hands the path to the view model.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using App.Text;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.ViewModels;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;

#nullable enable
namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views;

public partial class DatabaseSelectionPanel : UserControl
{

    public DatabaseSelectionPanel()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Null when DataContext is missing or of another type; the handlers check this before acting.
    /// </summary>
    private DatabaseSelectionViewModel? Vm => DataContext as DatabaseSelectionViewModel;

    private async void BrowseFile_Click(object? sender, RoutedEventArgs e)
    {
        var topLevel = TopLevel.GetTopLevel(this);
        // Without a top-level window and its storage provider no picker can be shown, so the click
        // is ignored.
        if (topLevel?.StorageProvider == null || Vm == null)
            return;

        var filePicker = new FilePickerOpenOptions
        {
            Title = StringTable.DatabaseConnectionsWindow_BrowseFilePickerTitle,
            AllowMultiple = false,
            FileTypeFilter = new[]
            {
                new FilePickerFileType(StringTable.DatabaseConnectionsWindow_BrowseFileFilterJsonFiles)
                {
                    Patterns = new[] { StringTable.DatabaseConnectionsWindow_BrowseFilePatternJson },
                },
            },
        };

        var files = await topLevel.StorageProvider.OpenFilePickerAsync(filePicker);
        // A cancelled picker returns no files, and the current path is left unchanged.
        if (files.Count > 0)
        {
            // Files that have no local file-system path are skipped.
            var path = files[0].TryGetLocalPath();
            if (path != null)
            {
                Vm.DatabaseJsonFilePath = path;
            }
        }
    }

    private async void BrowseJson_Click(object? sender, RoutedEventArgs e)
    {
        // Reuses the same single-file JSON picker as the file browse button.
        BrowseFile_Click(sender, e);
    }

    private async void BrowseServer_Click(object? sender, RoutedEventArgs e)
    {
        // Server browsing applies only to SQLite, where the server name is a file path.
        if (Vm == null || Vm.DatabaseType != DatabaseType.Sqlite)
            return;

        var topLevel = TopLevel.GetTopLevel(this);
        if (topLevel?.StorageProvider == null || Vm == null)
            return;

        var filePicker = new FilePickerOpenOptions
        {
            Title = StringTable.FilePicker_SQLiteOpenTitle,
            AllowMultiple = false,
            FileTypeFilter = new[]
            {
                new FilePickerFileType(StringTable.FilePicker_SQLiteFileType)
                {
                    Patterns = new[] { StringTable.FilePicker_SQLitePattern },
                },
            },
        };

        var files = await topLevel.StorageProvider.OpenFilePickerAsync(filePicker);
        if (files.Count > 0)
        {
            var path = files[0].TryGetLocalPath();
            if (path != null)
            {
                Vm.ServerName = path;
                // ServerName is set first, so the validation callback sees the newly picked path.
                Vm.OnServerNameValidated();
            }
        }
    }

    private void DatabaseNamesCombo_GotFocus(object? sender, Avalonia.Input.FocusChangedEventArgs e)
    {
        Vm?.OnDatabaseNamesFocus();
    }

    /// <summary>
    /// Picks the dropdown item that matches <see cref="DatabaseSelectionViewModel.DatabaseName"/> (ignoring case)
    /// after an A/B swap; falls back to <see cref="DatabaseSelectionViewModel.ForceDatabaseNameText"/> when there
    /// is no list entry.
    /// </summary>
    public void SynchronizeDatabaseNameComboFromViewModel()
    {
        if (DataContext is not DatabaseSelectionViewModel vm
            || this.FindControl<ComboBox>("DatabaseNamesCombo") is not { } combo)
            return;

        // Trimmed so that surrounding spaces don't prevent a list match; a null name is treated as
        // empty.
        var want = (vm.DatabaseName ?? string.Empty).Trim();
        // An empty name clears both the typed text and the selection.
        if (want.Length == 0)
        {
            combo.Text = string.Empty;
            combo.SelectedItem = null;
            return;
        }

        // Example: DatabaseName " sales " becomes "sales" and matches the list entry "Sales". The
        // combo then selects "Sales" and shows that exact spelling.
        var match = vm.DatabaseNames.FirstOrDefault(
            n => string.Equals(n, want, StringComparison.OrdinalIgnoreCase));
        if (match is not null)
        {
            // Runs before the combo's selection changes, so the view model is updated first.
            vm.CoerceDatabaseNameToListItemReference();
            combo.SelectedItem = match;
            combo.Text = match;
            return;
        }

        // When no list entry matches, the trimmed text is pushed into the view model and the combo
        // shows it. If DatabaseName comes back null, the combo falls back to the trimmed text.
        vm.ForceDatabaseNameText(want);
        combo.SelectedItem = vm.DatabaseName;
        combo.Text = vm.DatabaseName ?? want;
    }

    private async void ExportSchema_Click(object? sender, RoutedEventArgs e)
    {
        await ExportSchemaAsync();
    }

    public async Task ExportSchemaAsync()
    {
        if (Vm == null)
            return;

        var topLevel = TopLevel.GetTopLevel(this);
        if (topLevel?.StorageProvider == null)
            return;

        var saveOptions = new FilePickerSaveOptions
        {
            Title = StringTable.FilePicker_ExportSchemaTitle,
            DefaultExtension = StringTable.FilePicker_ExportSchemaDefaultExt,
            FileTypeChoices = new[]
            {
                new FilePickerFileType(StringTable.DatabaseConnectionsWindow_BrowseFileFilterJsonFiles)
                {
                    Patterns = new[] { StringTable.DatabaseConnectionsWindow_BrowseFilePatternJson },
                },
            },
            SuggestedFileName = $"{Vm.DatabaseName}{StringTable.ExportSchema_SuggestedFileNameSuffix}",
        };

        var file = await topLevel.StorageProvider.SaveFilePickerAsync(saveOptions);
        // A cancelled save dialog returns null, and nothing is exported.
        if (file != null)
        {
            var path = file.TryGetLocalPath();
            if (path != null)
            {
                // The path is passed to the view model for writing only when the chosen file
                // resolves to a local path.
                Vm.ExportSchemaToFile(path);
            }
        }
    }
}
