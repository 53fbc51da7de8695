using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Lang;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views;
public class ObjectEditorWindow : Window
{
    public ObjectEditorWindow()
    {
        InitializeComponent();
    }
    public ObjectEditorWindow(MetadataOptions options) : this() {
        Title = Lang.Resources.Dialog_Options;
        DataContext = options;
        WindowHelper.Setup(this, null);
    }

    [System.CodeDom.Compiler.GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.0.1.0")]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true) {
        if (!loadXaml)
            return;
        AvaloniaXamlLoader.Load(this);
    }
}
