using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.CodeDom.Compiler;
using App.Text;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Views;

public class SplashScreenWindow : Window
{
    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.0.4.0")]
    internal TextBlock VersionText;
    public SplashScreenWindow()
    {
        InitializeComponent(true);
        Opened += OnOpened;
    }

    private void OnOpened(object sender, EventArgs e)
    {
        UpdateVersion();
    }

    private void UpdateVersion()
    {
        var assembly = Assembly.GetEntryAssembly();
        if (assembly != null)
        {
            var version = assembly.GetName().Version;
            if (version != null)
            {
                VersionText.Text = StringTable.CachedText376() + version.ToString(3);
            }
        }
    }

    [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.0.4.0")]
    [ExcludeFromCodeCoverage]
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }
        var nameScope = this.FindNameScope();
        VersionText = nameScope?.Find<TextBlock>(StringTable.GetString142());
    }
}
