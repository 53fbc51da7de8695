namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia;

public static class Constants
{
    /// <summary>
    /// Extension of a saved compare project, with its leading dot.
    /// </summary>
    public const string ProjectFileExtension = AppInfo.COMPARE_PROJECT_FILE_EXTENSION;
}
