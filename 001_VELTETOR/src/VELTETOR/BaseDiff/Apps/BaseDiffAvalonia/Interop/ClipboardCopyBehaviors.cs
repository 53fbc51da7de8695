using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using AvaloniaEdit;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Interop.Clipboard;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Interop;

/// <summary>
/// Ctrl+C / Ctrl+Insert handlers that route clipboard writes through the shared Unicode
/// clipboard layer.
/// </summary>
public static class ClipboardCopyBehaviors
{
    /// <summary>
    /// Register tunnelling key-down handlers on every common text control so Ctrl+C / Ctrl+Insert
    /// land on the Unicode path.
    /// </summary>
    public static void RegisterGlobal()
    {
        // Tunnel routing runs this before the control's own bubbling key handling, so marking the
        // event handled here keeps the built-in copy from also writing to the clipboard.
        InputElement.KeyDownEvent.AddClassHandler<TextBox>(
            (tb, e) => HandleCopy(tb, e),
            RoutingStrategies.Tunnel,
            handledEventsToo: false);

        InputElement.KeyDownEvent.AddClassHandler<TextEditor>(
            (te, e) => HandleCopy(te, e),
            RoutingStrategies.Tunnel,
            handledEventsToo: false);
    }

    /// <summary>
    /// Copy arbitrary text to the system clipboard via the Unicode layer.
    /// </summary>
    public static Task CopySelectionAsync(Visual anchor, string text) =>
        ClipboardTextUtil.SetUnicodeTextAsync(anchor, text);

    private static void HandleCopy(TextBox tb, KeyEventArgs e)
    {
        if (!IsCopyShortcut(e)) return;
        var text = tb.SelectedText;
        if (string.IsNullOrEmpty(text)) return;
        // Handled is set only after a non-empty selection is found; with nothing selected the key
        // passes on to the control untouched.
        e.Handled = true;
        // The copy task is discarded, so a failed clipboard write is never reported back to the
        // key handler.
        _ = CopySelectionAsync(tb, text);
    }

    private static void HandleCopy(TextEditor te, KeyEventArgs e)
    {
        if (!IsCopyShortcut(e)) return;
        if (te.SelectionLength <= 0) return;
        var text = te.Document.GetText(te.SelectionStart, te.SelectionLength);
        e.Handled = true;
        _ = CopySelectionAsync(te, text);
    }

    /// <summary>
    /// HasFlag also matches Ctrl+Shift+C or Ctrl+Alt+Insert, since extra modifiers are not
    /// excluded.
    /// </summary>
    private static bool IsCopyShortcut(KeyEventArgs e) =>
        e.KeyModifiers.HasFlag(KeyModifiers.Control) &&
        (e.Key is Key.C or Key.Insert);
}
