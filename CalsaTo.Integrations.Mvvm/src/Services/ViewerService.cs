/*
 * Passes viewpoints on to an injected viewer, refusing a null viewer at construction so later
 * calls never dereference null.
 */
using System;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos.Viewpoint;

namespace CalsaTo.Integrations.Mvvm.Services;

public class ViewerService : IViewerService
{
    private readonly IViewer _viewer;

    public ViewerService(IViewer viewer)
    {
        _viewer = viewer ?? throw new ArgumentNullException(nameof(viewer));
    }

    public void ApplyViewpoint(BimViewpoint viewpoint)
    {
        _viewer.ApplyViewpoint(viewpoint);
    }
}
