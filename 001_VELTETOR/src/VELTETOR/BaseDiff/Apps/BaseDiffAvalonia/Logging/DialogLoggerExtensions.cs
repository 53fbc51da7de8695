/*
 * Registers a DialogLoggerProvider built with the given app name on a logging builder, and returns
 * that same builder so calls can be chained.
 */
using Microsoft.Extensions.Logging;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Logging;

public static class DialogLoggerExtensions
{
    public static ILoggingBuilder AddMessageBox(
        this ILoggingBuilder builder,
        string appName = "BaseDiff")
    {
        builder.AddProvider(new DialogLoggerProvider(appName));
        return builder;
    }
}
