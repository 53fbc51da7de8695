namespace VELTETOR.BaseDiff.Tools.BaseDiffConsole.Cli;

/// <summary>
/// Type checks used when binding options to command properties.
/// </summary>
internal static class TypeUtils
{
    /// <summary>
    /// True when the type can hold null: a reference type or a <see cref="Nullable{T}" />.
    /// </summary>
    public static bool IsNullable(Type type)
    {
        return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
    }

    /// <summary>
    /// The value type behind a <see cref="Nullable{T}" /> (int for int?); any other type as it is.
    /// </summary>
    public static Type? GetUnderlyingType(Type? type)
    {
        if (type == null)
            return null;

        return Nullable.GetUnderlyingType(type) ?? type;
    }
}
