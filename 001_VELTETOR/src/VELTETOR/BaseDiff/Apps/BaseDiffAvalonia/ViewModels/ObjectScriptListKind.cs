/*
 * Four list kinds plus None, which is first and so the default value.
 */
namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.ViewModels;

public enum ObjectScriptListKind
{
    None,
    ExistsInBoth,
    ExistsInSource,
    ExistsInDestination,
    SameInBoth
}
