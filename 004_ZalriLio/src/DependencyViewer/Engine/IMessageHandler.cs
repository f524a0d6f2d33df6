namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// Interface implemented by classes that manage the log of messages.
    /// </summary>
    public interface IMessageHandler
    {
        /// <summary>
        /// Adds a new message to the list of logged messages.
        /// </summary>
        /// <param name="category">The category for the message to be logged.</param>
        /// <param name="severity">The severity for the message to be logged.</param>
        /// <param name="shortText">The short description describing the nature of the message.</param>
        void AddMessage(MessageCategory category, MessageSeverity severity, string shortText);
        /// <summary>
        /// Adds a new message to the list of logged messages.
        /// </summary>
        /// <param name="category">The category for the message to be logged.</param>
        /// <param name="severity">The severity for the message to be logged.</param>
        /// <param name="shortText">The short description describing the nature of the message.</param>
        /// <param name="additionalDescription">The extended description giving further detail 
        /// on the message to be logged.</param>
        void AddMessage(MessageCategory category, MessageSeverity severity, string shortText, string additionalDescription);
        /// <summary>
        /// Adds a new message to the list of logged messages.
        /// </summary>
        /// <param name="message">The message to be logged.</param>
        void AddMessage(Message message);
    }
}
