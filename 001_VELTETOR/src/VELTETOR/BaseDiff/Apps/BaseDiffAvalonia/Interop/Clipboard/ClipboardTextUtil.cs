/*
 * Copies non-empty text to the system clipboard, trying a native route first and falling back to
 * the Avalonia clipboard of the anchor's top-level window. On Windows it uses ClipboardHelper with
 * the window handle, and on other systems it uses ClipboardWriter. The fallback runs only when
 * that native call returns false. Null or empty text returns without doing anything.
 */
using System;
using System.Threading.Tasks;
using App;
using Avalonia.Controls;
using Avalonia.Input.Platform;
using Avalonia.Platform;
using Avalonia.Threading;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Lang;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Interop.Clipboard;

public static class ClipboardTextUtil
{
    public static async Task SetUnicodeTextAsync(Avalonia.Visual anchor, string? text)
    {
        ArgumentNullException.ThrowIfNull(anchor, Resources.JsonDocumentView_ContentHostEmpty);
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        var top = TopLevel.GetTopLevel(anchor);
        // The handle is 0 when the anchor has no top-level window or no platform handle, and only
        // the Windows route uses it.
        nint nativeWindowHandle = top?.TryGetPlatformHandle()?.Handle ?? 0;
        if (OperatingSystem.IsWindows())
        {
            if (ClipboardHelper.CopyTextToClipboard(text, nativeWindowHandle))
            {
                return;
            }
        }
        else if (await ClipboardWriter.CopyToClipboardAsync(text, default).ConfigureAwait(true))
        {
            return;
        }

        var clipboard = top?.Clipboard;
        if (clipboard is null)
        {
            throw new InvalidOperationException(Resources.ClipboardTextUtil_NoClipboard);
        }

        try
        {
            // Setting and flushing run on the UI thread, and any failure is rethrown as
            // InvalidOperationException with the cause as the inner exception.
            await Dispatcher.UIThread.InvokeAsync(async () =>
            {
                await clipboard.SetTextAsync(text);
                await clipboard.FlushAsync();
            });
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException(
                Resources.ClipboardTextUtil_CopyFailed,
                ex);
        }
    }
}
