using CalsaTo.Integrations.Mvvm.Prism.Regions;
using System;
using System.Windows.Forms;

namespace CalsaTo.Integrations.Mvvm.Navisworks.Providers
{
    public interface IDockablePaneHostProvider
    {
        /// <summary>
        /// A WinForms control that hosts the shell; shellLoaded runs once the shell has loaded.
        /// </summary>
        Control CreateHostControl(IControllerRegionManager regionManager, Action shellLoaded);
    }
}
