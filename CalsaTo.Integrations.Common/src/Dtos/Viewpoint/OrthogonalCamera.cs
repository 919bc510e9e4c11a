/*
 * Describes an orthographic camera by its position, direction and up vector; ViewFrustumWidth may
 * be null.
 */
namespace CalsaTo.Integrations.Common.Dtos.Viewpoint
{
    public class OrthogonalCamera
    {
        public PointOrDirection CameraViewPoint { get; set; }

        public PointOrDirection CameraDirection { get; set; }

        public PointOrDirection CameraUpVector { get; set; }

        public double? ViewFrustumWidth { get; set; }
    }
}
