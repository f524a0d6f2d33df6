using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Text;
using System.Xml;
using ZalriLio.Util;

namespace ZalriLio.DependencyViewer.Engine
{
	/// <summary>
	/// This class describes a connection to a database, for the purposes of the DependencyViewerEngine.
	/// </summary>
	/// <remarks>
	/// <para>
	/// This object internally stores a hashcode generated from the connection parameters. If you alter the connection parameters
	/// after the hashcode has once been requested from GetHashCode() or compared using GetHashCode(), the hashcode will not be
	/// recalculated and thus (a) will no longer match the actual connection properties and (b) will no longer match other
	/// ConnectionProperties objects that are actually in terms of their connection properties. For this reason, you cannot
	/// alter the connection properties once the hashcode has been calculated. The *GetHashCode() method is called for every
	/// call to Equals(), which is why once you have called Equals() on a ConnectionProperties you cannot alter it.
	/// </para>
	/// </remarks>
    [
    DoNotCaptureFields,
    Serializable, EditorBrowsable(EditorBrowsableState.Never)]
	public class ConnectionProperties : IXmlSpitter
	{
        /// <summary>
        /// Error texts are looked up by the ERR_ keys below in the resources bound to this type. If
        /// a key is missing, GetString returns null and the exception carries no message.
        /// </summary>
        private static readonly ResourceManager s_Resources = new ResourceManager(typeof(ConnectionProperties));
		private string m_Database;
		/// <summary>
		/// The hashcode fields are excluded from binary serialization. A deserialized instance
		/// therefore starts without a hashcode and can be edited again until the next GetHashCode
		/// or Equals.
		/// </summary>
		[NonSerialized] private bool m_HasCalculatedHashcode;
		[NonSerialized] private int m_Hashcode;
		private string m_Password;
		private bool m_PersistPassword;
		private string m_Server;
		private string m_Username;
		private bool m_UseIntegratedSecurity = true;

		/// <summary>
		/// The culture to use for sorting and comparisons on this connection.
		/// </summary>
		/// <remarks>
		/// Defaults to the CurrentUICulture.
		/// </remarks>
		public CultureInfo Culture { get; private set; } = CultureInfo.CurrentUICulture;

		/// <summary>
		/// The sql server version for the connection.  
		/// Will be SqlServerVersion.Unknown before
		/// RetrieveServerDetails has been called.
		/// </summary>
		protected SqlServerVersion m_Version;

		/// <summary>
		/// Whether the server instance is case sensitive or not.
		/// </summary>
		protected TriState m_IsCaseSensitiveInstance = TriState.Unknown;

		private const string ERR_UNSUPPORTEDSERVERVERSION = "ERR_UNSUPPORTEDSERVERVERSION";
		private const string ERR_IMMUTABLE = "ERR_IMMUTABLE";
		private const string ERR_NOSERVER = "ERR_NOSERVER";
		private const string ERR_NODATABASE = "ERR_NODATABASE";
		private const string ERR_NOUSERNAME = "ERR_NOUSERNAME";
		private const string ERR_DATABASEFIXED = "ERR_DATABASEFIXED";

		/// <summary>
		/// ELEMENT_SERVER and ELEMENT_DATABASE also serve as connection string keywords in
		/// CreateConnection, where SqlConnectionStringBuilder accepts them as synonyms for Data
		/// Source and Initial Catalog. Renaming them changes both the XML format and the connection
		/// string.
		/// </summary>
		private const string ELEMENT_CONNECTIONPROPERTIES = "ConnectionProperties";
		private const string ELEMENT_SERVER = "Server";
		private const string ELEMENT_DATABASE = "Database";
		private const string ELEMENT_USERNAME = "Username";
		private const string ELEMENT_PERSISTPASSWORD = "PersistPassword";
		private const string ELEMENT_USEINTEGRATEDSECURITY = "UseIntegratedSecurity";
		private const string ELEMENT_SQLSERVERVERSION = "SqlServerVersion";
		private const string ELEMENT_CULTURELCID = "CultureLCID";
		private const string ELEMENT_CASESENSITIVE = "CaseSensitive";
		private const string ELEMENT_HASHCODE = "HashCode";
		private const string ELEMENT_HASCALCULATEDHASHCODE = "HasCalculatedHashCode";

		/// <summary>
		/// The reader lower-cases both sides before comparing, so "yes" or "YES" also mean true.
		/// </summary>
		private const string ELEMENTVALUE_YES = "Yes";
		private const string ELEMENTVALUE_NO = "No";

		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectionProperties"/> class.
		/// </summary>
		public ConnectionProperties()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectionProperties"/> class.
		/// </summary>
		/// <remarks>
		/// Uses SQL Server Winbdows authentication to connect to the database.
		/// </remarks>
		/// <param name="server">The name of the server.</param>
		/// <param name="database">The name of the database.</param>
		public ConnectionProperties(string server, string database)
			: this(server, database, null, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectionProperties"/> class.
		/// </summary>
		/// <remarks>
		/// Uses SQL Server authentication to connect to the database.
		/// </remarks>
		/// <param name="server">The name of the server.</param>
		/// <param name="database">The name of the database.</param>
		/// <param name="username">The name of the user to connect as.</param>
		/// <param name="password">The password.</param>
        [DoNotCaptureVariables]
        public ConnectionProperties(string server, string database, string username, string password)
			: this(server, database, username, password, username == null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectionProperties"/> class.
		/// </summary>
		/// <param name="server">The name of the server.</param>
		/// <param name="database">The name of the database.</param>
		/// <param name="username">The name of the user to connect as, if not using Windows authentication.</param>
		/// <param name="password">The password.</param>
		/// <param name="useIntegratedSecurity">if set to <c>true</c> use Windows NT authentication to connect.</param>
        [DoNotCaptureVariables]
        public ConnectionProperties(string server, string database, string username, string password, bool useIntegratedSecurity)
        {
            m_Server = server;
            m_Database = database;
            m_Username = username;
            m_Password = password;
            // Nothing is checked here. A null server or database only fails later, when the
            // hashcode is first computed.
            m_UseIntegratedSecurity = useIntegratedSecurity;
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectionProperties"/> class.
		/// Reads connection properties from XML format.
		/// </summary>
		/// <param name="reader">The XML reader to read from.</param>
        [DoNotCaptureVariables]
		public ConnectionProperties(XmlReader reader)
		{
			// Elements must appear in exactly the order ToXml writes them, and ReadElementString
			// throws if a name does not match. The password is neither written nor read, so it
			// stays null after loading.
			reader.ReadStartElement(ELEMENT_CONNECTIONPROPERTIES);

			m_Server = reader.ReadElementString(ELEMENT_SERVER);
			m_Database = reader.ReadElementString(ELEMENT_DATABASE);
			m_Username = reader.ReadElementString(ELEMENT_USERNAME);

			string persist = reader.ReadElementString(ELEMENT_PERSISTPASSWORD);
			Debug.Assert(persist != null);
			// Any value other than Yes in some casing gives false, including an empty element.
			if (persist != null && persist.ToLower(CultureInfo.CurrentUICulture) == ELEMENTVALUE_YES.ToLower(CultureInfo.CurrentUICulture))
			{
				m_PersistPassword = true;
			}
			else
			{
				m_PersistPassword = false;

			}

			string integrated = reader.ReadElementString(ELEMENT_USEINTEGRATEDSECURITY);
			Debug.Assert(integrated != null);
			if (integrated != null && integrated.ToLower(CultureInfo.CurrentUICulture) == (ELEMENTVALUE_YES.ToLower(CultureInfo.CurrentUICulture)))
			{
				m_UseIntegratedSecurity = true;
			}
			else
			{
				m_UseIntegratedSecurity = false;

			}

			// Enum.Parse throws if the stored name is not a member, and Int32.Parse or the
			// CultureInfo constructor throw on a bad LCID. Loading fails instead of falling back
			// to a default.
			m_Version = (SqlServerVersion) Enum.Parse(typeof(SqlServerVersion), reader.ReadElementString(ELEMENT_SQLSERVERVERSION));
			Culture = new CultureInfo(Int32.Parse(reader.ReadElementString(ELEMENT_CULTURELCID)));

			m_IsCaseSensitiveInstance = (TriState) Enum.Parse(typeof(TriState), reader.ReadElementString(ELEMENT_CASESENSITIVE));

			// The saved hashcode and flag are read but not used, since string hashcodes can
			// differ between processes. The call below computes the hash afresh, which may
			// connect to the server if case sensitivity is unknown.
			reader.ReadElementString(ELEMENT_HASHCODE);
			reader.ReadElementString(ELEMENT_HASCALCULATEDHASHCODE);

			reader.ReadEndElement();

			//Ensure that the hashcode is calculated
			GetHashCode();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectionProperties"/> class.
		/// Creates a copy of the passed connection properties.
		/// </summary>
		/// <remarks>
		/// The Password property is copied even if the PersistPassword property indicates that it should not be.
		/// </remarks>
		/// <param name="source">The source.</param>
        [DoNotCaptureVariables]
        public ConnectionProperties(ConnectionProperties source)
        {
            // Only server, database, credentials and security mode are copied. Version, culture,
            // case sensitivity, PersistPassword, IsDatabaseFixed and the hashcode start fresh, so
            // the copy is editable and queries the server again when first hashed.
            m_Server = source.m_Server;
            m_Database = source.m_Database;

            m_Username = source.m_Username;
            m_Password = source.m_Password;

            m_UseIntegratedSecurity = source.m_UseIntegratedSecurity;
        }

        /// <summary>
        /// True when the database itself decides which database to attach by using the "AttachDB" keyword - do
        /// not use the Database property when this is true.
        /// </summary>
        public bool IsDatabaseFixed
        {
            get;
            private set;
        }

		/// <summary>
		/// Gets or sets the name of the Server property. Setting the name of the server invalidates any calculated primary key.
		/// </summary>
		/// <value>The Server.</value>
		public string Server
		{
			get { return m_Server; }
			set
				{
					// Server and Database are blocked by FixDatabase as well as by immutability.
					// The credential setters below check immutability only.
					CheckNotImmutable();
				    CheckDatabaseNotFixed();

					m_Server = value;
				}
		}

		/// <summary>
		/// Gets or sets the name of the database to access.
		/// </summary>
		/// <value>The Database.</value>
		/// <exception cref="InvalidOperationException">when IsDatabaseFixed == true.</exception>
		public string Database
		{
			get { return m_Database; }
			set
				{
					CheckNotImmutable();
				    CheckDatabaseNotFixed();

					m_Database = value;
				}
		}

		/// <summary>
		/// Username to connect as if using a SQL Server login. Note that these are only stored in memory - they will not be persisted.
		/// </summary>
		/// <value>name of user.</value>
		public string Username
		{
            [DoNotCaptureVariables]
			get { return m_Username; }
            [DoNotCaptureVariables]
			set
				{
					CheckNotImmutable();

					m_Username = value;
				}
		}

		/// <summary>
		/// Password to connect with if using a SQL Server login. Note that these are only stored in memory - they will not be persisted.
		/// </summary>
		/// <value>password.</value>
		public string Password
		{
            [DoNotCaptureVariables]
			get { return m_Password;}
            [DoNotCaptureVariables]
			set
				{
					CheckNotImmutable();

					m_Password = value;
				}
		}

		/// <summary>
		/// Gets a value indicating whether this connection/database combo
		/// is persistant, as opposed to a temporary connection for reading
		/// database version information and so forth.
		/// </summary>
		/// <value><c>true</c> if [persist password]; otherwise, <c>false</c>.</value>
		public bool PersistPassword
		{
			get { return m_PersistPassword; }
		}

		/// <summary>
		/// Gets a value indicating whether to connect to the database using NT Authentication or SQL Server Authentication.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if NT Authentication is used; <c>false</c>, if SQL Server Authentication is being used.
		/// </value>
		public bool UseIntegratedSecurity
		{
			get { return m_UseIntegratedSecurity; }
			set
				{
					CheckNotImmutable();

					m_UseIntegratedSecurity = value;
				}
		}

		/// <summary>
		/// This is the inverse view of UseIntegratedSecurity, backed by the same field, so setting
		/// one flips the other.
		/// </summary>
		public bool UseSqlServerAuthentication
		{
			get { return !m_UseIntegratedSecurity;  }
			set
				{
					CheckNotImmutable();

					m_UseIntegratedSecurity = !value;
				}
		}
		/// <summary>
		/// Gets the SQL server version of the server described by this
		/// connection.
		/// </summary>
		/// <value>Version of the sql server.</value>
		public SqlServerVersion ServerVersion
		{
			get { return m_Version; }
		}

		public TriState IsCaseSensitiveInstance
		{
			get { return m_IsCaseSensitiveInstance; }
		}

		/// <summary>
		/// Writes this object as XML to the specified writer.
		/// </summary>
		/// <param name="writer">The XML writer to write to.</param>
		public void ToXml(XmlWriter writer)
		{
			// RetrieveServerDetails is expected to have run before saving. In release builds an
			// Unknown version is written and read back as Unknown.
			Debug.Assert(m_Version != SqlServerVersion.Unknown);

			writer.WriteStartElement(ELEMENT_CONNECTIONPROPERTIES);
			writer.WriteElementString(ELEMENT_SERVER, m_Server);
			writer.WriteElementString(ELEMENT_DATABASE, m_Database);
			writer.WriteElementString(ELEMENT_USERNAME, m_Username);
			writer.WriteElementString(ELEMENT_PERSISTPASSWORD, m_PersistPassword ? ELEMENTVALUE_YES : ELEMENTVALUE_NO);
			writer.WriteElementString(ELEMENT_USEINTEGRATEDSECURITY, m_UseIntegratedSecurity ? ELEMENTVALUE_YES : ELEMENTVALUE_NO);
			writer.WriteElementString(ELEMENT_SQLSERVERVERSION, m_Version.ToString());
			writer.WriteElementString(ELEMENT_CULTURELCID, Culture.LCID.ToString());
			writer.WriteElementString(ELEMENT_CASESENSITIVE, m_IsCaseSensitiveInstance.ToString());
			// The hashcode and its flag are still written to keep the format; a reloaded object
			// computes its own hashcode.
			writer.WriteElementString(ELEMENT_HASHCODE, m_Hashcode.ToString());
			writer.WriteElementString(ELEMENT_HASCALCULATEDHASHCODE, m_HasCalculatedHashcode.ToString());

			writer.WriteEndElement();
		}

		/// <summary>
		/// Returns this object as an XML string (not a complete <see titleref="ZalriLio.Util.XmlDoc">XML Document</see> or <see titleref="ZalriLio.Util.XmlFragment">XML
		/// Fragment</see>.
		/// </summary>
		/// <returns></returns>
		public string ToXml()
		{
			return XmlSpitterHelper.ToXml(this);
		}

		/// <summary>
		/// Creates a new ConnectionProperties object from the specified XML (using the format of the <see cref="ToXml(XmlWriter)"/> method.
		/// </summary>
		/// <param name="reader">The xml reader.</param>
		/// <returns>A new ConnectionProperties that was constructed from XML.</returns>
		public static ConnectionProperties FromXml(XmlReader reader)
		{
			return new ConnectionProperties(reader);
		}

		/// <summary>
		/// Creates an <see cref="SqlConnection"/> using the information stored in this object.
		/// </summary>
		/// <returns>
		/// A connection to the database - you must call
		/// <see cref="IDisposable.Dispose"/> or similar when you are finished with
		/// it.
		/// </returns>
        [DoNotCaptureVariables]
        public SqlConnection CreateConnection()
		{
			SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
			builder[ELEMENT_SERVER] = m_Server;
			builder[ELEMENT_DATABASE] = m_Database;
			// With pooling off, every Open creates a new physical connection and Dispose closes it
			// outright. PersistSecurityInfo false keeps the password out of ConnectionString once
			// the connection is open.
			builder["Pooling"] = false;
			builder["PersistSecurityInfo"] = false;

			if (m_UseIntegratedSecurity)
			{
				// Under Windows authentication, Username and Password are ignored even if they are
				// set.
				builder["Integrated Security"] = "SSPI";
			}
			else
			{
				builder["User ID"] = m_Username;
				builder["Password"] = m_Password;
			}

			return new SqlConnection(builder.ConnectionString);
		}

		/// <summary>
		/// Queries the server referred to by this object to find out details about it - such as the case
		/// sensitivity of the server.
		/// </summary>
        [DoNotCaptureVariables]
        public virtual void RetrieveServerDetails()
		{
			// Version, culture and case sensitivity are read over one open connection, which is
			// disposed even if a step throws. Failures to open and errors from the
			// case-sensitivity query propagate, but SQL errors from the culture query are
			// swallowed.
			SqlConnection conn = null;

			try
			{
                conn = CreateConnection();
                conn.Open();

                DetermineVersion(conn);
                DetermineCulture(conn);
                DetermineCaseSensitivity(conn);
			}
			finally
			{
				if (conn != null)
				{
					conn.Dispose();
				}
			}
		}

        /// <summary>
        /// After this call the Server and Database setters throw. Nothing here clears the flag
        /// again.
        /// </summary>
        internal void FixDatabase()
        {
            IsDatabaseFixed = true;
        }

		/// <summary>
		/// Throws an exception if the object may have been 'used', hence should be
		/// considered immutable.
		/// </summary>
		/// <exception cref="InvalidOperationException">If called when the object
		/// has potentially been used by third party code. Once this happens the
		/// object is considered immutable.</exception>
		/// <remarks>
		/// This is a 'just in case' check of the connection properties - if they
		/// are changed after being used to identify a database connection your program
		/// may be in an invalid state, as all previous references to the database
		/// may still be being used by an outside class, and save operations may
		/// have already been run on them.
		/// </remarks>
		private void CheckNotImmutable()
		{
			// Any completed GetHashCode, and so any Equals, sets this flag, after which every
			// setter throws.
			if (m_HasCalculatedHashcode)
			{
				throw new InvalidOperationException(s_Resources.GetString(ERR_IMMUTABLE));
			}
		}

        private void CheckDatabaseNotFixed()
        {
            if ( IsDatabaseFixed )
            {
                throw new InvalidOperationException( s_Resources.GetString( ERR_DATABASEFIXED ) );
            }
        }

		/// <summary>
		/// Determines the version of SQL Server to which this object is now connected using the
		/// specified connection.
		/// </summary>
		/// <param name="conn">The conn.</param>
		private void DetermineVersion(SqlConnection conn)
		{
			// The version is reset first, so an unparsable or unlisted version leaves Unknown. For
			// example, "10.50.1600" gives major 10 and so Sql2008, while a major of 14 or more
			// stays Unknown.
			m_Version = SqlServerVersion.Unknown;
			if (conn.ServerVersion == null)
				return;
			string[] parts = conn.ServerVersion.Split(new[] { '.' });
			if (parts.Length >= 1)
			{
				int major;
				if (int.TryParse(parts[0], out major))
				{
					switch (major)
					{
						case 7:
							m_Version = SqlServerVersion.Sql70;
							break;
						case 8:
							m_Version = SqlServerVersion.Sql2000;
							break;
						case 9:
							m_Version = SqlServerVersion.Sql2005;
							break;
						case 10:
							m_Version = SqlServerVersion.Sql2008;
							break;
						case 11:
							m_Version = SqlServerVersion.Sql2012;
							break;
						case 12:
							m_Version = SqlServerVersion.Sql2014;
							break;
						case 13:
							m_Version = SqlServerVersion.Sql2016;
							break;
					}
				}
			}
		}

		/// <summary>
		/// This takes the first space-separated token starting with "collation=" and drops that
		/// 10-character prefix. For example, the token collation=Latin1_General_CI_AS looks up
		/// Latin1_General_CI_AS. Without such a token, Culture keeps its current value.
		/// </summary>
		private void DetermineCulture(string collationSeq)
		{
			string[] parts = collationSeq.Split(' ');
			foreach (string part in parts)
			{
				if (part.StartsWith("collation="))
				{
					Culture = CollationCultureMap.GetMap(this)[part.Substring(10)];
					break;
				}
			}
		}

		private void DetermineCulture(SqlConnection conn)
		{
			// Culture is reset to the UI culture first, so a failed query or a result with no
			// collation does not keep an earlier value.
			Culture = CultureInfo.CurrentUICulture;

			SqlCommand cmd = null;
			try
			{
				cmd = conn.CreateCommand();
				cmd.CommandText = "exec sp_server_info @attribute_id = 18";

				SqlDataReader rdr = null;
				try
				{
					rdr = cmd.ExecuteReader();
					if (rdr.Read())
					{
						int ordinal = -1;
						int count = rdr.FieldCount;
						// The loop stops at the first column named attribute_value. If no such
						// column exists, the culture stays at the default.
						for (int i = 0; ordinal < 0 && i < count; i++)
						{
							if (rdr.GetName(i) == "attribute_value")
							{
								ordinal = i;
							}
						}

						if (ordinal >= 0)
						{
							DetermineCulture(rdr.GetString(ordinal));
						}
					}
				}
				catch (SqlException)
				{
				}
				finally
				{
					if (rdr != null)
						rdr.Close();
				}
			}
			finally
			{
				if (cmd != null)
				{
					cmd.Dispose();
				}
			}
		}

		private void DetermineCaseSensitivity(SqlConnection conn)
		{
			SqlCommand cmd = null;

			try
			{
				SqlDataReader rdr = null;

				try
				{
					// Ask the server about the case-sensitivity of the instance.
					// We look for _CI_ in the Collation property, which will only
					// appear in case-INsensitive collations.
					cmd = new SqlCommand("SELECT CONVERT(bit, CHARINDEX('_CI_', CAST(SERVERPROPERTY('Collation') AS nvarchar(100))))", conn);
					// CommandTimeout is in seconds, so this allows 6000 s.
					cmd.CommandTimeout = 6000;
					rdr = cmd.ExecuteReader();

					rdr.Read();

					// Converting to bit turns any non-zero CHARINDEX position into 1, which reads
					// back as true. For example, SQL_Latin1_General_CP1_CI_AS has _CI_ at position
					// 23, which gives true, so the instance is marked not case-sensitive.
					object value = rdr[0];
					if (((bool)value))
						m_IsCaseSensitiveInstance = TriState.False;
					else
						m_IsCaseSensitiveInstance = TriState.True;
				}
				finally
				{
					if (rdr != null)
						rdr.Close();
				}
			}
			finally
			{
				if (cmd != null)
				{
					cmd.Dispose();
				}
			}
		}

		/// <summary>
		/// Indictaes whether the current <see cref="T:System.Object"/> is equal to another <see cref="T:System.Object"/>.
		/// </summary>
		/// <param name="obj">An <see cref="T:System.Object"/> to compare with this <see cref="T:System.Object"/>.</param>
		/// <returns>
		/// true if the current <see cref="T:System.Object"/> is equal to the <paramref name="obj"/> parameter; otherwise, false.
		/// </returns>
		/// <remarks>
		/// <para>
		/// Two connection properties objects are equal if the server, database name, security mode, username and password are
		/// equal. It does not take into account the culture.
		/// </para>
		/// <para>
		/// If the server is case-insensitive, the server and database name comparisons are performed as case insensitive comparisons,
		/// using <see cref="String.ToLower()"/> on the strings.
		/// </para>
		/// </remarks>
        [DoNotCaptureVariables]
        public override bool Equals(object obj)
		{
            ConnectionProperties other = obj as ConnectionProperties;

			if (other == null)
				return false;

			// First test uses hashes, this will be easily 90% of the cases
			if (GetHashCode() != other.GetHashCode())
				return false;

			// The hash calls above already fetch server details when they are unknown. These calls
			// therefore only run for objects whose case sensitivity was saved as Unknown. Both
			// objects are immutable from this point on.
			if (IsCaseSensitiveInstance == TriState.Unknown)
				RetrieveServerDetails();

			if (other.IsCaseSensitiveInstance == TriState.Unknown)
				other.RetrieveServerDetails();

			// Server names always compare case-insensitively in the current culture, whatever the
			// instance's collation.
			if (m_Server.ToLower() != other.m_Server.ToLower())
			{
				return false;
			}

			if (IsCaseSensitiveInstance != other.IsCaseSensitiveInstance)
				return false;

			bool isCaseSensitiveInstance = (IsCaseSensitiveInstance == TriState.True);

			// Database names follow the instance's rule: an exact comparison on a case-sensitive
			// instance, a lower-cased one otherwise.
			if ((isCaseSensitiveInstance && m_Database != other.m_Database)
				|| (!isCaseSensitiveInstance && m_Database.ToLower() != other.m_Database.ToLower()))
			{
				return false;
			}

			if (UseIntegratedSecurity != other.UseIntegratedSecurity)
				return false;

			// Under Windows authentication the credentials play no part in equality, matching how
			// the hashcode is built.
			if (UseIntegratedSecurity)
				return true;

			return (m_Username == other.m_Username && m_Password == other.m_Password);
		}

		/// <summary>
		/// Calculates the hashcode, based on what's in the ConnectionProperties object - Database, Server, Username and Password.
		/// </summary>
        [DoNotCaptureVariables]
        private void CalculateHashCode()
		{
			// Order matters here. Case sensitivity must be known before the database name is
			// hashed, so this may open a connection. Any throw leaves the flag unset and the
			// object editable.
			if (m_Server == null)
				throw new InvalidOperationException(s_Resources.GetString(ERR_NOSERVER));
			
			int hashcode = m_Server.ToLower().GetHashCode();
			if (IsCaseSensitiveInstance == TriState.Unknown)
				RetrieveServerDetails();
			
			if (m_Database == null)
				throw new InvalidOperationException(s_Resources.GetString(ERR_NODATABASE));
			
			hashcode ^= (IsCaseSensitiveInstance == TriState.True
				             ? m_Database.GetHashCode()
				             : m_Database.ToLower().GetHashCode());

			if (!UseIntegratedSecurity)
			{
				// The bitwise NOT (for example, ~5 is -6) makes SQL Server authentication change
				// the hash even before the credentials are mixed in.
				hashcode = ~hashcode;

				if (m_Username == null)
					throw new InvalidOperationException(s_Resources.GetString(ERR_NOUSERNAME));

				hashcode ^= m_Username.GetHashCode();
				// password is a convenience thing, in case a hashcode is generated before the password is entered (e.g. in the connection dialog) 
				if (m_Password != null)
					hashcode ^= m_Password.GetHashCode();
			}
			// The flag is set only after every check has passed.
			m_Hashcode = hashcode;
			m_HasCalculatedHashcode = true;
		}

		
		/// <summary>
		/// Serves as a hash function for a particular type. <see cref="M:System.Object.GetHashCode"/> is suitable for use in hashing algorithms and data structures like a hash table.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="T:System.Object"></see>.
		/// </returns>
		/// <remarks>
		/// A hashcode is generated from the Server, Database, Username and Password combination. The return of the GetHashCode()
		/// function is fixed for any one ConnectionProperties object and thus it is not permitted to alter the connection details
		/// once the GetHashCode() function is called. You must therefore use immutable ConnectionProperties objects everywhere you
		/// might want to use the class.
		/// <para>
		/// Connection Properties objects will have equal hashcodes if the Server, Database and Username/Password fields are the same
		/// - two connection properties statements can have different culture, yet the same hashcode, so do not rely on hashcodes alone if the culture
		/// is important.
		/// </para>
		/// </remarks>
		public override int GetHashCode()
		{
			// The first call may open a connection through RetrieveServerDetails. It throws if
			// Server, Database or, for SQL logins, Username is null. Adding an instance to a hash
			// table can therefore hit the server.
			if (!m_HasCalculatedHashcode)
				CalculateHashCode();

			return m_Hashcode;
		}

		/// <summary>
		/// Checks if two connection objects are equal - see <see cref="ConnectionProperties"/> for how this is determined.
		/// </summary>
		/// <param name="conn1">The conn1.</param>
		/// <param name="conn2">The conn2.</param>
		/// <returns></returns>
        [DoNotCaptureVariables]
        public static bool operator ==(ConnectionProperties conn1, ConnectionProperties conn2)
		{
            // Casting to object makes these comparisons use reference equality instead of
            // recursing into this operator.
            object o1 = conn1;
            object o2 = conn2;
			if (o1 == o2)
				return true;

			if (o1 == null || o2 == null)
				return false;

			return conn1.Equals(conn2);
		}

		/// <summary>
		/// Checks if two connection objects not equal - see <see cref="ConnectionProperties"/> for how this is determined.
		/// </summary>
		/// <param name="conn1">The conn1.</param>
		/// <param name="conn2">The conn2.</param>
		/// <returns></returns>
        [DoNotCaptureVariables]
        public static bool operator !=(ConnectionProperties conn1, ConnectionProperties conn2)
		{
			return !(conn1 == conn2);
		}


		/// <summary>
		/// Returns a description of the server, database and, for SQL Server authentication, the user.
		/// </summary>
		/// <returns>String value.</returns>
		public override string ToString()
		{
			StringBuilder result = new StringBuilder();
			result.Append("[");
			result.Append(m_Server);
			result.Append("].[");
			result.Append(m_Database);
			result.Append("]");

			// The password is never included, and the username appears only under SQL Server
			// authentication.
			if (!UseIntegratedSecurity)
			{
				result.Append(" as ");
				result.Append(m_Username);
			}

			return result.ToString();
		}
	}
}
