namespace CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;

/// <summary>
/// A model stack of the server that a host model can be associated with.
/// </summary>
public class MappingStackModel
{
    public string Id { get; set; }

    public string DisplayName { get; set; }
}
