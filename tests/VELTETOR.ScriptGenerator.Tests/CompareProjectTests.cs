/*
 * Tests the comparison of two PostgreSQL databases from end to end. Each test builds a fresh
 * source and destination from the shared sample schema plus its own change script, then creates
 * and reloads a project over them. The tests check the reported statuses, the update script, the
 * saved and loaded project, the snapshot files and what a reload keeps. Several tests run the
 * generated script on the destination and compare again, expecting every object to be equal. The
 * databases and the temporary folder are created in the field initializers and removed in Dispose.
 */
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.ScriptGenerator;
using VELTETOR.BaseDiff.ScriptGenerator.Model;
using VELTETOR.BaseDiff.ScriptGenerator.Model.Types;
using VELTETOR.Tests.Shared;

namespace VELTETOR.ScriptGenerator.Tests
{
    /// <summary>
    /// Comparisons through CompareProject as the programs use it, on two PostgreSQL databases:
    /// the source has a table (with a serial column), column, index, constraint, trigger, function
    /// and view more or changed than the destination, which has a table, a procedure and an index
    /// more.
    /// </summary>
    public sealed class CompareProjectTests : IDisposable
    {
        /// <summary>
        /// Runs on the source only, after the sample schema. Each statement either adds an object
        /// the destination lacks or changes one both have, so every expected status below can be
        /// traced to one line here.
        /// </summary>
        public const string SourceChanges = """
            CREATE TABLE sales.invoice (id serial NOT NULL, customer_id integer, total numeric(10,2), CONSTRAINT invoice_pk PRIMARY KEY (id), CONSTRAINT invoice_customer_fk FOREIGN KEY (customer_id) REFERENCES sales.customer (id));
            ALTER TABLE sales.customer ADD COLUMN phone character varying(30);
            CREATE INDEX customer_name_ix ON sales.customer (name);
            ALTER TABLE sales.customer ADD CONSTRAINT customer_name_ck CHECK (length(name) > 0);
            CREATE FUNCTION sales.customer_touch() RETURNS trigger LANGUAGE plpgsql AS $f$ BEGIN NEW.name := trim(NEW.name); RETURN NEW; END; $f$;
            CREATE TRIGGER customer_touch_tr BEFORE UPDATE ON sales.customer FOR EACH ROW EXECUTE FUNCTION sales.customer_touch();
            CREATE OR REPLACE FUNCTION sales.customer_count() RETURNS integer LANGUAGE sql AS $f$ SELECT count(*)::integer FROM sales.customer WHERE credit >= 0 $f$;
            CREATE VIEW stock.item_titles AS SELECT title FROM stock.item;
            """;

        /// <summary>
        /// These are objects only the destination has. The table is expected as
        /// ExistsOnlyInDestination, and all three must be dropped by the update script before the
        /// destination can compare equal.
        /// </summary>
        public const string DestinationChanges = """
            CREATE TABLE stock.obsolete (id integer NOT NULL);
            CREATE PROCEDURE stock.obsolete_raise(IN p_id bigint, p_note character varying) LANGUAGE sql AS $f$ SELECT 1 $f$;
            CREATE INDEX customer_email_ix ON sales.customer (email);
            """;

        /// <summary>
        /// Both databases start from the same sample schema, so every difference the comparison
        /// finds comes from the two change scripts.
        /// </summary>
        private readonly PgTestDatabase _source = new(PgTestDatabase.SampleSchema + SourceChanges);
        private readonly PgTestDatabase _destination = new(PgTestDatabase.SampleSchema + DestinationChanges);
        /// <summary>
        /// Separate script files and the saved project are written here, and Dispose deletes the
        /// folder with everything in it.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("veltetor").FullName;

        public void Dispose()
        {
            _source.Dispose();
            _destination.Dispose();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Reload reads both sides and fills ObjectScripts and Cache, so every test reads them only
        /// after this call. A second call to this helper after the destination changes gives a
        /// fresh comparison.
        /// </summary>
        private ICompareProject CreateProject()
        {
            var project = CompareProject.Create(_source.Connection, _destination.Connection, new MetadataOptions());
            project.Reload();
            return project;
        }

        /// <summary>
        /// Single throws when the name matches no object or more than one, so a missing or
        /// duplicated object fails the test instead of yielding a default status. Names are quoted
        /// schema and object, for example "sales"."invoice".
        /// </summary>
        private static ObjectScriptStatus StatusOf(ICompareProject project, string objectFullname) =>
            project.ObjectScripts.Single(objectScript => objectScript.ObjectFullname == objectFullname).ObjectScriptStatus;

        [Fact]
        public void Compare_GivesEachObjectItsStatus()
        {
            var project = CreateProject();

            Assert.Equal(ObjectScriptStatus.ExistsOnlyInSource, StatusOf(project, "\"sales\".\"invoice\""));
            Assert.Equal(ObjectScriptStatus.ExistsOnlyInSource, StatusOf(project, "\"stock\".\"item_titles\""));
            Assert.Equal(ObjectScriptStatus.ExistsOnlyInDestination, StatusOf(project, "\"stock\".\"obsolete\""));
            Assert.Equal(ObjectScriptStatus.ExistsInBothAndDifferent, StatusOf(project, "\"sales\".\"customer\""));
            Assert.Equal(ObjectScriptStatus.ExistsInBothAndDifferent, StatusOf(project, "\"sales\".\"customer_count\""));
            Assert.Equal(ObjectScriptStatus.ExistsInBothAndEqual, StatusOf(project, "\"stock\".\"item\""));
            // Neither change script touches reset_credit, so it must compare equal.
            Assert.Equal(ObjectScriptStatus.ExistsInBothAndEqual, StatusOf(project, "\"sales\".\"reset_credit\""));
            Assert.Equal(ObjectScriptType.VIEW, project.ObjectScripts.Single(o => o.ObjectFullname == "\"stock\".\"item_titles\"").ObjectScriptType);
        }

        [Fact]
        public void UpdateScript_RunOnTheDestination_MakesEveryObjectEqual()
        {
            var project = CreateProject();

            // The whole script runs as one batch on the destination. The second project then reads
            // the destination afresh, and all-equal statuses show that the script both created and
            // dropped what it had to.
            string script = project.UpdateScriptGenerator.Generate();
            _destination.Execute(script);

            var again = CreateProject();
            Assert.All(again.ObjectScripts, objectScript => Assert.Equal(ObjectScriptStatus.ExistsInBothAndEqual, objectScript.ObjectScriptStatus));
        }

        [Fact]
        public async Task SeparateFiles_HoldOneActivePartEach_AndRunOneByOne()
        {
            var project = CreateProject();

            await project.UpdateScriptGenerator.GenerateToSeparatelyFilesAsync(_folder);

            // Sorting by name decides the run order below. That order has to respect dependencies
            // for the run to succeed, for example a table being created before its foreign key.
            var files = Directory.GetFiles(_folder).Order().ToList();
            // This counts the cache items still marked active across every update script type. One
            // file is expected per active item, so inactive items must not produce a file.
            int activeParts = Enum.GetValues<UpdateScriptType>().Sum(type => project.Cache.GetItems(type).Count(item => item.IsActive));
            Assert.Equal(activeParts, files.Count);
            Assert.Contains(files, file => Path.GetFileName(file).Contains("_CreateTable_") && File.ReadAllText(file).Contains("CREATE TABLE"));
            Assert.Contains(files, file => Path.GetFileName(file).Contains("_DropTable_"));

            files.ForEach(file => _destination.Execute(File.ReadAllText(file)));
            Assert.All(CreateProject().ObjectScripts, objectScript => Assert.Equal(ObjectScriptStatus.ExistsInBothAndEqual, objectScript.ObjectScriptStatus));
        }

        [Fact]
        public void Project_SavedAndLoaded_KeepsConnectionsOptionsSnapshotsAndCache()
        {
            var project = CreateProject();
            ((MetadataOptions)project.MetadataOptions).SkipComments = true;
            // Single holds because the change scripts give exactly one table to create (invoice)
            // and one to drop (obsolete).
            var createTable = project.Cache.GetItems(UpdateScriptType.CreateTable).Single();
            createTable.UpdateScriptCustom = "-- custom";
            var dropTable = project.Cache.GetItems(UpdateScriptType.DropTable).Single();
            dropTable.IsActive = false;
            string path = Path.Combine(_folder, "project.bdfJson");

            project.SaveAs(path);
            var loaded = CompareProject.Load(path);
            // This reloads with offlineMode set. The asserts below expect the saved connections,
            // options, schemas and cache edits to come back.
            loaded.Reload(offlineMode: true);

            Assert.Equal(_destination.Name, loaded.DestinationDatabaseConnection.DatabaseName);
            Assert.Equal(_source.Connection.Password, loaded.SourceDatabaseConnection.Password);
            Assert.True(loaded.MetadataOptions.SkipComments);
            Assert.Equal(project.SourceSchemas.Select(s => s.SchemaName), loaded.SourceSchemas.Select(s => s.SchemaName));
            Assert.Equal(project.ObjectScripts.Count(), loaded.ObjectScripts.Count());
            // The custom text is read back through UpdateScript, so a custom script takes the
            // place of the generated one.
            Assert.Equal("-- custom", loaded.Cache.GetItems(UpdateScriptType.CreateTable).Single().UpdateScript);
            Assert.False(loaded.Cache.GetItems(UpdateScriptType.DropTable).Single().IsActive);
            Assert.Contains("\"sales\".\"customer\"", loaded.SourceMetadataExplorer.GetTables("sales").Select(table => loaded.SourceMetadataExplorer.GetTableFullname(table)));
        }

        [Fact]
        public void SnapshotFiles_CompareWithoutAServer()
        {
            var project = CreateProject();
            string sourcePath = Path.Combine(_folder, "source.json");
            string destinationPath = Path.Combine(_folder, "destination.json");
            // These JSON schema snapshots are the input for a project built from file paths
            // instead of connections.
            File.WriteAllText(sourcePath, VELTETOR.BaseDiff.ScriptGenerator.Utils.JsonUtils.ToJson(project.SourceSchemas.ToArray()));
            File.WriteAllText(destinationPath, VELTETOR.BaseDiff.ScriptGenerator.Utils.JsonUtils.ToJson(project.DestinationSchemas.ToArray()));

            var offline = CompareProject.Create(sourcePath, destinationPath, DatabaseType.PostgreSQL, DatabaseType.PostgreSQL, new MetadataOptions());
            offline.Reload();

            // Both sides are sorted, so only the set of name and status pairs has to match, not
            // their order.
            Assert.Equal(
                project.ObjectScripts.Select(o => (o.ObjectFullname, o.ObjectScriptStatus)).Order(),
                offline.ObjectScripts.Select(o => (o.ObjectFullname, o.ObjectScriptStatus)).Order());
            Assert.Contains("\"sales\".\"invoice\"", offline.UpdateScriptGenerator.Generate());
        }

        [Fact]
        public void Generate_WritesGroupsInDependencyOrder_AndHonoursTheFilters()
        {
            var project = CreateProject();

            string script = project.UpdateScriptGenerator.Generate();
            // Each phrase is a group heading in the script. The positions must already be
            // ascending, for example dropping functions before creating tables and dropping tables
            // before creating functions. IndexOf gives -1 for a missing heading, which the next
            // check rejects.
            int[] positions = new[] { "Dropping function", "Creating table", "Creating constraints", "Dropping table", "Creating function", "Creating trigger" }
                .Select(comment => script.IndexOf(comment, StringComparison.Ordinal)).ToArray();
            Assert.Equal(positions.Order(), positions);
            Assert.DoesNotContain(-1, positions);

            // schemaNames limits the script to objects of the listed schemas, and an empty list
            // leaves no table to create.
            string stockOnly = project.UpdateScriptGenerator.Generate(schemaNames: ["stock"]);
            Assert.Contains("\"stock\".\"obsolete\"", stockOnly);
            Assert.DoesNotContain("\"sales\".", stockOnly);
            Assert.DoesNotContain("Creating table", project.UpdateScriptGenerator.Generate(schemaNames: []));

            // With only invoice checked, its foreign key is still written, but the customer index
            // is left out because it belongs to another object.
            string invoiceOnly = project.UpdateScriptGenerator.Generate(checkedObjectNames: ["\"sales\".\"invoice\""]);
            Assert.Contains("invoice_customer_fk", invoiceOnly);
            Assert.DoesNotContain("customer_name_ix", invoiceOnly);
        }

        [Fact]
        public void Reload_KeepsACustomScriptAndTheActiveFlag_AndDeactivatesPartsNotFoundAgain()
        {
            var project = CreateProject();
            var index = project.Cache.GetItems(UpdateScriptType.CreateIndex).Single();
            index.UpdateScriptCustom = "-- my index";
            var column = project.Cache.GetItems(UpdateScriptType.CreateColumn).Single();
            column.IsActive = false;
            // Dropping the obsolete table makes its DropTable part disappear on the next reload.
            _destination.Execute(DestinationChangesUndo);

            project.Reload();

            // The item must be the same instance, because Reload keeps existing cache items; that
            // is how the custom script and the inactive column survive.
            Assert.Same(index, project.Cache.GetItems(UpdateScriptType.CreateIndex).Single());
            Assert.Equal("-- my index", index.UpdateScript);
            Assert.False(column.IsActive);
            // A part that is no longer found stays in the cache but turns inactive, so
            // GetListFromCache returns nothing for DropTable.
            Assert.False(project.Cache.GetItems(UpdateScriptType.DropTable).Single().IsActive);
            Assert.Empty(project.UpdateScriptGenerator.GetListFromCache(UpdateScriptType.DropTable));
        }

        private const string DestinationChangesUndo = "DROP TABLE stock.obsolete;";
    }
}
