/*
 * Provides a global publish/subscribe bus with deferred delivery. Producers on any thread put
 * EventData into a locked queue. A hidden MonoBehaviour, created the first time a listener is
 * attached, calls DispatchQueue from its Update. DispatchQueue takes a snapshot of the queue and
 * hands each event to the listeners registered under its name. Until the first AttachListener no
 * pump exists, so queued events wait undelivered.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// 事件数据
    /// </summary>
    public class EventData
    {
        public string name;
        public object value;

        public EventData(string name, object value)
        {
            this.name = name;
            this.value = value;
        }
    }

    /// <summary>
    /// Only tags the payload type at construction; the value is still stored in the base object
    /// field, so listeners cast it back.
    /// </summary>
    public class EventData<T> : EventData
    {
        public EventData(string name, T value) : base(name, value) { }
    }

    public class EventDispatcherNode
    {
        public delegate bool EventListenerDele(EventData data);
    }

    /// <summary>
    /// 全局事件：任何线程都可排队，事件在主线程的下一帧依次派发；
    /// 同一事件的监听按优先级从高到低调用（同一监听只挂一次），监听返回true则事件不再往下传
    /// </summary>
    public class EventMgr : EventDispatcherNode
    {
        private static EventMgr instance;
        public static EventMgr Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new EventMgr();
                }
                return instance;
            }
        }

        class Pump : MonoBehaviour
        {
            void Update()
            {
                Instance.DispatchQueue();
            }
        }

        private Queue<EventData> queue = new Queue<EventData>();
        private Pump pump;

        class Listener
        {
            public EventListenerDele handler;
            public int priority;
            public bool dispatchOnce;
        }

        private Dictionary<string, List<Listener>> listeners = new Dictionary<string, List<Listener>>();

        public void AttachListener(string eventKey, EventListenerDele handler, int priority = 0, bool dispatchOnce = false)
        {
            if (pump == null)
            {
                // Creating a GameObject is a Unity call, so the first AttachListener has to run on
                // the main thread.
                pump = new GameObject("EventMgr").AddComponent<Pump>();
            }
            List<Listener> list;
            if (!listeners.TryGetValue(eventKey, out list))
            {
                list = new List<Listener>();
                listeners[eventKey] = list;
            }
            // 同一监听只挂一次；同优先级按加入顺序
            if (list.Exists(l => l.handler == handler))
            {
                return;
            }
            // Insert before the first listener with a strictly lower priority, or else append.
            // With priorities [5, 0, 0], a new 3 goes to index 1 and a new 0 goes to the end,
            // after the existing zeros.
            int index = list.FindIndex(l => l.priority < priority);
            list.Insert(index < 0 ? list.Count : index, new Listener { handler = handler, priority = priority, dispatchOnce = dispatchOnce });
        }

        public void DetachListener(string eventKey, EventListenerDele handler)
        {
            List<Listener> list;
            if (listeners.TryGetValue(eventKey, out list))
            {
                list.RemoveAll(l => l.handler == handler);
            }
        }

        void DispatchEvent(EventData data)
        {
            List<Listener> list;
            if (!listeners.TryGetValue(data.name, out list))
            {
                return;
            }
            // Iterates a copy so handlers can attach or detach during dispatch; the Contains check
            // skips any listener that an earlier handler removed.
            foreach (Listener l in list.ToArray())
            {
                if (!list.Contains(l))
                {
                    continue;
                }
                if (l.dispatchOnce)
                {
                    // Removed before the handler runs, so even if the handler throws or queues the
                    // same event again, it is not called a second time.
                    list.Remove(l);
                }
                if (l.handler(data))
                {
                    break;
                }
            }
        }

        public void QueueEvent(string eventKey)
        {
            QueueEventData(eventKey, null);
        }

        public void QueueEvent<T>(string eventKey, T value)
        {
            Enqueue(new EventData<T>(eventKey, value));
        }

        public void QueueEventData(string eventKey, object value)
        {
            Enqueue(new EventData(eventKey, value));
        }

        void Enqueue(EventData data)
        {
            lock (queue)
            {
                queue.Enqueue(data);
            }
        }

        /// <summary>
        /// 派发已排队的事件；派发中新排的事件留到下一帧
        /// </summary>
        void DispatchQueue()
        {
            EventData[] pending;
            lock (queue)
            {
                // Dispatching outside the lock keeps QueueEvent calls from other threads from
                // waiting on slow handlers.
                pending = queue.ToArray();
                queue.Clear();
            }
            foreach (EventData data in pending)
            {
                DispatchEvent(data);
            }
        }
    }
}
