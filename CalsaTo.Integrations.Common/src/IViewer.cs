using System.Collections.Generic;
using CalsaTo.Integrations.Common.Dtos.SavedViewpoints;
using CalsaTo.Integrations.Common.Dtos.Viewpoint;
using CalsaTo.Integrations.Common.Geometry;

namespace CalsaTo.Integrations.Common
{
    /// <summary>
    /// The 3D view of the host application.
    /// </summary>
    public interface IViewer
    {
        void ApplyViewpoint(BimViewpoint viewpoint);

        bool IsModelLoaded();

        /// <summary>
        /// Moves the camera so that all the spheres are in view.
        /// </summary>
        void PointCameraOnSpheres(List<Sphere> spheres);

        BimViewpoint GetViewpoint(bool includeSectionPlanes, bool includeMarkups, bool includeFilterVisibility);

        /// <summary>
        /// Remembers the current view so that RestoreSavedViewpoint can bring it back.
        /// </summary>
        void SaveCurrentViewpoint();

        void RestoreSavedViewpoint();

        void RestoreViewpointFromSavedViewpoint(SavedViewpoint savedViewpoint);
    }
}
