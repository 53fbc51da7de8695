/*
 * Shows a migration item's generated script read-only and keeps an editable custom query in step
 * with the item's UpdateScriptCustom. SetData loads the item and an optional compare project, sets
 * which buttons are visible and fills both editors. Most code that sets the custom editor text
 * raises _suppressCustomChange so OnCustomTextChanged skips it, while user typing writes through
 * to the item and refreshes the button states. An AI translation controller gets getters and
 * callbacks, so it can read and replace the custom text and show progress. On open, highlighting
 * is installed and scroll and focus are reset after layout.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using AvaloniaEdit;
using AvaloniaEdit.TextMate;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Interop;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Lang;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.ViewModels;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.ScriptGenerator;
using VELTETOR.BaseDiff.ScriptGenerator.Model.ScriptItems;
using System;
using TextMateSharp.Grammars;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views;

/// <summary>
/// Shows the generated script (read-only) and edits the custom query for a migration script element.
/// </summary>
public partial class MigrateScriptQueryEditorWindow : Window
{
    /// <summary>
    /// Target of the custom editor's write-through; null until SetData, and while null, edits stay
    /// only in the editor.
    /// </summary>
    private MigrationScriptItem? _migrationScriptItem;
    private ICompareProject? _compareProject;
    /// <summary>
    /// True while code replaces the custom editor text, so OnCustomTextChanged neither writes back
    /// nor refreshes the buttons mid-update; each setter clears it in a finally block.
    /// </summary>
    private bool _suppressCustomChange;

    private VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.UpdateScriptEditorAiTranslationController? _aiTranslationController;

    public MigrateScriptQueryEditorWindow()
    {
        InitializeComponent();
        global::App.WindowKeyBinding.BindEnterKey(this, null);

        CustomEditor.Document.TextChanged += OnCustomTextChanged;

        Opened += OnOpened;

        BuildScriptButton.Click += OnScriptBuildHelperClick;
        UseGeneratedButton.Click += OnMigrateFromSourceClick;
        ClearCustomButton.Click += OnClearClick;
        OpenSourceQueryButton.Click += OnOpenSourceQueryToolClick;
        OpenDestinationQueryButton.Click += OnShowCustomQueryToolClick;

        // The controller receives lambdas rather than values, so it reads the project, item and
        // editor text current at the time of use, even though SetData assigns them after
        // construction.
        _aiTranslationController = new VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.UpdateScriptEditorAiTranslationController(
            this,
            ToPostgresButton,
            ToMssqlButton,
            () => _compareProject,
            () => _migrationScriptItem,
            () => CustomEditor.Document.Text,
            ReplaceCustomItemText,
            ReplaceCustomEditorText,
            ResetCustomEditorCaret,
            SetAiProgressUi);
    }

    private void SetAiProgressUi(bool visible, string? statusText)
    {
        // Only a non-blank status replaces the text, so passing null or whitespace toggles the
        // busy overlay and keeps the previous message.
        if (!string.IsNullOrWhiteSpace(statusText))
        {
            StatusTextBlock.Text = statusText;
        }
        BusyBorder.IsVisible = visible;
    }

    public void SetData(MigrationScriptItem migrationScriptItem, ICompareProject? compareProject)
    {
        _migrationScriptItem = migrationScriptItem;
        _compareProject = compareProject;

        // Title
        Title = string.Format(Lang.Resources.MigrateDataEditor_TitleForItem, (migrationScriptItem as BaseScriptItem)?.Title);

        // Generated script
        GeneratedEditor.Document.Text = migrationScriptItem.UpdateScriptGenerated ?? string.Empty;

        var hasSource = !string.IsNullOrWhiteSpace(migrationScriptItem.UpdateScriptGenerated);
        GeneratedScriptPanel.IsVisible = hasSource; // hide generated panel if empty

        // The query tool and script helper buttons need the project's explorers and schemas, so
        // they are hidden without a project; their handlers also return early on null.
        var show = compareProject != null;
        OpenDestinationQueryButton.IsVisible = show;
        BuildScriptButton.IsVisible = show;
        OpenSourceQueryButton.IsVisible = show;

        UseGeneratedButton.IsVisible = GeneratedScriptPanel.IsVisible;
        // Later, RefreshButtonsState recomputes both flags from the editor text with
        // IsNullOrEmpty, so whitespace-only text then counts as content.
        UseGeneratedButton.IsEnabled = !string.IsNullOrWhiteSpace(migrationScriptItem.UpdateScriptGenerated);
        ClearCustomButton.IsEnabled = !string.IsNullOrWhiteSpace(migrationScriptItem.UpdateScriptCustom);

        // Loading the stored text must not fire the write-back, which would store the same text
        // again and refresh the buttons before the controller's refresh below.
        _suppressCustomChange = true;
        try
        {
            CustomEditor.Document.Text = migrationScriptItem.UpdateScriptCustom ?? string.Empty;
        }
        finally
        {
            _suppressCustomChange = false;
        }

        _aiTranslationController?.RefreshButtonsState();
    }

    /// <summary>
    /// Callback for the AI controller to replace the custom query; it updates the editor and the
    /// item together under suppression and leaves the caret and buttons to ResetCustomEditorCaret.
    /// </summary>
    private void ReplaceCustomEditorText(string textToSet)
    {
        _suppressCustomChange = true;
        try
        {
            CustomEditor.Document.Text = textToSet;
            if (_migrationScriptItem != null)
            {
                _migrationScriptItem.UpdateScriptCustom = textToSet;
            }
        }
        finally
        {
            _suppressCustomChange = false;
        }
    }

    /// <summary>
    /// Callback that pushes the current editor text into the item; it does nothing before SetData.
    /// </summary>
    private void ReplaceCustomItemText()
    {
        if (_migrationScriptItem == null)
        {
            return;
        }
        _migrationScriptItem.UpdateScriptCustom = CustomEditor.Document.Text ?? string.Empty;
    }

    /// <summary>
    /// Replaces the custom query with the generated script. Because suppression skips the
    /// TextChanged refresh, the caret and button states are reset explicitly afterwards.
    /// </summary>
    private void OnMigrateFromSourceClick(object? sender, RoutedEventArgs e)
    {
        var text = GeneratedEditor.Document.Text ?? string.Empty;

        _suppressCustomChange = true;
        try
        {
            CustomEditor.Document.Text = text;
            if (_migrationScriptItem != null)
            {
                _migrationScriptItem.UpdateScriptCustom = text;
            }
        }
        finally
        {
            _suppressCustomChange = false;
        }

        SqlTextEditorBehaviors.SetCaretOffsetAndScroll(CustomEditor, 0);
        RefreshButtonsState();
    }

    private void OnClearClick(object? sender, RoutedEventArgs e)
    {
        _suppressCustomChange = true;
        try
        {
            CustomEditor.Document.Text = string.Empty;
            if (_migrationScriptItem != null)
            {
                _migrationScriptItem.UpdateScriptCustom = string.Empty;
            }
        }
        finally
        {
            _suppressCustomChange = false;
        }

        SqlTextEditorBehaviors.SetCaretOffsetAndScroll(CustomEditor, 0);
        RefreshButtonsState();
    }

    private void RefreshButtonsState()
    {
        UseGeneratedButton.IsEnabled = !string.IsNullOrEmpty(GeneratedEditor.Document.Text);
        ClearCustomButton.IsEnabled = !string.IsNullOrEmpty(CustomEditor.Document.Text);

        _aiTranslationController?.RefreshButtonsState();
    }

    /// <summary>
    /// Opens the helper modally and waits; when its output is blank, the custom query is left
    /// untouched.
    /// </summary>
    private async void OnScriptBuildHelperClick(object? sender, RoutedEventArgs e)
    {
        if (_compareProject == null)
        {
            return;
        }

        var wnd = new ScriptBuildHelperWindow();
        wnd.SetData(_compareProject);
        await wnd.ShowDialog(this);

        if (!string.IsNullOrWhiteSpace(wnd.Output))
        {
            // Append to existing content.
            var existing = CustomEditor.Document.Text ?? string.Empty;
            // This assignment is not suppressed, so TextChanged already stores the combined text
            // in the item. For example, existing "A" and output "B" give "A", a newline, then "B";
            // empty existing text leaves a leading newline.
            CustomEditor.Document.Text = existing + Environment.NewLine + wnd.Output;

            // Keep destination in sync while suppressing TextChanged processing.
            _suppressCustomChange = true;
            try
            {
                if (_migrationScriptItem != null)
                {
                    _migrationScriptItem.UpdateScriptCustom = CustomEditor.Document.Text;
                }
            }
            finally
            {
                _suppressCustomChange = false;
            }

            // The caret moves to the end so the appended output is in view.
            SqlTextEditorBehaviors.SetCaretOffsetAndScroll(CustomEditor, CustomEditor.Document.TextLength);
            EnsureEditFocus();
            RefreshButtonsState();
        }
    }

    private void OnCustomTextChanged(object? sender, EventArgs e)
    {
        if (_suppressCustomChange)
        {
            return;
        }

        // User edits write through to the item immediately, so no separate save step exists here.
        if (_migrationScriptItem != null)
        {
            _migrationScriptItem.UpdateScriptCustom = CustomEditor.Document.Text ?? string.Empty;
        }

        RefreshButtonsState();
    }

    private void OnOpened(object? sender, EventArgs e)
    {
        // Highlighting is installed on every Opened event, after the window's controls exist.
        InstallHighlighting();

        // Ensure scroll position is reset after layout pass.
        Avalonia.Threading.Dispatcher.UIThread.Post(ResetEditorScrollToTop, Avalonia.Threading.DispatcherPriority.Loaded);
    }

    private void EnsureEditFocus()
    {
        this.Activate();
        var textArea = CustomEditor.TextArea;
        var topLevel = TopLevel.GetTopLevel(textArea);
        // Focus is tried through the top level's FocusManager first; if there is no top level or
        // it reports failure, the control's own Focus is used.
        var focused = topLevel?.FocusManager?.Focus(textArea, NavigationMethod.Unspecified, KeyModifiers.None) ?? false;
        if (!focused)
        {
            textArea.Focus();
        }
        SqlTextEditorBehaviors.BringCaretToView(CustomEditor);
    }

    private void InstallHighlighting()
    {
        // Best-effort: highlighting failures should not throw.
        try
        {
            // The SQL grammar is looked up by the resource file extension; any failure here,
            // including a null language, lands in the catch and leaves both editors as plain text.
            var options = new RegistryOptions(ThemeName.DarkPlus);
            var language = options.GetLanguageByExtension(Lang.Resources.SqlFileExtension);
            string scopeName = options.GetScopeByLanguageId(language.Id);

            // Apply to both editors.
            if (GeneratedEditor != null)
            {
                TextMate.Installation installation = GeneratedEditor.InstallTextMate(options);
                installation!.SetGrammar(scopeName);
            }

            if (CustomEditor != null)
            {
                TextMate.Installation installation = CustomEditor.InstallTextMate(options);
                installation!.SetGrammar(scopeName);
            }
        }
        catch
        {
            // Ignore: fallback is plain text.
        }

        // Re-apply behaviors in case InstallTextMate resets editor state.
        SqlTextEditorBehaviors.AttachIfNeeded(GeneratedEditor);
        // This runs outside the try, so the behaviors are attached even when highlighting failed.
        SqlTextEditorBehaviors.AttachIfNeeded(CustomEditor);
    }

    private void ResetEditorScrollToTop()
    {
        // Ensure both editors start at top.
        SqlTextEditorBehaviors.ResetScrollToTop(GeneratedEditor);
        SqlTextEditorBehaviors.ResetScrollToTop(CustomEditor);

        // Request focus again after window/layout settles.
        EnsureEditFocus();
        // Focus is requested now and again at Input priority, so it is reapplied after pending
        // layout and input work.
        Avalonia.Threading.Dispatcher.UIThread.Post(() => EnsureEditFocus(), Avalonia.Threading.DispatcherPriority.Input);
    }

    private void OnOpenSourceQueryToolClick(object? sender, RoutedEventArgs e)
    {
        if (_compareProject == null)
        {
            return;
        }

        var wnd = new QueryToolWindow();
        // The source side's explorer and schemas are used; the window is shown modelessly with
        // this window as owner.
        wnd.SetData(_compareProject.SourceMetadataExplorer, _compareProject.SourceSchemas);
        wnd.Show(this);
    }

    private void OnShowCustomQueryToolClick(object? sender, RoutedEventArgs e)
    {
        if (_compareProject == null)
        {
            return;
        }

        var wnd = new QueryToolWindow();
        // Same as the source tool, but against the destination explorer and schemas.
        wnd.SetData(_compareProject.DestinationMetadataExplorer, _compareProject.DestinationSchemas);
        wnd.Show(this);
    }

    /// <summary>
    /// Callback for the AI controller after it replaces the text: it moves the caret to the start
    /// and recomputes the button states that suppression skipped.
    /// </summary>
    private void ResetCustomEditorCaret()
    {
        SqlTextEditorBehaviors.SetCaretOffsetAndScroll(CustomEditor, 0);
        RefreshButtonsState();
    }
}
