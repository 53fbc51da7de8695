/*
 * The two target SQL dialects a translation can convert into.
 */
namespace VELTETOR.BaseDiff.ScriptGenerator.AiAssist.Dialect;

public enum SqlDialectTranslation
{
    ToPostgreSql,
    ToMssql
}
