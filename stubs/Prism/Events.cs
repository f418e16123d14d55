// Stand-in for Prism's event aggregator (Prism.Events), which no registry here serves:
// a small working replacement written from this program's callers.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Prism.Events
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread
    }

    public class SubscriptionToken
    {
    }

    public interface IEventAggregator
    {
        TEvent GetEvent<TEvent>() where TEvent : EventBase, new();
    }

    /// <summary>
    /// One event instance per type; UIThread subscribers are posted to the synchronization context
    /// that was current when the aggregator was made, and called inline where there was none.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public TEvent GetEvent<TEvent>() where TEvent : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEvent), out EventBase existing))
                {
                    existing = new TEvent { Context = _context };
                    _events[typeof(TEvent)] = existing;
                }
                return (TEvent)existing;
            }
        }
    }

    public abstract class EventBase
    {
        private readonly List<Tuple<Action<object>, ThreadOption>> _subscriptions = new List<Tuple<Action<object>, ThreadOption>>();

        internal SynchronizationContext Context { get; set; }

        protected SubscriptionToken InternalSubscribe(Action<object> action, ThreadOption threadOption)
        {
            lock (_subscriptions)
            {
                _subscriptions.Add(Tuple.Create(action, threadOption));
            }
            return new SubscriptionToken();
        }

        protected void InternalPublish(object payload)
        {
            Tuple<Action<object>, ThreadOption>[] subscriptions;
            lock (_subscriptions)
            {
                subscriptions = _subscriptions.ToArray();
            }
            foreach (var subscription in subscriptions)
            {
                // Prism throws InvalidOperationException when a UIThread subscription is made on
                // an aggregator built without a synchronization context. This stub accepts such a
                // subscription and runs the action inline.
                if (subscription.Item2 == ThreadOption.UIThread && Context != null)
                {
                    Context.Post(state => subscription.Item1(state), payload);
                }
                else
                {
                    subscription.Item1(payload);
                }
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false)
        {
            return InternalSubscribe(_ => action(), threadOption);
        }

        public void Publish()
        {
            InternalPublish(null);
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        /// <summary>
        /// keepSubscriberReferenceAlive is ignored here, so the action is always held strongly. In
        /// Prism, false holds it through a weak reference, so the subscriber can be collected.
        /// </summary>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false)
        {
            return InternalSubscribe(payload => action((TPayload)payload), threadOption);
        }

        public void Publish(TPayload payload)
        {
            InternalPublish(payload);
        }
    }
}
