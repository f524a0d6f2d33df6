// Stand-in for the comparison engine's DependenciesGraph (ZalriLio.SQLCompare.Engine.Model.Dependencies):
// per object id, the ids of the objects that refer to it (its parents), from the catalog's expression dependencies.

using System.Collections;
using System.Collections.Generic;

namespace ZalriLio.SQLCompare.Engine.Model.Dependencies
{
    public class DependenciesGraph
    {
        private readonly Dictionary<int, ArrayList> m_Parents = new Dictionary<int, ArrayList>();

        public void AddDependency(int objectId, int parentId)
        {
            ArrayList parents;
            if (!m_Parents.TryGetValue(objectId, out parents))
                m_Parents[objectId] = parents = new ArrayList();
            if (!parents.Contains(parentId))
                parents.Add(parentId);
        }

        /// <summary>The ids of the objects that refer to <paramref name="objectId"/> directly, or null for none.</summary>
        public IList GetShallowParents(int objectId)
        {
            ArrayList parents;
            return m_Parents.TryGetValue(objectId, out parents) ? parents : null;
        }

        internal IEnumerable<KeyValuePair<int, ArrayList>> Edges { get { return m_Parents; } }
    }
}
