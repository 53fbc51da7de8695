/*
 * Runs the same comparison on two SQLite files built in a temporary folder. Both files get the
 * common tables, the source gets extra objects and the destination one extra table. The test
 * checks each status, runs the update script on the destination file and expects a second
 * comparison to find everything equal. Objects are reported under the main schema.
 */
using Microsoft.Data.Sqlite;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;
using VELTETOR.BaseDiff.ScriptGenerator;
using VELTETOR.BaseDiff.ScriptGenerator.Model.Types;

namespace VELTETOR.ScriptGenerator.Tests
{
    /// <summary>
    /// The same comparison on two SQLite files: the source has a table, column, index, trigger
    /// and view more than the destination, which has one table more.
    /// </summary>
    public sealed class SqliteCompareTests : IDisposable
    {
        /// <summary>
        /// Both files share these tables, so only SourceChanges and the obsolete table make them
        /// differ.
        /// </summary>
        private const string Common = """
            CREATE TABLE customer (id INTEGER NOT NULL, name TEXT NOT NULL, CONSTRAINT pk_customer PRIMARY KEY (id), CONSTRAINT ck_name CHECK (length(name) > 0));
            CREATE TABLE item (id INTEGER NOT NULL, customer_id INTEGER REFERENCES customer (id), title TEXT, CONSTRAINT pk_item PRIMARY KEY (id));
            """;

        /// <summary>
        /// The new column and index change customer and the trigger changes item, so both are
        /// expected as different. The invoice table and the v_item view exist only in the source.
        /// </summary>
        private const string SourceChanges = """
            ALTER TABLE customer ADD COLUMN phone TEXT;
            CREATE INDEX ix_customer_name ON customer (name);
            CREATE TABLE invoice (id INTEGER NOT NULL, customer_id INTEGER REFERENCES customer (id), total REAL, CONSTRAINT pk_invoice PRIMARY KEY (id));
            CREATE TRIGGER trg_item_insert AFTER INSERT ON item BEGIN UPDATE customer SET name = name WHERE id = NEW.customer_id; END;
            CREATE VIEW v_item AS SELECT title FROM item;
            """;

        private readonly string _folder = Directory.CreateTempSubdirectory("veltetor-sqlite-").FullName;

        public void Dispose()
        {
            // This closes pooled connections, which could still hold the database files open,
            // before the folder is deleted.
            SqliteConnection.ClearAllPools();
            Directory.Delete(_folder, true);
        }

        private DatabaseConnection CreateFile(string name, string sql)
        {
            string path = Path.Combine(_folder, name);
            Execute(path, sql);
            // For SQLite the file path goes in ServerName, and no other connection detail is set.
            return new DatabaseConnection { DatabaseType = DatabaseType.Sqlite, ServerName = path };
        }

        private static void Execute(string path, string sql)
        {
            // Pooling is off, so the file is released as soon as the connection is disposed.
            using var connection = new SqliteConnection($"Data Source={path};Pooling=False");
            connection.Open();
            using var command = new SqliteCommand(sql, connection);
            // The whole SQL text, with several statements, is passed as a single command.
            command.ExecuteNonQuery();
        }

        [Fact]
        public void Compare_AndUpdateScript_MakeTheDestinationEqual()
        {
            var source = CreateFile("source.db", Common + SourceChanges);
            var destination = CreateFile("destination.db", Common + "CREATE TABLE obsolete (id INTEGER);");
            var project = CompareProject.Create(source, destination, new MetadataOptions());
            project.Reload();

            var statuses = project.ObjectScripts.ToDictionary(o => o.ObjectFullname, o => o.ObjectScriptStatus);
            Assert.Equal(ObjectScriptStatus.ExistsOnlyInSource, statuses["\"main\".\"invoice\""]);
            Assert.Equal(ObjectScriptStatus.ExistsOnlyInSource, statuses["\"main\".\"v_item\""]);
            Assert.Equal(ObjectScriptStatus.ExistsOnlyInDestination, statuses["\"main\".\"obsolete\""]);
            Assert.Equal(ObjectScriptStatus.ExistsInBothAndDifferent, statuses["\"main\".\"customer\""]);
            Assert.Equal(ObjectScriptStatus.ExistsInBothAndDifferent, statuses["\"main\".\"item\""]);

            // The update script runs on the destination file, using the path stored in its
            // connection.
            Execute(destination.ServerName, project.UpdateScriptGenerator.Generate());

            var again = CompareProject.Create(source, destination, new MetadataOptions());
            again.Reload();
            Assert.All(again.ObjectScripts, objectScript => Assert.Equal(ObjectScriptStatus.ExistsInBothAndEqual, objectScript.ObjectScriptStatus));
        }
    }
}
