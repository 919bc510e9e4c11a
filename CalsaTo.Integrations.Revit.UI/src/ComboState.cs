using System.Collections.Generic;

namespace CalsaTo.Integrations.Revit.UI;

/// <summary>
/// The entries of a combo box and whether it can be used.
/// </summary>
public class ComboState<T>
{
    public List<ComboEntry<T>> Entries { get; set; } = new List<ComboEntry<T>>();
    public bool Enabled { get; set; }
}
