/*
 * Moves and configures a Navisworks camera by editing a held Viewpoint and then copying it into
 * the active document's current viewpoint. At construction the viewpoint's camera JSON is
 * deserialised once into AutodeskCommonCamera, which supplies the view direction and the
 * units-to-meters factor; later edits to the viewpoint do not refresh it. LookAtPoint keeps that
 * direction and only changes the position (and, when orthographic, the view height).
 */
using System;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Geometry;
using CalsaTo.Integrations.Navisworks.UI.Classes;
using Newtonsoft.Json;
using Autodesk.Navisworks.Api;
using ViewpointProjection = Autodesk.Navisworks.Api.ViewpointProjection;
using Vector3D = CalsaTo.Integrations.Common.Geometry.Vector3D;

namespace CalsaTo.Integrations.Navisworks.UI
{
	public class NavisworksCameraManager
	{
		private readonly Viewpoint _viewpoint;
		private readonly AutodeskCommonCamera _autodeskCommonCamera;
		
		public NavisworksCameraManager(Viewpoint viewpoint)
		{
			this._viewpoint = viewpoint;
			this._autodeskCommonCamera = GetCamera(this._viewpoint);
		}
		
		/// <summary>
		/// For perspective viewpoints HeightField holds the vertical field of view; for
		/// orthographic ones it holds a height, so this throws instead.
		/// </summary>
		public double GetCameraFieldOfView()
		{
			if (this._viewpoint.Projection == ViewpointProjection.Orthographic)
			{
				throw new Exception("Camera field of view angle is available only for perspective camera.");
			}
			return this._viewpoint.HeightField;
		}

		/// <summary>
		/// Places the camera on the line through pointToLook along the cached view direction. For
		/// perspective the distance is computed by CameraHelpers from frustumHeight and the field
		/// of view; for orthographic the distance is frustumHeight itself and HeightField is set to
		/// it, setting the visible height.
		/// </summary>
		public void LookAtPoint(Vector3D pointToLook, double frustumHeight)
		{
			var cameraViewDirection = this.GetCameraViewDirection();

			Vector3D newViewpointPosition = null;
			if (this._viewpoint.Projection == ViewpointProjection.Perspective)
			{
				double distance = CameraHelpers.CalculatePerspectiveCameraDistance(frustumHeight, GetCameraFieldOfView());
				newViewpointPosition = CameraHelpers.CalculateTranslatedCameraPosition(cameraViewDirection, pointToLook, distance);
			}
			else
			{
				newViewpointPosition = CameraHelpers.CalculateTranslatedCameraPosition(cameraViewDirection, pointToLook, frustumHeight);
				this._viewpoint.HeightField = frustumHeight;
			}
			this._viewpoint.Position = ConvertToNavisworksPoint3D(newViewpointPosition);

			// The edits reach the displayed view only through this copy into the document's
			// current viewpoint.
			Application.ActiveDocument.CurrentViewpoint.CopyFrom(this._viewpoint);
		}

		/// <summary>
		/// Sets projection, vertical field of view, position, direction, up vector and aspect ratio
		/// on the held viewpoint, then applies it; the cached camera data from construction is left
		/// unchanged.
		/// </summary>
		public void SetPerspectiveCamera(Vector3D cameraPosition, Vector3D upVector, Vector3D cameraViewOrientation, double fieldOfViewVertical, double aspectRation)
		{
			this._viewpoint.Projection = ViewpointProjection.Perspective;
			this._viewpoint.HeightField = fieldOfViewVertical;
			this._viewpoint.Position = new Autodesk.Navisworks.Api.Point3D(cameraPosition.X, cameraPosition.Y, cameraPosition.Z);
			
			this._viewpoint.AlignDirection(new Autodesk.Navisworks.Api.Vector3D(cameraViewOrientation.X, cameraViewOrientation.Y, cameraViewOrientation.Z));
			this._viewpoint.AlignUp(new Autodesk.Navisworks.Api.Vector3D(upVector.X, upVector.Y, upVector.Z));
			this._viewpoint.AspectRatio = aspectRation;
			
			Application.ActiveDocument.CurrentViewpoint.CopyFrom(this._viewpoint);
		}

		public double GetUnitsToMetersScaleFactor()
		{
			return this._autodeskCommonCamera.UnitsToMetersScaleFactor;
		}

		/// <summary>
		/// Viewpoint.GetCamera returns JSON, mapped onto AutodeskCommonCamera with Newtonsoft.Json.
		/// </summary>
		private AutodeskCommonCamera GetCamera(Viewpoint viewpoint)
		{
			return JsonConvert.DeserializeObject<AutodeskCommonCamera>(viewpoint.GetCamera());
		}

		private Vector3D GetCameraViewDirection()
		{
			// ViewDirection must hold at least three components (x, y, z); fewer would throw on
			// indexing.
			return new Vector3D(this._autodeskCommonCamera.ViewDirection[0], this._autodeskCommonCamera.ViewDirection[1], this._autodeskCommonCamera.ViewDirection[2]);
		}

		private Autodesk.Navisworks.Api.Point3D ConvertToNavisworksPoint3D(Vector3D point)
		{
			return new Autodesk.Navisworks.Api.Point3D(point.X, point.Y, point.Z);
		}
	}
}
