using System;
using System.ComponentModel;
using System.Resources;

using ZalriLio.SQLCompare.Engine;

namespace ZalriLio.DependencyViewer.Engine
{
	/// <summary>
	/// Provides a mechanism to access properties of SQL Compare objects using the <see cref="IDependencyViewerDatabaseObject"/> interface.
	/// </summary>
	[EditorBrowsable ( EditorBrowsableState.Never )]
	public class CheckConstraintObjectAdapter : AbstractSqlCompareDatabaseObjectAdapter
	{
		/// <summary>
		/// Messages come from the resources of FileGroupObjectAdapter, so ERR_NOTAVAILABLE must
		/// exist in that resource set.
		/// </summary>
		private static readonly ResourceManager s_Resources = new ResourceManager ( typeof ( FileGroupObjectAdapter ) );
		private const string ERR_NOTAVAILABLE = "ERR_NOTAVAILABLE";

		/// <summary>
		/// Null is checked after the base constructor has stored it, which is harmless as the
		/// exception prevents the object from being used.
		/// </summary>
		internal CheckConstraintObjectAdapter ( CheckConstraint constraint ) : base ( constraint ) 
		{
			if ( constraint == null )
			{
				throw new ArgumentNullException ( "constraint" );
			}
		}

		/// <summary>
		/// Null only if SetWrapped has replaced the constraint with another type, in which case
		/// Name throws NullReferenceException.
		/// </summary>
		public CheckConstraint Constraint { get { return ( Wrapped as CheckConstraint ); } }

		#region AbstractSqlCompareDatabaseObjectAdapter Members

		/// <summary>
		/// Gets the name of the constraint.
		/// </summary>
		public override string Name { get { return Constraint.Name; } }

		/// <summary>
		/// Gets the fully qualified name of the constraint.
		/// </summary>
		public override string FullyQualifiedName { get { throw new InvalidOperationException ( s_Resources.GetString ( ERR_NOTAVAILABLE ) ); } }

		/// <summary>
		/// Gets the database containing the constraint.
		/// </summary>
		public override Database Database { get { throw new InvalidOperationException ( s_Resources.GetString ( ERR_NOTAVAILABLE ) ); } }

		/// <summary>
		/// Gets the owner of the object, which is either a database user or a database role.
		/// </summary>
		public override string Owner { get { throw new InvalidOperationException ( s_Resources.GetString ( ERR_NOTAVAILABLE ) ); } }

		#endregion AbstractSqlCompareDatabaseObjectAdapter Members

		#region ISqlCompareDatabaseObjectAdapter Members

		/// <summary>
		/// Gets a value indicating whether the wrapped object implements <see cref="IDatabaseObject"/>.
		/// </summary>
		public override bool IsSqlCompareIDatabaseObject { get { return ( false ); } }

		/// <summary>
		/// Gets a value indicating whether the wrapped object has an associated <see cref="ZalriLio.SQLCompare.Engine.Database"/>.
		/// </summary>
		public override bool HasSqlCompareDatabase { get { return ( false ); } }

		/// <summary>
		/// Gets a value indicating whether <see cref="FullyQualifiedName"/> can return a valid result.
		/// </summary>
		public override bool HasFullyQualifiedName { get { return ( false ); } }

		/// <summary>
		/// Gets a value indicating whether the wrapped object has an associated "owner".
		/// </summary>
		public override bool HasOwner { get { return ( false ); } }

		#endregion ISqlCompareDatabaseObjectAdapter Members

		#region IDependencyViewerDatabaseObject Members

		/// <summary>
		/// Gets a value identifying the type of database object <see cref="Wrapped"/> represents.
		/// </summary>
		public override DependencyViewerObjectType ObjectType { get { return DependencyViewerObjectType.CheckConstraint; } }

		#endregion IDependencyViewerDatabaseObject Members
	}
}
