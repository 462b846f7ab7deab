// Stand-in for Mithril.Core.EventAggregator (an event aggregator): subscriptions by event type and
// target, delivered synchronously on the publishing thread.
// (Its namespace also makes the namespace Mithril.Core, which the game names in using directives.)
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mithril.Core.EventAggregator
{
    /// <summary>Marks a class that receives events.</summary>
    public interface IEventHandler
    {
    }

    public interface IEventHandler<T>
    {
        void Handle(T @event);
    }

    /// <summary>Base of the events; keeps the object that raised the event.</summary>
    public abstract class EventBase<TSender>
    {
        protected EventBase(TSender sender)
        {
            this.Sender = sender;
        }

        public TSender Sender { get; private set; }
    }

    public interface IPublishers
    {
        PublisherFilter FromAny();

        void Publish<T>(T @event);
    }

    /// <summary>Subscribes targets to events from any publisher, or removes them.</summary>
    public sealed class PublisherFilter
    {
        private readonly EventAggregator aggregator;

        internal PublisherFilter(EventAggregator aggregator)
        {
            this.aggregator = aggregator;
        }

        public Subscription<T> Where<T>()
        {
            return new Subscription<T>(this.aggregator);
        }

        public void UnregisterTarget(object target)
        {
            this.aggregator.Remove(target);
        }
    }

    public sealed class Subscription<T>
    {
        private readonly EventAggregator aggregator;

        internal Subscription(EventAggregator aggregator)
        {
            this.aggregator = aggregator;
        }

        public void Notify(IEventHandler<T> handler)
        {
            this.aggregator.Add(typeof(T), handler, e => handler.Handle((T)e));
        }
    }

    public sealed class EventAggregator : IPublishers
    {
        private readonly List<Tuple<Type, object, Action<object>>> subscriptions = new List<Tuple<Type, object, Action<object>>>();

        public static IPublishers Default { get; } = new EventAggregator();

        public PublisherFilter FromAny()
        {
            return new PublisherFilter(this);
        }

        /// <summary>
        /// Calls, on this thread and in subscription order, every handler subscribed to the
        /// event's type or one of its base types.
        /// </summary>
        public void Publish<T>(T @event)
        {
            Type type = @event == null ? typeof(T) : @event.GetType();
            Tuple<Type, object, Action<object>>[] matching;
            lock (this.subscriptions)
            {
                matching = this.subscriptions.Where(s => s.Item1.IsAssignableFrom(type)).ToArray();
            }
            foreach (Tuple<Type, object, Action<object>> subscription in matching)
            {
                subscription.Item3(@event);
            }
        }

        internal void Add(Type type, object target, Action<object> deliver)
        {
            lock (this.subscriptions)
            {
                if (!this.subscriptions.Any(s => s.Item1 == type && ReferenceEquals(s.Item2, target)))
                {
                    this.subscriptions.Add(Tuple.Create(type, target, deliver));
                }
            }
        }

        internal void Remove(object target)
        {
            lock (this.subscriptions)
            {
                this.subscriptions.RemoveAll(s => ReferenceEquals(s.Item2, target));
            }
        }
    }
}
