namespace App;

/// <summary>
/// Names the program shows and uses for its folders.
/// </summary>
internal static class Loc
{
    /// <summary>
    /// The program's name; also the name of its settings folder.
    /// </summary>
    public static string AppName => VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.AppInfo.APPLICATION_NAME;
}
