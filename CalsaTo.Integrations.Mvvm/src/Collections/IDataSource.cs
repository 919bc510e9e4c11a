using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CalsaTo.Integrations.Mvvm.Collections;

/// <summary>
/// Pages of items for an InfiniteLoadingCollection. Page numbers count from 1, as the server does.
/// </summary>
public interface IDataSource<T>
{
    Task<IList<T>> GetItemsAsync(int pageNumber, int pageSize, CancellationToken cancellationToken);

    /// <summary>
    /// Items shown in place of a page while it loads.
    /// </summary>
    IList<T> CreatePlaceholders(int count);
}
