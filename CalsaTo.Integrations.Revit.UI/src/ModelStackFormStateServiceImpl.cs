using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Mappers;

namespace CalsaTo.Integrations.Revit.UI;

/// <summary>
/// Reads the projects and model stacks of the signed-in user from the server for the upload form.
/// </summary>
public class ModelStackFormStateServiceImpl : ModelStackFormStateService
{
    private readonly IBimApiService _bimApiService;
    private List<ModelStackDto> _modelStacks = new List<ModelStackDto>();

    public ModelStackFormStateServiceImpl(IBimApiService bimApiService)
    {
        _bimApiService = bimApiService;
    }

    /// <summary>
    /// The form starts from the stack's current revision, as read with the stacks of the combo: shared with the whole
    /// project, or with the users of its access list. A stack without one starts shared with the whole project, the
    /// uploader keeping admin access.
    /// </summary>
    public ModelRevisionUploadFormInitialState GetInitialFormStateForModelStack(global::CalsaTo.Integrations.Common.Models.ModelStack modelStack)
    {
        var currentRevision = _modelStacks.FirstOrDefault(stack => stack.id == modelStack.Id)?.revisions?
                                          .FirstOrDefault(revision => revision.Id == modelStack.CurrentRevision);
        if (currentRevision != null)
        {
            return new ModelRevisionUploadFormInitialState
            {
                SharedUsers = new HashSet<SharedUser>(currentRevision.AccessControlList.Select(entry => new SharedUser(entry))),
                ProjectWideFlag = currentRevision.ProjectWide
            };
        }

        var uploader = new SharedUser(_bimApiService.GetCurrentUser()) { accessLevel = AccessLevel.ADMIN };
        return new ModelRevisionUploadFormInitialState
        {
            SharedUsers = new HashSet<SharedUser> { uploader },
            ProjectWideFlag = true
        };
    }

    public async Task<ComboState<Project>> GetProjectComboState()
    {
        IList<Project> projects = await _bimApiService.GetProjects(CancellationToken.None);
        return new ComboState<Project>
        {
            Entries = projects.Select(project => new ComboEntry<Project>(project, project.ShortName)).ToList(),
            Enabled = projects.Count > 0
        };
    }

    public async Task<ComboState<global::CalsaTo.Integrations.Common.Models.ModelStack>> GetModelStackComboState(long projectId)
    {
        var mapper = new ModelStackDtoMapper();
        _modelStacks = (await _bimApiService.ListModelStacks(projectId, CancellationToken.None)).ToList();
        var modelStacks = _modelStacks.Select(mapper.MapToModelStack).ToList();
        return new ComboState<global::CalsaTo.Integrations.Common.Models.ModelStack>
        {
            Entries = modelStacks.Select(stack => new ComboEntry<global::CalsaTo.Integrations.Common.Models.ModelStack>(stack, stack.DisplayName)).ToList(),
            Enabled = modelStacks.Count > 0
        };
    }
}
