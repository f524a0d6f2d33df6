/*
 * Keeps database objects that dependencies point to but that could not be resolved, indexed four
 * ways: a list of names in insertion order, name to object, object to name, and ID to object.
 * Every add and remove updates all four together. The store is built either empty with a known
 * case sensitivity or from XML in the layout ToXml writes. Resolve moves each incoming dependency
 * of an unresolved object onto its resolved replacement and drops the unresolved object, and
 * RemoveUnreferenced drops the objects no longer referenced.
 */
using System;
using System.Collections;
using System.Resources;
using System.Xml;

using ZalriLio.Util;

namespace ZalriLio.DependencyViewer.Engine
{
	internal abstract class AbstractUnresolvedObjectStore : IUnresolvedObjectStore, IDatabaseObjectWrapperRetriever, IXmlSpitter
	{
		private static readonly ResourceManager s_Resources = new ResourceManager ( typeof ( AbstractUnresolvedObjectStore ) );
		
		private const string ERR_MUSTKNOWCASESENSITIVITY = "ERR_MUSTKNOWCASESENSITIVITY";
		
		private const string ELEMENT_UNRESOLVEDOBJECTSTORE = "UnresolvedObjectStore";
		private const string ELEMENT_ISCASESENSITIVE = "IsCaseSensitive";
		private const string ELEMENT_COUNT = "Count";
		
		protected IList m_Names;
		
		protected IDictionary m_NamesToObjects;
		protected IDictionary m_ObjectsToNames;
		
		protected IDictionary m_DependencyViewerIDsToObjects;
		
		protected bool m_IsCaseSensitive;
		
		protected readonly object m_Lock = new object ( );
		
		protected AbstractUnresolvedObjectStore ( IDependencyLoader owner, TriState isCaseSensitive )
		{
			Init ( owner, isCaseSensitive );
		}
		
		protected AbstractUnresolvedObjectStore ( IDependencyLoader owner, XmlReader reader )
		{
			// Reads the layout ToXml writes: the start element, IsCaseSensitive, Count, the
			// objects, then the end element.
			reader.ReadStartElement ( ELEMENT_UNRESOLVEDOBJECTSTORE );
			
			Init ( owner, ( bool.Parse ( reader.ReadElementString ( ELEMENT_ISCASESENSITIVE ) ) ? TriState.True : TriState.False ) );
			int count = int.Parse ( reader.ReadElementString ( ELEMENT_COUNT ) );
			// ToXml counts every object but writes only those with incoming dependencies, so fewer
			// than Count may follow; the check for the closing element ends the loop in that case.
			for ( int i = 0; i < count; i++ )
			{
				if ( reader.NodeType == XmlNodeType.EndElement && reader.LocalName == ELEMENT_UNRESOLVEDOBJECTSTORE )
				{
					break;
				}
				
				UnresolvedDatabaseObject unresolved = new UnresolvedDatabaseObject ( owner as IDatabase, reader );
				DatabaseObjectName name = unresolved.QualifiedName;
				
				// All four indexes get the same entry; a duplicate name, object or ID makes
				// Hashtable.Add throw ArgumentException.
				m_Names.Add ( name );
				m_NamesToObjects.Add ( name, unresolved );
				m_ObjectsToNames.Add ( unresolved, name );
				
				m_DependencyViewerIDsToObjects.Add ( unresolved.DependencyViewerID, unresolved );
			}
			
			reader.ReadEndElement ( );
		}
		
		private void Init ( IDependencyLoader owner, TriState isCaseSensitive )
		{
			Owner = owner;
			
			m_Names = new ArrayList ( );
			
			// TriState.False builds the name table with a case-insensitive invariant-culture
			// comparer; True uses a default Hashtable and sets m_IsCaseSensitive; Unknown throws
			// because no comparer can be chosen.
			switch ( isCaseSensitive )
			{
				case TriState.False:
					m_NamesToObjects = new Hashtable ( StringComparer.InvariantCultureIgnoreCase );
					break;
				case TriState.True:
					m_IsCaseSensitive = true;
					m_NamesToObjects = new Hashtable ( );
					break;
				case TriState.Unknown:
					throw new ArgumentException ( s_Resources.GetString ( ERR_MUSTKNOWCASESENSITIVITY ), "owner" );
			}
			
			m_ObjectsToNames = new Hashtable ( );
			
			m_DependencyViewerIDsToObjects = new Hashtable ( );
		}
		
		#region IUnresolvedObjectStore Members

		public abstract IDatabaseObjectWrapper GetUnresolvedObject ( DatabaseObjectName qualifiedName );
		
		public virtual bool ContainsUnresolvedObject ( DatabaseObjectName qualifiedName )
		{
			lock ( m_Lock )
			{
				// Uses FindMatch's linear scan, so the answer depends on PotentiallyMatches rather
				// than on an exact key lookup.
				return ( FindMatch ( qualifiedName ) != null );
			}
		}
		
		public void Clear ( )
		{
			m_Names.Clear ( );
			
			m_NamesToObjects.Clear ( );
			m_ObjectsToNames.Clear ( );
			
			m_DependencyViewerIDsToObjects.Clear ( );
		}
		
		public void RemoveUnreferenced ( IDictionary referenced )
		{
			// The keys are copied first because Remove changes m_ObjectsToNames, and changing a
			// Hashtable while enumerating it throws InvalidOperationException.
			foreach ( UnresolvedDatabaseObject unresolved in new ArrayList ( m_ObjectsToNames.Keys ) )
			{
				if ( !referenced.Contains ( unresolved ) )
				{
					Remove ( unresolved );
				}
			}
		}

		#endregion IUnresolvedObjectStore Members

		#region IDatabaseObjectWrapperRetriever Members

		public IDatabaseObjectWrapper GetObjectByDependencyViewerID ( long id )
		{
			// An unknown ID gives null, because the Hashtable indexer returns null for an absent
			// key.
			return ( m_DependencyViewerIDsToObjects [ id ] as IDatabaseObjectWrapper );
		}

		#endregion IDatabaseObjectWrapperRetriever Members

		#region IXmlSpitter Members

		public void ToXml ( XmlWriter writer )
		{
			writer.WriteStartElement ( ELEMENT_UNRESOLVEDOBJECTSTORE );
			
			// bool.ToString writes True or False, which bool.Parse in the reading constructor
			// accepts.
			writer.WriteElementString ( ELEMENT_ISCASESENSITIVE, m_IsCaseSensitive.ToString ( ) );
			
			ArrayList values = new ArrayList ( m_NamesToObjects.Values );
			// Sorting by the objects' own comparison makes the output order the same for the same
			// contents; with two or more objects, it needs them to be comparable.
			values.Sort ( );
			writer.WriteElementString ( ELEMENT_COUNT, values.Count.ToString ( ) );
			
			foreach ( UnresolvedDatabaseObject unresolved in values )
			{
				if ( unresolved.IncomingDependencies.Count > 0 )
				{
					unresolved.ToXml ( writer );
				}
			}
			
			writer.WriteEndElement ( );
		}

		public string ToXml ( )
		{
			return XmlSpitterHelper.ToXml ( this );
		}

		#endregion IXmlSpitter Members
		
		internal IDependencyLoader Owner { get; private set; }
		
		/// <summary>
		/// Takes the name and ID from the object itself so that all four indexes lose the same
		/// entry.
		/// </summary>
		protected void Remove ( UnresolvedDatabaseObject unresolved )
		{
			DatabaseObjectName name = unresolved.QualifiedName;
			
			m_Names.Remove ( name );
			
			m_NamesToObjects.Remove ( name );
			m_ObjectsToNames.Remove ( unresolved );
			
			m_DependencyViewerIDsToObjects.Remove ( unresolved.DependencyViewerID );
		}
		
		/// <summary>
		/// Points every dependency on the unresolved object at the resolved one instead, through the
		/// source's database so it is indexed there, and drops the unresolved object from this store.
		/// </summary>
		public virtual void Resolve ( IDatabaseObjectWrapper unresolved, IDatabaseObjectWrapper resolved )
		{
			lock ( m_Lock )
			{
				// The incoming dependencies are copied before ClearDependencies so the loop still
				// has them. The casts need the unresolved object to be both an
				// AbstractDatabaseObject and an UnresolvedDatabaseObject, and each source's
				// database to be a DefaultDatabase.
				ArrayList incoming = new ArrayList ( unresolved.IncomingDependencies );
				( ( AbstractDatabaseObject ) unresolved ).ClearDependencies ( );
				foreach ( IDependency dependency in incoming )
				{
					// Each dependency is removed and then recreated from the same source to
					// resolved, through the factory of that source's database.
					DependencyFactory factory = ( ( DefaultDatabase ) dependency.Source.Database ).DependencyFactory;
					factory.RemoveDependency ( dependency );
					factory.CreateDependency ( dependency.Source, resolved );
				}
				Remove ( ( UnresolvedDatabaseObject ) unresolved );
			}
		}
		
		protected DatabaseObjectName FindMatch ( DatabaseObjectName qualifiedName )
		{
			// Returns the first stored name in insertion order that PotentiallyMatches the query,
			// or null when none does; for example, if names A and then B both match, A is
			// returned.
			foreach ( DatabaseObjectName name in m_Names )
			{
				if ( name.PotentiallyMatches ( qualifiedName ) )
				{
					return name;
				}
			}
			
			return null;
		}
	}
}
