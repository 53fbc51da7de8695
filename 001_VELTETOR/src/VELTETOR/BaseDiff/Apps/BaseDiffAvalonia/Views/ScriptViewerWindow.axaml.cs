/*
 * Previews a generated SQL update script for the checked objects and the chosen destination
 * schemas, and lets the user copy it, save it, export it as separate files, or run it against the
 * destination database. SetData must be called before the window opens, because OnWindowOpened
 * does nothing without a project. On open, the window fills the schema list, attaches highlighting
 * and generates the first preview. Each later schema checkbox toggle regenerates the preview on a
 * thread-pool task, and a generation counter drops results that are no longer current. SetBusy
 * shows the overlay and disables the action buttons and the schema list while a generation or
 * execution is running.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using App;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using AvaloniaEdit;
using AvaloniaEdit.TextMate;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Logging;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Interop;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Interop.Clipboard;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Models;
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.ScriptGenerator;
using Microsoft.Extensions.Logging;
using TextMateSharp.Grammars;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views;

public partial class ScriptViewerWindow : Window
{
    private static readonly ILogger Logger = LoggerManager.GetLogger(typeof(ScriptViewerWindow));

    /// <summary>
    /// Set by SetData. Every handler returns early while this is null.
    /// </summary>
    private ICompareProject? _compareProject;
    /// <summary>
    /// Object names passed to the generator as seeds. SetData stores an empty array when it is
    /// given null.
    /// </summary>
    private string[] _checkedObjectNames = Array.Empty<string>();
    /// <summary>
    /// Bound as the schema list's items. Each item's PropertyChanged drives regeneration.
    /// </summary>
    private readonly ObservableCollection<SchemaNameItem> _schemaNames = new();

    /// <summary>
    /// Incremented for each diff-preview load; async results apply only when still current.
    /// </summary>
    private int _previewGenerationId;

    /// <summary>
    /// Mirrors the overlay state, so the finally block in OnExecuteClick clears busy only when it
    /// is still set.
    /// </summary>
    private bool _isBusy;

    public ScriptViewerWindow()
    {
        InitializeComponent();
        SchemaListBox.ItemsSource = _schemaNames;
        CopyButton.Click += OnCopyClick;
        SaveButton.Click += OnSaveClick;
        ExportButton.Click += OnExportSeparateClick;
        ExecuteButton.Click += OnExecuteClick;
        KeyDown += OnKeyDown;
        WindowKeyBinding.BindEnterKey(this, null);
        Opened += OnWindowOpened;
        // The window opens with the overlay shown and the actions disabled. The first preview load
        // clears this state.
        SetBusy(true, Lang.Resources.ScriptViewer_GenerateBusy_Label);
    }

    public void SetData(ICompareProject compareProject, string[] checkedObjectNames)
    {
        // A null project throws here, while null object names fall back to an empty array.
        _compareProject = compareProject ?? throw new ArgumentNullException(nameof(compareProject));
        _checkedObjectNames = checkedObjectNames ?? Array.Empty<string>();
    }

    private async void OnWindowOpened(object? sender, EventArgs e)
    {
        if (_compareProject == null)
            return;

        // Schemas must be loaded before generating, because LoadSqlTextScriptAsync reads the
        // checked schemas from _schemaNames.
        LoadSchemaNames();
        AttachScriptHighlighting();
        await LoadSqlTextScriptAsync();
    }

    /// <summary>
    /// Enables AvalonEdit syntax highlighting (SQL). Applied when the window opens.
    /// </summary>
    private void AttachScriptHighlighting()
    {
        if (ScriptEditor == null)
            return;

        try
        {
            // Uses the Dark Plus theme and picks the SQL grammar by the ".sql" extension.
            var registryOptions = new RegistryOptions(ThemeName.DarkPlus);

            var installation = ScriptEditor.InstallTextMate(registryOptions);
            var language = registryOptions.GetLanguageByExtension(".sql");

            installation.SetGrammar(registryOptions.GetScopeByLanguageId(language.Id));
        }
        catch
        {
            // Scope/theme missing — plain text remains
        }

        // Runs even when grammar setup failed, so the editor behaviors are attached regardless of
        // highlighting.
        SqlTextEditorBehaviors.AttachIfNeeded(ScriptEditor);
    }

    private void LoadSchemaNames()
    {
        _schemaNames.Clear();
        // With no destination schemas the list stays empty, so generation receives an empty schema
        // array.
        if (_compareProject?.DestinationSchemas == null)
            return;

        foreach (string schemaName in _compareProject.GetAllSchemas())
        {
            // IsChecked is set in the initializer before the handler is subscribed, so filling the
            // list triggers no regeneration. Every schema starts checked.
            var item = new SchemaNameItem { SchemaName = schemaName, IsChecked = true };
            item.PropertyChanged += OnSchemaNameChanged;
            _schemaNames.Add(item);
        }

        // Shows the number of schemas listed, not the number that are checked.
        SchemaCountText.Text = string.Format(Lang.Resources.ScriptViewer_SchemaNamesFormat, _schemaNames.Count);
    }

    private async void OnSchemaNameChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(SchemaNameItem.IsChecked))
            await LoadSqlTextScriptAsync();
    }

    private string[] GetCheckedSchemaNames()
    {
        return _schemaNames
            .Where(s => s.IsChecked)
            .Select(s => s.SchemaName)
            .ToArray();
    }

    private void SetBusy(bool busy, string? message)
    {
        // A null or empty message keeps the previous text, which is how callers clearing busy
        // state pass null.
        if (!string.IsNullOrEmpty(message))
            BusyText.Text = message;

        _isBusy = busy;
        BusyOverlay.IsVisible = busy;
        CopyButton.IsEnabled = !busy;
        SaveButton.IsEnabled = !busy;
        ExportButton.IsEnabled = !busy;
        ExecuteButton.IsEnabled = !busy;
        SchemaListBox.IsEnabled = !busy;
    }

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        // Only an exact Control modifier matches, so Ctrl+Shift+S is ignored.
        if (e.KeyModifiers == KeyModifiers.Control && e.Key == Key.S)
        {
            e.Handled = true;
            _ = SaveScriptToFileAsync();
        }
    }

    private async void OnCopyClick(object? sender, RoutedEventArgs e)
    {
        try
        {
            // Copies the editor's current text, including any manual edits.
            var text = ScriptEditor.Document.Text ?? string.Empty;
            await SetClipboardTextAsync(text);
            Logger.LogInformation(Lang.Resources.ScriptViewer_Log_ScriptSavedClipboard);
        }
        catch (Exception ex)
        {
            // Clipboard failures are only logged, with no dialog shown.
            Logger.LogError(ex, Lang.Resources.ScriptViewer_ErrorSaveScriptClipboard);
        }
    }

    private Task SetClipboardTextAsync(string text)
    {
        return ClipboardTextUtil.SetUnicodeTextAsync(this, text);
    }

    private async void OnSaveClick(object? sender, RoutedEventArgs e)
    {
        await SaveScriptToFileAsync();
    }

    private async Task SaveScriptToFileAsync()
    {
        var topLevel = TopLevel.GetTopLevel(this);
        // The project is required here because it supplies the database name for the suggested
        // file name.
        if (topLevel?.StorageProvider == null || _compareProject == null)
            return;

        var options = new FilePickerSaveOptions
        {
            Title = Lang.Resources.ScriptViewer_SaveToFile,
            DefaultExtension = ".sql",
            FileTypeChoices = new[]
            {
                new FilePickerFileType(Lang.Resources.ScriptViewer_FileTypeSqlScript)
                {
                    Patterns = new[] { "*.sql" },
                },
            },
            SuggestedFileName = GetSuggestedScriptFileName(_compareProject.DestinationDatabaseConnection?.DatabaseName),
        };

        IStorageFile? file = await topLevel.StorageProvider.SaveFilePickerAsync(options);
        // TryGetLocalPath yields null for storage without a local path, and then nothing is
        // written.
        string? path = file?.TryGetLocalPath();
        if (string.IsNullOrEmpty(path))
            return;

        try
        {
            var encoding = CompareProject.ENCODING;
            // Writes the editor content as shown, not a fresh generation, using the project's
            // encoding.
            await File.WriteAllTextAsync(path, ScriptEditor.Document.Text ?? string.Empty, encoding);
            Logger.LogInformation(Lang.Resources.ScriptViewer_Log_ScriptSavedFile);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, Lang.Resources.ScriptViewer_ErrorSaveScriptFile);
        }
    }

    /// <summary>
    /// Writes the script as separate files into a chosen folder, then offers to open that folder.
    /// </summary>
    private async void OnExportSeparateClick(object? sender, RoutedEventArgs e)
    {
        var topLevel = TopLevel.GetTopLevel(this);
        if (topLevel?.StorageProvider == null || _compareProject?.UpdateScriptGenerator == null)
            return;

        var folders = await topLevel.StorageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions
        {
            Title = Lang.Resources.ScriptViewer_FolderPickerExportTitle,
        });
        // Only the first picked folder is used.
        string? folderPath = folders.Count > 0 ? folders[0].TryGetLocalPath() : null;
        if (string.IsNullOrEmpty(folderPath))
            return;

        try
        {
            // The generator receives object and schema names rather than the editor text, so
            // manual edits in the editor are not part of the export.
            await _compareProject.UpdateScriptGenerator.GenerateToSeparatelyFilesAsync(
                folderPath,
                _checkedObjectNames,
                GetCheckedSchemaNames());

            string question = Lang.Resources.ScriptViewer_OpenFolderQuestion;
            if (await MessageDialog
                    .ShowYesNo(
                        this,
                        question,
                        Lang.Resources.ScriptViewer_Title,
                        MessageDialogKind.Information)
                && !string.IsNullOrEmpty(folderPath))
            {
                // The delay and the ApplicationIdle priority make the folder launch run after the
                // dialog has closed and pending UI work is processed.
                await Task.Delay(150);
                await Dispatcher.UIThread.InvokeAsync(
                    () => OpenFolderInExplorer(folderPath),
                    DispatcherPriority.ApplicationIdle);
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, Lang.Resources.ScriptViewer_ErrorScriptSeparateFile);
        }
    }

    private async void OnExecuteClick(object? sender, RoutedEventArgs e)
    {
        if (_compareProject?.DestinationMetadataExplorer == null)
            return;

        var sqlText = ScriptEditor.Document.Text ?? string.Empty;
        // Empty or whitespace-only scripts are not sent to the database.
        if (string.IsNullOrWhiteSpace(sqlText))
            return;

        bool confirmed = await MessageDialog.ShowYesNo(
            this,
            Lang.Resources.ScriptViewer_ExecuteConfirmMessage,
            Lang.Resources.ScriptViewer_ExecuteConfirmTitle,
            MessageDialogKind.Warning);

        if (!confirmed)
            return;

        SetBusy(true, Lang.Resources.ScriptViewer_ExecuteBusy_Label);
        try
        {
            // Awaiting an empty action at Loaded priority lets queued layout and render work, such
            // as showing the overlay, run before the query starts.
            await Dispatcher.UIThread.InvokeAsync(() => { }, DispatcherPriority.Loaded);
            var metadataExplorer = _compareProject.DestinationMetadataExplorer;
            var sqlToExecute = sqlText;
            // The query runs on the thread pool. Its result is disposed immediately without being
            // read.
            await Task.Run(() =>
            {
                using (metadataExplorer.ExecuteQuery(sqlToExecute))
                {
                }
            }).ConfigureAwait(true);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, Lang.Resources.ScriptViewer_ErrorExecutingScript);
            // Returning here skips the success log, but the finally block still clears busy.
            return;
        }
        finally
        {
            if (_isBusy)
                SetBusy(false, null);
        }

        Logger.LogInformation(Lang.Resources.ScriptViewer_ScriptApplied);
    }

    /// <summary>
    /// Builds "&lt;database&gt;.sql". For example, " sales/eu. " trims to "sales/eu.", the invalid
    /// '/' becomes "sales_eu.", trimming edge dots, underscores and spaces gives "sales_eu", and
    /// the result is "sales_eu.sql". A name reduced to nothing, such as "...", gives "script.sql".
    /// </summary>
    private static string GetSuggestedScriptFileName(string? databaseName)
    {
        if (string.IsNullOrWhiteSpace(databaseName))
            return "script" + ".sql";

        string name = databaseName.Trim();
        foreach (char c in Path.GetInvalidFileNameChars())
            name = name.Replace(c, '_');

        name = name.Trim('.', '_', ' ');
        if (string.IsNullOrEmpty(name))
            return "script" + ".sql";

        return name + ".sql";
    }

    private static void OpenFolderInExplorer(string path)
    {
        if (string.IsNullOrWhiteSpace(path) || !Directory.Exists(path))
            return;

        // On Windows, Explorer receives the quoted path with trailing backslashes removed. On
        // other systems, the folder is opened through the shell.
        if (OperatingSystem.IsWindows())
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = "explorer.exe",
                Arguments = "\"" + path.TrimEnd('\\') + "\"",
                UseShellExecute = true
            });
        }
        else
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = path,
                UseShellExecute = true,
                Verb = "open"
            });
        }
    }

    /// <summary>Rebuilds the in-memory diff preview from the selected objects and schemas.</summary>
    private async Task LoadSqlTextScriptAsync()
    {
        if (_compareProject?.UpdateScriptGenerator == null)
            return;

        // Worked example: load A takes generation 1, and a schema toggle then starts load B with
        // generation 2. When A finishes, 1 differs from 2, so A's SQL, errors and busy reset are
        // all dropped. B then applies its text and clears busy.
        int myGeneration = ++_previewGenerationId;
        SetBusy(true, Lang.Resources.ScriptViewer_GenerateBusy_Label);

        try
        {
            // Lets the busy overlay render before generation starts.
            await Dispatcher.UIThread.InvokeAsync(() => { }, DispatcherPriority.Loaded);
            // The inputs are captured on the UI thread so the background task does not read the
            // observable collection.
            var seeds = _checkedObjectNames;
            var schemaNames = GetCheckedSchemaNames();
            var gen = _compareProject.UpdateScriptGenerator;
            string sql = await Task.Run(() => gen.Generate(seeds, schemaNames)).ConfigureAwait(true);
            if (myGeneration != _previewGenerationId)
                return;

            // Replaces the editor text while keeping the caret position.
            SqlTextEditorBehaviors.SetDocumentTextPreserveCaret(ScriptEditor, sql);
        }
        catch (Exception ex)
        {
            if (myGeneration == _previewGenerationId)
            {
                Logger.LogError(ex, Lang.Resources.ScriptViewer_ErrorLoadScriptViewer);
                // A failed current generation leaves the editor empty instead of showing stale
                // SQL.
                SqlTextEditorBehaviors.SetDocumentTextPreserveCaret(ScriptEditor, string.Empty);
            }
        }
        finally
        {
            if (myGeneration == _previewGenerationId)
                SetBusy(false, null);
        }
    }
}
