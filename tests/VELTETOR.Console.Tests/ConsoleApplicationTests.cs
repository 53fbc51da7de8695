/*
 * Runs ConsoleApplication with Console.Out captured and checks its exit codes and printed text.
 * Without arguments it returns zero with a hint. An unknown command returns minus one, names the
 * command and lists the known commands. An exception chain returns minus one with one line per
 * exception.
 */
using VELTETOR.BaseDiff.Tools.BaseDiffConsole.Cli;

namespace VELTETOR.Console.Tests;

/// <summary>
/// The parser's paths that need no command: no arguments, an unknown command name, and the output
/// of an exception chain.
/// </summary>
public class ConsoleApplicationTests
{
    /// <summary>
    /// Swaps the process-wide Console.Out for a StringWriter so the app's printing can be asserted.
    /// The finally restores the previous writer even when run throws, so later tests do not write
    /// into this buffer.
    /// </summary>
    private static async Task<(int ExitCode, string Output)> RunAsync(Func<ConsoleApplication, Task<int>> run)
    {
        var original = System.Console.Out;
        var output = new StringWriter();
        System.Console.SetOut(output);
        try
        {
            var exitCode = await run(new ConsoleApplication());
            return (exitCode, output.ToString());
        }
        finally
        {
            System.Console.SetOut(original);
        }
    }

    [Fact]
    public async Task StartAsync_WithoutArguments_PrintsHintAndReturnsZero()
    {
        var (exitCode, output) = await RunAsync(app => app.StartAsync([], TestContext.Current.CancellationToken));

        Assert.Equal(0, exitCode);
        Assert.Contains("Kein Befehl", output);
    }

    [Fact]
    public async Task StartAsync_WithUnknownCommand_NamesItAndReturnsMinusOne()
    {
        var (exitCode, output) = await RunAsync(app => app.StartAsync(["nosuchcommand"], TestContext.Current.CancellationToken));

        Assert.Equal(-1, exitCode);
        Assert.Contains(CliText.UnknownCommandPrefix + "nosuchcommand" + CliText.UnknownCommandSuffix, output);
        Assert.Contains(CliText.KnownCommandsPrefix, output);
    }

    [Fact]
    public async Task HandleExceptionAsync_PrintsEachInnerExceptionOneLevelDeeper()
    {
        var exception = new InvalidOperationException("outer", new IOException("middle", new ArgumentException("inner")));

        var (exitCode, output) = await RunAsync(app => app.HandleExceptionAsync(exception, TestContext.Current.CancellationToken));

        Assert.Equal(-1, exitCode);
        // Each line carries one '>' per nesting level and the outermost carries a space, as the
        // three-level chain shows. Removing empty entries ignores the trailing line break.
        Assert.Equal(
            [" InvalidOperationException: outer", "> IOException: middle", ">> ArgumentException: inner"],
            output.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
    }
}
