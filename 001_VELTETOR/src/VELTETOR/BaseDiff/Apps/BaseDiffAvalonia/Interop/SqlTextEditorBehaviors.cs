/*
 * Gives AvaloniaEdit TextEditor instances SQL-editor behaviour and provides helpers for caret,
 * scroll and text updates. AttachIfNeeded marks an editor by putting a private key object in its
 * Tag, so later calls on the same instance add no second set of handlers. It then wires focus
 * scrolling, tunnelled key and wheel handlers, and a context menu. Copying from Ctrl+C,
 * Ctrl+Insert or the menu reads the selected text and passes it to ClipboardCopyBehaviors. The
 * public helpers return quietly when the editor or its document is null.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using AvaloniaEdit;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Lang;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Interop;

public static class SqlTextEditorBehaviors
{
    private const double MinFontSize = 8;
    private const double MaxFontSize = 72;

    /// <summary>
    /// The key overwrites any earlier Tag value, and a new editor instance created by a template
    /// lacks it, so that instance is wired on its own.
    /// </summary>
    private static readonly object _sqlEditorAttachedKey = new();

    /// <summary>Wiederholt; re-hängt wenn Templates neue <see cref="TextEditor"/>-Instanzen erzeugen.</summary>
    public static void AttachIfNeeded(TextEditor editor)
    {
        if (editor == null)
        {
            return;
        }

        if (ReferenceEquals(editor.Tag, _sqlEditorAttachedKey))
        {
            return;
        }

        editor.Tag = _sqlEditorAttachedKey;
        // With this off, copying with an empty selection does not take the whole line, and the key
        // handler below also ignores empty selections.
        editor.TextArea.Options.CutCopyWholeLine = false;

        // Scrollen bei Fokuswechsel: frische Instanzen / Template-Wechsel (Tag-Treffer vermeidet Doppelregistrierung).
        editor.TextArea.GotFocus += (_, _) => PostBringCaretIntoView(editor);

        // Tunnel routing gives this handler the key before the TextArea sees it, so Ctrl+A and
        // copy can be marked handled before the editor's own bindings run.
        editor.AddHandler(
            InputElement.KeyDownEvent,
            (_, e) => OnEditorPreviewKeyDown(editor, e),
            RoutingStrategies.Tunnel,
            handledEventsToo: false);

        editor.AddHandler(
            InputElement.PointerWheelChangedEvent,
            (_, e) => OnEditorPreviewPointerWheel(editor, e),
            RoutingStrategies.Tunnel,
            handledEventsToo: false);

        editor.ContextMenu = CreateContextMenu(editor);
    }

    public static bool HasKeyboardFocus(TextEditor? editor)
    {
        if (editor == null)
        {
            return false;
        }

        return editor.IsKeyboardFocusWithin
               || editor.IsFocused
               || (editor.TextArea?.IsFocused ?? false);
    }

    /// <summary>Caret ins sichtbare Feld scrollen (z. B. nach Fokuswechsel, <see cref="Dispatcher.UIThread"/>).</summary>
    public static void BringCaretToView(TextEditor? editor)
    {
        if (editor?.TextArea == null)
        {
            return;
        }

        editor.TextArea.Caret.BringCaretToView();
    }

    private static void PostBringCaretIntoView(TextEditor c)
    {
        if (c.IsReadOnly)
        {
            return;
        }

        var ta = c.TextArea;
        // Posting at Input priority delays the scroll until pending input work has run, and the
        // focus check skips it if focus has moved away in the meantime.
        Dispatcher.UIThread.Post(() =>
        {
            if (ta?.IsFocused == true)
            {
                BringCaretToView(c);
            }
        }, DispatcherPriority.Input);
    }

    /// <summary>
    /// Nach Overlay-Aktualisierung: Caret-Offset setzen und Caret in den sichtbaren Bereich scrollen.
    /// </summary>
    public static void SetCaretOffsetAndScroll(TextEditor? editor, int offset)
    {
        if (editor?.Document == null)
        {
            return;
        }

        // For example, offset 500 in a 120-character document places the caret at 120, and a
        // negative offset places it at 0.
        editor.CaretOffset = Math.Clamp(offset, 0, editor.Document.TextLength);
        BringCaretToView(editor);
    }

    /// <summary>Neue oder geöffnete Inhalte: Caret und sichtbares Scroll-Viewport auf den Dateianfang.</summary>
    public static void ResetScrollToTop(TextEditor? editor)
    {
        if (editor?.Document == null)
        {
            return;
        }

        editor.CaretOffset = 0;
        editor.ScrollToLine(1);

        // Besides ScrollToLine, the offset of any ScrollViewer found below the editor is set to
        // 0,0, which also clears horizontal scrolling.
        var scroll = editor.FindDescendantOfType<ScrollViewer>(includeSelf: false);
        if (scroll != null)
        {
            scroll.Offset = new Avalonia.Vector(0, 0);
        }
    }

    /// <summary>Nach Textänderung Caret/Viewport möglichst respektieren (Eingabe in Overlay).</summary>
    public static void SetDocumentTextPreserveCaret(TextEditor? editor, string? newText)
    {
        if (editor?.Document == null)
        {
            return;
        }

        newText = newText ?? string.Empty;
        var doc = editor.Document;
        // An ordinal match returns early, so an unchanged text never replaces the document.
        if (string.Equals(doc.Text, newText, StringComparison.Ordinal))
        {
            return;
        }

        // Focus, caret and selection are read before the replacement, because the replacement
        // changes the document beneath them.
        bool focused = HasKeyboardFocus(editor);
        int oldCaret = editor.CaretOffset;
        int selStart = editor.SelectionStart;
        int selLen = editor.SelectionLength;

        doc.Text = newText;

        // Caret and selection are restored only for a focused editor, and unfocused editors keep
        // whatever the replacement left.
        if (!focused)
        {
            return;
        }

        int newLen = doc.TextLength;
        // For example, selStart 50 and selLen 20 with a new length of 60 give start 50 and length
        // 10, and the caret is kept between 50 and 60.
        if (selLen > 0)
        {
            int start = Math.Clamp(selStart, 0, newLen);
            int maxLen = newLen - start;
            int len = Math.Clamp(selLen, 0, maxLen);
            editor.SelectionStart = start;
            editor.SelectionLength = len;
            editor.CaretOffset = Math.Clamp(oldCaret, start, start + len);
        }
        else
        {
            editor.CaretOffset = Math.Clamp(oldCaret, 0, newLen);
        }
    }

    private static ContextMenu CreateContextMenu(TextEditor c)
    {
        var copyItem = new MenuItem { Header = Resources.SqlEditor_ContextCopy };
        // The menu uses the same CopySelectionAsync as the keyboard, so it does nothing when there
        // is no selection.
        copyItem.Click += async (_, _) => await CopySelectionAsync(c);

        var selectAllItem = new MenuItem { Header = Resources.SqlEditor_ContextSelectAll };
        selectAllItem.Click += (_, _) => c.SelectAll();

        var menu = new ContextMenu();
        menu.Items.Add(copyItem);
        menu.Items.Add(selectAllItem);
        return menu;
    }

    /// <summary>STRG + Mausrad ändert die Schriftgröße (Avalonia hat dafür keinen Standard-Code im Editor).</summary>
    private static void OnEditorPreviewPointerWheel(TextEditor c, PointerWheelEventArgs e)
    {
        if (!e.KeyModifiers.HasFlag(KeyModifiers.Control))
        {
            return;
        }

        double dy = e.Delta.Y;
        if (Math.Abs(dy) < double.Epsilon)
        {
            return;
        }

        // Typisches Wheel-Delta 120 = eine Raste — einen Schritt, bei sehr starkem Delta mehrere Stufen.
        int stepCount = Math.Abs(dy) >= 10
            ? Math.Max(1, (int)Math.Round(Math.Abs(dy) / 120.0))
            : 1;
        // Deltas under 10 count as one step. For example, dy 240 gives 2 steps, and dy 30 rounds
        // 0.25 down to 0, which is raised to 1. The sign sets the direction, so the size changes
        // by that many units.
        double delta = Math.Sign(dy) * stepCount;

        double next = c.FontSize + delta;
        next = Math.Clamp(next, MinFontSize, MaxFontSize);
        // When the clamp at 8 or 72 leaves the size unchanged, the event stays unhandled and
        // continues its route.
        if (Math.Abs(next - c.FontSize) < double.Epsilon)
        {
            return;
        }

        c.FontSize = next;
        e.Handled = true;
    }

    private static void OnEditorPreviewKeyDown(TextEditor c, KeyEventArgs e)
    {
        // HasFlag only tests for Control, so Ctrl+A also matches when other modifiers are held.
        if (e.KeyModifiers.HasFlag(KeyModifiers.Control) && e.Key == Key.A)
        {
            c.SelectAll();
            e.Handled = true;
            return;
        }

        if (!e.KeyModifiers.HasFlag(KeyModifiers.Control))
        {
            return;
        }

        if (e.Key != Key.C && e.Key != Key.Insert)
        {
            return;
        }
        if (c.SelectionLength <= 0)
        {
            return;
        }

        // The copy is not awaited, so the key handler returns at once, and marking the event
        // handled keeps later handlers that skip handled events from copying again.
        _ = CopySelectionAsync(c);
        e.Handled = true;
    }

    private static async Task CopySelectionAsync(TextEditor c)
    {
        int len = c.SelectionLength;
        if (len <= 0)
        {
            return;
        }

        // The text is read from the document before the await, using the selection as it stands
        // when the copy starts.
        string chunk = c.Document.GetText(c.SelectionStart, len);
        await ClipboardCopyBehaviors.CopySelectionAsync(c, chunk).ConfigureAwait(true);
    }
}
