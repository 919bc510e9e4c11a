/*
 * Converts a camera and clipping state, held as plain arrays in model units, into the common
 * viewpoint DTOs in meters, and converts cameras back. The camera getters scale positions and the
 * orthographic width by UnitsToMetersScaleFactor but pass direction vectors through unchanged. The
 * From* factories copy DTO values back without scaling, so the scale factor stays zero unless the
 * caller sets it. ClipPlaneSet turns its state into clipping planes, preferring an oriented box
 * over its plane list. OrientedBox3D keeps its array form and its Navisworks API form in sync
 * through setters, and builds six box faces from its center, half-extents and rotation.
 */
using System.Collections.Generic;
using System.Linq;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos.Viewpoint;

namespace CalsaTo.Integrations.Navisworks.UI.Classes
{
    /// <summary>
    /// All three vector arrays are indexed 0 to 2 by the getters, so each must hold at least three
    /// elements before GetPerspectiveCamera or GetOrthogonalCamera is called.
    /// </summary>
    class AutodeskCommonCamera
    {
        /// <summary>
        /// Applied to Position and to the orthographic width, never to direction vectors; for
        /// example, with a factor of 0.001, a position X of 5000 becomes 5.
        /// </summary>
        public double UnitsToMetersScaleFactor { get; set; }

        public double[] Position { get; set; }

        public double[] ViewDirection { get; set; }

        public double[] UpDirection { get; set; }

        /// <summary>
        /// GetPerspectiveCamera reads this as a vertical angle in radians, converting it to
        /// degrees, while GetOrthogonalCamera multiplies it by AspectRatio as a length in model
        /// units.
        /// </summary>
        public double HeightField { get; set; }

        public double HorizontalExtentAtFocalDistance { get; set; }

        public double AspectRatio { get; set; }

        //Only used for perspective cameras.
        public double FieldOfView { get; set; }

        public PerspectiveCamera GetPerspectiveCamera()
        {
            // The horizontal field of view is derived from the vertical HeightField and
            // AspectRatio by CameraHelpers, and both angles are converted from radians to degrees
            // before they are stored.
            return new PerspectiveCamera
            {
                CameraViewPoint = new PointOrDirection {X = Position[0] * UnitsToMetersScaleFactor, Y = Position[1] * UnitsToMetersScaleFactor, Z = Position[2] * UnitsToMetersScaleFactor},
                CameraDirection = new PointOrDirection {X = ViewDirection[0], Y = ViewDirection[1], Z = ViewDirection[2]},
                CameraUpVector = new PointOrDirection {X = UpDirection[0], Y = UpDirection[1], Z = UpDirection[2]},
                FieldOfView = Common.Geometry.DegreesConverter.ConvertFromRadiansToDegrees(CameraHelpers.CalculateHorizontalFieldOfView(HeightField, AspectRatio)),
                FieldOfViewVertical = Common.Geometry.DegreesConverter.ConvertFromRadiansToDegrees(HeightField),
                AspectRatio = AspectRatio
            };
        }

        /// <summary>
        /// A null FieldOfView becomes 0, and HeightField, AspectRatio and UnitsToMetersScaleFactor
        /// are left at 0 because nothing here sets them.
        /// </summary>
        public static AutodeskCommonCamera FromPerspectiveCamera(PerspectiveCamera perspectiveCamera)
        {
            return new AutodeskCommonCamera
            {
                Position = ConvertPointOrDirection(perspectiveCamera.CameraViewPoint),
                ViewDirection = ConvertPointOrDirection(perspectiveCamera.CameraDirection),
                UpDirection = ConvertPointOrDirection(perspectiveCamera.CameraUpVector),
                FieldOfView = perspectiveCamera.FieldOfView.GetValueOrDefault()
            };
        }

        public OrthogonalCamera GetOrthogonalCamera()
        {
            // The width is height times aspect ratio, scaled to meters; for example, HeightField
            // 10, AspectRatio 1.5 and factor 0.001 give 0.015.
            return new OrthogonalCamera
            {
                CameraViewPoint = new PointOrDirection {X = Position[0] * UnitsToMetersScaleFactor, Y = Position[1] * UnitsToMetersScaleFactor, Z = Position[2] * UnitsToMetersScaleFactor},
                CameraDirection = new PointOrDirection {X = ViewDirection[0], Y = ViewDirection[1], Z = ViewDirection[2]},
                CameraUpVector = new PointOrDirection {X = UpDirection[0], Y = UpDirection[1], Z = UpDirection[2]},
                ViewFrustumWidth = HeightField * AspectRatio * UnitsToMetersScaleFactor
            };

        }

        public static AutodeskCommonCamera FromOrthographicCamera(OrthogonalCamera orthogonalCamera)
        {
            return new AutodeskCommonCamera
            {
                Position = ConvertPointOrDirection(orthogonalCamera.CameraViewPoint),
                ViewDirection = ConvertPointOrDirection(orthogonalCamera.CameraDirection),
                UpDirection = ConvertPointOrDirection(orthogonalCamera.CameraUpVector),
                HorizontalExtentAtFocalDistance = orthogonalCamera.ViewFrustumWidth.GetValueOrDefault()
            };
        }

        /// <summary>
        /// Null components become 0, but the DTO itself is dereferenced, so a null pointOrDirection
        /// throws.
        /// </summary>
        private static double[] ConvertPointOrDirection(PointOrDirection pointOrDirection)
        {
            return new double[] { pointOrDirection.X.GetValueOrDefault(), pointOrDirection.Y.GetValueOrDefault(), pointOrDirection.Z.GetValueOrDefault() };
        }
    }

    public class ClipPlane
    {
        public string Type { get; set; }

        public int Version { get; set; }

        public double[] Normal { get; set; }

        public double Distance { get; set; }

        public bool Enabled { get; set; }

        /// <summary>
        /// Type records the runtime class name, and new planes start enabled at version 1.
        /// </summary>
        public ClipPlane()
        {
            Type = GetType().Name;
            Version = 1;
            Enabled = true;
        }

        /// <summary>
        /// The two negations on Distance cancel, so the position is Normal times Distance in
        /// meters, while the emitted normal is flipped; for example, Normal (0,0,1), Distance 2 and
        /// factor 1 give position (0,0,2) with normal (0,0,-1).
        /// </summary>
        public ClippingPlane GetClippingPlane2(double unitsToMetersScaleFactor)
        {
            return new ClippingPlane
            {
                Position = new PointOrDirection()
                {
                    X = -Normal[0] * -Distance * unitsToMetersScaleFactor,
                    Y = -Normal[1] * -Distance * unitsToMetersScaleFactor,
                    Z = -Normal[2] * -Distance * unitsToMetersScaleFactor
                },
                Normal = new PointOrDirection()
                {
                    X = -Normal[0],
                    Y = -Normal[1],
                    Z = -Normal[2]
                }
            };
        }
    }
    public class ClipPlaneSet
    {
        public string Type { get; set; }

        public int Version { get; set; }

        public List<ClipPlane> Planes { get; set; }

        public OrientedBox3D OrientedBox { get; set; }

        public bool Enabled { get; set; }

        public ClipPlaneSet()
        {
            Type = GetType().Name;
            Version = 1;
            Enabled = true;

            Planes = new List<ClipPlane>();
        }

        /// <summary>
        /// A disabled set yields an empty list; a non-null OrientedBox replaces the plane list
        /// entirely, including each plane's Enabled flag; otherwise only enabled planes are
        /// converted.
        /// </summary>
        public List<ClippingPlane> GetClippingPlanes(double unitsToMetersScaleFactor)
        {
            if (Enabled == false)
                return new List<ClippingPlane>();

            if (OrientedBox != null)
                return OrientedBox.GetClippingPlanes(unitsToMetersScaleFactor);

            return Planes.Where(plane => plane.Enabled).Select(plane => plane.GetClippingPlane2(unitsToMetersScaleFactor)).ToList();
        }
    }

    public class OrientedBox3D
    {
        public string Type { get; set; }

        public int Version { get; set; }

        /// <summary>
        /// Expects a 2 by 3 array with row 0 as the minimum corner and row 1 as the maximum; the
        /// setter stores the array first, so the Min and Max setters write their values back into
        /// the same array.
        /// </summary>
        public double[,] Box
        {
            get => box;
            set
            {
                box = value;
                Min = new Autodesk.Navisworks.Api.Point3D(value[0, 0], value[0, 1], value[0, 2]);
                Max = new Autodesk.Navisworks.Api.Point3D(value[1, 0], value[1, 1], value[1, 2]);
            }
        }

        /// <summary>
        /// Holds three Euler angles in degrees; assigning it rebuilds Rotation2, whose setter then
        /// overwrites this same array with the angles read back from Rotation3D, so the caller's
        /// array is changed in place.
        /// </summary>
        public double[] Rotation
        {
            get => rotation;
            set
            {
                rotation = value;
                Rotation2 = Autodesk.Navisworks.Api.Rotation3D.CreateFromEulerAngles(
                    ConvertToRadians(value[0]), ConvertToRadians(value[1]), ConvertToRadians(value[2]));
            }
        }

        /// <summary>
        /// Writing Min or Max updates the matching row of box, keeping Box consistent with the API
        /// points.
        /// </summary>
        public Autodesk.Navisworks.Api.Point3D Min
        {
            get => min;
            set
            {
                min = value;
                box[0, 0] = value.X;
                box[0, 1] = value.Y;
                box[0, 2] = value.Z;
            }
        }

        public Autodesk.Navisworks.Api.Point3D Max
        {
            get => max;
            set
            {
                max = value;
                box[1, 0] = value.X;
                box[1, 1] = value.Y;
                box[1, 2] = value.Z;
            }
        }

        /// <summary>
        /// The setter writes the rotation's Euler angles back into the rotation array in degrees.
        /// </summary>
        public Autodesk.Navisworks.Api.Rotation3D Rotation2
        {
            get => rotation2;
            set
            {
                rotation2 = value;
                var angles = value.ToEulerAngles();
                rotation[0] = ConvertToDegrees(angles.X);
                rotation[1] = ConvertToDegrees(angles.Y);
                rotation[2] = ConvertToDegrees(angles.Z);
            }
        }

        /// <summary>
        /// Both arrays are allocated up front so the Min, Max and Rotation2 setters can write into
        /// them even before Box or Rotation is assigned.
        /// </summary>
        private double[,] box = new double[2, 3];
        private double[] rotation = new double[3];

        private Autodesk.Navisworks.Api.Point3D min;
        private Autodesk.Navisworks.Api.Point3D max;
        private Autodesk.Navisworks.Api.Rotation3D rotation2;

        public OrientedBox3D()
        {
            Type = GetType().Name;
            Version = 1;
        }

        /// <summary>
        /// Center and half-extents are computed in meters from the unrotated corners; only the face
        /// normals are rotated.
        /// </summary>
        public List<ClippingPlane> GetClippingPlanes(double unitsToMetersScaleFactor)
        {
            var matrix = new Autodesk.Navisworks.Api.Matrix3(Rotation2);

            var center = new Autodesk.Navisworks.Api.Point3D(
                (Min.X + Max.X) * 0.5 * unitsToMetersScaleFactor,
                (Min.Y + Max.Y) * 0.5 * unitsToMetersScaleFactor,
                (Min.Z + Max.Z) * 0.5 * unitsToMetersScaleFactor);

            var extents = new Autodesk.Navisworks.Api.Vector3D(
                (Max.X - Min.X) * 0.5 * unitsToMetersScaleFactor,
                (Max.Y - Min.Y) * 0.5 * unitsToMetersScaleFactor,
                (Max.Z - Min.Z) * 0.5 * unitsToMetersScaleFactor);

            // The six axis directions give the faces in a fixed order: +X, +Y, +Z, then -X, -Y,
            // -Z.
            var normals = new[]
            {
                new Autodesk.Navisworks.Api.Vector3D(1, 0, 0),
                new Autodesk.Navisworks.Api.Vector3D(0, 1, 0),
                new Autodesk.Navisworks.Api.Vector3D(0, 0, 1),
                new Autodesk.Navisworks.Api.Vector3D(-1, 0, 0),
                new Autodesk.Navisworks.Api.Vector3D(0, -1, 0),
                new Autodesk.Navisworks.Api.Vector3D(0, 0, -1),
            };

            var clippingPlanes = new List<ClippingPlane>();
            foreach (var normal in normals)
            {
                // The absolute dot product picks the half-extent along this normal's axis; for
                // example, extents (2,3,4) with normal (0,-1,0) give 3.
                var distance = System.Math.Abs(extents.Dot(normal));
                var rotatedNormal = normal.Multiply(matrix);
                // Moving from the center along the rotated normal by that half-extent lands on the
                // face center, with the normal pointing outward; for example, Min (0,0,0), Max
                // (4,6,8), factor 1 and no rotation put the +X plane at (4,3,4) with normal
                // (1,0,0).
                var position = center + rotatedNormal * distance;
                
                clippingPlanes.Add(new ClippingPlane
                {
                    Normal = new PointOrDirection()
                    {
                        X = rotatedNormal.X,
                        Y = rotatedNormal.Y,
                        Z = rotatedNormal.Z,
                    },
                    Position = new PointOrDirection()
                    {
                        X = position.X,
                        Y = position.Y,
                        Z = position.Z
                    }
                });
            }

            return clippingPlanes;
        }

        /// <summary>
        /// Used by the Rotation setter to feed degrees into CreateFromEulerAngles; ConvertToDegrees
        /// is its inverse and is used by the Rotation2 setter.
        /// </summary>
        private double ConvertToRadians(double degrees) => degrees * System.Math.PI / 180;

        private double ConvertToDegrees(double radian) => radian * 180 / System.Math.PI;
    }
}
