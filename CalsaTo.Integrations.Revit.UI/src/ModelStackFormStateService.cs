/*
 * Declares how upload form state is gathered: the initial state comes synchronously from a model
 * stack, and the project and model-stack combo contents come asynchronously.
 */
using System.Threading.Tasks;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Common.Models;

namespace CalsaTo.Integrations.Revit.UI;

public interface ModelStackFormStateService
{
    /// <summary>
    /// The global:: prefix is needed because a bare ModelStack here would resolve to the
    /// CalsaTo.Integrations.Revit.UI.ModelStack namespace rather than the type.
    /// </summary>
    ModelRevisionUploadFormInitialState GetInitialFormStateForModelStack(global::CalsaTo.Integrations.Common.Models.ModelStack modelStack);
    Task<ComboState<Project>> GetProjectComboState();
    Task<ComboState<global::CalsaTo.Integrations.Common.Models.ModelStack>> GetModelStackComboState(long projectId);
}
