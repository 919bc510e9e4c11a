/*
 * Revit implementation of IDockPaneController; setting the title does nothing.
 */
using CalsaTo.Integrations.Mvvm;

namespace CalsaTo.Integrations.Revit.Plugin
{
    public class RevitDockPaneController : IDockPaneController
    {
        public void SetTitle(string title)
        {
        }
    }
}
