/*
 * Entry point of the console tool: it sets up logging before anything else runs, pins the thread
 * culture, sends a usage ping in the background unless a debugger is attached, then builds the
 * application and hands it the arguments. Whatever StartAsync returns, or what
 * HandleExceptionAsync returns after an escaped exception has been logged, becomes the process
 * exit code.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

using VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Shared;
using VELTETOR.BaseDiff.Tools.BaseDiffConsole.Cli;
using VELTETOR.BaseDiff.Tools.BaseDiffConsole.Commands;
using VELTETOR.BaseDiff.Tools.BaseDiffConsole.Infrastructure.Logging;

using Microsoft.Extensions.Logging;

namespace VELTETOR.BaseDiff.Tools.BaseDiffConsole;

/// <summary>
/// BaseDiff command-line console.
/// </summary>
internal sealed class Program
{
    public const String APPLICATION_NAME = "BaseDiffConsole";

    /// <summary>
    /// A module initializer runs before any type in the module is initialized, so the logger
    /// manager is ready before the LOG field below asks it for a logger.
    /// </summary>
    [ModuleInitializer]
    internal static void InitLogging()
    {
        LoggerManager.Initialize(null, APPLICATION_NAME, LogLevel.Information);
    }

    private static readonly ILogger LOG = LoggerManager.GetLogger(typeof(Program));

    private static async Task<Int32> Main(String[] args)
    {
        // Fixes number and date formatting, so output does not depend on the machine's regional
        // settings.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");

        // send telemetry (fire and forget)
        if (!Debugger.IsAttached)
        {
            // Not awaited; a ping still in flight when Main returns is lost, and SendAsync catches
            // its own errors, so nothing surfaces here.
            _ = Telemetry.SendAsync(Telemetry.ComponentType.console);
        }

        var application = BuildApplication();

        Int32 exitCode;
        try
        {
            exitCode = await application.StartAsync(args);
        }
        catch (Exception e)
        {
            LOG.LogError(e, e.Message);
            exitCode = await application.HandleExceptionAsync(e);
        }

        return exitCode;
    }

    private static ConsoleApplication BuildApplication()
    {
        Type[] commandTypes = [
            typeof(SimpleCompareCommand),
            typeof(FullCompareCommand),
            typeof(AllAddDropColumnsCommand),
            typeof(JsonCompareCommand),
            typeof(DownloadSchemaCommand),
        ];

        var application = new ConsoleApplication();

        // Commands are taken from this assembly rather than from the list above.
        application.AddCommands(typeof(Program).Assembly);

        return application;
    }
}
