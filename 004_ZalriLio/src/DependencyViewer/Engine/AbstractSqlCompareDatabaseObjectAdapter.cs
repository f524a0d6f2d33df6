/*
 * Base adapter that wraps one object and presents it through ISqlCompareDatabaseObjectAdapter. It
 * answers the sysobjects and system-object questions by testing which interfaces the wrapped
 * object implements. Subclasses supply the name, database, owner, object type and capability
 * flags.
 */
using System;
using System.Resources;

using ZalriLio.SQLCompare.Engine;

namespace ZalriLio.DependencyViewer.Engine
{
	public abstract class AbstractSqlCompareDatabaseObjectAdapter : ISqlCompareDatabaseObjectAdapter
	{
		protected object m_Wrapped;
		
		public AbstractSqlCompareDatabaseObjectAdapter ( object wrapped ) 
		{
			m_Wrapped = wrapped;
		}

		public abstract string Name { get; }

		public abstract string FullyQualifiedName { get; } 

		public virtual bool IsSysObjectsIdentifiable 
		{
			get 
			{
				// A Trigger counts as identifiable here even when it does not implement
				// ISysobjectIdentifiable.
				return ( m_Wrapped is ISysobjectIdentifiable || m_Wrapped is Trigger );
			}
		}

		public virtual int SysObjectsID {
 			get 
			{
				ISysobjectIdentifiable identifiable = m_Wrapped as ISysobjectIdentifiable;
				// Any wrapped object without ISysobjectIdentifiable gives 0.
				return ( identifiable == null ? 0 : identifiable.SysobjectID );
			}
		}

		public abstract Database Database { get; }

		public abstract string Owner { get; }
	
		public virtual bool IsSystemObject
		{
			get
			{
				IIsSystemObject s = m_Wrapped as IIsSystemObject;
				// False whenever the wrapped object does not implement IIsSystemObject.
				return ( s != null && s.IsSystemObject );
			}
		}

		public virtual object Wrapped 
		{ 
			get 
			{
				return m_Wrapped;
			}
		}

		#region Internal methods

		internal void SetWrapped ( object newWrapped )
		{
			// A null replacement is refused, so after this call Wrapped returns a non-null object.
			if ( newWrapped == null )
			{
				throw new ArgumentNullException ( "newWrapped" );
			}

			m_Wrapped = newWrapped;
		}

		#endregion Internal methods

		#region ISqlCompareDatabaseObjectAdapter Members

		public abstract bool IsSqlCompareIDatabaseObject { get; }

		public abstract bool HasSqlCompareDatabase { get; }

		public abstract bool HasFullyQualifiedName { get; }

		public abstract bool HasOwner { get; }

		#endregion ISqlCompareDatabaseObjectAdapter Members

		#region IDependencyViewerDatabaseObject Members

		public abstract DependencyViewerObjectType ObjectType { get; }

		#endregion IDependencyViewerDatabaseObject Members
	}
}
