/*
 * Exposes localized chat strings through a lazily created ResourceManager. Each property looks up
 * its resource key in the optional Culture and falls back to a built-in English literal when the
 * lookup returns null.
 */
namespace App.AiChatClients;

internal static class LocalizedStrings
{
    /// <summary>
    /// Created on first access to ResourceManager and reused afterwards.
    /// </summary>
    private static global::System.Resources.ResourceManager resourceMan;

    /// <summary>
    /// Stays null until Culture is set; with a null culture, ResourceManager.GetString uses the
    /// current UI culture.
    /// </summary>
    private static global::System.Globalization.CultureInfo resourceCulture;

    public static global::System.Resources.ResourceManager ResourceManager
    {
        get
        {
            if ((resourceMan == null))
            {
                resourceMan = new global::System.Resources.ResourceManager("B", typeof(LocalizedStrings).Assembly);
            }
            return resourceMan;
        }
    }

    public static global::System.Globalization.CultureInfo Culture
    {
        get
        {
            return resourceCulture;
        }
        set
        {
            resourceCulture = value;
        }
    }

    public static string Label_You
    {
        get
        {
            // When GetString returns null, the literal after ?? is returned instead, so the label
            // is never null.
            return global::App.AiChatClients.LocalizedStrings.ResourceManager.GetString("X", global::App.AiChatClients.LocalizedStrings.resourceCulture) ?? "You";
        }
    }

    public static string Label_Ai
    {
        get
        {
            return global::App.AiChatClients.LocalizedStrings.ResourceManager.GetString("W", global::App.AiChatClients.LocalizedStrings.resourceCulture) ?? "AI";
        }
    }

    public static string SummarizeHistoryPrompt
    {
        get
        {
            return global::App.AiChatClients.LocalizedStrings.ResourceManager.GetString("Y", global::App.AiChatClients.LocalizedStrings.resourceCulture) ?? "Summarize the conversation so far.";
        }
    }

    public static string SummaryContextPrefix
    {
        get
        {
            return global::App.AiChatClients.LocalizedStrings.ResourceManager.GetString("Z", global::App.AiChatClients.LocalizedStrings.resourceCulture) ?? "Summary of the earlier conversation: ";
        }
    }

    public static string Default_SystemPrompt
    {
        get
        {
            return global::App.AiChatClients.LocalizedStrings.ResourceManager.GetString("V", global::App.AiChatClients.LocalizedStrings.resourceCulture) ?? "You are an SQL assistant.";
        }
    }

    public static string Default_SqlDialectTranslationRules
    {
        get
        {
            // Unlike the other properties, this one falls back to an empty string, so callers get
            // empty rules text when the resource has no value.
            return global::App.AiChatClients.LocalizedStrings.ResourceManager.GetString("U", global::App.AiChatClients.LocalizedStrings.resourceCulture) ?? string.Empty;
        }
    }
}
