using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Logging;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Settings;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Lang;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Models;
using VELTETOR.BaseDiff.MetadataExplorer.Extensions;
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.ScriptGenerator;
using VELTETOR.BaseDiff.ScriptGenerator.Model;
using VELTETOR.BaseDiff.ScriptGenerator.Model.ScriptItems;
using VELTETOR.BaseDiff.ScriptGenerator.Model.Types;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.ViewModels.Compare;

/// <summary>
/// The compare view of one project: the objects in their four lists, both database trees, the
/// selected object's structure and scripts, and the migration scripts. Dialogs and file pickers
/// are reached through the callbacks the panel sets.
/// </summary>
public partial class DatabaseComparerViewModel : ViewModelBase
{
    private static readonly ILogger logger = LoggerManager.GetLogger(typeof(DatabaseComparerViewModel));

    /// <summary>
    /// Set while the panel mirrors a navigation into a tree, so that selection starts no navigation
    /// of its own.
    /// </summary>
    private bool syncingTreeSelection;

    private bool isSharedScrollEnabled = SharedScrollSettings.LoadSharedScrollEnabled();

    public DatabaseComparerViewModel(ICompareProject compareProject)
    {
        CompareProject = compareProject ?? throw new ArgumentNullException(nameof(compareProject), AppDiagnostics.MsgForCurrentMethod());

        foreach (var objectScript in compareProject.ObjectScripts ?? [])
        {
            GetList(objectScript.ObjectScriptStatus)?.Add(objectScript);
        }

        SourceTreeNodes.Add(DatabaseStructureTreeNode.BuildFromSchemas(compareProject.SourceSchemas));
        DestinationTreeNodes.Add(DatabaseStructureTreeNode.BuildFromSchemas(compareProject.DestinationSchemas));
        LoadMigrationScripts();
    }

    #region Properties

    public ICompareProject CompareProject { get; }

    public ObservableCollection<ObjectScript> ExistsInBoth { get; } = new();

    public ObservableCollection<ObjectScript> ExistsInSource { get; } = new();

    public ObservableCollection<ObjectScript> ExistsInDestination { get; } = new();

    public ObservableCollection<ObjectScript> SameInBoth { get; } = new();

    public string ExistsInBothHeader => string.Format(Resources.ExistsInBothFormat, ExistsInBoth.Count);

    public string ExistsInSourceHeader => string.Format(Resources.ExistsInSourceFormat, ExistsInSource.Count);

    public string ExistsInDestinationHeader => string.Format(Resources.ExistsInDestinationFormat, ExistsInDestination.Count);

    public string SameInBothHeader => string.Format(Resources.SameInBothFormat, SameInBoth.Count);

    /// <summary>
    /// The whole database of each side.
    /// </summary>
    public ObservableCollection<DatabaseStructureTreeNode> SourceTreeNodes { get; } = new();

    public ObservableCollection<DatabaseStructureTreeNode> DestinationTreeNodes { get; } = new();

    /// <summary>
    /// The selected object's structure on each side; empty where it does not exist.
    /// </summary>
    public ObservableCollection<DatabaseStructureTreeNode> SourceStructureNodes { get; } = new();

    public ObservableCollection<DatabaseStructureTreeNode> DestinationStructureNodes { get; } = new();

    [ObservableProperty]
    public partial DatabaseStructureTreeNode? SourceTreeSelectedItem { get; set; }

    [ObservableProperty]
    public partial DatabaseStructureTreeNode? DestinationTreeSelectedItem { get; set; }

    [ObservableProperty]
    public partial ObjectScript? SelectedObjectScript { get; set; }

    /// <summary>
    /// The update script parts of the selected object, in the order of the update script.
    /// </summary>
    [ObservableProperty]
    public partial string CompareText { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string SourceCreateScript { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string SourceDropScript { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string DestinationCreateScript { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string DestinationDropScript { get; set; } = string.Empty;

    public ObjectScript? LastActiveObjectScript { get; set; }

    public ObjectScriptListKind LastActiveObjectScriptList { get; private set; }

    /// <summary>
    /// Trees, lists and editors of both sides scroll together; saved in the settings.
    /// </summary>
    public bool IsSharedScrollEnabled
    {
        get => isSharedScrollEnabled;
        set
        {
            if (SetProperty(ref isSharedScrollEnabled, value))
            {
                SharedScrollSettings.SaveSharedScrollEnabled(value);
            }
        }
    }

    public ObservableCollection<MigrationScriptItem> MigrationScripts { get; } = new();

    public string MigrationScriptsHeader => string.Format(Resources.MigrationScriptsTitleFormat, MigrationScripts.Count);

    [ObservableProperty]
    public partial MigrationScriptItem? SelectedMigrationScript { get; set; }

    #endregion

    #region Callbacks

    /// <summary>
    /// Raised after a navigation, for the views other than the one it came from.
    /// </summary>
    public event Action<ObjectScript, ComparerNavigationOrigin>? RequestNavigationSync;

    /// <summary>
    /// Asks where to save a project; set by the panel, asked by nothing here (the main window saves).
    /// </summary>
    public Func<string, Task<string?>>? GetSaveFilePathAsync { get; set; }

    /// <summary>
    /// Asks where to save an SQL file; set by the panel, asked by nothing here.
    /// </summary>
    public Func<string, Task<string?>>? GetExportSchemaFilePathAsync { get; set; }

    /// <summary>
    /// Asks for a migration script's title and type; null when cancelled.
    /// </summary>
    public Func<string, UpdateScriptType?, Task<(string path, UpdateScriptType type)?>>? OpenMigrationScriptEditorAsync { get; set; }

    public Func<string, Task<bool>>? ConfirmRemoveMigrationScriptAsync { get; set; }

    /// <summary>
    /// Edits the update script items of one object, or of the whole cache for null.
    /// </summary>
    public Func<ObjectScript?, Task>? OpenUpdateScriptsEditorAsync { get; set; }

    public Func<ObjectScript?, Task>? OpenObjectScriptRemarkEditorAsync { get; set; }

    public Func<MigrationScriptItem, Task>? OpenMigrateDataEditorCallback { get; set; }

    public Func<ICompareProject, string[], Task>? OpenScriptViewerAsync { get; set; }

    #endregion

    #region Navigation

    public void SetLastActiveObjectScriptList(ObjectScriptListKind kind)
    {
        LastActiveObjectScriptList = kind;
    }

    public void SelectObjectScriptFromRightList(ObjectScript objectScript)
    {
        // The lists are synced to the selection after it changes; that sync lands here again with
        // the same object and starts nothing.
        if (ReferenceEquals(objectScript, SelectedObjectScript))
            return;

        Navigate(objectScript, ComparerNavigationOrigin.RightList);
    }

    private void Navigate(ObjectScript objectScript, ComparerNavigationOrigin origin)
    {
        SelectedObjectScript = objectScript;
        RequestNavigationSync?.Invoke(objectScript, origin);
    }

    /// <summary>
    /// The tree node of the object's metadata on one side, matched by the metadata's Guid.
    /// </summary>
    public DatabaseStructureTreeNode? FindTreeNodeForObjectScript(ObjectScript objectScript, bool useSource)
    {
        var metadata = useSource ? objectScript?.SourceMetadata : objectScript?.DestinationMetadata;
        if (metadata == null)
            return null;

        var roots = useSource ? SourceTreeNodes : DestinationTreeNodes;
        return roots.Select(root => root.FindByMetadataGuid(metadata.Guid)).FirstOrDefault(node => node != null);
    }

    /// <summary>
    /// Selects a tree node for a navigation that came from elsewhere, without navigating again.
    /// </summary>
    public void SetTreeSelectedItem(bool useSource, DatabaseStructureTreeNode node)
    {
        syncingTreeSelection = true;
        try
        {
            if (useSource)
                SourceTreeSelectedItem = node;
            else
                DestinationTreeSelectedItem = node;
        }
        finally
        {
            syncingTreeSelection = false;
        }
    }

    partial void OnSourceTreeSelectedItemChanged(DatabaseStructureTreeNode? value)
    {
        NavigateFromTree(value, true);
    }

    partial void OnDestinationTreeSelectedItemChanged(DatabaseStructureTreeNode? value)
    {
        NavigateFromTree(value, false);
    }

    /// <summary>
    /// A node of a part (a column, an index, a group row) leads to the object it belongs to.
    /// </summary>
    private void NavigateFromTree(DatabaseStructureTreeNode? node, bool useSource)
    {
        if (syncingTreeSelection)
            return;

        for (var walker = node; walker != null; walker = walker.Parent)
        {
            if (walker.Metadata == null)
                continue;

            var objectScript = AllObjectScripts().FirstOrDefault(o => (useSource ? o.SourceMetadata : o.DestinationMetadata)?.Guid == walker.Metadata.Guid);
            if (objectScript != null)
            {
                Navigate(objectScript, useSource ? ComparerNavigationOrigin.SourceTree : ComparerNavigationOrigin.DestinationTree);
                return;
            }
        }
    }

    partial void OnSelectedObjectScriptChanged(ObjectScript? value)
    {
        LastActiveObjectScript = value ?? LastActiveObjectScript;
        ShowObjectScript(value);
    }

    /// <summary>
    /// Fills the structure trees and the editors for the object; each side's scripts are written
    /// by that side's explorer.
    /// </summary>
    private void ShowObjectScript(ObjectScript? objectScript)
    {
        SourceStructureNodes.Clear();
        DestinationStructureNodes.Clear();
        if (DatabaseStructureTreeNode.BuildFromMetadata(objectScript?.SourceMetadata) is { } sourceNode)
            SourceStructureNodes.Add(sourceNode);
        if (DatabaseStructureTreeNode.BuildFromMetadata(objectScript?.DestinationMetadata) is { } destinationNode)
            DestinationStructureNodes.Add(destinationNode);

        try
        {
            SourceCreateScript = GenerateScript(objectScript?.SourceMetadata, CompareProject.SourceMetadataExplorer, create: true);
            SourceDropScript = GenerateScript(objectScript?.SourceMetadata, CompareProject.SourceMetadataExplorer, create: false);
            DestinationCreateScript = GenerateScript(objectScript?.DestinationMetadata, CompareProject.DestinationMetadataExplorer, create: true);
            DestinationDropScript = GenerateScript(objectScript?.DestinationMetadata, CompareProject.DestinationMetadataExplorer, create: false);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, AppDiagnostics.MsgForCurrentMethod());
        }

        CompareText = GetCompareText(objectScript);
    }

    private static string GenerateScript(IMetadata? metadata, IMetadataExplorer explorer, bool create)
    {
        if (metadata == null)
            return string.Empty;

        return (create ? explorer.GenerateCreateScript(metadata) : explorer.GenerateDropScript(metadata)) ?? string.Empty;
    }

    private string GetCompareText(ObjectScript? objectScript)
    {
        if (objectScript == null)
            return string.Empty;

        var text = new StringBuilder();
        foreach (var (updateScriptType, item) in GetUpdateScriptItems(objectScript))
        {
            text.Append(CompareProject.DestinationMetadataExplorer.GetCommentScript(updateScriptType, item.ObjectFullname));
            text.AppendLine(item.UpdateScript?.TrimEnd());
        }

        return text.ToString();
    }

    /// <summary>
    /// The object's script may have been edited: its editor shows it again.
    /// </summary>
    public void RefreshAfterUpdateScriptsEditorClosed()
    {
        CompareText = GetCompareText(SelectedObjectScript);
    }

    #endregion

    #region Object scripts

    private IEnumerable<ObjectScript> AllObjectScripts() => ExistsInBoth.Concat(ExistsInSource).Concat(ExistsInDestination).Concat(SameInBoth);

    private ObservableCollection<ObjectScript>? GetList(ObjectScriptStatus status) => status switch
    {
        ObjectScriptStatus.ExistsInBothAndDifferent => ExistsInBoth,
        ObjectScriptStatus.ExistsOnlyInSource => ExistsInSource,
        ObjectScriptStatus.ExistsOnlyInDestination => ExistsInDestination,
        ObjectScriptStatus.ExistsInBothAndEqual => SameInBoth,
        _ => null,
    };

    private IEnumerable<ObjectScript> GetList(ObjectScriptListKind? kind) => kind switch
    {
        ObjectScriptListKind.ExistsInBoth => ExistsInBoth,
        ObjectScriptListKind.ExistsInSource => ExistsInSource,
        ObjectScriptListKind.ExistsInDestination => ExistsInDestination,
        ObjectScriptListKind.SameInBoth => SameInBoth,
        _ => [],
    };

    /// <summary>
    /// The parts the comparison wrote for the object, in the order of the update script.
    /// </summary>
    private IEnumerable<(UpdateScriptType, IUpdateScriptItem)> GetUpdateScriptItems(ObjectScript objectScript)
    {
        return Enum.GetValues<UpdateScriptType>()
            .OrderBy(updateScriptType => (int)updateScriptType)
            .SelectMany(updateScriptType => CompareProject.UpdateScriptGenerator.GetListFromCache(updateScriptType)
                .Where(item => item is not MigrationScriptItem && item.SchemaName == objectScript.SchemaName && item.ObjectFullname == objectScript.ObjectFullname)
                .Select(item => (updateScriptType, item)));
    }

    /// <summary>
    /// An object is active (checked) while one of its update script parts is.
    /// </summary>
    private bool IsObjectScriptActive(ObjectScript objectScript) => GetUpdateScriptItems(objectScript).Any(part => part.Item2.IsActive);

    private void SetObjectScriptActive(ObjectScript objectScript, bool isActive)
    {
        foreach (var (_, item) in GetUpdateScriptItems(objectScript))
        {
            item.IsActive = isActive;
        }
    }

    /// <summary>
    /// The checked objects, whose parts go into the update script.
    /// </summary>
    public string[] GetCheckedObjectNames()
    {
        return ExistsInBoth.Concat(ExistsInSource).Concat(ExistsInDestination)
            .Where(IsObjectScriptActive)
            .Select(objectScript => objectScript.ObjectFullname)
            .Distinct()
            .ToArray();
    }

    [RelayCommand]
    private void SetAllActiveInList(ObjectScriptListKind? kind)
    {
        foreach (var objectScript in GetList(kind))
            SetObjectScriptActive(objectScript, true);
    }

    [RelayCommand]
    private void SetAllInactiveInList(ObjectScriptListKind? kind)
    {
        foreach (var objectScript in GetList(kind))
            SetObjectScriptActive(objectScript, false);
    }

    [RelayCommand]
    private void InvertActiveInList(ObjectScriptListKind? kind)
    {
        foreach (var objectScript in GetList(kind))
            SetObjectScriptActive(objectScript, !IsObjectScriptActive(objectScript));
    }

    [RelayCommand]
    private async Task OpenUpdateScriptsEditor(ObjectScript? objectScript)
    {
        if (OpenUpdateScriptsEditorAsync != null)
            await OpenUpdateScriptsEditorAsync(objectScript);
    }

    [RelayCommand]
    private async Task EditObjectScriptRemark(ObjectScript? objectScript)
    {
        objectScript ??= LastActiveObjectScript;
        if (objectScript != null && OpenObjectScriptRemarkEditorAsync != null)
            await OpenObjectScriptRemarkEditorAsync(objectScript);
    }

    /// <summary>
    /// Shows the update script of the checked objects.
    /// </summary>
    [RelayCommand]
    private async Task GenerateUpdateScript()
    {
        if (OpenScriptViewerAsync != null)
            await OpenScriptViewerAsync(CompareProject, GetCheckedObjectNames());
    }

    #endregion

    #region Migration scripts

    private void LoadMigrationScripts()
    {
        MigrationScripts.Clear();
        foreach (var item in CompareProject.Cache.MigrationScriptItems)
        {
            MigrationScripts.Add(item);
        }

        OnPropertyChanged(nameof(MigrationScriptsHeader));
    }

    /// <summary>
    /// A new migration script, with the title and type asked for, goes into the cache in the
    /// group of its type; it belongs to the destination's first schema.
    /// </summary>
    [RelayCommand]
    private async Task AddMigrationScript()
    {
        if (OpenMigrationScriptEditorAsync == null || await OpenMigrationScriptEditorAsync(Resources.MigrationScripts_New, null) is not { } result
            || string.IsNullOrWhiteSpace(result.path))
            return;

        var metadata = new MigrationMetadata(CompareProject.DestinationMetadataExplorer, result.path, CompareProject.DestinationSchemas?.FirstOrDefault()?.SchemaName);
        CompareProject.Cache.AddOrUpdateGeneratedPart(result.type, metadata, string.Empty);
        LoadMigrationScripts();
        SelectedMigrationScript = MigrationScripts.LastOrDefault(item => item.Title == metadata.ToString());
    }

    /// <summary>
    /// Changes the selected migration script's name and type; the name is shown without its
    /// schema, and the title and full name are set again as Add sets them.
    /// </summary>
    [RelayCommand]
    private async Task EditMigrationScript()
    {
        var item = SelectedMigrationScript;
        if (item == null || OpenMigrationScriptEditorAsync == null || await OpenMigrationScriptEditorAsync(item.Title[(item.Title.IndexOf('.') + 1)..], item.UpdateScriptType) is not { } result)
            return;

        if (!string.IsNullOrWhiteSpace(result.path))
        {
            var metadata = new MigrationMetadata(CompareProject.DestinationMetadataExplorer, result.path, item.SchemaName);
            item.Title = metadata.ToString();
            item.ObjectFullname = CompareProject.DestinationMetadataExplorer.GetTableFullname(metadata, true);
        }
        item.UpdateScriptType = result.type;
        LoadMigrationScripts();
        SelectedMigrationScript = item;
    }

    [RelayCommand]
    private async Task EditMigrationScriptContent()
    {
        if (SelectedMigrationScript is { } item && OpenMigrateDataEditorCallback != null)
            await OpenMigrateDataEditorCallback(item);
    }

    [RelayCommand]
    private async Task RemoveMigrationScript()
    {
        var item = SelectedMigrationScript;
        if (item == null || ConfirmRemoveMigrationScriptAsync == null || !await ConfirmRemoveMigrationScriptAsync(item.Title))
            return;

        CompareProject.Cache.MigrationScriptItems.Remove(item);
        LoadMigrationScripts();
    }

    #endregion
}
