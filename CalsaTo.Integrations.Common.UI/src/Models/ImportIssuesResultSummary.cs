using System.Collections.Generic;
using System.Linq;
using CalsaTo.Integrations.Common.Models;

namespace CalsaTo.Integrations.Common.UI.Models;

/// <summary>
/// Counts of an import run: how many objects were chosen, published, failed and left out by a
/// cancellation.
/// </summary>
public class ImportIssuesResultSummary
{
    public int Total { get; private set; }

    public int Succeeded { get; private set; }

    public int Failed { get; private set; }

    public int NotProcessed { get; private set; }

    public bool Cancelled { get; private set; }

    public static ImportIssuesResultSummary CreateSummary<T>(IList<T> selected, IList<ImportResult<T>> results, bool cancelled)
    {
        var succeeded = results.Count(r => r.Success);
        var failed = results.Count - succeeded;
        return new ImportIssuesResultSummary
        {
            Total = selected.Count,
            Succeeded = succeeded,
            Failed = failed,
            NotProcessed = selected.Count - results.Count,
            Cancelled = cancelled
        };
    }
}
