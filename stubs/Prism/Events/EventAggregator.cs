// Stand-in for the Prism library, written from the calls the project makes (not the real library).
using System;
using System.Collections.Generic;

namespace Prism.Events;

public interface IEventAggregator
{
    TEventType GetEvent<TEventType>() where TEventType : PubSubEvent, new();
}

/// <summary>Hands out one instance per event type.</summary>
public class EventAggregator : IEventAggregator
{
    private readonly Dictionary<Type, PubSubEvent> _events = new();

    public TEventType GetEvent<TEventType>() where TEventType : PubSubEvent, new()
    {
        lock (_events)
        {
            if (!_events.TryGetValue(typeof(TEventType), out var existing))
            {
                existing = new TEventType();
                _events.Add(typeof(TEventType), existing);
            }
            return (TEventType)existing;
        }
    }
}
