using VELTETOR.BaseDiff.MetadataExplorer;
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;

namespace VELTETOR.MetadataExplorer.Tests
{
    /// <summary>
    /// The MSSQL and Oracle explorers write their scripts from metadata objects built here; their
    /// reading needs a server that does not run on this machine.
    /// </summary>
    public class OfflineScriptWritingTests
    {
        /// <summary>
        /// The foreign key points to app.customers, which is never built. That is enough because
        /// these scripts are only written, never run.
        /// </summary>
        private static TableMetadata BuildTable(IMetadataExplorer explorer)
        {
            var table = new TableMetadata { SchemaName = "app", TableName = "orders" };
            table.Columns =
            [
                new ColumnMetadata(explorer, "app", "orders", "id", "int", false, null, null, 1, true, false),
                new ColumnMetadata(explorer, "app", "orders", "customer_id", "int", true, null, null, 2, false, true),
            ];
            // Constraints[1], the foreign key, is scripted on its own below and is the only
            // constraint kept in the second test.
            table.Constraints =
            [
                new ConstraintMetadata(explorer, "app", "orders", "orders_pk", "id", "PRIMARY KEY", null, null, null, null),
                new ConstraintMetadata(explorer, "app", "orders", "orders_customer_fk", "customer_id", "FOREIGN KEY", null, "app", "customers", "id"),
            ];
            table.Indexes = [new IndexMetadata(explorer, "app", "orders", "orders_customer_ix", "customer_id", false, false)];
            table.Triggers = [];
            table.SetExplorer(explorer);
            return table;
        }

        /// <summary>
        /// The expected strings pin the quoting: brackets for MSSQL, double quotes for Oracle.
        /// </summary>
        [Theory]
        [InlineData(DatabaseType.MSSQL, "[app].[orders]", "REFERENCES [app].[customers]")]
        [InlineData(DatabaseType.Oracle, "\"app\".\"orders\"", "REFERENCES \"app\".\"customers\"")]
        public void CreateAndDropScripts_AreWrittenFromMetadata(DatabaseType databaseType, string tableName, string reference)
        {
            var explorer = MetadataExplorerFactory.GetMetadataExplorer(new DatabaseConnection { DatabaseType = databaseType, ServerName = "localhost", DatabaseName = "db", Login = "u", Password = "p" }, new MetadataOptions());
            var table = BuildTable(explorer);

            string create = explorer.GenerateCreateScript(table);
            // The reference is checked in the constraint's own script, not in the CREATE TABLE
            // script.
            string foreignKey = explorer.GenerateCreateScript(table.Constraints[1]);
            string drop = explorer.GenerateDropScript(table);

            Assert.Contains("CREATE TABLE", create);
            Assert.Contains(tableName, create);
            Assert.Contains("PRIMARY KEY", create);
            Assert.Contains(reference, foreignKey);
            Assert.Contains("DROP TABLE", drop);
            Assert.Contains(tableName, drop);
        }

        [Theory]
        [InlineData(DatabaseType.MSSQL)]
        [InlineData(DatabaseType.Oracle)]
        public void CreateScript_ColumnsSeparately_TableWithoutPrimaryKey_KeepsItsColumns(DatabaseType databaseType)
        {
            var explorer = MetadataExplorerFactory.GetMetadataExplorer(new DatabaseConnection { DatabaseType = databaseType, ServerName = "localhost", DatabaseName = "db", Login = "u", Password = "p" }, new MetadataOptions { CreateScriptWithColumnDefinitionScriptsSeparately = true, SkipObjectExistenceCheck = true });
            var table = BuildTable(explorer);
            // Only the foreign key remains, so the table has no primary key.
            table.Constraints = [table.Constraints[1]];

            // The Assert.Matches pattern [^)]* allows no closing parenthesis before customer_id,
            // so an empty "()" column list written first fails the match.
            string create = explorer.GenerateCreateScript(table);

            // Without a key the columns go into CREATE TABLE itself, not after an empty column list.
            Assert.Matches("CREATE TABLE [^)]*customer_id", create);
        }
    }
}
