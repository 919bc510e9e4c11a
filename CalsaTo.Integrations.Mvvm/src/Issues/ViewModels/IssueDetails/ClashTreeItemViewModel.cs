/*
 * Represents one node of the clash tree, carrying a clash's display texts, clash point and
 * distance, a fixed parent link and a replaceable list of children. Only IsSelected and the child
 * list raise change notifications; the other properties are plain, and the computed texts are not
 * re-announced when their inputs change.
 */
using System.Collections.Generic;
using CalsaTo.Integrations.Common.Geometry;
using CalsaTo.Integrations.Mvvm.Properties;
using Prism.Mvvm;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails
{
    public class ClashTreeItemViewModel : BindableBase
    {
        private List<ClashTreeItemViewModel> _clashTreeItemsViewModel;
        private bool                         _isSelected;

        public string DisplayName { get; set; }

        public bool IsResolved { get; set; }

        /// <summary>
        /// Formats the resource text with ClashCount as argument 0 and ModelCount as argument 1.
        /// </summary>
        public string ClashAndModelsCountMessage =>
            string.Format(Resources.ClashAndModelCountMessageText, ClashCount, ModelCount);

        public string ModelName { get; set; }

        /// <summary>
        /// Null when there is no clash point; otherwise the resource label followed by the
        /// coordinates to three decimals, e.g. (1.5, 2, -3) gives (1.500, 2.000, -3.000).
        /// </summary>
        public string ClashPointText =>
            ClashPoint == null
                ? null
                : Resources.DetailsClashMetadataClashPoint +
                  $" ({ClashPoint.X:0.000}," +
                  $" {ClashPoint.Y:0.000}, {ClashPoint.Z:0.000})";

        public Vector3D ClashPoint { get; set; }

        /// <summary>
        /// Distance to three decimals with a metre suffix, e.g. 0.0254 gives 0.025 m; unlike the
        /// clash point text it is never null.
        /// </summary>
        public string DistanceText =>
            $"{Resources.DetailsClashDistance} {Distance:F3} m";

        public int ClashCount { get; set; }

        public int ModelCount { get; set; }

        public bool HasItems { get; set; }

        public double Distance { get; set; }

        /// <summary>
        /// Set only by the constructor; a null parent marks a root, where the upward selection walk
        /// stops.
        /// </summary>
        public ClashTreeItemViewModel Parent { get; private set; }

        public ClashTreeItemViewModel(ClashTreeItemViewModel parent)
        {
            Parent                      = parent;
            // Starts empty rather than null, so a new node counts as a leaf until children are
            // assigned.
            _clashTreeItemsViewModel = new List<ClashTreeItemViewModel>();
        }

        public List<ClashTreeItemViewModel> ClashTreeItemsViewModel
        {
            get => _clashTreeItemsViewModel;
            set => SetProperty(ref _clashTreeItemsViewModel, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
