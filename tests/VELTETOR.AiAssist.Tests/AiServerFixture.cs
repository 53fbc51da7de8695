/*
 * Starts a Python script as a child process, takes its URL from the first line it prints and kills
 * the process on disposal. The script is found by walking up from the test output folder to the
 * one holding VELTETOR.slnx.
 */
using System.Diagnostics;

namespace VELTETOR.AiAssist.Tests;

/// <summary>
/// Starts stubs/ai_server.py on a free 127.0.0.1 port for the tests and stops it afterwards.
/// </summary>
public sealed class AiServerFixture : IDisposable
{
    private readonly Process _process;

    public AiServerFixture()
    {
        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "VELTETOR.slnx")))
        {
            // At the file system root GetDirectoryName returns null, so the search ends in an
            // exception instead of looping.
            root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar))
                ?? throw new InvalidOperationException("VELTETOR.slnx not found above the test folder.");
        }

        ProcessStartInfo start = new("python3")
        {
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        start.ArgumentList.Add(Path.Combine(root, "stubs", "ai_server.py"));
        // Port 0: the stand-in binds a free port and prints it.
        start.ArgumentList.Add("0");
        _process = Process.Start(start)!;

        Task<string?> line = _process.StandardOutput.ReadLineAsync();
        if (!line.Wait(TimeSpan.FromSeconds(20)) || line.Result is null)
        {
            // A throwing constructor hands no object to anyone who could dispose it, so the
            // process is stopped here.
            Dispose();
            throw new InvalidOperationException("The stand-in AI server did not start.");
        }

        BaseUrl = line.Result.Substring(line.Result.IndexOf("http://", StringComparison.Ordinal));
    }

    /// <summary>http://127.0.0.1:port of the running stand-in.</summary>
    public string BaseUrl { get; }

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
