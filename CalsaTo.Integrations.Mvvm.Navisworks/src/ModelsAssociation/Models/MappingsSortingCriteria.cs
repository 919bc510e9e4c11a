using System;

namespace CalsaTo.Integrations.Mvvm.Navisworks.ModelsAssociation.Models
{
    /// <summary>
    /// How the mappings list is ordered: by model name, or by one of three status orders.
    /// </summary>
    [Flags]
    public enum MappingsSortingCriteria
    {
        ModelNameAscending = 1,
        ModelNameDescending = 2,
        MappingStatusOne = 4,
        MappingStatusTwo = 8,
        MappingStatusThree = 16
    }
}
