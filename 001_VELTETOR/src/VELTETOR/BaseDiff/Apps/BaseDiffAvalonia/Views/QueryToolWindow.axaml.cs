/*
 * Lets the user browse a database structure tree, generate a query for the chosen object, run SQL
 * through an explorer, show the result in a grid and export it to CSV. SetData must be called
 * first: it stores the explorer and schemas, builds the tree root and resets the editor and grid,
 * and until then selection, search and execution return early. Selecting a node, directly or
 * through SearchTable, fills the editor with the explorer's query for that object. Running SQL
 * converts the returned DataTable into ResultRow objects kept in _resultRows and bound to the
 * grid, and sets CanExportCsv. Export then reads those rows by the grid's column headers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using AvaloniaEdit.Indentation.CSharp;
using AvaloniaEdit.TextMate;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Interop;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Lang;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Models;
using VELTETOR.BaseDiff.MetadataExplorer.Extensions;
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TextMateSharp.Grammars;
using static VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Lang.Resources;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views;

public partial class QueryToolWindow : Window, INotifyPropertyChanged
{
    private static readonly ILogger Logger = NullLogger.Instance;
    /// <summary>
    /// Null until SetData runs; the selection, search and execution paths check it, or the tree
    /// root built with it, before doing anything.
    /// </summary>
    private IMetadataExplorer? _explorer;
    private IEnumerable<SchemaMetadata>? _schemas;
    private bool _canExportCsv;

    public event PropertyChangedEventHandler? PropertyChanged;

    public bool CanExportCsv
    {
        get => _canExportCsv;
        private set
        {
            // Notifying only on a real change keeps bindings on CanExportCsv from receiving
            // redundant updates.
            if (_canExportCsv == value)
                return;
            _canExportCsv = value;
            OnPropertyChanged();
        }
    }

    protected void OnPropertyChanged([global::System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
    {
        // With the CallerMemberName default, a call from the CanExportCsv setter reports
        // "CanExportCsv" as the changed property.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Holds at most one root, which SetData clears and replaces.
    /// </summary>
    private readonly ObservableCollection<DatabaseStructureTreeNode> _treeRoots = new();

    /// <summary>Databáza → tabuľky (Apply Selected Objects).</summary>
    public ObservableCollection<DatabaseStructureTreeNode> TreeRoots => _treeRoots;

    private DatabaseStructureTreeNode? _treeRoot;
    private DatabaseStructureTreeNode? _selectedTreeNode;

    /// <summary>Iba pre view (odporúčané bindovanie).</summary>
    public DatabaseStructureTreeNode? SelectedTreeNode
    {
        get => _selectedTreeNode;
        set
        {
            // Re-selecting the same node does not regenerate the query, so editor text the user
            // has changed is kept.
            if (ReferenceEquals(_selectedTreeNode, value))
                return;
            _selectedTreeNode = value;
            OnPropertyChanged();
            // A null selection also reaches this call, which then returns without changes.
            ApplySelectQueryFromNode();
        }
    }

    public QueryToolWindow()
    {
        InitializeComponent();
        // Binding to the window itself exposes TreeRoots, SelectedTreeNode and CanExportCsv to the
        // markup.
        DataContext = this;

        // Hotkeys
        KeyDown += OnWindowKeyDown;
        global::App.WindowKeyBinding.BindEnterKey(this, null);

        Opened += (_, _) => ApplySqlTheme();

        ExecuteButton.Click += OnRunClick;
        ExportCsvButton.Click += OnExportCsvClick;
    }

    private void ApplySqlTheme()
    {
        if (QueryEditor == null)
            return;

        try
        {
            // Dark+ reads well on almost all popular themes.
            var options = new RegistryOptions(ThemeName.DarkPlus);
            // A failure in any of these three steps falls into the empty catch, leaving the editor
            // usable without highlighting.
            var installation = QueryEditor.InstallTextMate(options);
            var language = options.GetLanguageByExtension(".sql");
            installation.SetGrammar(options.GetScopeByLanguageId(language.Id));
        }
        catch
        {
            // If grammar loading fails (missing dependency), keep the editor functional without highlighting.
        }

        // Runs whether or not highlighting was set up.
        SqlTextEditorBehaviors.AttachIfNeeded(QueryEditor);
    }

    /// <summary>
    /// Normalize name to a safe path segment (Windows-friendly filename).
    /// </summary>
    internal static string SanitizeFileName(string? raw)
    {
        // Null, empty or whitespace input gives an empty string, which GetSqlFileNameBase then
        // drops.
        if (string.IsNullOrWhiteSpace(raw))
            return string.Empty;
        var invalid = Path.GetInvalidFileNameChars();
        var s = raw.Trim();
        // Example where ':' is an invalid file name character: " my:db. " trims to "my:db.",
        // becomes "my_db.", and the trim below gives "my_db".
        foreach (var ch in invalid)
            s = s.Replace(ch, '_');
        // A name made only of dots, underscores, spaces and dashes ends up empty.
        s = s.Trim('.', '_', ' ', '-');
        return s;
    }

    /// <summary>
    /// Preload from MainWindow: database structure is already used for tree (not plain list).
    /// </summary>
    public void SetData(IMetadataExplorer explorer, IEnumerable<SchemaMetadata>? loadedDatabaseStructure = null)
    {
        _explorer = explorer;
        // A caller-supplied structure avoids reading it again from the explorer.
        _schemas = loadedDatabaseStructure ?? explorer.GetDatabaseStructure();
        Title = string.Format(QueryTool_Title, explorer.DatabaseName, explorer.DatabaseType);
        _treeRoot = DatabaseStructureTreeNode.BuildFromSchemas(_schemas, (_, depth) => depth < 1);
        // Clearing first keeps exactly one root when SetData is called again for another database.
        TreeRoots.Clear();
        TreeRoots.Add(_treeRoot);

        StatusText.Text = null;
        // Resetting status, editor and grid keeps no output from a previously loaded database.
        QueryEditor.Document.Text = string.Empty;
        ClearResultGrid();
    }

    /// <summary>
    /// Called from MainWindow after Search: select node for given table.
    /// </summary>
    public void SearchTable(string searchTableName)
    {
        if (_treeRoot is null || string.IsNullOrWhiteSpace(searchTableName))
            return;
        var node = _treeRoot.FindFirstTableNodeByText(searchTableName);
        // With no match, the selection and editor text stay as they were.
        if (node is not null)
            SelectedTreeNode = node;
    }

    private void ApplySelectQueryFromNode()
    {
        if (_explorer is null || SelectedTreeNode is null)
            return;

        // Nodes without selectable metadata leave the editor untouched.
        var metadata = SelectedTreeNode.GetSelectableMetadata();
        if (metadata is null)
            return;

        try
        {
            var sql = _explorer.SelectQuery(metadata);
            // A null or empty query keeps the current editor text.
            if (!string.IsNullOrEmpty(sql))
                QueryEditor.Document.Text = sql;
        }
        catch (Exception ex)
        {
            Logger.LogWarning(ex, Lang.Resources.Log_Warning_QueryTool_SelectQueryFailed);
            StatusText.Text = string.Format(QueryTool_Error, ex.Message);
        }
    }

    private void OnRunClick(object? sender, RoutedEventArgs e)
    {
        ExecuteCurrentSql();
    }

    private void OnExportCsvClick(object? sender, RoutedEventArgs e)
    {
        // The handler returns at once; the export reports write failures itself through
        // StatusText.
        _ = ExportCsvAsync();
    }

    private async Task ExportCsvAsync()
    {
        if (!CanExportCsv || _resultRows is null || _resultRows.Count == 0)
            return;

        // Rows and headers are captured before the dialog's await, so a query run meanwhile, which
        // replaces _resultRows with a new list, does not change what is written.
        var rows = _resultRows;
        var columnHeaders = new List<string>();
        // BindTabularResult sets each header to the column name, so every header is also a key of
        // ResultRow.
        foreach (var col in ResultsGrid.Columns)
        {
            if (col is DataGridTextColumn { Header: string h })
                columnHeaders.Add(h);
        }

        if (columnHeaders.Count == 0)
            return;

        var topLevel = TopLevel.GetTopLevel(this);
        if (topLevel?.StorageProvider is not { } sp)
            return;

        var save = new FilePickerSaveOptions
        {
            Title = QueryTool_ExportCsvDialogTitle,
            DefaultExtension = "csv",
            FileTypeChoices = new[]
            {
                new FilePickerFileType("CSV")
                {
                    Patterns = new[] { "*.csv" }
                }
            },
        };
        // Example: database "Sales" and object "dbo.Orders" give "Sales - dbo.Orders" plus the
        // fixed suffix from GetSqlFileNameBase.
        save.SuggestedFileName =
            GetSqlFileNameBase(_explorer?.DatabaseName, GetSelectedObjectTitle(SelectedTreeNode));

        var file = await sp.SaveFilePickerAsync(save);
        var path = file?.TryGetLocalPath();
        // A cancelled dialog or a file without a local path writes nothing.
        if (string.IsNullOrEmpty(path))
            return;

        try
        {
            var culture = CultureInfo.CurrentCulture;
            var csvConfig = new CsvHelper.Configuration.CsvConfiguration(culture);
            // The CsvConfiguration built from the same culture takes its delimiter from this list
            // separator, so the sep= hint matches the fields, e.g. ";" for many European cultures
            // and "," for en-US.
            var listSep = culture.TextInfo.ListSeparator;
            // The existing file is overwritten, and the UTF-8 byte order mark marks the encoding
            // for readers.
            using var writer = new StreamWriter(path, append: false, encoding: new UTF8Encoding(encoderShouldEmitUTF8Identifier: true));
            using var csv = new CsvHelper.CsvWriter(writer, csvConfig, leaveOpen: false);

            // Explicit first line: list separator from the current culture.
            csv.WriteField($"sep={listSep}", shouldQuote: false);
            csv.NextRecord();

            foreach (var h in columnHeaders)
                csv.WriteField(h);
            csv.NextRecord();

            foreach (var row in rows)
            {
                foreach (var h in columnHeaders)
                    csv.WriteField(row[h]?.ToString() ?? string.Empty);
                csv.NextRecord();
            }

            StatusText.Text = QueryTool_ExportCsvDone;
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, Lang.Resources.Log_Error_QueryTool_ExportCsvFailed);
            StatusText.Text = string.Format(QueryTool_Error, ex.Message);
        }
    }

    private void ExecuteCurrentSql()
    {
        if (_explorer is null)
            return;

        // Whitespace-only text counts as empty and clears the grid and status.
        var sql = QueryEditor.Document.Text?.Trim();
        if (string.IsNullOrEmpty(sql))
        {
            StatusText.Text = null;
            ClearResultGrid();
            return;
        }

        StatusText.Text = null;

        try
        {
            // The table is disposed at the end of the block; BindTabularResult has already copied
            // every value into ResultRow objects, so the grid no longer needs it.
            using var table = _explorer.ExecuteQuery(sql);
            // A null table shows a count of 0.
            var rows = table?.Rows?.Count ?? 0;
            StatusText.Text = string.Format(QueryTool_RowsCount, rows);

            BindTabularResult(table);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, Lang.Resources.Log_Error_QueryTool_Execute);
            StatusText.Text = string.Format(QueryTool_Error, ex.Message);
            ClearResultGrid();
        }
    }

    /// <summary>
    /// Shared by binding and export; null whenever no result is shown.
    /// </summary>
    private List<ResultRow>? _resultRows;

    private void BindTabularResult(DataTable? table)
    {
        ResultsGrid.Columns.Clear();
        // A null table or one without columns leaves an empty grid and disables export.
        if (table == null || table.Columns.Count == 0)
        {
            ResultsGrid.ItemsSource = null;
            _resultRows = null;
            CanExportCsv = false;
            return;
        }

        foreach (DataColumn col in table.Columns)
        {
            // The bracketed path binds through the ResultRow indexer, e.g. column "Id" binds to
            // row["Id"].
            var path = $"[{col.ColumnName}]";

            var col_name = col.ColumnName;

            ResultsGrid.Columns.Add(new DataGridTextColumn
            {
                Header = col.ColumnName,
                Binding = new Avalonia.Data.Binding(path),
                Width = new DataGridLength(1, DataGridLengthUnitType.Auto),
                FontSize = 10.0,
                CanUserSort = true,
                CustomSortComparer = new ColumnValueComparer(col_name)
            });
        }

        var data = new List<ResultRow>();
        foreach (DataRow row in table.Rows)
        {
            var resultRow = new ResultRow();
            foreach (DataColumn col in table.Columns)
            {
                // DBNull becomes null so the comparer's null ordering and the empty CSV fields
                // apply.
                resultRow[col.ColumnName] = row[col] is DBNull ? null : row[col];
            }
            data.Add(resultRow);
        }

        _resultRows = data;
        ResultsGrid.ItemsSource = new Avalonia.Collections.DataGridCollectionView(data);
        // A result with columns but no rows shows headers only and keeps export disabled.
        CanExportCsv = data.Count > 0;
    }

    private void ClearResultGrid()
    {
        ResultsGrid.Columns.Clear();
        ResultsGrid.ItemsSource = null;
        _resultRows = null;
        CanExportCsv = false;
    }

    private static string? GetSelectedObjectTitle(DatabaseStructureTreeNode? node)
    {
        var metadata = node?.GetSelectableMetadata();
        // The explorer's full name is used when the metadata has an explorer, otherwise the plain
        // name; other metadata kinds or no selection give null.
        return metadata switch
        {
            TableMetadata t => t.Explorer?.GetTableFullname(t, true) ?? t.TableName,
            ViewMetadata v => v.Explorer?.GetTableFullname(v, true) ?? v.TableName,
            FunctionMetadata f => f.Explorer?.GetTableFullname(f, true) ?? f.TableName,
            StoredProcedureMetadata sp => sp.Explorer?.GetTableFullname(sp, true) ?? sp.TableName,
            _ => null
        };
    }

    private static string GetSqlFileNameBase(string? databaseName, string? selectedObjectTitle)
    {
        var dbPart = SanitizeFileName(databaseName);
        var objPart = SanitizeFileName(selectedObjectTitle);
        // Empty parts are dropped, so a missing object name gives just the database part without
        // the separator.
        var combined = string.Join(
            " - ",
            new[] { dbPart, objPart }.Where(s => s.Length > 0));
        // Both parts empty fall back to a "query" base; in every case the same fixed suffix
        // follows.
        return combined.Length == 0
            ? "query_2026_01_27"
            : combined + "_2026_01_27";
    }

    private void OnWindowKeyDown(object? sender, KeyEventArgs e)
    {
        // F5 runs the same path as the execute button.
        if (e.Key == Key.F5)
        {
            ExecuteCurrentSql();
        }
    }

    private sealed class ResultRow
    {
        /// <summary>
        /// One dictionary per row, keyed by column name.
        /// </summary>
        private readonly Dictionary<string, object?> _values = new();

        public object? this[string columnName]
        {
            // Reading an unknown column yields null instead of throwing.
            get => _values.TryGetValue(columnName, out var value) ? value : null;
            set => _values[columnName] = value;
        }
    }

    private sealed class ColumnValueComparer : System.Collections.IComparer
    {
        private readonly string _columnName;

        public ColumnValueComparer(string columnName)
        {
            _columnName = columnName;
        }

        public int Compare(object? x, object? y)
        {
            // Items that are not ResultRow objects compare as equal.
            if (x is not ResultRow rowX || y is not ResultRow rowY)
                return 0;

            var vx = rowX[_columnName];
            var vy = rowY[_columnName];

            // Nulls order before any value in an ascending sort.
            if (vx is null && vy is null) return 0;
            if (vx is null) return -1;
            if (vy is null) return 1;

            // Comparable values use their own ordering, e.g. integers 9 and 10 sort numerically;
            // the rest fall back to case-insensitive text.
            if (vx is IComparable cx && vy is IComparable cy)
                return cx.CompareTo(cy);

            return string.Compare(vx.ToString(), vy.ToString(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
