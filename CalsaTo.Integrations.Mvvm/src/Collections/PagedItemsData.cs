using System.Collections.Generic;

namespace CalsaTo.Integrations.Mvvm.Collections;

/// <summary>
/// Items with the page they end on and the number of pages.
/// </summary>
public class PagedItemsData<T>
{
    public IList<T> Items { get; set; }

    public int PageNumber { get; set; }

    public int TotalPages { get; set; }
}
