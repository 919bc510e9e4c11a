/*
 * Serves saved viewpoints for ISavedViewpointService by passing the request straight to the
 * injected ISavedViewpoint, which builds the list. The class also takes a BIM API service, an
 * issue service and a viewer through its constructor and keeps them.
 */
using System.Collections.Generic;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos.SavedViewpoints;
using CalsaTo.Integrations.Common.Interfaces;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.UI.Interfaces;

namespace CalsaTo.Integrations.Revit.UI
{
    public partial class SavedViewpointService : ISavedViewpointService
    {
        private readonly IBimApiService _bimApiService;
        private readonly IssueService _issueService;
        private readonly ISavedViewpoint _savedViewpoints;
        private readonly IViewer _viewer;

        public SavedViewpointService(
            IBimApiService bimApiService,
            IssueService issueService,
            ISavedViewpoint savedViewpoints,
            IViewer viewer)
        {
            _bimApiService = bimApiService;
            _issueService = issueService;
            _savedViewpoints = savedViewpoints;
            _viewer = viewer;
        }

        public IEnumerable<SavedViewpoint> GetSavedViewPoints()
        {
            // The provider's IList result is exposed as a plain IEnumerable.
            return _savedViewpoints.GetSavedViewpoints();
        }
    }
}
