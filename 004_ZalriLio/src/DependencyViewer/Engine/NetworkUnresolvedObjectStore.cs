using System.Xml;
using ZalriLio.Util;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// Holds the objects named by four-part names on servers that are not in the model; a name is
    /// kept with all its parts, so the server and database can be added later.
    /// </summary>
    internal class NetworkUnresolvedObjectStore : AbstractUnresolvedObjectStore
    {
        /// <summary>
        /// The case rules of servers not in the model are unknown, so names are matched ignoring
        /// case.
        /// </summary>
        internal NetworkUnresolvedObjectStore(INetwork owner)
            : base(owner, TriState.False)
        {
        }

        internal NetworkUnresolvedObjectStore(INetwork owner, XmlReader reader)
            : base(owner, reader)
        {
        }

        public override IDatabaseObjectWrapper GetUnresolvedObject(DatabaseObjectName qualifiedName)
        {
            lock (m_Lock)
            {
                DatabaseObjectName match = FindMatch(qualifiedName);
                if (match != null)
                {
                    return m_NamesToObjects[match] as IDatabaseObjectWrapper;
                }

                IDatabaseObjectWrapper result = new UnresolvedDatabaseObject(null, qualifiedName);

                m_Names.Add(qualifiedName);
                m_NamesToObjects.Add(qualifiedName, result);
                m_ObjectsToNames.Add(result, qualifiedName);
                m_DependencyViewerIDsToObjects.Add(result.DependencyViewerID, result);

                return result;
            }
        }
    }
}
