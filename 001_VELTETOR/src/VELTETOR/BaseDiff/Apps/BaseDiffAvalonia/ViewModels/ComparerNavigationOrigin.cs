/*
 * Four navigation origins; None comes first, so it is the default value.
 */
namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.ViewModels;

public enum ComparerNavigationOrigin
{
    None,
    SourceTree,
    DestinationTree,
    RightList
}
