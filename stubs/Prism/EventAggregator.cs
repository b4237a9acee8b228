// Stand-in for Prism's event aggregator (Prism.Core, namespace Prism.Events), which the package
// registry does not serve. It holds only the members that IXTADOR's CommandQueue and CylaRo's
// automated audiometry use: GetEvent<T>() and PubSubEvent<T>.Subscribe/Publish.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
  public interface IEventAggregator
  {
    TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
  }

  public abstract class EventBase
  {
  }

  public class EventAggregator : IEventAggregator
  {
    private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

    public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
    {
      lock (events)
      {
        if (!events.TryGetValue(typeof(TEventType), out var ev))
        {
          ev = new TEventType();
          events.Add(typeof(TEventType), ev);
        }
        return (TEventType)ev;
      }
    }
  }

  /// <summary>
  /// Subscribers run on the publisher's thread, in the order they subscribed.
  /// </summary>
  public class PubSubEvent<TPayload> : EventBase
  {
    private readonly List<Action<TPayload>> subscribers = new List<Action<TPayload>>();

    public void Subscribe(Action<TPayload> action)
    {
      lock (subscribers)
        subscribers.Add(action);
    }

    public void Publish(TPayload payload)
    {
      Action<TPayload>[] current;
      lock (subscribers)
        current = subscribers.ToArray();
      foreach (var action in current)
        action(payload);
    }
  }
}
