/*
 * Checks gating SQL dialect translation: whether a compare project has both metadata explorers,
 * and whether a target dialect is handled.
 */
using VELTETOR.BaseDiff.ScriptGenerator;
using VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Dialect;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.Infrastructure;

public static class SqlDialectTranslationUi
{
    /// <summary>
    /// A null project yields false through the null-conditional.
    /// </summary>
    public static bool HasCompareProject(ICompareProject? project)
    {
        return project?.SourceMetadataExplorer is not null && project.DestinationMetadataExplorer is not null;
    }

    public static bool IsSupportedTarget(SqlDialectTranslation target)
    {
        return target is SqlDialectTranslation.ToPostgreSql or SqlDialectTranslation.ToMssql;
    }
}
