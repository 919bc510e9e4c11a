/*
 * Moves and zooms the camera of a Revit 3D view. Each public method ending in WithIdling applies a
 * new orientation to the View3D at once, subscribes a local handler to the application's Idling
 * event and requests a view refresh. The handler unsubscribes itself on its first call, then zooms
 * the UIView to a rectangle built around a target point from the frustum size. Frustum height and
 * width come from the UIView zoom corners measured against the up direction captured at
 * construction. Perspective field-of-view angles combine that frustum size with the distance from
 * the live eye position to the view center.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Geometry;

namespace CalsaTo.Integrations.Revit.UI;

/// <summary>
/// Class that allow to manipulate Revit camera.
/// </summary>
public class RevitCameraManager
{
    /// <summary>
    /// Used only for the application's Idling event and for RefreshActiveView.
    /// </summary>
    private readonly UIDocument _uiDocument;
    private readonly View3D _view3D;
    private readonly UIView _uiView;
    /// <summary>
    /// Source of the up and forward directions and of the orientation returned by
    /// GetCameraViewOrientation3D.
    /// </summary>
    private readonly ViewOrientation3D _viewOrientation3D;

    /// <summary>
    /// Create an instance of RevitCameraManager.
    /// </summary>
    public RevitCameraManager(UIDocument uiDocument, View3D view3D, UIView uiView)
    {
        _uiDocument = uiDocument;
        _view3D = view3D;
        _uiView = uiView;
        // The orientation is captured once here; later reads of the up and forward directions use
        // this snapshot, so SetOrientation calls made afterwards are not reflected by them.
        _viewOrientation3D = view3D.GetOrientation();
    }

    /// <summary>
    /// Sets camera to look on certain point using camera orientation.
    /// </summary>
    /// <param name="pointToLook">Position in 3d space of focused point</param>
    /// <param name="frustumHeight">Camera's frustum height</param>
    public void LookAtPointWithIdling(Vector3D pointToLook, double frustumHeight)
    {
        // Only the deferred handler uses this point, as the center of the zoom rectangle.
        var pointToLookXYZ = ConvertToXYZ(pointToLook);
        var cameraViewOrientation = GetCameraViewOrientation();
        // The value passed to CameraHelpers as the camera position below is the snapshot's forward
        // direction, converted to Vector3D.
        var cameraPosition = ConvertToVector3D(cameraViewOrientation);
        var cameraUpVector = GetCameraUpVector();


        // Read from the zoom corners before the orientation changes, then captured by the handler.
        var aspectRatio = GetAspectRatio();

        // GetCameraFieldOfViewVertical throws for non-perspective views, so the ternary only calls
        // it for perspective ones; -1 is a marker that orthographic code paths never read.
        double cameraFieldOfView = _view3D.IsPerspective ? GetCameraFieldOfViewVertical() : -1;

        XYZ cameraPositionXYZ;

        if (_view3D.IsPerspective)
        {
            // The camera distance is derived from the requested frustum height and the current
            // vertical angle, so the new view keeps the same angle.
            var cameraPerspectiveDistance = CameraHelpers.CalculatePerspectiveCameraDistance(frustumHeight,
                cameraFieldOfView);
            var translatedCameraPosition = CameraHelpers.CalculateTranslatedCameraPosition(cameraPosition, pointToLook,
                cameraPerspectiveDistance);
            cameraPositionXYZ = ConvertToXYZ(translatedCameraPosition);
        }
        else
        {
            // In the orthographic branch, frustumHeight itself is passed as the distance.
            var translatedCameraPosition =
                CameraHelpers.CalculateTranslatedCameraPosition(cameraPosition, pointToLook, frustumHeight);
            cameraPositionXYZ = ConvertToXYZ(translatedCameraPosition);
        }

        // The forward and up directions are unchanged from the snapshot, so only the eye position
        // moves.
        var cameraOrientation = new ViewOrientation3D(cameraPositionXYZ, cameraUpVector, cameraViewOrientation);

        _view3D.SetOrientation(cameraOrientation);

        // Assigned only inside the local handler, which captures it.
        XYZ[] zoomCorners = default;

        // Subscribing before the refresh makes the zoom run on a later Idling event rather than
        // inside this call.
        _uiDocument.Application.Idling += LookAtIdlingAction;

        _uiDocument.RefreshActiveView();

        void LookAtIdlingAction(object? sender, IdlingEventArgs e)
        {
            // Removing the handler first makes it run once per LookAtPointWithIdling call.
            _uiDocument.Application.Idling -= LookAtIdlingAction;

            if (_view3D.IsPerspective)
            {
                zoomCorners = CalculatePerspectiveCameraZoomCorners(_view3D, cameraPositionXYZ, pointToLookXYZ,
                    cameraFieldOfView, aspectRatio);
            }
            else
            {
                // frustumHeight is passed for both height and width, so the rectangle is square.
                zoomCorners = CalculateOrthographicCameraZoomCorners(_view3D, pointToLookXYZ, frustumHeight,
                    frustumHeight);
            }

            // Element 0 and element 1 are diagonally opposite corners centered on the target
            // point.
            _uiView.ZoomAndCenterRectangle(zoomCorners[0], zoomCorners[1]);
        }
    }

    /// <summary>
    /// Calculates camera field of view angle (Vertical).
    /// </summary>
    public double GetCameraFieldOfViewVertical()
    {
        var frustumHeight = GetFrustumHeight();
        var fieldOfView = GetFieldOfView(frustumHeight);
        return fieldOfView;
    }

    /// <summary>
    /// Calculates camera field of view angle (Horizontal).
    /// </summary>
    public double GetCameraFieldOfViewHorizontal()
    {
        var frustumWidth = GetFrustumWidth();
        var fieldOfView = GetFieldOfView(frustumWidth);
        return fieldOfView;
    }

    /// <summary>
    /// Computes angle = 2·atan((size/2)/distance). For example, size 10 at distance 5 gives tan 1
    /// and an angle of π/2 radians. For orthographic views it throws a plain Exception, whichever
    /// public method called it.
    /// </summary>
    private double GetFieldOfView(double frustumSize)
    {
        if (!_view3D.IsPerspective)
        {
            throw new Exception(
                $"{nameof(GetCameraFieldOfViewHorizontal)}. Camera horizontal field of view angle is available only for perspective camera.");
        }

        // Uses the live eye position, unlike the up and forward directions, which come from the
        // snapshot.
        var distance = GetCameraDistance();

        var tan = frustumSize / 2 / distance;

        var fieldOfView = 2 * Math.Atan(tan);

        return fieldOfView;
    }

    /// <summary>
    /// Sets camera orientation and adjust view such that object will be visible
    /// </summary>
    public void SetOrthogonalCameraWithIdling(ViewOrientation3D cameraOrientation, double frustumHeight,
        double frustumWidth)
    {
        if (_view3D.IsPerspective)
        {
            throw new InvalidOperationException($"{nameof(SetOrthogonalCameraWithIdling)} requires orthogonal view.");
        }

        // The orientation applies immediately, and only the zoom is deferred to the Idling
        // handler.
        _view3D.SetOrientation(cameraOrientation);

        XYZ[] zoomCorners = default;

        _uiDocument.Application.Idling += OrthogonalCameraIdlingAction;

        _uiDocument.RefreshActiveView();

        void OrthogonalCameraIdlingAction(object? sender, IdlingEventArgs e)
        {
            _uiDocument.Application.Idling -= OrthogonalCameraIdlingAction;

            // The new eye position serves as the center of the zoom rectangle.
            zoomCorners = CalculateOrthographicCameraZoomCorners(_view3D, cameraOrientation.EyePosition,
                frustumHeight,
                frustumWidth);

            _uiView.ZoomAndCenterRectangle(zoomCorners[0], zoomCorners[1]);
        }
    }

    /// <summary>
    /// Sets camera orientation and adjust view such that object will be visible without heeding to orientation
    /// of Camera
    /// </summary>
    public void SetPerspectiveCameraWithIdling(ViewOrientation3D cameraOrientation,
        double fieldOfViewVertical, double fieldOfViewHorizontal)
    {
        if (!_view3D.IsPerspective)
        {
            throw new InvalidOperationException($"{nameof(SetPerspectiveCameraWithIdling)} requires perspective view.");
        }

        _view3D.SetOrientation(cameraOrientation);

        XYZ[] zoomCorners = default;

        _uiDocument.Application.Idling += PerspectiveCameraIdlingAction;

        _uiDocument.RefreshActiveView();

        void PerspectiveCameraIdlingAction(object? sender, IdlingEventArgs e)
        {
            _uiDocument.Application.Idling -= PerspectiveCameraIdlingAction;

            // Read inside the handler, after the refresh, so the zoom corners reflect the new
            // orientation.
            var viewCenter = GetViewCenter();

            // A ratio of angles, not of their tangents: 1.2 and 0.8 radians give 1.5.
            var aspectRatio = fieldOfViewHorizontal / fieldOfViewVertical;

            zoomCorners = CalculatePerspectiveCameraZoomCorners(_view3D, cameraOrientation.EyePosition,
                viewCenter, fieldOfViewVertical, aspectRatio);

            _uiView.ZoomAndCenterRectangle(zoomCorners[0], zoomCorners[1]);
        }
    }

    /// <summary>
    /// Calculates view aspect ratio. Aspect ratio is a ratio between frustum width and frustum height.
    /// </summary>
    public double GetAspectRatio()
    {
        var frustumHeight = GetFrustumHeight();
        var frustumWidth = GetFrustumWidth();
        // A zero frustum height yields infinity or NaN here, not an exception.
        var aspectRatio = frustumWidth / frustumHeight;

        return aspectRatio;
    }

    /// <summary>
    /// Returns orientation of view camera. Includes position, roll angle (orientation), forward direction.
    /// </summary>
    public ViewOrientation3D GetCameraViewOrientation3D()
    {
        // Builds a new object from the construction-time snapshot, so it does not reflect later
        // SetOrientation calls.
        var orientation = new ViewOrientation3D(_viewOrientation3D.EyePosition, _viewOrientation3D.UpDirection,
            _viewOrientation3D.ForwardDirection);
        return orientation;
    }

    /// <summary>
    /// Height of orthogonal frustum. Height is visible part of scene. Defined in scene coordinates.
    /// </summary>
    public double GetFrustumHeight()
    {
        var diagonalVector = GetViewDiagonalVector();
        var upVector = GetCameraUpVector();
        // The projection of the corner diagonal onto the up direction. For example, diagonal (12,
        // 0, 9) with up (0, 0, 1) gives 9; Abs removes the dependence on corner order.
        var frustumHeight = Math.Abs(diagonalVector.DotProduct(upVector));

        return frustumHeight;
    }

    /// <summary>
    /// Width of orthogonal frustum. Width is visible part of scene. Defined in scene coordinates.
    /// </summary>
    public double GetFrustumWidth()
    {
        var diagonalVector = GetViewDiagonalVector();
        var upVector = GetCameraUpVector();
        var frustumHeight = GetFrustumHeight();

        var d = diagonalVector.GetLength();
        var u = upVector * frustumHeight;
        var hyp = u.GetLength();
        // Uses Pythagoras on the diagonal. With diagonal length 15 and height 9, the width is
        // √(225 − 81) = 12. If rounding makes the difference negative, Math.Sqrt returns NaN.
        var frustumWidth = Math.Sqrt(d * d - hyp * hyp);

        return frustumWidth;
    }

    /// <summary>
    /// Point in 3d space. Exactly the center of view.
    /// </summary>
    public XYZ GetViewCenter()
    {
        var corners = _uiView.GetZoomCorners();
        var pointA = corners[0];
        var pointB = corners[1];
        // The midpoint of the two opposite zoom corners.
        var viewCenter = (pointA + pointB) * 0.5;
        return viewCenter;
    }

    private XYZ GetViewDiagonalVector()
    {
        var corners = _uiView.GetZoomCorners();
        var pointA = corners[0];
        var pointB = corners[1];
        // The sign depends on corner order, but callers use only the absolute projection and
        // lengths.
        var diagonalVector = pointA - pointB;
        return diagonalVector;
    }

    private XYZ GetCameraUpVector() => _viewOrientation3D.UpDirection;

    /// <summary>
    /// Uses the current eye position and the current zoom corners, so both come from the live view
    /// state.
    /// </summary>
    private double GetCameraDistance()
    {
        var center = GetViewCenter();
        var pos = _view3D.GetOrientation().EyePosition;
        var distance = center.Subtract(pos).GetLength();
        return distance;
    }

    private XYZ GetCameraViewOrientation()
    {
        var viewOrientation = _viewOrientation3D.ForwardDirection;
        return viewOrientation;
    }

    private Vector3D ConvertToVector3D(XYZ point) => new(point.X, point.Y, point.Z);

    private XYZ ConvertToXYZ(Vector3D point) => new(point.X, point.Y, point.Z);

    private XYZ[] CalculatePerspectiveCameraZoomCorners(View3D view,
        XYZ cameraPosition, XYZ pointToLook, double fieldOfViewVertical, double aspectRatio)
    {
        if (!view.IsPerspective)
        {
            throw new InvalidOperationException(
                $"{nameof(CalculatePerspectiveCameraZoomCorners)} requires perspective view.");
        }

        // Abs makes a negative angle behave like its positive value.
        var halfFieldOfView = Math.Abs(fieldOfViewVertical * 0.5);

        const double epsilon = 1E-06;

        // Together with the next check, the half angle must lie strictly between about 1e-6 and
        // π/2 − 1e-6, where the tangent below stays finite and positive.
        if (halfFieldOfView < epsilon)
        {
            var name = nameof(halfFieldOfView);
            throw new ArgumentException($"{name} should not be less than {epsilon}");
        }

        var halfPi = Math.PI * 0.5;

        if (halfPi - halfFieldOfView < epsilon)
        {
            var name = nameof(halfFieldOfView);
            throw new ArgumentException($"{name} should not be less than {halfPi}");
        }

        var distance = (cameraPosition - pointToLook).GetLength();
        // The half-height at the target distance. For example, a 45° half angle at distance 10
        // gives 10, and with aspect ratio 1.5 the half-width is 15.
        var verticalFrustumSize = Math.Tan(halfFieldOfView) * distance;
        var horizontalFrustumSize = verticalFrustumSize * aspectRatio;

        ///////
        /// Frustum corners calculations
        ///////
        XYZ upVectorOffset = view.UpDirection.Normalize() * verticalFrustumSize;
        // Both directions are normalized here, so the offsets have exactly the computed lengths.
        XYZ rightVectorOffset = view.RightDirection.Normalize() * horizontalFrustumSize;

        XYZ offset = upVectorOffset.Add(rightVectorOffset);

        XYZ nearRight = pointToLook.Add(offset);
        // The corners are target ± (up·half-height + right·half-width), so the rectangle is
        // centered on pointToLook.
        XYZ farLeft = pointToLook.Add(offset.Negate());

        return new[] { nearRight, farLeft };
    }

    private XYZ[] CalculateOrthographicCameraZoomCorners(View3D view,
        XYZ pointToLook,
        double frustumHeight,
        double frustumWidth)
    {
        if (view.IsPerspective)
        {
            throw new InvalidOperationException(
                $"{nameof(CalculateOrthographicCameraZoomCorners)} requires orthogonal view.");
        }

        // Halves, because the offsets below run from the center to a corner.
        var verticalFrustumSize = frustumHeight * 0.5;
        var horizontalFrustumSize = frustumWidth * 0.5;

        ///////
        /// Frustum corners calculations
        ///////
        XYZ upVectorOffset = view.UpDirection * verticalFrustumSize;
        // The right offset is negated, giving corners at target + up·h − right·w and target − up·h
        // + right·w. The directions are used without normalizing.
        XYZ rightVectorOffset = (view.RightDirection * horizontalFrustumSize).Negate();

        XYZ offset = upVectorOffset.Add(rightVectorOffset);

        var nearRight = pointToLook.Add(offset);
        var farLeft = pointToLook.Add(offset.Negate());

        return new[] { nearRight, farLeft };
    }
}
