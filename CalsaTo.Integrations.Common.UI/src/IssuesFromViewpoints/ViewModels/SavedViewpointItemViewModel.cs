using CalsaTo.Integrations.Common.Dtos.SavedViewpoints;
using CalsaTo.Integrations.Common.Dtos.SavedViewpoints.Enums;
using Prism.Mvvm;

namespace CalsaTo.Integrations.Common.UI.IssuesFromViewpoints.ViewModels
{
    /// <summary>
    /// One saved viewpoint of the host as the dialog lists it; folders and groups are listed but
    /// cannot be picked.
    /// </summary>
    public class SavedViewpointItemViewModel : BindableBase
    {
        private bool _isSelected;

        public SavedViewpointItemViewModel(SavedViewpoint savedViewpoint)
        {
            SavedViewpoint = savedViewpoint;
        }

        public SavedViewpoint SavedViewpoint { get; }

        /// <summary>
        /// Indented by the nesting level; Depth is the position among siblings.
        /// </summary>
        public string Name => new string(' ', NestingLevel * 4) + SavedViewpoint.Name;

        private int NestingLevel
        {
            get
            {
                var level = 0;
                for (var parent = SavedViewpoint.Parent; parent != null; parent = parent.Parent)
                {
                    level++;
                }
                return level;
            }
        }

        public bool CanBeSelected => SavedViewpoint.Type != SavedViewpointType.Folder
                                     && SavedViewpoint.Type != SavedViewpointType.Group;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
