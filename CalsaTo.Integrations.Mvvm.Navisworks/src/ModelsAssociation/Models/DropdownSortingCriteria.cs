using System;

namespace CalsaTo.Integrations.Mvvm.Navisworks.ModelsAssociation.Models
{
    /// <summary>
    /// How a model drop-down is ordered; the flags combine.
    /// </summary>
    [Flags]
    public enum DropdownSortingCriteria
    {
        SelectedBottom = 1,
        ModelNameAscending = 2,
        ModelNameDescending = 4,
        SelectNoneOnTop = 8
    }
}
