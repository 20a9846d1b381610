// Stand-in for Prism 4's event aggregator: only the members that the ExprCRM module calls.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.Prism.Events
{
    public interface IEventAggregator
    {
        TEvent GetEvent<TEvent>() where TEvent : new();
    }

    /// <summary>
    /// Hands out one shared instance per event type; a host creates one and hands it to the parts.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, object> events = new Dictionary<Type, object>();

        public TEvent GetEvent<TEvent>() where TEvent : new()
        {
            lock (events)
            {
                object found;
                if (!events.TryGetValue(typeof(TEvent), out found))
                {
                    found = new TEvent();
                    events.Add(typeof(TEvent), found);
                }
                return (TEvent)found;
            }
        }
    }

    /// <summary>
    /// Publish calls every subscriber, in the order they subscribed, with the payload.
    /// </summary>
    public class CompositePresentationEvent<TPayload>
    {
        private readonly List<Action<TPayload>> subscribers = new List<Action<TPayload>>();

        public void Subscribe(Action<TPayload> action)
        {
            lock (subscribers)
            {
                subscribers.Add(action);
            }
        }

        public void Publish(TPayload payload)
        {
            Action<TPayload>[] actions;
            lock (subscribers)
            {
                actions = subscribers.ToArray();
            }
            foreach (Action<TPayload> action in actions)
            {
                action(payload);
            }
        }
    }
}
