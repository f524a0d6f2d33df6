/*
 * Event data exposing a logged Message's category, severity, texts and send time as read-only
 * properties.
 */
using System;

namespace ZalriLio.DependencyViewer.Engine
{
    public class MessageEventArgs
    {
        public MessageEventArgs(Message message)
        {
            m_Message = message;
        }
        
        public MessageCategory Category { get { return ((Message)m_Message).Category; } }
        public MessageSeverity Severity { get { return ((Message)m_Message).Severity; } }
        public string ShortText { get { return ((Message)m_Message).ShortText; } }
        public string AdditionalDescription { get { return ((Message)m_Message).AdditionalDescription; } }
        public DateTime TimeSent { get { return ((Message) m_Message).TimeSent; } }

        /// <summary>
        /// Held as object, so each getter casts back to Message; a null message makes every getter
        /// throw.
        /// </summary>
        private readonly object m_Message;
    }
}
