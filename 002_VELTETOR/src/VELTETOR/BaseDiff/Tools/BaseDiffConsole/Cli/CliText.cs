namespace VELTETOR.BaseDiff.Tools.BaseDiffConsole.Cli;

/// <summary>
/// Fixed texts of the command-line parser and its help output.
/// </summary>
public static class CliText
{
    /// <summary>
    /// One character that marks a flag ("-silent"); options are written as key=value without it.
    /// </summary>
    public const string OptionPrefix = "-";

    public const string MissingTokenPrefix = "Ein erforderlicher Befehlsparameter fehlt:";
    public const string UnknownArgumentPrefix = "Unbekannter Befehlsparameter: ";

    public const string HelpSyntax = "BaseDiffConsole <Befehl> [-Schalter] [Parameter=Wert] ...";
    public const string CommandHelpSuffix = " [-Schalter] [Parameter=Wert] ...";
    public const string ExampleCommand = "BaseDiffConsole <Befehl> h";
    public const string HelpCommandPrefix = "BaseDiffConsole ";
    public const string HelpCommandSuffix = " h";

    public const string UnknownCommandPrefix = "Unbekannter Befehl: '";
    public const string UnknownCommandSuffix = "'.";
    public const string KnownCommandsPrefix = "Verfügbare Befehle: ";
    public const string CommandNameSeparator = ", ";
    public const string CommandSyntaxSuffix = "Geben Sie h für Hilfe oder <Befehl> h für die Befehlsparameter ein.";

    /// <summary>
    /// Appended to the help line of a required option.
    /// </summary>
    public const string RequiredOptionSuffix = " (erforderlich)";
}
