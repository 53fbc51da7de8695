/*
 * Builds a query string from the entry assembly's three-part version, a localized platform label
 * and a label chosen by report kind, then sends one HTTP GET to a fixed endpoint. The response is
 * never read, and every exception is swallowed inside SendAsync, so a failed ping never reaches
 * the caller.
 */
using System.Reflection;
using Lang = VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Lang;
namespace App
{
    internal class TelemetryReporter
    {
        public const string Endpoint = "https://telemetry.example/api/telemetry.php";

        /// <summary>
        /// Determines the platform/distribution string for telemetry.
        /// </summary>
        static string GetContinuousTelemetryPlatform()
        {
            if (OperatingSystem.IsWindows()) return Lang.Resources.Telemetry_Platform_Windows;
            if (OperatingSystem.IsLinux()) return Lang.Resources.Telemetry_Platform_Linux;
            if (OperatingSystem.IsMacOS()) return Lang.Resources.Telemetry_Platform_macOS;
            return Lang.Resources.Telemetry_Platform_Unknown;
        }

        public enum ReportKind
        {
            /// <summary>
            /// Being zero, Startup is also what default(ReportKind) yields.
            /// </summary>
            Startup = default,
            Heartbeat = 1
        }

        /// <summary>
        /// The discard arm covers integers cast to ReportKind other than 0 and 1.
        /// </summary>
        static string GetExportFormatCategoryText(ReportKind kind) => kind switch
        {
            ReportKind.Startup => Lang.Resources.Telemetry_Export_Save,
            ReportKind.Heartbeat => Lang.Resources.Telemetry_Export_Copy,
            _ => Lang.Resources.Telemetry_Export_Unknown
        };

        /// <summary>
        /// Sends a fire-and-forget telemetry ping to the specified endpoint.
        /// </summary>
        public static async Task SendAsync(ReportKind kind)
        {
            try
            {
                string version = Assembly.GetEntryAssembly()?.GetName()?.Version?.ToString(3) ?? Lang.Resources.Telemetry_UnknownVersion;
                string os = GetContinuousTelemetryPlatform();
                string exportFormatCategory = GetExportFormatCategoryText(kind);

                string url = $"{Endpoint}?v={version}&os={os}&exportFormatCategory={exportFormatCategory}";

                using var client = new HttpClient();
                // A non-success status code does not throw here, so it is ignored like any other
                // reply.
                await client.GetAsync(url);
            }
            catch
            {
                // Telemetry must never crash or block the user.
            }
        }
    }
}
