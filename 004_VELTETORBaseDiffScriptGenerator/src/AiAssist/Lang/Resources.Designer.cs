namespace VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Lang {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal static class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Lang.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You:.
        /// </summary>
        public static string Label_You {
            get {
                return ResourceManager.GetString("Label_You", resourceCulture) ?? "You:";
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to AI:.
        /// </summary>
        public static string Label_Ai {
            get {
                return ResourceManager.GetString("Label_Ai", resourceCulture) ?? "AI:";
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Summarize the conversation above — only the most important points. Reply with the summary only — no intro, no bullets..
        /// </summary>
        public static string SummarizeHistoryPrompt {
            get {
                return ResourceManager.GetString("SummarizeHistoryPrompt", resourceCulture) ?? "Summarize the conversation above — only the most important points. Reply with the summary only — no intro, no bullets.";
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Use the following conversation summary as established context..
        /// </summary>
        public static string SummaryContextPrefix {
            get {
                return ResourceManager.GetString("SummaryContextPrefix", resourceCulture) ?? "Use the following conversation summary as established context.";
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to You are a database expert.
        ///Reply briefly in English.
        ///Ask when details are missing.
        ///Return SQL only as a Markdown code block with language sql..
        /// </summary>
        public static string Default_SystemPrompt {
            get {
                return ResourceManager.GetString("Default_SystemPrompt", resourceCulture) ?? "You are a database expert.\nReply briefly in English.\nAsk when details are missing.\nReturn SQL only as a Markdown code block with language sql.";
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to .
        /// </summary>
        public static string Default_SqlDialectTranslationRules {
            get {
                return ResourceManager.GetString("Default_SqlDialectTranslationRules", resourceCulture) ?? string.Empty;
            }
        }
    }
}
