/*
 * Manages selection in a tree of clash items and points the viewer's camera at the selected
 * clashes. Setting ItemWithUpdatedSelection is the entry point. In single-selection mode it clears
 * the whole tree and selects the item; in multi-selection mode it toggles the item. In both cases
 * the new state cascades down to all descendants and then back up, so a parent is selected only
 * when all its children are. Only selected leaves are tracked in a shared set, each becoming a
 * sphere for the camera, and in multi-selection mode the camera move is postponed until
 * multi-selection is switched off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.ErrorHandling;
using CalsaTo.Integrations.Common.Geometry;
using CalsaTo.Integrations.Mvvm.Properties;
using Prism.Mvvm;
using IViewer = CalsaTo.Integrations.Common.IViewer;

namespace CalsaTo.Integrations.Mvvm.Issues.ViewModels.IssueDetails
{
    public class BimClashMetadataViewModel : BindableBase
    {
        private readonly IViewer               _viewer;
        private readonly ErrorHandingService _errorHandingService;
        
        /// <summary>
        /// Holds only selected leaf items, meaning items with no children; parents are never added,
        /// so this set alone decides which clashes the camera is pointed at.
        /// </summary>
        private readonly HashSet<ClashTreeItemViewModel> _selectedItems = new();
        
        /// <summary>
        /// Set while selections are made in multi-selection mode; switching multi-selection off
        /// while it is set runs the deferred camera update once and clears it.
        /// </summary>
        private bool                         _requiredPostponedUpdate;
        private ClashTreeItemViewModel       _itemWithUpdatedSelection;
        private bool                         _isMultiSelectionEnabled;
        private List<ClashTreeItemViewModel> _clashTreeItemViewModels;

        public ClashTreeItemViewModel ItemWithUpdatedSelection
        {
            get => _itemWithUpdatedSelection;
            set
            {
                SetProperty(ref _itemWithUpdatedSelection, value);
                // UpdateSelection runs on every assignment, even when SetProperty reports no
                // change, so assigning the same item again in multi-selection mode toggles it
                // back.
                UpdateSelection(value);
            }
        }

        public bool IsMultiSelectionEnabled
        {
            get => _isMultiSelectionEnabled;
            set
            {
                SetProperty(ref _isMultiSelectionEnabled, value);
                // Only the switch back to single selection flushes the postponed update; enabling
                // multi-selection has no further effect.
                if (!value && _requiredPostponedUpdate)
                {
                    _requiredPostponedUpdate = false;
                    ShowSelectedItems();
                }
            }
        }

        public List<ClashTreeItemViewModel> ClashTreeItemsViewModels
        {
            get => _clashTreeItemViewModels;
            set => SetProperty(ref _clashTreeItemViewModels, value);
        }

        public BimClashMetadataViewModel(
            List<ClashTreeItemViewModel> clashTreeItemViewModels,
            IViewer                      viewer,
            ErrorHandingService    errorHandingService)
        {
            ClashTreeItemsViewModels = clashTreeItemViewModels;
            _viewer                  = viewer;
            _errorHandingService     = errorHandingService;
        }

        /// <summary>
        /// A null item is ignored, leaving both selection and camera unchanged.
        /// </summary>
        private void UpdateSelection(ClashTreeItemViewModel item)
        {
            if (item == null)
            {
                return;
            }

            // Outside multi-selection this also drops any pending deferred update, because the
            // camera is moved right away below.
            _requiredPostponedUpdate = IsMultiSelectionEnabled;

            // Captured before the tree is cleared, so multi-selection can toggle the item's
            // previous state.
            var wasSelected = item.IsSelected;

            if (!IsMultiSelectionEnabled)
            {
                // Single selection: every root and all of its descendants are deselected and the
                // leaf set is emptied before the new item is selected.
                foreach (var clash in ClashTreeItemsViewModels)
                {
                    ClearSelection(clash);
                }
            }

            if (!IsMultiSelectionEnabled)
            {
                SetSelection(item, true);
            }
            else
            {
                // Example: in multi-selection, clicking an already selected leaf deselects it and
                // removes it from the leaf set, and its parent then becomes unselected because not
                // all of its children are selected.
                SetSelection(item, !wasSelected);
            }

            if (!_requiredPostponedUpdate)
            {
                ShowSelectedItems();
            }
        }

        /// <summary>
        /// Nothing happens when no model is loaded or no leaf is selected, so deselecting the last
        /// clash leaves the camera where it is.
        /// </summary>
        private void ShowSelectedItems()
        {
            if (!_viewer.IsModelLoaded())
            {
                return;
            }

            if (_selectedItems.Count == 0)
            {
                return;
            }

            try
            {
                // Each selected leaf becomes a sphere centred on its clash point with a radius
                // equal to the absolute clash distance, e.g. a distance of -0.025 gives radius
                // 0.025. Any failure here or in the camera call goes to the error-handling service
                // instead of propagating.
                var spheres = _selectedItems
                    .Select(i => new Sphere(i.ClashPoint, Math.Abs(i.Distance)))
                    .ToList();

                _viewer.PointCameraOnSpheres(spheres);
            }
            catch (Exception e)
            {
                _errorHandingService.HandleError(e);
            }
        }

        /// <summary>
        /// Empties the whole leaf set on every recursive call, not just this item's leaves, then
        /// deselects the item and all its descendants; ancestors are left untouched.
        /// </summary>
        private void ClearSelection(ClashTreeItemViewModel clashTreeItemViewModel)
        {
            _selectedItems.Clear();
            if (clashTreeItemViewModel.IsSelected)
            {
                clashTreeItemViewModel.IsSelected = false;
            }

            if (clashTreeItemViewModel.ClashTreeItemsViewModel?.Count > 0)
            {
                foreach (var childClash in clashTreeItemViewModel.ClashTreeItemsViewModel)
                {
                    ClearSelection(childClash);
                }
            }
        }

        private void SetSelection(ClashTreeItemViewModel item, bool isSelected)
        {
            // The downward pass runs first, then the upward pass starting at the item itself, so
            // ancestor states are computed from children that already hold the new value.
            TryUpdateChildSelection(item, isSelected);
            TryUpdateParentSelection(item);
        }

        /// <summary>
        /// Sets the item and every descendant to isSelected and keeps the leaf set in step: only
        /// leaves are added, and any other item whose state changes is removed. Descendants are
        /// visited even when the item already had the requested state.
        /// </summary>
        private void TryUpdateChildSelection(ClashTreeItemViewModel childItem, bool isSelected)
        {
            var childItems   = childItem.ClashTreeItemsViewModel;
            var hasChildItem = childItems?.Count > 0;

            if (childItem.IsSelected != isSelected)
            {
                childItem.IsSelected = isSelected;
                if (isSelected && !hasChildItem)
                {
                    _selectedItems.Add(childItem);
                }
                else
                {
                    _selectedItems.Remove(childItem);
                }
            }

            if (!hasChildItem)
            {
                return;
            }

            foreach (var item in childItems)
            {
                TryUpdateChildSelection(item, isSelected);
            }
        }

        /// <summary>
        /// The first call receives the selected item itself. Each node with children gets
        /// IsSelected set to whether all of its children are selected, and the walk then repeats
        /// for every ancestor up to the root, while leaves keep their own state. These changes
        /// bypass the leaf set, which stays consistent because nodes with children are never in it.
        /// </summary>
        private void TryUpdateParentSelection(ClashTreeItemViewModel parentItem)
        {
            var parentItemsViewModel = parentItem.ClashTreeItemsViewModel;
            if (parentItemsViewModel != null && parentItemsViewModel.Count > 0)
            {
                var shouldBeSelectedIfHasChild = parentItemsViewModel.All(i => i.IsSelected);

                if (parentItem.IsSelected != shouldBeSelectedIfHasChild)
                {
                    parentItem.IsSelected = shouldBeSelectedIfHasChild;
                }
            }

            if (parentItem.Parent != null)
            {
                TryUpdateParentSelection(parentItem.Parent);
            }
        }
    }
}
