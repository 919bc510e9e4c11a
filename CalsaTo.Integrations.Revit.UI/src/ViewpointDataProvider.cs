/*
 * Captures which elements are hidden and which are selected in the active Revit view, as lists of
 * IFC GUIDs. For each of the two, it stores whichever is smaller, the set or its complement, with
 * a flag saying which one was kept. The loops check the cancellation token and yield every few
 * hundred elements. Progress moves through three bands: searching for hidden elements (0–25%),
 * saving them (25–50%) and saving the selection (50–100%). When the capture is cancelled, the
 * caller gets empty lists rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.Models;
using Resources = CalsaTo.Integrations.Common.UI.Properties.Resources;

namespace CalsaTo.Integrations.Revit.UI;

public class ViewpointDataProvider(
    IApplicationLoggingService applicationLoggingService,
    UIApplication uiApplication)
{
    private static readonly string SearchingHiddenObjectsText = Resources.SearchingHiddenObjectsText;
    private static readonly string SavingHiddenObjectsText = Resources.SavingHiddenObjectsText;
    private static readonly string SavingSelectedObjectsText = Resources.SavingSelectedObjectsText;

    public async Task<VisibilityAndSelectionData> GetVisibilityAndSelectionData(
        VisibilityAndSelectionCapturingUiProgressDataProvider uiProgressDataProvider,
        CancellationToken cancellationToken)
    {
        var data = new VisibilityAndSelectionData();
        Document document = uiApplication.ActiveUIDocument.Document;
        // One collector covers the elements in the active view and the other spans the whole
        // document; both are disposed when the block ends.
        using (var visibleElementsCollector = new FilteredElementCollector(document, document.ActiveView.Id))
        using (var hiddenElementsCollector = new FilteredElementCollector(document))
        {
            try
            {
                uiProgressDataProvider?.SetProgressStep(0, 0.25f, SearchingHiddenObjectsText);
                uiProgressDataProvider?.Report(0);
                var hiddenElementsCollection = new List<Element>();
                // Hidden elements are found by testing every non-type, view-independent element in
                // the document against the active view.
                var hiddenElementCollection = hiddenElementsCollector.WhereElementIsNotElementType()
                    .WhereElementIsViewIndependent();
                // This total serves only as the denominator for progress; when it is zero the loop
                // never runs, so no division by zero occurs.
                var hiddenCount = hiddenElementCollection.GetElementCount();
                var currentIndex = 0;

                foreach (var element in hiddenElementCollection)
                {
                    currentIndex++;
                    cancellationToken.ThrowIfCancellationRequested();
                    if (element is not null && element.IsHidden(uiApplication.ActiveUIDocument.ActiveView))
                    {
                        hiddenElementsCollection.Add(element);
                    }

                    if (currentIndex % 500 == 0)
                    {
                        uiProgressDataProvider?.Report((float)currentIndex / hiddenCount);
                        await Task.Delay(1, cancellationToken); // releases control from the main thread
                    }
                }

                var hiddenCountByCategory = hiddenElementsCollection.Count;

                var visibleElementsCollection = visibleElementsCollector.WhereElementIsNotElementType()
                    .WhereElementIsViewIndependent();
                var visibleElementsCollectionCount = visibleElementsCollection.GetElementCount();
                // The total is the elements visible in the view plus those found hidden; both
                // half-way comparisons below are made against it.
                var allElementsCount = visibleElementsCollectionCount + hiddenCountByCategory;

                applicationLoggingService.LogInformation($"Hidden elements count = {hiddenCountByCategory}");

                cancellationToken.ThrowIfCancellationRequested();

                // With nothing hidden, Visibility stays null and IsVisible keeps its default of
                // true.
                if (hiddenCountByCategory > 0)
                {
                    uiProgressDataProvider?.SetProgressStep(0.25f, 0.25f, SavingHiddenObjectsText);
                    // Integer half of the total picks the smaller side: 1000 visible and 300
                    // hidden give 1300 and 650, so the 300 hidden GUIDs are kept with IsVisible
                    // true; 100 visible and 900 hidden keep the 100 visible GUIDs with IsVisible
                    // false.
                    if (hiddenCountByCategory <= allElementsCount / 2)
                    {
                        data.Visibility =
                            await GetElementIfcGuids(hiddenCountByCategory, hiddenElementsCollection, uiProgressDataProvider,
                                cancellationToken);
                        data.IsVisible = true;
                    }
                    else
                    {
                        var count = visibleElementsCollection.GetElementCount();
                        data.Visibility =
                            await GetElementIfcGuids(count, visibleElementsCollection, uiProgressDataProvider,
                                cancellationToken);
                        data.IsVisible = false;
                    }
                }

                var selectedElementSet = uiApplication.ActiveUIDocument.Selection.GetElementIds();

                cancellationToken.ThrowIfCancellationRequested();

                var selectedElementsCount = selectedElementSet.Count;

                applicationLoggingService.LogInformation($"Selected elements count = {selectedElementsCount}");

                // With nothing selected, Selection stays null and IsSelected stays false.
                if (selectedElementsCount > 0)
                {
                    uiProgressDataProvider?.SetProgressStep(0.5f, 0.5f, SavingSelectedObjectsText);
                    // Up to half the total, the selected elements themselves are stored with
                    // IsSelected false; above half, their complement is stored with IsSelected
                    // true.
                    if (selectedElementsCount <= allElementsCount / 2)
                    {
                        data.Selection = await GetElementIfcGuids(document, selectedElementSet, uiProgressDataProvider,
                            cancellationToken);
                        data.IsSelected = false;
                    }
                    else
                    {
                        using FilteredElementCollector selectedElementCollector =
                            new FilteredElementCollector(document, document.ActiveView.Id);
                        // The complement is every non-type, view-independent element in the active
                        // view that is not selected; this branch runs only when the selection is
                        // non-empty.
                        var filteredSelectedElementsCollection = selectedElementCollector
                            .WhereElementIsNotElementType()
                            .WhereElementIsViewIndependent()
                            .WherePasses(new ExclusionFilter(selectedElementSet));

                        var elementCount = filteredSelectedElementsCollection.GetElementCount();
                        data.Selection =
                            await GetElementIfcGuids(elementCount, filteredSelectedElementsCollection,
                                uiProgressDataProvider, cancellationToken);

                        data.IsSelected = true;
                    }
                }
            }
            catch (Exception ex) when (ex is TaskCanceledException or OperationCanceledException)
            {
                // Partial results are discarded, and the caller gets empty lists with the default
                // flags.
                data.IsVisible = true;
                data.IsSelected = false;
                data.Selection = new List<string>(0);
                data.Visibility = new List<string>(0);
                uiProgressDataProvider?.Abort();
                applicationLoggingService.LogInformation(ex.Message);
            }
        }

        // Complete is raised on both the normal and the cancelled path, after Abort in the
        // cancelled case.
        uiProgressDataProvider?.Complete();
        return data;
    }

    /// <summary>
    /// This overload reports no progress, which works because every progress call is
    /// null-conditional.
    /// </summary>
    public async Task<VisibilityAndSelectionData> GetVisibilityAndSelectionData(CancellationToken cancellationToken)
    {
        return await GetVisibilityAndSelectionData(null, cancellationToken);
    }

    /// <summary>
    /// Converts each element's UniqueId to an IFC GUID in enumeration order and reports progress
    /// every 100 elements; totalElementsCount is used only as the progress denominator.
    /// </summary>
    private async Task<List<string>> GetElementIfcGuids(int totalElementsCount, IEnumerable<Element> elements,
        VisibilityAndSelectionCapturingUiProgressDataProvider uiProgressDataProvider,
        CancellationToken cancellationToken)
    {
        var result = new List<string>();
        var currentIndex = 0;
        foreach (Element element in elements)
        {
            currentIndex++;
            cancellationToken.ThrowIfCancellationRequested();
            result.Add(ElementIfcGuidCreator.CreateIfcGuid(element.UniqueId));

            if (currentIndex % 100 == 0)
            {
                uiProgressDataProvider?.Report((float)currentIndex / totalElementsCount);
                await Task.Delay(1, cancellationToken); // releases control from the main thread
            }
        }

        return result;
    }

    /// <summary>
    /// Resolves the selected ids to elements with a document-wide id filter and uses the id count
    /// as the progress total.
    /// </summary>
    private async Task<List<string>> GetElementIfcGuids(Document document,
        ICollection<ElementId> elementIds,
        VisibilityAndSelectionCapturingUiProgressDataProvider uiProgressDataProvider,
        CancellationToken cancellationToken)
    {
        var count = elementIds.Count;
        var filteredSelectedElements =
            new FilteredElementCollector(document).WherePasses(new ElementIdSetFilter(elementIds));
        return await GetElementIfcGuids(count, filteredSelectedElements, uiProgressDataProvider, cancellationToken);
    }
}
