/*
 * Sorts the document's model items that carry an instance GUID into collections for one BIM
 * viewpoint: all spaces, visible spaces and visible non-spaces, selected, transparent and
 * wireframe items, and items grouped by color. The constructor runs the whole capture at once.
 * Each GUID batch of the viewpoint becomes two lookups: the raw IFC strings, and the same strings
 * converted by IfcGuidConverter into Guids. Each item is matched first by its instance GUID, then
 * by an IFC GUID that is looked up on demand and cached in a per-item ModelItemInfo. The caller
 * owns the filled collections and must call Dispose to release them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Navisworks.Api;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos.Viewpoint;
using CalsaTo.Integrations.Common.Logging;

namespace CalsaTo.Integrations.Navisworks.UI
{
    /// <summary>
    /// Class provides data for <see cref="BimViewpoint" />.
    /// </summary>
    public class BimViewpointDocumentDataProvider : IDisposable
    {
        #region Fields

        /// <summary>
        /// Supplies the item enumeration, the space test and the per-item IFC GUID lookup used
        /// during capture.
        /// </summary>
        private readonly DocumentUtils _documentUtils = new DocumentUtils();
        /// <summary>
        /// These fields never change reference, but their contents are filled in by CaptureData;
        /// this one holds every space item, whether or not the viewpoint lists it.
        /// </summary>
        public readonly ModelItemCollection AllSpaceItems = new ModelItemCollection();
        public readonly ModelItemCollection VisibilitySpaceItems = new ModelItemCollection();
        public readonly ModelItemCollection VisibilityNonSpaceItems = new ModelItemCollection();
        public readonly ModelItemCollection SelectionItems = new ModelItemCollection();
        public readonly ModelItemCollection TransparencyItems = new ModelItemCollection();
        public readonly ModelItemCollection WireframeItems = new ModelItemCollection();
        /// <summary>
        /// Keyed by the color value of a ColorGroup; a collection is created only when the first
        /// item with that color is found.
        /// </summary>
        public readonly Dictionary<uint, ModelItemCollection> ColorGroups = new Dictionary<uint, ModelItemCollection>();

        #endregion

        /// <summary>
        /// Capture happens inside the constructor, so the collections are ready when it returns. A
        /// CanceledOperationException is logged and swallowed, leaving whatever had been added so
        /// far; any other exception propagates.
        /// </summary>
        public BimViewpointDocumentDataProvider(BimViewpoint bimViewpoint, Progress progress,
            IApplicationLoggingService applicationLoggingService)
        {
            if (bimViewpoint == null)
            {
                throw new ArgumentNullException("BimViewpoint parameter must be not null.");
            }

            if (progress == null)
            {
                throw new ArgumentNullException("Progress parameter must be not null.");
            }

            try
            {
                CaptureData(bimViewpoint, progress);
            }
            catch (CanceledOperationException exception)
            {
                applicationLoggingService.LogError(exception);
            }
        }

        #region Methods

        private void CaptureData(BimViewpoint bimViewpoint, Progress progress)
        {
            // A missing batch yields empty sets, so no item matches that category. Both forms are
            // kept so an item can match by its converted instance GUID or by its IFC GUID
            // property.
            HashSet<string> visibilityIfcGuids = PrepareIfcGuids(bimViewpoint.VisibilityGuidBatch?.Guids);
            HashSet<Guid> visibilityInstanceGuids = PrepareInstanceGuids(bimViewpoint.VisibilityGuidBatch?.Guids);
            HashSet<string> selectionIfcGuids = PrepareIfcGuids(bimViewpoint.SelectionGuidBatch?.Guids);
            HashSet<Guid> selectionInstanceGuids = PrepareInstanceGuids(bimViewpoint.SelectionGuidBatch?.Guids);
            HashSet<string> transparencyIfcGuids = PrepareIfcGuids(bimViewpoint.TransparencyGuidBatch?.Guids);
            HashSet<Guid> transparencyInstanceGuids = PrepareInstanceGuids(bimViewpoint.TransparencyGuidBatch?.Guids);
            HashSet<string> wireframeIfcGuids = PrepareIfcGuids(bimViewpoint.WireframeGuidBatch?.Guids);
            HashSet<Guid> wireframeInstanceGuids = PrepareInstanceGuids(bimViewpoint.WireframeGuidBatch?.Guids);
            Dictionary<string, uint> colorGroupIfcGuids = PrepareColorGroupIfcGuids(bimViewpoint.ColorGroups);
            Dictionary<Guid, uint> colorGroupInstanceGuids = PrepareColorGroupInstanceGuids(bimViewpoint.ColorGroups);

            progress.Update(0);

            int counter = 0;

            // The item list is disposed when the loop ends; only the collections filled here
            // outlive it.
            using (ModelItemCollection instanceGuidItems = _documentUtils.GetElementsWithInstanceGuid(false))
            {
                int modelItemsCount = instanceGuidItems.Count;

                foreach (ModelItem modelItem in instanceGuidItems)
                {
                    // Checked before every item. On cancel, color group collections are disposed
                    // and removed, while the fixed collections are only emptied so that Dispose
                    // can still release them.
                    if (progress.IsCanceled)
                    {
                        // Clear everything - process was canceled by the user
                        VisibilitySpaceItems.Clear();
                        VisibilityNonSpaceItems.Clear();
                        SelectionItems.Clear();
                        AllSpaceItems.Clear();
                        TransparencyItems.Clear();
                        WireframeItems.Clear();

                        foreach (ModelItemCollection colorGroupItem in ColorGroups.Values)
                        {
                            colorGroupItem.Clear();
                            colorGroupItem.Dispose();
                        }

                        ColorGroups.Clear();

                        return;
                    }

                    counter++;

                    bool isSpace = _documentUtils.IsSpace(modelItem);

                    if (isSpace)
                    {
                        AllSpaceItems.Add(modelItem);
                    }

                    // Created per item so the IFC GUID found by the first set check is reused by
                    // the later checks and the color lookup.
                    ModelItemInfo modelItemInfo = new ModelItemInfo(modelItem);

                    // Visible items are split by the space test; a visible item lands in exactly
                    // one of the two visibility collections.
                    if (IsInSet(modelItemInfo, visibilityIfcGuids, visibilityInstanceGuids))
                    {
                        if (isSpace)
                        {
                            VisibilitySpaceItems.Add(modelItem);
                        }
                        else
                        {
                            VisibilityNonSpaceItems.Add(modelItem);
                        }
                    }

                    if (IsInSet(modelItemInfo, selectionIfcGuids, selectionInstanceGuids))
                    {
                        SelectionItems.Add(modelItem);
                    }

                    if (IsInSet(modelItemInfo, transparencyIfcGuids, transparencyInstanceGuids))
                    {
                        TransparencyItems.Add(modelItem);
                    }

                    if (IsInSet(modelItemInfo, wireframeIfcGuids, wireframeInstanceGuids))
                    {
                        WireframeItems.Add(modelItem);
                    }

                    // An item can sit in several of the sets above at once, but in at most one
                    // color group.
                    bool inColorGroup =
                        TryGetColorGroup(modelItemInfo, colorGroupIfcGuids, colorGroupInstanceGuids, out uint color);

                    if (inColorGroup)
                    {
                        if (!ColorGroups.ContainsKey(color))
                        {
                            ColorGroups[color] = new ModelItemCollection();
                        }

                        ColorGroups[color].Add(modelItem);
                    }

                    // The loop body runs only when there is at least one item, so the divisor is
                    // never zero; with 200 items, the 50th reports 0.25.
                    progress.Update((float)counter / modelItemsCount);
                }
            }

            progress.Update(1);
        }

        /// <summary>
        /// Same matching order as IsInSet: the instance GUID is tried first, and the IFC GUID is
        /// looked up only when that misses.
        /// </summary>
        private bool TryGetColorGroup(ModelItemInfo modelItemInfo, Dictionary<string, uint> colorGroupIfcGuids,
            Dictionary<Guid, uint> colorGroupInstanceGuids, out uint color)
        {
            if (colorGroupInstanceGuids.TryGetValue(modelItemInfo.InstanceGuid, out uint colorFromInstance))
            {
                color = colorFromInstance;

                return true;
            }

            if (string.IsNullOrEmpty(modelItemInfo.IfcGuid))
            {
                string ifcGuid = _documentUtils.FindModelItemIfcGuid(modelItemInfo.ModelItem);

                if (ifcGuid == null)
                {
                    // The color value is meaningless whenever the method returns false.
                    color = 0;

                    return false;
                }

                modelItemInfo.IfcGuid = ifcGuid;
            }

            if (colorGroupIfcGuids.TryGetValue(modelItemInfo.IfcGuid, out uint colorFromIfcGuid))
            {
                color = colorFromIfcGuid;

                return true;
            }

            color = 0;

            return false;
        }

        /// <summary>
        /// Select color group ifc guids and colors from colors groups and create lookup dictionary, where key is IFC guid and value is the color.
        /// </summary>
        private Dictionary<string, uint> PrepareColorGroupIfcGuids(List<ColorGroup> bimViewpointColorGroups)
        {
            // When a GUID appears in several groups, the first group's color wins; for example, a
            // GUID listed under red and then under blue maps to red.
            if (bimViewpointColorGroups == null)
                return new Dictionary<string, uint>(0);

            Dictionary<string, uint> colorGroupToIfcGuid = new Dictionary<string, uint>();

            foreach (ColorGroup colorGroup in bimViewpointColorGroups)
            {
                // Every color group must carry a GuidBatch and a color value, since both are
                // dereferenced without checks.
                foreach (string guid in colorGroup.GuidBatch.Guids)
                {
                    if (!colorGroupToIfcGuid.ContainsKey(guid))
                    {
                        colorGroupToIfcGuid.Add(guid, colorGroup.ColorBatch.Color.Value);
                    }
                }
            }

            return colorGroupToIfcGuid;
        }

        /// <summary>
        /// Keeps the first color per converted Guid, so two strings that convert to the same Guid
        /// also resolve to the earlier group.
        /// </summary>
        private Dictionary<Guid, uint> PrepareColorGroupInstanceGuids(List<ColorGroup> bimViewpointColorGroups)
        {
            if (bimViewpointColorGroups == null)
                return new Dictionary<Guid, uint>(0);

            Dictionary<Guid, uint> colorGroupToInstanceGuid = new Dictionary<Guid, uint>();

            foreach (ColorGroup colorGroup in bimViewpointColorGroups)
            {
                foreach (string guid in colorGroup.GuidBatch.Guids)
                {
                    Guid convertedGuid = IfcGuidConverter.FromIfcGUID(guid);

                    if (!colorGroupToInstanceGuid.ContainsKey(convertedGuid))
                    {
                        colorGroupToInstanceGuid.Add(convertedGuid, colorGroup.ColorBatch.Color.Value);
                    }
                }
            }

            return colorGroupToInstanceGuid;
        }

        /// <summary>
        /// Despite the parameter names, this is used for the visibility, selection, transparency
        /// and wireframe sets alike.
        /// </summary>
        private bool IsInSet(ModelItemInfo modelItemInfo, HashSet<string> visibilityIfcGuids,
            HashSet<Guid> visibilityInstanceGuids)
        {
            if (visibilityInstanceGuids.Contains(modelItemInfo.InstanceGuid))
            {
                return true;
            }

            if (string.IsNullOrEmpty(modelItemInfo.IfcGuid))
            {
                // An item without an IFC GUID is not cached as such, so each later check repeats
                // this lookup for that item.
                string ifcGuid = _documentUtils.FindModelItemIfcGuid(modelItemInfo.ModelItem);

                if (ifcGuid == null)
                {
                    return false;
                }

                modelItemInfo.IfcGuid = ifcGuid;
            }

            if (visibilityIfcGuids.Contains(modelItemInfo.IfcGuid))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A null list becomes an empty set, so nothing in that category matches.
        /// </summary>
        private HashSet<string> PrepareIfcGuids(List<string> ifcGuids)
        {
            if (ifcGuids == null)
                return new HashSet<string>(0);

            return ifcGuids.Distinct().ToHashSet();
        }

        /// <summary>
        /// Converts each IFC string to a Guid so it can be compared directly with
        /// ModelItem.InstanceGuid.
        /// </summary>
        private HashSet<Guid> PrepareInstanceGuids(List<string> ifcGuids)
        {
            if (ifcGuids == null)
                return new HashSet<Guid>(0);

            return ifcGuids.Select(IfcGuidConverter.FromIfcGUID).ToHashSet();
        }

        /// <summary>
        /// Releases every collection this object owns; after a cancellation, ColorGroups is already
        /// empty, so only the fixed collections are disposed here.
        /// </summary>
        public void Dispose()
        {
            VisibilitySpaceItems.Dispose();
            VisibilityNonSpaceItems.Dispose();
            SelectionItems.Dispose();
            AllSpaceItems.Dispose();
            TransparencyItems.Dispose();
            WireframeItems.Dispose();

            foreach (ModelItemCollection colorGroupItem in ColorGroups.Values)
            {
                colorGroupItem.Dispose();
            }
        }

        #endregion

        /// <summary>
        /// Per-item cache shared by all the set checks and the color lookup within one loop
        /// iteration.
        /// </summary>
        private class ModelItemInfo
        {
            public Guid InstanceGuid { get; set; }
            /// <summary>
            /// Null until the first lookup that needs it succeeds; afterwards the cached value is
            /// used.
            /// </summary>
            public string IfcGuid { get; set; }
            public ModelItem ModelItem { get; set; }

            public ModelItemInfo(ModelItem modelItem)
            {
                InstanceGuid = modelItem.InstanceGuid;
                ModelItem = modelItem;
            }
        }
    }
}
