namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure.Settings;

public static class AiConnectionSettings
{
    /// <summary>
    /// Settings key of the protected AI connection. It is the key under which earlier builds kept
    /// all chat options as one JSON blob, so AiChatSettings.Load can still read that blob.
    /// </summary>
    public const string ConnectionKey = "AiChatOptions";
}
