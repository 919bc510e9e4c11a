using System.Windows.Media.Imaging;


namespace CalsaTo.Integrations.Common.UI.Interfaces
{
    /// <summary>
    /// Toolbar button shared between the WPF and Windows Forms hosts.
    /// </summary>
    public interface IButtonWrapper
    {
        bool Enabled { get; set; }
        bool Visible { get; set; }

        // These need to be BitmapSources because we want to share
        //    this type between the WPF and Forms projects and in
        //    Forms projects (like Navis) we need to call BitmapToBitmapSource()
        //    to convert a Bindable Resource in one project to a BitmapSource that
        //    can be used encapsulated here.
        BitmapSource LargeImage { set; }
        /// <summary>
        /// Images and text are write-only, so callers cannot read them back from the wrapper.
        /// </summary>
        BitmapSource Image { set; }

        string ItemText { set; }

        string ToolTip { get; set; }
        string ToolTipExtended { get; set; }

        /// <summary>
        /// Changes the text of a child item, found by its id, inside the button.
        /// </summary>
        void UpdateChildControlText(string id, string value);
    }
}
