/*
 * Describes a perspective camera; CameraHelpers.CalculateHorizontalFieldOfView can turn
 * FieldOfViewVertical and AspectRatio into a horizontal angle.
 */
namespace CalsaTo.Integrations.Common.Dtos.Viewpoint
{
    public class PerspectiveCamera
    {
        public PointOrDirection CameraViewPoint { get; set; }

        public PointOrDirection CameraDirection { get; set; }

        public PointOrDirection CameraUpVector { get; set; }

        public double? FieldOfView { get; set; }

        public double? FieldOfViewVertical { get; set; }

        public double? AspectRatio { get; set; }
    }
}
