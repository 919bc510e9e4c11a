/*
 * Prism region adapter for a TabControl. Each view added to the region is wrapped in a new TabItem
 * that uses the view's DataContext as both header and DataContext. An optional TabItem style is
 * read from the TabsContainer attached property on the view's Content. When a view is removed, the
 * TabItem whose Content is that view is found and removed.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CalsaTo.Integrations.Mvvm.AttachedProperties;
using Prism.Regions;

namespace CalsaTo.Integrations.Mvvm.Prism.Adapters
{
    public class TabControlRegionAdapter : RegionAdapterBase<TabControl>
    {
        public TabControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, TabControl regionTarget)
        {
            region.Views.CollectionChanged += (sender, args) =>
            {
                if (args.Action == NotifyCollectionChangedAction.Add)
                {
                    // Added views must be ContentControl instances, because Content is read below.
                    foreach (ContentControl element in args.NewItems)
                    {
                        var tab = new TabItem
                        {
                            Content = element, 
                            Header = element.DataContext,
                            DataContext = element.DataContext
                        };

                        // The style is looked up on the view's Content, not on the view itself,
                        // and the cast throws if that Content is not a DependencyObject.
                        var tabStyle = TabsContainer.GetTabItemStyle((DependencyObject)element.Content);
                        // Without an attached style the tab keeps the TabControl's default TabItem
                        // style.
                        if (tabStyle != null)
                        {
                            tab.Style = tabStyle;
                        }

                        regionTarget.Items.Add(tab);
                    }
                }

                if (args.Action == NotifyCollectionChangedAction.Remove)
                {
                    foreach (FrameworkElement item in args.OldItems)
                    {
                        // Tabs are matched by Content equality with the removed view; a view with
                        // no matching tab is skipped.
                        var tab = regionTarget.Items.OfType<TabItem>().FirstOrDefault(n => Equals(n.Content, item));

                        if (tab != null)
                        {
                            regionTarget.Items.Remove(tab);
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Only one view of the region can be active at a time.
        /// </summary>
        protected override IRegion CreateRegion()
        {
            return new SingleActiveRegion();
        }
    }
}
