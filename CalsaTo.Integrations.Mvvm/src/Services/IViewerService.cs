/*
 * Takes a BimViewpoint and applies it to whatever viewer implements the interface.
 */
using CalsaTo.Integrations.Common.Dtos.Viewpoint;

namespace CalsaTo.Integrations.Mvvm.Services;

public interface IViewerService
{
    void ApplyViewpoint(BimViewpoint view);
}
