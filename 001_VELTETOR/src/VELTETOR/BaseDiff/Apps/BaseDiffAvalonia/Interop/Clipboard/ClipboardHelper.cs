using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Interop.Clipboard;

/// <summary>
/// Writes Unicode text to the Windows clipboard through the Win32 API (CF_UNICODETEXT).
/// </summary>
[SupportedOSPlatform("windows")]
internal static class ClipboardHelper
{
    private const uint CF_UNICODETEXT = 13;
    private const uint GMEM_MOVEABLE = 0x0002;

    /// <summary>
    /// True when the text was placed on the clipboard; false when the clipboard could not be
    /// opened or the memory not be had, so the caller can fall back.
    /// </summary>
    public static bool CopyTextToClipboard(string text, nint ownerWindowHandle)
    {
        if (!OpenClipboard(ownerWindowHandle))
            return false;

        try
        {
            if (!EmptyClipboard())
                return false;

            // UTF-16 characters plus the terminating zero.
            var byteCount = (nuint)((text.Length + 1) * sizeof(char));
            var memory = GlobalAlloc(GMEM_MOVEABLE, byteCount);
            if (memory == 0)
                return false;

            var target = GlobalLock(memory);
            if (target == 0)
            {
                GlobalFree(memory);
                return false;
            }

            try
            {
                Marshal.Copy(text.ToCharArray(), 0, target, text.Length);
                Marshal.WriteInt16(target, text.Length * sizeof(char), 0);
            }
            finally
            {
                GlobalUnlock(memory);
            }

            // On success the clipboard owns the memory; otherwise it is still ours to free.
            if (SetClipboardData(CF_UNICODETEXT, memory) == 0)
            {
                GlobalFree(memory);
                return false;
            }

            return true;
        }
        finally
        {
            CloseClipboard();
        }
    }

    [DllImport("user32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool OpenClipboard(nint hWndNewOwner);

    [DllImport("user32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool CloseClipboard();

    [DllImport("user32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool EmptyClipboard();

    [DllImport("user32.dll", SetLastError = true)]
    private static extern nint SetClipboardData(uint uFormat, nint hMem);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern nint GlobalAlloc(uint uFlags, nuint dwBytes);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern nint GlobalLock(nint hMem);

    [DllImport("kernel32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool GlobalUnlock(nint hMem);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern nint GlobalFree(nint hMem);
}
