/*
 * The kinds of database object a script can describe, numbered from 1.
 */
namespace VELTETOR.BaseDiff.ScriptGenerator.Model.Types;

public enum ObjectScriptType
{
    TABLE = 1,
    FUNCTION = 2,
    STORED_PROCEDURE = 3,
    VIEW = 4
}
