using CommunityToolkit.Mvvm.ComponentModel;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Models;

/// <summary>
/// A schema in the script viewer's list; only checked schemas go into the update script.
/// </summary>
public partial class SchemaNameItem : ObservableObject
{
    public string SchemaName { get; set; } = string.Empty;

    [ObservableProperty]
    public partial bool IsChecked { get; set; }
}
