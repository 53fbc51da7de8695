using System.Collections.Concurrent;
using System.IO;
using Microsoft.Extensions.Logging;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Logging;

public static class FileLoggerExtensions
{
    /// <summary>
    /// 10 * 1024 * 1024 = 10,485,760 bytes.
    /// </summary>
    public const long DefaultMaxFileSizeBytes = 10 * 1024 * 1024; // 10 MB
    public const int DefaultMaxFileCount = 10;

    /// <summary>
    /// Adds a file logger that writes to a single file.
    /// </summary>
    public static ILoggingBuilder AddFile(this ILoggingBuilder builder, string filePath)
    {
        // Single-file form: no size limit or file rotation is set by this overload.
        builder.AddProvider(new FileLoggerProvider(filePath));
        return builder;
    }

    /// <summary>
    /// Adds a rolling file logger.
    /// </summary>
    /// <param name="builder">The logging builder</param>
    /// <param name="logDirectory">Directory where log files will be stored</param>
    /// <param name="filePrefix">Prefix for log file names</param>
    /// <param name="maxFileSizeBytes">Maximum file size. Default: 10 MB</param>
    /// <param name="maxFileCount">Maximum number of files to keep. Default: 10</param>
    public static ILoggingBuilder AddRollingFile(
        this ILoggingBuilder builder,
        string logDirectory,
        string filePrefix,
        long maxFileSizeBytes = DefaultMaxFileSizeBytes,
        int maxFileCount = DefaultMaxFileCount)
    {
        // Limits are passed through unchecked; their handling is up to the provider.
        builder.AddProvider(new FileLoggerProvider(logDirectory, filePrefix, maxFileSizeBytes, maxFileCount));
        return builder;
    }
}
