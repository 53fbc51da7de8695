using System.IO;
using System.Runtime.CompilerServices;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure;

public static class AppDiagnostics
{
    /// <summary>
    /// Names the calling method for log entries and argument checks, as "Class.Method".
    /// </summary>
    public static string MsgForCurrentMethod([CallerMemberName] string memberName = "", [CallerFilePath] string filePath = "")
    {
        return $"{Path.GetFileNameWithoutExtension(filePath)}.{memberName}";
    }
}
