using System;

namespace CalsaTo.Integrations.Common.Models
{
    /// <summary>
    /// A model stack of the current project; equal when the ids are equal.
    /// </summary>
    public class ModelStack : IEquatable<ModelStack>
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string CurrentRevision { get; set; }
        public ModelStackDocumentMetadata DocumentMetadata { get; set; }

        public bool Equals(ModelStack other) => other != null && other.Id == Id;

        public override bool Equals(object obj) => Equals(obj as ModelStack);

        public override int GetHashCode() => Id?.GetHashCode() ?? 0;

        public override string ToString() => DisplayName;
    }
}
