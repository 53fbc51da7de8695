/*
 * Starts the console tool. It sets the thread culture, applies release setup when no debugger is
 * attached, builds a ConsoleApplication with commands from this assembly and runs it on the
 * arguments. Logging is set up by a module initializer before any logger is fetched. Any exception
 * from the run is logged and then turned into the exit code by the application.
 */
using BaseDiffLauncher;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using App.Strings;
using VELTETOR.BaseDiff.Tools.BaseDiffConsole.Cli;
using VELTETOR.BaseDiff.Tools.BaseDiffConsole.Commands;
using VELTETOR.BaseDiff.Tools.BaseDiffConsole.Infrastructure.Logging;
using Microsoft.Extensions.Logging;

namespace BaseDiffLauncher;

sealed class Program
{
    public const string ConsoleAssemblyName = "BaseDiffConsole";

    static readonly ILogger _logger = LoggerManager.GetLogger(typeof(Program));

    /// <summary>
    /// Module initializers run before other code in this module. This ensures LoggerManager is
    /// ready before the static _logger field calls GetLogger, which would otherwise throw.
    /// </summary>
    [ModuleInitializer]
    internal static void InitializeLogging()
    {
        LoggerManager.Initialize(appName: ConsoleAssemblyName);
    }

    static async Task<int> Main(string[] args)
    {
        Thread.CurrentThread.CurrentCulture   = new CultureInfo(StringTable.GetString69());
        Thread.CurrentThread.CurrentUICulture = new CultureInfo(StringTable.GetString69());

        if (!Debugger.IsAttached)
        {
            ReleaseSetup.Apply(ReleaseSetup.Mode.Default);
        }

        var application          = CreateApplication();
        var statusCodeOfExecutedCommand = 0;

        // A failed run still yields a status code: HandleExceptionAsync decides it after the error
        // is logged.
        try
        {
            statusCodeOfExecutedCommand = await application.StartAsync(args);
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, exception.Message);

            statusCodeOfExecutedCommand = await application.HandleExceptionAsync(exception);
        }

        // The value returned from Main becomes the process exit code.
        return statusCodeOfExecutedCommand;
    }

    static ConsoleApplication CreateApplication()
    {
        var application = new ConsoleApplication();

        var availableCommands = new[]
        {
            typeof(SimpleCompareCommand),
            typeof(FullCompareCommand),
            typeof(AllAddDropColumnsCommand),
            typeof(JsonCompareCommand),
            typeof(DownloadSchemaCommand)
        };
        application.AddCommands(typeof(Program).Assembly);

        return application;
    }
}
