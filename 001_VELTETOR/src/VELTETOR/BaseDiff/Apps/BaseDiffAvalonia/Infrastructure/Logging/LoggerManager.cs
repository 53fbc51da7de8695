using Microsoft.Extensions.Logging;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Logging;

/// <summary>
/// Process-wide logger factory; Initialize must run before any GetLogger call. Entries go to the
/// rolling log files, and warnings and errors are also shown to the user in a message dialog.
/// </summary>
public static class LoggerManager
{
    static readonly object _lock = new();
    static ILoggerFactory? _loggerFactory;

    public static void Initialize(string? logDirectory = null, string? appName = null, LogLevel minLevel = LogLevel.Information)
    {
        // Fast path without taking the lock once initialized.
        if (_loggerFactory != null)
        {
            return;
        }

        lock (_lock)
        {
            // Checked again inside the lock so two racing callers create only one factory.
            if (_loggerFactory != null)
            {
                return;
            }

            // Default log folder is Log under the application base directory.
            if (string.IsNullOrWhiteSpace(logDirectory))
            {
                logDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            }

            if (!Directory.Exists(logDirectory))
            {
                Directory.CreateDirectory(logDirectory);
            }

            // Falls back to AppName when no name, or only whitespace, is given.
            var resolvedAppName = string.IsNullOrWhiteSpace(appName) ? AppName : appName;

            _loggerFactory = LoggerFactory.Create(builder =>
            {
                builder
                    .AddRollingFile(logDirectory, resolvedAppName)
                    .AddMessageBox(resolvedAppName)
                    // The dialog logger shows every entry it gets, so only warnings and errors
                    // reach it.
                    .AddFilter<DialogLoggerProvider>(level => level >= LogLevel.Warning)
                    .SetMinimumLevel(minLevel);
            });
        }
    }

    /// <summary>
    /// Throws rather than returning a no-op logger when not initialized.
    /// </summary>
    public static ILogger<T> GetLogger<T>()
    {
        var result = _loggerFactory?.CreateLogger<T>();
        if (result is null)
        {
            throw new InvalidOperationException("LoggerManager is not initialized. Call Initialize() before GetLogger().");
        }

        return result;
    }

    public static ILogger GetLogger(string categoryName)
    {
        if (_loggerFactory == null)
        {
            throw new InvalidOperationException("LoggerManager is not initialized. Call Initialize() before GetLogger().");
        }

        return _loggerFactory.CreateLogger(categoryName);
    }

    public static ILogger GetLogger(Type type)
    {
        // Falls back to the short name when FullName is null, as with generic parameters.
        return GetLogger(type.FullName ?? type.Name);
    }

    public const string AppName = "BaseDiff";

    public static bool IsInitialized => _loggerFactory != null;
}
