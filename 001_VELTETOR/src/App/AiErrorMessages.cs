using System;
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Shared;
using Resources = VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Lang.Resources;

namespace App;

/// <summary>
/// Readable messages for the warnings of the AI chat and the editors' AI translation.
/// </summary>
internal static class AiErrorMessages
{
    /// <summary>
    /// An AiClientException carries an error key (AiErrorKeys), which is turned into its message;
    /// a key it does not know, and any other exception, gives the exception's own message.
    /// </summary>
    public static string GetErrorMessage(Exception exception)
    {
        if (exception is not AiClientException aiException)
            return exception.Message;

        return aiException.ErrorKey switch
        {
            AiErrorKeys.MissingApiKey => Resources.AiChat_Error_MissingApiKey,
            AiErrorKeys.MissingModel => Resources.AiChat_Error_MissingModel,
            AiErrorKeys.HttpError => string.Format(Resources.AiChat_Error_Http, $"{aiException.HttpStatusCode} {aiException.HttpResponseBody}".Trim()),
            AiErrorKeys.UnsupportedProvider => Resources.AiChat_Error_UnsupportedProvider,
            AiErrorKeys.EmptyResponse => Resources.UpdateScriptsEditor_Translate_EmptyResponse,
            _ => aiException.Message,
        };
    }

    /// <summary>
    /// The hint for settings that are missing (null) or not usable, followed by what
    /// AiChatOptions.GetConfigurationError finds wrong with them.
    /// </summary>
    public static string GetConfigurationMessage(AiChatOptions? options)
    {
        var error = options?.GetConfigurationError();
        return string.IsNullOrWhiteSpace(error)
            ? Resources.AiChat_Error_NotConfigured
            : $"{Resources.AiChat_Error_NotConfigured} {error}";
    }
}
