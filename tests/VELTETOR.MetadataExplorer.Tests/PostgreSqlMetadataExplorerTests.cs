/*
 * Runs the PostgreSQL explorer against real databases that each test opens through PgTestDatabase
 * inside a using. Reading tests compare the structure the explorer returns with the known sample
 * schema. Round-trip tests write create scripts from that structure, run them on a fresh database
 * between the begin and end parts of the update script, and read the copy back to compare. The
 * last test runs a data-type change on a key column whose table holds rows.
 */
using VELTETOR.BaseDiff.MetadataExplorer;
using VELTETOR.BaseDiff.MetadataExplorer.Extensions;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.Tests.Shared;

namespace VELTETOR.MetadataExplorer.Tests
{
    /// <summary>
    /// The PostgreSQL explorer on a database made from <see cref="PgTestDatabase.SampleSchema"/>.
    /// </summary>
    public class PostgreSqlMetadataExplorerTests
    {
        [Fact]
        public void GetDatabaseNames_ListsTheDatabase()
        {
            using var database = new PgTestDatabase();
            var explorer = MetadataExplorerFactory.GetMetadataExplorer(database.Connection, new MetadataOptions());

            // The new database must be among the names the explorer lists over its own connection.
            Assert.Contains(database.Name, explorer.GetDatabaseNames());
        }

        [Fact]
        public void GetDatabaseStructure_ReturnsBothSchemasWithEveryObject()
        {
            using var database = new PgTestDatabase(PgTestDatabase.SampleSchema);
            var explorer = MetadataExplorerFactory.GetMetadataExplorer(database.Connection, new MetadataOptions());

            // ToDictionary throws on a repeated key, so each schema name must come back once.
            var schemas = explorer.GetDatabaseStructure().ToDictionary(schema => schema.SchemaName);

            // Order() sorts the keys, so the result does not depend on the order in which the
            // explorer returns schemas.
            Assert.Equal(["public", "sales", "stock"], schemas.Keys.Order());
            var customer = Assert.Single(schemas["sales"].Tables);
            // The assert checks a sequence, so the columns must come back in their order in the
            // table.
            Assert.Equal(["id", "name", "email", "credit"], customer.Columns.Select(column => column.ColumnName));
            var credit = customer.Columns.Single(column => column.ColumnName == "credit");
            Assert.Equal("numeric(10,2)", credit.DataType);
            Assert.False(credit.IsNullable);
            Assert.Equal("0", credit.ColumnDefault);
            Assert.True(customer.Columns.Single(column => column.ColumnName == "id").IsPrimaryKey);
            Assert.Equal("CHECK", customer.Constraints.Single(c => c.ConstraintName == "customer_credit_ck").ConstraintType);
            Assert.Contains("credit >= ", customer.Constraints.Single(c => c.ConstraintName == "customer_credit_ck").CheckCondition);
            Assert.Equal("email", customer.Constraints.Single(c => c.ConstraintName == "customer_email_uq").ColumnNames);

            var item = Assert.Single(schemas["stock"].Tables);
            var foreignKey = item.Constraints.Single(c => c.ConstraintName == "item_customer_fk");
            // The tuple compares all five foreign key fields in one assert and reports them
            // together on failure.
            Assert.Equal(("FOREIGN KEY", "customer_id", "sales", "customer", "id"), (foreignKey.ConstraintType, foreignKey.ColumnNames, foreignKey.RefTableSchema, foreignKey.RefTable, foreignKey.RefColumn));
            Assert.True(item.Columns.Single(column => column.ColumnName == "customer_id").IsForeignKey);
            Assert.False(item.Indexes.Single(index => index.IndexName == "item_title_ix").IsUnique);
            var trigger = Assert.Single(item.Triggers);
            Assert.Equal(("item_touch_tr", "BEFORE", true, true, false), (trigger.TriggerName, trigger.Timing, trigger.IsInsert, trigger.IsUpdate, trigger.IsDelete));
            Assert.Equal("item_touch", trigger.FunctionName);

            // Functions and procedures carry their own name in TableName.
            Assert.Contains(schemas["sales"].Functions, function => function.TableName == "customer_count");
            Assert.Contains(schemas["stock"].Functions, function => function.TableName == "item_touch");
            var procedure = Assert.Single(schemas["sales"].StoredProcedures);
            Assert.Equal("reset_credit", procedure.TableName);
            // ArgumentTypes holds the parameter name together with its type.
            Assert.Contains("p_id integer", procedure.ArgumentTypes);
            var view = Assert.Single(schemas["sales"].Views);
            Assert.Contains("JOIN stock.item", view.Definition);
        }

        [Fact]
        public void GenerateCreateScripts_RecreateTheObjectsOnAnEmptyDatabase()
        {
            using var original = new PgTestDatabase(PgTestDatabase.SampleSchema);
            var explorer = MetadataExplorerFactory.GetMetadataExplorer(original.Connection, new MetadataOptions());
            var schemas = explorer.GetDatabaseStructure().ToList();
            // OrderBy on a bool sorts false before true and is stable. sales.customer therefore
            // comes first, ahead of stock.item, which references it.
            var objects = schemas.SelectMany(schema => schema.GetMetadataObjects()).ToList();

            // The scripts are PL/pgSQL, run in the explorer's update script block: functions first
            // (bodies are checked only when called), then tables in dependency order, then the
            // procedure and the view. The library writes no schema DDL, so the test creates them.
            var script = string.Join(Environment.NewLine,
                new[] { explorer.GetBeginPartOfUpdateScript(), "SET check_function_bodies = false;" }
                .Concat(objects.OfType<FunctionMetadata>().Select(explorer.GenerateCreateScript))
                .Concat(objects.OfType<TableMetadata>().OrderBy(table => table.TableName != "customer").Select(explorer.GenerateCreateScript))
                .Concat(objects.OfType<StoredProcedureMetadata>().Select(explorer.GenerateCreateScript))
                .Concat(objects.OfType<ViewMetadata>().Select(explorer.GenerateCreateScript))
                .Append(explorer.GetEndPartOfUpdateScript()));

            // A new database already has the public schema, so only sales and stock are created
            // here.
            using var copy = new PgTestDatabase("CREATE SCHEMA sales; CREATE SCHEMA stock;");
            copy.Execute(script);
            var copyExplorer = MetadataExplorerFactory.GetMetadataExplorer(copy.Connection, new MetadataOptions());
            var copyObjects = copyExplorer.GetDatabaseStructure().SelectMany(schema => schema.GetMetadataObjects()).ToList();

            // The count covers every object, including kinds the loop below skips, so an extra or
            // a missing object fails here.
            Assert.Equal(objects.Count, copyObjects.Count);
            foreach (var metadataObject in objects.Where(o => o is TableMetadata or FunctionMetadata or StoredProcedureMetadata or ViewMetadata))
            {
                // Matching relies on the model's Equals, which decides which fields have to agree.
                Assert.Contains(copyObjects, copyObject => metadataObject.Equals(copyObject));
            }
        }

        [Fact]
        public void CreateScript_ColumnsSeparately_UuidKeyCollatedColumnAndPercentComment_RunOnAnEmptyDatabase()
        {
            using var original = new PgTestDatabase("""
                CREATE TABLE public.tag (id uuid NOT NULL, code text COLLATE "C" NOT NULL, CONSTRAINT tag_pk PRIMARY KEY (id));
                """);
            // Column definitions are written as separate scripts, the path the uuid key and the
            // collation have to pass through.
            var explorer = MetadataExplorerFactory.GetMetadataExplorer(original.Connection, new MetadataOptions { CreateScriptWithColumnDefinitionScriptsSeparately = true });
            var table = explorer.GetDatabaseStructure().Single().Tables.Single();

            // A uuid key gets no identity; the collation name keeps its case; RAISE takes a percent
            // sign in the comment as text.
            using var copy = new PgTestDatabase();
            // The comment, the table and the begin and end parts run as one script, so the
            // comment's percent sign goes through the same block as the rest.
            copy.Execute(string.Join(Environment.NewLine,
                explorer.GetBeginPartOfUpdateScript(), explorer.GetCommentScript("Import rows LIKE 'a%'"), explorer.GenerateCreateScript(table), explorer.GetEndPartOfUpdateScript()));

            var copyTable = MetadataExplorerFactory.GetMetadataExplorer(copy.Connection, new MetadataOptions()).GetDatabaseStructure().Single().Tables.Single();
            Assert.Equal("uuid", copyTable.Columns.Single(column => column.ColumnName == "id").DataType);
            Assert.Equal("C", copyTable.Columns.Single(column => column.ColumnName == "code").Collation);
        }

        [Fact]
        public void ColumnChangeDataTypeScript_PrimaryKeyOfATableWithRows_KeepsTheValues()
        {
            // The three rows must survive the type change with their values.
            using var database = new PgTestDatabase("CREATE TABLE public.item (id integer NOT NULL, CONSTRAINT item_pkey PRIMARY KEY (id)); INSERT INTO public.item VALUES (1), (2), (3);");
            var explorer = MetadataExplorerFactory.GetMetadataExplorer(database.Connection, new MetadataOptions());
            var id = explorer.GetDatabaseStructure().Single().Tables.Single().Columns.Single();

            database.Execute(string.Join(Environment.NewLine,
                explorer.GetBeginPartOfUpdateScript(), explorer.GenerateColumnChangeDataTypeScript(id, "bigint"), explorer.GetEndPartOfUpdateScript()));

            // pg_typeof reports the type that each row's value has after the change.
            var rows = explorer.ExecuteQuery("SELECT id, pg_typeof(id)::text AS type FROM public.item ORDER BY id").Rows.Cast<System.Data.DataRow>();
            // The unboxing cast to long fails on an int value, so the cast itself also checks that
            // the column became bigint.
            Assert.Equal([1L, 2L, 3L], rows.Select(row => (long)row["id"]));
            Assert.All(rows, row => Assert.Equal("bigint", row["type"]));
        }
    }
}
