using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// This type supports the ZalriLio.DependencyViewer.Engine infrastructure and is not intended to be used directly from your code.
    /// </summary>
    [Serializable, System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class Message
    {
        /// <summary>
        /// Create a new isntance of the Message class.
        /// </summary>
        /// <param name="category">Category of the message.</param>
        /// <param name="severity">Severity of the message.</param>
        /// <param name="shortText">Smort message text.</param>
        public Message(MessageCategory category, MessageSeverity severity, string shortText) : this(category, severity, shortText, null)
        {}

        /// <summary>
        /// Create a new isntance of the Message class.
        /// </summary>
        /// <param name="category">Category of the message.</param>
        /// <param name="severity">Severity of the message.</param>
        /// <param name="shortText">Smort message text.</param>
        /// <param name="additionalInformation">Additional information about the message.</param>
        public Message(MessageCategory category, MessageSeverity severity, string shortText, string additionalInformation) : this(category, severity, shortText, additionalInformation, null)
        { }

        /// <summary>
        /// Create a new isntance of the Message class.
        /// </summary>
        /// <param name="category">Category of the message.</param>
        /// <param name="severity">Severity of the message.</param>
        /// <param name="shortText">Smort message text.</param>
        /// <param name="additionalInformation">Additional information about the message.</param>
        /// <param name="exception">Inner exception for this message.</param>
        public Message(MessageCategory category, MessageSeverity severity, string shortText, string additionalInformation, Exception exception)
        {
            // Rejects a null text, and also rejects None and All because a message must name a
            // real category.
            if (shortText == null) throw new ArgumentNullException("shortText");
            if (MessageCategory.None == category || MessageCategory.All == category) throw new ArgumentOutOfRangeException("category");
            // Uses local time, which ToString later formats with the current UI culture.
            Time = DateTime.Now;
            Category = category;
            Severity = severity;
            ShortText = shortText;
            AdditionalInformation = additionalInformation;
            Exception = exception;
        }

        /// <summary>
        /// Create a new isntance of the Message class.
        /// </summary>
        /// <param name="category">Category of the message.</param>
        /// <param name="severity">Severity of the message.</param>
        /// <param name="exception">Exception that caused this message.</param>
        public Message(MessageCategory category, MessageSeverity severity, Exception exception) : this(category, severity, exception.Message, null, exception)
        { }

        /// <summary>
        /// Time message was generated.
        /// </summary>
        public DateTime Time { get; }

        /// <summary>
        /// Category this message belongs to.
        /// </summary>
        public MessageCategory Category { get; }

        /// <summary>
        /// Severity of this message.
        /// </summary>
        public MessageSeverity Severity { get; }

        /// <summary>
        /// String representation of the Severity enum.
        /// </summary>
        public string SeverityString => MessageSeverityHelper.GetLocalizedString(Severity);

        /// <summary>
        /// From long discription of Severity enum.
        /// </summary>
        public string SeverityVerboseDescription => MessageSeverityHelper.GetLocalizedVerboseDescription(Severity);

        /// <summary>
        /// Short text displayed for this message.
        /// </summary>
        public string ShortText { get; }

        /// <summary>
        /// Additional text information.
        /// </summary>
        public string AdditionalInformation { get; }

        /// <summary>
        /// Exception, if any, this message represents.
        /// </summary>
        public Exception Exception { get; }

        /// <summary>
        /// Check if this message object matches the supplied category.
        /// </summary>
        /// <param name="category">Category to check.</param>
        /// <returns>True if message belongs to supplied category, otherwise false.</returns>
        public bool MatchesCategory(MessageCategory category)
        {
            // All matches every message and None matches none; otherwise every bit asked for must
            // be set, so asking for ObjectLoading|DiagramRefresh matches only messages carrying
            // both flags.
            return MessageCategory.All == category || MessageCategory.None != category && (Category & category) == category;
        }

        /// <summary>
        /// Get a string value that represents this message object.
        /// </summary>
        /// <returns>A string value that represents this message object.</returns>
        public override string ToString()
        {
            // Additional information, when present, appears in brackets after the short text; an
            // unknown severity makes this throw.
            return $"{Time.ToString(CultureInfo.CurrentUICulture.DateTimeFormat)} ({MessageSeverityHelper.GetLocalizedString(Severity)}): {(AdditionalInformation == null ? ShortText : $"{ShortText} ({AdditionalInformation})")}";
        }
    }
}
