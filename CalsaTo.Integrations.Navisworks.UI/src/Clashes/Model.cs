using System;

namespace CalsaTo.Integrations.Navisworks.UI.Clashes
{
    /// <summary>
    /// A model taking part in a clash test; two are equal when their Guid and file name are.
    /// </summary>
    public class Model
    {
        public Guid Guid { get; set; }

        public string FileName { get; set; }

        public override bool Equals(object obj) => obj is Model other && other.Guid == Guid && other.FileName == FileName;

        public override int GetHashCode() => Guid.GetHashCode() ^ (FileName?.GetHashCode() ?? 0);
    }
}
