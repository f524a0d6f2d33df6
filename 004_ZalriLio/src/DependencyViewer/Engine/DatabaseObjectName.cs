using System;
using System.Collections;
using System.Text;
using ZalriLio.Util;
using System.Xml;

using System.Resources;
using System.ComponentModel;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// Represents an object name that indentifies a database object in a SQL database.
    /// </summary>
	/// <remarks>
    /// <para>
    /// An object name that has 4 parts, such as <c>server.database.owner.name</c>,
    /// is said to be "fully qualified", or "four-part". Two-part names, such as
    /// <c>owner.name</c>, are said to be "constrained", while single-part names,
    /// such as <c>name</c>, are said to be "unconstrained". One-, two- and
    /// three-part names, are said to be partially qualified. Often, three-part
    /// names are described as single-part or two-part "constrained", so for example
    /// <c>mydb.myowner.myname</c> is said to have a two-part "constrained" name,
    /// because the first component, or "constraint", is a database;
    /// <c>mydb.myowner.myname</c> refers specifically to a database object that
    /// belongs to database "mydb".
    /// </para>
    /// <para>
    /// For most SQL dbms's, such as Microsoft SQL Server, the server is
    /// significant in cross server queries, i.e. when a query on one
    /// SQL server instance addresses an object on another server instance. For
    /// remote SQL dbms's, such as Oracle, servers do not exist, in the sense that
    /// a single SQL server instance supports all databases, including remote
    /// databases.
    /// </para>
    /// <para>
    /// Database object names are combined according to the observation that
    /// the latter identifier must resolve the former. In other words, if the
    /// name <c>mydb.mydb.myowner.myname</c> is valid, then the first "constraint"
    /// <c>mydb</c> is redundant. When a lesser qualified object name is combined
    /// with a more qualified one, there is only ever one possible result. So
    /// combining "constrained" two-part name <c>myowner.myname</c> with
    /// "unconstrained" one-part name <c>myname</c> results in the two-part
    /// "constrained" name <c>myowner.myname</c>, also. Database object names are
    /// never combined in this way unless explicitly requested by a programmer
    /// via one of the documented combine methods.
    /// </para>
	/// <para>
	/// In fact, most programmers shouldn't need to know about this class; instead use
	/// <c>ParseDatabaseObjectName</c> to obtain an instance of
	/// <c>ZalriLio.DependencyViewer.Engine.DatabaseObject</c>,
	/// which represents a SQL database object in the same way that SQL Dependency Viewer
	/// does. <c>DatabaseObject</c> provides convenient access to properties such as
	/// <c>ClrType</c>, <c>SchemaName</c> and <c>ObjectName</c> instead of the generic
	/// (and sometimes confusing) <c>Server</c>, <c>Database</c>, <c>Owner</c> and
	/// <c>Name</c> properties of this class.
	/// </para>
    /// </remarks>
	[EditorBrowsable(EditorBrowsableState.Never)]
    public class DatabaseObjectName : IXmlSpitter, IComparable
    {
		private static readonly ResourceManager s_Resources = 
			new ResourceManager(typeof(DatabaseObjectName));

		private const string ERR_INVALIDNAME = "ERR_INVALIDNAME";
		private const string ERR_EMPTYNAME = "ERR_EMPTYNAME";

        internal DatabaseObjectName(
            string server, string database, string owner, string name)
            : this(server, database, owner, name, false)
        {
            // Do nothing.
        }

        /// <summary>
        /// The part count comes from the outermost non-null component. A server with a null
        /// database still counts as 4 parts.
        /// </summary>
        internal DatabaseObjectName(string server, string database,
            string owner, string name, bool caseSensitiveReference)
        {
            // Qualifiers may be null, but the rightmost component is required.
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            Server = server;
            Database = database;
            Owner = owner;
            Name = name;
            if (Server != null)
            {
                NumberOfParts = 4;
            }
            else if (Database != null)
            {
                NumberOfParts = 3;
            }
            else if (Owner != null)
            {
                NumberOfParts = 2;
            }
            else
            {
                NumberOfParts = 1;
            }
            IsCaseSensitiveReference = caseSensitiveReference;
        }

        internal DatabaseObjectName(string name, bool caseSensitiveReference)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            IsCaseSensitiveReference = caseSensitiveReference;

            // NumberOfParts follows the count of components, not the count of non-empty ones. So
            // "db..t" has 3 parts with a null Owner. The four-string constructor instead counts
            // from the outermost non-null part.
            string[] components = SplitIntoComponents(name);

            NumberOfParts = components.Length;

            string component;
            // Each case ends in a throw instead of falling through. Only the rightmost component
            // must be non-empty; empty qualifiers are left null.
            switch (NumberOfParts)
            {
                case 1:
                    component = StripBraces(components[0]);
                    if (component.Length > 0)
                    {
                        Name = component;
                        break;
                    }
                throw new ArgumentOutOfRangeException("name",
					    String.Format(s_Resources.GetString(ERR_EMPTYNAME), name));
                case 2:
                    component = StripBraces(components[0]);
                    if (component.Length > 0)
                    {
                        Owner = component;
                    }

                    component = StripBraces(components[1]);
                    if (component.Length > 0)
                    {
                        Name = component;
                        break;
                    }
				throw new ArgumentOutOfRangeException("name",
					String.Format(s_Resources.GetString(ERR_EMPTYNAME), name));
                case 3:
                    component = StripBraces(components[0]);
                    if (component.Length > 0)
                    {
                        Database = component;
                    }

                    component = StripBraces(components[1]);
                    if (component.Length > 0)
                    {
                        Owner = component;
                    }

                    component = StripBraces(components[2]);
                    if (component.Length > 0)
                    {
                        Name = component;
                        break;
                    }
				throw new ArgumentOutOfRangeException("name",
					String.Format(s_Resources.GetString(ERR_EMPTYNAME), name));
                case 4:
                    component = StripBraces(components[0]);
                    if (component.Length > 0)
                    {
                        Server = component;
                    }

                    component = StripBraces(components[1]);
                    if (component.Length > 0)
                    {
                        Database = component;
                    }

                    component = StripBraces(components[2]);
                    if (component.Length > 0)
                    {
                        Owner = component;
                    }

                    component = StripBraces(components[3]);
                    if (component.Length > 0)
                    {
                        Name = component;
                        break;
                    }
				throw new ArgumentOutOfRangeException("name",
					String.Format(s_Resources.GetString(ERR_EMPTYNAME), name));
                // More than four components after splitting is rejected.
                default:
				throw new ArgumentOutOfRangeException("name", name,
					String.Format(s_Resources.GetString(ERR_INVALIDNAME), name));
            }
        }

        /// <summary>
        /// Reads elements in exactly the order ToXml writes them. Any change to one side must be
        /// made on the other, or ReadElementString fails on the unexpected element.
        /// </summary>
        internal DatabaseObjectName(XmlReader reader)
        {
            reader.ReadStartElement(ELEMENT_DATABASEOBJECTNAME);
            // The count is restored as stored, not recomputed from which components are present.
            NumberOfParts = Int32.Parse(reader.ReadElementString(ELEMENT_NUMBEROFPARTS));

            if (Boolean.Parse(reader.ReadElementString(ELEMENT_HASSERVER)))
            {
                Server = reader.ReadElementString(ELEMENT_SERVER);
            }
            if (Boolean.Parse(reader.ReadElementString(ELEMENT_HASDATABASE)))
            {
                Database = reader.ReadElementString(ELEMENT_DATABASE);
            }
            if (Boolean.Parse(reader.ReadElementString(ELEMENT_HASOWNER)))
            {
                Owner = reader.ReadElementString(ELEMENT_OWNER);
            }
            if (Boolean.Parse(reader.ReadElementString(ELEMENT_HASNAME)))
            {
                Name = reader.ReadElementString(ELEMENT_NAME);
            }

            // Read after the components because ToXml writes it last.
            IsCaseSensitiveReference = Boolean.Parse(reader.ReadElementString(ELEMENT_ISCASESENSITIVEREFERENCE));

            reader.ReadEndElement();
        }

        public bool IsCaseSensitiveReference { get; }

        /// <summary>
        /// Gets the number of parts in the object name.
        /// </summary>
        public int NumberOfParts { get; }

        /// <summary>
        /// Names of one or two parts carry no database or server component, so they can only refer
        /// to the database the reference came from.
        /// </summary>
        public bool IsDefinitelyLocalToSourceDatabase
        {
            get { return NumberOfParts <= 2; }
        }

        /// <summary>
        /// Gets the server component of the database object name. May be null.
        /// </summary>
        public string Server { get; }

        /// <summary>
        /// Gets the database component of the database object name. May be null.
        /// </summary>
        public string Database { get; }

        /// <summary>
        /// Gets the schema component of the database object name. May be null.
        /// </summary>
        public string Owner { get; }

        /// <summary>
        /// Gets the name component of the database object name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Orders by the formatted string with the culture-sensitive string comparison.
        /// </summary>
        public int CompareTo(object obj)
        {
            string objToString = (obj as DatabaseObjectName).ToString();

            return ToString().CompareTo(objToString);
        }


        /// <summary>
        /// Writes a representation of this database object name to the supplied XmlWriter.
        /// </summary>
        /// <param name="writer">
        /// The destination to which the dependency object is to be written.
        /// </param>
        void IXmlSpitter.ToXml(XmlWriter writer)
        {
            // Each optional component is preceded by a Has flag so that the reader knows whether
            // to expect its element. A null is never written as an empty string.
            writer.WriteStartElement(ELEMENT_DATABASEOBJECTNAME);

            writer.WriteElementString(ELEMENT_NUMBEROFPARTS, NumberOfParts.ToString());

            writer.WriteElementString(ELEMENT_HASSERVER, (Server != null).ToString());
            if (Server != null)
            {
                writer.WriteElementString(ELEMENT_SERVER, Server);
            }
            writer.WriteElementString(ELEMENT_HASDATABASE, (Database != null).ToString());
            if (Database != null)
            {
                writer.WriteElementString(ELEMENT_DATABASE, Database);
            }

            writer.WriteElementString(ELEMENT_HASOWNER, (Owner != null).ToString());
            if (Owner != null)
            {
                writer.WriteElementString(ELEMENT_OWNER, Owner);
            }
            writer.WriteElementString(ELEMENT_HASNAME, (Name != null).ToString());
            if (Name != null)
            {
                writer.WriteElementString(ELEMENT_NAME, Name);
            }
            writer.WriteElementString(ELEMENT_ISCASESENSITIVEREFERENCE, IsCaseSensitiveReference.ToString());

            writer.WriteEndElement();
        }

        /// <summary>
        /// Gets a string containing an XML representation of this database object name.
        /// </summary>
        /// <returns></returns>
        string IXmlSpitter.ToXml()
        {
            return XmlSpitterHelper.ToXml(this);
        }


        /// <summary>
        /// Combines two database object names according the rules suggested by
        /// the class documentation.
        /// </summary>
        /// <param name="mostQualified">
        /// The most qualified object name, e.g. <c>server.db.owner.name</c>.
        /// </param>
        /// <param name="leastQualified">
        /// The least qualified object name, e.g. <c>owner.name</c>. Constraints
        /// on the most qualified object name, e.g. server and database, are
        /// applicable to the least qualified object name when un-specified by
        /// the latter. In this case, the right-most, or least qualified, object
        /// name component of the resulting object name is the right-most component
        /// of the least qualified name argument. Otherwise, the least qualified
        /// names components take precedence over the most qualified names
        /// components.
        /// </param>
        /// <returns>
        /// The combination of the most qualified name with the least qualified
        /// name according to the rules of combination.
        /// </returns>
        public static DatabaseObjectName Combine(
            DatabaseObjectName mostQualified, DatabaseObjectName leastQualified)
        {
            // The combined name is case-sensitive only when both inputs are.
            return Combine(mostQualified, leastQualified,
                (mostQualified.IsCaseSensitiveReference
                 && leastQualified.IsCaseSensitiveReference));
        }

        public static DatabaseObjectName Combine(
            DatabaseObjectName mostQualified, DatabaseObjectName leastQualified,
            bool caseSensitive)
        {
            if (mostQualified == null)
            {
                throw new ArgumentNullException("mostQualified");
            }
            if (leastQualified == null)
            {
                throw new ArgumentNullException("leastQualified");
            }

            // Anything the least qualified name leaves out is taken from the most qualified one.
            // For example, combining [s].[db].[o].[n] with [x].[t] gives [s].[db].[x].[t]. A
            // one-part name gets a null owner, not the other name's owner.
            switch (leastQualified.NumberOfParts)
            {
                case 1:
                    return new DatabaseObjectName(mostQualified.Server,
                                mostQualified.Database, null,
                                leastQualified.Name, caseSensitive);
                case 2:
                    return new DatabaseObjectName(mostQualified.Server,
                                mostQualified.Database,
                                leastQualified.Owner,
                                leastQualified.Name, caseSensitive);
                case 3:
                    return new DatabaseObjectName(mostQualified.Server,
                                leastQualified.Database,
                                leastQualified.Owner,
                                leastQualified.Name, caseSensitive);
                // A four-part name already names everything, so the same instance is returned,
                // keeping its own case-sensitivity rather than the one passed in.
                case 4:
                    return leastQualified;
                default:
                    // We shouldn't reach this code since the constructor should have
                    // taken care of invalid numbers of name parts.
                    throw new InvalidOperationException
                        (String.Format(ERR_INVALIDNAME, leastQualified));
            }
        }


        /// <summary>
        /// A null qualifier on either side acts as a wildcard. For example, "dbo.t" potentially
        /// matches "srv.db.dbo.t", while "x.t" does not match "dbo.t". Case handling follows this
        /// instance's flag, not the target's.
        /// </summary>
        public virtual bool PotentiallyMatches(DatabaseObjectName target)
        {
            if (target == null) {
                throw new ArgumentNullException("target");
            }

            if (Equals(target)) {
                return true;
            }

            // Object names only match is the right most (least qualified) name
            // match. In other words, the Name member of both instances matches.
            if (IsCaseSensitiveReference && Name == target.Name
                    || !IsCaseSensitiveReference && (Name.ToLower() == target.Name.ToLower()) )
            {
                // At this level, <name> of "table.name" matches <name> "name1.table.name"
                // so we need to test the <name> "table" to see if it could match <name> "name1.table".

                if (Owner != null && target.Owner != null ) {
                    if (IsCaseSensitiveReference && Owner != target.Owner
                            || !IsCaseSensitiveReference && Owner.ToLower() != target.Owner.ToLower())
                    {
                        return false;
                    }
                }

                if (Database != null && target.Database != null ) {
                    if (IsCaseSensitiveReference && Database != target.Database
                            || !IsCaseSensitiveReference && Database.ToLower() != target.Database.ToLower())
                    {
                        return false;
                    }
                }

                // Server names are compared without regard to case, whatever
                // IsCaseSensitiveReference says.
                if (Server != null && target.Server != null && Server.ToLower() != target.Server.ToLower()) {
                    return false;
                }

                return true;
            }

            return false;
        }


        /// <summary>
        /// Gets string representing this database object name instance.
        /// </summary>
        /// <returns>
        /// The formatted object name. Server, database, owner and name components
        /// are braces quoted. Each component is separated by the '.' delimiter. For example
        /// <c>[ServerP].[databaseP].[ownerP].[nameP]</c>.
        /// </returns>
        public override string ToString()
        {
            // A dot is added only once something has been written. Leading null components
            // therefore vanish, but an inner null keeps its dot. For example, server "s", null
            // database, owner "o" and name "n" gives "[s]..[o].[n]".
            StringBuilder buff = new StringBuilder();

            if (Server != null) {
                buff.Append(EncloseInBraces(Server));
            }
            MaybeAddDelimiter(buff);

            if (Database != null) {
                buff.Append(EncloseInBraces(Database));
            }
            MaybeAddDelimiter(buff);

            if (Owner != null) {
                buff.Append(EncloseInBraces(Owner));
            }
            MaybeAddDelimiter(buff);

            buff.Append(EncloseInBraces(Name));

            return buff.ToString();
        }

        /// <summary>
        /// Equality compares the formatted strings, so the part count and a missing versus present
        /// qualifier both matter. "[o].[n]" does not equal "[db].[o].[n]". Whether case is ignored
        /// depends on this instance's flag.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as DatabaseObjectName;
            if (other == null) {
                return false;
            }

            if (!IsCaseSensitiveReference) {
                return ToString().ToLower().Equals(other.ToString().ToLower());
            } else
                return ToString().Equals(other.ToString());
        }

        /// <summary>
        /// Always lower-cases, so names that are equal under either case mode hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return ToString().ToLower().GetHashCode();
        }

        const string ELEMENT_DATABASEOBJECTNAME = "DatabaseObjectName";
        const string ELEMENT_NUMBEROFPARTS = "NumberOfParts";
        const string ELEMENT_HASSERVER = "HasServer";
        const string ELEMENT_SERVER = "Server";
        const string ELEMENT_HASDATABASE = "HasDatabase";
        const string ELEMENT_DATABASE = "Database";
        const string ELEMENT_HASOWNER = "HasOwner";
        const string ELEMENT_OWNER = "Owner";
        const string ELEMENT_HASNAME = "HasName";
        const string ELEMENT_NAME = "Name";
        const string ELEMENT_ISCASESENSITIVEREFERENCE = "IsCaseSensitiveReference";



        /// <summary>
        /// Trims whitespace, then removes at most one leading '[' and one trailing ']'. For
        /// example, " [a] " gives "a", and "[]" gives an empty string, which callers treat as a
        /// missing component.
        /// </summary>
        private static string StripBraces(string identifier)
        {
            StringBuilder buff = new StringBuilder(identifier.Trim());

            if (buff.Length > 0) {
                if (buff[0] == '[') {
                    buff.Remove(0, 1);
                }
                int i = buff.Length - 1;
                // i is checked because removing a lone '[' can leave the builder empty.
                if (i >= 0 && buff[i] == ']') {
                    buff.Remove(i, 1);
                }
            }

            return buff.ToString();
        }


        private static string EncloseInBraces(string identifier)
        {
            return "[" + identifier + "]";
        }


        private static void MaybeAddDelimiter(StringBuilder buff)
        {
            if (buff.Length > 0) {
                buff.Append('.');
            }
        }


        /// <summary>
        /// Splits on '.' but keeps a bracketed component whole when it contains dots. For example
        /// "[a.b].c" splits into "[a", "b]" and "c", and is rejoined as "[a.b]" and "c". Empty
        /// segments are kept as empty strings, so "db..t" gives three components with an empty
        /// middle one.
        /// </summary>
        private string[] SplitIntoComponents(string name)
        {
            string[] split_name = name.Split(new char[] {'.'} );

            ArrayList notSplit = new ArrayList();

            StringBuilder buff = new StringBuilder(name.Length);

            foreach (string s in split_name)
            {
                // A bracketed component is still open. Keep appending segments until one ends in
                // ']'.
                if (buff.Length > 0) {
                    buff.Append(s);
                    if (s.Length > 0 && s[s.Length - 1] == ']') {
                        notSplit.Add(buff.ToString());
                        buff.Length = 0;
                    } else {
                        if (s.Length == 0) {
                            buff.Append("..");
                        } else {
                            buff.Append('.');
                        }
                    }
                } else {
                    if (s.Length == 0) {
                        notSplit.Add(s);
                    } else if (s[0] == '[') {
                        if (s[s.Length - 1] == ']') {
                            notSplit.Add(s);
                        } else {
                            buff.Append(s);
                            buff.Append('.');
                        }
                    } else {
                        notSplit.Add(s);
                    }
                }
            }

            // A bracket that is never closed keeps the rest of the text, including its trailing
            // '.', as the last component.
            if (buff.Length > 0)
                notSplit.Add(buff.ToString());
            return notSplit.ToArray(typeof(string)) as string[];
        }
    }
}
