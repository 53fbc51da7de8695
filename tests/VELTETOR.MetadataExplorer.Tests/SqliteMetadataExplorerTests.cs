/*
 * Runs the SQLite metadata explorer on real database files that CreateDatabaseFile makes in a
 * temporary folder for each instance, which Dispose deletes. One test reads a sample schema back
 * and checks the names given to unnamed constraints, the defaults and the identity columns. The
 * others generate create, rename, alter and drop scripts, run them through the same explorer or a
 * second one, and read the file again to see the effect. Changes SQLite cannot make come back as
 * scripts that start with a comment and still run.
 */
using Microsoft.Data.Sqlite;
using VELTETOR.BaseDiff.MetadataExplorer;
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;

namespace VELTETOR.MetadataExplorer.Tests;

/// <summary>
/// The SQLite explorer on database files made in a temporary folder.
/// </summary>
public sealed class SqliteMetadataExplorerTests : IDisposable
{
    // Two tables with primary, foreign, unique and check constraints, an index, a trigger and a
    // view. The default of note holds "CHECK (" inside a string literal, which is no constraint.
    private const string SampleSchema = """
        CREATE TABLE parent (
            id INTEGER PRIMARY KEY AUTOINCREMENT,
            code TEXT NOT NULL UNIQUE,
            created TEXT DEFAULT (datetime('now'))
        );
        CREATE TABLE child (
            id INTEGER NOT NULL,
            parent_id INTEGER REFERENCES parent (id),
            price REAL CHECK (price > 0),
            note TEXT DEFAULT 'CHECK (x',
            CONSTRAINT pk_child PRIMARY KEY (id),
            CONSTRAINT ck_note CHECK (note <> 'a)b')
        );
        CREATE INDEX ix_child_price ON child (price, parent_id);
        CREATE TRIGGER trg_child_insert AFTER INSERT ON child BEGIN UPDATE parent SET code = code WHERE id = NEW.parent_id; END;
        CREATE VIEW v_child AS SELECT c.id, p.code FROM child c JOIN parent p ON p.id = c.parent_id;
        """;

    /// <summary>
    /// Created when the instance is constructed; xUnit makes a new instance for each test, so every
    /// test gets its own folder.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("veltetor-sqlite-").FullName;

    public void Dispose()
    {
        // The delete is recursive and removes every database file the test made.
        Directory.Delete(_folder, true);
    }

    /// <summary>
    /// Opening the connection creates the file. The schema runs as one command, and the destination
    /// test passes an empty schema to get a file with no objects. Pooling=False makes closing the
    /// connection release the file instead of keeping it in a pool.
    /// </summary>
    private string CreateDatabaseFile(string fileName, string schema)
    {
        string path = Path.Combine(_folder, fileName);

        using var connection = new SqliteConnection($"Data Source={path};Pooling=False");
        connection.Open();
        using var command = new SqliteCommand(schema, connection);
        command.ExecuteNonQuery();

        return path;
    }

    private static IMetadataExplorer GetExplorer(string path)
    {
        // For SQLite the file path goes in ServerName; no database name is set, and
        // GetDatabaseNames reports the file name instead.
        return MetadataExplorerFactory.GetMetadataExplorer(new DatabaseConnection { DatabaseType = DatabaseType.Sqlite, ServerName = path }, new MetadataOptions());
    }

    [Fact]
    public void GetDatabaseStructure_ReadsEveryObjectOfTheFile()
    {
        string path = CreateDatabaseFile("sample.db", SampleSchema);
        IMetadataExplorer explorer = GetExplorer(path);

        Assert.Equal(DatabaseType.Sqlite, explorer.DatabaseType);
        Assert.Equal(["sample.db"], explorer.GetDatabaseNames());

        SchemaMetadata schema = Assert.Single(explorer.GetDatabaseStructure());
        // The database's single schema is main.
        Assert.Equal("main", schema.SchemaName);
        // Tables come back sorted by name, child before parent.
        Assert.Equal(["child", "parent"], schema.Tables.Select(t => t.TableName));
        Assert.Empty(schema.Functions);
        Assert.Empty(schema.StoredProcedures);

        TableMetadata parent = schema.Tables.Single(t => t.TableName == "parent");
        Assert.Equal(["id", "code", "created"], parent.Columns.Select(c => c.ColumnName));
        ColumnMetadata parentId = parent.Columns[0];
        Assert.True(parentId.IsPrimaryKey);
        Assert.Equal("INTEGER", parentId.DataType);
        // AUTOINCREMENT on the key column is reported as IdentityDefinition; child.id, declared
        // without it, has none.
        Assert.Equal("AUTOINCREMENT", parentId.IdentityDefinition);
        Assert.Equal(1, parentId.OrdinalPosition);
        Assert.False(parent.Columns[1].IsNullable);
        // The default is read without its outer parentheses: (datetime('now')) comes back as
        // datetime('now').
        Assert.Equal("datetime('now')", parent.Columns[2].ColumnDefault);
        Assert.Empty(parent.Indexes);
        // Unnamed constraints get names built from the table and the column, table_pkey and
        // table_column_key, listed in that order.
        Assert.Equal(
            ["parent_pkey|PRIMARY KEY|id", "parent_code_key|UNIQUE|code"],
            parent.Constraints.Select(c => $"{c.ConstraintName}|{c.ConstraintType}|{c.ColumnNames}"));

        TableMetadata child = schema.Tables.Single(t => t.TableName == "child");
        ColumnMetadata parentIdColumn = child.Columns.Single(c => c.ColumnName == "parent_id");
        Assert.True(parentIdColumn.IsForeignKey);
        Assert.True(parentIdColumn.IsNullable);
        Assert.Null(child.Columns[0].IdentityDefinition);
        // The default keeps its quotes, and the "CHECK (" inside it is not taken as a constraint,
        // as the two CHECK rows below confirm.
        Assert.Equal("'CHECK (x'", child.Columns.Single(c => c.ColumnName == "note").ColumnDefault);

        ConstraintMetadata foreignKey = child.Constraints.Single(c => c.ConstraintType == "FOREIGN KEY");
        // The inline REFERENCES clause is named child_parent_id_fkey, and its target schema is
        // main.
        Assert.Equal(("child_parent_id_fkey", "parent_id", "main", "parent", "id"), (foreignKey.ConstraintName, foreignKey.ColumnNames, foreignKey.RefTableSchema, foreignKey.RefTable, foreignKey.RefColumn));
        // The unnamed column check is called child_check, and ck_note keeps its own name. The ")"
        // inside the literal 'a)b' does not end ck_note's condition early.
        Assert.Equal(
            ["child_check|price > 0", "ck_note|note <> 'a)b'"],
            child.Constraints.Where(c => c.ConstraintType == "CHECK").Select(c => $"{c.ConstraintName}|{c.CheckCondition}"));
        Assert.Equal("id", child.Constraints.Single(c => c.ConstraintType == "PRIMARY KEY").ColumnNames);

        IndexMetadata index = Assert.Single(child.Indexes);
        Assert.Equal(("ix_child_price", "price,parent_id", false, false), (index.IndexName, index.ColumnNames, index.IsUnique, index.IsPrimaryKey));

        TriggerMetadata trigger = Assert.Single(child.Triggers);
        Assert.Equal(("trg_child_insert", "AFTER", true, false, false, true), (trigger.TriggerName, trigger.Timing, trigger.IsInsert, trigger.IsUpdate, trigger.IsDelete, trigger.IsEnabled));
        // Unlike the MySQL trigger, the definition here is the full CREATE TRIGGER statement.
        Assert.StartsWith("CREATE TRIGGER trg_child_insert AFTER INSERT ON child", trigger.Definition);

        ViewMetadata view = Assert.Single(schema.Views);
        Assert.Equal("v_child", view.TableName);
        Assert.StartsWith("CREATE VIEW v_child AS SELECT", view.Definition);
    }

    [Fact]
    public void GenerateCreateScripts_RecreateTheObjectsOnAnEmptyFile()
    {
        IMetadataExplorer source = GetExplorer(CreateDatabaseFile("source.db", SampleSchema));
        SchemaMetadata sourceSchema = Assert.Single(source.GetDatabaseStructure());

        List<UpdateScriptType> parts = [];
        source.UpdateScriptPartCreated += (sender, type, metadataObject, script) => parts.Add(type);

        // Tables first, then views, joined into one script. child comes before the parent it
        // references, which SQLite accepts when creating a table.
        string script = string.Join(Environment.NewLine,
            sourceSchema.Tables.Select(source.GenerateCreateScript).Concat(sourceSchema.Views.Select(source.GenerateCreateScript)));

        // AUTOINCREMENT survives in the generated primary key constraint.
        Assert.Contains("CONSTRAINT \"parent_pkey\" PRIMARY KEY AUTOINCREMENT", script);
        // A table's index and trigger parts are raised before the table's own CreateTable part.
        // That gives child's index and trigger, then the tables child and parent, then the view.
        Assert.Equal(
            [UpdateScriptType.CreateIndex, UpdateScriptType.CreateTrigger, UpdateScriptType.CreateTable, UpdateScriptType.CreateTable, UpdateScriptType.CreateView],
            parts);

        IMetadataExplorer destination = GetExplorer(CreateDatabaseFile("destination.db", string.Empty));
        destination.ExecuteQuery(script);
        // IF NOT EXISTS lets the same script run again.
        destination.ExecuteQuery(script);

        SchemaMetadata destinationSchema = Assert.Single(destination.GetDatabaseStructure());
        Assert.Equal(sourceSchema.Tables.Count, destinationSchema.Tables.Count);
        foreach (TableMetadata table in sourceSchema.Tables)
        {
            // Equals is checked for each table, and the second assert also compares the name,
            // default, identity and position of every column directly.
            Assert.True(table.Equals(destinationSchema.Tables.Single(t => t.TableName == table.TableName)), table.TableName);
            Assert.Equal(
                table.Columns.Select(c => (c.ColumnName, c.ColumnDefault, c.IdentityDefinition, c.OrdinalPosition)),
                destinationSchema.Tables.Single(t => t.TableName == table.TableName).Columns.Select(c => (c.ColumnName, c.ColumnDefault, c.IdentityDefinition, c.OrdinalPosition)));
        }
        Assert.True(sourceSchema.Views.Single().Equals(destinationSchema.Views.Single()));
    }

    [Fact]
    public void ColumnTableAndDropScripts_ChangeTheDatabase()
    {
        IMetadataExplorer explorer = GetExplorer(CreateDatabaseFile("alter.db", SampleSchema));

        // A NOT NULL column at position 5 with the default 0; SQLite adds a NOT NULL column only
        // when it has a non-null default.
        ColumnMetadata quantity = new ColumnMetadata(explorer, "main", "child", "quantity", "INTEGER", false, "0", null, 5, false, false);
        explorer.ExecuteQuery(explorer.GenerateCreateScript(quantity));
        // Renames the column just added, then renames parent to owner, reading parent fresh from
        // the file.
        explorer.ExecuteQuery(explorer.GenerateRenameScript(quantity, "amount"));
        explorer.ExecuteQuery(explorer.GenerateRenameScript(explorer.GetTables("main").Single(t => t.TableName == "parent"), "owner"));

        SchemaMetadata schema = Assert.Single(explorer.GetDatabaseStructure());
        TableMetadata child = schema.Tables.Single(t => t.TableName == "child");
        // An added column goes to the end of the table, so the last column is the renamed one.
        ColumnMetadata amount = child.Columns.Last();
        Assert.Equal(("amount", "INTEGER", false, "0"), (amount.ColumnName, amount.DataType, amount.IsNullable, amount.ColumnDefault));
        // Renaming the parent table moves the foreign key with it.
        Assert.Equal("owner", child.Constraints.Single(c => c.ConstraintType == "FOREIGN KEY").RefTable);

        // All drops run in one script: the column, trigger, index and view before child, and child
        // before owner, which it references.
        string dropScript = string.Join(Environment.NewLine,
            explorer.GenerateDropScript(amount),
            explorer.GenerateDropScript(child.Triggers.Single()),
            explorer.GenerateDropScript(child.Indexes.Single()),
            explorer.GenerateDropScript(schema.Views.Single()),
            explorer.GenerateDropScript(child),
            explorer.GenerateDropScript(schema.Tables.Single(t => t.TableName == "owner")));
        explorer.ExecuteQuery(dropScript);

        schema = Assert.Single(explorer.GetDatabaseStructure());
        Assert.Empty(schema.Tables);
        Assert.Empty(schema.Views);
    }

    [Fact]
    public void ChangesSqliteCannotMake_GiveCommentScriptsThatStillRun()
    {
        IMetadataExplorer explorer = GetExplorer(CreateDatabaseFile("unsupported.db", SampleSchema));
        TableMetadata child = explorer.GetTables("main").Single(t => t.TableName == "child");

        List<(UpdateScriptType Type, IMetadata Object, string Script)> parts = [];
        explorer.UpdateScriptPartCreated += (sender, type, metadataObject, script) => parts.Add((type, metadataObject, script));

        ColumnMetadata price = child.Columns.Single(c => c.ColumnName == "price");
        ConstraintMetadata check = child.Constraints.Single(c => c.ConstraintName == "ck_note");
        // Altering a column, adding a CHECK to an existing table and dropping a foreign key column
        // each come back as a comment script. The comment still carries the SQL it describes, as
        // the asserts on price and ck_note show.
        string[] scripts =
        [
            explorer.GenerateAlterScript(price),
            explorer.GenerateCreateScript(check),
            explorer.GenerateDropScript(child.Columns.Single(c => c.ColumnName == "parent_id")),
        ];

        Assert.All(scripts, script => Assert.StartsWith("-- SQLite: ", script));
        Assert.Contains("\"price\" REAL", scripts[0]);
        Assert.Contains("CONSTRAINT \"ck_note\" CHECK (note <> 'a)b')", scripts[1]);
        // Comment scripts still raise their parts: the first two events are the alter of price and
        // the create of ck_note.
        Assert.Equal(
            [(UpdateScriptType.AlterColumn, (IMetadata)price), (UpdateScriptType.CreateConstraint, check)],
            parts.Take(2).Select(p => (p.Type, p.Object)));

        // The base alter template puts GO between the drop and the create of the index.
        string alterIndex = explorer.GenerateAlterScript(child.Indexes.Single());
        Assert.Contains("GO", alterIndex);

        // ExecuteQuery must accept all four scripts, including the index script with GO in it.
        foreach (string script in scripts.Append(alterIndex))
        {
            explorer.ExecuteQuery(script);
        }

        TableMetadata childAfter = Assert.Single(explorer.GetDatabaseStructure()).Tables.Single(t => t.TableName == "child");
        // The table must be unchanged afterwards: the comment scripts do nothing, and the index is
        // dropped and recreated the same.
        Assert.True(child.Equals(childAfter));
    }
}
