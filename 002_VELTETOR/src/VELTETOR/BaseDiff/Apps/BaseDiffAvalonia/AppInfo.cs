/*
 * Collects fixed application constants, such as the display name, the compare-project file
 * extension and its search pattern, web addresses and the console tool's executable names. It also
 * holds two helpers that choose a value by the running operating system.
 */
namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia
{
    public static class AppInfo
    {
        public const string APPLICATION_NAME = "BaseDiff";
        public const string COMPARE_PROJECT_FILE_EXTENSION = ".bdfJson";
        /// <summary>
        /// Built from the extension at compile time, so it stays in step with it: ".bdfJson" gives
        /// "*.bdfJson".
        /// </summary>
        public const string COMPARE_PROJECT_FILE_GLOB = $"*{COMPARE_PROJECT_FILE_EXTENSION}";
        public const string KOFI_URL = "https://ko-fi.com/dbcompare";
        public const string BASEDIFF_URL = "https://www.dbcompare.example";
        public const string FEEDBACK_URL_STRING_FORMAT = "https://www.dbcompare.example/feedback.html?v={0}&os={1}";
        public const string DEFAULT_DOWNLOAD_WEBSITE_PART_URL = "https://dbcompare.example/#download";
        public const string CHECK_VERSION_URL = "https://dbcompare.example/version.json";

        public const string BASEDIFF_CONSOLE_ASSEMBLY_NAME = "BaseDiffConsole";
        public const string BASEDIFF_CONSOLE_EXECUTABLE_WINDOWS = $"{BASEDIFF_CONSOLE_ASSEMBLY_NAME}.exe";
        public const string BASEDIFF_CONSOLE_EXECUTABLE_UNIX = BASEDIFF_CONSOLE_ASSEMBLY_NAME;

        public static string GetBaseDiffConsoleExecutableFileName()
            => OperatingSystem.IsWindows() ? BASEDIFF_CONSOLE_EXECUTABLE_WINDOWS : BASEDIFF_CONSOLE_EXECUTABLE_UNIX;

        /// <summary>
        /// Returns null on any platform other than Windows, Linux or macOS, so callers must handle
        /// a missing value.
        /// </summary>
        public static string? GetOSType()
        {
            if (OperatingSystem.IsWindows()) return "windows";
            if (OperatingSystem.IsLinux()) return "linux";
            if (OperatingSystem.IsMacOS()) return "macos";

            return null;
        }
    }
}
