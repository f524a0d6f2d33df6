namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// This enumeration defines the different types of severity which a message 
    /// stored in the messaging system could be in.
    /// </summary>
    public enum MessageSeverity
    {
        /// <summary>
        /// Indicates that the message is designed to be extra information which is not 
        /// important to all users.
        /// </summary>
        ExtraInformation,

        /// <summary>
        /// Indicates that the message is designed to provide extra information for the 
        /// user.  This is the default value for new messages.
        /// </summary>
        Information,

        /// <summary>
        /// Indicates that the message is designed to warn the user of a problem, but that
        /// the operation will be able to continue.
        /// </summary>
        Warning,

        /// <summary>
        /// Indicates that the message is designed to inform the user that a non-critical error has
        /// occured.
        /// </summary>
        NonCriticalError,

        /// <summary>
        /// Indicates that the message is designed go inform the user that a critical error has 
        /// occured and the operation cannot continue.
        /// </summary>
        CriticalError
    }
}
