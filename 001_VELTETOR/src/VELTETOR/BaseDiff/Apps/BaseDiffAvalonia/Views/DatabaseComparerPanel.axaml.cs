/*
 * Code-behind for the database comparison panel: it keeps five SQL editors, two pairs of structure
 * trees and four object-script lists in step with a DatabaseComparerViewModel. When the
 * DataContext changes, the panel moves its event subscriptions to the new view model, pushes its
 * current script texts into the editors and hands it callbacks that open dialogs and file pickers
 * on the panel's window. Once loaded, it installs SQL highlighting and links scrolling between
 * paired editors and trees whenever the view model's IsSharedScrollEnabled is true. Navigation
 * requests from the view model are mirrored into every tree and list except the one they came
 * from. List selection changes flow back into the view model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Threading;
using Avalonia.Platform.Storage;
using Avalonia.VisualTree;
using AvaloniaEdit;
using AvaloniaEdit.TextMate;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Interop;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Lang;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.ViewModels;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.ViewModels.Compare;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views.Controls;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.ScriptGenerator;
using VELTETOR.BaseDiff.ScriptGenerator.Model;
using VELTETOR.BaseDiff.ScriptGenerator.Model.ScriptItems;
using TextMateSharp.Grammars;
using Path = Avalonia.Controls.Shapes.Path;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views;

public partial class DatabaseComparerPanel : UserControl
{
    /// <summary>
    /// Marker substrings searched for in script lines when aligning the create panes; the order
    /// decides which marker wins when one line contains several, so reordering changes the scroll
    /// mapping.
    /// </summary>
    private static readonly IReadOnlyList<string> DateiTypenReihenfolge = new[] { ".table.sql", ".index.sql", ".trigger.sql", ".view.sql", ".procedure.sql", ".function.sql", ".comment.sql", ".precode.sql" };
    /// <summary>
    /// The view model whose PropertyChanged and RequestNavigationSync events are subscribed. It is
    /// kept apart from DataContext because DataContext already points to the new object when
    /// DataContextChanged fires, and the old one must still be unsubscribed.
    /// </summary>
    private DatabaseComparerViewModel? _komponentenVm;
    /// <summary>
    /// Reentrancy guard for the drop-editor pair, set while one drop editor is being moved to match
    /// the other.
    /// </summary>
    private bool _shareProduzent;
    /// <summary>
    /// Reentrancy guard for the create-editor pair, set while one create editor is being moved to
    /// match the other.
    /// </summary>
    private bool _shareQuelle;
    /// <summary>
    /// Set once the SourceTreeView/DestinationTreeView scroll handlers are attached, so a retry
    /// cannot subscribe them a second time.
    /// </summary>
    private bool _geteilteListenScrollVerdrahtet;

    public DatabaseComparerPanel()
    {
        // The context menus are attached right after InitializeComponent because the named list
        // boxes only exist from that point on.
        InitializeComponent();
        AttachObjectScriptListContextMenus();
        Loaded += KomponentenWurdeGeladen;
        DataContextChanged += OnPanelComparer_VmWechselte;
    }

    private DatabaseComparerViewModel? ViewModel => DataContext as DatabaseComparerViewModel;

    /// <summary>
    /// Each of the four object-script lists gets its own menu instance, so no menu object is shared
    /// between lists.
    /// </summary>
    private void AttachObjectScriptListContextMenus()
    {
        foreach (var listBox in new[] { ExistsInBothList, ExistsInSourceList, ExistsInDestinationList, SameInBothList })
        {
            if (listBox != null)
                listBox.ContextMenu = CreateObjectScriptListContextMenu();
        }
    }

    /// <summary>
    /// The command bindings have no source, so they resolve against the DataContext the menu
    /// inherits from its list box. The three check items pass the owning ListBox's Tag as their
    /// parameter. The two editor items pass the view model's SelectedObjectScript.
    /// </summary>
    private ContextMenu CreateObjectScriptListContextMenu()
    {
        var iconConverter = FindIconConverter();
        var menu = new ContextMenu();
        menu.Items.Add(CreateObjectScriptListMenuItem(Lang.Resources.DatabaseComparer_ContextMenuCheckAll,
            "SetAllActiveInListCommand", CreateParentListBoxTagBinding(), "CheckAllIcon", iconConverter));
        menu.Items.Add(CreateObjectScriptListMenuItem(Lang.Resources.DatabaseComparer_ContextMenuUncheckAll,
            "SetAllInactiveInListCommand", CreateParentListBoxTagBinding(), "UncheckAllIcon", iconConverter));
        menu.Items.Add(CreateObjectScriptListMenuItem(Lang.Resources.DatabaseComparer_ContextMenuInvertChecks,
            "InvertActiveInListCommand", CreateParentListBoxTagBinding(), "InvertChecksIcon", iconConverter));
        menu.Items.Add(new Separator());
        menu.Items.Add(CreateObjectScriptListMenuItem(Lang.Resources.UpdateScriptsEditor_ContextMenuOpen,
            "OpenUpdateScriptsEditorCommand", new Binding("SelectedObjectScript"), "UpdateScriptsIcon", iconConverter));
        menu.Items.Add(CreateObjectScriptListMenuItem(Lang.Resources.DatabaseComparer_ContextMenuRemark,
            "EditObjectScriptRemarkCommand", new Binding("SelectedObjectScript"), "RemarkIcon", iconConverter));
        return menu;
    }

    /// <summary>
    /// The panel's own resources are searched before the application resources; null means the
    /// icons stay empty.
    /// </summary>
    private IValueConverter? FindIconConverter()
    {
        if (this.TryFindResource("IconConverter", out var converter))
            return converter as IValueConverter;
        if (Application.Current != null && Application.Current.TryFindResource("IconConverter", out converter))
            return converter as IValueConverter;
        return null;
    }

    /// <summary>
    /// The binding walks the logical tree instead of the visual tree because a ContextMenu is shown
    /// in a popup outside the list box's visual tree, while its logical parent is still the list
    /// box.
    /// </summary>
    private static Binding CreateParentListBoxTagBinding()
    {
        return new Binding(nameof(Control.Tag))
        {
            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
            {
                AncestorType = typeof(ListBox),
                Tree = TreeType.Logical,
            },
        };
    }

    private static MenuItem CreateObjectScriptListMenuItem(string header, string commandPath, Binding commandParameter,
        string iconKey, IValueConverter? iconConverter)
    {
        var icon = new Path
        {
            Stretch = Stretch.Uniform,
            Width = 16,
            Height = 16,
        };
        // Without a converter the key itself is no geometry, so the icon is left empty.
        if (iconConverter != null)
            icon.Bind(Path.DataProperty, new Binding { Source = iconKey, Converter = iconConverter });
        // Binding Fill to a resource observable, instead of reading the brush once, makes the icon
        // follow later changes to the "MenuIconBrush" resource.
        icon.Bind(Shape.FillProperty, icon.GetResourceObservable("MenuIconBrush"));

        var item = new MenuItem
        {
            Header = header,
            Icon = icon,
        };
        item.Bind(MenuItem.CommandProperty, new Binding(commandPath));
        item.Bind(MenuItem.CommandParameterProperty, commandParameter);
        return item;
    }

    /// <summary>
    /// Runs once per panel instance: it unsubscribes itself before doing any work, so a later
    /// Loaded after the panel is re-attached to the tree neither reinstalls TextMate nor attaches
    /// the scroll handlers again.
    /// </summary>
    private void KomponentenWurdeGeladen(object? absender, RoutedEventArgs e)
    {
        Loaded -= KomponentenWurdeGeladen;

        try
        {
            // A single registry with the DarkPlus theme is shared by all five editors; the grammar
            // scope is looked up through the ".sql" extension.
            var registryOptions = new RegistryOptions(ThemeName.DarkPlus);
            var language = registryOptions.GetLanguageByExtension(".sql");
            var scopeName = registryOptions.GetScopeByLanguageId(language.Id);

            if (CompareEditor != null)
                CompareEditor.InstallTextMate(registryOptions).SetGrammar(scopeName);
            if (SourceCreateEditor != null)
                SourceCreateEditor.InstallTextMate(registryOptions).SetGrammar(scopeName);
            if (SourceDropEditor != null)
                SourceDropEditor.InstallTextMate(registryOptions).SetGrammar(scopeName);
            if (DestinationCreateEditor != null)
                DestinationCreateEditor.InstallTextMate(registryOptions).SetGrammar(scopeName);
            if (DestinationDropEditor != null)
                DestinationDropEditor.InstallTextMate(registryOptions).SetGrammar(scopeName);

            SqlTextEditorBehaviors.AttachIfNeeded(SourceCreateEditor);
            SqlTextEditorBehaviors.AttachIfNeeded(SourceDropEditor);
            SqlTextEditorBehaviors.AttachIfNeeded(DestinationCreateEditor);
            SqlTextEditorBehaviors.AttachIfNeeded(DestinationDropEditor);
            SqlTextEditorBehaviors.AttachIfNeeded(CompareEditor);

            // Scroll linking is wired only after the template is applied, since the TextViews and
            // the tree ScrollViewers are looked up in the visual tree.
            WireVScrollGeteilt();
            WireVScrollGeteiltCreateEditoren();
            WireTreeScrollViolankWennVerfuegbar();
            registerListScrollShareAfterTreesReady();
        }
        catch
        {
        }
    }

    /// <summary>
    /// Links the two create editors, in both directions. If either TextView is missing, neither
    /// handler is attached.
    /// </summary>
    private void WireVScrollGeteilt()
    {
        if (SourceCreateEditor?.TextArea?.TextView == null ||
            DestinationCreateEditor?.TextArea?.TextView == null)
            return;

        SourceCreateEditor.TextArea.TextView.ScrollOffsetChanged += OnSourceCreateScrollOffsetChanged;
        DestinationCreateEditor.TextArea.TextView.ScrollOffsetChanged += OnDestinationCreateScrollOffsetChanged;
    }

    /// <summary>
    /// Links SourceDropEditor and DestinationDropEditor, in both directions, under the same
    /// all-or-nothing rule as the create pair.
    /// </summary>
    private void WireVScrollGeteiltCreateEditoren()
    {
        if (SourceDropEditor?.TextArea?.TextView == null ||
            DestinationDropEditor?.TextArea?.TextView == null)
            return;

        SourceDropEditor.TextArea.TextView.ScrollOffsetChanged += OnSourceDropScrollOffsetChanged;
        DestinationDropEditor.TextArea.TextView.ScrollOffsetChanged += OnDestinationDropScrollOffsetChanged;
    }

    private void OnSourceCreateScrollOffsetChanged(object? sender, EventArgs e)
    {
        SyncCreateEditorScroll(SourceCreateEditor, DestinationCreateEditor);
    }

    private void OnDestinationCreateScrollOffsetChanged(object? sender, EventArgs e)
    {
        SyncCreateEditorScroll(DestinationCreateEditor, SourceCreateEditor);
    }

    private void OnSourceDropScrollOffsetChanged(object? sender, EventArgs e)
    {
        SyncDropEditorScroll(SourceDropEditor, DestinationDropEditor);
    }

    private void OnDestinationDropScrollOffsetChanged(object? sender, EventArgs e)
    {
        SyncDropEditorScroll(DestinationDropEditor, SourceDropEditor);
    }

    /// <summary>
    /// Mirrors scroll offsets between the ScrollViewers inside SourceStructureTree and
    /// DestinationStructureTree. If either cannot be found yet, nothing is attached and this is not
    /// retried.
    /// </summary>
    private void WireTreeScrollViolankWennVerfuegbar()
    {
        var producerScroller = SourceStructureTree?.FindDescendantOfType<ScrollViewer>();
        var schemaScroller = DestinationStructureTree?.FindDescendantOfType<ScrollViewer>();
        if (producerScroller == null || schemaScroller == null)
            return;

        producerScroller.ScrollChanged += (_, _) => MapProducerScrollToSchema(producerScroller, schemaScroller);
        schemaScroller.ScrollChanged += (_, _) => MapProducerScrollToSchema(schemaScroller, producerScroller);
    }

    /// <summary>
    /// If the list-tree ScrollViewers are not materialised at Loaded, one more attempt is posted at
    /// Loaded priority, which runs after the pending layout pass.
    /// </summary>
    private void registerListScrollShareAfterTreesReady()
    {
        if (WireListScrollShareAnkerOffsetWhenDeferredScrollViewersKnown())
            return;

        Dispatcher.UIThread.Post(RetryDeferredListWiring, DispatcherPriority.Loaded);
    }

    /// <returns>True wenn unten auf der zurückgestellten Runde nichts mehr geplant ist.</returns>
    private bool WireListScrollShareAnkerOffsetWhenDeferredScrollViewersKnown()
    {
        // Returning true here keeps a repeated call from adding a second pair of ScrollChanged
        // handlers.
        if (_geteilteListenScrollVerdrahtet)
            return true;

        var quelleTree = SourceTreeView?.FindDescendantOfType<ScrollViewer>();
        var schemaTree = DestinationTreeView?.FindDescendantOfType<ScrollViewer>();
        // False tells the caller that the ScrollViewers are not built yet and a deferred attempt
        // is worth scheduling.
        if (quelleTree == null || schemaTree == null)
            return false;

        quelleTree.ScrollChanged += (_, _) => SyncListScrollFromTreeAnker(quelleTree, schemaTree);
        schemaTree.ScrollChanged += (_, _) => SyncListScrollFromTreeAnker(schemaTree, quelleTree);
        _geteilteListenScrollVerdrahtet = true;
        return true;
    }

    /// <summary>
    /// Copies the anchor viewer's offset to the other viewer, clamped at zero. The toggle makes the
    /// ScrollChanged raised by that assignment return at once instead of bouncing the offset back.
    /// </summary>
    private void SyncListScrollFromTreeAnker(ScrollViewer? anker, ScrollViewer? ziel)
    {
        var vm = ViewModel;
        if (vm?.IsSharedScrollEnabled != true || _shareListScrollToggle || anker == null || ziel == null)
            return;

        _shareListScrollToggle = true;
        try
        {
            var o = anker.Offset;
            ziel.Offset = new Avalonia.Vector(Math.Max(0d, o.X), Math.Max(0d, o.Y));
        }
        finally
        {
            _shareListScrollToggle = false;
        }
    }

    /// <summary>
    /// Reentrancy guard for the SourceStructureTree/DestinationStructureTree pair, separate from
    /// the list guard so the two pairs never block each other.
    /// </summary>
    private bool _shareToTreeToggle;
    private bool _shareListScrollToggle;

    /// <summary>
    /// The result is ignored; if the ScrollViewers are still absent after this pass, the wiring
    /// stays unattached.
    /// </summary>
    private void RetryDeferredListWiring()
    {
        _ = WireListScrollShareAnkerOffsetWhenDeferredScrollViewersKnown();
    }

    /// <summary>
    /// Same clamped offset copy as the list pair, guarded by _shareToTreeToggle; both directions
    /// use this method with the arguments swapped.
    /// </summary>
    private void MapProducerScrollToSchema(ScrollViewer? producerSc, ScrollViewer? schemaSc)
    {
        if (ViewModel?.IsSharedScrollEnabled != true || _shareToTreeToggle || producerSc == null || schemaSc == null)
            return;

        _shareToTreeToggle = true;
        try
        {
            var o = producerSc.Offset;
            schemaSc.Offset = new Avalonia.Vector(Math.Max(0d, o.X), Math.Max(0d, o.Y));
        }
        finally
        {
            _shareToTreeToggle = false;
        }
    }

    // --- Share TextEditor-Scroll ---
    private void SyncCreateEditorScroll(AvaloniaEdit.TextEditor producer, AvaloniaEdit.TextEditor destination)
    {
        // Skipped when shared scrolling is off, while this pair is already syncing, or when the
        // producer has no TextView.
        if (ViewModel?.IsSharedScrollEnabled != true || _shareQuelle || producer?.TextArea?.TextView == null)
            return;

        // While either editor reports keyboard focus, its offset is left alone so the caret view
        // of the editing pane is not moved under the user.
        if (SqlTextEditorBehaviors.HasKeyboardFocus(producer) || SqlTextEditorBehaviors.HasKeyboardFocus(destination))
            return;

        _shareQuelle = true;
        try
        {
            var so = producer.TextArea.TextView.ScrollOffset;
            // A non-positive default line height falls back to 16 px so the divisions below never
            // divide by zero. The destination falls back to the producer's height when its
            // TextView is missing.
            var producerLineHeight = producer.TextArea.TextView.DefaultLineHeight;
            if (producerLineHeight <= 0)
                producerLineHeight = 16;
            var schemaLineHeight = destination.TextArea?.TextView?.DefaultLineHeight ?? producerLineHeight;
            if (schemaLineHeight <= 0)
                schemaLineHeight = 16;
            // By default both panes share the same pixel offset; a marker-based mapping replaces
            // it only when a matching marker occurrence exists in both documents.
            var yTarget = so.Y;
            if (producer.Document != null && destination.Document != null)
            {
                var maybeMapped = MapCreatePaneScrollOffsetYByMigrationMarker(
                    producer.Document,
                    destination.Document,
                    so.Y,
                    producerLineHeight,
                    schemaLineHeight);
                if (maybeMapped.HasValue)
                    yTarget = maybeMapped.Value;
            }

            var scroller = destination.FindDescendantOfType<ScrollViewer>();
            if (scroller != null)
            {
                scroller.Offset = new Avalonia.Vector(Math.Max(0d, so.X), Math.Max(0d, yTarget));
            }
            else
            {
                var targetLine = Math.Clamp(1 + (int)(yTarget / schemaLineHeight),
                    1, destination.Document?.LineCount ?? 1);
                destination.ScrollToLine(targetLine);
            }
        }
        finally
        {
            _shareQuelle = false;
        }
    }

    /// <summary>
    /// Drop-pane variant of the create sync: it uses no marker alignment, so both panes get the
    /// same raw pixel offset, under its own _shareProduzent guard.
    /// </summary>
    private void SyncDropEditorScroll(AvaloniaEdit.TextEditor producer, AvaloniaEdit.TextEditor destination)
    {
        if (ViewModel?.IsSharedScrollEnabled != true || _shareProduzent || producer?.TextArea?.TextView == null)
            return;

        if (SqlTextEditorBehaviors.HasKeyboardFocus(producer) || SqlTextEditorBehaviors.HasKeyboardFocus(destination))
            return;

        _shareProduzent = true;
        try
        {
            var so = producer.TextArea.TextView.ScrollOffset;
            var listbox = destination.FindDescendantOfType<ScrollViewer>();
            if (listbox != null)
            {
                listbox.Offset = new Avalonia.Vector(Math.Max(0d, so.X), Math.Max(0d, so.Y));
            }
            else
            {
                var lineH = producer.TextArea.TextView.DefaultLineHeight;
                if (lineH <= 0)
                    lineH = 16;
                // The line is clamped first to the producer's line count and then to the
                // destination's, so the ScrollToLine argument stays valid for the shorter
                // document.
                var lineZiel = Math.Clamp(1 + (int)(so.Y / lineH), 1, producer.Document?.LineCount ?? 1);
                destination.ScrollToLine(Math.Clamp(lineZiel, 1, destination.Document?.LineCount ?? 1));
            }
        }
        finally
        {
            _shareProduzent = false;
        }
    }

    /// <summary>
    /// Aligns the create panes on matching file markers instead of raw pixels. It returns null when
    /// no marker sits at or above the probe line, or when the destination has fewer occurrences of
    /// that marker than the producer has up to it.
    /// </summary>
    private static double? MapCreatePaneScrollOffsetYByMigrationMarker(
        AvaloniaEdit.Document.TextDocument producerDoc,
        AvaloniaEdit.Document.TextDocument destinationDoc,
        double yProdOben,
        double producerLineHeight,
        double schemaLineHeight)
    {
        var producerProbeLine = Math.Clamp(
            2 + (int)(yProdOben / producerLineHeight),
            1,
            producerDoc.LineCount);

        var marker = BackwardsFindLastMigrationMarker(producerDoc, producerProbeLine);
        if (marker == null)
            return null;

        var ordinal = CountMarkerOccurrenceFromTopUntil(producerDoc, marker.Value.line, 1, marker.Value.marker);
        if (ordinal <= 0)
            return null;

        var destinationLine = FindMarkerOccurrenceLineNumber(destinationDoc, marker.Value.marker, ordinal);
        if (destinationLine <= 0)
            return null;

        var markerProdLine = marker.Value.line;
        // Pixel distance of the producer's marker line from the top of its viewport; it is
        // negative when the marker has scrolled above the top.
        var offsetInPixelInProducersPane = (markerProdLine - 1) * producerLineHeight - yProdOben;
        var pixelsBefore = (destinationLine - 1) * schemaLineHeight - offsetInPixelInProducersPane;
        return Math.Max(0d, pixelsBefore);
    }

    private static (int line, string marker)? BackwardsFindLastMigrationMarker(
        AvaloniaEdit.Document.TextDocument erzeugerDocument,
        int producerProbeLine)
    {
        for (var lineNumber = producerProbeLine; lineNumber >= 1; lineNumber--)
        {
            var zeile = erzeugerDocument.GetLineByNumber(lineNumber);
            var zeilenText = erzeugerDocument.GetText(zeile.Offset, zeile.Length);
            foreach (var typ in DateiTypenReihenfolge)
            {
                if (!zeilenText.Contains(typ, StringComparison.OrdinalIgnoreCase))
                    continue;

                return (lineNumber, typ);
            }
        }

        return null;
    }

    /// <summary>
    /// Counts the lines from topProducerLine through producerUntilLine that contain the marker,
    /// case-insensitively; a line holding it twice counts once. Since the marker line itself is
    /// included, the count for a found marker is at least 1.
    /// </summary>
    private static int CountMarkerOccurrenceFromTopUntil(
        AvaloniaEdit.Document.TextDocument producerDoc,
        int producerUntilLine,
        int topProducerLine,
        string marker)
    {
        var n = 0;
        for (var lineNr = topProducerLine; lineNr <= producerUntilLine && lineNr <= producerDoc.LineCount; lineNr++)
        {
            var line = producerDoc.GetLineByNumber(lineNr);
            if (producerDoc.GetText(line.Offset, line.Length)
                .Contains(marker, StringComparison.OrdinalIgnoreCase))
                n++;
        }

        return n;
    }

    /// <summary>
    /// Returns the 1-based line number of the nth line containing the marker, counted the same way
    /// as CountMarkerOccurrenceFromTopUntil so the ordinals match. It returns 0 when the document
    /// has fewer than n such lines.
    /// </summary>
    private static int FindMarkerOccurrenceLineNumber(
        AvaloniaEdit.Document.TextDocument document,
        string marker,
        int zielOccurrenceOneBased)
    {
        var n = 0;
        for (var lineNr = 1; lineNr <= document.LineCount; lineNr++)
        {
            var line = document.GetLineByNumber(lineNr);
            if (!document.GetText(line.Offset, line.Length)
                .Contains(marker, StringComparison.OrdinalIgnoreCase))
                continue;

            n++;
            if (n == zielOccurrenceOneBased)
                return lineNr;
        }

        return 0;
    }

    /// <summary>
    /// When the new DataContext is not a DatabaseComparerViewModel, the old one is still detached,
    /// but the editors keep their current text and no callbacks are assigned.
    /// </summary>
    private void OnPanelComparer_VmWechselte(object? sender, EventArgs e)
    {
        if (_komponentenVm != null)
        {
            _komponentenVm.PropertyChanged -= OnComparerViewModelPropertyChanged;
            _komponentenVm.RequestNavigationSync -= OnViewModelRequestNavigationSync;
        }

        _komponentenVm = DataContext as DatabaseComparerViewModel;
        if (_komponentenVm != null)
        {
            _komponentenVm.PropertyChanged += OnComparerViewModelPropertyChanged;
            _komponentenVm.RequestNavigationSync += OnViewModelRequestNavigationSync;

            // The texts are pushed once here because PropertyChanged reports only later changes,
            // not the values already present on the new view model.
            SqlTextEditorBehaviors.SetDocumentTextPreserveCaret(CompareEditor, _komponentenVm.CompareText);
            SqlTextEditorBehaviors.SetDocumentTextPreserveCaret(SourceCreateEditor, _komponentenVm.SourceCreateScript);
            SqlTextEditorBehaviors.SetDocumentTextPreserveCaret(SourceDropEditor, _komponentenVm.SourceDropScript);
            SqlTextEditorBehaviors.SetDocumentTextPreserveCaret(DestinationCreateEditor, _komponentenVm.DestinationCreateScript);
            SqlTextEditorBehaviors.SetDocumentTextPreserveCaret(DestinationDropEditor, _komponentenVm.DestinationDropScript);

            // These delegates let the view model ask for file paths and dialogs without knowing
            // the view; each one needs this panel to be inside a top-level window to do anything.
            _komponentenVm.GetSaveFilePathAsync = AsyncGetSaveFilePath;
            _komponentenVm.GetExportSchemaFilePathAsync = AsyncExportByFilePath;
            _komponentenVm.OpenMigrationScriptEditorAsync = AsyncOpenMigrationScriptEditor;

            _komponentenVm.ConfirmRemoveMigrationScriptAsync = AsyncConfirmRemoveMigrationScript;
            _komponentenVm.OpenUpdateScriptsEditorAsync = AsyncOpenUpdateScriptsQueryEditor;
            _komponentenVm.OpenObjectScriptRemarkEditorAsync = AsyncOpenObjectScriptRemarkEditor;
            _komponentenVm.OpenMigrateDataEditorCallback = AsyncOpenMigrateDataEditor;
            _komponentenVm.OpenScriptViewerAsync = AsyncOpenScriptViewerDialog;

            // No focus or scroll on this initial sync, so the lists keep their scroll position.
            SyncAllListBoxSelectionsFromViewModel();
        }
    }

    /// <summary>
    /// Without a hosting Window, the task completes at once and no dialog is shown.
    /// </summary>
    private async Task AsyncOpenScriptViewerDialog(ICompareProject project, string[] args)
    {
        var window = TopLevel.GetTopLevel(this) as Window;
        if (window == null)
            return;

        var dlg = new ScriptViewerWindow();
        dlg.SetData(project, args);
        await dlg.ShowDialog(window);
    }

    private async Task AsyncOpenMigrateDataEditor(MigrationScriptItem migrationScriptItem)
    {
        var window = TopLevel.GetTopLevel(this) as Window;
        if (window == null)
            return;

        var vm = DataContext as DatabaseComparerViewModel;
        if (vm?.CompareProject == null)
            return;

        // Queues the reset of the structure trees and the compare editor to their top before the
        // modal dialog opens; the posted work runs when the dispatcher gets to it.
        RemoveRedundantModifierDecorations();

        var model = new MigrateScriptQueryEditorWindow();
        model.SetData(migrationScriptItem, vm.CompareProject);
        await model.ShowDialog(window);
    }

    private async Task AsyncOpenObjectScriptRemarkEditor(ObjectScript? forObject)
    {
        var window = TopLevel.GetTopLevel(this) as Window;
        if (window == null)
            return;

        var dlg = new ObjectScriptRemarkWindow();
        dlg.SetData(forObject);
        await dlg.ShowDialog(window);
    }

    /// <summary>
    /// Returns null when there is no hosting Window; otherwise returns whatever Result the dialog
    /// holds after it closes. CreateTable is the type preselected when the caller gives none.
    /// </summary>
    private async Task<(string path, UpdateScriptType type)?> AsyncOpenMigrationScriptEditor(string suggestedFileName, UpdateScriptType? preferredType)
    {
        var topLevel = TopLevel.GetTopLevel(this) as Window;
        if (topLevel == null)
            return null;

        var dialog = new MigrateScriptEditorWindow();
        dialog.SetInitial(suggestedFileName, preferredType ?? UpdateScriptType.CreateTable);
        await dialog.ShowDialog(topLevel);
        return dialog.Result;
    }

    /// <summary>
    /// Without a hosting Window the answer is false, so no removal is confirmed.
    /// </summary>
    private async Task<bool> AsyncConfirmRemoveMigrationScript(string fileName)
    {
        var window = TopLevel.GetTopLevel(this) as Window;
        if (window == null)
            return false;

        var frage = string.Format(Lang.Resources.MigrationScripts_ConfirmRemove, fileName);
        var titel = Lang.Resources.MigrationScripts_Remove;
        return await MessageDialog.ShowYesNo(window, frage, titel, MessageDialogKind.Warning);
    }

    /// <summary>
    /// The project extension is stored with a leading dot. DefaultExtension takes it without the
    /// dot, while the filter pattern prepends "*". TryGetLocalPath yields null for a file that has
    /// no local path, and the caller gets null as well when the picker is cancelled.
    /// </summary>
    private async Task<string?> AsyncGetSaveFilePath(string defaultProjekt)
    {
        var topLevel = TopLevel.GetTopLevel(this);
        if (topLevel?.StorageProvider == null)
            return null;

        var options = new FilePickerSaveOptions
        {
            Title = "Save",
            DefaultExtension = Constants.ProjectFileExtension.TrimStart('.'),
            FileTypeChoices = new[]
            {
                new FilePickerFileType(Lang.Resources.Dialog_OpenProject_Filter)
                {
                    Patterns = new[] { "*" + Constants.ProjectFileExtension },
                }
            },
            SuggestedFileName = defaultProjekt,
        };

        var file = await topLevel.StorageProvider.SaveFilePickerAsync(options);
        return file?.TryGetLocalPath();
    }

    /// <summary>
    /// Same flow as the project save picker, fixed to a single "*.sql" filter and a localized
    /// title.
    /// </summary>
    private async Task<string?> AsyncExportByFilePath(string defaultFileName)
    {
        var topLevel = TopLevel.GetTopLevel(this);
        if (topLevel?.StorageProvider == null)
            return null;

        var options = new FilePickerSaveOptions
        {
            Title = Lang.Resources.Dialog_ExportSchema_Title,
            DefaultExtension = "sql",
            FileTypeChoices = new[]
            {
                new FilePickerFileType("SQL")
                {
                    Patterns = new[] { "*.sql" },
                }
            },
            SuggestedFileName = defaultFileName,
        };

        var file = await topLevel.StorageProvider.SaveFilePickerAsync(options);
        return file?.TryGetLocalPath();
    }

    /// <summary>
    /// After the modal dialog closes, the view model is refreshed only when the editor was opened
    /// for a specific object; with a null object it is not refreshed.
    /// </summary>
    private async Task AsyncOpenUpdateScriptsQueryEditor(ObjectScript? forObject)
    {
        var window = TopLevel.GetTopLevel(this) as Window;
        if (window == null)
            return;

        var vm = DataContext as DatabaseComparerViewModel;
        if (vm?.CompareProject == null)
            return;

        var dlg = new UpdateScriptQueryEditorWindow();
        dlg.SetData(vm.CompareProject.UpdateScriptGenerator, forObject);
        await dlg.ShowDialog(window);
        if (forObject != null)
            vm.RefreshAfterUpdateScriptsEditorClosed();
    }

    /// <summary>
    /// Each editor is rewritten only for its own property. A SelectedObjectScript change re-syncs
    /// the four lists without moving focus or scroll.
    /// </summary>
    private void OnComparerViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        var vm = DataContext as DatabaseComparerViewModel;
        if (vm == null)
            return;

        if (e.PropertyName == nameof(DatabaseComparerViewModel.CompareText))
            SqlTextEditorBehaviors.SetDocumentTextPreserveCaret(CompareEditor, vm.CompareText);
        if (e.PropertyName == nameof(DatabaseComparerViewModel.SourceCreateScript))
            SqlTextEditorBehaviors.SetDocumentTextPreserveCaret(SourceCreateEditor, vm.SourceCreateScript);
        if (e.PropertyName == nameof(DatabaseComparerViewModel.SourceDropScript))
            SqlTextEditorBehaviors.SetDocumentTextPreserveCaret(SourceDropEditor, vm.SourceDropScript);
        if (e.PropertyName == nameof(DatabaseComparerViewModel.DestinationCreateScript))
            SqlTextEditorBehaviors.SetDocumentTextPreserveCaret(DestinationCreateEditor, vm.DestinationCreateScript);
        if (e.PropertyName == nameof(DatabaseComparerViewModel.DestinationDropScript))
            SqlTextEditorBehaviors.SetDocumentTextPreserveCaret(DestinationDropEditor, vm.DestinationDropScript);
        if (e.PropertyName == nameof(DatabaseComparerViewModel.SelectedObjectScript))
            SyncAllListBoxSelectionsFromViewModel();
    }

    /// <summary>
    /// All four lists receive the same item; only the list that contains it ends up with a
    /// selection, and the others are cleared.
    /// </summary>
    private void SyncAllListBoxSelectionsFromViewModel()
    {
        if (ViewModel == null)
            return;

        var current = ViewModel.SelectedObjectScript;
        syncOneListSelectionFromViewModel(ExistsInBothList, ViewModel.ExistsInBoth, current, false);
        syncOneListSelectionFromViewModel(ExistsInSourceList, ViewModel.ExistsInSource, current, false);
        syncOneListSelectionFromViewModel(ExistsInDestinationList, ViewModel.ExistsInDestination, current, false);
        syncOneListSelectionFromViewModel(SameInBothList, ViewModel.SameInBoth, current, false);
    }

    private static void syncOneListSelectionFromViewModel(ListBox? listBox, IList? backing, ObjectScript? current,
        bool focusInListAfterSync)
    {
        if (listBox == null || backing == null)
            return;

        // A list that does not contain the item has its selection cleared, which also covers a
        // null current item unless the list holds null.
        if (!backing.Contains(current))
        {
            listBox.SelectedItem = null;
            return;
        }

        var scroller = listBox.FindDescendantOfType<ScrollViewer>();
        // The offset is captured before selecting because setting SelectedItem can scroll the
        // list. In passive syncs it is restored afterwards, so only navigation requests move the
        // viewport.
        var previousScroll = scroller?.Offset;

        listBox.SelectedItem = current;

        if (focusInListAfterSync)
        {
            scrollSelectedItemIntoView(listBox);
            return;
        }
        if (scroller != null && previousScroll.HasValue)
            scroller.Offset = previousScroll.Value;
    }

    /// <summary>
    /// ScrollIntoView is skipped when nothing is selected, where SelectedIndex is -1.
    /// </summary>
    private static void scrollSelectedItemIntoView(ListBox listBox)
    {
        if (listBox.SelectedIndex < 0)
            return;

        listBox.ScrollIntoView(listBox.SelectedIndex);
    }

    /// <summary>
    /// The control the navigation came from is skipped, so its own selection is not written back
    /// into it. The right-hand lists count as one origin, so all four are skipped together. The
    /// trees and the lists are scrolled to show the item.
    /// </summary>
    private void OnViewModelRequestNavigationSync(ObjectScript objectScript, ComparerNavigationOrigin origin)
    {
        RemoveRedundantModifierDecorations();

        if (origin != ComparerNavigationOrigin.SourceTree)
            syncTreeFromObjectScript(SourceTreeView, true, objectScript, true);
        if (origin != ComparerNavigationOrigin.DestinationTree)
            syncTreeFromObjectScript(DestinationTreeView, false, objectScript, true);
        if (origin != ComparerNavigationOrigin.RightList)
        {
            syncOneListSelectionFromViewModel(ExistsInBothList, ViewModel?.ExistsInBoth, objectScript, true);
            syncOneListSelectionFromViewModel(ExistsInSourceList, ViewModel?.ExistsInSource, objectScript, true);
            syncOneListSelectionFromViewModel(ExistsInDestinationList, ViewModel?.ExistsInDestination, objectScript, true);
            syncOneListSelectionFromViewModel(SameInBothList, ViewModel?.SameInBoth, objectScript, true);
        }
    }

    /// <summary>
    /// The matching node's ancestors are expanded first so the node is realised before the view
    /// model selects it and the view scrolls to it. If the view model finds no node, the tree is
    /// left as it is.
    /// </summary>
    private void syncTreeFromObjectScript(DatabaseStructureTreeView view, bool useSource, ObjectScript expected,
        bool scrollIfNeeded)
    {
        if (ViewModel == null)
            return;

        var treeNode = ViewModel.FindTreeNodeForObjectScript(expected, useSource);
        if (treeNode == null)
            return;

        treeNode.ExpandPathToRoot();
        ViewModel.SetTreeSelectedItem(useSource, treeNode);
        if (scrollIfNeeded)
            view.ScrollSelectedItemIntoView();
    }

    /// <summary>
    /// The list counts as the active one even when its selection was cleared. The view model's
    /// selection is only replaced when the new item is an ObjectScript.
    /// </summary>
    private void ListBox_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sender is not ListBox listBox || ViewModel == null)
            return;

        ViewModel.SetLastActiveObjectScriptList(listObjectScriptBoxKind(listBox));
        if (listBox.SelectedItem is ObjectScript selectedObjectScript)
        {
            ViewModel.LastActiveObjectScript = selectedObjectScript;
            ViewModel.SelectObjectScriptFromRightList(selectedObjectScript);
        }
    }

    /// <summary>
    /// Only selections that add items trigger the reset; a selection that merely removes items does
    /// not.
    /// </summary>
    private void OnTreeViewRootSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (e.AddedItems.Count > 0)
            RemoveRedundantModifierDecorations();
    }

    /// <summary>Scrollt nach dem Layout beide Strukturbäume und den Vergleichseditor an den Anfang.</summary>
    private void RemoveRedundantModifierDecorations()
    {
        Dispatcher.UIThread.Post(RetryScrollStructureTreeToTop, DispatcherPriority.Loaded);
    }

    /// <summary>
    /// Both structure trees are reset to offset (0,0); the compare editor is reset only while it
    /// lacks keyboard focus.
    /// </summary>
    private void RetryScrollStructureTreeToTop()
    {
        scrollTreeCheckableViewportToTop(SourceStructureTree);
        scrollTreeCheckableViewportToTop(DestinationStructureTree);
        scrollEditorCompareTextToFirstLine(CompareEditor);
    }

    private static void scrollTreeCheckableViewportToTop(Control? view)
    {
        if (view == null)
            return;

        var tinyScrollViewer = view.FindDescendantOfType<ScrollViewer>();
        if (tinyScrollViewer != null)
            tinyScrollViewer.Offset = new Avalonia.Vector(0, 0);
    }

    private static void scrollEditorCompareTextToFirstLine(AvaloniaEdit.TextEditor? editor)
    {
        if (editor == null)
            return;

        if (SqlTextEditorBehaviors.HasKeyboardFocus(editor))
            return;

        // ScrollToLine and the direct offset reset both run, so the editor ends up at the top
        // whether or not its ScrollViewer is found.
        editor.ScrollToLine(1);
        var scroller = editor.FindDescendantOfType<ScrollViewer>();
        if (scroller != null)
            scroller.Offset = new Avalonia.Vector(0, 0);
    }

    /// <summary>
    /// Each list marks itself as the active list when it loads, so the list that loads last is
    /// recorded. It then takes over the view model's current selection if it contains it.
    /// </summary>
    private void OnAnyObjectScriptListBoxLoaded(object? sender, RoutedEventArgs e)
    {
        if (sender is not ListBox listBox || ViewModel == null)
            return;

        ViewModel.SetLastActiveObjectScriptList(listObjectScriptBoxKind(listBox));

        if (ViewModel.SelectedObjectScript != null && listBox.ItemsSource is IList l &&
            l.Contains(ViewModel.SelectedObjectScript))
        {
            listBox.SelectedItem = ViewModel.SelectedObjectScript;
        }

        if (listBox.SelectedItem is ObjectScript sel)
            ViewModel.LastActiveObjectScript = sel;
    }

    /// <summary>
    /// Maps a list to its kind by its Name from the XAML; a renamed list box falls through to None.
    /// </summary>
    private static ObjectScriptListKind listObjectScriptBoxKind(ListBox listBox)
    {
        return listBox.Name switch
        {
            "ExistsInBothList" => ObjectScriptListKind.ExistsInBoth,
            "ExistsInSourceList" => ObjectScriptListKind.ExistsInSource,
            "ExistsInDestinationList" => ObjectScriptListKind.ExistsInDestination,
            "SameInBothList" => ObjectScriptListKind.SameInBoth,
            _ => ObjectScriptListKind.None
        };
    }
}
