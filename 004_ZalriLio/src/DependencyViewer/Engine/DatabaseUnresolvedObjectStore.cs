/*
 * Hands out placeholder objects for names that do not resolve to anything in the database. It
 * creates one per distinct name and returns the same instance on later requests. New names take
 * the server and database name from the owning database, the owner and name from the request, and
 * the database's case sensitivity.
 */
using System.Xml;
using ZalriLio.Util;
using ZalriLio.SQLCompare.Engine;

namespace ZalriLio.DependencyViewer.Engine
{
	internal class DatabaseUnresolvedObjectStore : AbstractUnresolvedObjectStore
	{
		internal DatabaseUnresolvedObjectStore(IDatabase owner) : base(owner, owner.IsCaseSensitive)
		{
		}

		internal DatabaseUnresolvedObjectStore(IDatabase owner, XmlReader reader)
			: base(owner, reader)
		{
		}

		internal IDatabase Database => Owner as IDatabase;

        [DoNotCaptureVariables]
		public override IDatabaseObjectWrapper GetUnresolvedObject(DatabaseObjectName qualifiedName)
		{
			lock (m_Lock)
			{
				// FindMatch from the base class looks for an already-registered name that matches
				// the request.
				DatabaseObjectName realName = FindMatch(qualifiedName);

				if (realName == null)
				{
					var database = Database;
					var connectionProperties = database.ConnectionProperties;
					realName = new DatabaseObjectName(connectionProperties.Server, database.Name,
						qualifiedName.Owner, qualifiedName.Name, database.IsCaseSensitive == TriState.True);

					var result = new UnresolvedDatabaseObject(Database, realName);

					// Register the stuff for later
					m_Names.Add(realName);
					m_NamesToObjects.Add(realName, result);
					m_ObjectsToNames.Add(result, realName);
					m_DependencyViewerIDsToObjects.Add(result.DependencyViewerID, result);

					return result;
				}
				else
				{
					return m_NamesToObjects[realName] as IDatabaseObjectWrapper;
				}
			}
		}
	}
}
