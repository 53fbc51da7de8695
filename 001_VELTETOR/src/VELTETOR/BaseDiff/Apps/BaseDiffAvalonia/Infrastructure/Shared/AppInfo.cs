/*
 * Central constants for the BaseDiff app, covering the project-file extension and glob, external
 * links and the console executable name, plus two helpers that pick platform-specific values from
 * OperatingSystem checks at runtime.
 */
using System;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Shared;

public static class AppInfo
{
    public const string APPLICATION_NAME = "BaseDiff";

    #region File Handling / File Location

    public const string COMPARE_PROJECT_FILE_EXTENSION = ".bdfJson";

    /// <summary>
    /// Glob form of COMPARE_PROJECT_FILE_EXTENSION for file filters; the two must stay in step.
    /// </summary>
    public const string COMPARE_PROJECT_FILE_GLOB = "*.bdfJson";

    #endregion File Handling / File Location

    #region URL's / External Links

    public const string KOFI_URL = "https://ko-fi.com/compare-tool";
    public const string BASEDIFF_URL = "https://www.compare-tool.example";
    /// <summary>
    /// Composite format string: {0} fills the v query value and {1} the os value, so string.Format
    /// needs two arguments.
    /// </summary>
    public const string FEEDBACK_URL_STRING_FORMAT = "https://www.compare-tool.example/feedback.html?v={0}&os={1}";

    #region UPDATE - Version

    public const string DEFAULT_DOWNLOAD_WEBSITE_PART_URL = "https://compare-tool.example/#download";

    public const string CHECK_VERSION_URL = "https://compare-tool.example/version.json";

    #endregion UPDATE - Version

    #endregion URL's / External Links

    #region BaseDiff Processes / Console etc.

    public const string BASEDIFF_CONSOLE_ASSEMBLY_NAME = "BaseDiffConsole";
    /// <summary>
    /// Both names are compile-time constants built from the assembly name; only the Windows one
    /// gets the .exe suffix.
    /// </summary>
    public const string BASEDIFF_CONSOLE_EXECUTABLE_WINDOWS = $"{BASEDIFF_CONSOLE_ASSEMBLY_NAME}.exe";
    public const string BASEDIFF_CONSOLE_EXECUTABLE_UNIX = $"{BASEDIFF_CONSOLE_ASSEMBLY_NAME}";

    public static string GetBaseDiffConsoleExecutableFileName()
    {
        if (OperatingSystem.IsWindows())
            return AppInfo.BASEDIFF_CONSOLE_EXECUTABLE_WINDOWS;

        return AppInfo.BASEDIFF_CONSOLE_EXECUTABLE_UNIX;
    }

    #endregion BaseDiff Processes / Console etc.

    /// <summary>
    /// Windows and Linux return the matching LinuxWindowsSupportClass name; a platform other than
    /// Windows, Linux or macOS returns null, so callers must handle null.
    /// </summary>
    public static string GetOSType()
    {
        if(OperatingSystem.IsWindows())
            return Veltetor.Toolbox.LinuxWindows.LinuxWindowsSupportClass.WINDOWS_NAME;
        else if(OperatingSystem.IsLinux())
            return Veltetor.Toolbox.LinuxWindows.LinuxWindowsSupportClass.LINUX_NAME;
        else if (OperatingSystem.IsMacOS())
            return Veltetor.Toolbox.LinuxWindows.LinuxWindowsSupportClass.WINDOWS_NAME;
        else
            return null;
    }

}
