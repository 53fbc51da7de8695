/*
 * Runs the MySQL metadata explorer against a real server named by the VELTETOR_MYSQL connection
 * string, or a local default when it is unset. Each test instance creates its own database in the
 * constructor and drops it in Dispose, so the tests do not see each other's objects. Execute runs
 * DDL, Query reads information_schema with this database bound as @db, and GetExplorer builds the
 * explorer from the same server settings. The tests read back schemas, constraints and triggers,
 * then generate create and drop scripts, run them through the explorer and check the catalogue
 * after each batch.
 */
using MySql.Data.MySqlClient;
using VELTETOR.BaseDiff.MetadataExplorer;
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;

namespace VELTETOR.MetadataExplorer.Tests;

/// <summary>
/// The MySQL explorer on a MariaDB database that each test creates and drops. The server comes
/// from VELTETOR_MYSQL.
/// </summary>
public sealed class MySqlMetadataExplorerTests : IDisposable
{
    /// <summary>
    /// Parsed once for the whole class. Execute and Query start from its connection string, and
    /// GetExplorer copies its server, port and login into the explorer's connection.
    /// </summary>
    private static readonly MySqlConnectionStringBuilder Server = new(
        Environment.GetEnvironmentVariable("VELTETOR_MYSQL") ?? "Server=127.0.0.1;Port=3306;User ID=veltetor;Password=veltetor");

    /// <summary>
    /// The prefix "veltetor_mysql_" has 15 characters and the N format gives 32 hex digits. Cutting
    /// at 30 characters keeps 15 of those digits, which gives a name that differs for each test
    /// instance and stays short.
    /// </summary>
    private readonly string _database = $"veltetor_mysql_{Guid.NewGuid():N}"[..30];

    public MySqlMetadataExplorerTests()
    {
        // Runs with no database selected, since the database it creates does not exist yet.
        Execute($"CREATE DATABASE `{_database}`");
    }

    public void Dispose()
    {
        Execute($"DROP DATABASE IF EXISTS `{_database}`");
    }

    /// <summary>
    /// Opens a new connection for each call. When database is null, the builder gets an empty
    /// Database, so the statement runs with no default database. Passing the test database lets
    /// unqualified names in the script resolve inside it.
    /// </summary>
    private void Execute(string sql, string? database = null)
    {
        var builder = new MySqlConnectionStringBuilder(Server.ConnectionString) { Database = database ?? string.Empty };
        using var connection = new MySqlConnection(builder.ConnectionString);
        connection.Open();
        using var command = new MySqlCommand(sql, connection);
        // The whole text goes to the server as one command, which the structure test relies on for
        // its seven statements.
        command.ExecuteNonQuery();
    }

    /// <summary>
    /// The first column of each row, for a query on this test's database given as @db.
    /// </summary>
    private List<string> Query(string sql)
    {
        // Connects without a default database; the queries name the schema through @db instead.
        using var connection = new MySqlConnection(Server.ConnectionString);
        connection.Open();
        using var command = new MySqlCommand(sql, connection);
        command.Parameters.AddWithValue("@db", _database);
        using var reader = command.ExecuteReader();

        List<string> result = [];
        while (reader.Read())
        {
            // Column 0 is read as text, so each query selects a single text column without NULLs.
            // That is why the column query below builds its rows with CONCAT_WS.
            result.Add(reader.GetString(0));
        }
        return result;
    }

    /// <summary>
    /// Builds a MySQL explorer for this test's database from the shared server settings; the
    /// options decide which kinds of object it reads.
    /// </summary>
    private IMetadataExplorer GetExplorer(MetadataOptions options)
    {
        return MetadataExplorerFactory.GetMetadataExplorer(new DatabaseConnection
        {
            DatabaseType = DatabaseType.MySQL,
            ServerName = Server.Server,
            Port = Server.Port,
            Login = Server.UserID,
            Password = Server.Password,
            DatabaseName = _database,
        }, options);
    }

    [Fact]
    public void GetDatabaseNames_ListsTheTestDatabase()
    {
        IMetadataExplorer explorer = GetExplorer(new MetadataOptions());

        Assert.Equal(DatabaseType.MySQL, explorer.DatabaseType);
        Assert.Equal(_database, explorer.DatabaseName);
        // The list must include the database the constructor just created.
        Assert.Contains(_database, explorer.GetDatabaseNames());
    }

    /// <summary>
    /// The given column, index, function, procedure and view queries do not run on MariaDB, so
    /// tables (which read their columns) cannot be listed; the schema, its constraints and its
    /// triggers can.
    /// </summary>
    [Fact]
    public void GetDatabaseStructure_ReadsSchemasConstraintsAndTriggers()
    {
        // Runs as one script in the test database. It builds two tables joined by an unnamed
        // foreign key, plus a unique constraint, an index, a trigger, a function, a procedure and
        // a view.
        Execute("""
            CREATE TABLE parent (id INT NOT NULL AUTO_INCREMENT PRIMARY KEY, code VARCHAR(20) NOT NULL, CONSTRAINT uq_parent_code UNIQUE (code));
            CREATE TABLE child (id INT NOT NULL PRIMARY KEY, parent_id INT NULL, price DECIMAL(10,2) NULL, FOREIGN KEY (parent_id) REFERENCES parent (id));
            CREATE INDEX ix_child_price ON child (price, parent_id);
            CREATE TRIGGER trg_child_insert BEFORE INSERT ON child FOR EACH ROW SET NEW.price = IFNULL(NEW.price, 1);
            CREATE FUNCTION f_add(a INT, b INT) RETURNS INT DETERMINISTIC RETURN a + b;
            CREATE PROCEDURE p_count(IN minimum INT, OUT total INT) SELECT COUNT(*) INTO total FROM child WHERE id >= minimum;
            CREATE VIEW v_child AS SELECT c.id, p.code FROM child c JOIN parent p ON p.id = c.parent_id;
            """, _database);

        // The skip flags keep the explorer away from tables, functions, procedures and views, so
        // only schemas, constraints and triggers are read.
        IMetadataExplorer explorer = GetExplorer(new MetadataOptions { SkipTables = true, SkipFunctions = true, SkipStoredProcedures = true, SkipViews = true });

        SchemaMetadata schema = Assert.Single(explorer.GetDatabaseStructure(), s => s.SchemaName == _database);
        // The system schema mysql must not appear among the schemas.
        Assert.DoesNotContain(explorer.GetSchemas(), s => s.SchemaName == "mysql");

        // The unnamed foreign key carries the server-made name child_ibfk_1. Ordering by
        // ConstraintName != "PRIMARY" puts false first, so PRIMARY leads whatever order the
        // explorer returns the rows in. The primary key has no referenced schema, table or column.
        Assert.Equal(
            [("PRIMARY", "PRIMARY KEY", "id", null, null, null), ("child_ibfk_1", "FOREIGN KEY", "parent_id", _database, "parent", "id")],
            explorer.GetConstraints(_database, "child").Select(c => (c.ConstraintName, c.ConstraintType, c.ColumnNames, c.RefTableSchema, c.RefTable, c.RefColumn)).OrderBy(c => c.ConstraintName != "PRIMARY"));
        Assert.Contains(explorer.GetConstraints(_database, "parent"), c => c.ConstraintName == "uq_parent_code" && c.ColumnNames == "code");

        // A single BEFORE INSERT trigger: insert is true, update and delete are false, it is
        // enabled, and its definition is only the statement after FOR EACH ROW.
        TriggerMetadata trigger = Assert.Single(explorer.GetTriggers(_database, "child"));
        Assert.Equal(
            (_database, "child", "trg_child_insert", "BEFORE", true, false, false, true, "SET NEW.price = IFNULL(NEW.price, 1)"),
            (trigger.SchemaName, trigger.TableName, trigger.TriggerName, trigger.Timing, trigger.IsInsert, trigger.IsUpdate, trigger.IsDelete, trigger.IsEnabled, trigger.Definition));
    }

    /// <summary>
    /// The objects are built here, as the readers stop at the given SQL. Existence checks are
    /// skipped: the given "IF NOT EXISTS (" fragments are not MySQL syntax.
    /// </summary>
    [Fact]
    public void GenerateScripts_GiveDdlThatMariaDbRuns()
    {
        // Every object below exists only as metadata built in code, so the information_schema
        // queries after the create loop show whether the generated DDL worked.
        IMetadataExplorer explorer = GetExplorer(new MetadataOptions { SkipObjectExistenceCheck = true });
        string db = _database;

        List<UpdateScriptType> parts = [];
        // Records the type of each script part the explorer reports, so the CreateTable parts can
        // be counted later.
        explorer.UpdateScriptPartCreated += (sender, type, metadataObject, script) => parts.Add(type);

        // The sixth constructor argument is nullability: note is the only nullable parent column
        // and has the quoted default 'none'. Both constraints are named.
        TableMetadata parent = new TableMetadata
        {
            SchemaName = db,
            TableName = "parent",
            Columns =
            [
                new ColumnMetadata(explorer, db, "parent", "id", "int", false, null, null, 1, true, false),
                new ColumnMetadata(explorer, db, "parent", "code", "varchar(20)", false, null, null, 2, false, false),
                new ColumnMetadata(explorer, db, "parent", "note", "varchar(50)", true, "'none'", null, 3, false, false),
            ],
            Constraints =
            [
                new ConstraintMetadata(explorer, db, "parent", "PRIMARY", "id", "PRIMARY KEY", null, null, null, null),
                new ConstraintMetadata(explorer, db, "parent", "uq_parent_code", "code", "UNIQUE", null, null, null, null),
            ],
            Indexes = [],
            Triggers = [],
        };
        // Adds a named foreign key to parent(id), a CHECK given only by its condition with no
        // column list, and a two-column index. The STATISTICS query below checks that the index
        // keeps the column order price, then parent_id.
        TableMetadata child = new TableMetadata
        {
            SchemaName = db,
            TableName = "child",
            Columns =
            [
                new ColumnMetadata(explorer, db, "child", "id", "int", false, null, null, 1, true, false),
                new ColumnMetadata(explorer, db, "child", "parent_id", "int", true, null, null, 2, false, true),
                new ColumnMetadata(explorer, db, "child", "price", "decimal(10,2)", true, null, null, 3, false, false),
            ],
            Constraints =
            [
                new ConstraintMetadata(explorer, db, "child", "PRIMARY", "id", "PRIMARY KEY", null, null, null, null),
                new ConstraintMetadata(explorer, db, "child", "fk_child_parent", "parent_id", "FOREIGN KEY", null, db, "parent", "id"),
                new ConstraintMetadata(explorer, db, "child", "ck_child_price", null, "CHECK", "price > 0", null, null, null),
            ],
            Indexes = [new IndexMetadata(explorer, db, "child", "ix_child_price", "price,parent_id", false, false)],
            Triggers = [],
        };
        // The tables are built with object initialisers, so they get their explorer through
        // SetExplorer; the other objects take it in their constructor.
        parent.SetExplorer(explorer);
        child.SetExplorer(explorer);
        // A lone column of child, whose create script is run after child exists.
        ColumnMetadata quantity = new ColumnMetadata(explorer, db, "child", "quantity", "int", true, null, null, 4, false, false);
        ViewMetadata view = new ViewMetadata(explorer, db, "v_child", "SELECT c.id, p.code FROM child c JOIN parent p ON p.id = c.parent_id");
        FunctionMetadata function = new FunctionMetadata(explorer, db, "f_add", "CREATE FUNCTION f_add(a INT, b INT) RETURNS INT DETERMINISTIC RETURN a + b", "a INT, b INT", "scalar-function");
        StoredProcedureMetadata procedure = new StoredProcedureMetadata(explorer, db, "p_count", "CREATE PROCEDURE p_count(IN minimum INT, OUT total INT) SELECT COUNT(*) INTO total FROM child WHERE id >= minimum", "IN minimum INT, OUT total INT");

        // The order matters: parent comes before child, which references it, and child comes
        // before the column added to it and the view that reads it.
        foreach (string script in new[]
        {
            explorer.GenerateCreateScript(parent),
            explorer.GenerateCreateScript(child),
            explorer.GenerateCreateScript(quantity),
            explorer.GenerateCreateScript(view),
            explorer.GenerateCreateScript(function),
            explorer.GenerateCreateScript(procedure),
        })
        {
            explorer.ExecuteQuery(script);
        }

        // One CreateTable part for each of the two tables; parts of other kinds are not counted
        // here.
        Assert.Equal(2, parts.Count(p => p == UpdateScriptType.CreateTable));
        // ORDER BY 1 sorts the joined text, so the rows for child come first, and within a table
        // the constraint type decides the order.
        Assert.Equal(
            ["child.CHECK.ck_child_price", "child.FOREIGN KEY.fk_child_parent", "child.PRIMARY KEY.PRIMARY", "parent.PRIMARY KEY.PRIMARY", "parent.UNIQUE.uq_parent_code"],
            Query("SELECT CONCAT(TABLE_NAME, '.', CONSTRAINT_TYPE, '.', CONSTRAINT_NAME) FROM information_schema.TABLE_CONSTRAINTS WHERE TABLE_SCHEMA = @db ORDER BY 1"));
        // NULLIF turns a default stored as the text NULL into SQL NULL, and CONCAT_WS skips NULLs,
        // so only note shows a default. int reads back as int(11). The view's columns also appear
        // in COLUMNS, hence the filter on v_child.
        Assert.Equal(
            ["child.id int(11) NO", "child.parent_id int(11) YES", "child.price decimal(10,2) YES", "child.quantity int(11) YES", "parent.id int(11) NO", "parent.code varchar(20) NO", "parent.note varchar(50) YES 'none'"],
            Query("SELECT CONCAT_WS(' ', CONCAT(TABLE_NAME, '.', COLUMN_NAME), COLUMN_TYPE, IS_NULLABLE, NULLIF(COLUMN_DEFAULT, 'NULL')) FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = @db AND TABLE_NAME <> 'v_child' ORDER BY TABLE_NAME, ORDINAL_POSITION"));
        Assert.Equal(["price", "parent_id"], Query("SELECT COLUMN_NAME FROM information_schema.STATISTICS WHERE TABLE_SCHEMA = @db AND INDEX_NAME = 'ix_child_price' ORDER BY SEQ_IN_INDEX"));
        Assert.Equal(["FUNCTION.f_add", "PROCEDURE.p_count"], Query("SELECT CONCAT(ROUTINE_TYPE, '.', ROUTINE_NAME) FROM information_schema.ROUTINES WHERE ROUTINE_SCHEMA = @db ORDER BY 1"));
        Assert.Equal(["v_child"], Query("SELECT TABLE_NAME FROM information_schema.VIEWS WHERE TABLE_SCHEMA = @db"));

        // The drops run in reverse dependency order: the added column, the view and the routines
        // first, then child before the parent it references.
        foreach (string script in new[]
        {
            explorer.GenerateDropScript(quantity),
            explorer.GenerateDropScript(view),
            explorer.GenerateDropScript(function),
            explorer.GenerateDropScript(procedure),
            explorer.GenerateDropScript(child),
            explorer.GenerateDropScript(parent),
        })
        {
            explorer.ExecuteQuery(script);
        }

        // information_schema.TABLES lists views too, so this shows that both tables and the view
        // are gone.
        Assert.Empty(Query("SELECT TABLE_NAME FROM information_schema.TABLES WHERE TABLE_SCHEMA = @db"));
        Assert.Empty(Query("SELECT ROUTINE_NAME FROM information_schema.ROUTINES WHERE ROUTINE_SCHEMA = @db"));
    }
}
