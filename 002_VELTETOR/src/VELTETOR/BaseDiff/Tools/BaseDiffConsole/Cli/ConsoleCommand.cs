using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text;
using App.Strings;

namespace VELTETOR.BaseDiff.Tools.BaseDiffConsole.Cli;

/// <summary>
/// Represents a console command that can be executed from the command line.
/// Commands are instantiated and registered by the <see cref="ConsoleApplication" />.
/// </summary>
public abstract class ConsoleCommand
{
    public abstract string Description { get; }

    /// <summary>
    /// Called by <see cref="ConsoleApplication" /> when the command is executed.
    /// Your command logic should be implemented here.
    /// </summary>
    protected abstract Task ExecuteAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// The name of the console command as specified by the application. Use this officially-declared name to compare with the command-line arguments.
    /// </summary>
    public string Name { get; private set; } = null!;

    /// <summary>
    /// The exit code for the command. This should be set by the command logic when it is executed.
    /// </summary>
    public int ExitCode { get; protected set; }

    /// <summary>
    /// The application this command is attached to.
    /// </summary>
    public ConsoleApplication Application { get; private set; } = null!;

    /// <summary>
    /// The options and flags declared by this command.
    /// </summary>
    public readonly List<ConsoleOption> Options = new List<ConsoleOption>();

    internal void Attach(ConsoleApplication app)
    {
        //  Already initialized
        if (Application != null) return;
        Application = app;
        // The command name is derived from the class name by a string replacement, so renaming the
        // class changes the name users type.
        Name = GetType().Name.Replace(StringTable.GetString48(), StringTable.GetString49());
        // Runs after Application and Name are set, so overrides can rely on both and declare
        // options here.
        Initialized();
    }

    /// <summary>
    /// Hook for declaring flags and options once the command is attached.
    /// </summary>
    protected virtual void Initialized()
    {
    }

    /// <summary>
    /// Adds a flag (switch) to the command.
    /// </summary>
    /// <param name="parameter">The name of the flag parameter. This should match the parameter name with which the user will call the command.</param>
    /// <param name="description">The description of what the flag does, for help text output.</param>
    /// <param name="propertyName">The name of the property on the command class to bind to the flag's value when it's specified.</param>
    /// <exception cref="ArgumentException"></exception>
    /// <exception cref="InvalidOperationException"></exception>
    /// <returns>The created <see cref="ConsoleOption" /> instance.</returns>
    [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
    public ConsoleOption AddFlag(string parameter, string description, string propertyName)
    {
        if (string.IsNullOrWhiteSpace(propertyName))
            throw new ArgumentException(StringTable.GetString50());

        // Only public instance properties can be bound, so the binder can later set them by name.
        // A missing property fails at declaration time instead of at parse time.
        if(GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance) == null)
            throw new InvalidOperationException($"{StringTable.GetString51()}{GetType().FullName}{StringTable.GetString52()}{propertyName}{StringTable.GetString38()}");
        
        // A repeated flag returns the existing option as is, even if that option was declared with
        // a different property or as a typed option.
        if (Options.Any(x => x.Parameter == parameter))
            return Options.First(x => x.Parameter == parameter);

        // Flags are always bool, marked as flags and never required.
        var option = new ConsoleOption(parameter, description, propertyName, typeof(bool), true, false);
        Options.Add(option);
        return option;
    }

    /// <summary>
    /// Adds a command-line option that accepts a value.
    /// </summary>
    /// <typeparam name="T">The type of value expected for the option.</typeparam>
    /// <param name="parameter">The option name as it appears on the command line (e.g., "--output").</param>
    /// <param name="description">A brief description of the option's purpose.</param>
    /// <param name="propertyName">The name of the property on the command class to bind to the option's value.</param>
    /// <returns>The created <see cref="ConsoleOption" /> instance.</returns>
    /// <exception cref="InvalidOperationException">
    ///     Thrown if the specified property does not exist on the command type,
    ///     if attempting to assign a nullable value to a non-nullable property,
    ///     or if the property type does not match the specified option type.
    /// </exception>
    [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
    public ConsoleOption AddOption<T>(string parameter, string description, string propertyName)
    {
        // The property name is checked here because the private overload assumes it is non-blank
        // before reflecting on it.
        ArgumentException.ThrowIfNullOrWhiteSpace(propertyName, StringTable.GetString53());
        return AddOption<T>(parameter, description, false, propertyName);
    }

    /// <summary>
    /// Adds a required command-line option to the current command, associating it with a property on the command object
    /// </summary>
    /// <typeparam name="T">The type of the option's value.</typeparam>
    /// <param name="parameter">The parameter name for the option as it appears on the command line.</param>
    /// <param name="description">A brief description of the option's purpose.</param>
    /// <param name="propertyName">The name of the property on the command object to bind the option value.</param>
    /// <returns>The created <see cref="ConsoleOption"/> instance.</returns>
    /// <exception cref="InvalidOperationException">
    ///     Thrown if the specified property does not exist on the command type,
    ///     if attempting to assign a nullable value to a non-nullable property,
    ///     or if the property type does not match the specified option type.
    /// </exception>
    [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
    public ConsoleOption AddRequiredOption<T>(string parameter, string description, string propertyName)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(propertyName, StringTable.GetString53());
        return AddOption<T>(parameter, description, true, propertyName);
    }

    /// <summary>
    /// Adds a command-line option to the current command, defining its parameter, description, and required status.
    /// </summary>
    /// <param name="parameter">The name of the parameter used to invoke the option from the command line.</param>
    /// <param name="description">A brief description of the option's purpose, shown in help text.</param>
    /// <param name="required">True if the option is required; otherwise, false.</param>
    /// <typeparam name="T">
    /// The type of value the option accepts. Use <see cref="string"/> for text values,
    /// <see cref="bool"/> for Flags, or numeric types for values.
    /// </typeparam>
    /// <param name="propertyName">The name of the property on the command class to bind to the option's value.</param>
    /// <returns>The created <see cref="ConsoleOption"/> instance.</returns>
    [RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
    private ConsoleOption AddOption<T>(string parameter, string description, bool required, string propertyName)
    {
        PropertyInfo? property = GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
        if (property == null)
            throw new InvalidOperationException($"{StringTable.GetString51()}{GetType().FullName}{StringTable.GetString52()}{propertyName}{StringTable.GetString38()}");
        // A nullable option type may only bind to a nullable property, since a missing value could
        // otherwise not be stored. The reverse is allowed: a non-nullable T may bind to a nullable
        // property.
        if (TypeUtils.IsNullable(typeof(T)) && !TypeUtils.IsNullable(property.PropertyType))
            throw new InvalidOperationException($"{StringTable.GetString54()}{parameter}{StringTable.GetString55()}{GetType().FullName}{StringTable.GetString44()}{propertyName}{StringTable.GetString56()}");
        Type? envType = TypeUtils.GetUnderlyingType(typeof(T));
        // The option's value type must be assignable from the property's underlying type, so a T
        // of object accepts any property. A null underlying type for T is rejected here.
        if (envType == null || !envType.IsAssignableFrom(TypeUtils.GetUnderlyingType(property.PropertyType)))
            throw new InvalidOperationException($"{StringTable.GetString57()}{GetType().FullName}{StringTable.GetString44()}{propertyName}{StringTable.GetString58()}{typeof(T)}{StringTable.GetString38()}");
        // Declaring the same parameter twice returns the first option unchanged, so a later call's
        // description, type, property and required flag are silently ignored. The property checks
        // above still run first and can throw even for a duplicate.
        if (Options.Any(x => x.Parameter == parameter))
            return Options.First(x => x.Parameter == parameter);

        var option = new ConsoleOption(parameter, description, propertyName, typeof(T), false, required);
        Options.Add(option);
        return option;
    }
    
    public string? GetAdvancedHelp()
    {
        StringBuilder sb = new StringBuilder();
        AppendAdvancedHelp(sb);

        // Trailing blank lines from section gaps are trimmed; a command that appends nothing, or
        // only whitespace, yields null so callers can skip the advanced section.
        var text = sb.ToString().TrimEnd();
        
        if (string.IsNullOrWhiteSpace(text) == false)
            return text;
        
        return null;
    }
    
    /// <summary>
    /// Override to add sections with the AppendHelp helpers; the default adds nothing, so
    /// GetAdvancedHelp returns null.
    /// </summary>
    protected virtual void AppendAdvancedHelp(StringBuilder sb)
    {
    }

    protected string HelpSyntax(string suffix = "")
    {
        // With a suffix, a separator is placed on both sides of the name; without one, a different
        // prefix is used and nothing follows the name.
        if (!string.IsNullOrEmpty(suffix))
            return $"{StringTable.GetString0()}{StringTable.GetString41()}{Name}{StringTable.GetString41()}{suffix}";
        
        return StringTable.GetString31() + Name;
    }

    protected static void AppendHelpSectionGap(StringBuilder sb)
    {
        // No gap before the first section, so help text never starts with blank lines.
        if (sb.Length == 0)
            return;
        
        // Two line breaks leave one blank line after the preceding content's own trailing newline.
        sb.AppendLine();
        sb.AppendLine();
    }
    
    protected static void AppendHelpSection(StringBuilder sb, string title, params string[] contentLines)
    {
        AppendHelpSectionGap(sb);
        // Any trailing colons are trimmed before exactly one is added, so "Usage" and "Usage:"
        // both render as "Usage:".
        sb.AppendLine($"{title.TrimEnd(':')}:");
        sb.AppendLine();
        foreach (var line in contentLines)
        {
            sb.AppendLine(line);
        }
    }
    
    protected static void AppendHelpExamplesSection(StringBuilder sb, string title, Action<StringBuilder> appendSubsections)
    {
        AppendHelpSectionGap(sb);
        sb.AppendLine($"{title.TrimEnd(':')}:");
        appendSubsections(sb);
    }
    
    protected static void AppendHelpExampleSubsection(StringBuilder sb, string title, bool prependGap, params string[] lines)
    {
        // Callers pass false for the first subsection so it sits directly under the examples
        // title.
        if (prependGap)
            sb.AppendLine();
        // Subsection titles and their lines use different prefixes from the string table to give
        // the two indentation levels.
        sb.Append(StringTable.GetString60()).AppendLine($"{title.TrimEnd(':')}:");
        foreach (var line in lines)
        {
            sb.Append(StringTable.GetString61()).AppendLine(line);
        }
    }
    
    /// <summary>
    /// Public entry point used by the application; it only forwards to the protected ExecuteAsync
    /// so subclasses cannot be invoked directly from outside.
    /// </summary>
    public async Task Execute(CancellationToken cancellationToken = default)
    {
        await ExecuteAsync(cancellationToken);
    }
}
