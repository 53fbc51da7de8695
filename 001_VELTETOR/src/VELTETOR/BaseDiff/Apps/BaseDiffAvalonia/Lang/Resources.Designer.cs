namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Lang {
    
    
    public static class Resources {
        
        private static global::System.Resources.ResourceManager resourceManager;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        private static string Unescape(string value) {
            return value?.Replace("\\}", "}");
        }

        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceManager, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Lang.StringResources", typeof(Resources).Assembly);
                    resourceManager = temp;
                }
                return resourceManager;
            }
        }

        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Menu_File {
            get {
                return ResourceManager.GetString("Menu_File", resourceCulture);
            }
        }
        
        public static string Menu_File_New {
            get {
                return ResourceManager.GetString("Menu_File_New", resourceCulture);
            }
        }
        
        public static string Menu_File_Open {
            get {
                return ResourceManager.GetString("Menu_File_Open", resourceCulture);
            }
        }
        
        public static string Menu_File_Save {
            get {
                return ResourceManager.GetString("Menu_File_Save", resourceCulture);
            }
        }
        
        public static string Menu_File_SaveAs {
            get {
                return ResourceManager.GetString("Menu_File_SaveAs", resourceCulture);
            }
        }
        
        public static string Menu_File_ExportSource {
            get {
                return ResourceManager.GetString("Menu_File_ExportSource", resourceCulture);
            }
        }
        
        public static string Menu_File_ExportDest {
            get {
                return ResourceManager.GetString("Menu_File_ExportDest", resourceCulture);
            }
        }
        
        public static string Menu_File_Exit {
            get {
                return ResourceManager.GetString("Menu_File_Exit", resourceCulture);
            }
        }
        
        public static string Menu_View {
            get {
                return ResourceManager.GetString("Menu_View", resourceCulture);
            }
        }
        
        public static string Menu_View_Toolbar {
            get {
                return ResourceManager.GetString("Menu_View_Toolbar", resourceCulture);
            }
        }
        
        public static string Menu_View_StatusBar {
            get {
                return ResourceManager.GetString("Menu_View_StatusBar", resourceCulture);
            }
        }
        
        public static string Menu_Tools {
            get {
                return ResourceManager.GetString("Menu_Tools", resourceCulture);
            }
        }
        
        public static string Menu_Tools_Options {
            get {
                return ResourceManager.GetString("Menu_Tools_Options", resourceCulture);
            }
        }
        
        public static string Menu_Tools_Generate {
            get {
                return ResourceManager.GetString("Menu_Tools_Generate", resourceCulture);
            }
        }
        
        public static string Menu_Tools_Refresh {
            get {
                return ResourceManager.GetString("Menu_Tools_Refresh", resourceCulture);
            }
        }
        
        public static string Menu_Tools_UpdateCache {
            get {
                return ResourceManager.GetString("Menu_Tools_UpdateCache", resourceCulture);
            }
        }
        
        public static string Menu_View_AiChat {
            get {
                return ResourceManager.GetString("Menu_View_AiChat", resourceCulture);
            }
        }
        
        public static string Menu_View_AiChat_Settings {
            get {
                return ResourceManager.GetString("Menu_View_AiChat_Settings", resourceCulture);
            }
        }
        
        public static string AiChat_Title {
            get {
                return ResourceManager.GetString("AiChat_Title", resourceCulture);
            }
        }
        
        public static string AiChat_Prompt_Watermark {
            get {
                return ResourceManager.GetString("AiChat_Prompt_Watermark", resourceCulture);
            }
        }
        
        public static string AiChat_Send {
            get {
                return ResourceManager.GetString("AiChat_Send", resourceCulture);
            }
        }
        
        public static string AiChat_Send_Tooltip {
            get {
                return ResourceManager.GetString("AiChat_Send_Tooltip", resourceCulture);
            }
        }
        
        public static string AiChat_Settings_Title {
            get {
                return ResourceManager.GetString("AiChat_Settings_Title", resourceCulture);
            }
        }
        
        public static string AiChat_Settings_Tooltip {
            get {
                return ResourceManager.GetString("AiChat_Settings_Tooltip", resourceCulture);
            }
        }
        
        public static string AiChat_Summarize {
            get {
                return ResourceManager.GetString("AiChat_Summarize", resourceCulture);
            }
        }
        
        public static string AiChat_Summarize_Tooltip {
            get {
                return ResourceManager.GetString("AiChat_Summarize_Tooltip", resourceCulture);
            }
        }
        
        public static string AiChat_ClearHistory {
            get {
                return ResourceManager.GetString("AiChat_ClearHistory", resourceCulture);
            }
        }
        
        public static string AiChat_ClearHistory_Tooltip {
            get {
                return ResourceManager.GetString("AiChat_ClearHistory_Tooltip", resourceCulture);
            }
        }
        
        public static string AiChat_Settings_Provider {
            get {
                return ResourceManager.GetString("AiChat_Settings_Provider", resourceCulture);
            }
        }
        
        public static string AiChat_Settings_Provider_OpenAi {
            get {
                return ResourceManager.GetString("AiChat_Settings_Provider_OpenAi", resourceCulture);
            }
        }
        
        public static string AiChat_Settings_Provider_Ollama {
            get {
                return ResourceManager.GetString("AiChat_Settings_Provider_Ollama", resourceCulture);
            }
        }
        
        public static string AiChat_Settings_Provider_Kimi {
            get {
                return ResourceManager.GetString("AiChat_Settings_Provider_Kimi", resourceCulture);
            }
        }
        
        public static string AiChat_Settings_ApiKey {
            get {
                return ResourceManager.GetString("AiChat_Settings_ApiKey", resourceCulture);
            }
        }
        
        public static string AiChat_Settings_ApiKey_Watermark {
            get {
                return ResourceManager.GetString("AiChat_Settings_ApiKey_Watermark", resourceCulture);
            }
        }
        
        public static string AiChat_Settings_BaseUrl {
            get {
                return ResourceManager.GetString("AiChat_Settings_BaseUrl", resourceCulture);
            }
        }
        
        public static string AiChat_Settings_BaseUrl_Watermark {
            get {
                return ResourceManager.GetString("AiChat_Settings_BaseUrl_Watermark", resourceCulture);
            }
        }
        
        public static string AiChat_Settings_Model {
            get {
                return ResourceManager.GetString("AiChat_Settings_Model", resourceCulture);
            }
        }
        
        public static string AiChat_Settings_Model_Watermark {
            get {
                return ResourceManager.GetString("AiChat_Settings_Model_Watermark", resourceCulture);
            }
        }
        
        public static string AiChat_Settings_Temperature {
            get {
                return ResourceManager.GetString("AiChat_Settings_Temperature", resourceCulture);
            }
        }
        
        public static string AiChat_Settings_Timeout {
            get {
                return ResourceManager.GetString("AiChat_Settings_Timeout", resourceCulture);
            }
        }
        
        public static string AiChat_Settings_SystemPrompt {
            get {
                return ResourceManager.GetString("AiChat_Settings_SystemPrompt", resourceCulture);
            }
        }
        
        public static string AiChat_Settings_SystemPrompt_Watermark {
            get {
                return ResourceManager.GetString("AiChat_Settings_SystemPrompt_Watermark", resourceCulture);
            }
        }
        
        public static string AiChat_Settings_SystemPrompt_Reset {
            get {
                return ResourceManager.GetString("AiChat_Settings_SystemPrompt_Reset", resourceCulture);
            }
        }
        
        public static string AiChat_Settings_SystemPrompt_Reset_Tooltip {
            get {
                return ResourceManager.GetString("AiChat_Settings_SystemPrompt_Reset_Tooltip", resourceCulture);
            }
        }
        
        public static string AiChat_Settings_SqlDialectTranslationRules {
            get {
                return ResourceManager.GetString("AiChat_Settings_SqlDialectTranslationRules", resourceCulture);
            }
        }
        
        public static string AiChat_Settings_SqlDialectTranslationRules_Watermark {
            get {
                return ResourceManager.GetString("AiChat_Settings_SqlDialectTranslationRules_Watermark", resourceCulture);
            }
        }
        
        public static string AiChat_Settings_SqlDialectTranslationRules_Reset {
            get {
                return ResourceManager.GetString("AiChat_Settings_SqlDialectTranslationRules_Reset", resourceCulture);
            }
        }
        
        public static string AiChat_Settings_SqlDialectTranslationRules_Reset_Tooltip {
            get {
                return ResourceManager.GetString("AiChat_Settings_SqlDialectTranslationRules_Reset_Tooltip", resourceCulture);
            }
        }
        
        public static string AiChat_Settings_Validation_ApiKey {
            get {
                return ResourceManager.GetString("AiChat_Settings_Validation_ApiKey", resourceCulture);
            }
        }
        
        public static string AiChat_Settings_Validation_Model {
            get {
                return ResourceManager.GetString("AiChat_Settings_Validation_Model", resourceCulture);
            }
        }
        
        public static string AiChat_Settings_Validation_BaseUrl {
            get {
                return ResourceManager.GetString("AiChat_Settings_Validation_BaseUrl", resourceCulture);
            }
        }
        
        public static string AiChat_Settings_Validation_Timeout {
            get {
                return ResourceManager.GetString("AiChat_Settings_Validation_Timeout", resourceCulture);
            }
        }
        
        public static string AiChat_Settings_Validation_Provider {
            get {
                return ResourceManager.GetString("AiChat_Settings_Validation_Provider", resourceCulture);
            }
        }
        
        public static string AiChat_Settings_Validation_General {
            get {
                return ResourceManager.GetString("AiChat_Settings_Validation_General", resourceCulture);
            }
        }
        
        public static string AiChat_Label_User {
            get {
                return ResourceManager.GetString("AiChat_Label_User", resourceCulture);
            }
        }
        
        public static string AiChat_Label_Ai {
            get {
                return ResourceManager.GetString("AiChat_Label_Ai", resourceCulture);
            }
        }
        
        public static string AiChat_Cancelled {
            get {
                return ResourceManager.GetString("AiChat_Cancelled", resourceCulture);
            }
        }
        
        public static string AiChat_Error_MissingApiKey {
            get {
                return ResourceManager.GetString("AiChat_Error_MissingApiKey", resourceCulture);
            }
        }
        
        public static string AiChat_Error_MissingModel {
            get {
                return ResourceManager.GetString("AiChat_Error_MissingModel", resourceCulture);
            }
        }
        
        public static string AiChat_Error_Http {
            get {
                return ResourceManager.GetString("AiChat_Error_Http", resourceCulture);
            }
        }
        
        public static string AiChat_Error_UnsupportedProvider {
            get {
                return ResourceManager.GetString("AiChat_Error_UnsupportedProvider", resourceCulture);
            }
        }
        
        public static string AiChat_Error_NotConfigured {
            get {
                return ResourceManager.GetString("AiChat_Error_NotConfigured", resourceCulture);
            }
        }
        
        public static string Menu_Windows {
            get {
                return ResourceManager.GetString("Menu_Windows", resourceCulture);
            }
        }
        
        public static string Menu_Windows_Cascade {
            get {
                return ResourceManager.GetString("Menu_Windows_Cascade", resourceCulture);
            }
        }
        
        public static string Menu_Windows_TileVertical {
            get {
                return ResourceManager.GetString("Menu_Windows_TileVertical", resourceCulture);
            }
        }
        
        public static string Menu_Windows_TileHorizontal {
            get {
                return ResourceManager.GetString("Menu_Windows_TileHorizontal", resourceCulture);
            }
        }
        
        public static string Menu_Windows_CloseAll {
            get {
                return ResourceManager.GetString("Menu_Windows_CloseAll", resourceCulture);
            }
        }
        
        public static string Menu_Windows_ArrangeIcons {
            get {
                return ResourceManager.GetString("Menu_Windows_ArrangeIcons", resourceCulture);
            }
        }
        
        public static string Menu_Settings {
            get {
                return ResourceManager.GetString("Menu_Settings", resourceCulture);
            }
        }
        
        public static string Menu_Settings_Theme {
            get {
                return ResourceManager.GetString("Menu_Settings_Theme", resourceCulture);
            }
        }
        
        public static string Menu_Settings_Theme_Light {
            get {
                return ResourceManager.GetString("Menu_Settings_Theme_Light", resourceCulture);
            }
        }
        
        public static string Menu_Settings_Theme_Dark {
            get {
                return ResourceManager.GetString("Menu_Settings_Theme_Dark", resourceCulture);
            }
        }
        
        public static string Menu_Settings_Theme_Default {
            get {
                return ResourceManager.GetString("Menu_Settings_Theme_Default", resourceCulture);
            }
        }
        
        public static string Menu_Settings_Languages {
            get {
                return ResourceManager.GetString("Menu_Settings_Languages", resourceCulture);
            }
        }
        
        public static string Menu_Settings_Language_En {
            get {
                return ResourceManager.GetString("Menu_Settings_Language_En", resourceCulture);
            }
        }
        
        public static string Menu_Settings_Language_Cs {
            get {
                return ResourceManager.GetString("Menu_Settings_Language_Cs", resourceCulture);
            }
        }
        
        public static string Menu_Settings_Language_De {
            get {
                return ResourceManager.GetString("Menu_Settings_Language_De", resourceCulture);
            }
        }
        
        public static string Menu_Help {
            get {
                return ResourceManager.GetString("Menu_Help", resourceCulture);
            }
        }
        
        public static string Menu_Help_About {
            get {
                return ResourceManager.GetString("Menu_Help_About", resourceCulture);
            }
        }
        
        public static string Menu_Help_Feedback {
            get {
                return ResourceManager.GetString("Menu_Help_Feedback", resourceCulture);
            }
        }
        
        public static string Menu_Help_CheckForUpdates {
            get {
                return ResourceManager.GetString("Menu_Help_CheckForUpdates", resourceCulture);
            }
        }
        
        public static string Support_Us {
            get {
                return ResourceManager.GetString("Support_Us", resourceCulture);
            }
        }
        
        public static string Toolbar_New {
            get {
                return ResourceManager.GetString("Toolbar_New", resourceCulture);
            }
        }
        
        public static string Toolbar_Open {
            get {
                return ResourceManager.GetString("Toolbar_Open", resourceCulture);
            }
        }
        
        public static string Toolbar_Save {
            get {
                return ResourceManager.GetString("Toolbar_Save", resourceCulture);
            }
        }
        
        public static string Toolbar_SaveAs {
            get {
                return ResourceManager.GetString("Toolbar_SaveAs", resourceCulture);
            }
        }
        
        public static string Toolbar_Options {
            get {
                return ResourceManager.GetString("Toolbar_Options", resourceCulture);
            }
        }
        
        public static string Toolbar_EditConnection {
            get {
                return ResourceManager.GetString("Toolbar_EditConnection", resourceCulture);
            }
        }
        
        public static string Tooltip_EditConnection {
            get {
                return ResourceManager.GetString("Tooltip_EditConnection", resourceCulture);
            }
        }
        
        public static string Toolbar_Generate {
            get {
                return ResourceManager.GetString("Toolbar_Generate", resourceCulture);
            }
        }
        
        public static string Toolbar_Refresh {
            get {
                return ResourceManager.GetString("Toolbar_Refresh", resourceCulture);
            }
        }
        
        public static string Toolbar_Cache {
            get {
                return ResourceManager.GetString("Toolbar_Cache", resourceCulture);
            }
        }
        
        public static string Config_SharedScroll {
            get {
                return ResourceManager.GetString("Config_SharedScroll", resourceCulture);
            }
        }
        
        public static string Tooltip_SaveAs {
            get {
                return ResourceManager.GetString("Tooltip_SaveAs", resourceCulture);
            }
        }
        
        public static string Tooltip_UpdateScriptsInCache {
            get {
                return ResourceManager.GetString("Tooltip_UpdateScriptsInCache", resourceCulture);
            }
        }
        
        public static string Tooltip_GenerateUpdateScript {
            get {
                return ResourceManager.GetString("Tooltip_GenerateUpdateScript", resourceCulture);
            }
        }
        
        public static string Status_Project {
            get {
                return ResourceManager.GetString("Status_Project", resourceCulture);
            }
        }
        
        public static string Status_SourceDatabase {
            get {
                return ResourceManager.GetString("Status_SourceDatabase", resourceCulture);
            }
        }
        
        public static string Status_DestinationDatabase {
            get {
                return ResourceManager.GetString("Status_DestinationDatabase", resourceCulture);
            }
        }
        
        public static string Status_Date {
            get {
                return ResourceManager.GetString("Status_Date", resourceCulture);
            }
        }
        
        public static string Status_Time {
            get {
                return ResourceManager.GetString("Status_Time", resourceCulture);
            }
        }
        
        public static string Placeholder_OpenComparison {
            get {
                return ResourceManager.GetString("Placeholder_OpenComparison", resourceCulture);
            }
        }
        
        public static string Search {
            get {
                return ResourceManager.GetString("Search", resourceCulture);
            }
        }
        
        public static string Watermark_TableName {
            get {
                return ResourceManager.GetString("Watermark_TableName", resourceCulture);
            }
        }
        
        public static string Databases {
            get {
                return ResourceManager.GetString("Databases", resourceCulture);
            }
        }
        
        public static string Tab_Differences {
            get {
                return ResourceManager.GetString("Tab_Differences", resourceCulture);
            }
        }
        
        public static string Tab_CreateScript {
            get {
                return ResourceManager.GetString("Tab_CreateScript", resourceCulture);
            }
        }
        
        public static string Tab_DropScript {
            get {
                return ResourceManager.GetString("Tab_DropScript", resourceCulture);
            }
        }
        
        public static string Caption_Difference {
            get {
                return ResourceManager.GetString("Caption_Difference", resourceCulture);
            }
        }
        
        public static string Caption_SourceDatabase {
            get {
                return ResourceManager.GetString("Caption_SourceDatabase", resourceCulture);
            }
        }
        
        public static string Caption_DestinationDatabase {
            get {
                return ResourceManager.GetString("Caption_DestinationDatabase", resourceCulture);
            }
        }
        
        public static string ComingSoon {
            get {
                return ResourceManager.GetString("ComingSoon", resourceCulture);
            }
        }
        
        public static string Loading_Label {
            get {
                return ResourceManager.GetString("Loading_Label", resourceCulture);
            }
        }
        
        public static string Watermark_SelectObject {
            get {
                return ResourceManager.GetString("Watermark_SelectObject", resourceCulture);
            }
        }
        
        public static string ExistsInBothFormat {
            get {
                return ResourceManager.GetString("ExistsInBothFormat", resourceCulture);
            }
        }
        
        public static string ExistsInSourceFormat {
            get {
                return ResourceManager.GetString("ExistsInSourceFormat", resourceCulture);
            }
        }
        
        public static string ExistsInDestinationFormat {
            get {
                return ResourceManager.GetString("ExistsInDestinationFormat", resourceCulture);
            }
        }
        
        public static string SameInBothFormat {
            get {
                return ResourceManager.GetString("SameInBothFormat", resourceCulture);
            }
        }
        
        public static string Conn_Caption_Source {
            get {
                return ResourceManager.GetString("Conn_Caption_Source", resourceCulture);
            }
        }
        
        public static string Conn_Caption_Destination {
            get {
                return ResourceManager.GetString("Conn_Caption_Destination", resourceCulture);
            }
        }
        
        public static string Conn_DatabaseType {
            get {
                return ResourceManager.GetString("Conn_DatabaseType", resourceCulture);
            }
        }
        
        public static string Conn_ServerName {
            get {
                return ResourceManager.GetString("Conn_ServerName", resourceCulture);
            }
        }
        
        public static string Conn_PathToFile {
            get {
                return ResourceManager.GetString("Conn_PathToFile", resourceCulture);
            }
        }
        
        public static string Conn_Port {
            get {
                return ResourceManager.GetString("Conn_Port", resourceCulture);
            }
        }
        
        public static string Conn_UseSid {
            get {
                return ResourceManager.GetString("Conn_UseSid", resourceCulture);
            }
        }
        
        public static string Conn_UseSid_Check {
            get {
                return ResourceManager.GetString("Conn_UseSid_Check", resourceCulture);
            }
        }
        
        public static string Conn_Authentication {
            get {
                return ResourceManager.GetString("Conn_Authentication", resourceCulture);
            }
        }
        
        public static string Conn_Login {
            get {
                return ResourceManager.GetString("Conn_Login", resourceCulture);
            }
        }
        
        public static string Conn_Password {
            get {
                return ResourceManager.GetString("Conn_Password", resourceCulture);
            }
        }
        
        public static string Conn_DatabaseName {
            get {
                return ResourceManager.GetString("Conn_DatabaseName", resourceCulture);
            }
        }
        
        public static string Conn_DatabaseJson {
            get {
                return ResourceManager.GetString("Conn_DatabaseJson", resourceCulture);
            }
        }
        
        public static string Conn_Optional {
            get {
                return ResourceManager.GetString("Conn_Optional", resourceCulture);
            }
        }
        
        public static string Conn_Browse {
            get {
                return ResourceManager.GetString("Conn_Browse", resourceCulture);
            }
        }
        
        public static string Conn_RefreshDbList {
            get {
                return ResourceManager.GetString("Conn_RefreshDbList", resourceCulture);
            }
        }
        
        public static string Conn_ExportJson {
            get {
                return ResourceManager.GetString("Conn_ExportJson", resourceCulture);
            }
        }
        
        public static string Conn_ServerNameMissing {
            get {
                return ResourceManager.GetString("Conn_ServerNameMissing", resourceCulture);
            }
        }
        
        public static string Conn_InputMode_Connection {
            get {
                return ResourceManager.GetString("Conn_InputMode_Connection", resourceCulture);
            }
        }
        
        public static string Conn_InputMode_JsonData {
            get {
                return ResourceManager.GetString("Conn_InputMode_JsonData", resourceCulture);
            }
        }
        
        public static string DbType_Mssql {
            get {
                return ResourceManager.GetString("DbType_Mssql", resourceCulture);
            }
        }
        
        public static string DbType_Postgres {
            get {
                return ResourceManager.GetString("DbType_Postgres", resourceCulture);
            }
        }
        
        public static string DbType_Mysql {
            get {
                return ResourceManager.GetString("DbType_Mysql", resourceCulture);
            }
        }
        
        public static string DbType_Oracle {
            get {
                return ResourceManager.GetString("DbType_Oracle", resourceCulture);
            }
        }
        
        public static string DbType_Sqlite {
            get {
                return ResourceManager.GetString("DbType_Sqlite", resourceCulture);
            }
        }
        
        public static string Auth_Windows {
            get {
                return ResourceManager.GetString("Auth_Windows", resourceCulture);
            }
        }
        
        public static string Auth_SqlServer {
            get {
                return ResourceManager.GetString("Auth_SqlServer", resourceCulture);
            }
        }
        
        public static string Dialog_Options {
            get {
                return ResourceManager.GetString("Dialog_Options", resourceCulture);
            }
        }
        
        public static string Dialog_Compare {
            get {
                return ResourceManager.GetString("Dialog_Compare", resourceCulture);
            }
        }
        
        public static string Dialog_Swap {
            get {
                return ResourceManager.GetString("Dialog_Swap", resourceCulture);
            }
        }
        
        public static string Editor_General {
            get {
                return ResourceManager.GetString("Editor_General", resourceCulture);
            }
        }
        
        public static string Editor_General_Mssql {
            get {
                return ResourceManager.GetString("Editor_General_Mssql", resourceCulture);
            }
        }
        
        public static string Editor_General_Postgres {
            get {
                return ResourceManager.GetString("Editor_General_Postgres", resourceCulture);
            }
        }
        
        public static string Editor_General_Oracle {
            get {
                return ResourceManager.GetString("Editor_General_Oracle", resourceCulture);
            }
        }
        
        public static string Editor_General_Mysql {
            get {
                return ResourceManager.GetString("Editor_General_Mysql", resourceCulture);
            }
        }
        
        public static string Editor_Tables {
            get {
                return ResourceManager.GetString("Editor_Tables", resourceCulture);
            }
        }
        
        public static string Editor_Columns {
            get {
                return ResourceManager.GetString("Editor_Columns", resourceCulture);
            }
        }
        
        public static string Editor_Indexes {
            get {
                return ResourceManager.GetString("Editor_Indexes", resourceCulture);
            }
        }
        
        public static string Editor_Constraints {
            get {
                return ResourceManager.GetString("Editor_Constraints", resourceCulture);
            }
        }
        
        public static string Editor_Triggers {
            get {
                return ResourceManager.GetString("Editor_Triggers", resourceCulture);
            }
        }
        
        public static string Editor_Functions {
            get {
                return ResourceManager.GetString("Editor_Functions", resourceCulture);
            }
        }
        
        public static string Editor_StoredProcedures {
            get {
                return ResourceManager.GetString("Editor_StoredProcedures", resourceCulture);
            }
        }
        
        public static string Editor_Views {
            get {
                return ResourceManager.GetString("Editor_Views", resourceCulture);
            }
        }
        
        public static string Editor_Opt_HelpWithTableColumnChangeType {
            get {
                return ResourceManager.GetString("Editor_Opt_HelpWithTableColumnChangeType", resourceCulture);
            }
        }
        
        public static string Editor_Opt_HelpWithTableColumnChangeType_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_HelpWithTableColumnChangeType_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipSchemaName {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipSchemaName", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipSchemaName_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipSchemaName_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipObjectExistenceCheck {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipObjectExistenceCheck", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipObjectExistenceCheck_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipObjectExistenceCheck_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipTransactionForUpdateScript {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipTransactionForUpdateScript", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipTransactionForUpdateScript_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipTransactionForUpdateScript_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipInitialSets {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipInitialSets", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipInitialSets_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipInitialSets_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipComments {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipComments", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipComments_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipComments_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipScriptGroupSeparator {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipScriptGroupSeparator", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipScriptGroupSeparator_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipScriptGroupSeparator_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipQuotes {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipQuotes", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipQuotes_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipQuotes_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreCaseSensitivity {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreCaseSensitivity", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreCaseSensitivity_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreCaseSensitivity_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SaveMigrationScriptsSeparatelyInSeparatelyFiles {
            get {
                return ResourceManager.GetString("Editor_Opt_SaveMigrationScriptsSeparatelyInSeparatelyFiles", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SaveMigrationScriptsSeparatelyInSeparatelyFiles_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_SaveMigrationScriptsSeparatelyInSeparatelyFiles_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipGoBatchSeparator {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipGoBatchSeparator", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipGoBatchSeparator_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipGoBatchSeparator_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreSchemaGuest {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreSchemaGuest", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreSchemaGuest_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreSchemaGuest_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreSchemaAllSystemSchemas {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreSchemaAllSystemSchemas", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreSchema_Mssql_Systems_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreSchema_Mssql_Systems_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_AllowMssqlExecSqlGeneration {
            get {
                return ResourceManager.GetString("Editor_Opt_AllowMssqlExecSqlGeneration", resourceCulture);
            }
        }
        
        public static string Editor_Opt_AllowMssqlExecSqlGeneration_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_AllowMssqlExecSqlGeneration_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreExtensionPostgis {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreExtensionPostgis", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreExtensionPostgis_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreExtensionPostgis_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreExtensionUnaccent {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreExtensionUnaccent", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreExtensionUnaccent_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreExtensionUnaccent_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreExtensionTimescaledb {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreExtensionTimescaledb", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreExtensionTimescaledb_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreExtensionTimescaledb_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreSchemaSpatial {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreSchemaSpatial", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreSchemaSpatial_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreSchemaSpatial_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreSchemaPgCatalog {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreSchemaPgCatalog", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreSchemaPgCatalog_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreSchemaPgCatalog_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreSchemaPgToast {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreSchemaPgToast", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreSchemaPgToast_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreSchemaPgToast_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreSchemaInformationSchema {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreSchemaInformationSchema", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreSchemaInformationSchema_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreSchemaInformationSchema_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreSchema_Oracle_Systems_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreSchema_Oracle_Systems_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreSchema_Mysql_Systems_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreSchema_Mysql_Systems_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipTables {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipTables", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipTables_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipTables_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_CreateScriptColumnDefsSeparately {
            get {
                return ResourceManager.GetString("Editor_Opt_CreateScriptColumnDefsSeparately", resourceCulture);
            }
        }
        
        public static string Editor_Opt_CreateScriptColumnDefsSeparately_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_CreateScriptColumnDefsSeparately_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreTableColumnsDefault {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreTableColumnsDefault", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreTableColumnsDefault_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreTableColumnsDefault_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreTableColumnsCollation {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreTableColumnsCollation", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreTableColumnsCollation_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreTableColumnsCollation_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreTableColumnIdentity {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreTableColumnIdentity", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreTableColumnIdentity_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreTableColumnIdentity_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreTableColumnOrdinalPosition {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreTableColumnOrdinalPosition", resourceCulture);
            }
        }
        
        public static string Editor_Opt_IgnoreTableColumnOrdinalPosition_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_IgnoreTableColumnOrdinalPosition_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipTableIndexes {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipTableIndexes", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipTableIndexes_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipTableIndexes_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipTableConstraints {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipTableConstraints", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipTableConstraints_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipTableConstraints_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipTableConstraintsNotForReplication {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipTableConstraintsNotForReplication", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipTableConstraintsNotForReplication_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipTableConstraintsNotForReplication_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipTableConstraintsCheckStatus {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipTableConstraintsCheckStatus", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipTableConstraintsCheckStatus_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipTableConstraintsCheckStatus_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipTableTriggers {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipTableTriggers", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipTableTriggers_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipTableTriggers_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipFunctions {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipFunctions", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipFunctions_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipFunctions_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipStoredProcedures {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipStoredProcedures", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipStoredProcedures_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipStoredProcedures_Desc", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipViews {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipViews", resourceCulture);
            }
        }
        
        public static string Editor_Opt_SkipViews_Desc {
            get {
                return ResourceManager.GetString("Editor_Opt_SkipViews_Desc", resourceCulture);
            }
        }
        
        public static string Conn_Caption_Default {
            get {
                return ResourceManager.GetString("Conn_Caption_Default", resourceCulture);
            }
        }
        
        public static string Dialog_OpenProject {
            get {
                return ResourceManager.GetString("Dialog_OpenProject", resourceCulture);
            }
        }
        
        public static string Dialog_OpenProject_Filter {
            get {
                return Unescape(ResourceManager.GetString("Dialog_OpenProject_Filter", resourceCulture));
            }
        }
        
        public static string Dialog_ConnectionsTitle {
            get {
                return ResourceManager.GetString("Dialog_ConnectionsTitle", resourceCulture);
            }
        }
        
        public static string MigrationScriptsTitleFormat {
            get {
                return ResourceManager.GetString("MigrationScriptsTitleFormat", resourceCulture);
            }
        }
        
        public static string MigrationScripts_Add {
            get {
                return ResourceManager.GetString("MigrationScripts_Add", resourceCulture);
            }
        }
        
        public static string MigrationScripts_Edit {
            get {
                return ResourceManager.GetString("MigrationScripts_Edit", resourceCulture);
            }
        }
        
        public static string MigrationScripts_Remove {
            get {
                return ResourceManager.GetString("MigrationScripts_Remove", resourceCulture);
            }
        }
        
        public static string MigrationScripts_New {
            get {
                return ResourceManager.GetString("MigrationScripts_New", resourceCulture);
            }
        }
        
        public static string MigrationScripts_Rename {
            get {
                return ResourceManager.GetString("MigrationScripts_Rename", resourceCulture);
            }
        }
        
        public static string MigrationScripts_EditContent {
            get {
                return ResourceManager.GetString("MigrationScripts_EditContent", resourceCulture);
            }
        }
        
        public static string MigrationScripts_EditorTitle {
            get {
                return ResourceManager.GetString("MigrationScripts_EditorTitle", resourceCulture);
            }
        }
        
        public static string MigrationScripts_EditorTitleLabel {
            get {
                return ResourceManager.GetString("MigrationScripts_EditorTitleLabel", resourceCulture);
            }
        }
        
        public static string MigrationScripts_EditorTypeLabel {
            get {
                return ResourceManager.GetString("MigrationScripts_EditorTypeLabel", resourceCulture);
            }
        }
        
        public static string MigrationScripts_EditorOk {
            get {
                return ResourceManager.GetString("MigrationScripts_EditorOk", resourceCulture);
            }
        }
        
        public static string MigrationScripts_EditorCancel {
            get {
                return ResourceManager.GetString("MigrationScripts_EditorCancel", resourceCulture);
            }
        }
        
        public static string MigrationScripts_ConfirmRemove {
            get {
                return ResourceManager.GetString("MigrationScripts_ConfirmRemove", resourceCulture);
            }
        }
        
        public static string MigrationScripts_ConfirmYes {
            get {
                return ResourceManager.GetString("MigrationScripts_ConfirmYes", resourceCulture);
            }
        }
        
        public static string MigrationScripts_ConfirmNo {
            get {
                return ResourceManager.GetString("MigrationScripts_ConfirmNo", resourceCulture);
            }
        }
        
        public static string UpdateScriptsEditor_Title {
            get {
                return ResourceManager.GetString("UpdateScriptsEditor_Title", resourceCulture);
            }
        }
        
        public static string UpdateScriptsEditor_TitleForObject {
            get {
                return ResourceManager.GetString("UpdateScriptsEditor_TitleForObject", resourceCulture);
            }
        }
        
        public static string UpdateScriptsEditor_Generated {
            get {
                return ResourceManager.GetString("UpdateScriptsEditor_Generated", resourceCulture);
            }
        }
        
        public static string UpdateScriptsEditor_Custom {
            get {
                return ResourceManager.GetString("UpdateScriptsEditor_Custom", resourceCulture);
            }
        }
        
        public static string UpdateScriptsEditor_ScriptHelper {
            get {
                return ResourceManager.GetString("UpdateScriptsEditor_ScriptHelper", resourceCulture);
            }
        }
        
        public static string UpdateScriptsEditor_ScriptHelper_Tooltip {
            get {
                return ResourceManager.GetString("UpdateScriptsEditor_ScriptHelper_Tooltip", resourceCulture);
            }
        }
        
        public static string UpdateScriptsEditor_CopyGeneratedToCustom {
            get {
                return ResourceManager.GetString("UpdateScriptsEditor_CopyGeneratedToCustom", resourceCulture);
            }
        }
        
        public static string UpdateScriptsEditor_CopyGeneratedToCustom_Tooltip {
            get {
                return ResourceManager.GetString("UpdateScriptsEditor_CopyGeneratedToCustom_Tooltip", resourceCulture);
            }
        }
        
        public static string UpdateScriptsEditor_ClearCustom {
            get {
                return ResourceManager.GetString("UpdateScriptsEditor_ClearCustom", resourceCulture);
            }
        }
        
        public static string UpdateScriptsEditor_ClearCustom_Tooltip {
            get {
                return ResourceManager.GetString("UpdateScriptsEditor_ClearCustom_Tooltip", resourceCulture);
            }
        }
        
        public static string UpdateScriptsEditor_Translate_Title {
            get {
                return ResourceManager.GetString("UpdateScriptsEditor_Translate_Title", resourceCulture);
            }
        }
        
        public static string UpdateScriptsEditor_Translate_ToPostgres {
            get {
                return ResourceManager.GetString("UpdateScriptsEditor_Translate_ToPostgres", resourceCulture);
            }
        }
        
        public static string UpdateScriptsEditor_Translate_ToPostgres_Tooltip {
            get {
                return ResourceManager.GetString("UpdateScriptsEditor_Translate_ToPostgres_Tooltip", resourceCulture);
            }
        }
        
        public static string UpdateScriptsEditor_Translate_ToMssql {
            get {
                return ResourceManager.GetString("UpdateScriptsEditor_Translate_ToMssql", resourceCulture);
            }
        }
        
        public static string UpdateScriptsEditor_Translate_ToMssql_Tooltip {
            get {
                return ResourceManager.GetString("UpdateScriptsEditor_Translate_ToMssql_Tooltip", resourceCulture);
            }
        }
        
        public static string UpdateScriptsEditor_Translate_ConfirmOverwrite {
            get {
                return ResourceManager.GetString("UpdateScriptsEditor_Translate_ConfirmOverwrite", resourceCulture);
            }
        }
        
        public static string UpdateScriptsEditor_Translate_EmptySource {
            get {
                return ResourceManager.GetString("UpdateScriptsEditor_Translate_EmptySource", resourceCulture);
            }
        }
        
        public static string UpdateScriptsEditor_Translate_EmptyResponse {
            get {
                return ResourceManager.GetString("UpdateScriptsEditor_Translate_EmptyResponse", resourceCulture);
            }
        }
        
        public static string UpdateScriptsEditor_Translate_Busy_Label {
            get {
                return ResourceManager.GetString("UpdateScriptsEditor_Translate_Busy_Label", resourceCulture);
            }
        }
        
        public static string UpdateScriptType_ButtonFormat {
            get {
                return ResourceManager.GetString("UpdateScriptType_ButtonFormat", resourceCulture);
            }
        }
        
        public static string UpdateScriptsEditor_ContextMenuOpen {
            get {
                return ResourceManager.GetString("UpdateScriptsEditor_ContextMenuOpen", resourceCulture);
            }
        }
        
        public static string DatabaseComparer_ContextMenuCheckAll {
            get {
                return ResourceManager.GetString("DatabaseComparer_ContextMenuCheckAll", resourceCulture);
            }
        }
        
        public static string DatabaseComparer_ContextMenuUncheckAll {
            get {
                return ResourceManager.GetString("DatabaseComparer_ContextMenuUncheckAll", resourceCulture);
            }
        }
        
        public static string DatabaseComparer_ContextMenuInvertChecks {
            get {
                return ResourceManager.GetString("DatabaseComparer_ContextMenuInvertChecks", resourceCulture);
            }
        }
        
        public static string DatabaseComparer_ContextMenuRemark {
            get {
                return ResourceManager.GetString("DatabaseComparer_ContextMenuRemark", resourceCulture);
            }
        }
        
        public static string ObjectScriptRemark_Title {
            get {
                return ResourceManager.GetString("ObjectScriptRemark_Title", resourceCulture);
            }
        }
        
        public static string ObjectScriptRemark_TitleForObject {
            get {
                return ResourceManager.GetString("ObjectScriptRemark_TitleForObject", resourceCulture);
            }
        }
        
        public static string ObjectScriptRemark_Watermark {
            get {
                return ResourceManager.GetString("ObjectScriptRemark_Watermark", resourceCulture);
            }
        }
        
        public static string ObjectScriptRemark_Clear {
            get {
                return ResourceManager.GetString("ObjectScriptRemark_Clear", resourceCulture);
            }
        }
        
        public static string ObjectScriptRemark_Clear_Tooltip {
            get {
                return ResourceManager.GetString("ObjectScriptRemark_Clear_Tooltip", resourceCulture);
            }
        }
        
        public static string MigrateDataEditor_Title {
            get {
                return ResourceManager.GetString("MigrateDataEditor_Title", resourceCulture);
            }
        }
        
        public static string MigrateDataEditor_TitleForItem {
            get {
                return ResourceManager.GetString("MigrateDataEditor_TitleForItem", resourceCulture);
            }
        }
        
        public static string MigrateDataEditor_SourceQueryTool {
            get {
                return ResourceManager.GetString("MigrateDataEditor_SourceQueryTool", resourceCulture);
            }
        }
        
        public static string MigrateDataEditor_DestinationQueryTool {
            get {
                return ResourceManager.GetString("MigrateDataEditor_DestinationQueryTool", resourceCulture);
            }
        }
        
        public static string QueryTool_Title {
            get {
                return ResourceManager.GetString("QueryTool_Title", resourceCulture);
            }
        }
        
        public static string QueryTool_Execute {
            get {
                return ResourceManager.GetString("QueryTool_Execute", resourceCulture);
            }
        }
        
        public static string QueryTool_RowsCount {
            get {
                return ResourceManager.GetString("QueryTool_RowsCount", resourceCulture);
            }
        }
        
        public static string QueryTool_Error {
            get {
                return ResourceManager.GetString("QueryTool_Error", resourceCulture);
            }
        }
        
        public static string QueryTool_ExportCsv {
            get {
                return ResourceManager.GetString("QueryTool_ExportCsv", resourceCulture);
            }
        }
        
        public static string QueryTool_ExportCsvDialogTitle {
            get {
                return ResourceManager.GetString("QueryTool_ExportCsvDialogTitle", resourceCulture);
            }
        }
        
        public static string QueryTool_ExportCsvDone {
            get {
                return ResourceManager.GetString("QueryTool_ExportCsvDone", resourceCulture);
            }
        }
        
        public static string QueryTool_ExportCsvTooltip {
            get {
                return ResourceManager.GetString("QueryTool_ExportCsvTooltip", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_Title {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_Title", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_TabRenameTable {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_TabRenameTable", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_TabRenameColumn {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_TabRenameColumn", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_TabChangeColumnDataType {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_TabChangeColumnDataType", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_ChangeColumnDataType {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_ChangeColumnDataType", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_TabRenameConstraint {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_TabRenameConstraint", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_TabCopyColumn {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_TabCopyColumn", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_TabIdentityToPrimaryKey {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_TabIdentityToPrimaryKey", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_TabInsertFromSelect {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_TabInsertFromSelect", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_SelectQuery {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_SelectQuery", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_GenerateInsertQueries {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_GenerateInsertQueries", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_SkipInsertIfExistsColumns {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_SkipInsertIfExistsColumns", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_SkipInsertIfExistsColumns_Watermark {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_SkipInsertIfExistsColumns_Watermark", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_IdentitySeed {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_IdentitySeed", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_IdentityIncrement {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_IdentityIncrement", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_IdentityCompatibleDataTypes {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_IdentityCompatibleDataTypes", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_IdentityAlways {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_IdentityAlways", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_TableName {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_TableName", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_NewTableName {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_NewTableName", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_ColumnName {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_ColumnName", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_NewColumnName {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_NewColumnName", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_NewDataType {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_NewDataType", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_ConstraintName {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_ConstraintName", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_NewConstraintName {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_NewConstraintName", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_SourceTableName {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_SourceTableName", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_SourceColumnName {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_SourceColumnName", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_SourceColumnIntegrityName {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_SourceColumnIntegrityName", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_DestinationTableName {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_DestinationTableName", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_DestinationColumnName {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_DestinationColumnName", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_DestinationColumnIntegrityName {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_DestinationColumnIntegrityName", resourceCulture);
            }
        }
        
        public static string ScriptViewer_Title {
            get {
                return ResourceManager.GetString("ScriptViewer_Title", resourceCulture);
            }
        }
        
        public static string ScriptViewer_SchemaNamesFormat {
            get {
                return ResourceManager.GetString("ScriptViewer_SchemaNamesFormat", resourceCulture);
            }
        }
        
        public static string ScriptViewer_SaveToClipboard {
            get {
                return ResourceManager.GetString("ScriptViewer_SaveToClipboard", resourceCulture);
            }
        }
        
        public static string ScriptViewer_SaveToFile {
            get {
                return ResourceManager.GetString("ScriptViewer_SaveToFile", resourceCulture);
            }
        }
        
        public static string ScriptViewer_SaveToSeparatelyFiles {
            get {
                return ResourceManager.GetString("ScriptViewer_SaveToSeparatelyFiles", resourceCulture);
            }
        }
        
        public static string ScriptViewer_Execute {
            get {
                return ResourceManager.GetString("ScriptViewer_Execute", resourceCulture);
            }
        }
        
        public static string ScriptViewer_GenerateBusy_Label {
            get {
                return ResourceManager.GetString("ScriptViewer_GenerateBusy_Label", resourceCulture);
            }
        }
        
        public static string ScriptViewer_ExecuteBusy_Label {
            get {
                return ResourceManager.GetString("ScriptViewer_ExecuteBusy_Label", resourceCulture);
            }
        }
        
        public static string ScriptViewer_OpenFolderQuestion {
            get {
                return ResourceManager.GetString("ScriptViewer_OpenFolderQuestion", resourceCulture);
            }
        }
        
        public static string ScriptViewer_ScriptApplied {
            get {
                return ResourceManager.GetString("ScriptViewer_ScriptApplied", resourceCulture);
            }
        }
        
        public static string ScriptViewer_ExecuteConfirmTitle {
            get {
                return ResourceManager.GetString("ScriptViewer_ExecuteConfirmTitle", resourceCulture);
            }
        }
        
        public static string ScriptViewer_ExecuteConfirmMessage {
            get {
                return ResourceManager.GetString("ScriptViewer_ExecuteConfirmMessage", resourceCulture);
            }
        }
        
        public static string ScriptViewer_FileTypeSqlScript {
            get {
                return ResourceManager.GetString("ScriptViewer_FileTypeSqlScript", resourceCulture);
            }
        }
        
        public static string ScriptViewer_FolderPickerExportTitle {
            get {
                return ResourceManager.GetString("ScriptViewer_FolderPickerExportTitle", resourceCulture);
            }
        }
        
        public static string ScriptViewer_Log_ScriptSavedClipboard {
            get {
                return ResourceManager.GetString("ScriptViewer_Log_ScriptSavedClipboard", resourceCulture);
            }
        }
        
        public static string ScriptViewer_Log_ScriptSavedFile {
            get {
                return ResourceManager.GetString("ScriptViewer_Log_ScriptSavedFile", resourceCulture);
            }
        }
        
        public static string UpdateDialog_Title {
            get {
                return ResourceManager.GetString("UpdateDialog_Title", resourceCulture);
            }
        }
        
        public static string UpdateDialog_Message {
            get {
                return ResourceManager.GetString("UpdateDialog_Message", resourceCulture);
            }
        }
        
        public static string UpdateDialog_Update {
            get {
                return ResourceManager.GetString("UpdateDialog_Update", resourceCulture);
            }
        }
        
        public static string UpdateDialog_NotNow {
            get {
                return ResourceManager.GetString("UpdateDialog_NotNow", resourceCulture);
            }
        }
        
        public static string UpdateDialog_Ignore {
            get {
                return ResourceManager.GetString("UpdateDialog_Ignore", resourceCulture);
            }
        }
        
        public static string UpdateDialog_Updated {
            get {
                return ResourceManager.GetString("UpdateDialog_Updated", resourceCulture);
            }
        }
        
        public static string UpdateDialog_Released {
            get {
                return ResourceManager.GetString("UpdateDialog_Released", resourceCulture);
            }
        }
        
        public static string UpdateDialog_DownloadNow {
            get {
                return ResourceManager.GetString("UpdateDialog_DownloadNow", resourceCulture);
            }
        }
        
        public static string UpdateDialog_Changelog {
            get {
                return ResourceManager.GetString("UpdateDialog_Changelog", resourceCulture);
            }
        }
        
        public static string UpdateDialog_Downloading {
            get {
                return ResourceManager.GetString("UpdateDialog_Downloading", resourceCulture);
            }
        }
        
        public static string UpdateDialog_DownloadFailed {
            get {
                return ResourceManager.GetString("UpdateDialog_DownloadFailed", resourceCulture);
            }
        }
        
        public static string UpdateDialog_SavePortableZipTitle {
            get {
                return ResourceManager.GetString("UpdateDialog_SavePortableZipTitle", resourceCulture);
            }
        }
        
        public static string UpdateDialog_FileTypeZip {
            get {
                return ResourceManager.GetString("UpdateDialog_FileTypeZip", resourceCulture);
            }
        }
        
        public static string UpdateDialog_CannotPickSaveLocation {
            get {
                return ResourceManager.GetString("UpdateDialog_CannotPickSaveLocation", resourceCulture);
            }
        }
        
        public static string UpdateDialog_Log_NoStorageProvider {
            get {
                return ResourceManager.GetString("UpdateDialog_Log_NoStorageProvider", resourceCulture);
            }
        }
        
        public static string UpdateChecker_Log_NoOwnerWindow {
            get {
                return ResourceManager.GetString("UpdateChecker_Log_NoOwnerWindow", resourceCulture);
            }
        }
        
        public static string UpdateChecker_Exception_NoJsonData {
            get {
                return ResourceManager.GetString("UpdateChecker_Exception_NoJsonData", resourceCulture);
            }
        }
        
        public static string About_CheckForUpdates {
            get {
                return ResourceManager.GetString("About_CheckForUpdates", resourceCulture);
            }
        }
        
        public static string About_UpToDate {
            get {
                return ResourceManager.GetString("About_UpToDate", resourceCulture);
            }
        }
        
        public static string About_CheckForUpdatesTitle {
            get {
                return ResourceManager.GetString("About_CheckForUpdatesTitle", resourceCulture);
            }
        }
        
        public static string MigrateScriptEditor_LinkRenameTable {
            get {
                return ResourceManager.GetString("MigrateScriptEditor_LinkRenameTable", resourceCulture);
            }
        }
        
        public static string MigrateScriptEditor_LinkRenameColumn {
            get {
                return ResourceManager.GetString("MigrateScriptEditor_LinkRenameColumn", resourceCulture);
            }
        }
        
        public static string MigrateScriptEditor_LinkMigrateScript {
            get {
                return ResourceManager.GetString("MigrateScriptEditor_LinkMigrateScript", resourceCulture);
            }
        }
        
        public static string SqlEditor_ContextCopy {
            get {
                return ResourceManager.GetString("SqlEditor_ContextCopy", resourceCulture);
            }
        }
        
        public static string SqlEditor_ContextSelectAll {
            get {
                return ResourceManager.GetString("SqlEditor_ContextSelectAll", resourceCulture);
            }
        }
        
        public static string Log_Warning_ProjectFileMissing {
            get {
                return ResourceManager.GetString("Log_Warning_ProjectFileMissing", resourceCulture);
            }
        }
        
        public static string Log_Warning_QueryTool_SelectQueryFailed {
            get {
                return ResourceManager.GetString("Log_Warning_QueryTool_SelectQueryFailed", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_Warning_TableNotSelected {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_Warning_TableNotSelected", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_Warning_NewTableNameNotSpecified {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_Warning_NewTableNameNotSpecified", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_Warning_TableColumnNotSelected {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_Warning_TableColumnNotSelected", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_Warning_NewColumnNameNotSpecified {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_Warning_NewColumnNameNotSpecified", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_Warning_NewDataTypeNotSpecified {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_Warning_NewDataTypeNotSpecified", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_Warning_TableConstraintNotSelected {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_Warning_TableConstraintNotSelected", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_Warning_NewConstraintNameNotSpecified {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_Warning_NewConstraintNameNotSpecified", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_Warning_SourceColumnNameNotSpecified {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_Warning_SourceColumnNameNotSpecified", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_Warning_SourceColumnIntegrityNameNotSpecified {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_Warning_SourceColumnIntegrityNameNotSpecified", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_Warning_DestinationTableNameNotSpecified {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_Warning_DestinationTableNameNotSpecified", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_Warning_DestinationColumnNameNotSpecified {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_Warning_DestinationColumnNameNotSpecified", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_Warning_DestinationColumnIntegrityNameNotSpecified {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_Warning_DestinationColumnIntegrityNameNotSpecified", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_Warning_SelectQueryNotSpecified {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_Warning_SelectQueryNotSpecified", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_Warning_InsertQueriesNotGenerated {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_Warning_InsertQueriesNotGenerated", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_Error_InsertQueriesGenerationFailed {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_Error_InsertQueriesGenerationFailed", resourceCulture);
            }
        }
        
        public static string ClipboardTextUtil_CopyFailed {
            get {
                return ResourceManager.GetString("ClipboardTextUtil_CopyFailed", resourceCulture);
            }
        }
        
        public static string ClipboardTextUtil_NoClipboard {
            get {
                return ResourceManager.GetString("ClipboardTextUtil_NoClipboard", resourceCulture);
            }
        }
        
        public static string Dialog_ExportSchema_Title {
            get {
                return ResourceManager.GetString("Dialog_ExportSchema_Title", resourceCulture);
            }
        }
        
        public static string JsonDocumentView_ContentHostEmpty {
            get {
                return ResourceManager.GetString("JsonDocumentView_ContentHostEmpty", resourceCulture);
            }
        }
        
        public static string Log_Error_QueryTool_Execute {
            get {
                return ResourceManager.GetString("Log_Error_QueryTool_Execute", resourceCulture);
            }
        }
        
        public static string Log_Error_QueryTool_ExportCsvFailed {
            get {
                return ResourceManager.GetString("Log_Error_QueryTool_ExportCsvFailed", resourceCulture);
            }
        }
        
        public static string MetadataOption_Date_Name {
            get {
                return ResourceManager.GetString("MetadataOption_Date_Name", resourceCulture);
            }
        }
        
        public static string MetadataOption_DestroyAndRecreateFK_Name {
            get {
                return ResourceManager.GetString("MetadataOption_DestroyAndRecreateFK_Name", resourceCulture);
            }
        }
        
        public static string MetadataOption_DestroyAndRecreatePKAndUniqueConstraints_Name {
            get {
                return ResourceManager.GetString("MetadataOption_DestroyAndRecreatePKAndUniqueConstraints_Name", resourceCulture);
            }
        }
        
        public static string MetadataOption_DestroyAndRecreateTriggers_Name {
            get {
                return ResourceManager.GetString("MetadataOption_DestroyAndRecreateTriggers_Name", resourceCulture);
            }
        }
        
        public static string MetadataOption_DestroyAndRecreateViews_Name {
            get {
                return ResourceManager.GetString("MetadataOption_DestroyAndRecreateViews_Name", resourceCulture);
            }
        }
        
        public static string MetadataOption_FiscalNumber_Name {
            get {
                return ResourceManager.GetString("MetadataOption_FiscalNumber_Name", resourceCulture);
            }
        }
        
        public static string MetadataOption_Float_Name {
            get {
                return ResourceManager.GetString("MetadataOption_Float_Name", resourceCulture);
            }
        }
        
        public static string MetadataOption_IdentifyPeopleByKeyWords_Name {
            get {
                return ResourceManager.GetString("MetadataOption_IdentifyPeopleByKeyWords_Name", resourceCulture);
            }
        }
        
        public static string MetadataOption_Integer_Name {
            get {
                return ResourceManager.GetString("MetadataOption_Integer_Name", resourceCulture);
            }
        }
        
        public static string MetadataOption_Money_Name {
            get {
                return ResourceManager.GetString("MetadataOption_Money_Name", resourceCulture);
            }
        }
        
        public static string MetadataOption_NationalNumber_Name {
            get {
                return ResourceManager.GetString("MetadataOption_NationalNumber_Name", resourceCulture);
            }
        }
        
        public static string MetadataOption_Passport_Name {
            get {
                return ResourceManager.GetString("MetadataOption_Passport_Name", resourceCulture);
            }
        }
        
        public static string MetadataOption_People_Name {
            get {
                return ResourceManager.GetString("MetadataOption_People_Name", resourceCulture);
            }
        }
        
        public static string MetadataOption_Percentage_Name {
            get {
                return ResourceManager.GetString("MetadataOption_Percentage_Name", resourceCulture);
            }
        }
        
        public static string MetadataOption_SaveHistoryOfChangesOnPeople_Name {
            get {
                return ResourceManager.GetString("MetadataOption_SaveHistoryOfChangesOnPeople_Name", resourceCulture);
            }
        }
        
        public static string MetadataOption_SqlFormatting_Name {
            get {
                return ResourceManager.GetString("MetadataOption_SqlFormatting_Name", resourceCulture);
            }
        }
        
        public static string MetadataOptionsCategory_CollectData {
            get {
                return ResourceManager.GetString("MetadataOptionsCategory_CollectData", resourceCulture);
            }
        }
        
        public static string MetadataOptionsCategory_Compare {
            get {
                return ResourceManager.GetString("MetadataOptionsCategory_Compare", resourceCulture);
            }
        }
        
        public static string MetadataOptionsCategory_Documentation {
            get {
                return ResourceManager.GetString("MetadataOptionsCategory_Documentation", resourceCulture);
            }
        }
        
        public static string MetadataOptionsCategory_Filter {
            get {
                return ResourceManager.GetString("MetadataOptionsCategory_Filter", resourceCulture);
            }
        }
        
        public static string MetadataOptionsCategory_Formatting {
            get {
                return ResourceManager.GetString("MetadataOptionsCategory_Formatting", resourceCulture);
            }
        }
        
        public static string MetadataOptionsCategory_General {
            get {
                return ResourceManager.GetString("MetadataOptionsCategory_General", resourceCulture);
            }
        }
        
        public static string MetadataOptionsCategory_Generation {
            get {
                return ResourceManager.GetString("MetadataOptionsCategory_Generation", resourceCulture);
            }
        }
        
        public static string MetadataOptionsCategory_ObfuscateData {
            get {
                return ResourceManager.GetString("MetadataOptionsCategory_ObfuscateData", resourceCulture);
            }
        }
        
        public static string MetadataOptionsCategory_Report {
            get {
                return ResourceManager.GetString("MetadataOptionsCategory_Report", resourceCulture);
            }
        }
        
        public static string MetadataOptionsCategory_Restore {
            get {
                return ResourceManager.GetString("MetadataOptionsCategory_Restore", resourceCulture);
            }
        }
        
        public static string MetadataOptionsCategory_SchemaEvolution {
            get {
                return ResourceManager.GetString("MetadataOptionsCategory_SchemaEvolution", resourceCulture);
            }
        }
        
        public static string MetadataOptionsCategory_TestData {
            get {
                return ResourceManager.GetString("MetadataOptionsCategory_TestData", resourceCulture);
            }
        }
        
        public static string MetadataOptionsCategory_Validate {
            get {
                return ResourceManager.GetString("MetadataOptionsCategory_Validate", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_Debug_SourceTablesEmptyFallback {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_Debug_SourceTablesEmptyFallback", resourceCulture);
            }
        }
        
        public static string ScriptBuildHelper_TextEditor_Language {
            get {
                return ResourceManager.GetString("ScriptBuildHelper_TextEditor_Language", resourceCulture);
            }
        }
        
        public static string ScriptViewer_ErrorExecutingScript {
            get {
                return ResourceManager.GetString("ScriptViewer_ErrorExecutingScript", resourceCulture);
            }
        }
        
        public static string ScriptViewer_ErrorLoadScriptViewer {
            get {
                return ResourceManager.GetString("ScriptViewer_ErrorLoadScriptViewer", resourceCulture);
            }
        }
        
        public static string ScriptViewer_ErrorSaveScriptClipboard {
            get {
                return ResourceManager.GetString("ScriptViewer_ErrorSaveScriptClipboard", resourceCulture);
            }
        }
        
        public static string ScriptViewer_ErrorSaveScriptFile {
            get {
                return ResourceManager.GetString("ScriptViewer_ErrorSaveScriptFile", resourceCulture);
            }
        }
        
        public static string ScriptViewer_ErrorScriptSeparateFile {
            get {
                return ResourceManager.GetString("ScriptViewer_ErrorScriptSeparateFile", resourceCulture);
            }
        }
        
        public static string SqlFileExtension {
            get {
                return ResourceManager.GetString("SqlFileExtension", resourceCulture);
            }
        }
        
        public static string Telemetry_Export_Copy {
            get {
                return ResourceManager.GetString("Telemetry_Export_Copy", resourceCulture);
            }
        }
        
        public static string Telemetry_Export_Save {
            get {
                return ResourceManager.GetString("Telemetry_Export_Save", resourceCulture);
            }
        }
        
        public static string Telemetry_Export_Unknown {
            get {
                return ResourceManager.GetString("Telemetry_Export_Unknown", resourceCulture);
            }
        }
        
        public static string Telemetry_Platform_Linux {
            get {
                return ResourceManager.GetString("Telemetry_Platform_Linux", resourceCulture);
            }
        }
        
        public static string Telemetry_Platform_Unknown {
            get {
                return ResourceManager.GetString("Telemetry_Platform_Unknown", resourceCulture);
            }
        }
        
        public static string Telemetry_Platform_Windows {
            get {
                return ResourceManager.GetString("Telemetry_Platform_Windows", resourceCulture);
            }
        }
        
        public static string Telemetry_Platform_macOS {
            get {
                return ResourceManager.GetString("Telemetry_Platform_macOS", resourceCulture);
            }
        }
        
        public static string Telemetry_UnknownVersion {
            get {
                return ResourceManager.GetString("Telemetry_UnknownVersion", resourceCulture);
            }
        }
        
        public static string UpdateChecker_Log_CheckFailed {
            get {
                return ResourceManager.GetString("UpdateChecker_Log_CheckFailed", resourceCulture);
            }
        }
        
        public static string UpdateChecker_Log_DialogServiceOpenFailed {
            get {
                return ResourceManager.GetString("UpdateChecker_Log_DialogServiceOpenFailed", resourceCulture);
            }
        }
        
        public static string UpdateChecker_Url_OfficialWebsite {
            get {
                return ResourceManager.GetString("UpdateChecker_Url_OfficialWebsite", resourceCulture);
            }
        }
        
        public static string UpdateDialog_Log_DownloadFailed {
            get {
                return ResourceManager.GetString("UpdateDialog_Log_DownloadFailed", resourceCulture);
            }
        }
        
        public static string UpdateDialog_Log_OpenChangelogFailed {
            get {
                return ResourceManager.GetString("UpdateDialog_Log_OpenChangelogFailed", resourceCulture);
            }
        }
        
        public static string Updates_Json_NameWithExtension {
            get {
                return ResourceManager.GetString("Updates_Json_NameWithExtension", resourceCulture);
            }
        }
        
        public static string Updates_Json_ServerUrl {
            get {
                return ResourceManager.GetString("Updates_Json_ServerUrl", resourceCulture);
            }
        }
        
        public static string MessageDialog_Ok {
            get {
                return ResourceManager.GetString("MessageDialog_Ok", resourceCulture);
            }
        }
        
        public static string MessageDialog_Yes {
            get {
                return ResourceManager.GetString("MessageDialog_Yes", resourceCulture);
            }
        }
        
        public static string MessageDialog_No {
            get {
                return ResourceManager.GetString("MessageDialog_No", resourceCulture);
            }
        }
        
        public static string DatabaseConnectionsWindow_BrowseFilePickerTitle {
            get {
                return ResourceManager.GetString("DatabaseConnectionsWindow_BrowseFilePickerTitle", resourceCulture);
            }
        }
        
        public static string DatabaseConnectionsWindow_BrowseFileFilterJsonFiles {
            get {
                return ResourceManager.GetString("DatabaseConnectionsWindow_BrowseFileFilterJsonFiles", resourceCulture);
            }
        }
        
        public static string FilePicker_SQLiteOpenTitle {
            get {
                return ResourceManager.GetString("FilePicker_SQLiteOpenTitle", resourceCulture);
            }
        }
        
        public static string FilePicker_SQLiteFileType {
            get {
                return ResourceManager.GetString("FilePicker_SQLiteFileType", resourceCulture);
            }
        }
        
        public static string FilePicker_ExportSchemaTitle {
            get {
                return ResourceManager.GetString("FilePicker_ExportSchemaTitle", resourceCulture);
            }
        }
        
        public static string MetadataOption_DestroyAndRecreate_Name {
            get {
                return ResourceManager.GetString("MetadataOption_DestroyAndRecreate_Name", resourceCulture);
            }
        }
        
        public static string MetadataOption_Text_Name {
            get {
                return ResourceManager.GetString("MetadataOption_Text_Name", resourceCulture);
            }
        }
        
        public static string GetString(string name) {
            return ResourceManager.GetString(name, resourceCulture) ?? name;
        }
    }
}
