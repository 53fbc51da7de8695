/*
 * A helper dialog that builds a database change script from one of several tabs. The caller passes
 * a compare project to SetData, which fills each tab's dropdowns from the project's source and
 * destination schemas. Selection changes cascade: picking a table loads its columns or
 * constraints, sorted by name, into the dependent dropdowns, and picking a column pre-fills the
 * name or data type box. Each tab's button checks its inputs in order and logs a warning at the
 * first missing one, leaving the window open. Otherwise it stores the script from a metadata
 * explorer in Output and closes, so callers read Output once the window has closed.
 */
using App;
using Avalonia.Controls;
using Avalonia.Interactivity;
using AvaloniaEdit;
using AvaloniaEdit.Document;
using AvaloniaEdit.TextMate;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Logging;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Interop;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;
using VELTETOR.BaseDiff.ScriptGenerator;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using TextMateSharp.Grammars;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Lang;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views;

public partial class ScriptBuildHelperWindow : Window
{
    /// <summary>
    /// Shared by all instances. Validation failures in this window are reported only through this
    /// logger and never stop the dialog.
    /// </summary>
    private static readonly ILogger _logger = LoggerManager.GetLogger(typeof(ScriptBuildHelperWindow));
    /// <summary>
    /// Null until SetData runs. Every button handler returns silently while it is null.
    /// </summary>
    private ICompareProject? _compareProject;

    /// <summary>
    /// Guards EnsureTextEditorSetup so that TextMate is installed only once, even if the editor is
    /// attached to the visual tree again.
    /// </summary>
    private bool _isTextEditorSetUp;

    public ScriptBuildHelperWindow()
    {
        InitializeComponent();
        WindowKeyBinding.BindEnterKey(this, null);
        // Handlers are wired before SetData, so the resets done in InitializeFromCompasereProject
        // may raise the cascading SelectionChanged handlers below.
        WireEventHandlers();
    }

    /// <summary>
    /// The generated script, set when an action succeeds.
    /// </summary>
    public string? Output
    {
        get;
        private set;
    }

    /// <summary>
    /// Sets the compare project and fills the selection lists.
    /// </summary>
    public void SetData(ICompareProject compareProject)
    {
        // SetData can be called again, and each call resets every tab to its empty state.
        _compareProject = compareProject;
        InitializeFromCompasereProject();
    }

    private void InitializeFromCompasereProject()
    {
        // Seed and increment both start at 1. BtnIdentity_Click uses the same value when a box is
        // empty.
        const int defaultUpDownValue = 1;

        if (_compareProject == null)
        {
            return;
        }

        // Only the copy tab's destination-table list uses these. If the source schemas have no
        // tables, GetSourceTables returns the destination tables instead.
        List<TableMetadata> sourceTables = GetSourceTables();
        // Every other table dropdown gets the merged, de-duplicated list, so a table may come from
        // either database.
        List<TableMetadata> allTables = GetCombinedSourceAndDestinationTablesOrderedByName();

        // Tab Rename table
        SetItemsSource(tableRenameCombo, allTables);
        newTableNameBox.Text = null;

        // Tab Rename column
        SetItemsSource(columnTableCombo, allTables);
        // Dependent dropdowns start empty. They are refilled only when their parent table
        // selection changes.
        SetItemsSource(sourceColumnCombo, null);
        newColumnNameBox.Text = null;

        // Tab Change column data type
        SetItemsSource(changeTypeTableCombo, allTables);
        SetItemsSource(changeTypeColumnCombo, null);
        newDataTypeBox.Text = null;

        // tab Copy column
        SetItemsSource(copyTableCombo, allTables);
        SetItemsSource(copySourceColumnCombo, null);
        SetItemsSource(copyIntegrityColumnCombo, null);
        SetItemsSource(copyDestinationTableCombo, sourceTables);
        SetItemsSource(destinationColumnCombo, null);
        destinationColumnNameBox.Text = null;
        SetItemsSource(destinationIntegrityColumnCombo, null);

        // Tab Rename constraint
        SetItemsSource(constraintTableCombo, allTables);
        SetItemsSource(constraintCombo, null);
        newConstraintNameBox.Text = null;

        // Tab IDENTITY to primary key
        SetItemsSource(identityTableCombo, allTables);
        SetItemsSource(identityColumnCombo, null);
        identitySeedBox.Value = defaultUpDownValue;
        identityIncrementBox.Value = defaultUpDownValue;
        identityPrimaryKeyCheck.IsChecked = false;

        // Tab Copy Data
        ClearEditorText();
    }

    #region Event handlers

    private void WireEventHandlers()
    {
        renameTableButton.Click += BtnRenameTable_Click;
        renameColumnButton.Click += BtnRenameColumn_Click;
        changeDataTypeButton.Click += BtnColumnDataType_Click;
        renameConstraintButton.Click += BtnConstraintRename_Click;
        copyColumnButton.Click += BtnColumnCopy_Click;
        identityButton.Click += BtnIdentity_Click;
        generateInsertButton.Click += BtnInsertSelectQuery_Click;
        openQueryToolButton.Click += BtnOpenQueryTool_Click;

        // Highlighting is installed on first attach, not in the constructor, and
        // EnsureTextEditorSetup makes later attach events do nothing.
        selectQueryEditor.AttachedToVisualTree += delegate
        {
            EnsureTextEditorSetup();
        };

        columnTableCombo.SelectionChanged += delegate
        {
            SelectedTableColumnsChanged();
        };

        sourceColumnCombo.SelectionChanged += RenameColumnColumnsComboBox_SelectionChanged;

        changeTypeTableCombo.SelectionChanged += delegate
        {
            SelectedColumnTypeTableColumnsChanged();
        };

        changeTypeColumnCombo.SelectionChanged += delegate
        {
            SelectedColumnChanged();
        };

        constraintTableCombo.SelectionChanged += delegate
        {
            SelectedConstraintTableChanged();
        };

        constraintCombo.SelectionChanged += delegate
        {
            SelectedConstraintChanged();
        };

        copyTableCombo.SelectionChanged += delegate
        {
            SelectedSourceTableChanged();
        };

        copySourceColumnCombo.SelectionChanged += delegate
        {
            SelectedSourceColumnChanged();
        };

        copyDestinationTableCombo.SelectionChanged += delegate
        {
            SelectedDestinationTableChanged();
        };

        destinationColumnCombo.SelectionChanged += delegate
        {
            SelectedDestinationColumnChanged();
        };

        identityTableCombo.SelectionChanged += delegate
        {
            RefreshIdentityComboBoxColumns();
        };
    }

    #endregion

    #region TextEditor settings

    private void EnsureTextEditorSetup()
    {
        // The flag is set before setup runs, so a setup that fails is not retried on the next
        // attach.
        if (_isTextEditorSetUp)
        {
            return;
        }

        _isTextEditorSetUp = true;
        SetupTextEditor();
    }

    private void ClearEditorText()
    {
        // Does nothing while the editor or its document is missing. An already empty document is
        // also left untouched.
        if (selectQueryEditor?.Document == null)
        {
            return;
        }

        int length = selectQueryEditor.Document.TextLength;
        if (length > 0)
        {
            selectQueryEditor.Document.Replace(0, length, string.Empty);
        }
    }

    /// <summary>
    /// Returns the whole document text, or an empty string when the document has no characters.
    /// </summary>
    private static string GetEditorText(TextEditor editor)
    {
        TextDocument document = editor.Document;
        if (document.TextLength <= 0)
        {
            return string.Empty;
        }

        return document.GetText(0, document.TextLength);
    }

    /// <summary>
    /// Installs TextMate syntax highlighting with the dark theme into the query editor.
    /// </summary>
    private void SetupTextEditor()
    {
        // Any failure in the language, scope or grammar lookup is swallowed, so the editor still
        // works without highlighting.
        try
        {
            RegistryOptions registryOptions = new(ThemeName.DarkPlus);
            // The language is looked up by the file extension stored in the resources, not by a
            // name written in code.
            Language language = registryOptions.GetLanguageByExtension(Lang.Resources.ScriptBuildHelper_TextEditor_Language);

            string? scopeName = registryOptions.GetScopeByLanguageId(language.Id);
            TextMate.Installation? textMateInstallation = selectQueryEditor.InstallTextMate(registryOptions);
            textMateInstallation.SetGrammar(scopeName);
        }
        catch
        {
        }

        // Runs whether or not the TextMate installation succeeded.
        SqlTextEditorBehaviors.AttachIfNeeded(selectQueryEditor);
    }

    #endregion

    #region ScriptHelper methods

    /// <summary>
    /// Sets the items of the dropdown list and clears its selection.
    /// </summary>
    private static void SetItemsSource(ComboBox comboBox, IEnumerable<object>? itemsSource = null)
    {
        comboBox.ItemsSource = itemsSource;
        // The selection is cleared explicitly so that an item from the previous list does not stay
        // selected.
        comboBox.SelectedItem = null;
    }

    /// <summary>
    /// Same effect as the general overload, used for typed column lists.
    /// </summary>
    private static void SetItemsSource(ComboBox comboBox, IEnumerable<ColumnMetadata>? itemsSource)
    {
        comboBox.ItemsSource = itemsSource;
        comboBox.SelectedItem = null;
    }

    #endregion

    #region Tab 'Rename table'

    /// <summary>
    /// Checks run in this order: project, table, new name. The name is trimmed first, so a name
    /// made only of spaces is rejected.
    /// </summary>
    private void BtnRenameTable_Click(object? sender, RoutedEventArgs e)
    {
        if (_compareProject == null)
        {
            return;
        }

        TableMetadata? tableName = tableRenameCombo.SelectedItem as TableMetadata;
        if (tableName == null)
        {
            _logger.LogWarning(Lang.Resources.ScriptBuildHelper_Warning_TableNotSelected);
            return;
        }

        string? newTableName = newTableNameBox.Text?.Trim();
        if (string.IsNullOrWhiteSpace(newTableName))
        {
            _logger.LogWarning(Lang.Resources.ScriptBuildHelper_Warning_NewTableNameNotSpecified);
            return;
        }

        // The table may come from either the source or the destination list, but the script is
        // always produced by the destination explorer.
        Output = _compareProject.DestinationMetadataExplorer.GenerateRenameScript(tableName, newTableName);
        Close();
    }

    #endregion

    #region Tab 'Rename column'

    /// <summary>
    /// Clears the new name box first, so a name typed for a column of the old table does not carry
    /// over.
    /// </summary>
    private void SelectedTableColumnsChanged()
    {
        newColumnNameBox.Text = null;

        if (columnTableCombo.SelectedItem is TableMetadata tableMetadata)
        {
            SetItemsSource(sourceColumnCombo,
                (from c in tableMetadata.Columns orderby c.ColumnName select c).ToList());
        }
        else
        {
            // With no table selected, the column list is cleared by the single-argument overload,
            // which passes null.
            SetItemsSource(sourceColumnCombo);
        }
    }

    /// <summary>
    /// Pre-fills the new name with the column's current name for the user to edit. Leaving it
    /// unchanged still passes validation, because nothing compares it with the old name.
    /// </summary>
    private void RenameColumnColumnsComboBox_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (sourceColumnCombo.SelectedItem is ColumnMetadata columnMetadata)
        {
            newColumnNameBox.Text = columnMetadata.ColumnName;
        }
        else
        {
            newColumnNameBox.Text = null;
        }
    }

    /// <summary>
    /// Needs only the column, not the table: the selected ColumnMetadata alone is passed to the
    /// generator.
    /// </summary>
    private void BtnRenameColumn_Click(object? sender, RoutedEventArgs e)
    {
        if (_compareProject == null)
        {
            return;
        }

        ColumnMetadata? columnMetadata = sourceColumnCombo.SelectedItem as ColumnMetadata;
        if (columnMetadata == null)
        {
            _logger.LogWarning(Lang.Resources.ScriptBuildHelper_Warning_TableColumnNotSelected);
            return;
        }

        string? newColumnName = newColumnNameBox.Text?.Trim();
        if (string.IsNullOrWhiteSpace(newColumnName))
        {
            _logger.LogWarning(Lang.Resources.ScriptBuildHelper_Warning_NewColumnNameNotSpecified);
            return;
        }

        Output = _compareProject.DestinationMetadataExplorer.GenerateRenameScript(columnMetadata, newColumnName);
        Close();
    }

    #endregion

    #region Tab 'Change column data type'

    /// <summary>
    /// Clears the data type box for the same reason the rename tab clears its name box.
    /// </summary>
    private void SelectedColumnTypeTableColumnsChanged()
    {
        newDataTypeBox.Text = null;

        if (changeTypeTableCombo.SelectedItem is TableMetadata tableMetadata)
        {
            SetItemsSource(changeTypeColumnCombo,
                (from c in tableMetadata.Columns orderby c.ColumnName select c).ToList());
        }
        else
        {
            SetItemsSource(changeTypeColumnCombo);
        }
    }

    /// <summary>
    /// Copies the column's current DataType string into the box as a starting value. Clearing the
    /// selection empties the box.
    /// </summary>
    private void SelectedColumnChanged()
    {
        if (changeTypeColumnCombo.SelectedItem is ColumnMetadata columnMetadata)
        {
            newDataTypeBox.Text = columnMetadata.DataType;
        }
        else
        {
            newDataTypeBox.Text = null;
        }
    }

    /// <summary>
    /// The typed data type is only trimmed and checked for emptiness. Any other text is passed to
    /// the generator unchanged.
    /// </summary>
    private void BtnColumnDataType_Click(object? sender, RoutedEventArgs e)
    {
        if (_compareProject == null)
        {
            return;
        }

        ColumnMetadata? columnMetadata = changeTypeColumnCombo.SelectedItem as ColumnMetadata;
        if (columnMetadata == null)
        {
            _logger.LogWarning(Lang.Resources.ScriptBuildHelper_Warning_TableColumnNotSelected);
            return;
        }

        string? newColumnDataType = newDataTypeBox.Text?.Trim();
        if (string.IsNullOrWhiteSpace(newColumnDataType))
        {
            _logger.LogWarning(Lang.Resources.ScriptBuildHelper_Warning_NewDataTypeNotSpecified);
            return;
        }

        Output = _compareProject.DestinationMetadataExplorer.GenerateColumnChangeDataTypeScript(columnMetadata, newColumnDataType);
        Close();
    }

    #endregion

    #region Tab 'Constraint rename'

    private void SelectedConstraintTableChanged()
    {
        newConstraintNameBox.Text = null;

        // Lists the table's constraints ordered by ConstraintName. With no table selected, the
        // list is cleared.
        if (constraintTableCombo.SelectedItem is TableMetadata tableMetadata)
        {
            SetItemsSource(constraintCombo,
                (from s in tableMetadata.Constraints orderby s.ConstraintName select s).ToList());
        }
        else
        {
            SetItemsSource(constraintCombo);
        }
    }

    /// <summary>
    /// Pre-fills the new constraint name from the selected constraint, like the column rename tab
    /// does.
    /// </summary>
    private void SelectedConstraintChanged()
    {
        ConstraintMetadata? constraintMetadata = constraintCombo.SelectedItem as ConstraintMetadata;
        if (constraintMetadata != null)
        {
            newConstraintNameBox.Text = constraintMetadata.ConstraintName;
        }
        else
        {
            newConstraintNameBox.Text = null;
        }
    }

    private void BtnConstraintRename_Click(object? sender, RoutedEventArgs e)
    {
        if (_compareProject == null)
        {
            return;
        }

        ConstraintMetadata? constraintMetadata = constraintCombo.SelectedItem as ConstraintMetadata;
        if (constraintMetadata == null)
        {
            _logger.LogWarning(Lang.Resources.ScriptBuildHelper_Warning_TableConstraintNotSelected);
            return;
        }

        string? newConstraintName = newConstraintNameBox.Text?.Trim();
        if (string.IsNullOrWhiteSpace(newConstraintName))
        {
            _logger.LogWarning(Lang.Resources.ScriptBuildHelper_Warning_NewConstraintNameNotSpecified);
            return;
        }

        Output = _compareProject.DestinationMetadataExplorer.GenerateRenameScript(constraintMetadata, newConstraintName);
        Close();
    }

    #endregion

    #region Tab 'Copy data between columns'

    /// <summary>
    /// Both the copied column and the source integrity column are chosen from this same sorted
    /// list, so they always belong to the same table.
    /// </summary>
    private void SelectedSourceTableChanged()
    {
        List<ColumnMetadata>? columns = null;
        if (copyTableCombo.SelectedItem is TableMetadata tableMetadata)
        {
            columns = (from c in tableMetadata.Columns orderby c.ColumnName select c).ToList();
        }

        SetItemsSource(copySourceColumnCombo, columns);
        SetItemsSource(copyIntegrityColumnCombo, columns);
    }

    /// <summary>
    /// Only overwrites the destination name when a column is selected. Clearing the selection keeps
    /// whatever text is already there.
    /// </summary>
    private void SelectedSourceColumnChanged()
    {
        if (copySourceColumnCombo.SelectedItem is ColumnMetadata columnMetadata)
        {
            destinationColumnNameBox.Text = columnMetadata.ColumnName;
        }
    }

    /// <summary>
    /// Fills both destination dropdowns from the chosen destination table. With no table selected,
    /// both are cleared.
    /// </summary>
    private void SelectedDestinationTableChanged()
    {
        List<ColumnMetadata>? columns = null;
        if (copyDestinationTableCombo.SelectedItem is TableMetadata tableMetadata)
        {
            columns = (from c in tableMetadata.Columns orderby c.ColumnName select c).ToList();
        }

        SetItemsSource(destinationColumnCombo, columns);
        SetItemsSource(destinationIntegrityColumnCombo, columns);
    }

    /// <summary>
    /// Writes to the same box that SelectedSourceColumnChanged fills, so whichever column was
    /// picked last decides the name.
    /// </summary>
    private void SelectedDestinationColumnChanged()
    {
        if (destinationColumnCombo.SelectedItem is ColumnMetadata columnMetadata)
        {
            destinationColumnNameBox.Text = columnMetadata.ColumnName;
        }
    }

    /// <summary>
    /// Checks, in order: source column, source integrity column, destination table, destination
    /// column name, destination integrity column. The first one missing logs its own warning and
    /// stops.
    /// </summary>
    private void BtnColumnCopy_Click(object? sender, RoutedEventArgs e)
    {
        if (_compareProject == null)
        {
            return;
        }

        ColumnMetadata? sourceColumn = copySourceColumnCombo.SelectedItem as ColumnMetadata;
        if (sourceColumn == null)
        {
            _logger.LogWarning(Lang.Resources.ScriptBuildHelper_Warning_SourceColumnNameNotSpecified);
            return;
        }

        ColumnMetadata? sourceIntegrityColumn = copyIntegrityColumnCombo.SelectedItem as ColumnMetadata;
        if (sourceIntegrityColumn == null)
        {
            _logger.LogWarning(Lang.Resources.ScriptBuildHelper_Warning_SourceColumnIntegrityNameNotSpecified);
            return;
        }

        TableMetadata? destinationTable = copyDestinationTableCombo.SelectedItem as TableMetadata;
        if (destinationTable == null)
        {
            _logger.LogWarning(Lang.Resources.ScriptBuildHelper_Warning_DestinationTableNameNotSpecified);
            return;
        }

        // The destination column is read from the text box, not from destinationColumnCombo, so a
        // name that is not in the destination table can be given.
        string? newColumnName = destinationColumnNameBox.Text?.Trim();
        if (string.IsNullOrWhiteSpace(newColumnName))
        {
            _logger.LogWarning(Lang.Resources.ScriptBuildHelper_Warning_DestinationColumnNameNotSpecified);
            return;
        }

        ColumnMetadata? destinationIntegrityColumn = destinationIntegrityColumnCombo.SelectedItem as ColumnMetadata;
        if (destinationIntegrityColumn == null)
        {
            _logger.LogWarning(Lang.Resources.ScriptBuildHelper_Warning_DestinationColumnIntegrityNameNotSpecified);
            return;
        }

        Output = _compareProject.DestinationMetadataExplorer.GenerateCopyScript(sourceColumn, sourceIntegrityColumn,
            destinationTable, newColumnName, destinationIntegrityColumn);

        Close();
    }

    #endregion

    #region Tab 'Change column IDENTITY to primary key'

    /// <summary>
    /// Offers only primary key columns and preselects the first one. For example, a table whose key
    /// columns are Id and Code lists Code, then Id, with Code selected.
    /// </summary>
    private void RefreshIdentityComboBoxColumns()
    {
        if (identityTableCombo.SelectedItem is not TableMetadata tableMetadata)
        {
            SetItemsSource(identityColumnCombo);
            return;
        }

        List<ColumnMetadata> columns = (from c in tableMetadata.Columns where c.IsPrimaryKey orderby c.ColumnName select c)
            .ToList();

        // Set directly instead of through SetItemsSource, which would clear the selection. If
        // there are no key columns, FirstOrDefault leaves the selection null.
        identityColumnCombo.ItemsSource = columns;
        identityColumnCombo.SelectedItem = columns.FirstOrDefault();
    }

    private void BtnIdentity_Click(object? sender, RoutedEventArgs e)
    {
        if (_compareProject == null)
        {
            return;
        }

        ColumnMetadata? columnMetadata = identityColumnCombo.SelectedItem as ColumnMetadata;
        if (columnMetadata == null)
        {
            _logger.LogWarning(Lang.Resources.ScriptBuildHelper_Warning_TableColumnNotSelected);
            return;
        }

        // An empty box falls back to 1. The cast drops any fraction, so 2.9 becomes 2.
        int seedValue = (int)(identitySeedBox.Value ?? 1);
        int incrementValue = (int)(identityIncrementBox.Value ?? 1);
        // An indeterminate check box is treated as unchecked.
        bool deleteIdentityConstraint = identityPrimaryKeyCheck.IsChecked ?? false;

        Output = _compareProject.DestinationMetadataExplorer.GenerateIdentityToPrimaryKeyColumnScript(columnMetadata, seedValue,
            incrementValue, deleteIdentityConstraint);

        Close();
    }

    #endregion

    #region Tab 'Data copying'

    /// <summary>
    /// Unlike the other tabs, this one works from a free-text query and uses the source explorer,
    /// not the destination explorer.
    /// </summary>
    private void BtnInsertSelectQuery_Click(object? sender, RoutedEventArgs e)
    {
        if (_compareProject == null)
        {
            return;
        }

        string selectQuery = GetEditorText(selectQueryEditor).Trim();
        if (string.IsNullOrWhiteSpace(selectQuery))
        {
            _logger.LogWarning(Lang.Resources.ScriptBuildHelper_Warning_SelectQueryNotSpecified);
            return;
        }

        try
        {
            // A blank target name is passed on as null, not as an empty string.
            string? newTableName = targetTableNameBox.Text?.Trim();
            if (string.IsNullOrEmpty(newTableName))
            {
                newTableName = null;
            }

            Output = _compareProject.SourceMetadataExplorer.GenerateInsertQueriesFromSelectQueryInSourceDatabase(selectQuery, newTableName);
            // Output is set before this check, so a blank result stays in Output while the window
            // remains open.
            if (string.IsNullOrWhiteSpace(Output))
            {
                _logger.LogWarning(Lang.Resources.ScriptBuildHelper_Warning_InsertQueriesNotGenerated);
                return;
            }

            Close();
        }
        catch (Exception ex)
        {
            // This is the only tab that catches generator exceptions. The error is logged and the
            // window stays open with its inputs intact.
            _logger.LogError(ex, Lang.Resources.ScriptBuildHelper_Error_InsertQueriesGenerationFailed);
        }
    }

    /// <summary>
    /// Opens a non-modal query tool on the source database, owned by this window. It does not
    /// change Output.
    /// </summary>
    private void BtnOpenQueryTool_Click(object? sender, RoutedEventArgs e)
    {
        if (_compareProject == null)
        {
            return;
        }

        QueryToolWindow queryToolWindow = new();
        queryToolWindow.SetData(_compareProject.SourceMetadataExplorer, _compareProject.SourceSchemas);
        queryToolWindow.Show(this);
    }

    #endregion

    #region Utilities

    /// <summary>
    /// A null schema collection gives an empty list. Otherwise the schemas' objects are flattened,
    /// only tables are kept, and the result is sorted by TableName.
    /// </summary>
    private static List<TableMetadata> GetSchemaMetadataTableMetadataOrderedByName(IEnumerable<SchemaMetadata>? schemas)
    {
        if (schemas == null)
        {
            return new List<TableMetadata>();
        }

        return schemas
            .SelectMany(s => s.GetMetadataObjects())
            .OfType<TableMetadata>()
            .OrderBy(m => m.TableName)
            .ToList();
    }

    /// <summary>
    /// Relies on _compareProject being non-null. Its only caller runs after the null check in
    /// InitializeFromCompasereProject.
    /// </summary>
    private List<TableMetadata> GetCombinedSourceAndDestinationTablesOrderedByName()
    {
        List<TableMetadata> destinationTables = GetSchemaMetadataTableMetadataOrderedByName(_compareProject.DestinationSchemas);
        List<TableMetadata> sourceTables = GetSchemaMetadataTableMetadataOrderedByName(_compareProject.SourceSchemas);

        // Destination tables come first, so when both sides have a table whose ToString matches,
        // ignoring case, First keeps the destination entry. The merged result is then sorted again
        // by TableName.
        return destinationTables.Concat(sourceTables)
            .GroupBy(m => m.ToString(), StringComparer.OrdinalIgnoreCase)
            .Select(g => g.First())
            .OrderBy(m => m.TableName)
            .ToList();
    }

    /// <summary>
    /// Prefers source tables and falls back to destination tables only when the source has none.
    /// The debug message is written only when that fallback actually returns tables. If both are
    /// empty, an empty list is returned.
    /// </summary>
    private List<TableMetadata> GetSourceTables()
    {
        List<TableMetadata> sourceTables = GetSchemaMetadataTableMetadataOrderedByName(_compareProject.SourceSchemas);
        if (sourceTables.Count > 0)
        {
            return sourceTables;
        }

        List<TableMetadata> destinationTables = GetSchemaMetadataTableMetadataOrderedByName(_compareProject.DestinationSchemas);

        if (destinationTables.Count > 0)
        {
            _logger.LogDebug(Lang.Resources.ScriptBuildHelper_Debug_SourceTablesEmptyFallback);
        }

        return destinationTables;
    }

    #endregion
}
