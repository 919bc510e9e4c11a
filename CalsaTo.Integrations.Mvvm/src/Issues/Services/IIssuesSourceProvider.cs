using System.ComponentModel;
using CalsaTo.Integrations.Mvvm.Issues.Collections;

namespace CalsaTo.Integrations.Mvvm.Issues.Services;

/// <summary>
/// The issues the list shows, and the view over them that the list binds to.
/// </summary>
public interface IIssuesSourceProvider
{
    IssuesInfiniteLoadingCollection IssuesCollection { get; }

    ICollectionView IssuesView { get; }
}
