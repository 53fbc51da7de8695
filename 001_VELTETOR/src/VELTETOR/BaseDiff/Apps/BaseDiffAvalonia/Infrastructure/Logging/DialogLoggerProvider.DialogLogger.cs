using Avalonia.Threading;
using Microsoft.Extensions.Logging;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Logging;

public partial class DialogLoggerProvider
{
    private partial class DialogLogger
    {
        /// <summary>
        /// Shows the formatted entry, with the exception's message under it, in a message dialog
        /// on the UI thread; the call itself returns at once.
        /// </summary>
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
        {
            var message = formatter(state, exception);
            if (exception != null)
            {
                message = string.IsNullOrEmpty(message)
                    ? exception.Message
                    : message + Environment.NewLine + Environment.NewLine + exception.Message;
            }

            if (string.IsNullOrEmpty(message))
                return;

            var kind = logLevel switch
            {
                LogLevel.Error or LogLevel.Critical => Views.MessageDialogKind.Error,
                LogLevel.Warning => Views.MessageDialogKind.Warning,
                _ => Views.MessageDialogKind.Information,
            };

            Dispatcher.UIThread.Post(() => _ = ShowAsync(appName, message, kind));
        }
    }
}
