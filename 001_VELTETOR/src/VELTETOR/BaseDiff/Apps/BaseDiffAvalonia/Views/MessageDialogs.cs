using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views;

public enum MessageDialogKind
{
    Information,
    Warning,
    Error
}

/// <summary>
/// Ok gives a single button and YesNo gives two, so only YesNo lets the user make a choice.
/// </summary>
public enum MessageDialogButtons
{
    Ok,
    YesNo
}
