/*
 * Converts a Revit ViewOrientation3D between the Calvarix frame, in meters, and the Revit frame,
 * in feet, using a ProjectPosition. Going to Revit, the eye position is scaled to feet one
 * component at a time and then transformed by the project position. The up and forward directions
 * are only rotated by the project angle, since directions carry no length unit. Going back, each
 * step is undone in the reverse order. Both methods log the orientation at verbose level before
 * and after the conversion.
 */
using System;
using Autodesk.Revit.DB;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Revit.UI.Extensions;

namespace CalsaTo.Integrations.Revit.UI.Converters
{
    internal static class ViewOrientation3DConverter
    {
        /// <summary>
        /// Both arguments must be non-null; these checks run before anything is logged, so a null
        /// input fails without producing a log entry.
        /// </summary>
        public static ViewOrientation3D AdjustFromCalvarixToRevit(
            ViewOrientation3D calvarixViewOrientation3D,
            ProjectPosition projectPosition,
            IApplicationLoggingService logger)
        {
            if (calvarixViewOrientation3D == null)
            {
                throw new ArgumentNullException("calvarixViewOrientation3D must be not null.");
            }
            if (projectPosition == null)
            {
                throw new ArgumentNullException("projectPosition must be not null.");
            }

            logger.LogVerbose($"{nameof(AdjustFromCalvarixToRevit)}. View orientation in Calvarix units:\n" +
                            $"UpDirection: {calvarixViewOrientation3D.UpDirection}\n" +
                            $"EyePosition: {calvarixViewOrientation3D.EyePosition}\n" +
                            $"ForwardDirection: {calvarixViewOrientation3D.ForwardDirection}\n");

            var eyePosition = calvarixViewOrientation3D.EyePosition;
            // Scaling happens before TransformEyePosition, so the project-position transform
            // receives coordinates already in feet, Revit's internal length unit.
            var transformEyePosition = new XYZ(
                eyePosition.X.ConvertMetersIntoFeet(),
                eyePosition.Y.ConvertMetersIntoFeet(),
                eyePosition.Z.ConvertMetersIntoFeet())
                .TransformEyePosition(projectPosition);
            // Directions are not scaled: only the rotation by the project angle applies, and a
            // rotation leaves their length unchanged.
            var transformUpDirection = calvarixViewOrientation3D.UpDirection.TransformDirection(projectPosition.Angle);
            var transformForwardDirection = calvarixViewOrientation3D.ForwardDirection.TransformDirection(projectPosition.Angle);

            logger.LogVerbose($"{nameof(AdjustFromCalvarixToRevit)}. View orientation in Revit units:\n" +
                            $"UpDirection: {transformUpDirection}\n" +
                            $"EyePosition: {transformEyePosition}\n" +
                            $"ForwardDirection: {transformForwardDirection}\n");

            return new ViewOrientation3D(transformEyePosition, transformUpDirection, transformForwardDirection);
        }

        /// <summary>
        /// Inverse of AdjustFromCalvarixToRevit: the project-position transform is undone first,
        /// then feet become meters, the reverse of the forward order.
        /// </summary>
        public static ViewOrientation3D AdjustFromRevitToCalvarix(
            ViewOrientation3D revitViewOrientation3D,
            ProjectPosition projectPosition,
            IApplicationLoggingService logger)
        {
            if (revitViewOrientation3D == null)
            {
                throw new ArgumentNullException("revitViewOrientation3D must be not null.");
            }
            if (projectPosition == null)
            {
                throw new ArgumentNullException("projectPosition must be not null.");
            }

            logger.LogVerbose($"{nameof(AdjustFromRevitToCalvarix)}.View orientation in Revit units:\n" +
                            $"UpDirection: {revitViewOrientation3D.UpDirection}\n" +
                            $"EyePosition: {revitViewOrientation3D.EyePosition}\n" +
                            $"ForwardDirection: {revitViewOrientation3D.ForwardDirection}\n");

            // The inverse transform runs on the feet values that Revit supplies, and only its
            // result is then scaled to meters.
            var transformedEyePosition = ConvertFromFeetToMeters(revitViewOrientation3D.EyePosition.InverseTransformEyePosition(projectPosition));
            var transformedUpDirection = revitViewOrientation3D.UpDirection.InverseTransformDirection(projectPosition.Angle);
            var transformedForwardDirection = revitViewOrientation3D.ForwardDirection.InverseTransformDirection(projectPosition.Angle);

            logger.LogVerbose($"{nameof(AdjustFromRevitToCalvarix)}. View orientation in Calvarix units:\n" +
                            $"UpDirection: {transformedUpDirection}\n" +
                            $"EyePosition: {transformedEyePosition}\n" +
                            $"ForwardDirection: {transformedForwardDirection}\n");

            return new ViewOrientation3D(transformedEyePosition, transformedUpDirection, transformedForwardDirection);
        }

        /// <summary>
        /// Converts each component separately from feet to meters; only the eye position goes
        /// through it, because directions need no scaling.
        /// </summary>
        private static XYZ ConvertFromFeetToMeters(XYZ vector)
        {
            return new XYZ(vector.X.ConvertFeetIntoMeters(),
                            vector.Y.ConvertFeetIntoMeters(),
                            vector.Z.ConvertFeetIntoMeters());
        }
    }
}
