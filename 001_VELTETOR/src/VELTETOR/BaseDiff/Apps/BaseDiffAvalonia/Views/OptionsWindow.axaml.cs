/*
 * Dialog that binds a MetadataOptions object as its data context and builds the option controls
 * into its panel.
 */
using Avalonia.Controls;
using VELTETOR.BaseDiff.MetadataExplorer.Model;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views;

public partial class OptionsWindow : Window
{
    public OptionsWindow()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Chaining to this() runs InitializeComponent first, so OptionsPanel exists before controls
    /// are built into it.
    /// </summary>
    public OptionsWindow(MetadataOptions options) : this()
    {
        Title = Lang.Resources.Dialog_Options;
        DataContext = options;
        global::App.WindowKeyBinding.BindEnterKey(this, null);
        Infrastructure.MetadataOptionsUiBuilder.BuildInto(OptionsPanel, options);
    }
}
