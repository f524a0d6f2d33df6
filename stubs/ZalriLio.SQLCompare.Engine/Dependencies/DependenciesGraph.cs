// Stand-in for the comparison engine's DependenciesGraph (ZalriLio.SQLCompare.Engine.Model.Dependencies):
// which object ids each object refers to, as the catalog's expression dependencies record them.

using System.Collections;
using System.Collections.Generic;

namespace ZalriLio.SQLCompare.Engine.Model.Dependencies
{
    public class DependenciesGraph
    {
        private readonly Dictionary<int, ArrayList> m_Parents = new Dictionary<int, ArrayList>();

        public void AddDependency(int objectId, int referencedId)
        {
            ArrayList parents;
            if (!m_Parents.TryGetValue(objectId, out parents))
                m_Parents[objectId] = parents = new ArrayList();
            if (!parents.Contains(referencedId))
                parents.Add(referencedId);
        }

        /// <summary>The ids <paramref name="objectId"/> refers to directly, or null for none.</summary>
        public IList GetShallowParents(int objectId)
        {
            ArrayList parents;
            return m_Parents.TryGetValue(objectId, out parents) ? parents : null;
        }

        internal IEnumerable<KeyValuePair<int, ArrayList>> Edges { get { return m_Parents; } }
    }
}
