using System.Collections.Generic;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Revit.UI.DTOs;

namespace CalsaTo.Integrations.Revit.UI;

/// <summary>
/// What the upload form returns: where the revision goes and who may see it.
/// </summary>
public class ModelRevisionUploadParameters
{
    public ModelStackIdentifier DestinationStack { get; set; }
    public bool ProjectWideFlag { get; set; }
    public List<long> SharedUsers { get; set; }
    public UserInfo UserInfo { get; set; }
    public string ProjectName { get; set; }
    public bool IncludeSiteElevation { get; set; }
}
