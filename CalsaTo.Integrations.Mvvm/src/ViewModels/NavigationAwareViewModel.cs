using Prism.Mvvm;
using Prism.Regions;

namespace CalsaTo.Integrations.Mvvm.ViewModels;

/// <summary>
/// Base for region views that load nothing on navigation. Whether an existing instance is reused
/// is fixed at construction, and the navigation callbacks do nothing unless overridden.
/// </summary>
public abstract class NavigationAwareViewModel : BindableBase, INavigationAware
{
  private readonly bool _isNavigationTarget;

  protected NavigationAwareViewModel(bool isNavigationTarget)
  {
    _isNavigationTarget = isNavigationTarget;
  }

  public virtual void OnNavigatedTo(NavigationContext navigationContext)
  {
  }

  public virtual void OnNavigatedFrom(NavigationContext navigationContext)
  {
  }

  public bool IsNavigationTarget(NavigationContext navigationContext) => _isNavigationTarget;
}
