/*
 * Lets Prism region navigation show a WinForms control. The caller's control type is checked, then
 * carried as a navigation parameter to the view named WinFormHost. The receiving side reads that
 * type back out of the navigation context. Both methods use the same parameter key, which keeps
 * the sender and the reader in step.
 */
using System;
using System.Windows.Forms;

using CalsaTo.Integrations.Mvvm.Prism.Regions;
using CalsaTo.Integrations.WinFormsIntegration.Views;

using Prism.Regions;

namespace CalsaTo.Integrations.WinFormsIntegration.Extensions
{
    public static class WinFormsNavigationExtensions
    {
        private const string WinFormControlType = "WinFormControlType";

        public static void RequestNavigateWinForms(this IControllerRegionManager regionManager, string regionName, Type controlType)
        {
            // IsSubclassOf excludes the type itself, so typeof(Control) is rejected and only types
            // derived from it pass.
            if (!controlType.IsSubclassOf(typeof(Control)))
                throw new ArgumentException($"Parameter '{nameof(controlType)}' must be WinForms control.", nameof(controlType));

            var navParams = new NavigationParameters
            {
                { WinFormControlType, controlType }
            };

            regionManager.RequestNavigate(regionName, nameof(WinFormHost), navParams);
        }

        public static Type GetControlType(this NavigationContext navigationContext)
        {
            if (navigationContext.Parameters[WinFormControlType] is not Type controlType)
                throw new ArgumentException("Child control must be set as parameter with the key 'WinFormControlType'.");

            return controlType;
        }
    }
}
