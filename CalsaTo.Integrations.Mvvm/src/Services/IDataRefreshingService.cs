/*
 * Pairs a refresh coordinator with its participants: IRefreshable objects subscribe, and the
 * coordinator's start, cancellable refresh and cancel calls mirror the members each participant
 * implements.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CalsaTo.Integrations.Mvvm.Services;

public interface IDataRefreshingService
{
    void Subscribe(IRefreshable refreshable);
    void Unsubscribe(IRefreshable refreshable);

    void OnRefreshStarted();
    Task Refresh(CancellationToken cancellationToken);
    void CancelRequestedRefresh();
}

public interface IRefreshable
{
    void RefreshStarted();
    void RefreshCompleted();
    void CancelRequestedRefresh();
    Task Refresh(CancellationToken cancellationToken);
}
