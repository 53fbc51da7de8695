/*
 * Declares nine protected string constants on the abstract explorer, one for each kind of database
 * object, so derived explorers can use the same names; each value is the constant's name without
 * the leading underscore and the _KEY suffix.
 */
namespace VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base
{
    public abstract partial class BaseMetadataExplorer
    {
        #region Cache keys

        /// <summary>
        /// All nine values differ, so no two object kinds share a key.
        /// </summary>
        protected const string _SCHEMAS_KEY = "SCHEMAS";
        protected const string _TABLES_KEY = "TABLES";
        protected const string _COLUMNS_KEY = "COLUMNS";
        protected const string _INDEXES_KEY = "INDEXES";
        protected const string _CONSTRAINTS_KEY = "CONSTRAINTS";
        protected const string _TRIGGERS_KEY = "TRIGGERS";
        protected const string _FUNCTIONS_KEY = "FUNCTIONS";
        protected const string _STORED_PROCEDURES_KEY = "STORED_PROCEDURES";
        protected const string _VIEWS_KEY = "VIEWS";

        #endregion
    }
}
