/*
 * Extension methods that register the file logger provider on a logging builder, either as one
 * fixed file or as a rolling set in a directory. Each returns the builder so calls can be chained.
 */
using Microsoft.Extensions.Logging;

namespace VELTETOR.BaseDiff.Tools.BaseDiffConsole.Infrastructure.Logging;

public static class FileLoggerExtensions
{
    /// <summary>
    /// 10 * 1024 * 1024 = 10,485,760 bytes.
    /// </summary>
    public const long DefaultMaxFileSizeBytes = 10 * 1024 * 1024; // 10 MB
    public const int DefaultMaxFileCount = 10;

    public static ILoggingBuilder AddFile(this ILoggingBuilder builder, string filePath)
    {
        builder.AddProvider(new FileLoggerProvider(filePath));
        return builder;
    }

    public static ILoggingBuilder AddRollingFile(this ILoggingBuilder builder,
        string logDirectory,
        string filePrefix,
        long maxFileSizeBytes = DefaultMaxFileSizeBytes,
        int maxFileCount = DefaultMaxFileCount)
    {
        builder.AddProvider(new FileLoggerProvider(logDirectory, filePrefix, maxFileSizeBytes, maxFileCount));
        return builder;
    }
}
