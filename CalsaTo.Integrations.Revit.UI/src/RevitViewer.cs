using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos.SavedViewpoints;
using CalsaTo.Integrations.Common.Dtos.Viewpoint;
using CalsaTo.Integrations.Common.Geometry;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Revit.UI.Converters;
using CalsaTo.Integrations.Revit.UI.Extensions;
using CalsaTo.Integrations.Revit.UI.Sectioning;
using CalsaTo.Integrations.Revit.UI.Services;

namespace CalsaTo.Integrations.Revit.UI
{
    /// <summary>
    /// The Revit 3D view as the shared issue code sees it: viewpoints are read from the active 3D view and shown in
    /// a 3D view of the plug-in's own (named with the API prefix), in meters and shared coordinates on the server side.
    /// </summary>
    public class RevitViewer : IViewer
    {
        private const string ViewpointViewName = "Viewpoint";

        private readonly RevitApplicationUiService _applicationUiService;
        private readonly IApplicationLoggingService _logger;
        private View _savedView;
        private ViewOrientation3D _savedOrientation;

        public RevitViewer(RevitApplicationUiService applicationUiService, IApplicationLoggingService logger)
        {
            _applicationUiService = applicationUiService;
            _logger = logger;
        }

        private UIDocument UiDocument => _applicationUiService.UiApplication?.ActiveUIDocument;

        /// <summary>
        /// A remembered view of a document that is no longer active cannot be restored.
        /// </summary>
        public void App_ViewActivating(object sender, ViewActivatingEventArgs e)
        {
            if (_savedView != null && _savedView.Document != e.Document)
            {
                _savedView = null;
                _savedOrientation = null;
            }
        }

        public bool IsModelLoaded()
        {
            var document = UiDocument?.Document;
            return document != null && !document.IsFamilyDocument;
        }

        public BimViewpoint GetViewpoint(bool includeSectionPlanes, bool includeMarkups, bool includeFilterVisibility)
        {
            var uiDocument = UiDocument ?? throw new InvalidOperationException("No document is open.");
            var document = uiDocument.Document;
            if (!(document.ActiveView is View3D view3D))
            {
                throw new InvalidOperationException(Common.UI.Properties.Resources.OPEN_3D_VIEW_BEFORE_CREATE_ISSUE_MESSAGE);
            }

            var orientation = ViewOrientation3DConverter.AdjustFromRevitToCalvarix(view3D.GetOrientation(),
                document.ActiveProjectLocation.GetProjectPosition(XYZ.Zero), _logger);
            var viewDetails = new ViewDetails();
            var uiView = RevitApiUtilities.GetUiViewByView(uiDocument, view3D);
            var camera = uiView == null ? null : new RevitCameraManager(uiDocument, view3D, uiView);
            if (view3D.IsPerspective)
            {
                viewDetails.PerspectiveCamera = new PerspectiveCamera
                {
                    CameraViewPoint = ToPoint(orientation.EyePosition),
                    CameraDirection = ToPoint(orientation.ForwardDirection),
                    CameraUpVector = ToPoint(orientation.UpDirection),
                    FieldOfViewVertical = camera?.GetCameraFieldOfViewVertical(),
                    FieldOfView = camera?.GetCameraFieldOfViewHorizontal(),
                    AspectRatio = camera?.GetAspectRatio()
                };
            }
            else
            {
                viewDetails.OrthogonalCamera = new OrthogonalCamera
                {
                    CameraViewPoint = ToPoint(orientation.EyePosition),
                    CameraDirection = ToPoint(orientation.ForwardDirection),
                    CameraUpVector = ToPoint(orientation.UpDirection),
                    ViewFrustumWidth = camera?.GetFrustumWidth().ConvertFeetIntoMeters()
                };
            }

            if (includeSectionPlanes && view3D.IsSectionBoxActive)
            {
                viewDetails.ClippingPlanes = new RevitToCalvarixSectionsBuilder().BuildClippingPlanes(document, view3D.GetSectionBox());
            }

            var selection = uiDocument.Selection.GetElementIds()
                                      .Select(document.GetElement)
                                      .Where(element => element != null)
                                      .Select(element => ElementIfcGuidCreator.CreateIfcGuid(element.UniqueId))
                                      .ToList();
            return new BimViewpoint
            {
                ViewDetails = viewDetails,
                SelectionGuidBatch = new GuidBatch { Guids = selection }
            };
        }

        /// <summary>
        /// Shows the viewpoint's camera in the plug-in's 3D view, created on first use with the viewpoint's projection.
        /// </summary>
        public void ApplyViewpoint(BimViewpoint viewpoint)
        {
            var uiDocument = UiDocument ?? throw new InvalidOperationException("No document is open.");
            var document = uiDocument.Document;
            var perspective = viewpoint.ViewDetails?.PerspectiveCamera;
            var orthogonal = viewpoint.ViewDetails?.OrthogonalCamera;
            if (perspective == null && orthogonal == null)
            {
                throw new ArgumentException("The viewpoint has no camera.", nameof(viewpoint));
            }

            var projection = perspective != null ? ProjectionMethod.Perspective : ProjectionMethod.Orthographic;
            var viewName = Common.UI.Properties.Resources.REVIT_VIEW_NAME_API_PREFIX + ViewpointViewName + projection;
            View3D view3D = null;
            RevitApiUtilities.ExecuteTransaction(document, nameof(ApplyViewpoint), () =>
            {
                if (!RevitApiView3DUtilities.TryGetView3DByTitle(ViewpointViewName + projection, document, out view3D))
                {
                    view3D = RevitApiView3DUtilities.CreateView3D(projection, viewName, document);
                }

                var eye = perspective?.CameraViewPoint ?? orthogonal.CameraViewPoint;
                var forward = perspective?.CameraDirection ?? orthogonal.CameraDirection;
                var up = perspective?.CameraUpVector ?? orthogonal.CameraUpVector;
                var orientation = ViewOrientation3DConverter.AdjustFromCalvarixToRevit(
                    new ViewOrientation3D(ToXyz(eye), ToXyz(up), ToXyz(forward)),
                    document.ActiveProjectLocation.GetProjectPosition(XYZ.Zero), _logger);
                view3D.SetOrientation(orientation);
            }, _logger);
            uiDocument.ActiveView = view3D;
        }

        /// <summary>
        /// Turns the active 3D view towards the middle of the spheres, far enough back to see all of them.
        /// </summary>
        public void PointCameraOnSpheres(List<Sphere> spheres)
        {
            var uiDocument = UiDocument;
            if (uiDocument?.Document.ActiveView is not View3D view3D || spheres.Count == 0)
            {
                return;
            }

            var spheresInFeet = spheres.Select(SphereConverter.ConvertFromMetersIntoFeet).ToList();
            var center = new Vector3D(spheresInFeet.Average(s => s.Position.X), spheresInFeet.Average(s => s.Position.Y), spheresInFeet.Average(s => s.Position.Z));
            var extent = spheresInFeet.Max(s => Math.Sqrt(Math.Pow(s.Position.X - center.X, 2) + Math.Pow(s.Position.Y - center.Y, 2) + Math.Pow(s.Position.Z - center.Z, 2)) + s.Radius);
            var uiView = RevitApiUtilities.GetUiViewByView(uiDocument, view3D);
            if (uiView == null)
            {
                return;
            }

            new RevitCameraManager(uiDocument, view3D, uiView).LookAtPointWithIdling(center, 2 * extent);
        }

        public void SaveCurrentViewpoint()
        {
            _savedView = UiDocument?.Document.ActiveView;
            _savedOrientation = (_savedView as View3D)?.GetOrientation();
        }

        public void RestoreSavedViewpoint()
        {
            var uiDocument = UiDocument;
            if (uiDocument == null || _savedView == null)
            {
                return;
            }

            if (_savedView is View3D view3D && _savedOrientation != null)
            {
                RevitApiUtilities.ExecuteTransaction(uiDocument.Document, nameof(RestoreSavedViewpoint), () => view3D.SetOrientation(_savedOrientation), _logger);
            }

            uiDocument.ActiveView = _savedView;
        }

        /// <summary>
        /// Activates the saved 3D view the entry stands for (its id is the view's UniqueId); folders are skipped.
        /// </summary>
        public void RestoreViewpointFromSavedViewpoint(SavedViewpoint savedViewpoint)
        {
            var uiDocument = UiDocument;
            var view3D = uiDocument?.Document.Get3DViews().FirstOrDefault(v => v.UniqueId == savedViewpoint.Id);
            if (view3D != null)
            {
                uiDocument.ActiveView = view3D;
            }
        }

        private static PointOrDirection ToPoint(XYZ xyz) => new PointOrDirection { X = xyz.X, Y = xyz.Y, Z = xyz.Z };

        private static XYZ ToXyz(PointOrDirection point) => new XYZ(point.X ?? 0, point.Y ?? 0, point.Z ?? 0);
    }
}
