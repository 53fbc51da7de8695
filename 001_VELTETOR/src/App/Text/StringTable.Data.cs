/*
 * Finishes the string table's static setup and supplies its fixed members: a static constructor
 * that sizes the two arrays, numbered and short-named getters, and the file pickers' titles,
 * filter names and patterns. The runtime runs the static constructor once, before any static
 * member of StringTable is first used. The getters and the picker members read nothing from those
 * arrays.
 */
namespace App.Text
{
    /// <summary>
    /// The data and members of the string table that the source does not hold (see the README:
    /// hidden strings). EncodedData is a blank placeholder of the length the getters declare, so
    /// every numbered getter returns a blank string; the members below return an empty string.
    /// No entry holds text. The readable members at the end are ordinary names of the file pickers.
    /// </summary>
    internal partial class StringTable
    {
        /// <summary>
        /// Because this is the static constructor, both arrays exist before any getter of the table
        /// can read them.
        /// </summary>
        static StringTable()
        {
            EncodedData = new byte[7117];
            // All 364 slots start out null.
            CachedStrings = new string[364];
        }

        #region Hidden members

        /// <summary>
        /// These getters take no input and read neither EncodedData nor CachedStrings.
        /// </summary>
        public static string CachedText376() => string.Empty;
        public static string GetString421() => string.Empty;
        public static string GetString422() => string.Empty;
        public static string GetString423() => string.Empty;
        public static string GetString424() => string.Empty;
        public static string GetString425() => string.Empty;
        public static string GetString426() => string.Empty;
        public static string GetString427() => string.Empty;
        public static string GetString428() => string.Empty;
        public static string GetString429() => string.Empty;
        public static string GetString430() => string.Empty;
        public static string GetString431() => string.Empty;
        public static string GetString432() => string.Empty;
        public static string GetString433() => string.Empty;
        public static string GetString434() => string.Empty;
        public static string GetString435() => string.Empty;
        public static string GetString436() => string.Empty;
        public static string GetString437() => string.Empty;
        public static string GetString438() => string.Empty;
        public static string GetString439() => string.Empty;
        public static string GetString440() => string.Empty;
        public static string GetString441() => string.Empty;
        public static string GetString442() => string.Empty;
        public static string GetString443() => string.Empty;
        public static string GetString444() => string.Empty;
        public static string GetString445() => string.Empty;
        public static string GetString446() => string.Empty;
        public static string GetString447() => string.Empty;
        public static string GetString448() => string.Empty;
        public static string GetString449() => string.Empty;
        public static string GetString450() => string.Empty;
        public static string GetString451() => string.Empty;
        public static string GetString452() => string.Empty;

        /// <summary>
        /// Like the numbered getters above, these read no table data and give the same result on
        /// every call.
        /// </summary>
        public static string kj() => string.Empty;
        public static string kK() => string.Empty;
        public static string kk() => string.Empty;
        public static string kL() => string.Empty;
        public static string kl() => string.Empty;
        public static string kM() => string.Empty;
        public static string km() => string.Empty;
        public static string kN() => string.Empty;
        public static string kn() => string.Empty;
        public static string Ib() => string.Empty;
        public static string IC() => string.Empty;

        #endregion

        #region File pickers

        /// <summary>
        /// Each property reads the resource again on every access. After App.ApplyLanguage sets
        /// Resources.Culture, the next read gives that language's text.
        /// </summary>
        public static string DatabaseConnectionsWindow_BrowseFilePickerTitle => VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Lang.Resources.DatabaseConnectionsWindow_BrowseFilePickerTitle;
        public static string DatabaseConnectionsWindow_BrowseFileFilterJsonFiles => VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Lang.Resources.DatabaseConnectionsWindow_BrowseFileFilterJsonFiles;
        /// <summary>
        /// Patterns are constants and are not translated. This wildcard goes with the JSON filter
        /// name above, and the "*.db" pattern below goes with the SQLite file type.
        /// </summary>
        public const string DatabaseConnectionsWindow_BrowseFilePatternJson = "*.json";
        public static string FilePicker_SQLiteOpenTitle => VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Lang.Resources.FilePicker_SQLiteOpenTitle;
        public static string FilePicker_SQLiteFileType => VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Lang.Resources.FilePicker_SQLiteFileType;
        public const string FilePicker_SQLitePattern = "*.db";
        public static string FilePicker_ExportSchemaTitle => VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Lang.Resources.FilePicker_ExportSchemaTitle;
        /// <summary>
        /// The default extension is given without a dot, while the suffix below includes one so it
        /// can be appended directly to a suggested file name.
        /// </summary>
        public const string FilePicker_ExportSchemaDefaultExt = "json";
        public const string ExportSchema_SuggestedFileNameSuffix = ".json";

        #endregion
    }
}
