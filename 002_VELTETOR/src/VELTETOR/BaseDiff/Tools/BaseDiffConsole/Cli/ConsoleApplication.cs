/*
 * Runs a command-line tool: the first argument names a registered command, later arguments are
 * bound by reflection to that command's properties, and help, errors and the version are printed
 * in color. AddCommands has to run before StartAsync, because StartAsync only finds commands
 * already in Commands. StartAsync first rejects unknown arguments through CheckUnknownOptions,
 * then binds each declared option through HandleFlag or HandleOption and ConvertToType, then
 * awaits Execute and returns its ExitCode. Any exception thrown after the empty-argument check
 * ends in HandleExceptionAsync, which prints the exception chain and yields -1.
 */
using System.Reflection;
using System.Text.RegularExpressions;

namespace VELTETOR.BaseDiff.Tools.BaseDiffConsole.Cli;

public class ConsoleApplication
{
    /// <summary>
    /// Registered commands, searched in list order by StartAsync; if two share a name, only the
    /// first one can be reached.
    /// </summary>
    public readonly List<ConsoleCommand> Commands = [];

    /// <summary>
    /// Creates every concrete <see cref="ConsoleCommand" /> of the assembly, attaches it to this
    /// application and registers it. A command's constructor and <see cref="ConsoleCommand.Attach" />
    /// declare its name and options, so a fault there stops the registration.
    /// </summary>
    public void AddCommands(Assembly assembly)
    {
        var commandTypes = assembly.GetTypes()
            .Where(type => type.IsClass && !type.IsAbstract && typeof(ConsoleCommand).IsAssignableFrom(type));

        foreach (var commandType in commandTypes)
        {
            var command = (ConsoleCommand)Activator.CreateInstance(commandType)!;
            command.Attach(this);
            Commands.Add(command);
        }
    }

    /// <summary>
    /// Only resets the console colors; no text is removed from the screen.
    /// </summary>
    public void WriteClearLines()
    {
        Console.ResetColor();
    }
    public void WriteEmptyLine()
    {
        Console.WriteLine();
    }

    /// <summary>
    /// The color is reset right after writing, so it does not carry over into later output.
    /// </summary>
    public void Write(string text, ConsoleColor color)
    {
        Console.ForegroundColor = color;
        Console.Write(text);
        Console.ResetColor();
    }

    public void WriteLine()
    {
        Console.WriteLine();
    }

    public void WriteLine(string text, ConsoleColor color)
    {
        Console.ForegroundColor = color;
        Console.WriteLine(text);
        Console.ResetColor();
    }

    /// <summary>
    /// Returns 0 for no arguments, for the general help and for command help, -1 for an unknown
    /// command or any caught exception, and otherwise the command's ExitCode.
    /// </summary>
    public async Task<int> StartAsync(string[] args, CancellationToken cancellationToken = default)
    {
        if (args == null || args.Length == 0)
        {
            WriteLine($"Kein Befehl bzw. keine Command-Line-Parameter übergeben.{Environment.NewLine}Geben Sie einen Befehl oder h für Hilfe ein.", ConsoleColor.Red);
            return 0;
        }

        try
        {
            // Command names match exactly and case-sensitively, unlike option keys; "h" counts as
            // the help request only when no command is named "h".
            var command = Commands.FirstOrDefault(c => c.Name == args[0]);
            if (command == null)
            {
                if (args[0] == "h")
                {
                    HandleCommands();
                    return 0;
                }
                else
                {
                    HandleCommand(args[0]);
                    return -1;
                }
            }

            // Only a second argument of exactly "h" shows command help; the remaining arguments
            // are then neither checked nor bound.
            if (args.Length > 1 && args[1] == "h")
            {
                HandleCommandOptions(command);
                return 0;
            }

            // Runs before any binding, so one unrecognised argument fails the whole run; a bare
            // positional value such as "foo" is also checked as a key and rejected unless some
            // option declares "foo".
            CheckUnknownOptions(args, command);

            foreach (var option in command.Options)
            {
                var prop = command.GetType().GetProperty(option.PropertyName);
                // Parameter lists alternative spellings separated by '|', for example "o|out"
                // gives the keys "o" and "out".
                var variations = option.Parameter.Split('|', StringSplitOptions.RemoveEmptyEntries);
                if (option.IsFlag)
                    HandleFlag(args, variations, prop, option, command);
                else
                    HandleOption(args, variations, prop, option, command);
            }

            await command.Execute(cancellationToken);
            return command.ExitCode;
        }
        catch (Exception ex)
        {
            return await HandleExceptionAsync(ex, cancellationToken);
        }
    }

    /// <summary>
    /// Scans every argument, the command name included, drops exactly one leading character from
    /// prefixed arguments and sets the property to true on the first case-insensitive match; a
    /// missing flag leaves the property untouched unless it is required.
    /// </summary>
    private void HandleFlag(string[] args, string[] variations, PropertyInfo prop, ConsoleOption o, ConsoleCommand cmd)
    {
        foreach (var arg in args)
        {
            if (arg.StartsWith(CliText.OptionPrefix))
            {
                var key = arg[1..];
                if (variations.Contains(key, StringComparer.OrdinalIgnoreCase))
                {
                    prop.SetValue(cmd, true);
                    return;
                }
            }
        }

        if (o.IsRequired)
        {
            throw new InvalidOperationException($"{CliText.MissingTokenPrefix}{Environment.NewLine}{o}");
        }
    }

    /// <summary>
    /// Takes the text before the first '=' as the key and everything after it as the value, so
    /// "path=a=b" binds "a=b"; an argument starting with '=' is skipped, and the first match wins
    /// over later repeats.
    /// </summary>
    private void HandleOption(string[] args, string[] variations, PropertyInfo prop, ConsoleOption o, ConsoleCommand cmd)
    {
        foreach (var arg in args)
        {
            var idx = arg.IndexOf('=');
            if (idx > 0)
            {
                var key = arg[..idx];
                if (variations.Contains(key, StringComparer.OrdinalIgnoreCase))
                {
                    var valueStr = arg[(idx + 1)..];
                    object convertedValue = ConvertToType(valueStr, o.PropertyType);
                    prop.SetValue(cmd, convertedValue);
                    return;
                }
            }
        }

        if (o.IsRequired)
        {
            throw new InvalidOperationException($"{CliText.MissingTokenPrefix}{Environment.NewLine}{o}");
        }
    }

    /// <summary>
    /// A prefixed argument uses its whole remainder as the key, while any other argument uses the
    /// text before the first '='; both are compared case-insensitively, the same way the binding
    /// does.
    /// </summary>
    private void CheckUnknownOptions(string[] args, ConsoleCommand cmd)
    {
        var knownArgs = cmd.Options
            .SelectMany(o => o.Parameter.Split('|', StringSplitOptions.RemoveEmptyEntries))
            .ToHashSet(StringComparer.OrdinalIgnoreCase);

        foreach (var arg in args.Skip(1))
        {
            var key = arg.StartsWith(CliText.OptionPrefix)
                ? arg[1..]
                : arg.Split('=', 2)[0];
            if (!knownArgs.Contains(key))
            {
                throw new InvalidOperationException($"{CliText.UnknownArgumentPrefix}{arg}");
            }
        }
    }

    /// <summary>
    /// A nullable target such as int? is converted as its underlying int; enum names are parsed
    /// ignoring case, so "fast" fits a member Fast, and a value that cannot be converted throws and
    /// ends in HandleExceptionAsync.
    /// </summary>
    private object ConvertToType(string value, Type targetType)
    {
        var underlying = Nullable.GetUnderlyingType(targetType) ?? targetType;
        object converted;
        if (underlying.IsEnum)
        {
            converted = Enum.Parse(underlying, value, true);
        }
        else
        {
            converted = Convert.ChangeType(value, underlying);
        }

        return converted;
    }

    /// <summary>
    /// Lists the commands sorted by name twice: first as plain names, then as their help
    /// invocations.
    /// </summary>
    protected virtual void HandleCommands()
    {
        WriteClearLines();

        Write("Version: ", ConsoleColor.White);
        WriteLine(GetVersionDisplay(), ConsoleColor.DarkGray);
        WriteEmptyLine();

        Write("Syntax: ", ConsoleColor.White);
        WriteLine(CliText.HelpSyntax, ConsoleColor.DarkGray);
        WriteEmptyLine();
        WriteEmptyLine();

        WriteLine("Folgende Befehle stehen zur Verfügung:", ConsoleColor.White);
        WriteEmptyLine();
        var commands = Commands.OrderBy(x => x.Name);
        foreach (var cmd in commands)
        {
            WriteLine(cmd.Name + CliText.CommandHelpSuffix, ConsoleColor.DarkGray);
        }
        WriteEmptyLine();
        WriteEmptyLine();

        WriteLine("Durch Eingabe von z.B.", ConsoleColor.White);
        WriteEmptyLine();
        WriteLine(CliText.ExampleCommand, ConsoleColor.DarkGray);
        WriteEmptyLine();
        WriteEmptyLine();

        WriteLine("werden die Befehlsparameter des entsprechenden Befehls angezeigt.", ConsoleColor.White);
        WriteEmptyLine();
        foreach (var cmd in commands)
        {
            WriteLine(CliText.HelpCommandPrefix + cmd.Name + CliText.HelpCommandSuffix, ConsoleColor.DarkGray);
        }
        WriteEmptyLine();
    }

    /// <summary>
    /// Prints the options in their declared order, followed by the command's optional advanced
    /// help.
    /// </summary>
    protected virtual void HandleCommandOptions(ConsoleCommand cmd)
    {
        WriteClearLines();

        Write("Version: ", ConsoleColor.White);
        WriteLine(GetVersionDisplay(), ConsoleColor.DarkGray);
        WriteEmptyLine();

        Write("Syntax: ", ConsoleColor.White);
        WriteLine(CliText.HelpCommandPrefix + cmd.Name + CliText.CommandHelpSuffix, ConsoleColor.DarkGray);
        WriteEmptyLine();
        WriteEmptyLine();

        WriteLine("Folgende Befehlsparameter stehen zur Verfügung:", ConsoleColor.White);
        WriteEmptyLine();
        foreach (var opt in cmd.Options)
            WriteLine(opt.ToString(), ConsoleColor.DarkGray);

        WriteAdvancedHelp(cmd);
    }

    private void WriteAdvancedHelp(ConsoleCommand cmd)
    {
        var advancedHelp = cmd.GetAdvancedHelp();
        if (string.IsNullOrWhiteSpace(advancedHelp))
        {
            return;
        }

        WriteEmptyLine();
        WriteEmptyLine();

        // Splitting on both Environment.NewLine and "\n" handles CRLF and LF text alike; empty
        // entries stay in and become blank output lines.
        foreach (var line in advancedHelp.Split(new[] { Environment.NewLine, "\n" }, StringSplitOptions.None))
        {
            if (string.IsNullOrEmpty(line))
            {
                WriteEmptyLine();
            }
            else if (IsSectionHeadingLine(line))
            {
                WriteLine(line, ConsoleColor.White);
            }
            else
            {
                WriteLine(line, ConsoleColor.DarkGray);
            }
        }

        WriteEmptyLine();
    }

    private void HandleCommand(string cmdName)
    {
        var cmdsString = string.Join(CliText.CommandNameSeparator, Commands.Select(x => x.Name).OrderBy(x => x));
        WriteLine(CliText.UnknownCommandPrefix + cmdName + CliText.UnknownCommandSuffix, ConsoleColor.Red);
        WriteLine(CliText.KnownCommandsPrefix + cmdsString, ConsoleColor.DarkGray);
        WriteLine(CliText.CommandSyntaxSuffix, ConsoleColor.DarkGray);
    }

    /// <summary>
    /// A line counts as a heading when its trimmed end is ':' and it contains no '=': "Beispiele:"
    /// is printed white, while "mode=fast:" stays gray.
    /// </summary>
    private static bool IsSectionHeadingLine(string line)
    {
        if (string.IsNullOrWhiteSpace(line))
            return false;

        return line.TrimEnd().EndsWith(':') && !line.Contains('=');
    }

    /// <summary>
    /// Walks the InnerException chain, prefixing each level with one more '&gt;': the outer
    /// exception gets no '&gt;', its inner one "&gt; ", the next "&gt;&gt; ".
    /// </summary>
    public virtual Task<int> HandleExceptionAsync(Exception ex, CancellationToken cancellationToken = default)
    {
        Exception? current = ex;
        var depth = 0;
        while (current != null)
        {
            WriteLine($"{new string('>', depth)} {current.GetType().Name}: {current.Message}", ConsoleColor.Red);
            current = current.InnerException;
            depth++;
        }
        return Task.FromResult(-1);
    }

    /// <summary>
    /// Reads the assembly that contains this class, which need not be the one passed to
    /// AddCommands; the informational version is tried before the assembly version.
    /// </summary>
    private string GetVersionDisplay()
    {
        var assembly = Assembly.GetExecutingAssembly();
        var infoVersion = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? string.Empty;
        var fileVersion = assembly.GetName().Version?.ToString() ?? string.Empty;
        return GetVersionDisplay(infoVersion, fileVersion);
    }

    /// <summary>
    /// "1.4.2+abc" yields "1.4.2"; without such a match, "1.4" parses with Build -1 and yields
    /// "1.4.0"; when both fail, "unbekannt" is returned.
    /// </summary>
    private string GetVersionDisplay(string? expression, string version)
    {
        var match = Regex.Match(expression ?? string.Empty, @"^(\d+)\.(\d+)\.(\d+)");
        if (match.Success)
        {
            return $"{match.Groups[1].Value}.{match.Groups[2].Value}.{match.Groups[3].Value}";
        }

        if (Version.TryParse(version, out var parsedVersion))
        {
            return $"{parsedVersion.Major}.{parsedVersion.Minor}.{Math.Max(parsedVersion.Build, 0)}";
        }

        return "unbekannt";
    }
}
