/*
 * Adds a named view to a region, then hands parameters to the view or its view model, whichever
 * implements ISupportParameters<TParameter>, and returns that implementer.
 */
using System;
using CalsaTo.Integrations.Mvvm.Prism.Regions;
using Prism.Common;

namespace CalsaTo.Integrations.Mvvm.Prism.Extensions
{
    public static class RegionManagerExtensions
    {
        public static T AddToRegionWithParameters<T, TParameter>(this IControllerRegionManager regionManager, string regionName, string viewName, TParameter parameters)
            where T : class, ISupportParameters<TParameter>
        {
            regionManager.AddToRegionWithName(regionName, viewName);
            // The view is fetched back from the region by the same name it was added under.
            var viewOrViewModel = regionManager.Regions[regionName].GetView(viewName);
            var implementer = MvvmHelpers.GetImplementerFromViewOrViewModel<T>(viewOrViewModel);

            // When neither the view nor its view model implements T, this throws after the view
            // has already been added to the region.
            if (implementer is null)
                throw new ArgumentException("View Or ViewModel is not implementer of T.");

            implementer.SetParameters(parameters);
            return implementer;
        }
    }
}
