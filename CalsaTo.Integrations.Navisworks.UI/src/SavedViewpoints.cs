/*
 * Converts the active Navisworks document's saved-viewpoint tree into SavedViewpoint DTOs,
 * recursing into groups. A perspective view becomes Image, and any other projection becomes View.
 * Non-perspective views are kept only when the server reports orthographic support, and a group is
 * kept only if at least one child survives. Each DTO gets its parent DTO and an index counted
 * among its siblings.
 */
using Autodesk.Navisworks.Api;
using CalsaTo.Integrations.Common.Dtos.SavedViewpoints;
using CalsaTo.Integrations.Common.Dtos.SavedViewpoints.Enums;
using CalsaTo.Integrations.Common.Interfaces;
using CalsaTo.Integrations.Common.Services;
using System.Collections.Generic;
using SavedViewpoint = CalsaTo.Integrations.Common.Dtos.SavedViewpoints.SavedViewpoint;

namespace CalsaTo.Integrations.Navisworks.UI
{
    public class SavedViewpoints : ISavedViewpoint
    {
        private IBimServerCapabilities bimServerCapabilities;

        public SavedViewpoints(IBimServerCapabilities bimServerCapabilities)
        {
            this.bimServerCapabilities = bimServerCapabilities;
        }

        public IList<SavedViewpoint> GetSavedViewpoints()
        {
            Document doc = Application.ActiveDocument;
            // Starts the recursion at the top-level saved items, with no parent.
            return ProcessSavedItem(doc.SavedViewpoints.Value);
        }

        /// <summary>
        /// Builds the DTOs for one level of the tree and calls itself for each group. Items that
        /// are neither groups nor saved viewpoints produce nothing.
        /// </summary>
        private IList<SavedViewpoint> ProcessSavedItem(SavedItemCollection savedItems, SavedViewpoint parentSavedViewpointDto = default)
        {
            // Despite its name, this is the item's position within the current collection, not its
            // nesting level. It increases for every item, skipped ones included. For example, with
            // a group, then a dropped orthographic view, then a perspective view, the kept view
            // gets 2.
            int depth = 0;
            List<SavedViewpoint> savedViewpointDtos = new List<SavedViewpoint>();

            foreach (SavedItem savedItem in savedItems)
            {
                if (savedItem.IsGroup)
                {
                    // The group DTO is created before the recursion so its children can reference
                    // it as their parent.
                    SavedViewpoint savedViewpointDto = new SavedViewpoint(savedItem.Guid.ToString(), depth, parentSavedViewpointDto, SavedViewpointType.Group, savedItem.DisplayName, true);
                    IList<SavedViewpoint> children = ProcessSavedItem(((GroupItem)savedItem).Children, savedViewpointDto);
                    // Groups with no kept descendants are dropped entirely, so the tree never
                    // contains empty groups.
                    if (children.Count > 0)
                    {
                        savedViewpointDto.Children.AddRange(children);
                        savedViewpointDtos.Add(savedViewpointDto);
                    }
                }
                else
                {
                    switch (savedItem)
                    {
                        case Autodesk.Navisworks.Api.SavedViewpoint viewpoint when viewpoint != null:
                        {
                            SavedViewpointType viewpointType = viewpoint.Viewpoint.Projection == ViewpointProjection.Perspective
                                ? SavedViewpointType.Image
                                : SavedViewpointType.View;

                            // Perspective views are always kept. Other projections need the
                            // server's orthographic capability.
                            if (bimServerCapabilities.OrthographicEnabled() || viewpointType == SavedViewpointType.Image)
                            {
                                savedViewpointDtos.Add(new SavedViewpoint(savedItem.Guid.ToString(), depth, parentSavedViewpointDto, viewpointType, savedItem.DisplayName, true));
                            }
                            break;
                        }
                    }
                }

                depth++;
            }

            return savedViewpointDtos;
        }
    }
}
