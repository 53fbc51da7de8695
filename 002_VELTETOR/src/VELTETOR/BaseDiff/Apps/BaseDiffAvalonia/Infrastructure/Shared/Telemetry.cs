/*
 * Reports one anonymous usage ping per call: the entry assembly's three-part version, a coarse OS
 * name and which component is running, sent as query parameters of a single GET. Any failure is
 * swallowed, so callers may discard the task.
 */
using System;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Shared;

internal class Telemetry
{
    public const String TelemetryUrl = "https://telemetry.example/api/telemetry.php";

    public static async Task SendAsync(ComponentType component)
    {
        try
        {
            String v = Assembly.GetEntryAssembly()?.GetName()?.Version?.ToString(3) ?? "2.0.6";
            String os = GetOS();
            String n = GetComponentName(component);

            String url = $"{TelemetryUrl}?v={v}&os={os}&t={n}";

            // The client is disposed once the response arrives; the response itself is never read.
            using (HttpClient http = new HttpClient())
            {
                await http.GetAsync(url);
            }
        }
        catch
        {
        }
    }

    private static string GetOS()
    {
        if (OperatingSystem.IsWindows())
            return "windows";
        if (OperatingSystem.IsLinux())
            return "linux";
        if (OperatingSystem.IsMacOS())
            return "macos";

        return "unknown";
    }

    private static string GetComponentName(ComponentType component)
    {
        // A value outside the enum, such as a cast integer, maps to unknown.
        return component switch
        {
            ComponentType.desktop => "desktop",
            ComponentType.console => "console",
            _ => "unknown"
        };
    }

    public enum ComponentType
    {
        desktop,
        console
    }
}
