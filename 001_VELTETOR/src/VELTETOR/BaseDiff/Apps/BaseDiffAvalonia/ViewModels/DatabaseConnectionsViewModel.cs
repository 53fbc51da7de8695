/*
 * Edits a source and a destination database panel that share one MetadataOptions instance, and
 * turns them into a compare project. ApplyFromCompareProject loads both panels from an existing
 * project. The Swap, Options, Compare and Cancel commands work on the panels or call Action
 * properties that the host view sets. Compare checks both panels and then creates or updates
 * CompareProject from their connections, JSON paths and options. Swap exchanges the panels'
 * connection data through a temporary panel and then reloads each panel's database list.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Logging;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.ScriptGenerator;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Lang;

using static VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.ViewModels.DatabaseSelectionViewModel;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.ViewModels.Compare;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.ViewModels;

public partial class DatabaseConnectionsViewModel : ViewModelBase
{
    private static readonly ILogger logger = LoggerManager.GetLogger(typeof(DatabaseConnectionsViewModel));

    /// <summary>
    /// Project last given to ApplyFromCompareProject; Compare passes it to
    /// CreateOrUpdateConnections, and it stays null if none was applied.
    /// </summary>
    private ICompareProject? compareProject;

    public DatabaseSelectionViewModel SourcePanel
    {
        get { return sourcePanel; }
    }

    public DatabaseSelectionViewModel DestinationPanel
    {
        get { return destinationPanel; }
    }

    public string? SourceDatabaseJsonFilePath
    {
        get { return SourcePanel.DatabaseJsonFilePath; }
    }

    public string? DestinationDatabaseJsonFilePath
    {
        get { return DestinationPanel.DatabaseJsonFilePath; }
    }

    private readonly DatabaseSelectionViewModel sourcePanel = new ();
    private readonly DatabaseSelectionViewModel destinationPanel = new ();

    public IMetadataOptions? MetadataOptions { get; private set; }

    public ICompareProject? CompareProject { get; private set; }

    /// <summary>
    /// Built from the panel's current state on every read.
    /// </summary>
    public IDatabaseConnection SourceDatabaseConnection
    {
        get { return SourcePanel.ToConnection(); }
    }

    public IDatabaseConnection DestinationDatabaseConnection
    {
        get { return DestinationPanel.ToConnection(); }
    }

    public DatabaseConnectionsViewModel()
    {
        // One options object is assigned to both panels, so option changes seen by one panel are
        // seen by the other.
        MetadataOptions = new MetadataOptions();
        SourcePanel.MetadataOptions = MetadataOptions;
        DestinationPanel.MetadataOptions = MetadataOptions;
        SourcePanel.Caption = Resources.Conn_Caption_Source;
        DestinationPanel.Caption = Resources.Conn_Caption_Destination;
    }

    public Action? AfterSwapVisualSyncRequested { get; set; }

    public void ApplyFromCompareProject(ICompareProject project)
    {
        ArgumentNullException.ThrowIfNull(project, AppDiagnostics.MsgForCurrentMethod());

        compareProject = project;

        // A project without options gets default options, and both panels are pointed at that same
        // object again.
        MetadataOptions = project.MetadataOptions ?? new MetadataOptions();
        SourcePanel.MetadataOptions = MetadataOptions;
        DestinationPanel.MetadataOptions = MetadataOptions;

        SourcePanel.ApplyFrom(project.SourceDatabaseConnection, project.SourceDatabaseJsonFilePath);
        DestinationPanel.ApplyFrom(project.DestinationDatabaseConnection, project.DestinationDatabaseJsonFilePath);
    }

    [RelayCommand]
    private async Task Swap()
    {
        // Names are trimmed and saved before copying, with null becoming empty, to serve as
        // fallbacks if copying leaves a panel's name blank.
        string sourceRemember = SourcePanel.DatabaseName?.Trim() ?? string.Empty;
        string destinationRemember = DestinationPanel.DatabaseName?.Trim() ?? string.Empty;

        // The temporary panel keeps the source data while SourcePanel is overwritten, and it gets
        // the shared options.
        var tempPanel = new DatabaseSelectionViewModel
        {
            MetadataOptions = MetadataOptions
        };
        tempPanel.CopyConnectionDataFrom(SourcePanel);
        SourcePanel.CopyConnectionDataFrom(DestinationPanel);
        DestinationPanel.CopyConnectionDataFrom(tempPanel);

        // If copying leaves SourcePanel's name blank, the destination's old name is used. For
        // example, if the destination held "B" before the swap, SourcePanel reloads with "B"
        // selected.
        string sourceListName = string.IsNullOrWhiteSpace(SourcePanel.DatabaseName?.Trim())
            ? destinationRemember
            : SourcePanel.DatabaseName.Trim();
        string destinationListName = string.IsNullOrWhiteSpace(DestinationPanel.DatabaseName?.Trim())
            ? sourceRemember
            : DestinationPanel.DatabaseName.Trim();

        // Bindings are notified before the awaits so the swapped values show while the lists
        // reload.
        OnPropertyChanged(nameof(SourcePanel));
        OnPropertyChanged(nameof(DestinationPanel));
        OnPropertyChanged(nameof(SourceDatabaseJsonFilePath));
        OnPropertyChanged(nameof(DestinationDatabaseJsonFilePath));

        // ConfigureAwait(true) resumes on the captured context, so the second refresh and the sync
        // callback run there, one after the other.
        await SourcePanel.RefreshDatabaseNamesAfterSwapAsync(sourceListName).ConfigureAwait(true);
        await DestinationPanel.RefreshDatabaseNamesAfterSwapAsync(destinationListName).ConfigureAwait(true);

        AfterSwapVisualSyncRequested?.Invoke();
    }

    public Action? OpenOptionsDialogRequested { get; set; }

    public Action? CloseWithOkRequested { get; set; }

    public Action? CloseWithCancelRequested { get; set; }

    [RelayCommand]
    private void Options()
    {
        OpenOptionsDialogRequested?.Invoke();
    }

    [RelayCommand]
    private void Compare()
    {
        try
        {
            // An exception from these checks or from project creation goes to the catch, so
            // CloseWithOkRequested is not invoked and the error is only logged.
            SourcePanel.CheckModel();
            DestinationPanel.CheckModel();

            CompareProject = global::VELTETOR.BaseDiff.ScriptGenerator.CompareProject.CreateOrUpdateConnections(
                compareProject,
                SourcePanel.ToConnection(),
                DestinationPanel.ToConnection(),
                SourceDatabaseJsonFilePath,
                DestinationDatabaseJsonFilePath,
                MetadataOptions);

            CloseWithOkRequested?.Invoke();
        }
        catch (Exception ex)
        {
            logger.LogError(ex, AppDiagnostics.MsgForCurrentMethod());
        }
    }

    [RelayCommand]
    private void Cancel()
    {
        CloseWithCancelRequested?.Invoke();
    }
}
