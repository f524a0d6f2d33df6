/*
 * Creates and caches dependency objects and indexes each one three ways: by a pair of integer
 * sysobject IDs, by the pair of source and target wrapper objects, and by its DependencyViewerID.
 * The two CreateDependency overloads return a cached instance when their lookup finds one and
 * otherwise build a DefaultDependency and record it. RegisterDependency files an already-built
 * dependency under whichever keys its known parts allow, and RemoveDependency takes it out again.
 * When a dependency subscribed here raises SourceResolved or TargetResolved, the handlers add the
 * wrapper-pair entry once both ends are resolved. All of these methods share the same three
 * Hashtables.
 */
using System;
using System.Collections;

namespace ZalriLio.DependencyViewer.Engine
{
    internal class DependencyFactory : IDependencyRetriever
    {
        /// <summary>
        /// Keyed by IDKey(source sysobject ID, target sysobject ID). The order of the two IDs is
        /// part of the key.
        /// </summary>
        private readonly IDictionary m_ByIdsOnly;
        /// <summary>
        /// Keyed by WrapperKey, so an entry is found only with the very same two wrapper instances.
        /// </summary>
        private readonly IDictionary m_BySourceObjAndTargetObj;
        /// <summary>
        /// Every dependency that is created or registered here gets an entry in this map, keyed by
        /// its DependencyViewerID.
        /// </summary>
        private readonly IDictionary m_DVIDsToDependencies;
        private readonly DefaultDatabase m_Owner;
        /// <summary>
        /// These delegates are built once in the constructor and reused for every += and -= on the
        /// dependencies' events.
        /// </summary>
        private readonly EventHandler m_SourceResolvedHandler;
        private readonly EventHandler m_TargetResolvedHandler;

        internal DependencyFactory(DefaultDatabase owner)
        {
            m_Owner = owner;
            m_ByIdsOnly = new Hashtable();
            m_BySourceObjAndTargetObj = new Hashtable();
            m_DVIDsToDependencies = new Hashtable();
            m_SourceResolvedHandler = HandleSourceResolved;
            m_TargetResolvedHandler = HandleTargetResolved;
        }

        /// <summary>
        /// Returns null for an unknown ID, because the Hashtable indexer yields null for a missing
        /// key.
        /// </summary>
        public IDependency GetDependencyByDependencyViewerID(long id)
        {
            return m_DVIDsToDependencies[id] as IDependency;
        }

        /// <summary>
        /// Looks only in the ID map and never in the wrapper map. Calling it twice with (5, 9)
        /// returns the same instance, while (9, 5) creates a separate one. A new dependency knows
        /// only its IDs, so it is subscribed to both resolution events and enters the wrapper map
        /// later through HandlePotentiallyFullyResolved.
        /// </summary>
        public IDependency CreateDependency(int sourceId, int targetId)
        {
            IDKey key = CreateHashKey(sourceId, targetId);
            var dep = m_ByIdsOnly[key] as IDependency;
            if (dep == null)
            {
                dep = new DefaultDependency(m_Owner, sourceId, targetId);
                m_ByIdsOnly[key] = dep;
                m_DVIDsToDependencies[dep.DependencyViewerID] = dep;
                dep.SourceResolved += m_SourceResolvedHandler;
                dep.TargetResolved += m_TargetResolvedHandler;
            }
            return dep;
        }

        public IDependency CreateDependency(IDatabaseObjectWrapper source, IDatabaseObjectWrapper target)
        {
            // WrapperKey throws ArgumentNullException for a null source or target, so null input
            // fails before any lookup.
            var key = new WrapperKey(source, target);

            var dep = m_BySourceObjAndTargetObj[key] as IDependency;
            if (dep == null)
            {
                IDKey idKey = null;
                // The ID map is consulted only when both wrappers carry sysobject IDs, both belong
                // to the owning database and the source ID is non-zero. Otherwise idKey stays null
                // and a new dependency is not indexed by IDs.
                if (source.HasSysObjectID
                    && target.HasSysObjectID
                    && source.Database == m_Owner
                    && target.Database == m_Owner
                    && source.SysObjectID != 0)
                {
                    idKey = CreateHashKey(source.SysObjectID, target.SysObjectID);
                    dep = m_ByIdsOnly[idKey] as IDependency;
                }

                // On a miss in both maps a dependency is built from the wrappers. Unlike the ID
                // overload, it is not subscribed to the resolution events here.
                if (dep == null)
                {
                    // Need to create ...
                    dep = new DefaultDependency(m_Owner, source, target);
                    m_BySourceObjAndTargetObj[key] = dep;
                    if (idKey != null)
                    {
                        m_ByIdsOnly[idKey] = dep;
                    }
                    m_DVIDsToDependencies[dep.DependencyViewerID] = dep;
                }
                else
                {
                    //Need to retro-fill wrapper objects used in the Source/Target property methods...
                    if (!dep.IsSourceResolved)
                    {
                        ((DefaultDependency) dep).SetSource(source);
                    }
                    // A dependency found through the ID map is not stored under the wrapper key in
                    // this branch. Only its unresolved ends are filled from the wrappers passed
                    // in.
                    if (!dep.IsTargetResolved)
                    {
                        ((DefaultDependency) dep).SetTarget(target);
                    }
                }
            }
            return dep;
        }

        /// <summary>
        /// Reads Source and Target, and WrapperKey throws if either is null. Hashtable.Remove
        /// ignores absent keys, so removing the same dependency twice does nothing further.
        /// </summary>
        internal void RemoveDependency(IDependency dependency)
        {
            IDatabaseObjectWrapper source = dependency.Source;
            IDatabaseObjectWrapper target = dependency.Target;
            if (source.HasSysObjectID
                && target.HasSysObjectID
                && source.Database == m_Owner
                && target.Database == m_Owner)
            {
                IDKey key = CreateHashKey(source.SysObjectID, target.SysObjectID);
                m_ByIdsOnly.Remove(key);
            }
            m_BySourceObjAndTargetObj.Remove(new WrapperKey(source, target));
            m_DVIDsToDependencies.Remove(dependency.DependencyViewerID);
        }

        /// <summary>
        /// Uses indexer assignment, so it replaces any entry already stored under the same key.
        /// </summary>
        internal void RegisterDependency(IDependency dependency)
        {
            // if this method has been called, we can ignore checks to make sure we don't collide with another dependency, because the 
            // collection delegate method will have performed this for us.

            // If dependency has source sysobject ID, and target sysobject ID, register in the byids collection
            if (dependency.HasSourceSysObjectID)
            {
                int sourceSysObjectID = dependency.SourceSysObjectID;
                if (dependency.HasTargetSysObjectID)
                {
                    // An ID entry is made whenever both IDs exist, with no owning-database or
                    // non-zero check as in CreateDependency.
                    m_ByIdsOnly[CreateHashKey(sourceSysObjectID, dependency.TargetSysObjectID)] = dependency;
                }
            }

            // If dependency has source and target objects, register in the bynodes collection
            IDatabaseObjectWrapper source = dependency.Source;
            // Without both wrappers no wrapper entry is made here. The resolved handlers can add
            // it later, if this method subscribed them.
            if (source != null)
            {
                IDatabaseObjectWrapper target = dependency.Target;
                if (target != null)
                {
                    m_BySourceObjAndTargetObj[new WrapperKey(source, target)] = dependency;
                }
            }

            // If not resolved, subscribe for events.
            if (!dependency.IsSourceResolved)
            {
                dependency.SourceResolved += m_SourceResolvedHandler;
            }
            if (!dependency.IsTargetResolved)
            {
                dependency.TargetResolved += m_TargetResolvedHandler;
            }

            // Always store in the dependency viewer id map.
            m_DVIDsToDependencies[dependency.DependencyViewerID] = dependency;
        }

        private IDKey CreateHashKey(int fromId, int toId)
        {
            return new IDKey(fromId, toId);
        }

        /// <summary>
        /// Does nothing until both ends are resolved. The Contains check keeps any instance already
        /// stored for the same wrappers instead of replacing it.
        /// </summary>
        private void HandlePotentiallyFullyResolved(IDependency dep)
        {
            if (!dep.IsFullyResolved)
            {
                return;
            }
            var key = new WrapperKey(dep.Source, dep.Target);
            if (!m_BySourceObjAndTargetObj.Contains(key))
            {
                m_BySourceObjAndTargetObj[key] = dep;
            }
        }

        private void HandleSourceResolved(object source, EventArgs args)
        {
            var dep = source as IDependency;
            if (dep == null)
            {
                return;
            }
            // The handler detaches itself before anything else, so a later raise of this event on
            // the same dependency does not re-run it.
            dep.SourceResolved -= m_SourceResolvedHandler;
            HandlePotentiallyFullyResolved(dep);
        }

        private void HandleTargetResolved(object source, EventArgs args)
        {
            var dep = source as IDependency;
            if (dep == null)
            {
                return;
            }
            dep.TargetResolved -= m_TargetResolvedHandler;
            HandlePotentiallyFullyResolved(dep);
        }

        /// <summary>
        /// A value key whose Equals compares both IDs in order.
        /// </summary>
        private class IDKey
        {
            internal IDKey(int fromID, int toID)
            {
                FromID = fromID;
                ToID = toID;
            }

            internal int FromID { get; }
            internal int ToID { get; }

            #region Overrides

            public override bool Equals(object obj)
            {
                var other = obj as IDKey;
                if (other == null)
                {
                    return false;
                }
                return (FromID == other.FromID && ToID == other.ToID);
            }

            public override int GetHashCode()
            {
                // XOR is symmetric, so (3, 5) and (5, 3) both hash to 6, and any (n, n) hashes to
                // 0. Equals still keeps these keys apart.
                return FromID ^ ToID;
            }

            #endregion
        }

        /// <summary>
        /// Source and Target are interface-typed, so == compares them by reference. Two keys are
        /// equal only for the same two wrapper instances in the same order.
        /// </summary>
        private class WrapperKey
        {
            internal WrapperKey(IDatabaseObjectWrapper source, IDatabaseObjectWrapper target)
            {
                if (source == null)
                {
                    throw new ArgumentNullException("source");
                }
                if (target == null)
                {
                    throw new ArgumentNullException("target");
                }

                Source = source;
                Target = target;
            }

            internal IDatabaseObjectWrapper Source { get; }
            internal IDatabaseObjectWrapper Target { get; }

            #region Overrides

            public override bool Equals(object obj)
            {
                var other = obj as WrapperKey;
                return other != null
                    && Source == other.Source
                    && Target == other.Target;
            }

            public override int GetHashCode()
            {
                // The hash uses the wrappers' own GetHashCode while Equals uses reference
                // identity. A swapped pair hashes the same but does not compare equal.
                return Source.GetHashCode() ^ Target.GetHashCode();
            }

            #endregion
        }
    }
}
