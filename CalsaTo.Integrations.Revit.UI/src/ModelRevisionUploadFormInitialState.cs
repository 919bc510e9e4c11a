using System.Collections.Generic;
using CalsaTo.Integrations.Common;

namespace CalsaTo.Integrations.Revit.UI;

/// <summary>
/// The sharing state the upload form starts with for a chosen model stack.
/// </summary>
public class ModelRevisionUploadFormInitialState
{
    public ISet<SharedUser> SharedUsers { get; set; }
    public bool ProjectWideFlag { get; set; }
}
