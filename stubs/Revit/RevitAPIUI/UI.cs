// Stand-in for the Autodesk Revit UI API (RevitAPIUI.dll), written from the calls the project makes (not the real API).
// A host example drives it: it creates the applications, presses buttons, drains external events and raises Idling.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public class ElementSet : List<Element> { }
    public class CategorySet : List<Category> { }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }

        /// <summary>
        /// Host side: runs a command class as the host does when its button is pressed; a class without its own
        /// TransactionAttribute is refused and not run.
        /// </summary>
        public static Result Run(Type commandType, UIApplication application, ref string message)
        {
            if (!Attribute.IsDefined(commandType, typeof(Autodesk.Revit.Attributes.TransactionAttribute), false))
            {
                message = $"{commandType.FullName} has no TransactionAttribute; the command is not run.";
                return Result.Failed;
            }
            return ((IExternalCommand)Activator.CreateInstance(commandType)).Execute(new ExternalCommandData { Application = application }, ref message, new ElementSet());
        }
    }

    /// <summary>
    /// Only two of Revit's results exist here; Revit's Raise can also return Denied or TimedOut.
    /// </summary>
    public enum ExternalEventRequest { Accepted, Pending }

    public class ExternalEvent : IDisposable
    {
        private static readonly Queue<ExternalEvent> Raised = new Queue<ExternalEvent>();
        private readonly IExternalEventHandler handler;

        private ExternalEvent(IExternalEventHandler handler) { this.handler = handler; }

        public bool IsPending { get; private set; }

        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);

        public ExternalEventRequest Raise()
        {
            lock (Raised)
            {
                if (IsPending)
                {
                    return ExternalEventRequest.Pending;
                }
                IsPending = true;
                Raised.Enqueue(this);
                return ExternalEventRequest.Accepted;
            }
        }

        /// <summary>Host side: runs the handlers of the events raised so far (and those they raise), as the host does when idle.</summary>
        public static int ExecutePending(UIApplication app)
        {
            int count = 0;
            while (true)
            {
                ExternalEvent next;
                lock (Raised)
                {
                    if (Raised.Count == 0)
                    {
                        return count;
                    }
                    next = Raised.Dequeue();
                    next.IsPending = false;
                }
                next.handler.Execute(app);
                count++;
            }
        }

        public void Dispose()
        {
            lock (Raised)
            {
                IsPending = false;
            }
        }
    }

    public class RevitCommandId
    {
        private static readonly Dictionary<string, RevitCommandId> Known = new Dictionary<string, RevitCommandId>();

        private RevitCommandId(string name) { Name = name; }

        public string Name { get; }

        /// <summary>Host side: makes a command id known (the host does it for every ribbon button).</summary>
        public static void Register(string name) => Known[name] = new RevitCommandId(name);

        /// <summary>
        /// Only names registered through Register are found, so a built-in command name gives null
        /// here, unlike Revit, which knows its own commands.
        /// </summary>
        public static RevitCommandId LookupCommandId(string name) => Known.TryGetValue(name, out var id) ? id : null;
    }

    public class DockablePaneId
    {
        public DockablePaneId(Guid guid) { Guid = guid; }
        public Guid Guid { get; }
        public override bool Equals(object obj) => obj is DockablePaneId other && other.Guid == Guid;
        public override int GetHashCode() => Guid.GetHashCode();
    }

    public class DockablePaneProviderData
    {
        public System.Windows.FrameworkElement FrameworkElement { get; set; }
        public DockablePaneState InitialState { get; set; } = new DockablePaneState();
    }

    public enum DockPosition { Floating, Right }

    public class DockablePaneState
    {
        public DockPosition DockPosition { get; set; } = DockPosition.Right;
    }

    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }

    public class DockablePane
    {
        internal static readonly Dictionary<DockablePaneId, DockablePane> Registered = new Dictionary<DockablePaneId, DockablePane>();

        public bool Shown { get; private set; }

        public static bool PaneExists(DockablePaneId id) => Registered.ContainsKey(id);
        public bool IsShown() => Shown;
        public void Show() => Shown = true;
        public void Hide() => Shown = false;
    }

    public class UIControlledApplication
    {
        public UIControlledApplication(ControlledApplication controlledApplication)
        {
            ControlledApplication = controlledApplication;
            Application = new Autodesk.Revit.ApplicationServices.Application(controlledApplication);
        }

        public ControlledApplication ControlledApplication { get; }

        /// <summary>Host side: the application object handed to ApplicationInitialized.</summary>
        public Autodesk.Revit.ApplicationServices.Application Application { get; }

        /// <summary>Host side: every push button the plug-in added, in order.</summary>
        public List<PushButton> RecordedButtons { get; } = new List<PushButton>();

        /// <summary>
        /// Neither event is ever raised here, since nothing in the class invokes them, whereas
        /// Revit raises them when the active view changes.
        /// </summary>
        public event EventHandler<ViewActivatedEventArgs> ViewActivated;
        public event EventHandler<ViewActivatingEventArgs> ViewActivating;

        public void CreateRibbonTab(string tabName)
        {
            var ribbon = Autodesk.Windows.ComponentManager.Ribbon ??= new Autodesk.Windows.RibbonControl();
            if (ribbon.Tabs.Any(t => t.Id == tabName))
            {
                throw new ArgumentException("A tab with this name already exists.", nameof(tabName));
            }
            ribbon.Tabs.Add(new Autodesk.Windows.RibbonTab { Id = tabName, Title = tabName });
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            var tab = Autodesk.Windows.ComponentManager.Ribbon?.Tabs.FirstOrDefault(t => t.Id == tabName)
                      ?? throw new ArgumentException("No tab with this name.", nameof(tabName));
            var source = new Autodesk.Windows.RibbonPanelSource { Id = panelName, Name = panelName, Title = panelName };
            tab.Panels.Add(new Autodesk.Windows.RibbonPanel { Source = source });
            return new RibbonPanel(this, tabName, panelName, source);
        }

        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            if (DockablePane.Registered.ContainsKey(id))
            {
                throw new ArgumentException("A pane with this id is already registered.", nameof(id));
            }
            // The title and provider are ignored, so SetupDockablePane is never called here, while
            // Revit calls it to build the pane.
            DockablePane.Registered[id] = new DockablePane();
        }

        public DockablePane GetDockablePane(DockablePaneId id) => DockablePane.Registered[id];
    }

    public class UIApplication
    {
        public UIApplication(Autodesk.Revit.ApplicationServices.Application application) { Application = application; }

        public Autodesk.Revit.ApplicationServices.Application Application { get; }

        /// <summary>Host side: the handle of the host's main window.</summary>
        public static IntPtr MainWindowHandleValue { get; set; }

        public IntPtr MainWindowHandle => MainWindowHandleValue;

        public UIDocument ActiveUIDocument => Application.ActiveDocument == null ? null : UIDocument.For(this, Application.ActiveDocument);

        public event EventHandler<IdlingEventArgs> Idling;

        public void PostCommand(RevitCommandId commandId)
        {
            // Only the null check is made; the command is never run or queued, unlike Revit, which
            // runs a posted command once the current API call returns.
            if (commandId == null)
            {
                throw new ArgumentNullException(nameof(commandId));
            }
        }

        public DockablePane GetDockablePane(DockablePaneId id) => DockablePane.Registered[id];

        /// <summary>Opens a saved model as a new document and makes it the active one.</summary>
        public UIDocument OpenAndActivateDocument(string fileName)
        {
            if (!System.IO.File.Exists(fileName))
            {
                throw new System.IO.FileNotFoundException("The model file does not exist.", fileName);
            }
            Application.ActiveDocument = new Document(System.IO.Path.GetFileNameWithoutExtension(fileName), fileName);
            return ActiveUIDocument;
        }

        /// <summary>Host side: the host is idle.</summary>
        public void RaiseIdling() => Idling?.Invoke(this, new IdlingEventArgs());
    }

    public class UIDocument
    {
        private static readonly Dictionary<Document, UIDocument> Documents = new Dictionary<Document, UIDocument>();

        private UIDocument(UIApplication application, Document document) { Application = application; Document = document; }

        internal static UIDocument For(UIApplication application, Document document)
        {
            if (!Documents.TryGetValue(document, out var uiDocument) || uiDocument.Application != application)
            {
                Documents[document] = uiDocument = new UIDocument(application, document);
            }
            return uiDocument;
        }

        public UIApplication Application { get; }
        public Document Document { get; }
        public View ActiveView { get => Document.ActiveView; set => Document.ActiveView = value; }
        public Autodesk.Revit.UI.Selection.Selection Selection { get; } = new Autodesk.Revit.UI.Selection.Selection();

        /// <summary>Host side: the views open in windows.</summary>
        public List<UIView> OpenViews { get; } = new List<UIView>();

        /// <summary>
        /// An empty body here; Revit redraws the active view.
        /// </summary>
        public void RefreshActiveView() { }
        public IList<UIView> GetOpenUIViews() => OpenViews.ToList();
    }

    public class UIView
    {
        private readonly UIDocument owner;
        /// <summary>
        /// The zoom corners start fixed at (-1, -1, 0) and (1, 1, 0) whatever the view, unlike
        /// Revit, which reports the corners of what the view shows.
        /// </summary>
        private XYZ corner1 = new XYZ(-1, -1, 0);
        private XYZ corner2 = new XYZ(1, 1, 0);

        public UIView(UIDocument owner, ElementId viewId) { this.owner = owner; ViewId = viewId; }

        public ElementId ViewId { get; }

        public void Close() => owner.OpenViews.Remove(this);
        public IList<XYZ> GetZoomCorners() => new List<XYZ> { corner1, corner2 };
        /// <summary>
        /// The two points are only stored and handed back by GetZoomCorners as given; Revit zooms
        /// the view to show the rectangle.
        /// </summary>
        public void ZoomAndCenterRectangle(XYZ viewCorner1, XYZ viewCorner2) { corner1 = viewCorner1; corner2 = viewCorner2; }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public class Selection
    {
        private ICollection<ElementId> ids = new List<ElementId>();

        public ICollection<ElementId> GetElementIds() => ids.ToList();
        public void SetElementIds(ICollection<ElementId> elementIds) => ids = elementIds.ToList();
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : EventArgs { }

    public class ViewActivatingEventArgs : EventArgs
    {
        public ViewActivatingEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public class ViewActivatedEventArgs : EventArgs { }
}
