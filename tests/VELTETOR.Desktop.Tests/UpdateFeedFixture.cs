/*
 * Runs a Python feed script as a child process for a test class and reads the first line it prints
 * to learn its address, which it exposes with /version.json appended as FeedUrl. Dispose kills the
 * process if it is still running and then releases it; the constructor calls Dispose itself when
 * no line arrives within 20 seconds.
 */
using System.Diagnostics;

namespace VELTETOR.Desktop.Tests;

/// <summary>
/// Starts stubs/update_feed.py on a free 127.0.0.1 port, announcing version 2.1.0, and stops it
/// afterwards.
/// </summary>
public sealed class UpdateFeedFixture : IDisposable
{
    private readonly Process _process;

    public UpdateFeedFixture()
    {
        string root = AppContext.BaseDirectory;
        // Walks up one parent folder at a time from the test output folder until one holds
        // VELTETOR.slnx. GetDirectoryName returns null past the root, which ends the search with
        // the exception.
        while (!File.Exists(Path.Combine(root, "VELTETOR.slnx")))
        {
            root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar))
                ?? throw new InvalidOperationException("VELTETOR.slnx not found above the test folder.");
        }

        ProcessStartInfo start = new("python3") { RedirectStandardOutput = true, UseShellExecute = false };
        start.ArgumentList.Add(Path.Combine(root, "stubs", "update_feed.py"));
        start.ArgumentList.Add("0");
        start.ArgumentList.Add("2.1.0");
        _process = Process.Start(start)!;

        Task<string?> line = _process.StandardOutput.ReadLineAsync();
        if (!line.Wait(TimeSpan.FromSeconds(20)) || line.Result is null)
        {
            Dispose();
            throw new InvalidOperationException("The stand-in update feed did not start.");
        }

        FeedUrl = line.Result.Substring(line.Result.IndexOf("http://", StringComparison.Ordinal)) + "/version.json";
    }

    /// <summary>http://127.0.0.1:port/version.json of the running stand-in.</summary>
    public string FeedUrl { get; }

    public void Dispose()
    {
        if (!_process.HasExited)
        {
            _process.Kill();
            _process.WaitForExit();
        }

        _process.Dispose();
    }
}
