/*
 * Maps each of the two translation directions to the DatabaseType of its target dialect and throws
 * ArgumentOutOfRangeException for any other enum value.
 */
using System;

using VELTETOR.BaseDiff.MetadataExplorer.Model.Types;

namespace VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Dialect;

public static class SqlDialectTranslationTargets
{
    public static DatabaseType GetTargetDialect(SqlDialectTranslation target) =>
        target switch
        {
            SqlDialectTranslation.ToPostgreSql => DatabaseType.PostgreSQL,
            SqlDialectTranslation.ToMssql => DatabaseType.MSSQL,
            _ => throw new ArgumentOutOfRangeException(nameof(target), target, null),
        };
}
