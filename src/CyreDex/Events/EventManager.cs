using System;
using System.Collections.Generic;

namespace CyreDex.Events
{
    /// <summary>
    /// Routes game events, keyed by their type, to the handlers subscribed for that type. Send
    /// queues an event until the next Update (it may be called from any thread); SendImmediate
    /// delivers at once on the calling thread.
    /// </summary>
    public class EventManager
    {
        private readonly Dictionary<Type, List<Action<object>>> m_subscriptions = new Dictionary<Type, List<Action<object>>>();
        private readonly Queue<KeyValuePair<Type, object>> m_queue = new Queue<KeyValuePair<Type, object>>();
        private readonly object m_lock = new object();

        /// <summary>
        /// Set when every subscription should be dropped; the game checks it after Update and
        /// then calls UnsubscribeFromAllEvents.
        /// </summary>
        public bool FlushAllSubscriptionsFlag { get; set; }

        public void Subscribe<T>(Action<T> handler)
        {
            lock (m_lock)
            {
                List<Action<object>> handlers;
                if (!m_subscriptions.TryGetValue(typeof(T), out handlers))
                {
                    handlers = new List<Action<object>>();
                    m_subscriptions.Add(typeof(T), handlers);
                }
                handlers.Add(new Handler<T> { Inner = handler }.Invoke);
            }
        }

        /// <summary>
        /// Drops the subscriptions made with this handler.
        /// </summary>
        public void Unsubscribe<T>(Action<T> handler)
        {
            lock (m_lock)
            {
                List<Action<object>> handlers;
                if (m_subscriptions.TryGetValue(typeof(T), out handlers))
                    handlers.RemoveAll(h => ((Handler<T>)h.Target).Inner == handler);
            }
        }

        /// <summary>
        /// Queues the event; it reaches its handlers, in sending order, at the next Update.
        /// </summary>
        public void Send<T>(T evt)
        {
            lock (m_lock)
            {
                m_queue.Enqueue(new KeyValuePair<Type, object>(typeof(T), evt));
            }
        }

        public void SendImmediate<T>(T evt)
        {
            Deliver(typeof(T), evt);
        }

        /// <summary>
        /// Delivers the events queued before this call. Events sent by the handlers wait for the
        /// next Update.
        /// </summary>
        public void Update(TimeSpan elapsed)
        {
            KeyValuePair<Type, object>[] pending;
            lock (m_lock)
            {
                pending = m_queue.ToArray();
                m_queue.Clear();
            }

            foreach (KeyValuePair<Type, object> evt in pending)
            {
                Deliver(evt.Key, evt.Value);
            }
        }

        public void UnsubscribeFromAllEvents()
        {
            lock (m_lock)
            {
                m_subscriptions.Clear();
            }
        }

        private void Deliver(Type type, object evt)
        {
            // A snapshot, so handlers may subscribe while the event is being delivered.
            Action<object>[] handlers;
            lock (m_lock)
            {
                List<Action<object>> list;
                if (!m_subscriptions.TryGetValue(type, out list))
                    return;
                handlers = list.ToArray();
            }

            foreach (Action<object> handler in handlers)
            {
                handler(evt);
            }
        }

        /// <summary>
        /// A subscribed handler, delivering events of its type.
        /// </summary>
        private sealed class Handler<T>
        {
            public Action<T> Inner;

            public void Invoke(object evt)
            {
                Inner((T)evt);
            }
        }
    }
}
