/*
 * Starts the desktop app by resolving an optional project file path from the command line and
 * hooking a logger for unhandled exceptions. It sends a startup telemetry report when no debugger
 * is attached, then hands control to Avalonia's classic desktop lifetime.
 */
using System;
using System.IO;
using Avalonia;
using App.Text;
using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Logging;
using Microsoft.Extensions.Logging;

namespace App
{
    internal sealed class Program
    {
        public static string? StartupProjectPath
        {
            get;
            private set;
        }

        [STAThread]
        public static void Main(string[] args)
        {
            // Resolved before Avalonia starts, so the path is already set while the app runs.
            StartupProjectPath = ResolveStartupProjectPath(args);
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

            if (!System.Diagnostics.Debugger.IsAttached)
            {
                TelemetryReporter.SendAsync(TelemetryReporter.ReportKind.Startup);
            }

            BuildAvaloniaApp()
                .StartWithClassicDesktopLifetime(args);
        }

        /// <summary>
        /// Avalonia configuration, don't remove; also used by visual designer.
        /// </summary>
        public static AppBuilder BuildAvaloniaApp()
            => AppBuilder.Configure<VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.App>()
                .UsePlatformDetect()
                .WithInterFont()
                .LogToTrace();

        private static void OnUnhandledException(object? sender, UnhandledExceptionEventArgs e)
        {
            // Non-Exception objects are ignored, and nothing is logged before LoggerManager is
            // initialized.
            if (e.ExceptionObject is Exception exception && LoggerManager.IsInitialized)
            {
                LoggerManager.GetLogger(typeof(Program)).LogError(exception, StringTable.GetString116());
            }
        }

        /// <summary>
        /// Uses only the first argument after trimming. It returns its full path when it is
        /// non-empty, has the string table's extension (case-insensitive), and names an existing
        /// file. Otherwise it returns null.
        /// </summary>
        private static string? ResolveStartupProjectPath(string[]? args)
        {
            if (args is null || args.Length == 0)
            {
                return null;
            }

            string candidate = args[0].Trim();
            if (candidate.Length == 0)
            {
                return null;
            }

            if (!string.Equals(Path.GetExtension(candidate), StringTable.GetString117(), StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            try
            {
                // GetFullPath can throw on malformed input; the catch below turns that into null.
                string fullPath = Path.GetFullPath(candidate);
                return File.Exists(fullPath) ? fullPath : null;
            }
            catch
            {
                return null;
            }
        }
    }


}
