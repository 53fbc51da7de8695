using Microsoft.Extensions.Logging;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Logging;

/// <summary>
/// Extension methods for ILoggingBuilder to register DialogLoggerProvider.
/// </summary>
public static class DialogLoggerExtensions
{
    /// <summary>
    /// Adds the dialog logger provider.
    /// </summary>
    /// <param name="builder">The logging builder</param>
    /// <param name="appName">Application name passed to the provider (default "BaseDiff")</param>
    public static ILoggingBuilder AddMessageBox(this ILoggingBuilder builder, string appName = "BaseDiff")
    {
        // The provider is created here once per registration; adding it twice shows each message
        // twice.
        builder.AddProvider(new DialogLoggerProvider(appName));
        return builder;
    }
}
