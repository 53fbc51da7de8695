namespace VELTETOR.BaseDiff.Tools.BaseDiffConsole.Cli;

/// <summary>
/// A flag or option declared by a <see cref="ConsoleCommand" /> and bound to one of its
/// properties. Its <see cref="ToString" /> is the option's line in the command help.
/// </summary>
public class ConsoleOption
{
    /// <summary>
    /// The key as the user types it; alternative spellings are separated by '|', e.g. "s|source".
    /// </summary>
    public string Parameter { get; }

    public string Description { get; }

    /// <summary>
    /// The public instance property of the command that receives the value.
    /// </summary>
    public string PropertyName { get; }

    /// <summary>
    /// The type the value is converted to; bool for flags.
    /// </summary>
    public Type PropertyType { get; }

    /// <summary>
    /// A flag is written with <see cref="CliText.OptionPrefix" /> and takes no value.
    /// </summary>
    public bool IsFlag { get; }

    public bool IsRequired { get; }

    public ConsoleOption(string parameter, string description, string propertyName, Type propertyType, bool isFlag, bool isRequired)
    {
        Parameter = parameter;
        Description = description;
        PropertyName = propertyName;
        PropertyType = propertyType;
        IsFlag = isFlag;
        IsRequired = isRequired;
    }

    /// <summary>
    /// The help line: every spelling of the key as it is typed ("-key" for a flag, "key=&lt;Type&gt;"
    /// for an option), then the description and, for a required option, a marker.
    /// </summary>
    public override string ToString()
    {
        var valueType = TypeUtils.GetUnderlyingType(PropertyType)?.Name;
        var keys = Parameter.Split('|', StringSplitOptions.RemoveEmptyEntries)
            .Select(key => IsFlag ? $"{CliText.OptionPrefix}{key}" : $"{key}=<{valueType}>");

        var usage = string.Join(", ", keys);
        var line = $"  {usage,-30} {Description}";

        return IsRequired ? line + CliText.RequiredOptionSuffix : line;
    }
}
