/*
 * Fills parts of a BimViewpoint in place. ViewDetails and StateModels are created on first use, so
 * the setters can be called in any order and keep each other's values.
 */
using CalsaTo.Integrations.Common.Dtos.Viewpoint;
using System.Collections.Generic;
using System.Linq;

namespace CalsaTo.Integrations.Navisworks.UI
{
    /// <summary>
    /// Shapes the state parts of a viewpoint. A state is given as its default value plus the
    /// guids of the elements that differ from it.
    /// </summary>
    public class BimViewpointDtoBuilder
    {
        public void SetClashCenter(BimViewpoint bimViewpoint, PointOrDirection clashCenter)
        {
            GetViewDetails(bimViewpoint).ClashCenter = clashCenter;
        }

        public void SetDefaultColor(BimViewpoint bimViewpoint, uint color)
        {
            GetStateModels(bimViewpoint).DefaultColor = color;
        }

        public void SetColorGroups(BimViewpoint bimViewpoint, Dictionary<uint, List<string>> colorGroups)
        {
            // Replaces any earlier groups with one group per colour key. Each guid list is copied,
            // so later changes to the caller's list do not reach the viewpoint.
            bimViewpoint.ColorGroups = colorGroups.Select(group => new ColorGroup
            {
                ColorBatch = new ColorBatch { Color = group.Key },
                GuidBatch = new GuidBatch { Guids = group.Value.ToList() }
            }).ToList();
        }

        public void SetTransparentModelItems(BimViewpoint bimViewpoint, List<string> exceptionGuids, bool defaultValue)
        {
            // Both the default and the exception batch are replaced. For example, with
            // defaultValue false and guids a and b, only a and b differ from the default.
            GetStateModels(bimViewpoint).TransparencyModel = new StateModel { DefaultValue = defaultValue };
            bimViewpoint.TransparencyGuidBatch = new GuidBatch { Guids = exceptionGuids.ToList() };
        }

        public void SetWireframeModelItems(BimViewpoint bimViewpoint, List<string> exceptionGuids, bool defaultValue)
        {
            GetStateModels(bimViewpoint).WireframeModel = new StateModel { DefaultValue = defaultValue };
            bimViewpoint.WireframeGuidBatch = new GuidBatch { Guids = exceptionGuids.ToList() };
        }

        /// <summary>
        /// ??= keeps an existing instance and assigns a new one only when the property is null.
        /// </summary>
        private static ViewDetails GetViewDetails(BimViewpoint bimViewpoint) => bimViewpoint.ViewDetails ??= new ViewDetails();

        private static StateModels GetStateModels(BimViewpoint bimViewpoint) => GetViewDetails(bimViewpoint).StateModels ??= new StateModels();
    }
}
