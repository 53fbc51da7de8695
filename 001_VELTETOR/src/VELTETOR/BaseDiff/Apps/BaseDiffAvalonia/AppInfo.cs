/*
 * Holds the application's fixed identity values: its name, the compare-project file extension, web
 * addresses, and the console executable names. Two helpers choose values based on the operating
 * system the process is running on.
 */
using System;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia
{
    public static class AppInfo
    {
        public const string APPLICATION_NAME = "BaseDiff";
        /// <summary>
        /// Keep this in step with the glob on the next line, which matches the same extension with
        /// a leading wildcard.
        /// </summary>
        public const string COMPARE_PROJECT_FILE_EXTENSION = ".bdfJson";
        public const string COMPARE_PROJECT_FILE_GLOB = "*.bdfJson";

        public const string KOFI_URL = "https://ko-fi.com/exampleuser";
        public const string BASEDIFF_URL = "https://www.tool.example";
        /// <summary>
        /// Callers must supply two format arguments, filled into placeholders {0} and {1} in that
        /// order.
        /// </summary>
        public const string FEEDBACK_URL_STRING_FORMAT = "https://www.tool.example/feedback.html?v={0}&os={1}";
        public const string DEFAULT_DOWNLOAD_WEBSITE_PART_URL = "https://tool.example/#download";
        public const string CHECK_VERSION_URL = "https://tool.example/version.json";

        public const string BASEDIFF_CONSOLE_ASSEMBLY_NAME = "BaseDiffConsole";
        public const string BASEDIFF_CONSOLE_EXECUTABLE_WINDOWS = "BaseDiffConsole.exe";
        public const string BASEDIFF_CONSOLE_EXECUTABLE_UNIX = "BaseDiffConsole";



        /// <summary>
        /// Every non-Windows platform, not only Linux and macOS, gets the Unix name, which has no
        /// extension.
        /// </summary>
        public static string GetBaseDiffConsoleExecutableFileName()
        {
            if (!OperatingSystem.IsWindows())
            {
                return BASEDIFF_CONSOLE_EXECUTABLE_UNIX;
            }
            else
            {
                return BASEDIFF_CONSOLE_EXECUTABLE_WINDOWS;
            }
        }



        /// <summary>
        /// Returns null on any platform other than these three, so callers must handle a missing
        /// value.
        /// </summary>
        public static string? GetOSType()
        {
            if (OperatingSystem.IsWindows())
            {
                return "Windows";
            }
            else if (OperatingSystem.IsLinux())
            {
                return "Linux";
            }
            else if (OperatingSystem.IsMacOS())
            {
                return "MacOS";
            }
            else
            {
                return null;
            }
        }
    }
}
