/*
 * Applies a stored BIM viewpoint's per-item state to the active Navisworks document: visibility,
 * selection, transparency, colour overrides and, in one case, wireframe shown as transparency.
 * Both public entry points run the same steps in the same order. TryApplyUsingEnumeration takes
 * prebuilt item collections from a BimViewpointDocumentDataProvider under a cancellable progress
 * dialog, while ApplyUsingSearchApi resolves each GUID list itself through the search API. Each
 * step's duration is logged. The per-state helpers share one pattern: a default state applies to
 * items in general, and the listed GUIDs are exceptions that take the opposite state.
 */
using Autodesk.Navisworks.Api;
using System;
using System.Collections.Generic;
using CalsaTo.Integrations.Common.Dtos.Viewpoint;
using CalsaTo.Integrations.Common.Logging;
using System.Diagnostics;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.UI.Properties;
using CalsaTo.Integrations.Common.HeapAnalytics.Events;

namespace CalsaTo.Integrations.Navisworks.UI
{
    public class BimViewPointItemPropertiesApplier
    {
        /// <summary>
        /// Transparency written for items in the transparent state, on the 0-to-1 scale that
        /// OverridePermanentTransparency takes; items in the opposite state get 0.
        /// </summary>
        private const double DefaultTransparency = 0.9;
        private readonly DocumentUtils _documentUtils = new DocumentUtils();
        
        /// <summary>
        /// Returns false only when the user cancels the progress dialog while the data provider is
        /// being built; otherwise it runs every step and returns true. The defaults are compared
        /// with '== true', so only an explicit true turns a state on by default.
        /// </summary>
        public bool TryApplyUsingEnumeration(BimViewpoint bimViewpoint, IApplicationLoggingService applicationLoggingService, Analytics analytics)
        {
            var isVisibleByDefault = bimViewpoint.ViewDetails.StateModels.VisibilityModel.DefaultValue == true;
            var isSelectedByDefault = bimViewpoint.ViewDetails.StateModels.SelectionModel.DefaultValue == true;
            var isTransparentByDefault = bimViewpoint.ViewDetails.StateModels.TransparencyModel.DefaultValue == true;
            var isWireframeByDefault = bimViewpoint.ViewDetails.StateModels.WireframeModel.DefaultValue == true;

            // The provider receives this progress object, so cancellation is checked only once the
            // provider has finished building; the finally block closes the dialog on every exit,
            // including the cancel return and exceptions.
            Autodesk.Navisworks.Api.Progress progress = Autodesk.Navisworks.Api.Application.BeginProgress(Resources.APPLYING_VIEWPOINT_TITLE, Resources.APPLYING_VIEWPOINT_CANCELATION_WARNING_MESSAGE);
            analytics?.BimViewpointApplyingHiddenSelectedElementsProgressDialogOpened(Areas.Navisworks);
            // Measures how long the dialog stays open; only the cancel path stops it and reports
            // the elapsed time to analytics.
            var analyticsStopwatch = new Stopwatch();
            analyticsStopwatch.Start();

            // Separate timer for the per-step log lines, restarted before each step.
            var sw = new Stopwatch();
            try
            {
                // Disposed when the block ends, so its collections are only valid inside it; every
                // apply step below reads them here.
                using (BimViewpointDocumentDataProvider data = new BimViewpointDocumentDataProvider(bimViewpoint, progress, applicationLoggingService))
                {
                    if (progress.IsCanceled)
                    {
                        analyticsStopwatch.Stop();
                        analytics?.BimViewpointApplyingHiddenSelectedElementsProgressDialogClickedCancel(Areas.Navisworks, analyticsStopwatch.Elapsed);
                        return false;
                    }
                    
                    sw.Start();
                    // Format 1 has a single visibility default, so spaces and other elements are
                    // merged into one exception list. A version other than 1 or 2 leaves
                    // visibility untouched, though the step's time is still logged.
                    if (bimViewpoint.ViewDetails.Version == 1)
                    {
                        // Has to be for backward compatible to old .bcf file which does not have BimSpaceVisible property
                        ModelItemCollection visibilityItems = new ModelItemCollection();
                        visibilityItems.AddRange(data.VisibilityNonSpaceItems);
                        visibilityItems.AddRange(data.VisibilitySpaceItems);
                        ApplyHiddenModelItems(visibilityItems, isVisibleByDefault);

                    }
                    else if (bimViewpoint.ViewDetails.Version == 2)
                    {
                        // Format 2 has one default for spaces and another for all other elements.
                        bool isSpacesVisibleByDefault = bimViewpoint.ViewDetails.StateModels.SpacesVisible == true;
                        ApplyHiddenModelItems(data, isVisibleByDefault, isSpacesVisibleByDefault);

                    }
                    LogTime("ApplyUsingEnumeration", "ApplyHiddenModelItems", sw.Elapsed, applicationLoggingService);

                    sw.Restart();
                    ApplySelectedModelItems(data.SelectionItems, isSelectedByDefault);
                    LogTime("ApplyUsingEnumeration", "ApplySelectedModelItems", sw.Elapsed, applicationLoggingService);

                    sw.Restart();
                    ApplyTransparencyModelItems(data.TransparencyItems, isTransparentByDefault);
                    LogTime("ApplyUsingEnumeration", "ApplyTransparencyModelItems", sw.Elapsed, applicationLoggingService);

                    sw.Restart();
                    ApplyColorGroups(data.ColorGroups);
                    LogTime("ApplyUsingEnumeration", "ApplyColorGroups", sw.Elapsed, applicationLoggingService);

                    // Transparency has already been written above, so when this check allows it
                    // the wireframe items override that transparency rather than the other way
                    // round.
                    if (CanApplyWireframeAsTransparency(bimViewpoint))
                    {
                        sw.Restart();
                        ApplyWireframeAsTransparencyModelItems(data.WireframeItems, isWireframeByDefault);
                        LogTime("ApplyUsingEnumeration", "ApplyWireframeAsTransparencyModelItems", sw.Elapsed, applicationLoggingService);
                    }

                    return true;
                }
            }
            finally
            {
                // Paired with BeginProgress; runs after the provider has been disposed, whichever
                // way the try block was left.
                Autodesk.Navisworks.Api.Application.EndProgress();
            }
        }

        /// <summary>
        /// Same steps and order as TryApplyUsingEnumeration, but with no progress dialog, no
        /// cancellation and no shared provider: each step resolves its own GUID list through
        /// GetModelItemsByIfcGuid.
        /// </summary>
        public void ApplyUsingSearchApi(BimViewpoint bimViewpoint, IApplicationLoggingService applicationLoggingService)
        {
            var isVisibleByDefault = bimViewpoint.ViewDetails.StateModels.VisibilityModel.DefaultValue == true;
            var isSelectedByDefault = bimViewpoint.ViewDetails.StateModels.SelectionModel.DefaultValue == true;
            var isTransparentByDefault = bimViewpoint.ViewDetails.StateModels.TransparencyModel.DefaultValue == true;
            var isWireframeByDefault = bimViewpoint.ViewDetails.StateModels.WireframeModel.DefaultValue == true;

            var sw = new Stopwatch();
            sw.Start();

            if (bimViewpoint.ViewDetails.Version == 1)
            {
                // Has to be for backward compatible to old .bcf file which does not have BimSpaceVisible property    
                ApplyHiddenModelItems(bimViewpoint, isVisibleByDefault);
            }
            else if (bimViewpoint.ViewDetails.Version == 2)
            {
                bool isSpacesVisibleByDefault = bimViewpoint.ViewDetails.StateModels.SpacesVisible == true;
                // A null batch gives a null list, which GetModelItemsByIfcGuid turns into an empty
                // collection.
                var visibilityList = bimViewpoint.VisibilityGuidBatch?.Guids;

                // All four collections are disposed when the block ends, after visibility has been
                // applied.
                using (var visibleModelItems = GetModelItemsByIfcGuid(visibilityList))
                using (var allSpacesElements = _documentUtils.GetSpaces(false))
                using (var visibilitySpaceItems = new ModelItemCollection())
                using (var visibilityNonSpaceItems = new ModelItemCollection())
                {
                    // Splits the found items into spaces and other elements to give the two
                    // exception lists that the five-argument ApplyHiddenModelItems expects.
                    foreach (var item in visibleModelItems)
                    {
                        if (_documentUtils.IsSpace(item))
                        {
                            visibilitySpaceItems.Add(item);
                        }
                        else
                        {
                            visibilityNonSpaceItems.Add(item);
                        }
                    }

                    ApplyHiddenModelItems(visibilitySpaceItems, visibilityNonSpaceItems, allSpacesElements, isVisibleByDefault, isSpacesVisibleByDefault);
                }
            }
            LogTime("ApplyUsingSearchApi", "ApplyHiddenModelItems", sw.Elapsed, applicationLoggingService);

            sw.Restart();
            ApplySelectedModelItems(bimViewpoint, isSelectedByDefault);
            LogTime("ApplyUsingSearchApi", "ApplySelectedModelItems", sw.Elapsed, applicationLoggingService);

            sw.Restart();
            ApplyTransparencyModelItems(bimViewpoint, isTransparentByDefault);
            LogTime("ApplyUsingSearchApi", "ApplyTransparencyModelItems", sw.Elapsed, applicationLoggingService);

            sw.Restart();
            ApplyColorGroups(bimViewpoint);
            LogTime("ApplyUsingSearchApi", "ApplyColorGroups", sw.Elapsed, applicationLoggingService);

            if (CanApplyWireframeAsTransparency(bimViewpoint))
            {
                sw.Restart();
                ApplyWireframeAsTransparencyModelItems(bimViewpoint, isWireframeByDefault);
                LogTime("ApplyUsingSearchApi", "ApplyWireframeAsTransparencyModelItems", sw.Elapsed, applicationLoggingService);
            }
        }

        /// <summary>
        /// True only when nothing is transparent by default, no transparency GUIDs are listed, and
        /// at least one wireframe GUID is. A null batch or list makes the '?.Count &gt; 0'
        /// comparison false. Example: a false transparency default, an empty transparency list and
        /// three wireframe GUIDs give true; adding one transparency GUID gives false, so wireframe
        /// never overwrites real transparency exceptions.
        /// </summary>
        private static bool CanApplyWireframeAsTransparency(BimViewpoint viewpoint)
        {
            var isTransparentByDefault = viewpoint.ViewDetails.StateModels.TransparencyModel.DefaultValue == true;
            var hasTransparentOverrides = viewpoint.TransparencyGuidBatch?.Guids?.Count > 0;
            var hasWireframeOverrides = viewpoint.WireframeGuidBatch?.Guids?.Count > 0;

            return isTransparentByDefault == false && hasTransparentOverrides == false && hasWireframeOverrides;
        }

        /// <summary>
        /// Wireframe is represented by transparency: the wireframe GUIDs and default go through the
        /// same transparency routine, and the resolved collection is disposed afterwards.
        /// </summary>
        private void ApplyWireframeAsTransparencyModelItems(BimViewpoint viewpoint, bool defaultWireframe)
        {
            var wireframeList = viewpoint.WireframeGuidBatch?.Guids;
            using (var trWireModelItems = GetModelItemsByIfcGuid(wireframeList))
            {
                ApplyTransparencyModelItems(trWireModelItems, defaultWireframe);
            }
        }

        /// <summary>
        /// Enumeration-path counterpart; the collection comes from the data provider and is not
        /// disposed here.
        /// </summary>
        private void ApplyWireframeAsTransparencyModelItems(ModelItemCollection wireframeData, bool wireframeByDefault)
        {
            ApplyTransparencyModelItems(wireframeData, wireframeByDefault);
        }

        /// <summary>
        /// Example line: "Applying ApplyColorGroups using ApplyUsingEnumeration method time =
        /// 00:00:00.0123456".
        /// </summary>
        private void LogTime(string methodType, string stepName, TimeSpan time, IApplicationLoggingService applicationLoggingService)
        {
            applicationLoggingService.LogInformation($"Applying {stepName} using {methodType} method time = {time}");
        }

        /// <summary>
        /// Does nothing when the viewpoint or its ColorGroups is null. Each group's GUIDs are
        /// resolved and painted with the group's colour, unpacked from a uint by ColorConverter.
        /// Each call sets a permanent override on the document, so for an item listed in several
        /// groups the later group's colour is the one left.
        /// </summary>
        private void ApplyColorGroups(BimViewpoint bimViewpoint)
        {
            if (bimViewpoint?.ColorGroups == null)
                return;

            var document = Autodesk.Navisworks.Api.Application.ActiveDocument;
            foreach (var colorGroup in bimViewpoint.ColorGroups)
            {
                var colorItems = GetModelItemsByIfcGuid(colorGroup.GuidBatch.Guids);
                var color = ColorConverter.ColorFromUint(colorGroup.ColorBatch.Color.Value);
                document.Models.OverridePermanentColor(colorItems, color);
            }
        }

        /// <summary>
        /// Search-API wrapper: resolves the transparency GUIDs, applies the collection overload,
        /// then disposes the collection.
        /// </summary>
        private void ApplyTransparencyModelItems(BimViewpoint viewpoint, bool transparencyByDefault)
        {
            var transparencyList = viewpoint.TransparencyGuidBatch?.Guids;
            using (var trModelItems = GetModelItemsByIfcGuid(transparencyList))
            {
                ApplyTransparencyModelItems(trModelItems, transparencyByDefault);
            }
        }

        /// <summary>
        /// Search-API wrapper for format 1 visibility: all listed GUIDs form one exception list,
        /// with no split for spaces.
        /// </summary>
        private void ApplyHiddenModelItems(BimViewpoint viewpoint, bool defaultVisibility)
        {
            var visibilityList = viewpoint.VisibilityGuidBatch?.Guids;
            using (var visibleModelItems = GetModelItemsByIfcGuid(visibilityList))
            {
                ApplyHiddenModelItems(visibleModelItems, defaultVisibility);
            }
        }

        /// <summary>
        /// Search-API wrapper: resolves the selection GUIDs, applies the collection overload, then
        /// disposes the collection.
        /// </summary>
        private void ApplySelectedModelItems(BimViewpoint viewpoint, bool defaultSelection)
        {
            var selectionList = viewpoint.SelectionGuidBatch?.Guids;
            using (var selectedModelItems = GetModelItemsByIfcGuid(selectionList))
            {
                ApplySelectedModelItems(selectedModelItems, defaultSelection);
            }
        }

        /// <summary>
        /// Visible by default: all hidden flags are cleared, then the listed items are hidden.
        /// Hidden by default: an empty list hides the root items and so the whole model. Otherwise
        /// everything outside the list, found with Invert, is hidden, and the listed items are
        /// unhidden last so they end up visible. Example: items A, B and C with list {B} and a
        /// hidden default leaves only B visible.
        /// </summary>
        private void ApplyHiddenModelItems(ModelItemCollection visibilityData, bool visibleByDefault)
        {
            var document = Autodesk.Navisworks.Api.Application.ActiveDocument;
            if (visibleByDefault)
            {
                document.Models.ResetAllHidden();
                if (visibilityData.Count > 0)
                {
                    document.Models.SetHidden(visibilityData, true);
                }
            }
            else
            {
                if (visibilityData.Count == 0)
                {
                    document.Models.SetHidden(document.Models.RootItems, true);
                    return;
                }

                // A copy is inverted so that visibilityData still holds the listed items for the
                // unhide step below.
                using (var visibilityDataInverted = new ModelItemCollection(visibilityData))
                {
                    visibilityDataInverted.Invert(document);
                    if (visibilityDataInverted.Count > 0)
                    {
                        document.Models.SetHidden(visibilityDataInverted, true);
                    }
                }

                document.Models.SetHidden(visibilityData, false);
            }
        }

        /// <summary>
        /// Passes the provider's space, non-space and all-spaces collections to the five-argument
        /// overload; none of them are disposed here, because the provider holds them.
        /// </summary>
        private void ApplyHiddenModelItems(BimViewpointDocumentDataProvider data, bool isVisibleByDefault, bool isSpacesVisibleByDefault)
        {
            var visibilitySpaceItems = data.VisibilitySpaceItems;
            var visibilityNonSpaceItems = data.VisibilityNonSpaceItems;
            var allSpacesElements = data.AllSpaceItems;

            ApplyHiddenModelItems(visibilitySpaceItems, visibilityNonSpaceItems, allSpacesElements, isVisibleByDefault, isSpacesVisibleByDefault);
        }


        /// <summary>
        /// Enumeration-path colour step: each key is a packed colour and its value holds the items
        /// to paint; an empty dictionary changes nothing.
        /// </summary>
        private void ApplyColorGroups(Dictionary<uint, ModelItemCollection> dataColorGroups)
        {
            var document = Autodesk.Navisworks.Api.Application.ActiveDocument;
            foreach (var colorGroup in dataColorGroups)
            {
                Autodesk.Navisworks.Api.Color color = ColorConverter.ColorFromUint(colorGroup.Key);
                document.Models.OverridePermanentColor(colorGroup.Value, color);
            }
        }

        /// <summary>
        /// Listed items get trueValue and all others get defaultValue. With a false default, listed
        /// items get 0.9 and the rest 0; with a true default, listed items get 0 and the rest 0.9.
        /// An empty list sets every element that has an instance GUID to the default. Otherwise the
        /// inverse of the list gets the default first, and the listed items get their value second.
        /// </summary>
        private void ApplyTransparencyModelItems(ModelItemCollection transparencyData, bool transparencyByDefault)
        {
            var document = Autodesk.Navisworks.Api.Application.ActiveDocument;
            
            var defaultValue = transparencyByDefault ? DefaultTransparency: 0;
            var trueValue = transparencyByDefault ? 0 : DefaultTransparency;

            if (transparencyData.Count == 0)
            {
                // Disposed once the default has been written.
                using (var itemsWithTransparancy = _documentUtils.GetElementsWithInstanceGuid(false))
                {
                    document.Models.OverridePermanentTransparency(itemsWithTransparancy, defaultValue);
                }
            }
            else if (transparencyData.Count > 0)
            {
                // A copy is inverted so that transparencyData still holds the listed items for the
                // final override.
                using (ModelItemCollection transparencyDataInverted = new ModelItemCollection(transparencyData))
                {
                    transparencyDataInverted.Invert(document);
                    document.Models.OverridePermanentTransparency(transparencyDataInverted, defaultValue);
                }

                document.Models.OverridePermanentTransparency(transparencyData, trueValue);
            }
        }


        /// <summary>
        /// Format 2 visibility, where spaces and other elements each have their own default and the
        /// listed items are exceptions to their own group's default. Before choosing a case it
        /// builds the set of non-space elements: the inverse of all spaces, narrowed to elements
        /// with an instance GUID. The two mixed cases use that set.
        /// </summary>
        private void ApplyHiddenModelItems(
            ModelItemCollection visibilitySpaceItems,
            ModelItemCollection visibilityNonSpaceItems,
            ModelItemCollection allSpacesElements,
            bool isVisibleByDefault,
            bool isSpacesVisibleByDefault)
        {
            var document = Autodesk.Navisworks.Api.Application.ActiveDocument;
            ModelItemCollection allModelItemsExceptSpaceElements = null;
            try
            {
                // The finally block disposes whatever this variable holds at the end, including
                // when an exception is thrown.
                allModelItemsExceptSpaceElements = new ModelItemCollection(allSpacesElements);
                allModelItemsExceptSpaceElements.Invert(document);
                allModelItemsExceptSpaceElements = _documentUtils.GetElementsWithInstanceGuid(allModelItemsExceptSpaceElements, false);

                // Both visible by default: all hidden flags are cleared, then every listed item is
                // hidden.
                if (isVisibleByDefault && isSpacesVisibleByDefault)
                {
                    document.Models.ResetAllHidden();
                    using (var visibleModelItem = new ModelItemCollection())
                    {
                        visibleModelItem.AddRange(visibilityNonSpaceItems);
                        visibleModelItem.AddRange(visibilitySpaceItems);
                        document.Models.SetHidden(visibleModelItem, true);
                    }
                }
                else if (isVisibleByDefault == false && isSpacesVisibleByDefault == false)
                {
                    // Both hidden by default: the listed items are shown and everything else in
                    // the document is hidden.
                    using (var visibleModelItems = new ModelItemCollection())
                    {
                        visibleModelItems.AddRange(visibilityNonSpaceItems);
                        visibleModelItems.AddRange(visibilitySpaceItems);
                        using (var invertedVisibleModelItems = new ModelItemCollection(visibleModelItems))
                        {
                            invertedVisibleModelItems.Invert(document);
                            document.Models.SetHidden(visibleModelItems, false);
                            document.Models.SetHidden(invertedVisibleModelItems, true);
                        }
                    }
                }
                else if (isVisibleByDefault == false && isSpacesVisibleByDefault)
                {
                    // Elements hidden and spaces shown by default: both group defaults are set
                    // first, then the listed items of each group are flipped, so listed spaces
                    // become hidden and listed elements become shown. Example: with space S1 and
                    // wall W1 listed, every other element stays hidden, S1 is hidden, W1 is shown
                    // and all other spaces stay visible. Each of the three checks covers one
                    // combination of non-empty lists; when both lists are empty, only the defaults
                    // apply.
                    document.Models.SetHidden(allModelItemsExceptSpaceElements, true);
                    document.Models.SetHidden(allSpacesElements, false);
                    if (visibilitySpaceItems.Count > 0 && visibilityNonSpaceItems.Count > 0)
                    {
                        document.Models.SetHidden(visibilitySpaceItems, true);
                        document.Models.SetHidden(visibilityNonSpaceItems, false);
                    }

                    if (visibilitySpaceItems.Count > 0 && visibilityNonSpaceItems.Count == 0)
                    {
                        document.Models.SetHidden(visibilitySpaceItems, true);
                    }

                    if (visibilitySpaceItems.Count == 0 && visibilityNonSpaceItems.Count > 0)
                    {
                        document.Models.SetHidden(visibilityNonSpaceItems, false);
                    }
                }
                else if (isVisibleByDefault && isSpacesVisibleByDefault == false)
                {
                    // Mirror of the case above: elements are shown and spaces hidden by default,
                    // then listed spaces are shown and listed elements hidden.
                    document.Models.SetHidden(allModelItemsExceptSpaceElements, false);
                    document.Models.SetHidden(allSpacesElements, true);
                    if (visibilitySpaceItems.Count > 0 && visibilityNonSpaceItems.Count > 0)
                    {
                        document.Models.SetHidden(visibilitySpaceItems, false);
                        document.Models.SetHidden(visibilityNonSpaceItems, true);
                    }

                    if (visibilitySpaceItems.Count > 0 && visibilityNonSpaceItems.Count == 0)
                    {
                        document.Models.SetHidden(visibilitySpaceItems, false);
                    }

                    if (visibilitySpaceItems.Count == 0 && visibilityNonSpaceItems.Count > 0)
                    {
                        document.Models.SetHidden(visibilityNonSpaceItems, true);
                    }
                }
            }
            finally
            {
                allModelItemsExceptSpaceElements?.Dispose();
            }
        }

        /// <summary>
        /// Selected by default: the selection becomes everything outside the list, and an empty
        /// list, or a list whose inverse is empty, selects everything. Not selected by default: the
        /// selection is cleared and then holds exactly the listed items.
        /// </summary>
        private void ApplySelectedModelItems(ModelItemCollection selectionData, bool selectedByDefault)
        {
            var document = Autodesk.Navisworks.Api.Application.ActiveDocument;

            if (selectedByDefault)
            {
                if (selectionData.Count == 0)
                {
                    document.CurrentSelection.SelectAll();
                }
                else
                {
                    using (var selectionDataInverted = new ModelItemCollection(selectionData))
                    {
                        selectionDataInverted.Invert(document);
                        if (selectionDataInverted.Count > 0)
                        {
                            // Cleared before adding so that only the inverse ends up selected.
                            document.CurrentSelection.Clear();
                            document.CurrentSelection.AddRange(selectionDataInverted);
                        }
                        else
                        {
                            document.CurrentSelection.SelectAll();
                        }
                    }
                }
            }
            else
            {
                document.CurrentSelection.Clear();
                if (selectionData.Count > 0)
                {
                    document.CurrentSelection.AddRange(selectionData);
                }
            }
        }

        /// <summary>
        /// A null or empty list returns a new empty collection without searching; otherwise the
        /// search API resolves the GUIDs into a new collection.
        /// </summary>
        private ModelItemCollection GetModelItemsByIfcGuid(List<string> modelItemIfcGuids)
        {
            // Old BCF versions have empty visibility list in Json which indicates that all model elements must be visible
            if (modelItemIfcGuids == null || modelItemIfcGuids.Count == 0)
            {
                return new ModelItemCollection();
            }

            return _documentUtils.GetModelItemsByIfcGuidUsingSearchApi(modelItemIfcGuids, false);
        }
    }
}
