using System.IO;
using Microsoft.Extensions.Logging;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Logging;

/// <summary>
/// Writes log entries to a file: either one fixed file, or rolling files named
/// prefix-yyyy-MM-dd.log (then prefix-yyyy-MM-dd.2.log, ... once a file reaches the size limit),
/// keeping at most the given number of files.
/// </summary>
public class FileLoggerProvider : ILoggerProvider
{
    private readonly string? _filePath;
    private readonly string? _logDirectory;
    private readonly string? _filePrefix;
    private readonly long _maxFileSizeBytes;
    private readonly int _maxFileCount;
    private readonly object _lockObject = new();

    /// <summary>
    /// Writes every entry to the one file given.
    /// </summary>
    public FileLoggerProvider(string filePath)
    {
        _filePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
    }

    /// <summary>
    /// Writes to rolling files in logDirectory.
    /// </summary>
    public FileLoggerProvider(string logDirectory, string filePrefix, long maxFileSizeBytes, int maxFileCount)
    {
        _logDirectory = logDirectory ?? throw new ArgumentNullException(nameof(logDirectory));
        _filePrefix = filePrefix ?? throw new ArgumentNullException(nameof(filePrefix));
        _maxFileSizeBytes = maxFileSizeBytes;
        _maxFileCount = maxFileCount;
    }

    public ILogger CreateLogger(string categoryName) => new FileLogger(this, categoryName);

    public void Dispose() { }

    /// <summary>
    /// The file the next entry goes to; for rolling files the first of today's files that is still
    /// under the size limit, after removing the oldest files beyond the maximum count.
    /// </summary>
    private string GetCurrentLogFilePath()
    {
        if (_filePath != null)
            return _filePath;

        Directory.CreateDirectory(_logDirectory!);
        var baseName = $"{_filePrefix}-{DateTime.Now:yyyy-MM-dd}";
        var path = Path.Combine(_logDirectory!, baseName + ".log");
        for (var index = 2; File.Exists(path) && new FileInfo(path).Length >= _maxFileSizeBytes; index++)
        {
            path = Path.Combine(_logDirectory!, $"{baseName}.{index}.log");
        }

        if (!File.Exists(path) && _maxFileCount > 0)
        {
            var oldFiles = new DirectoryInfo(_logDirectory!).GetFiles(_filePrefix + "-*.log")
                .OrderByDescending(f => f.LastWriteTimeUtc)
                .Skip(_maxFileCount - 1);
            foreach (var oldFile in oldFiles)
            {
                try { oldFile.Delete(); } catch { }
            }
        }

        return path;
    }

    private sealed class FileLogger(FileLoggerProvider provider, string categoryName) : ILogger
    {
        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;

        public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
        {
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{logLevel}] {categoryName}: {formatter(state, exception)}";
            if (exception != null)
                line += Environment.NewLine + exception;

            // One lock per provider, so choosing the file and appending happen together.
            lock (provider._lockObject)
            {
                try
                {
                    File.AppendAllText(provider.GetCurrentLogFilePath(), line + Environment.NewLine);
                }
                catch
                {
                    // A log file that cannot be written must not break the program.
                }
            }
        }
    }
}
