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

/// <summary>
/// A small modal message box built in code: the message, and an OK button or Yes and No buttons.
/// With YesNo, ShowDialog&lt;bool&gt; gives true for Yes and false for No or a closed window.
/// </summary>
public class MessageDialog : Window
{
    public MessageDialog()
        : this(string.Empty, string.Empty, MessageDialogButtons.Ok, MessageDialogKind.Information)
    {
    }

    public MessageDialog(string title, string message, MessageDialogButtons buttons, MessageDialogKind kind)
    {
        Title = title;
        SizeToContent = SizeToContent.WidthAndHeight;
        MinWidth = 320;
        MaxWidth = 640;
        CanResize = false;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;

        var buttonPanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Right,
            Spacing = 8,
        };
        if (buttons == MessageDialogButtons.YesNo)
        {
            buttonPanel.Children.Add(CreateButton(Lang.Resources.MessageDialog_Yes, true, isDefault: true));
            buttonPanel.Children.Add(CreateButton(Lang.Resources.MessageDialog_No, false, isDefault: false));
        }
        else
        {
            buttonPanel.Children.Add(CreateButton(Lang.Resources.MessageDialog_Ok, true, isDefault: true));
        }

        var messageText = new SelectableTextBlock
        {
            Text = message,
            TextWrapping = TextWrapping.Wrap,
        };
        // Warnings and errors are told apart from information by the message's colour.
        if (kind == MessageDialogKind.Error)
            messageText.Foreground = Brushes.Firebrick;
        else if (kind == MessageDialogKind.Warning)
            messageText.Foreground = Brushes.DarkOrange;

        Content = new StackPanel
        {
            Margin = new Avalonia.Thickness(16),
            Spacing = 16,
            Children = { messageText, buttonPanel },
        };

        global::App.WindowKeyBinding.BindEnterKey(this, () => Close(false));
    }

    private Button CreateButton(string text, bool result, bool isDefault)
    {
        var button = new Button { Content = text, IsDefault = isDefault, MinWidth = 80, HorizontalContentAlignment = HorizontalAlignment.Center };
        button.Click += (_, _) => Close(result);
        return button;
    }

    /// <summary>
    /// Asks a yes/no question over the owner; true when the user chose Yes.
    /// </summary>
    public static async Task<bool> ShowYesNo(Window owner, string message, string title, MessageDialogKind kind)
    {
        var result = await new MessageDialog(title, message, MessageDialogButtons.YesNo, kind).ShowDialog<bool>(owner);
        RestoreOwnerFocusAfterModal(owner);
        return result;
    }

    public static async Task ShowWarning(Window owner, string message, string title)
    {
        await new MessageDialog(title, message, MessageDialogButtons.Ok, MessageDialogKind.Warning).ShowDialog(owner);
        RestoreOwnerFocusAfterModal(owner);
    }

    /// <summary>
    /// Gives the focus back to the owner once a modal dialog has closed; some window managers
    /// leave it nowhere.
    /// </summary>
    public static void RestoreOwnerFocusAfterModal(Window owner)
    {
        Avalonia.Threading.Dispatcher.UIThread.Post(() =>
        {
            if (owner.IsVisible)
                owner.Activate();
        });
    }
}
