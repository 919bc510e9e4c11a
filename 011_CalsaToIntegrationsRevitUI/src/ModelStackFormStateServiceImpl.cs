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

    public ModelStackFormStateServiceImpl(IBimApiService bimApiService)
    {
        _bimApiService = bimApiService;
    }

    /// <summary>
    /// The revision starts shared with the whole project; the uploader keeps admin access to it.
    /// </summary>
    public ModelRevisionUploadFormInitialState GetInitialFormStateForModelStack(global::CalsaTo.Integrations.Common.Models.ModelStack modelStack)
    {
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
        var modelStacks = (await _bimApiService.ListModelStacks(projectId, CancellationToken.None))
                          .Select(mapper.MapToModelStack)
                          .ToList();
        return new ComboState<global::CalsaTo.Integrations.Common.Models.ModelStack>
        {
            Entries = modelStacks.Select(stack => new ComboEntry<global::CalsaTo.Integrations.Common.Models.ModelStack>(stack, stack.DisplayName)).ToList(),
            Enabled = modelStacks.Count > 0
        };
    }
}
