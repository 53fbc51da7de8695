/*
 * How an object compares between the source and destination databases.
 */
namespace VELTETOR.BaseDiff.ScriptGenerator.Model.Types;

public enum ObjectScriptStatus
{
    ExistsInBothAndDifferent = 1,
    ExistsOnlyInSource = 2,
    ExistsOnlyInDestination = 3,
    ExistsInBothAndEqual = 4
}
