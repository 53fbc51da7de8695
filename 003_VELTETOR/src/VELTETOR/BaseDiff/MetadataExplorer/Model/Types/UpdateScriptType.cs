using System.ComponentModel;

namespace VELTETOR.BaseDiff.MetadataExplorer.Model.Types
{
    /// <summary>
    /// Database object type.
    /// </summary>
    public enum UpdateScriptType
    {
        #region Remove 
        /// <summary>
        /// The drop trigger.
        /// </summary>
        [Description("Dropping trigger")]
        DropTrigger = 1,

        /// <summary>
        /// The drop stored procedure.
        /// </summary>
        [Description("Dropping stored procedure")]
        DropStoredProcedure = 2,

        /// <summary>
        /// The drop function.
        /// </summary>
        [Description("Dropping function")]
        DropFunction = 3,

        /// <summary>
        /// The drop view.
        /// </summary>
        [Description("Dropping view")]
        DropView = 4,

        /// <summary>
        /// The drop constraint.
        /// </summary>
        [Description("Dropping constraints from")]
        DropConstraint = 5,

        /// <summary>
        /// The drop index.
        /// </summary>
        [Description("Dropping indexes from")]
        DropIndex = 6,
        #endregion

        #region Create, update
        /// <summary>
        /// The create table.
        /// </summary>
        [Description("Creating table")]
        CreateTable = 7,

        /// <summary>
        /// The add column.
        /// </summary>
        [Description("Creating columns for")]
        CreateColumn = 8,

        /// <summary>
        /// The alter column.
        /// </summary>
        [Description("Altering columns in")]
        AlterColumn = 9,

        /// <summary>
        /// The migrate data.
        /// </summary>
        [Description("Adding migration data script for")]
        MigrateData = 10,
        #endregion

        #region Remove 2
        /// <summary>
        /// The drop column.
        /// </summary>
        [Description("Dropping columns from")]
        DropColumn = 11,
        #endregion

        #region Create, update 2
        /// <summary>
        /// The add constraint.
        /// </summary>
        [Description("Creating constraints for")]
        CreateConstraint = 12,

        /// <summary>
        /// The add index.
        /// </summary>
        [Description("Creating indexes for")]
        CreateIndex = 13,
        #endregion

        #region Remove 3
        /// <summary>
        /// The drop table.
        /// </summary>
        [Description("Dropping table")]
        DropTable = 14,
        #endregion

        #region Create, update 3
        /// <summary>
        /// The create function.
        /// </summary>
        [Description("Creating function")]
        CreateFunction = 15,

        /// <summary>
        /// The create stored procedure.
        /// </summary>
        [Description("Creating stored procedure")]
        CreateStoredProcedure = 16,

        /// <summary>
        /// The create view.
        /// </summary>
        [Description("Creating view")]
        CreateView = 17,

        /// <summary>
        /// The create trigger.
        /// </summary>
        [Description("Creating trigger")]
        CreateTrigger = 18,

        /// <summary>
        /// The alter trigger.
        /// </summary>
        [Description("Altering trigger")]
        AlterTrigger = 19,
        #endregion
    }
}
