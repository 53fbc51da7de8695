/*
 * Sends one GET request that reports the entry assembly's version, the detected operating system
 * and a report target. SendAsync assembles the query URL from string-table pieces and the two
 * private helpers, and swallows every exception so that callers never see a failure.
 */
using System;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

using App.Strings;

namespace BaseDiffLauncher
{
    /// <summary>
    /// Telemetry client for BaseDiff Console.
    /// Never throws, never sends PII.
    /// </summary>
    internal class TelemetryClient
    {
        public enum ReportTarget
        {
            Primary,
            Secondary
        }

        public const string TelemetryUrl = "https://telemetry.example/api/telemetry.php";

        public static async Task SendAsync(ReportTarget license)
        {
            try
            {
                string version = Assembly.GetEntryAssembly()?
                    .GetName()?.Version?.ToString(3)
                    ?? StringTable.GetString64();

                string os = GetOperatingSystem();
                string licenseStr = GetLicenseString(license);

                string url = $"{StringTable.GetString65()}{StringTable.GetString66()}{version}{StringTable.GetString67()}{os}{StringTable.GetString68()}{licenseStr}";

                using var http = new HttpClient();

                // The response is not read, so an HTTP error status passes silently.
                await http.GetAsync(url);
            }
            catch
            {
                // Silent fail - telemetry must never impact user experience
            }
        }

        private static string GetOperatingSystem()
        {
            // Checks run in order. Any other platform gets GetString6, the same value
            // GetLicenseString returns for an unknown target.
            if (OperatingSystem.IsWindows())
                return StringTable.GetString2();
            if (OperatingSystem.IsLinux())
                return StringTable.GetString3();
            if (OperatingSystem.IsMacOS())
                return StringTable.GetString5();
            return StringTable.GetString6();
        }

        private static string GetLicenseString(ReportTarget license)
        {
            // An integer cast outside the two members takes the default arm.
            return license switch
            {
                ReportTarget.Primary => StringTable.GetString7(),
                ReportTarget.Secondary => StringTable.GetString8(),
                _ => StringTable.GetString6()
            };
        }
    }
}
