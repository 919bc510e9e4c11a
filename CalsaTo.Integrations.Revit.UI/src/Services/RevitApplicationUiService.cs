using System;
using System.Windows.Forms;
using System.Windows.Threading;
using Autodesk.Revit.UI;
using CalsaTo.Integrations.Common.UI.Interfaces;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace CalsaTo.Integrations.Revit.UI.Services
{
    /// <summary>
    /// Gives shared UI code the Revit UI application and its main window, e.g. as the owner for dialogs.
    /// The application is known once Revit has initialised (SetApplication).
    /// </summary>
    public class RevitApplicationUiService : AbstractApplicationUiService
    {
        public override Dispatcher UiThreadDispatcher { get; set; }

        public UIApplication UiApplication { get; private set; }

        /// <summary>
        /// Read from Revit on every access, so no window is cached; null before Revit has initialised.
        /// </summary>
        public override IWin32Window MainWindow =>
            UiApplication == null ? null : new MainWindowHandle(UiApplication.MainWindowHandle);

        public void SetApplication(Application application)
        {
            UiApplication = new UIApplication(application);
        }

        private sealed class MainWindowHandle : IWin32Window
        {
            public MainWindowHandle(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; }
        }
    }
}
