namespace VELTETOR.BaseDiff.Tools.BaseDiffConsole;

/// <summary>
/// Constants shared by the console commands.
/// </summary>
public static class CONSTANTS
{
    public const string STR_EMPTY = "";
}
