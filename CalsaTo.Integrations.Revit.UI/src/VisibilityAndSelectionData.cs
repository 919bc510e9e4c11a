/*
 * Holds the IFC GUID lists captured for a view, each with a flag saying which side of its split
 * the list holds.
 */
using System.Collections.Generic;

namespace CalsaTo.Integrations.Revit.UI;

public class VisibilityAndSelectionData
{
    public List<string> Visibility { get; set; }
    public bool IsSelected { get; set; }
    public List<string> Selection { get; set; }
    public bool IsVisible { get; set; } = true;
}
