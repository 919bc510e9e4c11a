namespace CalsaTo.Integrations.Common.Dtos.SavedViewpoints.Enums
{
    /// <summary>
    /// Navisworks uses Group, Image and View; Revit uses Folder, Perspective and Orthographic.
    /// </summary>
    public enum SavedViewpointType
    {
        Group,
        Image,
        View,
        Folder,
        Perspective,
        Orthographic
    }
}
