/*
 * Moves eye positions and view directions between Revit internal coordinates and the frame given
 * by a ProjectPosition. The forward step shifts by the east-west and north-south offsets, rotates
 * by the project angle and shifts Z by the elevation. Each Inverse method undoes its forward
 * partner by applying the opposite steps in reverse order.
 */
using Autodesk.Revit.DB;
using CalsaTo.Integrations.Revit.UI.Geometry;

namespace CalsaTo.Integrations.Revit.UI.Extensions;

internal static class XYZExtension
{
	internal static XYZ TransformEyePosition(this XYZ coordinates, ProjectPosition projectPosition)
	{
		var projectOriginPosition = new Point2D(projectPosition.EastWest, projectPosition.NorthSouth);
		var eyeCoordinatesPosition = new Point2D(coordinates.X, coordinates.Y);

		// Translating first puts the project origin at (0, 0), so the rotation turns about it.
		// With origin (10, 0), angle 0 and elevation 1, the point (12, 3, 5) becomes (2, 3, 4).
		eyeCoordinatesPosition -= projectOriginPosition;

		// Rotation is clockwise in revit, while normally in mathematical terms, counter clock wise is the way to go.
		var angleRotationParameters = new AngleRotationParameters(-projectPosition.Angle);
		var rotatedEyeCoordinatesPosition = angleRotationParameters.Rotate(eyeCoordinatesPosition);

		return new XYZ
		(
			rotatedEyeCoordinatesPosition.X,
			rotatedEyeCoordinatesPosition.Y,
			coordinates.Z - projectPosition.Elevation
		);
	}

	internal static XYZ InverseTransformEyePosition(this XYZ coordinates, ProjectPosition projectPosition)
	{
		var eyeCoordinatesPosition = new Point2D(coordinates.X, coordinates.Y);
		// Rotates by the positive angle first and only then adds the origin back, so with the same
		// settings (2, 3, 4) returns to (12, 3, 5).
		var angleRotationParameters = new AngleRotationParameters(projectPosition.Angle);
		var rotatedEyeCoordinatesPosition = angleRotationParameters.Rotate(eyeCoordinatesPosition);
		var projectOriginPosition = new Point2D(projectPosition.EastWest, projectPosition.NorthSouth);
		rotatedEyeCoordinatesPosition += projectOriginPosition;
		return new XYZ
		(
			rotatedEyeCoordinatesPosition.X,
			rotatedEyeCoordinatesPosition.Y,
			coordinates.Z + projectPosition.Elevation
		);
	}

	internal static XYZ TransformDirection(this XYZ coordinates, double angle)
	{
		var eyeCoordinatesDirection = new Point2D(coordinates.X, coordinates.Y);
		// because we don't translate the rotate
		// Rotation is clockwise in revit, while normally in mathematical terms, counter clock wise is the way to go.
		var angleRotationParameters = new AngleRotationParameters(-angle);
		var rotatedEyeCoordinatesDirection = angleRotationParameters.Rotate(eyeCoordinatesDirection);

		// Z is kept and the result normalized, so the output is a unit direction whatever the
		// input length.
		return new XYZ
		(
			rotatedEyeCoordinatesDirection.X,
			rotatedEyeCoordinatesDirection.Y,
			coordinates.Z
		).Normalize();
	}

	internal static XYZ InverseTransformDirection(this XYZ coordinates, double angle)
	{
		return coordinates.TransformDirection(-angle);
	}
}
