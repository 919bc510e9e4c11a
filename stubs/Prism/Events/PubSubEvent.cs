// Stand-in for the Prism library, written from the calls the project makes (not the real library).
using System;
using System.Collections.Generic;

namespace Prism.Events;

/// <summary>An event without payload: Publish calls every subscriber, in subscription order.</summary>
public class PubSubEvent
{
    private readonly List<Action> _subscribers = new();

    public void Subscribe(Action action)
    {
        lock (_subscribers)
        {
            _subscribers.Add(action);
        }
    }

    public void Publish()
    {
        Action[] subscribers;
        lock (_subscribers)
        {
            subscribers = _subscribers.ToArray();
        }
        foreach (var subscriber in subscribers)
        {
            subscriber();
        }
    }
}
