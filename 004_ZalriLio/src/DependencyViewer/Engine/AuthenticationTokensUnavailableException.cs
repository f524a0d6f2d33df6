using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace ZalriLio.DependencyViewer.Engine
{
	/// <summary>
	/// Represents the exception that occurs when authentication tokens are
	/// not available as required.
	/// </summary>
	[Serializable]
	[EditorBrowsable ( EditorBrowsableState.Never )]
	public class AuthenticationTokensUnavailableException : DependencyViewerEngineException, ISerializable
	{
		private static readonly ResourceManager s_Resources = new ResourceManager ( typeof ( AuthenticationTokensUnavailableException ) );
		
		private const string ERR_UNAVAILABLE = "ERR_UNAVAILABLE";
		private const string MSG_TOSTRING = "MSG_TOSTRING";
		private const string VALUE_UNKNOWN = "VALUE_UNKNOWN";
		
		private const string SER_SERVER = "Server";
		private const string SER_DATABASE = "Database";

		/// <summary>
		/// Initializes a new instance of the AuthenticationTokensUnavailableException class.
		/// </summary>
		public AuthenticationTokensUnavailableException ( ) : base ( s_Resources.GetString ( ERR_UNAVAILABLE ) ) {}

		/// <summary>
		/// Initializes a new instance of the AuthenticationTokensUnavailableException class.
		/// </summary>
		/// <param name="server">The name of the server.</param>
		/// <param name="database">The name of the database.</param>
		public AuthenticationTokensUnavailableException ( string server, string database ) : base ( s_Resources.GetString ( ERR_UNAVAILABLE ) )
		{
			Server = server;
			Database = database;
		}
		
		/// <summary>
		/// Initializes a new instance of the AuthenticationTokensUnavailableException class.
		/// </summary>
		/// <param name="message">A message to describe the exception.</param>
		/// <param name="server">The name of the server.</param>
		/// <param name="database">The name of the database.</param>
		public AuthenticationTokensUnavailableException ( string message, string server, string database ) : base ( message )
		{
			Server = server;
			Database = database;
		}

		/// <summary>
		/// Initializes a new instance of the AuthenticationTokensUnavailableException class.
		/// </summary>
		/// <param name="message">A message to describe the exception.</param>
		/// <param name="innerException">A nested exception.</param>
		/// <param name="server">The name of the server.</param>
		/// <param name="database">The name of the database.</param>
		public AuthenticationTokensUnavailableException ( string message, Exception innerException, string server, string database ) : base ( message, innerException )
		{
			Server = server;
			Database = database;
		}
		
		/// <summary>
		/// Initializes a new instance of the AuthenticationTokensUnavailableException class.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
		protected AuthenticationTokensUnavailableException ( SerializationInfo info, StreamingContext context ) : base ( info, context )
		{
			// Reads the same keys GetObjectData writes; renaming either key breaks deserialization
			// of older serialized data.
			Server = info.GetString ( SER_SERVER );
			Database = info.GetString ( SER_DATABASE );
		}
		
		/// <summary>
		/// Gets the name of the SQL server instance, if available.
		/// </summary>
		public string Server { get; private set; }
		
		/// <summary>
		/// Gets the name of the database, if available.
		/// </summary>
		public string Database { get; private set; }

		/// <summary>
		/// Sets the <see cref="SerializationInfo"/> with information about the exception.
		/// </summary>
		/// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        [SecurityPermissionAttribute ( SecurityAction.Demand, SerializationFormatter = true )]
		public override void GetObjectData ( SerializationInfo info, StreamingContext context )
		{
			info.AddValue ( SER_SERVER, Server );
			info.AddValue ( SER_DATABASE, Database );
			
			// Base data is added after the extra fields; the base call is required so message and
			// inner exception round-trip.
			base.GetObjectData ( info, context );
		}

		/// <summary>
		/// Creates and returns a string representation of the current exception.
		/// </summary>
		/// <returns>A string representation of the current exception.</returns>
		public override string ToString ( )
		{
			// Null server or database is shown as the localized unknown value; base.ToString
			// supplies the message and stack trace.
			return string.Format ( CultureInfo.CurrentCulture, s_Resources.GetString ( MSG_TOSTRING ), base.ToString ( ), ( Server == null ? s_Resources.GetString ( VALUE_UNKNOWN ) : Server ), ( Database == null ? s_Resources.GetString ( VALUE_UNKNOWN ) : Database ) );
		}
	}
}
