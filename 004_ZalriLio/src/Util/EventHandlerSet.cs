using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace ZalriLio.Util
{
    /// <summary>
    /// Simple class to store event handlers. The AddHandler and RemoveHandler methods 
    /// take the same type of parameters as the underlying methods Delegate.Combine
    /// and Delegate.Remove.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class EventHandlerSet
    {
        #region SynchronizedEventHandlerSet

        /// <summary>
        /// Every member locks on the wrapper instance. Code that calls the wrapped set directly
        /// does not take this lock.
        /// </summary>
        private class SynchronizedEventHandlerSet : EventHandlerSet
        {
            private readonly EventHandlerSet m_Unsynchronized;

            internal SynchronizedEventHandlerSet(EventHandlerSet unsynchronized)
            {
                m_Unsynchronized = unsynchronized;
                // All state lives in m_Unsynchronized. The wrapper's own dictionary is null, so
                // every member that reads it must be overridden here.
                m_Handlers = null;
            }

            public override Delegate this[object eventKey]
            {
                [MethodImpl(MethodImplOptions.Synchronized)]
                get { return m_Unsynchronized[eventKey]; }
                [MethodImpl(MethodImplOptions.Synchronized)]
                set { m_Unsynchronized[eventKey] = value; }
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            public override void AddHandler(object eventKey, Delegate handler)
            {
                m_Unsynchronized.AddHandler(eventKey, handler);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            public override void RemoveHandler(object eventKey, Delegate handler)
            {
                m_Unsynchronized.RemoveHandler(eventKey, handler);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            public override void Fire(object eventKey, object sender, EventArgs args)
            {
                // The lock is held while handlers run. A handler that waits on another thread
                // using this set can block it, but re-entry on the same thread works because the
                // lock is re-entrant.
                m_Unsynchronized.Fire(eventKey, sender, args);
            }
        }

        #endregion

        /// <summary>
        /// A Hashtable returns null for a missing key, so unknown keys read as "no handlers"
        /// instead of throwing. A null key throws.
        /// </summary>
        internal IDictionary m_Handlers = new Hashtable();

        /// <summary>
        /// Indexer implementation. Used to get or set the Delegate registered against the eventKey. 
        /// Supplied eventKey can be any object. As with most things, cache and re-use eventKeys 
        /// for performance!
        /// </summary>
        /// <param name="eventKey">Key for this event. Can be any object, but reused eventKeys will recall previous event handlers.</param>
        /// <returns>Null if no event handlers are regisitered against the supplied key, otherwise the Delegate 
        /// which will be invoked in reaction to this event being Fired.</returns>
        public virtual Delegate this[object eventKey]
        {
            get { return m_Handlers[eventKey] as Delegate; }
            set { m_Handlers[eventKey] = value; }
        }

        /// <summary>
        /// Create a thread-safe version of an EventHandlerSet instance
        /// </summary>
        public static EventHandlerSet Synchronized(EventHandlerSet source)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            // Already wrapped sets are returned as they are, so wrappers are never nested.
            if (source is SynchronizedEventHandlerSet)
                return source;
            return new SynchronizedEventHandlerSet(source);
        }

        /// <summary>
        /// Register a listener method. Supplied eventKey can be any object. As with most 
        /// things, cache and re-use eventKeys for performance!
        /// </summary>
        /// <param name="eventKey">Key for this event. Can be any object, but reused eventKeys will recall previous event handlers.</param>
        /// <param name="handler">The Delegate to register.</param>
        public virtual void AddHandler(object eventKey, Delegate handler)
        {
            // Combine with null returns the handler itself, so the first add stores it unchanged.
            // Delegates of different types under one key throw ArgumentException.
            m_Handlers[eventKey] = Delegate.Combine(m_Handlers[eventKey] as Delegate, handler);
        }

        /// <summary>
        /// Remove a registered listener method. Supplied eventKey can be any object. As with most 
        /// things, cache and re-use eventKeys for performance!
        /// </summary>
        /// <param name="eventKey">Key for this event. Can be any object, but reused eventKeys will recall previous event handlers.</param>
        /// <param name="handler">The Delegate to remove.</param>
        public virtual void RemoveHandler(object eventKey, Delegate handler)
        {
            // Removing the last handler leaves the key in the table, mapped to null. Removing a
            // handler that is not registered leaves the entry unchanged.
            m_Handlers[eventKey] = Delegate.Remove(m_Handlers[eventKey] as Delegate, handler);
        }

        /// <summary>
        /// Invoke all of the event handling methods registered against this eventKey.
        /// </summary>
        /// <param name="eventKey">Key for this event. Can be any object, but reused eventKeys will recall previous event handlers.</param>
        /// <param name="sender">Event "sender", usually ("this").</param>
        /// <param name="args">Custom event arguments.</param>
        public virtual void Fire(object eventKey, object sender, EventArgs args)
        {
            Delegate d = m_Handlers[eventKey] as Delegate;
            if (d != null)
            {
                try
                {
                    // Late-bound call: every handler must accept exactly the two arguments
                    // (sender, args).
                    d.DynamicInvoke(new object[] { sender, args });
                }
                catch (TargetInvocationException tie)
                {
                    // Callers get the handler's own exception instead of the reflection wrapper.
                    throw tie.InnerException;
                }
            }
        }
    }
}
