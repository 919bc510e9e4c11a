/*
 * Subscribers register with the service, and its ProjectChanged call takes a CancellationToken
 * that each subscriber's OnProjectChanged also accepts.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CalsaTo.Integrations.Mvvm.Services;

public interface IProjectChangedService
{
    void Subscribe(IProjectChangedSubscriber subscriber);
    void Unsubscribe(IProjectChangedSubscriber subscriber);

    Task ProjectChanged(CancellationToken cancellationToken);
}

public interface IProjectChangedSubscriber
{
    Task OnProjectChanged(CancellationToken cancellationToken);
}
