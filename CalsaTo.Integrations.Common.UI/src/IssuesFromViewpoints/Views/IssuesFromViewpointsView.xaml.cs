/*
 * Code-behind for a WPF user control that only loads the layout defined in its markup.
 */
using System.Windows.Controls;

namespace CalsaTo.Integrations.Common.UI.IssuesFromViewpoints.Views
{
    /// <summary>
    /// Interaction logic for IssuesFromViewpointsView.xaml
    /// </summary>
    public partial class IssuesFromViewpointsView : UserControl
    {
        /// <summary>
        /// InitializeComponent builds the markup's elements, so named elements stay null until it
        /// has run.
        /// </summary>
        public IssuesFromViewpointsView() => InitializeComponent();
    }
}
