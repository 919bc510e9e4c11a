/*
 * Prism region behavior that, once its region loses its region manager, removes from that manager
 * every other region whose host carries the same token. Two attached properties on the host
 * control drive it: ClearChildRegions opts a host in, and Token groups the parent region with
 * regions hosted in descendant elements. On attach it stores the token and current region manager
 * and watches the region's RegionManager property. A non-null change updates the stored manager; a
 * change to null detaches the behavior and clears the matching regions using the last stored
 * manager.
 */
using System;
using System.Linq;
using System.Windows;
using Prism.Regions;
using Prism.Regions.Behaviors;

namespace CalsaTo.Integrations.Mvvm.Prism.RegionBehaviors
{
    public class ClearChildRegionsRegionBehavior : RegionBehavior, IHostAwareRegionBehavior
    {
        public static readonly DependencyProperty ClearChildRegionsProperty =
            DependencyProperty.RegisterAttached("ClearChildRegions", typeof(bool), typeof(ClearChildRegionsRegionBehavior),
                new PropertyMetadata(false));

        /// <summary>
        /// Inherits passes one token down to descendant elements, so regions hosted inside a
        /// tokened control report the same token through GetRegionToken.
        /// </summary>
        public static readonly DependencyProperty TokenProperty = DependencyProperty.RegisterAttached("Token",
            typeof(string), typeof(ClearChildRegionsRegionBehavior), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// The behavior must be registered under this key; GetRegionToken finds other regions'
        /// instances through it.
        /// </summary>
        public const string BehaviorKey = nameof(ClearChildRegionsRegionBehavior);

        private string _regionToken;
        private IRegionManager _regionManagerStorage;

        /// <summary>
        /// OnAttach reads both attached properties from this control, so it must be set before the
        /// behavior is attached.
        /// </summary>
        public DependencyObject HostControl { get; set; }

        public static void SetToken(DependencyObject element, string value)
        {
            element.SetValue(TokenProperty, value);
        }

        public static string GetToken(DependencyObject element)
        {
            return (string)element.GetValue(TokenProperty);
        }

        public static void SetClearChildRegions(DependencyObject element, bool value)
        {
            element.SetValue(ClearChildRegionsProperty, value);
        }
        
        public static bool GetClearChildRegions(DependencyObject element)
        {
            return (bool)element.GetValue(ClearChildRegionsProperty);
        }

        protected override void OnAttach()
        {
            // Hosts that have not opted in detach at once; nothing was subscribed yet, so only the
            // stored manager is cleared.
            if (!GetClearChildRegions(HostControl))
            {
                Detach();
                return;
            }

            _regionToken = GetToken(HostControl);
            Region.PropertyChanged += Region_PropertyChanged;
            // The manager is captured now because, once the region loses it, Region.RegionManager
            // can no longer supply it.
            _regionManagerStorage = Region.RegionManager;
        }

        private void Region_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Region.RegionManager))
            {
                if (Region.RegionManager != null)
                {
                    _regionManagerStorage = Region.RegionManager;
                }
                else
                {
                    // Copied before Detach, because Detach sets the stored field to null.
                    var prevRegionManager = _regionManagerStorage;
                    Detach();
                    ClearNestedRegions(Region, prevRegionManager, _regionToken);
                }
            }
        }

        private static void ClearNestedRegions(IRegion region, IRegionManager regionManager, string regionToken)
        {
            // Throws if no manager was ever stored, for example when the region never had one.
            if (regionManager == null) throw new ArgumentNullException(nameof(regionManager));

            // A host that opts in must also set a non-blank Token, or clearing fails here.
            if (string.IsNullOrWhiteSpace(regionToken))
            {
                throw new ArgumentException(
                    $"{TokenProperty} should not be null or empty.", nameof(regionToken));
            }

            // The region itself is excluded, and the snapshot allows removing from Regions while
            // looping. Example: regions P(T), C1(T), C2(U) and R without the behavior, cleared
            // from P → only C1 is removed.
            var allRegions = regionManager.Regions.Where(r => !r.Equals(region)).ToList();
            foreach (var childRegion in allRegions)
            {
                var childRegionToken = GetRegionToken(childRegion);

                // Regions without this behavior or without a host yield null and are never
                // removed.
                if (!string.IsNullOrWhiteSpace(childRegionToken) && childRegionToken == regionToken)
                {
                    regionManager.Regions.Remove(childRegion.Name);
                }
            }
        }

        private static string GetRegionToken(IRegion region)
        {
            string childRegionToken = null;
            if (region.Behaviors.ContainsKey(BehaviorKey))
            {
                // The value stored under BehaviorKey is assumed to be this type; anything else
                // throws InvalidCastException.
                var regionBehavior = (ClearChildRegionsRegionBehavior)region.Behaviors[BehaviorKey];
                if (regionBehavior.HostControl != null)
                    childRegionToken = GetToken(regionBehavior.HostControl);
            }
            return childRegionToken;
        }

        /// <summary>
        /// Unsubscribes so that one loss of the region manager clears child regions only once.
        /// </summary>
        private void Detach()
        {
            _regionManagerStorage = null;
            Region.PropertyChanged -= Region_PropertyChanged;
        }
    }
}
