using System.Collections.Generic;
using CalsaTo.Integrations.Common.Dtos.SavedViewpoints.Enums;

namespace CalsaTo.Integrations.Common.Dtos.SavedViewpoints
{
    /// <summary>
    /// A saved view or a folder of them in the host document; folders hold their entries in Children.
    /// </summary>
    public class SavedViewpoint
    {
        public SavedViewpoint(string id, int depth, SavedViewpoint parent, SavedViewpointType type, string name, bool isEnabled)
        {
            Id = id;
            Depth = depth;
            Parent = parent;
            Type = type;
            Name = name;
            IsEnabled = isEnabled;
        }

        public string Id { get; }
        public int Depth { get; }
        public SavedViewpoint Parent { get; }
        public SavedViewpointType Type { get; }
        public string Name { get; }
        public bool IsEnabled { get; }
        public List<SavedViewpoint> Children { get; } = new List<SavedViewpoint>();
    }
}
