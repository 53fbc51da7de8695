/*
 * Checks how Equals on column, constraint and view metadata reacts to a single difference between
 * two objects. Each object is built against a PostgreSQL explorer whose MetadataOptions a lambda
 * sets. Every test compares the same pairs under a strict explorer and a lenient one, which shows
 * which option flags make Equals pass over which differences.
 */
using VELTETOR.BaseDiff.MetadataExplorer;
using VELTETOR.BaseDiff.MetadataExplorer.MetadataExplorers.Base;
using VELTETOR.BaseDiff.MetadataExplorer.Model;
using VELTETOR.BaseDiff.MetadataExplorer.Model.MetadataObjects;
using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;

namespace VELTETOR.MetadataExplorer.Tests
{
    /// <summary>
    /// The Equals rules of the metadata classes and the option flags they honour.
    /// </summary>
    public class MetadataEqualsTests
    {
        /// <summary>
        /// configure may be null, which leaves every option at its default.
        /// </summary>
        private static IMetadataExplorer Explorer(Action<MetadataOptions> configure = null)
        {
            var options = new MetadataOptions();
            configure?.Invoke(options);
            return MetadataExplorerFactory.GetMetadataExplorer(new DatabaseConnection { DatabaseType = DatabaseType.PostgreSQL, ServerName = "localhost", DatabaseName = "db" }, options);
        }

        /// <summary>
        /// Builds an integer column of app.t where only the name, default, collation and position
        /// can vary, so each pair in a test differs in exactly the one argument passed.
        /// </summary>
        private static ColumnMetadata Column(IMetadataExplorer explorer, string name = "Id", string columnDefault = null, string collation = null, int ordinalPosition = 1) =>
            new(explorer, "app", "t", name, "integer", false, columnDefault, collation, ordinalPosition, false, false);

        [Fact]
        public void Column_DifferencesCountUnlessTheirIgnoreFlagIsSet()
        {
            // Only the ordinal flag is set here, and it is set explicitly to false; the other
            // flags keep their defaults. The asserts below show that, under those defaults, a
            // changed default, a changed collation, a changed position and the case change from Id
            // to ID each make Equals false.
            var strict = Explorer(options => options.IgnoreTableColumnOrdinalPosition = false);
            Assert.True(Column(strict).Equals(Column(strict)));
            Assert.False(Column(strict).Equals(Column(strict, columnDefault: "0")));
            Assert.False(Column(strict).Equals(Column(strict, collation: "C")));
            Assert.False(Column(strict).Equals(Column(strict, ordinalPosition: 2)));
            Assert.False(Column(strict).Equals(Column(strict, name: "ID")));

            // With these four flags set, each of the four pairs that differed above compares
            // equal.
            var lenient = Explorer(options =>
            {
                options.IgnoreTableColumnsDefault = true;
                options.IgnoreTableColumnsCollation = true;
                options.IgnoreTableColumnOrdinalPosition = true;
                options.IgnoreCaseSensitivity = true;
            });
            Assert.True(Column(lenient).Equals(Column(lenient, columnDefault: "0")));
            Assert.True(Column(lenient).Equals(Column(lenient, collation: "C")));
            Assert.True(Column(lenient).Equals(Column(lenient, ordinalPosition: 2)));
            Assert.True(Column(lenient).Equals(Column(lenient, name: "ID")));
        }

        [Fact]
        public void Constraint_ColumnOrderIsIgnoredAndMssqlFlagsCanBeSkipped()
        {
            // Local factory for a foreign key from app.t to app.r(id) that varies only the column
            // list, the not-for-replication flag and the check status.
            ConstraintMetadata Constraint(IMetadataExplorer explorer, string columns, bool notForReplication, string checkStatus) =>
                new(explorer, "app", "t", "fk", columns, "FOREIGN KEY", null, "app", "r", "id", notForReplication, checkStatus);

            var strict = Explorer();
            // "a,b" and "b,a" compare equal, while "a,b" against "a" does not: the same names in
            // another order still match.
            Assert.True(Constraint(strict, "a,b", false, null).Equals(Constraint(strict, "b,a", false, null)));
            Assert.False(Constraint(strict, "a,b", false, null).Equals(Constraint(strict, "a", false, null)));
            Assert.False(Constraint(strict, "a", true, null).Equals(Constraint(strict, "a", false, null)));
            Assert.False(Constraint(strict, "a", false, "WITH NOCHECK").Equals(Constraint(strict, "a", false, "WITH CHECK")));

            var lenient = Explorer(options =>
            {
                options.SkipTableConstraintsIs_MSSQL_NotForReplication = true;
                options.SkipTableConstraints_MSSQL_CheckStatus = true;
            });
            // With both skip flags set, a pair that differs in both MSSQL fields compares equal.
            Assert.True(Constraint(lenient, "a", true, "WITH NOCHECK").Equals(Constraint(lenient, "a", false, "WITH CHECK")));
        }

        [Fact]
        public void Objects_InOtherSchemasMatchOnlyWithSkipSchemaName_AndLineEndsDoNotCount()
        {
            var strict = Explorer();
            // The definition uses CRLF. The next assert passes against LF only, while a change of
            // schema or of the literal from 1 to 2 makes Equals fail.
            var view = new ViewMetadata(strict, "app", "v", "SELECT 1\r\nFROM t");
            Assert.True(view.Equals(new ViewMetadata(strict, "app", "v", "SELECT 1\nFROM t")));
            Assert.False(view.Equals(new ViewMetadata(strict, "other", "v", "SELECT 1\r\nFROM t")));
            Assert.False(view.Equals(new ViewMetadata(strict, "app", "v", "SELECT 2\r\nFROM t")));

            // SkipSchemaName lets two views that differ only in schema compare equal.
            var skipSchema = Explorer(options => options.SkipSchemaName = true);
            Assert.True(new ViewMetadata(skipSchema, "app", "v", "x").Equals(new ViewMetadata(skipSchema, "other", "v", "x")));
        }
    }
}
