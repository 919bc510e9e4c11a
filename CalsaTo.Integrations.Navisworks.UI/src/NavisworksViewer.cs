/*
 * Bridges the Navisworks active document and the shared viewpoint model. GetViewpoint builds a
 * BimViewpoint from a copy of the current camera, a JPEG of the view, and the visibility and
 * selection read by ViewpointDataProvider. ApplyViewpoint sets the perspective camera and then the
 * element states through BimViewPointItemPropertiesApplier. One stored viewpoint copy is shared by
 * SaveCurrentViewpoint, RestoreSavedViewpoint and GetScreenshotBytes, so a save must come before
 * the other two can use it. Positions in the shared model are in metres and are converted to
 * document units through NavisworksCameraManager.
 */
using Autodesk.Navisworks.Api;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos.Viewpoint;
using CalsaTo.Integrations.Common.Geometry;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Navisworks.UI.Classes;
using CalsaTo.Integrations.Navisworks.UI.Converters;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Vector3D = CalsaTo.Integrations.Common.Geometry.Vector3D;
using SavedViewpointDto = CalsaTo.Integrations.Common.Dtos.SavedViewpoints.SavedViewpoint;

namespace CalsaTo.Integrations.Navisworks.UI
{
    /// <summary>
    /// The Navisworks 3D view: captures the current view as a viewpoint (camera, screenshot,
    /// hidden and selected elements) and applies a viewpoint back. Must run on the UI thread.
    /// </summary>
    public class NavisworksViewer : IViewer
    {
        private readonly IApplicationLoggingService _applicationLoggingService;
        private readonly Analytics _analytics;
        /// <summary>
        /// The copy of the view taken by SaveCurrentViewpoint. It is null until the first save, and
        /// each save replaces it.
        /// </summary>
        private Viewpoint _savedViewpoint;

        public NavisworksViewer(IApplicationLoggingService applicationLoggingService, Analytics analytics)
        {
            _applicationLoggingService = applicationLoggingService;
            _analytics = analytics;
        }

        public bool IsModelLoaded()
        {
            var document = Application.ActiveDocument;
            // A model counts as loaded only when a document is active and not clear, that is, it
            // holds content.
            return document != null && !document.IsClear;
        }

        public void SaveCurrentViewpoint()
        {
            // Stored as a copy, so later camera moves in the live view do not change what is
            // saved.
            _savedViewpoint = Application.ActiveDocument.CurrentViewpoint.CreateCopy();
        }

        public void RestoreSavedViewpoint()
        {
            // Before any save nothing is restored, and the view stays as it is.
            if (_savedViewpoint != null)
            {
                Application.ActiveDocument.CurrentViewpoint.CopyFrom(_savedViewpoint);
            }
        }

        public void RestoreViewpointFromSavedViewpoint(SavedViewpointDto savedViewpoint)
        {
            // Guid.Parse throws on an id that is not a guid. A valid id with no matching saved
            // viewpoint in any folder leaves the view unchanged.
            var hostViewpoint = FindSavedViewpoint(Application.ActiveDocument.SavedViewpoints.Value, Guid.Parse(savedViewpoint.Id));
            if (hostViewpoint != null)
            {
                Application.ActiveDocument.CurrentViewpoint.CopyFrom(hostViewpoint.Viewpoint);
            }
        }

        public BimViewpoint GetViewpoint(bool includeSectionPlanes, bool includeMarkups, bool includeFilterVisibility)
        {
            // The screenshot is taken from the live view, not the saved copy. The state models
            // start from the defaults set in CreateBimViewpointWithoutHiddenSelectedElements.
            var bimViewpoint = CreateBimViewpointWithoutHiddenSelectedElements(GetScreenshotBytes(SnapshotSettings.CreateHighQuality(), tryUseSavedViewpoint: false));
            var data = new ViewpointDataProvider(_applicationLoggingService, _analytics);
            var stateModels = bimViewpoint.ViewDetails.StateModels;
            // Only the visibility and selection defaults and the spaces flag are overwritten;
            // transparency and wireframe keep their false defaults and get no guid batch here. A
            // null list from the provider becomes an empty batch, so these batches never hold
            // null.
            stateModels.VisibilityModel.DefaultValue = data.IsVisible;
            stateModels.SelectionModel.DefaultValue = data.IsSelected;
            stateModels.SpacesVisible = data.IsSpacesVisible;
            bimViewpoint.VisibilityGuidBatch = new GuidBatch { Guids = data.Visibility ?? new List<string>() };
            bimViewpoint.SelectionGuidBatch = new GuidBatch { Guids = data.Selection ?? new List<string>() };
            return bimViewpoint;
        }

        /// <summary>
        /// The camera and the screenshot only: every element visible, none selected, transparent or
        /// wireframe.
        /// </summary>
        public BimViewpoint CreateBimViewpointWithoutHiddenSelectedElements(byte[] screenshot)
        {
            var viewpoint = Application.ActiveDocument.CurrentViewpoint.CreateCopy();
            // GetCamera returns JSON that maps onto AutodeskCommonCamera. The height field and
            // aspect ratio are then taken from the viewpoint's own properties.
            var camera = JsonConvert.DeserializeObject<AutodeskCommonCamera>(viewpoint.GetCamera());
            camera.HeightField = viewpoint.HeightField;
            camera.AspectRatio = viewpoint.AspectRatio;
            // Exactly one of the two cameras is filled, matching the projection. Any other
            // projection leaves both null.
            return new BimViewpoint
            {
                ViewDetails = new ViewDetails
                {
                    Version = 2,
                    Screenshot = new ViewpointScreenshot { Screenshot = screenshot, Name = "snapshot.jpg" },
                    PerspectiveCamera = viewpoint.Projection == ViewpointProjection.Perspective ? camera.GetPerspectiveCamera() : null,
                    OrthogonalCamera = viewpoint.Projection == ViewpointProjection.Orthographic ? camera.GetOrthogonalCamera() : null,
                    StateModels = new StateModels
                    {
                        VisibilityModel = new StateModel { DefaultValue = true },
                        SelectionModel = new StateModel { DefaultValue = false },
                        TransparencyModel = new StateModel { DefaultValue = false },
                        WireframeModel = new StateModel { DefaultValue = false },
                        SpacesVisible = true
                    }
                }
            };
        }

        /// <summary>
        /// A JPEG of the active view at the size and quality of the settings. With
        /// tryUseSavedViewpoint the view saved by SaveCurrentViewpoint is shown for the picture.
        /// </summary>
        public byte[] GetScreenshotBytes(SnapshotSettings snapshotSettings, bool tryUseSavedViewpoint)
        {
            var document = Application.ActiveDocument;
            var current = document.CurrentViewpoint.CreateCopy();
            // The current view is copied first, so the finally block can put it back after the
            // picture is taken from the saved one.
            if (tryUseSavedViewpoint && _savedViewpoint != null)
            {
                document.CurrentViewpoint.CopyFrom(_savedViewpoint);
            }

            try
            {
                using var image = document.ActiveView.GenerateImage(ImageGenerationStyle.Scene, snapshotSettings.Width, snapshotSettings.Height);
                using var stream = new MemoryStream();
                // The JPEG encoder is looked up among the installed GDI+ codecs, and the quality
                // parameter goes with it to Save.
                var encoder = ImageCodecInfo.GetImageEncoders().First(codec => codec.FormatID == ImageFormat.Jpeg.Guid);
                using var parameters = new EncoderParameters(1);
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, snapshotSettings.JpegQuality);
                image.Save(stream, encoder, parameters);
                return stream.ToArray();
            }
            finally
            {
                // Runs even when image generation or encoding throws, so the swap to the saved
                // view never outlives this call. When no swap happened, it does nothing.
                if (tryUseSavedViewpoint && _savedViewpoint != null)
                {
                    document.CurrentViewpoint.CopyFrom(current);
                }
            }
        }

        public void ApplyViewpoint(BimViewpoint viewpoint)
        {
            var details = viewpoint.ViewDetails;
            var cameraManager = new NavisworksCameraManager(Application.ActiveDocument.CurrentViewpoint.CreateCopy());
            var perspective = details?.PerspectiveCamera;
            // Only a perspective camera is applied. Without one, the view keeps its camera, and
            // the states below may still be applied.
            if (perspective != null)
            {
                var camera = AutodeskCommonCamera.FromPerspectiveCamera(perspective);
                // Positions are divided by the units-to-metres factor: a factor of 0.001 turns 2.5
                // m into 2500 units. The up and view directions are passed unscaled.
                var scale = 1 / cameraManager.GetUnitsToMetersScaleFactor();
                cameraManager.SetPerspectiveCamera(
                    new Vector3D(camera.Position[0] * scale, camera.Position[1] * scale, camera.Position[2] * scale),
                    new Vector3D(camera.UpDirection[0], camera.UpDirection[1], camera.UpDirection[2]),
                    new Vector3D(camera.ViewDirection[0], camera.ViewDirection[1], camera.ViewDirection[2]),
                    camera.HeightField, camera.AspectRatio);
            }

            // Without state models, only the camera is applied.
            if (details?.StateModels == null)
            {
                return;
            }

            var applier = new BimViewPointItemPropertiesApplier();
            // Enumeration is tried first. When it reports false, the search API applies the same
            // viewpoint instead.
            if (!applier.TryApplyUsingEnumeration(viewpoint, _applicationLoggingService, _analytics))
            {
                applier.ApplyUsingSearchApi(viewpoint, _applicationLoggingService);
            }
        }

        /// <summary>
        /// Looks at the centre of the spheres from a distance that shows all of them; the
        /// spheres are in metres.
        /// </summary>
        public void PointCameraOnSpheres(List<Sphere> spheres)
        {
            // A null or empty list leaves the camera as it is; Average and Max would throw on an
            // empty sequence.
            if (spheres == null || spheres.Count == 0)
            {
                return;
            }

            var cameraManager = new NavisworksCameraManager(Application.ActiveDocument.CurrentViewpoint.CreateCopy());
            var centre = new Vector3D(spheres.Average(s => s.Position.X), spheres.Average(s => s.Position.Y), spheres.Average(s => s.Position.Z));
            // The bounding radius reaches the far side of the farthest sphere. For example,
            // spheres at (0,0,0) and (4,0,0), each with radius 1, give centre (2,0,0) and radius 2
            // + 1 = 3.
            var radius = spheres.Max(s => Distance(s.Position, centre) + s.Radius);
            var sphere = SphereConverter.ConvertFromMetersIntoUnits(new Sphere(centre, radius), cameraManager);
            // The camera stands back by twice the radius after conversion from metres to document
            // units: 6 m in the example above.
            cameraManager.LookAtPoint(sphere.Position, sphere.Radius * 2);
        }

        /// <summary>
        /// Euclidean distance between two points.
        /// </summary>
        private static double Distance(Vector3D a, Vector3D b)
            => Math.Sqrt(Math.Pow(a.X - b.X, 2) + Math.Pow(a.Y - b.Y, 2) + Math.Pow(a.Z - b.Z, 2));

        private static Autodesk.Navisworks.Api.SavedViewpoint FindSavedViewpoint(SavedItemCollection items, Guid guid)
        {
            // Searches depth-first through folders, and the first saved viewpoint with the guid
            // wins at any nesting depth. Null means nothing matched.
            foreach (var item in items)
            {
                if (item is Autodesk.Navisworks.Api.SavedViewpoint viewpoint && item.Guid == guid)
                {
                    return viewpoint;
                }

                if (item is GroupItem group && FindSavedViewpoint(group.Children, guid) is { } found)
                {
                    return found;
                }
            }

            return null;
        }
    }
}
