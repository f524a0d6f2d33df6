using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using ZalriLio.Util;

namespace ZalriLio.DependencyViewer.Engine
{
	/// <summary>
	/// This exception is thrown by DependencyEngine if a ConnectionProperties object is passed which is wrong.
	/// </summary>
	/// <remarks>
	/// <para>
	/// If this exception is thrown during initialisation of DependencyViewerEngine, there's nothing much
	/// you can do about it at that point. When this exception is thrown, you should tell the user what happened,
	/// then allow him to re-enter the ConnectionProperties and run RefreshDependenciesProgress() again - or else
	/// exit if he's fed up.
	/// </para>
	/// <para>
	/// If this exception is thrown during the course of the GetDependenciesProgress() call, it means that
	/// the server has gone down or you have become disconnected. Again, prompt the user to fix the connection
	/// properties (or exit if he's fed up) and then call RefreshDependenciesProgress() again.
	/// </para>
	/// </remarks>
    [Serializable, System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class ConnectionPropertiesException : DependencyViewerEngineException, ISerializable
    {
        /// <summary>
        /// This is the exact ConnectionProperties instance the engine rejected. If its hashcode has
        /// been taken it can no longer be edited, so a retry should build a new object from it with
        /// the copying constructor.
        /// </summary>
        [DoNotCapture]
        readonly ConnectionProperties m_ConnectionProperties;

        /// <summary>
        /// Creates a new exception with a message.
        /// </summary>
        /// <param name="message">A human-readable explanation of the problem.</param>
        /// <param name="connectionProperties">The ConnectionProperties that caused the error.</param>
        [DoNotCaptureVariables]
        internal ConnectionPropertiesException(string message, ConnectionProperties connectionProperties) : base(message)
        {
            // The reference is stored as given. The ConnectionProperties property returns this
            // same object, not a copy.
            m_ConnectionProperties = connectionProperties;
        }

        /// <summary>
        /// This constructor restores only what the base class stored, because GetObjectData below
        /// adds nothing of its own.
        /// </summary>
        internal ConnectionPropertiesException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Gets the connection properties that cause the error.
        /// </summary>
        /// <value>The connection properties that caused the error.</value>
        public ConnectionProperties ConnectionProperties
        {
            [DoNotCaptureVariables]
            get { return m_ConnectionProperties; }
        }


        /// <summary>
        /// When overridden in a derived class, sets the System.Runtime.Serialization.SerializationInfo 
        /// with information about the exception.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo that holds the serialized
        /// object data about the exception being thrown.</param>
        /// <param name="context">The System.Runtime.Serialization.StreamingContext that contains contextual 
        /// information about the source or destination.</param>
        /// <exception cref="System.ArgumentNullException">The info parameter is a null reference (Nothing in 
        /// Visual Basic).</exception>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter=true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Only the base exception's data is written, such as the message and inner exception.
            // The connection properties are not part of the serialized state.
            base.GetObjectData(info, context);
        }
    }

	/// <summary>
	/// The exception that is thrown when a database already exists in the DependencyViewerEngine.
	/// </summary>
    [Serializable, System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class DatabaseAlreadyExistsException : DependencyViewerEngineException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseAlreadyExistsException"/> class.
        /// </summary>
        /// <param name="database">The database.</param>
        internal DatabaseAlreadyExistsException(IDatabase database)
        {
            // No message is passed to the base constructor, so Message falls back to whatever
            // default the base classes supply.
            Database = database;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseAlreadyExistsException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="database">The database.</param>
        internal DatabaseAlreadyExistsException(string message, IDatabase database)
            : base(message)
        {
            Database = database;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseAlreadyExistsException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        /// <param name="database">The database.</param>
        internal DatabaseAlreadyExistsException(string message, Exception innerException, IDatabase database)
            : base(message, innerException)
        {
            // The database is kept alongside the message and inner exception so a handler can tell
            // which database already existed.
            Database = database;
        }

        /// <summary>
        /// The deserialisation constructor required of all serialisable classes.
        /// </summary>
        /// <param name="info">The serialisation info.</param>
        /// <param name="context">The streaming context.</param>
        internal DatabaseAlreadyExistsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Gets the database.
        /// </summary>
        /// <value>The database.</value>
        public IDatabase Database { get; private set; }

        /// <summary>
        /// When overridden in a derived class, sets the System.Runtime.Serialization.SerializationInfo 
        /// with information about the exception.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo that holds the serialized
        /// object data about the exception being thrown.</param>
        /// <param name="context">The System.Runtime.Serialization.StreamingContext that contains contextual 
        /// information about the source or destination.</param>
        /// <exception cref="System.ArgumentNullException">The info parameter is a null reference (Nothing in 
        /// Visual Basic).</exception>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Unlike DatabaseException, this class does not add Database to info, so only base
            // state travels with a serialized instance.
            base.GetObjectData(info, context);
        }
    }

    /// <summary>
    /// An exception that is thrown when something goes awry internally when handling a database - such as when
    /// calls to BCP or BULK INSERT fail.
    /// </summary>
    [Serializable, System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class DatabaseException : DependencyLoadException, ISerializable
    {
        /// <summary>
        /// This class derives from DependencyLoadException, so handlers catching that type also
        /// catch it. This is the key under which GetObjectData records Database; any reader of the
        /// serialized form looks the value up by this name.
        /// </summary>
        private const string SER_DATABASE = "Database";

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseException"/> class.
        /// </summary>
        /// <param name="database">The database.</param>
        internal DatabaseException(IDatabase database)
        {
            // No message is passed to the base constructor, so Message falls back to the default
            // of the base classes.
            Database = database;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="database">The database.</param>
        internal DatabaseException(string message, IDatabase database)
            : base(message)
        {
            Database = database;
        }




        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        /// <param name="database">The database.</param>
        internal DatabaseException(string message, Exception innerException, IDatabase database)
            : base(message, innerException)
        {
            Database = database;
        }

        /// <summary>
        /// The deserialisation constructor required of all serialisable classes.
        /// </summary>
        /// <param name="info">The serialisation info.</param>
        /// <param name="context">The streaming context.</param>
        internal DatabaseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Gets the database.
        /// </summary>
        /// <value>The database.</value>
        public IDatabase Database { get; private set; }

        /// <summary>
        /// When overridden in a derived class, sets the System.Runtime.Serialization.SerializationInfo 
        /// with information about the exception.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo that holds the serialized
        /// object data about the exception being thrown.</param>
        /// <param name="context">The System.Runtime.Serialization.StreamingContext that contains contextual 
        /// information about the source or destination.</param>
        /// <exception cref="System.ArgumentNullException">The info parameter is a null reference (Nothing in 
        /// Visual Basic).</exception>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Database is stored as an object graph. Whatever implements IDatabase must itself be
            // serializable by the formatter in use, or serializing this exception throws.
            info.AddValue(SER_DATABASE, Database);
            // The base classes then add their own message, inner exception and stack data to the
            // same info.
            base.GetObjectData(info, context);
        }
    }

}
