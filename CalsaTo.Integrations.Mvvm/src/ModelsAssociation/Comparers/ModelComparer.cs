using System.Collections.Generic;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;

namespace CalsaTo.Integrations.Mvvm.ModelsAssociation.Comparers
{
    /// <summary>
    /// Host models are the same model when their Guids are equal.
    /// </summary>
    public class ModelComparer : IEqualityComparer<Model>
    {
        public bool Equals(Model x, Model y)
        {
            return ReferenceEquals(x, y) || x != null && y != null && x.Guid == y.Guid;
        }

        public int GetHashCode(Model obj)
        {
            return obj.Guid.GetHashCode();
        }
    }
}
