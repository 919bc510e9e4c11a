/*
 * Builds a BimViewpoint for a single clash result or for a clash group. It checks that it runs on
 * the UI thread, takes a screenshot at a quality chosen from the clash and the caller's flag, and
 * creates the viewpoint from the current view without hidden or selected elements. It then adds
 * colour groups that hold the IFC GUIDs of each clash's two items, keyed by two highlight colours.
 * Those colours are read from RootOptionsProvider at construction, or set later through
 * SetClashedItemsColors. The same GUIDs are also written as transparent and wireframe items.
 */
using Autodesk.Navisworks.Api;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos.Viewpoint;
using CalsaTo.Integrations.Common.UI.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace CalsaTo.Integrations.Navisworks.UI
{
    using Autodesk.Navisworks.Api.Clash;

    public class ClashResultBimViewpointBuilder
    {
        /// <summary>
        /// GUID lists for the two sides of one or more clashes; each clash adds at most one GUID
        /// per side.
        /// </summary>
        private class ClashResultCompositeItems
        {
            public List<string> CompositeItem1 { get; } = new List<string>();

            public List<string> CompositeItem2 { get; } = new List<string>();
        }

        /// <summary>
        /// Written as the viewpoint's default colour whenever colour groups are set.
        /// </summary>
        private const uint _defaultModelItemsColor = 0xFF252525;

        /// <summary>
        /// Used as dictionary keys in CreateColorGroups; if both values are equal, the two clash
        /// sides share one group.
        /// </summary>
        private uint _clashItemsFirstColor;
        private uint _clashItemsSecondColor;

        private readonly AbstractApplicationUiService _applicationUiService;
        private readonly NavisworksViewer _navisworksViewer;
        private readonly BimViewpointDtoBuilder _bimViewpointDtoBuilder = new BimViewpointDtoBuilder();
        private readonly DocumentUtils _documentUtils = new DocumentUtils();

        public ClashResultBimViewpointBuilder(
            AbstractApplicationUiService applicationUiService,
            NavisworksViewer navisworksViewer)
        {
            _applicationUiService = applicationUiService;
            _navisworksViewer = navisworksViewer;
            // Read once here; a later change to the options only reaches this builder through
            // SetClashedItemsColors.
            _clashItemsFirstColor = RootOptionsProvider.GetClashItem1HighlightingColor();
            _clashItemsSecondColor = RootOptionsProvider.GetClashItem2HighlightingColor();
        }

        /// <summary>
        /// Replaces both colours for the viewpoints built after this call.
        /// </summary>
        public void SetClashedItemsColors(uint clashItemsFirstColor, uint clashItemsSecondColor)
        {
            _clashItemsFirstColor = clashItemsFirstColor;
            _clashItemsSecondColor = clashItemsSecondColor;
        }

        /// <summary>
        /// Must run on the UI thread. Unlike the single-result overload, it sets no clash centre,
        /// and it pools the item GUIDs of every child clash.
        /// </summary>
        public BimViewpoint CreateBimViewpointFromClashResultGroup(ClashResultGroup clashResultGroup, bool canCreateLowerQualitySnapshot)
        {
            _applicationUiService.VerifyCurrentThreadIsUi();

            SnapshotSettings snapshotSettings = CreateSnapshotSettings(clashResultGroup, canCreateLowerQualitySnapshot);
            var screenshotData = GetScreenshot(snapshotSettings);

            var bimViewpoint = _navisworksViewer.CreateBimViewpointWithoutHiddenSelectedElements(screenshotData);

            var dataColorGroups = GetClashGroupColorGroups(clashResultGroup);
            // Any() is always true here, because the colour keys are always added, even with empty
            // lists.
            if (dataColorGroups.Any())
            {
                SetBimViewpointColorGroupsForClash(bimViewpoint, dataColorGroups);
            }

            return bimViewpoint;
        }

        public BimViewpoint CreateBimViewpointFromClashResult(ClashResult clashResult, bool canCreateLowerQualitySnapshot)
        {
            _applicationUiService.VerifyCurrentThreadIsUi();

            SnapshotSettings snapshotSettings = CreateSnapshotSettings(clashResult, canCreateLowerQualitySnapshot);
            var screenshotData = GetScreenshot(snapshotSettings);

            var bimViewpoint = _navisworksViewer.CreateBimViewpointWithoutHiddenSelectedElements(screenshotData);

            // Copies the clash centre coordinates into the DTO point stored with the viewpoint.
            var point = new PointOrDirection
            {
                X = clashResult.Center.X,
                Y = clashResult.Center.Y,
                Z = clashResult.Center.Z
            };
            _bimViewpointDtoBuilder.SetClashCenter(bimViewpoint, point);

            var dataColorGroups = GetClashResultColorGroups(clashResult);
            if (dataColorGroups.Any())
            {
                SetBimViewpointColorGroupsForClash(bimViewpoint, dataColorGroups);
            }

            return bimViewpoint;
        }

        /// <summary>
        /// Writes the default colour and the groups, then flattens every GUID from all groups into
        /// one list and passes it to both the transparent setter and the wireframe setter.
        /// </summary>
        private void SetBimViewpointColorGroupsForClash(BimViewpoint bimViewpoint, Dictionary<uint, List<string>> colorGroups)
        {
            _bimViewpointDtoBuilder.SetDefaultColor(bimViewpoint, _defaultModelItemsColor);
            _bimViewpointDtoBuilder.SetColorGroups(bimViewpoint, colorGroups);

            var modelItemGuids = colorGroups.SelectMany(i => i.Value).ToList();
            _bimViewpointDtoBuilder.SetTransparentModelItems(bimViewpoint, modelItemGuids, true);
            _bimViewpointDtoBuilder.SetWireframeModelItems(bimViewpoint, modelItemGuids, true);
        }

        /// <summary>
        /// High quality when the clash has a saved viewpoint or the caller disallows low quality;
        /// low quality only when neither holds. Example: no saved viewpoint and
        /// canCreateLowerQualitySnapshot set to true gives low quality.
        /// </summary>
        private SnapshotSettings CreateSnapshotSettings(IClashResult clashResult, bool canCreateLowerQualitySnapshot)
        {
            if (clashResult.HasSavedViewpoint)
            {
                return SnapshotSettings.CreateHighQuality();
            }

            if (!canCreateLowerQualitySnapshot)
            {
                return SnapshotSettings.CreateHighQuality();
            }

            return SnapshotSettings.CreateLowQuality();
        }

        private byte[] GetScreenshot(SnapshotSettings snapshotSettings)
        {
            // Passes tryUseSavedViewpoint as false on every call, whatever the clash has.
            return _navisworksViewer.GetScreenshotBytes(snapshotSettings, tryUseSavedViewpoint: false);
        }

        private Dictionary<uint, List<string>> GetClashResultColorGroups(ClashResult clashResult)
        {
            ClashResultCompositeItems compositeItems = GetClashResultCompositeItems(clashResult);

            // If both clash colours are set to the same value, both sides share one colour group.
            return CreateColorGroups(compositeItems.CompositeItem1, compositeItems.CompositeItem2);
        }

        /// <summary>
        /// Starts by mapping the first colour to firstItems. If the second colour equals the first,
        /// secondItems are appended to that same list, which changes the caller's firstItems;
        /// otherwise a second entry is added. Example: colours A and B give {A: first, B: second},
        /// while colours A and A give {A: first followed by second}. The result always has one or
        /// two keys.
        /// </summary>
        private Dictionary<uint, List<string>> CreateColorGroups(List<string> firstItems, List<string> secondItems)
        {
            var colorGroups = new Dictionary<uint, List<string>> { { _clashItemsFirstColor, firstItems } };
            if (colorGroups.TryGetValue(_clashItemsSecondColor, out var existingItems))
            {
                existingItems.AddRange(secondItems);
            }
            else
            {
                colorGroups.Add(_clashItemsSecondColor, secondItems);
            }

            return colorGroups;
        }

        /// <summary>
        /// Concatenates each child's side-one and side-two GUIDs without removing duplicates, so an
        /// item involved in several clashes appears several times; a group with no children yields
        /// two empty lists.
        /// </summary>
        private Dictionary<uint, List<string>> GetClashGroupColorGroups(ClashResultGroup clashResultGroup)
        {
            var compositeItem1 = new List<string>();
            var compositeItem2 = new List<string>();
            foreach (ClashResult clashResult in clashResultGroup.Children)
            {
                ClashResultCompositeItems compositeItems = GetClashResultCompositeItems(clashResult);
                compositeItem1.AddRange(compositeItems.CompositeItem1);
                compositeItem2.AddRange(compositeItems.CompositeItem2);
            }

            return CreateColorGroups(compositeItem1, compositeItem2);
        }

        /// <summary>
        /// A side is skipped when its composite item is null or has an empty InstanceGuid;
        /// otherwise its IFC GUID is taken from DocumentUtils.
        /// </summary>
        private ClashResultCompositeItems GetClashResultCompositeItems(ClashResult clashResult)
        {
            ClashResultCompositeItems compositeItems = new ClashResultCompositeItems();
            if (clashResult.CompositeItem1 != null && clashResult.CompositeItem1.InstanceGuid != System.Guid.Empty)
            {
                compositeItems.CompositeItem1.Add(_documentUtils.GetModelItemIfcGuid(clashResult.CompositeItem1));
            }

            if (clashResult.CompositeItem2 != null && clashResult.CompositeItem2.InstanceGuid != System.Guid.Empty)
            {
                compositeItems.CompositeItem2.Add(_documentUtils.GetModelItemIfcGuid(clashResult.CompositeItem2));
            }

            return compositeItems;
        }
    }
}
