// Stand-in for the Prism library, written from the calls the project makes (not the real library).
using System;
using System.Collections.Generic;

namespace Prism.Mvvm;

/// <summary>The view model type registered for each view type.</summary>
public static class ViewModelLocationProvider
{
    private static readonly Dictionary<Type, Type> ViewModelTypes = new();

    public static void Register<TView, TViewModel>() => ViewModelTypes[typeof(TView)] = typeof(TViewModel);

    public static Type GetViewModelType(Type viewType) => ViewModelTypes.TryGetValue(viewType, out var viewModelType) ? viewModelType : null;
}
