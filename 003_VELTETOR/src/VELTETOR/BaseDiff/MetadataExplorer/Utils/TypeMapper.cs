namespace VELTETOR.BaseDiff.MetadataExplorer.Utils
{
    /// <summary>
    /// A data type reduced to its base name, for example "character varying(50)" to
    /// "character varying".
    /// </summary>
    public record DataTypeMap(string Type);

    /// <summary>
    /// Sorts data types into the families that a column conversion treats differently.
    /// </summary>
    public static class TypeMapper
    {
        private static readonly string[] NumericOrLogicalTypes =
        [
            "smallint", "integer", "int", "int2", "int4", "int8", "bigint", "tinyint", "mediumint", "numeric", "decimal",
            "real", "float", "float4", "float8", "double", "double precision", "money", "number", "bit", "boolean", "bool"
        ];

        private static readonly string[] TextTypes =
        [
            "text", "character varying", "varchar", "character", "char", "bpchar", "nvarchar", "nchar", "ntext",
            "varchar2", "nvarchar2", "clob", "nclob", "tinytext", "mediumtext", "longtext", "citext", "name"
        ];

        public static DataTypeMap Map(string dataType)
        {
            string type = dataType?.Trim().ToLowerInvariant() ?? string.Empty;
            int bracket = type.IndexOf('(');

            return new DataTypeMap(bracket >= 0 ? type.Substring(0, bracket).Trim() : type);
        }

        public static bool IsNumericOrLogicalSource(string type) => NumericOrLogicalTypes.Contains(type);

        public static bool IsTextType(string type) => TextTypes.Contains(type);
    }
}
