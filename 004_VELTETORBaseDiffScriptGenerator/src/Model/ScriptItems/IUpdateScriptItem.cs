/*
 * Contract for one entry of an update script, holding its activation flags, its names and its
 * script text.
 */
namespace VELTETOR.BaseDiff.ScriptGenerator.Model.ScriptItems;

public interface IUpdateScriptItem
{
    bool IsActive { get; set; }
    bool IsActiveOrFoundInDatabase { get; set; }
    string Title { get; }
    string SchemaName { get; }
    string ObjectFullname { get; }
    /// <summary>
    /// The script is read-only here, while its generated and custom variants can be set.
    /// </summary>
    string UpdateScript { get; }
    string UpdateScriptGenerated { get; set; }
    string UpdateScriptCustom { get; set; }
}
