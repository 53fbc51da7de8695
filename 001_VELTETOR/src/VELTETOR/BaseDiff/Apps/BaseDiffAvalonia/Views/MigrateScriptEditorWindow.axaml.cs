using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using System;
using System.Linq;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views;

/// <summary>
/// Allows editing title and type for migration script element folder.
/// </summary>
public partial class MigrateScriptEditorWindow : Window
{
    public MigrateScriptEditorWindow()
    {
        InitializeComponent();
        global::App.WindowKeyBinding.BindEnterKey(this, null);

        Opened += OnOpened;

        // Populate script types from enum.
        TypeComboBox.ItemsSource = Enum.GetValues<VELTETOR.BaseDiff.MetadataExplorer.Model.Types.UpdateScriptType>().Cast<VELTETOR.BaseDiff.MetadataExplorer.Model.Types.UpdateScriptType>().ToArray();
        // Default type for a new element. SetInitial keeps it when passed a null type.
        TypeComboBox.SelectedItem = VELTETOR.BaseDiff.MetadataExplorer.Model.Types.UpdateScriptType.MigrateData;

        OkButton.Click += OnOkClick;
        // Closing without OK leaves Result null, which callers read as cancel.
        CancelButton.Click += (_, __) => Close();
    }

    /// <summary>
    /// Returns selected result: (title, type) on OK; null on cancel.
    /// </summary>
    public (string Title, VELTETOR.BaseDiff.MetadataExplorer.Model.Types.UpdateScriptType Type)? Result { get; private set; }

    public void SetInitial(string? title, VELTETOR.BaseDiff.MetadataExplorer.Model.Types.UpdateScriptType? type)
    {
        TitleTextBox.Text = title ?? string.Empty;

        // A null type keeps the current selection rather than clearing it.
        if (type != null)
        {
            TypeComboBox.SelectedItem = type.Value;
        }
    }

    private void OnMigrateDataTypePointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // Selects a type directly. The value is always among the combo items, since they hold
        // every enum value.
        TypeComboBox.SelectedItem = VELTETOR.BaseDiff.MetadataExplorer.Model.Types.UpdateScriptType.MigrateData;
    }

    private void OnScriptSchemaTypePointerPressed(object? sender, PointerPressedEventArgs e)
    {
        TypeComboBox.SelectedItem = VELTETOR.BaseDiff.MetadataExplorer.Model.Types.UpdateScriptType.CreateTable;
    }

    private void OnScriptOtherTypePointerPressed(object? sender, PointerPressedEventArgs e)
    {
        TypeComboBox.SelectedItem = VELTETOR.BaseDiff.MetadataExplorer.Model.Types.UpdateScriptType.MigrateData;
    }

    private void OnOpened(object? sender, EventArgs e)
    {
        // Focus after the window is open and visible.
        Avalonia.Threading.Dispatcher.UIThread.Post(() =>
        {
            TitleTextBox.Focus();
        }, Avalonia.Threading.DispatcherPriority.Loaded);
    }

    private void OnOkClick(object? sender, RoutedEventArgs e)
    {
        // The title is trimmed, so a null or whitespace title becomes empty. With no selection,
        // the type falls back to MigrateData.
        Result = (TitleTextBox.Text?.Trim() ?? string.Empty, (VELTETOR.BaseDiff.MetadataExplorer.Model.Types.UpdateScriptType)(TypeComboBox.SelectedItem ?? VELTETOR.BaseDiff.MetadataExplorer.Model.Types.UpdateScriptType.MigrateData));
        Close();
    }
}
