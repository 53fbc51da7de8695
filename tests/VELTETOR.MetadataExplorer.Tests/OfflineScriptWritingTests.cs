/*
 * Builds table, column, constraint, trigger, function and procedure metadata in memory and checks
 * the text the MSSQL and Oracle explorers write from it for create, drop, alter, rename and
 * identity-rebuild scripts. BuildTable gives the first two theories the same two-column table,
 * with a primary key, a foreign key to app.customers and one index. The tests assert on substrings
 * and patterns rather than whole scripts. Where an expected fragment spans lines, line endings are
 * normalized to "\n" first, so the checks hold on any platform.
 */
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
        /// Each child object gets the explorer through its constructor, and the table itself gets
        /// it at the end through SetExplorer.
        /// </summary>
        private static TableMetadata BuildTable(IMetadataExplorer explorer)
        {
            var table = new TableMetadata { SchemaName = "app", TableName = "orders" };
            table.Columns =
            [
                new ColumnMetadata(explorer, "app", "orders", "id", "int", false, null, null, 1, true, false),
                new ColumnMetadata(explorer, "app", "orders", "customer_id", "int", true, null, null, 2, false, true),
            ];
            // The order is relied on: the tests take index 1 as the foreign key, and the keyless
            // test keeps only that element.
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

        [Theory]
        [InlineData(DatabaseType.MSSQL, "[app].[orders]", "REFERENCES [app].[customers]")]
        [InlineData(DatabaseType.Oracle, "\"app\".\"orders\"", "REFERENCES \"app\".\"customers\"")]
        public void CreateAndDropScripts_AreWrittenFromMetadata(DatabaseType databaseType, string tableName, string reference)
        {
            // The factory picks the writer from DatabaseType. The expected strings follow each
            // dialect's quoting: brackets for MSSQL, double quotes for Oracle.
            var explorer = MetadataExplorerFactory.GetMetadataExplorer(new DatabaseConnection { DatabaseType = databaseType, ServerName = "localhost", DatabaseName = "db", Login = "u", Password = "p" }, new MetadataOptions());
            var table = BuildTable(explorer);

            string create = explorer.GenerateCreateScript(table);
            // The REFERENCES clause is checked in the constraint's own script, not in the table's.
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
            // Both options are on here: column definitions written as separate scripts, and no
            // existence check around the statements.
            var explorer = MetadataExplorerFactory.GetMetadataExplorer(new DatabaseConnection { DatabaseType = databaseType, ServerName = "localhost", DatabaseName = "db", Login = "u", Password = "p" }, new MetadataOptions { CreateScriptWithColumnDefinitionScriptsSeparately = true, SkipObjectExistenceCheck = true });
            var table = BuildTable(explorer);
            // Only the foreign key is kept, so the table has no primary key.
            table.Constraints = [table.Constraints[1]];

            // The pattern "[^)]*" allows no closing parenthesis between CREATE TABLE and
            // customer_id. An empty "()" column list with the columns added afterwards therefore
            // fails the match.
            string create = explorer.GenerateCreateScript(table);

            // Without a key the columns go into CREATE TABLE itself, not after an empty column list.
            Assert.Matches("CREATE TABLE [^)]*customer_id", create);
        }

        /// <summary>
        /// A null options argument becomes a default MetadataOptions.
        /// </summary>
        private static IMetadataExplorer Mssql(MetadataOptions options = null) =>
            MetadataExplorerFactory.GetMetadataExplorer(new DatabaseConnection { DatabaseType = DatabaseType.MSSQL, ServerName = "localhost", DatabaseName = "db", Login = "u", Password = "p" }, options ?? new MetadataOptions());

        [Fact]
        public void Mssql_TriggerFunctionAndProcedure_StoredCreateTextRunsOnceThroughExecAfterTheExistenceCheck()
        {
            var explorer = Mssql();
            // The last argument holds the trigger's full CREATE text as the server would store it.
            var trigger = new TriggerMetadata(explorer, "app", "orders", "orders_tr", false, false, true, "AFTER", true, "CREATE TRIGGER [app].[orders_tr] ON [app].[orders] AFTER INSERT AS PRINT 'x'");
            var function = new FunctionMetadata(explorer, "app", "one", "CREATE FUNCTION [app].[one]() RETURNS int AS BEGIN RETURN 1 END", "", "FN");
            var procedure = new StoredProcedureMetadata(explorer, "app", "touch", "CREATE PROCEDURE [app].[touch] AS PRINT 'y'", "");

            // Inside N'...' each single quote is doubled, so PRINT 'x' appears as PRINT ''x''.
            string triggerScript = explorer.GenerateCreateScript(trigger);

            // The stored text is the whole CREATE statement; CREATE must start its batch, so after
            // the IF it runs through EXEC.
            Assert.Contains("IS NULL\nEXEC(N'CREATE TRIGGER [app].[orders_tr] ON [app].[orders] AFTER INSERT AS PRINT ''x''')", triggerScript.ReplaceLineEndings("\n"));
            // A single match shows the writer adds no CREATE header of its own besides the stored
            // text.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(triggerScript, "CREATE TRIGGER"));
            Assert.Contains("IS NULL\nEXEC(N'CREATE FUNCTION", explorer.GenerateCreateScript(function).ReplaceLineEndings("\n"));
            Assert.Contains("IS NULL\nEXEC(N'CREATE PROCEDURE [app].[touch] AS PRINT ''y''')", explorer.GenerateCreateScript(procedure).ReplaceLineEndings("\n"));
            // When the existence check is skipped there is no IF guard, so the script begins with
            // the stored text itself.
            Assert.StartsWith("CREATE TRIGGER", Mssql(new MetadataOptions { SkipObjectExistenceCheck = true }).GenerateCreateScript(trigger));
        }

        [Fact]
        public void Mssql_AlterColumnAndCheckConstraint_WriteValidTsql()
        {
            var explorer = Mssql();
            // The column carries a default "((0))" and "IDENTITY(1,1)", and the alter script must
            // leave out both.
            var column = new ColumnMetadata(explorer, "app", "orders", "total", "int", false, "((0))", null, 2, false, false, "IDENTITY(1,1)");
            // The condition arrives already bracketed and parenthesized. The expected script only
            // wraps it in one more pair: "CHECK (([key]>(0)))".
            var check = new ConstraintMetadata(explorer, "app", "orders", "orders_key_ck", "key", "CHECK", "([key]>(0))", null, null, null);

            string alter = explorer.GenerateAlterScript(column);

            // ALTER COLUMN takes neither IDENTITY nor DEFAULT.
            Assert.Contains("ALTER COLUMN [total] int NOT NULL", alter);
            Assert.DoesNotContain("IDENTITY", alter);
            Assert.DoesNotContain("DEFAULT", alter);
            // A word the server already bracketed is not bracketed again.
            Assert.Contains("CHECK (([key]>(0)))", explorer.GenerateCreateScript(check));
            // A constraint outside the default schema is renamed by its schema-qualified name.
            Assert.Contains("EXEC sp_rename 'app.orders_key_ck', 'orders_ck', 'OBJECT'", explorer.GenerateRenameScript(check, "orders_ck"));
        }

        [Fact]
        public void Mssql_IdentityRebuild_KeepsNamesHoldingGo_AndRenamesCheckAndUniqueConstraintsFirst()
        {
            // Two MSSQL explorers are linked to each other through SetInfo, one with false and one
            // with true.
            var source = Mssql();
            var destination = Mssql();
            source.SetInfo(false, destination);
            destination.SetInfo(true, source);
            // The name contains "GO", the word T-SQL tools use to split batches. The asserts check
            // that the name survives whole in the new table's name.
            var table = new TableMetadata { SchemaName = "app", TableName = "CATEGORY_GOODS" };
            var id = new ColumnMetadata(source, "app", "CATEGORY_GOODS", "id", "int", false, null, null, 1, true, false, "IDENTITY(1,1)");
            table.Columns = [id, new ColumnMetadata(source, "app", "CATEGORY_GOODS", "code", "int", false, null, null, 2, false, false)];
            table.Constraints =
            [
                new ConstraintMetadata(source, "app", "CATEGORY_GOODS", "CATEGORY_GOODS_pk", "id", "PRIMARY KEY", null, null, null, null),
                new ConstraintMetadata(source, "app", "CATEGORY_GOODS", "CATEGORY_GOODS_ck", "code", "CHECK", "([code]>(0))", null, null, null),
                new ConstraintMetadata(source, "app", "CATEGORY_GOODS", "CATEGORY_GOODS_uq", "code", "UNIQUE", null, null, null, null),
            ];
            table.Indexes = [];
            table.Triggers = [];
            table.SetExplorer(source);
            // The destination gets the table in its cache before the rebuild script is requested
            // from it.
            destination.ReloadCache([table]);

            string script = destination.GenerateIdentityToPrimaryKeyColumnScript(id, 100, 1, false);

            Assert.Contains("CREATE TABLE [app].[CATEGORY_GOODS_NEW_BASEDIFF]", script);
            Assert.Contains("[code] int NOT NULL", script);
            // The two renames take different name forms: the CHECK constraint is given as
            // 'app.name' with 'OBJECT', and the UNIQUE constraint as 'app.table.name'.
            Assert.Contains("EXEC sp_rename 'app.CATEGORY_GOODS_ck', 'CATEGORY_GOODS_ck_OLD_BASEDIFF', 'OBJECT'", script);
            Assert.Contains("EXEC sp_rename 'app.CATEGORY_GOODS.CATEGORY_GOODS_uq', 'CATEGORY_GOODS_uq_OLD_BASEDIFF'", script);
        }
    }
}
