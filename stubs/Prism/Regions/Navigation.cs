// Stand-in for the Prism library, written from the calls the project makes (not the real library).
using System;
using Prism.Common;

namespace Prism.Regions;

public class NavigationParameters : ParametersBase
{
}

public class NavigationContext(IRegionNavigationService navigationService, NavigationParameters parameters)
{
    public IRegionNavigationService NavigationService { get; } = navigationService;

    public NavigationParameters Parameters { get; } = parameters;
}

/// <summary>A view, or its view model, that is told when it is navigated to and from.</summary>
public interface INavigationAware
{
    void OnNavigatedTo(NavigationContext navigationContext);

    bool IsNavigationTarget(NavigationContext navigationContext);

    void OnNavigatedFrom(NavigationContext navigationContext);
}

/// <summary>KeepAlive = false removes the view from its region when it is navigated from.</summary>
[AttributeUsage(AttributeTargets.Class)]
public class RegionMemberLifetimeAttribute : Attribute
{
    public bool KeepAlive { get; set; } = true;
}
