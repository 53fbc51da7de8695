using System;
using Avalonia.Controls;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views;

/// <summary>
/// Common set-up of the program's dialogs.
/// </summary>
public static class WindowHelper
{
    /// <summary>
    /// Escape closes the window, or runs onEscape instead when one is given.
    /// </summary>
    public static void Setup(Window window, Action? onEscape)
    {
        global::App.WindowKeyBinding.BindEnterKey(window, onEscape);
    }
}
