using System;
using System.Collections;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// Represents a collection of messages.
    /// </summary>
    [Serializable, System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class Messages : IMessageHandler, ICollection
    {
        /// <summary>
        /// All messages are kept whatever the threshold, so lowering it later can bring back hidden
        /// ones.
        /// </summary>
        private readonly ArrayList m_AllMessages;
        private readonly ArrayList m_FilteredMessages;
        /// <summary>
        /// The default threshold hides ExtraInformation messages.
        /// </summary>
        private MessageSeverity m_Threshold = MessageSeverity.Information;

        internal Messages()
        {
            m_AllMessages = new ArrayList();
            m_FilteredMessages = new ArrayList();
        }


        /// <summary>
        /// Minimum severity that will be colleted. All messages with a severity of less
        /// than this threshold will be ignored.
        /// </summary>
        public MessageSeverity Threshold
        {
            get { return m_Threshold; }
            set
            {
                if (value != m_Threshold)
                {
                    lock (SyncRoot)
                    {
                        // Lowering needs a rebuild from the full list; raising only has to drop
                        // entries, which is done from the end so removing does not shift items
                        // still to be checked.
                        var lowered = value < m_Threshold;
                        m_Threshold = value;
                        if (lowered)
                        {
                            FilterFromAllMessages();
                        }
                        else
                        {
                            for (var i = m_FilteredMessages.Count - 1; i >= 0; i--)
                            {
                                if ((m_FilteredMessages[i] as Message).Severity < m_Threshold)
                                {
                                    m_FilteredMessages.RemoveAt(i);
                                }
                            }
                        }
                        // Raised inside the lock, so handlers run while it is held.
                        OnThresholdChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Indexer for the collection.
        /// </summary>
        public Message this[int index]
        {
            get
            {
                lock (SyncRoot)
                {
                    // Indexes the filtered view, not all messages.
                    return m_FilteredMessages[index] as Message;
                }
            }
        }

        /// <summary>
        /// Copy messages to an array.
        /// </summary>
        /// <param name="array">Destination array.</param>
        /// <param name="index">Start position in the destination array.</param>
        public void CopyTo(Array array, int index)
        {
            lock (SyncRoot)
            {
                m_FilteredMessages.CopyTo(array, index);
            }
        }

        /// <summary>
        /// Total number of messages.
        /// </summary>
        public Int32 Count => m_FilteredMessages.Count;

        /// <summary>
        /// Is this collection threadsafe?
        /// </summary>
        public bool IsSynchronized => true;

        /// <summary>
        /// Sync. root for this collection.
        /// </summary>
        public object SyncRoot { get; } = new object();

        /// <summary>
        /// Gets an enumerator that can be used to iterate over the contents of the collection.
        /// </summary>
        /// <returns>IEnumerator instance.</returns>
        public IEnumerator GetEnumerator()
        {
            lock (SyncRoot)
            {
                // Enumerates a copy, so messages added while iterating do not break the loop.
                return (m_FilteredMessages.Clone() as ArrayList).GetEnumerator();
            }
        }

        #region IMessageHandler Members

        /// <summary>
        /// Add a new message.
        /// </summary>
        /// <param name="category">Category of the message described.</param>
        /// <param name="severity">Severity of the message.</param>
        /// <param name="shortText">Message text.</param>
        public void AddMessage(MessageCategory category, MessageSeverity severity, string shortText)
        {
            ((IMessageHandler)this).AddMessage(category, severity, shortText, null);
        }

        /// <summary>
        /// Add a new message.
        /// </summary>
        /// <param name="category">Category of the message described.</param>
        /// <param name="severity">Severity of the message.</param>
        /// <param name="shortText">Message text.</param>
        /// <param name="additionalDescription">Aditional information about the message.</param>
        public void AddMessage(MessageCategory category, MessageSeverity severity, string shortText, string additionalDescription)
        {
            ((IMessageHandler)this).AddMessage(new Message(category, severity, shortText, additionalDescription));
        }

        /// <summary>
        /// Add a new message.
        /// </summary>
        /// <param name="message">The message to add.</param>
        public void AddMessage(Message message)
        {
            lock (SyncRoot)
            {
                m_AllMessages.Add(message);
                // Every message is stored, but only those at or above the threshold are shown and
                // raise MessageReceived, still under the lock.
                if (message.Severity >= Threshold)
                {
                    m_FilteredMessages.Add(message);
                    OnMessageReceived(message);
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a new message has been added.
        /// </summary>
        public event MessageEventHandler MessageReceived;

        /// <summary>
        /// Occurs when the collection has been cleared.
        /// </summary>
        public event EventHandler Cleared;

        /// <summary>
        /// Occurs when the threshold for this collection has been changed.
        /// </summary>
        public event EventHandler ThresholdChanged;

        #endregion

        /// <summary>
        /// Get the subset of the collection that correspond to the supplied category selection.
        /// </summary>
        /// <param name="category">The category to select for.</param>
        /// <returns>A subset of this collection.</returns>
        public Messages GetMessagesInCategory(MessageCategory category)
        {
            if (MessageCategory.None == category) throw new ArgumentOutOfRangeException("category");
            // For All this returns the same instance, not a copy; for other categories changes to
            // the result do not affect this collection.
            if (MessageCategory.All == category) return this;
            var result = new Messages();
            lock (SyncRoot)
            {
                result.m_Threshold = m_Threshold;
                // Reads m_AllMessages while holding the lock.
                foreach (Message m in m_AllMessages)
                {
                    if (m.MatchesCategory(category))
                    {
                        result.m_AllMessages.Add(m);
                    }
                }
            }
            result.FilterFromAllMessages();
            return result;
        }

        /// <summary>
        /// Remove all messages in this collection.
        /// </summary>
        public void Clear()
        {
            lock (SyncRoot)
            {
                // Cleared is raised only when there was something to remove.
                if (m_AllMessages.Count > 0)
                {
                    m_AllMessages.Clear();
                    m_FilteredMessages.Clear();
                    OnCleared();
                }
            }
        }

        #region Private methods

        private void OnMessageReceived(Message message)
        {
            if (MessageReceived != null)
            {
                MessageReceived.Invoke(this, new MessageEventArgs(message));
            }
        }

        private void OnCleared()
        {
            if (Cleared != null)
            {
                Cleared.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnThresholdChanged()
        {
            if (ThresholdChanged != null)
            {
                ThresholdChanged.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Callers must hold the lock or own the instance alone.
        /// </summary>
        private void FilterFromAllMessages()
        {
            m_FilteredMessages.Clear();
            foreach (Message m in m_AllMessages)
            {
                if (m.Severity >= m_Threshold)
                {
                    m_FilteredMessages.Add(m);
                }
            }
        }

        #endregion
    }
}
