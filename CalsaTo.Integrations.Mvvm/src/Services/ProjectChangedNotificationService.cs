/*
 * Keeps a set of project-changed subscribers, each held at most once, and starts all their
 * handlers together when notified, returning one task that ends when every handler has.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CalsaTo.Integrations.Mvvm.Services;

/// <summary>
/// Tells every subscriber, all at once, that the selected project changed.
/// </summary>
public class ProjectChangedNotificationService : IProjectChangedService
{
    private readonly List<IProjectChangedSubscriber> _subscribers = new();

    public void Subscribe(IProjectChangedSubscriber subscriber)
    {
        lock (_subscribers)
        {
            if (!_subscribers.Contains(subscriber))
            {
                _subscribers.Add(subscriber);
            }
        }
    }

    public void Unsubscribe(IProjectChangedSubscriber subscriber)
    {
        lock (_subscribers)
        {
            _subscribers.Remove(subscriber);
        }
    }

    public Task ProjectChanged(CancellationToken cancellationToken)
    {
        List<IProjectChangedSubscriber> subscribers;
        // The copy taken under the lock lets subscribers join or leave while handlers run without
        // changing the list being enumerated.
        lock (_subscribers)
        {
            subscribers = _subscribers.ToList();
        }

        return Task.WhenAll(subscribers.Select(i => i.OnProjectChanged(cancellationToken)));
    }
}
