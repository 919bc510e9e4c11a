/*
 * Prism region adapter that lets a StackPanel host a region by mirroring additions and removals in
 * the region's Views collection into the panel's Children.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Prism.Regions;

namespace CalsaTo.Integrations.Mvvm.Prism.Adapters
{
    public class StackPanelRegionAdapter : RegionAdapterBase<StackPanel>
    {
        public StackPanelRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, StackPanel regionTarget)
        {
            region.Views.CollectionChanged += (_, args) =>
            {
                // Only Add and Remove are handled; any other collection action leaves Children
                // unchanged.
                if (args.Action == NotifyCollectionChangedAction.Add)
                {
                    // Every view must be a FrameworkElement, or the foreach cast throws
                    // InvalidCastException.
                    foreach (FrameworkElement element in args.NewItems)
                    {
                        regionTarget.Children.Add(element);
                    }
                }

                if (args.Action == NotifyCollectionChangedAction.Remove)
                {
                    foreach (FrameworkElement element in args.OldItems)
                    {
                        regionTarget.Children.Remove(element);
                    }
                }
            };
        }

        /// <summary>
        /// With a SingleActiveRegion at most one view is active at a time, while every added view
        /// stays in the panel.
        /// </summary>
        protected override IRegion CreateRegion()
        {
            return new SingleActiveRegion();
        }
    }
}
