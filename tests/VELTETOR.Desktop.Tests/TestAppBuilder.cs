using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Headless;
using VELTETOR.Desktop.Tests;

[assembly: AvaloniaTestApplication(typeof(TestAppBuilder))]
// The tests share one settings file.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
// One application for the run: rebuilding it for each test races with the render loop (Avalonia headless, PerTest isolation).
[assembly: AvaloniaTestIsolation(AvaloniaTestIsolationLevel.PerAssembly)]

namespace VELTETOR.Desktop.Tests;

public static class TestAppBuilder
{
    /// <summary>
    /// The settings file (and the log folder beside it) goes to a folder of this test run instead
    /// of the user's local application data.
    /// </summary>
    public static readonly string DataDirectory = Path.Combine(Path.GetTempPath(), "veltetor-desktop-tests-" + Environment.ProcessId);

    [ModuleInitializer]
    internal static void RedirectSettings()
    {
        // The folder must exist: the local application data folder is empty for a missing one.
        Directory.CreateDirectory(DataDirectory);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataDirectory);
    }

    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());
}
