/*
 * Hosts the connection setup window. It creates a DatabaseConnectionsViewModel as its DataContext
 * and gives the view model delegates for opening the options dialog, closing the window and
 * syncing after a swap. It can also receive a compare project to seed from. That seeding waits
 * until the window first opens, and a Loaded-priority dispatcher pass then resets each
 * DatabaseSelectionPanel's DataContext. After an A/B swap, a similar pass realigns each panel's
 * database name combo box.
 */
using System;
using System.Linq;
using App;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.ViewModels;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.ScriptGenerator;

#nullable enable
namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views;

public partial class DatabaseConnectionsWindow : Window
{
    /// <summary>
    /// Held only until the first Opened event and cleared there, so the project is applied at most
    /// once.
    /// </summary>
    private ICompareProject? _seedProject;

    public DatabaseConnectionsWindow()
        : this(null) { }

    public DatabaseConnectionsWindow(ICompareProject? seedProject = null)
    {
        _seedProject = seedProject;
        var viewModel = new DatabaseConnectionsViewModel();
        // Assigned before InitializeComponent, so controls built from the markup inherit this view
        // model from the start.
        DataContext = viewModel;
        InitializeComponent();
        // Pressing Enter runs ExecuteCancel, which executes the view model's CancelCommand.
        WindowKeyBinding.BindEnterKey(this, ExecuteCancel);
        viewModel.OpenOptionsDialogRequested = ShowOptionsDialogAsync;
        // OK and Cancel requests both simply call Close in this window.
        viewModel.CloseWithOkRequested = () => Close();
        viewModel.CloseWithCancelRequested = () => Close();
        viewModel.AfterSwapVisualSyncRequested = ScheduleSwapVisualSync;
        Opened += OnWindowOpened;
    }

    private void OnWindowOpened(object? sender, EventArgs e)
    {
        // Unsubscribing first means seeding can happen only on the first open.
        Opened -= OnWindowOpened;
        if (_seedProject == null)
            return;

        var seed = _seedProject;
        _seedProject = null;
        ViewModel.ApplyFromCompareProject(seed);
        // Loaded priority lets panel bindings and layout settle before their DataContexts are
        // reset.
        Dispatcher.UIThread.Post(AfterConnectionsSeededFromProject, DispatcherPriority.Loaded);
    }

    /// <summary>
    /// Re-applies each selection panel's DataContext once the window has loaded after seeding from a project.
    /// </summary>
    private void AfterConnectionsSeededFromProject()
    {
        foreach (var panel in this.GetVisualDescendants().OfType<DatabaseSelectionPanel>())
        {
            var visual = (Avalonia.StyledElement)panel;
            var ctx = visual.DataContext;
            // Setting null and then restoring the same object raises two DataContext changes, so
            // the panel's bindings re-read the seeded values. Assigning the same instance directly
            // would not count as a change.
            visual.DataContext = null;
            visual.DataContext = ctx;
        }
    }

    public DatabaseConnectionsViewModel ViewModel => (DatabaseConnectionsViewModel)DataContext!;

    private async void OptionsButton_Click(object? sender, RoutedEventArgs e)
    {
        ShowOptionsDialogAsync();
    }

    private async void ShowOptionsDialogAsync()
    {
        // The dialog opens only when MetadataOptions is a non-null MetadataOptions; otherwise the
        // request does nothing.
        if (ViewModel.MetadataOptions is MetadataOptions options)
        {
            var dialog = new OptionsWindow(options);
            // ShowDialog makes the options window modal to this window.
            await dialog.ShowDialog(this);
        }
    }

    private void CompareButton_Click(object? sender, RoutedEventArgs e)
    {
        ViewModel.CompareCommand.Execute(null);
    }

    private void ExecuteCancel()
    {
        ViewModel.CancelCommand.Execute(null);
    }

    /// <summary>Schedules a re-sync of the database name combo boxes after A/B are swapped in the view model.</summary>
    private void ScheduleSwapVisualSync()
    {
        // Posted rather than run directly, so the combo boxes already show the swapped items when
        // selections are matched.
        Dispatcher.UIThread.Post(SyncDatabaseNameDropdownsAfterSwap, DispatcherPriority.Loaded);
    }

    /// <summary>
    /// Re-syncs database name combo boxes from the view model after an A/B swap.
    /// </summary>
    private void SyncDatabaseNameDropdownsAfterSwap()
    {
        foreach (var panel in this.GetVisualDescendants().OfType<DatabaseSelectionPanel>())
        {
            panel.SynchronizeDatabaseNameComboFromViewModel();
        }
    }
}
