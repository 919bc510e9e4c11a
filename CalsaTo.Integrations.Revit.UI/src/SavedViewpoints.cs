/*
 * Builds the saved-viewpoint tree for the active Revit model: one folder node named after the 3D
 * view family, holding a leaf for each 3D view the server can accept. GetSavedViewpoints uses the
 * orthographic capability to pick the candidate views. ProcessSavedItem then runs twice: once to
 * make the folder, and once, recursively, to fill it with leaves. The capability is checked again
 * for each view, so orthographic views appear only when the server enables them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CalsaTo.Integrations.Common.Dtos.SavedViewpoints;
using CalsaTo.Integrations.Common.Dtos.SavedViewpoints.Enums;
using CalsaTo.Integrations.Common.Interfaces;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Revit.UI.Extensions;
using CalsaTo.Integrations.Revit.UI.Services;

namespace CalsaTo.Integrations.Revit.UI
{
    public class SavedViewpoints : ISavedViewpoint
    {
        private readonly IBimServerCapabilities _bimServerCapabilities;
        private readonly RevitApplicationUiService _applicationUiService;

        public SavedViewpoints(IBimServerCapabilities bimServerCapabilities,
            RevitApplicationUiService applicationUiService)
        {
            _bimServerCapabilities = bimServerCapabilities ??
                                     throw new ArgumentNullException(nameof(bimServerCapabilities));
            _applicationUiService =
                applicationUiService ?? throw new ArgumentNullException(nameof(applicationUiService));
        }

        public IList<SavedViewpoint> GetSavedViewpoints()
        {
            // With no UI application, active UI document or document, the result is an empty list
            // rather than null.
            var document = _applicationUiService.UiApplication?.ActiveUIDocument?.Document;
            if (document is null)
            {
                return new List<SavedViewpoint>();
            }

            // The folder label is the first 3D view family type's family name with "s" appended,
            // so a family named "3D View" gives "3D Views"; First() throws when no such type
            // exists.
            var familyName = $"{document.Get3DViewFamilyType().First().FamilyName}s";

            // Only perspective views are gathered when the server does not enable orthographic
            // ones.
            var savedViews = _bimServerCapabilities.OrthographicEnabled()
                ? document.Get3DViews()
                : document.Get3DPerspectiveViews();

            var savedViewPointPaths = ProcessSavedItem(familyName, savedViews);
            return savedViewPointPaths;
        }

        /// <summary>
        /// A non-empty familyName yields a single folder node; a null or empty one turns each
        /// usable view into a leaf under parentSavedViewpointDto.
        /// </summary>
        private IList<SavedViewpoint> ProcessSavedItem(
            string? familyName,
            IEnumerable<View3D> savedViews,
            SavedViewpoint? parentSavedViewpointDto = null)
        {
            var index = 0;
            var savedViewpoints = new List<SavedViewpoint>();
            if (string.IsNullOrEmpty(familyName))
            {
                foreach (var savedView in savedViews)
                {
                    if (savedView is not null)
                    {
                        var savedViewPointType =
                            savedView.IsPerspective ? SavedViewpointType.Perspective : SavedViewpointType.Orthographic;

                        // Orthographic views are dropped unless the capability allows them, and
                        // index advances only for views kept, so leaves are numbered 0, 1, 2
                        // without gaps.
                        if (_bimServerCapabilities.OrthographicEnabled() ||
                            savedViewPointType == SavedViewpointType.Perspective)
                        {
                            var savedViewpoint = new SavedViewpoint(
                                savedView.UniqueId,
                                index++,
                                parentSavedViewpointDto,
                                savedViewPointType,
                                savedView.Name,
                                true);
                            savedViewpoints.Add(savedViewpoint);
                        }
                    }
                }
            }
            else
            {
                // The folder has an empty id because it stands for no Revit view, and it takes
                // index 0.
                var parentSavedViewpoint = new SavedViewpoint(
                    string.Empty,
                    index++,
                    parentSavedViewpointDto,
                    SavedViewpointType.Folder,
                    familyName,
                    true);
                // Recursing with a null family name forces the leaf branch, which makes this
                // folder the parent of every leaf.
                parentSavedViewpoint.Children.AddRange(ProcessSavedItem(null, savedViews, parentSavedViewpoint));
                savedViewpoints.Add(parentSavedViewpoint);
            }

            return savedViewpoints;
        }
    }
}
