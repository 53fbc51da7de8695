/*
 * Gives each test a PostgreSQL database of its own. The constructor creates it through the
 * server's "postgres" database and can run setup SQL in it. Connection points the application's
 * DatabaseConnection at it, and Dispose drops it. Every statement runs on a fresh unpooled
 * connection that closes straight after, so the helper itself never keeps a session open on the
 * test database.
 */
using Npgsql;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;

namespace VELTETOR.Tests.Shared
{
    /// <summary>
    /// A PostgreSQL database of its own for one test, created on the server that .ci/run starts
    /// (connection from VELTETOR_PG) and dropped at the end.
    /// </summary>
    internal sealed class PgTestDatabase : IDisposable
    {
        /// <summary>
        /// Two schemas with tables (primary, foreign, unique and check constraints), an index, a
        /// trigger and its function, a function, a procedure and a view.
        /// </summary>
        public const string SampleSchema = """
            CREATE SCHEMA sales;
            CREATE SCHEMA stock;
            CREATE TABLE sales.customer (
                id integer NOT NULL,
                name character varying(100) NOT NULL,
                email character varying(200),
                credit numeric(10,2) DEFAULT 0 NOT NULL,
                CONSTRAINT customer_pk PRIMARY KEY (id),
                CONSTRAINT customer_email_uq UNIQUE (email),
                CONSTRAINT customer_credit_ck CHECK (credit >= 0)
            );
            CREATE TABLE stock.item (
                id integer NOT NULL,
                customer_id integer,
                title text NOT NULL,
                CONSTRAINT item_pk PRIMARY KEY (id),
                CONSTRAINT item_customer_fk FOREIGN KEY (customer_id) REFERENCES sales.customer (id)
            );
            CREATE INDEX item_title_ix ON stock.item (title);
            CREATE FUNCTION stock.item_touch() RETURNS trigger LANGUAGE plpgsql AS $f$ BEGIN NEW.title := trim(NEW.title); RETURN NEW; END; $f$;
            CREATE TRIGGER item_touch_tr BEFORE INSERT OR UPDATE ON stock.item FOR EACH ROW EXECUTE FUNCTION stock.item_touch();
            CREATE FUNCTION sales.customer_count() RETURNS integer LANGUAGE sql AS $f$ SELECT count(*)::integer FROM sales.customer $f$;
            CREATE PROCEDURE sales.reset_credit(p_id integer) LANGUAGE sql AS $f$ UPDATE sales.customer SET credit = 0 WHERE id = p_id $f$;
            CREATE VIEW sales.customer_items AS SELECT c.name, i.title FROM sales.customer c JOIN stock.item i ON i.customer_id = c.id;
            """;

        /// <summary>
        /// A new builder is made on each access, so the Database and Pooling changes in ExecuteOn
        /// never carry over to later callers. The fallback applies only when VELTETOR_PG is unset.
        /// </summary>
        public static NpgsqlConnectionStringBuilder ServerConnectionString =>
            new(Environment.GetEnvironmentVariable("VELTETOR_PG") ?? "Host=127.0.0.1;Port=5432;Username=veltetor;Password=veltetor");

        /// <summary>
        /// Guid "N" format gives 32 lowercase hex digits, so a name looks like "vt_3f2a9c01b7de".
        /// It starts with a letter and has no upper case, which lets it appear unquoted in CREATE
        /// and DROP DATABASE.
        /// </summary>
        public string Name { get; } = "vt_" + Guid.NewGuid().ToString("N")[..12];

        public PgTestDatabase(string sql = null)
        {
            // This runs against "postgres" because the new database does not exist yet.
            ExecuteOn("postgres", $"CREATE DATABASE {Name}");
            if (sql != null)
            {
                // A null sql leaves the database empty; a multi-statement text such as
                // SampleSchema goes in one command.
                Execute(sql);
            }
        }

        public DatabaseConnection Connection
        {
            get
            {
                // Each call copies host, port and credentials from the server connection; only the
                // database name differs.
                var server = ServerConnectionString;
                return new DatabaseConnection
                {
                    DatabaseType = DatabaseType.PostgreSQL,
                    ServerName = server.Host,
                    Port = (uint)server.Port,
                    Login = server.Username,
                    Password = server.Password,
                    DatabaseName = Name,
                };
            }
        }

        public void Execute(string sql) => ExecuteOn(Name, sql);

        private static void ExecuteOn(string database, string sql)
        {
            var builder = ServerConnectionString;
            builder.Database = database;
            // With pooling off, disposing the connection ends the session instead of parking it in
            // a pool.
            builder.Pooling = false;
            using var connection = new NpgsqlConnection(builder.ConnectionString);
            connection.Open();
            using var command = new NpgsqlCommand(sql, connection);
            command.ExecuteNonQuery();
        }

        public void Dispose()
        {
            // Pooled connections opened in this process, for example by the code under test, are
            // closed first. WITH (FORCE) then ends any session still attached, so the drop does
            // not fail on a busy database.
            NpgsqlConnection.ClearAllPools();
            ExecuteOn("postgres", $"DROP DATABASE IF EXISTS {Name} WITH (FORCE)");
        }
    }
}
