/*
 * Collects application-wide constants (names, the project file extension, web addresses and
 * console executable names) plus two helpers that choose a value by the running operating system.
 */
namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Shared;

public static class AppInfo
{
    public const string APPLICATION_NAME = "BaseDiff";
    public const string COMPARE_PROJECT_FILE_EXTENSION = ".bdfJson";
    /// <summary>
    /// The glob is the extension with a leading wildcard, so change both together.
    /// </summary>
    public const string COMPARE_PROJECT_FILE_GLOB = "*.bdfJson";

    public const string KOFI_URL = "https://ko-fi.com/basediff";
    public const string BASEDIFF_URL = "https://www.basediff.example";
    /// <summary>
    /// The format takes two placeholders for string.Format: the first fills the v query value and
    /// the second fills os.
    /// </summary>
    public const string FEEDBACK_URL_STRING_FORMAT = "https://www.basediff.example/feedback.html?v={0}&os={1}";
    public const string DEFAULT_DOWNLOAD_WEBSITE_PART_URL = "https://basediff.example/#download";
    public const string CHECK_VERSION_URL = "https://basediff.example/version.json";

    public const string BASEDIFF_CONSOLE_ASSEMBLY_NAME   = "BaseDiffConsole";
    public const string BASEDIFF_CONSOLE_EXECUTABLE_WINDOWS = "BaseDiffConsole.exe";
    public const string BASEDIFF_CONSOLE_EXECUTABLE_UNIX   = "BaseDiffConsole";

    public static string GetBaseDiffConsoleExecutableFileName() =>
        OperatingSystem.IsWindows()
            ? BASEDIFF_CONSOLE_EXECUTABLE_WINDOWS
            : BASEDIFF_CONSOLE_EXECUTABLE_UNIX;

    /// <summary>
    /// Only the operating system is checked, not the CPU, so each recognised system maps to an x64
    /// identifier. Any other operating system gives null.
    /// </summary>
    public static string? GetOSType()
    {
        if (OperatingSystem.IsWindows())
            return "win-x64";
        else if (OperatingSystem.IsLinux())
            return "linux-x64";
        else if (OperatingSystem.IsMacOS())
            return "osx-x64";

        return null;
    }
}
