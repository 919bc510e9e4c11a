/*
 * Supplies the Navisworks main window as the application's main window and holds a settable UI
 * thread Dispatcher for the shared application UI service.
 */
using System.Windows.Forms;
using Autodesk.Navisworks.Api;
using CalsaTo.Integrations.Common.UI.Interfaces;

namespace CalsaTo.Integrations.Navisworks.UI.Services
{
    public class NavisworksApplicationUiService : AbstractApplicationUiService
    {
        public override System.Windows.Threading.Dispatcher UiThreadDispatcher { get; set; }
        public override IWin32Window MainWindow => Autodesk.Navisworks.Api.Application.Gui.MainWindow;
    }
}
