using Autodesk.Navisworks.Api;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.UI.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace CalsaTo.Integrations.Navisworks.UI
{
    /// <summary>
    /// Takes a snapshot of the active document's hidden and selected elements when it is
    /// constructed. Each state is stored as a list of IFC GUIDs plus flags that say which side the
    /// list describes. The constructor runs the visibility step and then the selection step, each
    /// inside a half-weight progress sub-operation. Each step stores whichever side is smaller: it
    /// lists the hidden or selected elements when they are at most half of the total, and otherwise
    /// inverts the collection and lists the rest. Cancelling the progress dialog resets everything
    /// to the defaults, meaning all visible and nothing selected.
    /// </summary>
    public class ViewpointDataProvider
    {
        private readonly IApplicationLoggingService _applicationLoggingService;
        private readonly Analytics _analytics;

        /// <summary>
        /// Owns four collections built by CaptureVisibilityData. Dispose skips null members, which
        /// matters because the object returned on cancellation has none set.
        /// </summary>
        private class VisibilityData : IDisposable
        {
            public ModelItemCollection Spaces { get; set; }

            public ModelItemCollection NonSpaces { get; set; }

            public ModelItemCollection VisibilitySpaces { get; set; }

            public ModelItemCollection VisibilityNonSpaces { get; set; }

            public void Dispose()
            {
                Spaces?.Dispose();
                NonSpaces?.Dispose();
                VisibilitySpaces?.Dispose();
                VisibilityNonSpaces?.Dispose();
            }
        }

        /// <summary>
        /// Maps a step's own 0..1 progress onto the slice [startValue, endValue] of the current
        /// Navisworks sub-operation. For example, with a slice of 0.5..1.0, Update(0.4) reports 0.5
        /// + 0.5 * 0.4 = 0.7.
        /// </summary>
        private class NavisworksProgressWrapper
        {
            private readonly Progress _progress;
            private readonly double _startValue;
            private readonly double _endValue;

            /// <summary>
            /// Exeption-safety wrapper over Navisworks <see cref="Progress"/>. Provides methods to update progress state and automatically maps it to it's total progress scope.
            /// </summary>
            /// <param name="progress">Navisworks Progress</param>
            /// <param name="startValue">Operation start value. Should be in 0.0..1.0 range. Less than endValue parameter.</param>
            /// <param name="endValue">Operation end value. Should be in 0.0..1.0 range. More than startValue parameter.</param>
            public NavisworksProgressWrapper(Progress progress, double startValue, double endValue)
            {
                // Equal start and end values are accepted, and every update then reports that same
                // value.
                if (endValue < startValue)
                {
                    throw new ArgumentException("Progress start value should be less than end value.");
                }
                if (progress == null)
                {
                    throw new ArgumentNullException(nameof(progress));
                }

                _progress = progress;
                _startValue = startValue;
                _endValue = endValue;
            }

            public bool IsCanceled
            {
                get
                {
                    return _progress.IsCanceled;
                }
            }

            /// <summary>
            /// Updates progress bar state.
            /// </summary>
            /// <param name="value">Current value of operation state. Should be between 0.0 and 1.0.</param>
            /// <exception cref="ArgumentOutOfRangeException"></exception>
            public void Update(double value)
            {
                if (value > 1.0 || value < 0.0)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), "Progress value should be between 0.0 and 1.0.");
                }

                // This is a linear interpolation inside the slice: a value of 0 gives startValue
                // and a value of 1 gives endValue.
                var totalProgressValue = _startValue + (_endValue - _startValue) * value;

                // Once the user cancels, updates are skipped instead of being sent to the dialog.
                if (!IsCanceled)
                {
                    _progress.Update(totalProgressValue);
                }
            }
        }

        private readonly DocumentUtils _documentUtils = new DocumentUtils();

        /// <summary>
        /// True when the Visibility list holds the hidden spaces, and false when it holds the
        /// visible ones.
        /// </summary>
        public bool IsSpacesVisible { get; private set; } = true;

        /// <summary>
        /// The same flag as IsSpacesVisible, but for non-space elements.
        /// </summary>
        public bool IsVisible { get; private set; } = true;

        /// <summary>
        /// False when Selection lists the selected elements, and true when it lists the unselected
        /// ones. It is also true, with Selection left unset, when every element is selected.
        /// </summary>
        public bool IsSelected { get; private set; } = false;

        /// <summary>
        /// Holds the exception GUIDs for both spaces and non-spaces in one list. It stays null when
        /// nothing is hidden, when everything is hidden, or when there are no exceptions to list.
        /// </summary>
        public List<string> Visibility { get; private set; }

        public List<string> Selection { get; private set; }

        public ViewpointDataProvider(IApplicationLoggingService applicationLoggingService, Analytics analytics)
        {
            _applicationLoggingService = applicationLoggingService;
            _analytics = analytics;
            // All the work happens in the constructor, so the properties describe the document as
            // it was when the object was created.
            var hiddenNodes = _documentUtils.GetHiddenNodes(false);
            _applicationLoggingService.LogInformation(string.Format("Hidden nodes count = {0}", hiddenNodes?.Count));

            var selectedNodes = Application.ActiveDocument.CurrentSelection.SelectedItems;
            _applicationLoggingService.LogInformation(string.Format("Selected nodes count = {0}", selectedNodes?.Count));

            var isAnyNodeHidden = hiddenNodes != null && hiddenNodes.Count > 0;
            var isAnyNodeSelected = selectedNodes != null && selectedNodes.Count > 0;

            // With nothing hidden and nothing selected, no dialog opens, and the defaults stand
            // with both lists null.
            if (!isAnyNodeHidden && !isAnyNodeSelected)
            {
                return;
            }

            // This total counts elements with an instance GUID, the same measure as the hidden and
            // selected element counts it is compared with.
            var totalItemsCount = GetTotalModelItemsCount();
            _applicationLoggingService.LogInformation(string.Format("Total elements count = {0}", totalItemsCount));

            Progress progress = null;
            var stopWatch = new Stopwatch();
            
            stopWatch.Start();
            try
            {
                progress = Application.BeginProgress(Resources.CAPTURING_VIEWPOINT_DATA_TITLE, Resources.CAPTURING_VIEWPOINT_DATA_MESSAGE);
                _analytics?.BimViewpointCapturingHiddenSelectedElementsProgressDialogOpened(CalsaTo.Integrations.Common.HeapAnalytics.Events.Areas.ModelSelectionDialog);

                if (isAnyNodeHidden)
                {
                    try
                    {
                        // Each step claims half of the whole dialog. Inside the sub-operation, the
                        // wrappers again split progress into their own 0..1 ranges.
                        progress.BeginSubOperation(0.5, Resources.CANPTURING_HIDDEN_ELEMENTS_CANCELATION_WARNING_MESSAGE);
                        SetVisibilityData(totalItemsCount, hiddenNodes, progress);
                    }
                    finally
                    {
                        progress.EndSubOperation();
                    }
                }

                if (isAnyNodeSelected)
                {
                    try
                    {
                        progress.BeginSubOperation(0.5, Resources.CANPTURING_SELECTED_ELEMENTS_CANCELATION_WARNING_MESSAGE);
                        // SetSelectionData may invert its collection in place. Working on a copy
                        // leaves the document's live selection untouched.
                        using (var selectedNodesCopy = new ModelItemCollection(selectedNodes))
                        {
                            SetSelectionData(totalItemsCount, selectedNodesCopy, progress);
                        }
                    }
                    finally
                    {
                        progress.EndSubOperation();
                    }
                }

                // This check only records the cancel for analytics. The state itself is reset in
                // the finally block.
                if (progress.IsCanceled)
                {
                    _analytics?.BimViewpointCapturingHiddenSelectedElementsProgressDialogClickedCancel(CalsaTo.Integrations.Common.HeapAnalytics.Events.Areas.ModelSelectionDialog, stopWatch.Elapsed);
                }

            }
            catch (CanceledOperationException e)
            {
                // A cancellation raised as an exception is logged here. The reset of state still
                // happens in the finally block.
                _applicationLoggingService.LogError(e);
            }
            finally
            {
                stopWatch.Stop();
                if (progress != null)
                {
                    // A cancelled capture may be partly filled, so the lists are cleared and the
                    // flags restored to their defaults. A reader then sees all visible and nothing
                    // selected.
                    if (progress.IsCanceled)
                    {
                        Visibility?.Clear();
                        Selection?.Clear();
                        this.IsVisible = true;
                        this.IsSpacesVisible = true;
                        this.IsSelected = false;
                    }

                    // EndProgress is called only when BeginProgress returned, matching the null
                    // check above.
                    Application.EndProgress();
                }
            }
        }

        private void SetVisibilityData(int totalItemsCount, ModelItemCollection hiddenNodes, Progress progress)
        {
            if (progress.IsCanceled)
            {
                return;
            }

            using (var hiddenElements = _documentUtils.GetElementsWithInstanceGuid(hiddenNodes, false))
            {
                _applicationLoggingService.LogInformation(string.Format("Hidden elements count = {0}", hiddenElements.Count));

                // When every element is hidden, both flags become false and no list is built.
                if (totalItemsCount == hiddenElements.Count)
                {
                    this.IsVisible = false;
                    this.IsSpacesVisible = false;
                    return;
                }

                var spaces = _documentUtils.GetSpaces(false);
                _applicationLoggingService.LogInformation(string.Format("Hidden spaces elements count = {0}", spaces.Count));

                var notSpaces = _documentUtils.GetNonSpaces(false);
                _applicationLoggingService.LogInformation(string.Format("Hidden non spaces elements count = {0}", notSpaces.Count));

                // Uses integer division: with 1001 elements, the limit is 500. For example, with
                // 1000 elements and 300 hidden, the 300 hidden elements are classified. With 800
                // hidden, the collection is inverted and the 200 visible elements are classified
                // instead.
                if (hiddenElements.Count <= totalItemsCount / 2)
                {
                    // CaptureVisibilityData uses the first half of this sub-operation and
                    // SetVisibility uses the second half.
                    using (VisibilityData hiddenAndVisibleElements = CaptureVisibilityData(hiddenElements, spaces, notSpaces, new NavisworksProgressWrapper(progress, 0.0, 0.5)))
                    {
                        // On cancellation the returned object has null collections, so this return
                        // has to come before SetVisibility touches them.
                        if (progress.IsCanceled) return;

                        _applicationLoggingService.LogInformation("Setting visibility using hidden model items");
                        // Here the classified items are the hidden ones. VisibilitySpaces and
                        // VisibilityNonSpaces are therefore the hidden sets, and Spaces and
                        // NonSpaces hold the remaining visible ones.
                        SetVisibility(hiddenAndVisibleElements.Spaces, hiddenAndVisibleElements.VisibilitySpaces, hiddenAndVisibleElements.NonSpaces, hiddenAndVisibleElements.VisibilityNonSpaces, new NavisworksProgressWrapper(progress, 0.5, 1.0));
                    }
                }
                else
                {
                    // Inverts hiddenNodes in place, so from here on it describes the visible
                    // nodes.
                    hiddenNodes.Invert(Application.ActiveDocument);
                    using (var visibleElements = _documentUtils.GetElementsWithInstanceGuid(hiddenNodes, false))
                    {
                        _applicationLoggingService.LogInformation(string.Format("Visible elements count = {0}", visibleElements.Count));

                        using (VisibilityData visibleAndHiddenElements = CaptureVisibilityData(visibleElements, spaces, notSpaces, new NavisworksProgressWrapper(progress, 0.0, 0.5)))
                        {
                            if (progress.IsCanceled) return;

                            _applicationLoggingService.LogInformation("Setting visibility using visible model items");
                            // Here the classified items are the visible ones, so the argument
                            // order is swapped. That way SetVisibility still receives visible sets
                            // first and hidden sets second.
                            SetVisibility(visibleAndHiddenElements.VisibilitySpaces, visibleAndHiddenElements.Spaces, visibleAndHiddenElements.VisibilityNonSpaces, visibleAndHiddenElements.NonSpaces, new NavisworksProgressWrapper(progress, 0.5, 1.0));
                        }
                    }
                }
            }
        }

        private void SetSelectionData(int totalItemsCount, ModelItemCollection selectedNodes, Progress progress)
        {
            if (progress.IsCanceled)
            {
                return;
            }

            using (var selectedElements = _documentUtils.GetElementsWithInstanceGuid(selectedNodes, false))
            {
                _applicationLoggingService.LogInformation(string.Format("Selected elements count = {0}", selectedElements.Count));

                // When every element is selected, only the flag is set and Selection stays null.
                if (totalItemsCount == selectedElements.Count)
                {
                    this.IsSelected = true;
                    return;
                }

                // At most half the elements are selected, so the selected elements are listed
                // directly. For example, with 1000 elements and 200 selected, 200 GUIDs are
                // stored.
                if (selectedElements.Count <= totalItemsCount / 2)
                {
                    Selection = GetItemGuids(selectedElements, new NavisworksProgressWrapper(progress, 0.0, 1.0));
                    this.IsSelected = false;
                    return;
                }

                // Inverts the caller's copy in place, which gives the unselected nodes. With 1000
                // elements and 700 selected, about 300 GUIDs are stored and IsSelected is true.
                selectedNodes.Invert(Application.ActiveDocument);
                _applicationLoggingService.LogInformation("Selected elements have been inverted");

                var unselected = _documentUtils.GetElementsWithInstanceGuid(selectedNodes, false);
                _applicationLoggingService.LogInformation(string.Format("UnSelected elements count = {0}", unselected.Count));

                Selection = GetItemGuids(unselected, new NavisworksProgressWrapper(progress, 0.0, 1.0));
                this.IsSelected = true;
            }
        }

        /// <summary>
        /// Decides each category on its own. Whichever of its hidden or visible set is no larger
        /// than half goes into the one Visibility list. For example, with 10 of 100 non-spaces
        /// hidden, IsVisible is true and those 10 are listed. With 3 of 4 spaces hidden,
        /// IsSpacesVisible is false and the 1 visible space is listed.
        /// </summary>
        private void SetVisibility(ModelItemCollection visibleSpaces, ModelItemCollection hiddenSpaces, ModelItemCollection visibleNonSpaces, ModelItemCollection hiddenNonSpaces, NavisworksProgressWrapper progress)
        {
            if (progress.IsCanceled)
            {
                return;
            }

            this.IsVisible = hiddenNonSpaces.Count <= (visibleNonSpaces.Count + hiddenNonSpaces.Count) / 2;
            this.IsSpacesVisible = hiddenSpaces.Count <= (hiddenSpaces.Count + visibleSpaces.Count) / 2;

            using (var itemsToAdd = new ModelItemCollection())
            {                
                if (this.IsVisible)
                {
                    itemsToAdd.AddRange(hiddenNonSpaces);
                }
                else
                {
                    itemsToAdd.AddRange(visibleNonSpaces);
                }

                if (this.IsSpacesVisible)
                {
                    itemsToAdd.AddRange(hiddenSpaces);
                }
                else
                {
                    itemsToAdd.AddRange(visibleSpaces);
                }

                // If both chosen sets are empty, Visibility keeps its previous value.
                if (itemsToAdd.Count > 0)
                {
                    Visibility = GetItemGuids(itemsToAdd, progress);
                }
            }
        }

        /// <summary>
        /// Splits the given items into spaces and non-spaces. Each item is moved out of copies of
        /// the full space and non-space sets, so Spaces and NonSpaces end up holding the complement
        /// of modelItems. On cancellation it returns an object with no collections set.
        /// </summary>
        private VisibilityData CaptureVisibilityData(ModelItemCollection modelItems, ModelItemCollection spaces, ModelItemCollection nonSpaces, NavisworksProgressWrapper progress)
        {
            var visibilityData = new VisibilityData()
            {
                Spaces = new Autodesk.Navisworks.Api.ModelItemCollection(spaces),
                NonSpaces = new Autodesk.Navisworks.Api.ModelItemCollection(nonSpaces),
                VisibilitySpaces = new ModelItemCollection(),
                VisibilityNonSpaces = new ModelItemCollection()
            };

            using (var enumerator = modelItems.GetEnumerator())
            {
                var totalItemsCount = modelItems.Count;
                var currentItem = 0;

                _applicationLoggingService.LogInformation("Collecting data about spaces and non spaces elements started.");
                while (enumerator.MoveNext())
                {
                    if (progress.IsCanceled)
                    {
                        return new VisibilityData();
                    }

                    currentItem++;
                    // The float casts avoid integer division, which would report 0 until the last
                    // item.
                    progress.Update(((float)currentItem) / ((float)totalItemsCount));

                    var current = enumerator.Current;
                    if (_documentUtils.IsSpace(current))
                    {
                        visibilityData.Spaces.Remove(current);
                        visibilityData.VisibilitySpaces.Add(current);
                    }
                    else
                    {
                        visibilityData.NonSpaces.Remove(current);
                        visibilityData.VisibilityNonSpaces.Add(current);
                    }
                }

                var completedLogMessage = "Collecting data about spaces and non spaces elements completed.\n" +
                    String.Format("Spaces count = {0}\n", visibilityData.Spaces?.Count) +
                    String.Format("Visibility spaces count = {0}\n", visibilityData.VisibilitySpaces?.Count) +
                    String.Format("Non spaces count = {0}\n", visibilityData.NonSpaces?.Count) +
                    String.Format("Visibility non spaces count = {0}", visibilityData.VisibilityNonSpaces?.Count);

                _applicationLoggingService.LogInformation(completedLogMessage);

                return visibilityData;
            }
        }

        /// <summary>
        /// Returns an empty list on cancellation. Otherwise it reads each item's IFC GUID and
        /// removes duplicates, so the result can be shorter than modelItems.
        /// </summary>
        private List<string> GetItemGuids(ModelItemCollection modelItems, NavisworksProgressWrapper progress)
        {
            using (var enumerator = modelItems.GetEnumerator())
            {
                var numberOfItems = modelItems.Count;
                var itemGuids = new List<string>(capacity: numberOfItems);
                var idx = 0f;

                _applicationLoggingService.LogInformation("Retrieving of model items Guids started.");
                while (enumerator.MoveNext())
                {
                    if (progress.IsCanceled)
                    {
                        itemGuids.Clear();
                        return itemGuids;
                    }

                    idx += 1f;
                    // idx is a float, so the division gives a fraction in 0..1, reaching 1 on the
                    // last item.
                    progress.Update(idx / numberOfItems);
                    itemGuids.Add(_documentUtils.GetModelItemIfcGuid(enumerator.Current));
                }
                _applicationLoggingService.LogInformation("Retrieving of model items Guids completed.");

                return itemGuids.Distinct().ToList();
            }
        }

        private int GetTotalModelItemsCount()
        {
            return _documentUtils.GetElementsWithInstanceGuidCount();
        }
    }
}
