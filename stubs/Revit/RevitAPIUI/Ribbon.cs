// Stand-in for the Autodesk Revit UI ribbon (RevitAPIUI.dll): panels and buttons recorded as data and kept in step
// with the AdWindows ribbon stand-in, as the host does. Not the real API; only the members the code calls.
using System.Collections.Generic;
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name, string text) { Name = name; Text = text; }
        public string Name { get; }
        public string Text { get; set; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
        internal object LargeImageValue;
        internal object ImageValue;
        public ImageSource LargeImage { get => (ImageSource)LargeImageValue; set => LargeImageValue = value; }
        public ImageSource Image { get => (ImageSource)ImageValue; set => ImageValue = value; }
    }

    public class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName; ClassName = className;
        }

        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
        public string AvailabilityClassName { get; set; }
    }

    public class PulldownButtonData : RibbonItemData
    {
        public PulldownButtonData(string name, string text) : base(name, text) { }
    }

    public abstract class RibbonItem
    {
        protected RibbonItem(RibbonItemData data)
        {
            Name = data.Name; ItemText = data.Text; ToolTip = data.ToolTip; LongDescription = data.LongDescription;
        }

        public string Name { get; }
        public string ItemText { get; set; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
    }

    public abstract class RibbonButton : RibbonItem
    {
        // Kept as object, so that the type loads where WPF is missing (Mono) until an image is touched.
        private object largeImage;
        private object image;

        protected RibbonButton(RibbonItemData data) : base(data) { largeImage = data.LargeImageValue; image = data.ImageValue; }
        public ImageSource LargeImage { get => (ImageSource)largeImage; set => largeImage = value; }
        public ImageSource Image { get => (ImageSource)image; set => image = value; }
    }

    public class PushButton : RibbonButton
    {
        internal PushButton(PushButtonData data) : base(data)
        {
            AssemblyName = data.AssemblyName; ClassName = data.ClassName; AvailabilityClassName = data.AvailabilityClassName;
        }

        public string AssemblyName { get; }
        public string ClassName { get; }
        public string AvailabilityClassName { get; set; }
    }

    public class PulldownButton : RibbonButton
    {
        private readonly RibbonPanel panel;

        internal PulldownButton(RibbonPanel panel, PulldownButtonData data) : base(data) { this.panel = panel; }

        public PushButton AddPushButton(PushButtonData buttonData) => panel.Record(buttonData);
    }

    public class RibbonPanel
    {
        private readonly UIControlledApplication application;
        private readonly string tabName;
        private readonly Autodesk.Windows.RibbonPanelSource source;

        internal RibbonPanel(UIControlledApplication application, string tabName, string name, Autodesk.Windows.RibbonPanelSource source)
        {
            this.application = application; this.tabName = tabName; Name = name; this.source = source; Title = name;
        }

        public string Name { get; }
        public string Title { get => source.Title; set => source.Title = value; }

        public RibbonItem AddItem(RibbonItemData itemData) => Create(itemData);

        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2) => new List<RibbonItem> { Create(item1), Create(item2) };

        /// <summary>
        /// Only push and pulldown data are handled; other item data throw InvalidCastException
        /// here, while Revit also accepts split buttons, combo boxes and text boxes.
        /// </summary>
        private RibbonItem Create(RibbonItemData itemData) =>
            itemData is PulldownButtonData pulldown ? new PulldownButton(this, pulldown) : Record((PushButtonData)itemData);

        internal PushButton Record(PushButtonData data)
        {
            var button = new PushButton(data);
            application.RecordedButtons.Add(button);
            RevitCommandId.Register($"CustomCtrl_%CustomCtrl_%{tabName}%{Name}%{data.Name}");
            return button;
        }
    }
}
