using App.Strings;

using Microsoft.Extensions.Logging;

namespace VELTETOR.BaseDiff.Tools.BaseDiffConsole.Infrastructure.Logging;

/// <summary>
/// Logger provider that writes log messages to a file.
/// Supports both static file paths (backward compatibility) and daily/size-split log files.
/// </summary>
public class FileLoggerProvider : ILoggerProvider
{
    private readonly string? _filePath; // For backward compatibility (static log file)
    private readonly string? _logDirectory;
    private readonly string? _filePrefix;
    private readonly long _maxFileSizeBytes;
    private readonly int _maxFileCount;
    private readonly bool _useDynamicFileNaming;
    private readonly object _lockObject = new object();
    private bool _disposed = false;

    /// <summary>
    /// Creates a file logger with a static file path (backward compatibility).
    /// </summary>
    /// <param name="filePath">Path to the log file</param>
    /// <exception cref="ArgumentNullException">Thrown if <paramref name="filePath"/> is null</exception>
    public FileLoggerProvider(string filePath)
    {
        _filePath = filePath ?? throw new ArgumentNullException(StringTable.GetString9());
        _useDynamicFileNaming = false;
        _maxFileSizeBytes = 0;
        _maxFileCount = 0;
    }

    /// <summary>
    /// Creates a file logger with daily/size-based file naming.
    /// </summary>
    /// <param name="logDirectory">Directory where log files are stored</param>
    /// <param name="filePrefix">Prefix for log file names (e.g., "BaseDiffConsole")</param>
    /// <param name="maxFileSizeBytes">Maximum file size in bytes</param>
    /// <param name="maxFileCount">Maximum number of log files to keep</param>
    /// <exception cref="ArgumentNullException">Thrown if <paramref name="logDirectory"/> or <paramref name="filePrefix"/> is null</exception>
    public FileLoggerProvider(string logDirectory, string filePrefix, long maxFileSizeBytes, int maxFileCount)
    {
        _logDirectory = logDirectory ?? throw new ArgumentNullException(StringTable.GetString10());
        _filePrefix = filePrefix ?? throw new ArgumentNullException(StringTable.GetString11());
        _maxFileSizeBytes = maxFileSizeBytes;
        _maxFileCount = maxFileCount;
        _useDynamicFileNaming = true;
    }

    /// <inheritdoc/>
    public ILogger CreateLogger(string categoryName)
    {
        if (_useDynamicFileNaming)
        {
            // The path is resolved on every write, so a new day or a full file moves logging to a
            // new file without a restart.
            return new FileLogger(_lockObject, GetCurrentLogFilePath, categoryName);
        }
        else
        {
            // _filePath is set only by the static-path constructor, which also leaves dynamic
            // naming off.
            return new FileLogger(_lockObject, () => _filePath!, categoryName);
        }
    }

    /// <summary>
    /// Gets the current log file path based on date and size constraints.
    /// </summary>
    private string GetCurrentLogFilePath()
    {
        // Capture instance fields into local variables before entering lambda
        var logDirectory = _logDirectory!;

        var currentDate = DateTime.Now.ToString(StringTable.GetString12());

        // Find existing log files
        string searchPattern = _filePrefix + StringTable.GetString13();
        string[] existingFiles = System.IO.Directory.Exists(logDirectory) 
            ? System.IO.Directory.GetFiles(logDirectory, searchPattern) 
            : Array.Empty<string>();

        // Parse file names into date and split index
        // Expected format: BaseDiffConsole_YYYYMMDD_NNN.log
        var todayFiles = new List<(string FilePath, string Date, int SplitIndex)>();
        // Only names of exactly three underscore-separated parts count: the prefix, eight digits
        // and three digits.
        foreach (var file in existingFiles)
        {
            string fileName = Path.GetFileNameWithoutExtension(file);
            if (string.IsNullOrEmpty(fileName))
                continue;

            // Split by underscore: [prefix, date, splitIndex]
            string[] parts = fileName.Split('_');

            // Check if this is a date-based log file (has date and splitIndex)
            if (parts.Length == 3)
            {
                if (parts[0] != _filePrefix)
                    continue;
                if (parts[1].Length != 8)
                    continue;
                if (parts[2].Length != 3)
                    continue;
                // int.TryParse checks only that the part is numeric; any eight digits fit in an
                // int.
                if (!int.TryParse(parts[1], out _)) // Validate date
                    continue;
                if (!int.TryParse(parts[2], out var splitIndex))
                    continue;

                // Despite its name, this list holds matching files of every date, not just
                // today's.
                todayFiles.Add((file, parts[1], splitIndex));
            }
        }

        // Sort by date and split index to find the most recent file
        var sortedTodayFiles = todayFiles.OrderBy(x => x.Date).ThenBy(x => x.SplitIndex).ToList();
        // Dates are equal-width digit strings, so string order is date order; only the last file
        // is reused, and only when it is dated today.
        string? latestFile = sortedTodayFiles.Count > 0 && sortedTodayFiles[sortedTodayFiles.Count - 1].Date == currentDate ? sortedTodayFiles[sortedTodayFiles.Count - 1].FilePath : null;

        // Check if latest file exists and its size
        long latestFileSize = latestFile != null && System.IO.File.Exists(latestFile) 
            ? new FileInfo(latestFile).Length 
            : 0;

        // If latest file exists and is under size limit, use it
        if (latestFile != null && latestFileSize < _maxFileSizeBytes)
        {
            // A file at or over the limit is never appended to; with a limit of 0 or less, every
            // call starts a new split.
            return latestFile;
        }

        // Otherwise, create a new split file
        var splitIndex2 = 1;

        // Find the highest split index for today
        var todayFilesWithSplit = todayFiles.Where(x => x.Date == currentDate).ToList();
        if (todayFilesWithSplit.Count > 0)
        {
            // Numbering continues past the highest index for today, so gaps are not refilled: 001
            // and 003 lead to 004.
            splitIndex2 = todayFilesWithSplit.Max(x => x.SplitIndex) + 1;
        }

        // Generate new log file path
        string newLogFileName = $"{_filePrefix}{StringTable.GetString14()}{currentDate}{StringTable.GetString14()}{splitIndex2.ToString(StringTable.GetString15())}{StringTable.GetString16()}";
        string newLogFilePath = Path.Combine(logDirectory, newLogFileName);

        // Clean up old log files if needed
        if (todayFiles.Count >= _maxFileCount)
        {
            // The count covers files of all dates and is taken before this deletion; at the
            // maximum, one file, the least recently written, is removed per new split.
            var sortedFiles = sortedTodayFiles.Select(x => (x.FilePath, System.IO.File.GetLastWriteTimeUtc(x.FilePath)))
                                            .OrderBy(x => x.Item2)
                                            .ToList();

            if (sortedFiles.Count > 0)
            {
                // Delete oldest file
                try
                {
                    // A failed delete is ignored, so the file count can stay above the maximum.
                    System.IO.File.Delete(sortedFiles[0].FilePath);
                }
                catch
                {
                    // Silently fail if we can't delete the file
                }
            }
        }

        // Ensure directory exists
        if (!System.IO.Directory.Exists(logDirectory))
        {
            // File.AppendAllText does not create missing directories, so this must run before the
            // first write.
            System.IO.Directory.CreateDirectory(logDirectory);
        }

        return newLogFilePath;
    }

    /// <summary>
    /// The provider holds no unmanaged resources; this only sets the flag, and loggers already
    /// created keep writing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (_disposed)
            return;

        _disposed = true;
    }

    ~FileLoggerProvider()
    {
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// File logger implementation.
    /// </summary>
    private class FileLogger : ILogger
    {
        private readonly object _lockObject;
        private readonly Func<string> _getFilePath;
        private readonly string _categoryName;

        public FileLogger(object lockObject, Func<string> getFilePath, string categoryName)
        {
            _lockObject = lockObject;
            _getFilePath = getFilePath;
            _categoryName = categoryName;
        }

        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;

        /// <summary>
        /// Every level passes here; any filtering has to come from the logging configuration.
        /// </summary>
        public bool IsEnabled(LogLevel logLevel) => true;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string>? formatter)
        {
            // Entries without a formatter or with empty text are dropped, even when an exception
            // is attached.
            if (formatter == null)
                return;

            string message = formatter(state, exception);
            if (string.IsNullOrEmpty(message))
                return;

            string logLine = $"{DateTime.Now.ToString(StringTable.GetString70())}{StringTable.GetString71()}{logLevel}{StringTable.GetString72()}{_categoryName}{StringTable.GetString42()}{message}";
            if (exception != null)
            {
                logLine += Environment.NewLine + StringTable.GetString73() + exception.Message;
                logLine += Environment.NewLine + exception.StackTrace;
                
                // Include inner exception if present
                var innerException = exception.InnerException;
                // Each inner exception is appended in turn, outermost first.
                while (innerException != null)
                {
                    logLine += Environment.NewLine + StringTable.GetString74() + innerException.Message;
                    logLine += Environment.NewLine + innerException.StackTrace;
                    innerException = innerException.InnerException;
                }
            }

            // The lock is shared by all loggers of one provider, so choosing or rotating the file
            // and appending happen together; other providers and processes are not coordinated.
            lock (_lockObject)
            {
                File.AppendAllText(_getFilePath(), logLine + Environment.NewLine);
            }
        }
    }
}
