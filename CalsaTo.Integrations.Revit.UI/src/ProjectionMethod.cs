namespace CalsaTo.Integrations.Revit.UI
{
    /// <summary>
    /// The ProjectionMethod of the camera.
    /// </summary>
    enum ProjectionMethod
    {
        /// <summary>
        /// Orthographic
        /// </summary>
        Orthographic,
        /// <summary>
        /// Perspective
        /// </summary>
        Perspective
    }
}
