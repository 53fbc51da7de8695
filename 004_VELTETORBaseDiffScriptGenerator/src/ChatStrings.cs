namespace VELTETOR.BaseDiff.ScriptGenerator
{
    /// <summary>
    /// Texts of the script generator and the AI assist. The one- and two-letter members are hidden
    /// strings whose text is not part of this source (see the README); they return an empty
    /// string. The JSON type tags are fixed by the file format: the tag property is
    /// <see cref="JsonConverters.IMetadataJsonConverter.TYPE_JSON_ELEMENT"/> and the tags are the
    /// letters the converters' Read methods expect.
    /// </summary>
    public static class ChatStrings
    {
        #region JSON type tags

        public static string N() => JsonConverters.IMetadataJsonConverter.TYPE_JSON_ELEMENT;
        public static string O() => "A";
        public static string P() => "B";
        public static string p() => "C";
        public static string Q() => "D";
        public static string q() => "E";
        public static string R() => "F";
        public static string r() => "G";
        public static string S() => "H";
        public static string s() => "I";

        #endregion

        #region Hidden strings

        public static string L() => string.Empty;
        public static string Bh() => string.Empty;
        public static string l() => string.Empty;
        public static string n() => string.Empty;
        public static string o() => string.Empty;
        public static string T() => string.Empty;
        public static string t() => string.Empty;
        public static string U() => string.Empty;
        public static string u() => string.Empty;
        public static string V() => string.Empty;
        public static string v() => string.Empty;
        public static string W() => string.Empty;
        public static string w() => string.Empty;
        public static string X() => string.Empty;

        #endregion

        #region Messages

        public const string AiChatHistorySummaryFallback = "(The AI returned no summary.)";
        public const string MarkdownConversationEntrySeparator = "---";
        public const string MarkdownConversationTimestampFormat = "yyyy-MM-dd HH:mm:ss";
        public const string MarkdownConversationEntryHeaderStart = "### ";
        public const string MarkdownConversationEntryHeaderMid = " - ";
        public const string MarkdownConversationEntryHeaderEnd = "";
        public const string MsgSqlDialectTranslationEmpty = "The AI returned no SQL for the translation.";
        public const string MsgUpdateScriptEmptyForTranslation = "The update script to translate is empty.";

        #endregion
    }
}
