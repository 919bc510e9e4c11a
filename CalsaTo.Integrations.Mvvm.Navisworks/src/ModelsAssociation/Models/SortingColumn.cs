namespace CalsaTo.Integrations.Mvvm.Navisworks.ModelsAssociation.Models
{
    /// <summary>
    /// The sortable columns of the mappings list.
    /// </summary>
    public enum SortingColumn
    {
        NavisworksModel,
        MappingStatus
    }
}
