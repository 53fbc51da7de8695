/*
 * Lets the user review, per update script group and per item, the generated script beside an
 * editable custom script, and writes each custom edit straight into the selected item. SetData
 * fills the group list and selects its first entry; that selection change fills the item list and
 * selects its first item, which loads both editors. Typing in the custom editor then updates
 * `_item` unless `_suppressCustomChange` marks the change as coming from loading. The AI
 * translation controller reads and writes the same item and editor through delegates evaluated at
 * call time, and OnOpened adds SQL highlighting once the window is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Interactivity;
using AvaloniaEdit.TextMate;
using TextMateSharp.Grammars;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Interop;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.ScriptGenerator;
using VELTETOR.BaseDiff.ScriptGenerator.Model;
using VELTETOR.BaseDiff.ScriptGenerator.Model.ScriptItems;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views;

/// <summary>
/// Edits the update script items of one object, or of the whole cache: per item its active flag
/// and a custom script beside the generated one (an empty custom script uses the generated one).
/// </summary>
public partial class UpdateScriptQueryEditorWindow : Window
{
    /// <summary>
    /// Groups that have items, in list order. Index i here is row i of TypeList, and each entry has
    /// a non-empty list in `_items`.
    /// </summary>
    private readonly List<UpdateScriptType> _updateScriptTypes = new();
    private readonly Dictionary<UpdateScriptType, List<IUpdateScriptItem>> _items = new();
    /// <summary>
    /// The item shown in the editors. Edits go straight into it; there is no separate save step.
    /// </summary>
    private IUpdateScriptItem? _item;
    private ICompareProject? _compareProject;
    private readonly Infrastructure.UpdateScriptEditorAiTranslationController _aiTranslationController;
    /// <summary>
    /// While true, a text change in the custom editor comes from showing an item, not from the user.
    /// </summary>
    private bool _suppressCustomChange;

    public UpdateScriptQueryEditorWindow()
    {
        InitializeComponent();
        global::App.WindowKeyBinding.BindEnterKey(this, null);

        TypeList.SelectionChanged += OnTypeSelectionChanged;
        ItemList.SelectionChanged += OnItemSelectionChanged;
        // TextChanged also fires when code sets the text, which is why `_suppressCustomChange`
        // exists.
        CustomEditor.Document.TextChanged += OnCustomTextChanged;
        CopyGeneratedButton.Click += OnCopyGeneratedClick;
        ClearCustomButton.Click += OnClearCustomClick;
        Opened += OnOpened;

        // The AI translation writes the selected item's custom script, as in the migration editor.
        _aiTranslationController = new Infrastructure.UpdateScriptEditorAiTranslationController(
            this,
            ToPostgresButton,
            ToMssqlButton,
            () => _compareProject,
            () => _item,
            () => CustomEditor.Document.Text,
            () => { if (_item != null) _item.UpdateScriptCustom = CustomEditor.Document.Text ?? string.Empty; },
            text => CustomEditor.Document.Text = text,
            RefreshButtonsState,
            (busy, label) => { BusyBorder.IsVisible = busy; if (!string.IsNullOrWhiteSpace(label)) StatusTextBlock.Text = label; });
    }

    /// <summary>
    /// Lists the groups that hold items of the object (of the whole cache for null), the first
    /// group selected.
    /// </summary>
    public void SetData(UpdateScriptGenerator updateScriptGenerator, ObjectScript? objectScript)
    {
        ArgumentNullException.ThrowIfNull(updateScriptGenerator);
        _compareProject = updateScriptGenerator.CompareProject;

        Title = objectScript == null
            ? Lang.Resources.UpdateScriptsEditor_Title
            : string.Format(Lang.Resources.UpdateScriptsEditor_TitleForObject, objectScript.ObjectFullname);

        _updateScriptTypes.Clear();
        _items.Clear();
        // Groups appear in the numeric order of the enum values.
        foreach (var updateScriptType in Enum.GetValues<UpdateScriptType>().OrderBy(type => (int)type))
        {
            // An object's own items only; migration scripts belong to no object.
            var items = updateScriptGenerator.GetListFromCache(updateScriptType)
                .Where(item => objectScript == null
                    || (item is not MigrationScriptItem && item.SchemaName == objectScript.SchemaName && item.ObjectFullname == objectScript.ObjectFullname))
                .ToList();
            // Empty groups are skipped, so every listed group can select item 0.
            if (items.Count == 0)
                continue;

            _updateScriptTypes.Add(updateScriptType);
            _items[updateScriptType] = items;
        }

        // The rows are label strings only, so a selected row is mapped back to its group through
        // `_updateScriptTypes` by index.
        TypeList.ItemsSource = _updateScriptTypes.Select(type => Lang.UpdateScriptTypeLocalizer.GetButtonText(type, _items[type].Count)).ToList();
        // Setting the index raises SelectionChanged, which cascades to the first item and fills
        // the editors. With no groups, -1 clears both lists.
        TypeList.SelectedIndex = _updateScriptTypes.Count > 0 ? 0 : -1;
    }

    private void OnTypeSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        var index = TypeList.SelectedIndex;
        ItemList.ItemsSource = index >= 0 ? _items[_updateScriptTypes[index]] : null;
        // With index -1 the item selection becomes -1 too, so `_item` turns null and the editors
        // are emptied.
        ItemList.SelectedIndex = index >= 0 ? 0 : -1;
    }

    private void OnItemSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        _item = ItemList.SelectedItem as IUpdateScriptItem;
        GeneratedEditor.Document.Text = _item?.UpdateScriptGenerated ?? string.Empty;

        // Without the flag, showing an item would write the editor text back into it, for example
        // turning a null custom script into "".
        _suppressCustomChange = true;
        try
        {
            CustomEditor.Document.Text = _item?.UpdateScriptCustom ?? string.Empty;
        }
        finally
        {
            // Reset in finally so a failure while loading text cannot leave user edits ignored.
            _suppressCustomChange = false;
        }

        // Needed because the suppressed text change skipped its own refresh.
        RefreshButtonsState();
    }

    private void OnCustomTextChanged(object? sender, EventArgs e)
    {
        if (_suppressCustomChange)
            return;

        // An empty custom script is stored as "", which means the generated script is used.
        if (_item != null)
            _item.UpdateScriptCustom = CustomEditor.Document.Text ?? string.Empty;

        RefreshButtonsState();
    }

    private void OnCopyGeneratedClick(object? sender, RoutedEventArgs e)
    {
        // Setting the text goes through OnCustomTextChanged, so the copy is also stored in the
        // item.
        CustomEditor.Document.Text = GeneratedEditor.Document.Text ?? string.Empty;
        SqlTextEditorBehaviors.SetCaretOffsetAndScroll(CustomEditor, 0);
    }

    private void OnClearCustomClick(object? sender, RoutedEventArgs e)
    {
        // This also clears the item's custom script through OnCustomTextChanged, so the item falls
        // back to its generated script.
        CustomEditor.Document.Text = string.Empty;
    }

    private void RefreshButtonsState()
    {
        CopyGeneratedButton.IsEnabled = _item != null && !string.IsNullOrEmpty(GeneratedEditor.Document.Text);
        ClearCustomButton.IsEnabled = !string.IsNullOrEmpty(CustomEditor.Document.Text);
        // The null check covers any call made before the constructor assigns the controller.
        _aiTranslationController?.RefreshButtonsState();
    }

    /// <summary>
    /// SQL highlighting; when it cannot be had the editors stay plain text.
    /// </summary>
    private void OnOpened(object? sender, EventArgs e)
    {
        try
        {
            var options = new RegistryOptions(ThemeName.DarkPlus);
            // The SQL grammar is found through the file extension mapped to a language.
            var scopeName = options.GetScopeByLanguageId(options.GetLanguageByExtension(Lang.Resources.SqlFileExtension).Id);
            GeneratedEditor.InstallTextMate(options).SetGrammar(scopeName);
            CustomEditor.InstallTextMate(options).SetGrammar(scopeName);
        }
        catch
        {
        }

        // Runs whether or not highlighting could be installed.
        SqlTextEditorBehaviors.AttachIfNeeded(GeneratedEditor);
        SqlTextEditorBehaviors.AttachIfNeeded(CustomEditor);
    }
}
