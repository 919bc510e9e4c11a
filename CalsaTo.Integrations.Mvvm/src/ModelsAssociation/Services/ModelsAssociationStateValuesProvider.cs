/*
 * Maps each ModelsSynchronizationState to a localized tooltip text and a pair of button icons
 * sized 24x24 and 16x16. Each state picks one resource string and two PNG file names. The images
 * are then built from files in a ModelsAssociation\Resources folder next to the executing
 * assembly, so those files must be deployed there. A value outside the four handled states throws
 * ArgumentOutOfRangeException before any file path is built.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;
using CalsaTo.Integrations.Mvvm.Properties;

namespace CalsaTo.Integrations.Mvvm.ModelsAssociation.Services
{
    public class ModelsAssociationStateValuesProvider : IModelsAssociationStateValuesProvider
    {
        public ModelsAssociationStateValues GetStateValues(ModelsSynchronizationState state)
        {
            string toolTipText;
            string icon24x24;
            string icon16x16;

            // Only Normal, Disabled, Update and Warning are mapped; each uses the same naming
            // pattern, "models-mapping-<state>_<size>.png".
            switch (state)
            {
                case ModelsSynchronizationState.Normal:
                    toolTipText = Resources.ModelsMappingHoverTextNormal;
                    icon24x24 = "models-mapping-normal_24x24.png";
                    icon16x16 = "models-mapping-normal_16x16.png";
                    break;
                case ModelsSynchronizationState.Disabled:
                    toolTipText = Resources.ModelsMappingHoverTextDisabled;
                    icon24x24 = "models-mapping-disabled_24x24.png";
                    icon16x16 = "models-mapping-disabled_16x16.png";
                    break;
                case ModelsSynchronizationState.Update:
                    toolTipText = Resources.ModelsMappingHoverTextUpdate;
                    icon24x24 = "models-mapping-update_24x24.png";
                    icon16x16 = "models-mapping-update_16x16.png";
                    break;
                case ModelsSynchronizationState.Warning:
                    toolTipText = Resources.ModelsMappingHoverTextWarning;
                    icon24x24 = "models-mapping-warning_24x24.png";
                    icon16x16 = "models-mapping-warning_16x16.png";
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(state), state, null);
            }

            // Icons are located relative to the assembly's own directory rather than the current
            // working directory, so the process's start folder does not matter.
            var assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // The relative part uses a backslash, so the path is Windows-style; Path.Combine keeps
            // the absolute assembly directory as the root.
            var icon24x24FilePath = Path.Combine(assemblyPath, @"ModelsAssociation\Resources", icon24x24);
            var icon16x16FilePath = Path.Combine(assemblyPath, @"ModelsAssociation\Resources", icon16x16);

            // New BitmapImage objects are created on every call, and nothing is cached between
            // calls.
            return new ModelsAssociationStateValues
            {
                TooltipText = toolTipText,
                ButtonIcon24x24 = new BitmapImage(new Uri(icon24x24FilePath)),
                ButtonIcon16x16 = new BitmapImage(new Uri(icon16x16FilePath))
            };
        }
    }
}
