/*
 * Abstract base that gives view models ObservableObject's property-change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace VELTETOR.BaseDiff.Apps.BaseDiffAvalonia.ViewModels;

public abstract class ViewModelBase : ObservableObject
{
}
