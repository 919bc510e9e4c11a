/*
 * Shows a viewpoint image in a managed dialog window, keeping at most one open window per
 * viewpoint id. Window tokens are stored by id; calling Show again for an id that is still open
 * only activates its window. The close callback removes the entry, so the next Show for that id
 * opens a new window.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using CalsaTo.Integrations.Dialogs;
using Prism.Services.Dialogs;

namespace CalsaTo.Integrations.Mvvm.Services;

public class ViewpointPreviewService
{
    private readonly IDesignIssueDialogService _designIssueDialogService;

    /// <summary>
    /// Keyed by viewpoint id; an entry is added when a window opens and removed when it closes.
    /// </summary>
    private readonly Dictionary<string, WindowToken> _openedDialogTokens = new Dictionary<string, WindowToken>();

    public ViewpointPreviewService(IDesignIssueDialogService designIssueDialogService)
    {
        _designIssueDialogService = designIssueDialogService;
    }

    public void Show(string viewpointId, BitmapImage view, string issueNumber, string issueTitle)
    {
        if (_openedDialogTokens.TryGetValue(viewpointId, out WindowToken? existingWindowToken))
        {
            _designIssueDialogService.Activate(existingWindowToken);
            return;
        }

        IDialogParameters parameters = new DialogParameters();
        parameters.Add("Title", $"#{issueNumber} {issueTitle}");
        parameters.Add("ViewPoint", view);
        parameters.Add("OwnerWindowHandle", IntPtr.Zero);

        WindowToken windowToken = _designIssueDialogService.ShowManagedWindow("DisplayViewPointView", parameters,
            dialogResult =>
            {
                // Freeing the id here lets a later Show create a new window instead of activating
                // a closed one.
                _openedDialogTokens.Remove(viewpointId);
            });

        // Add throws on a duplicate key, but the TryGetValue check above rules out an existing id
        // here.
        _openedDialogTokens.Add(viewpointId, windowToken);
    }
}
