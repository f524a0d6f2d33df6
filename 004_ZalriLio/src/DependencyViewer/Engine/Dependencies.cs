/*
 * Holds the dependencies attached to one wrapper in one direction, backed by an ArrayList.
 * AddDependency skips an entry already present by reference, and checks that each added dependency
 * points at the owner from the correct end. The lookup methods scan the list in order and return
 * the first hit. A collection built with the parameterless constructor has no owner and the
 * Unresolved type, which AddDependency does not check.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Resources;

namespace ZalriLio.DependencyViewer.Engine
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class Dependencies : ICollection
    {
        #region "Start of class stuff"
        static readonly ResourceManager s_Resources = new ResourceManager(typeof(Dependencies));
        #endregion
        #region "Class Variables"
        readonly IList m_Dependencies;
        #endregion
        #region "Class constructors"
        internal Dependencies(): this(null, DependencyType.Unresolved)
        {
        }
        /// <summary>
        /// Owner and type are fixed here; for Incoming and Outgoing collections they decide which
        /// end of each added dependency must equal Owner.
        /// </summary>
        internal Dependencies(IDatabaseObjectWrapper owner, DependencyType type)
        {
            Owner = owner;
            DependencyType = type;
            m_Dependencies = new ArrayList();
        }
        #endregion
        #region "Class Properties"
        public IDatabaseObjectWrapper Owner {
            get; }

        public DependencyType DependencyType { get; }

        public bool IsIncomingCollection {
			get
			{
				return DependencyType == DependencyType.Incoming;
			}
        }
        public bool IsOutgoingCollection {
			get
			{
				return DependencyType == DependencyType.Outgoing;
			}
        }
        public bool IsUnresolvedCollection {
			get
			{
				return DependencyType == DependencyType.Unresolved;
			}
        }
        #endregion
        #region "Class Index Property"
        public IDependency this[int index] {
			get 
			{
				return m_Dependencies[index] as IDependency; 
			}
        }
        #endregion

        #region "ICollection Methods"

        public void CopyTo(Array array, int index)
        {
            m_Dependencies.CopyTo(array, index);
        }
        #endregion
        #region "ICollection Properties"

        public int Count => m_Dependencies.Count;

        public object SyncRoot => m_Dependencies.SyncRoot;

        public bool IsSynchronized => m_Dependencies.IsSynchronized;

        #endregion
        #region "IEnumerable Methods"
        public IEnumerator GetEnumerator()
        {
			return m_Dependencies.GetEnumerator();
        }
        #endregion
        #region "Class Methods"
        public bool Contains(IDependency dependency)
        {
			foreach(IDependency element in m_Dependencies)
            {
				if(element==dependency)
					return true;
			}
			return false;
        }
        /// <summary>
        /// Matches by Equals rather than by reference or IsEquivalent, so the result depends on how
        /// the element's type defines Equals.
        /// </summary>
        public IDependency GetFirstEquivalent(IDependency dependency)
        {
			foreach(IDependency element in m_Dependencies)
            {
                if(element.Equals(dependency))
					return element;
			}
			return null;
        }
        /// <summary>
        /// Lets a caller reuse an existing equal entry, falling back to the argument itself when
        /// none exists.
        /// </summary>
        public IDependency GetFirstEquivalentOrSame(IDependency dependency)
        {
			IDependency equivalent = GetFirstEquivalent(dependency);
			if(equivalent!=null)
				return equivalent;
			else
				return dependency;
        }
        public bool ContainsEquivalent(IDependency dependency)
        {
			return GetFirstEquivalent(dependency) != null;
        }
        public IDependency GetDependencyOnTarget(IDatabaseObjectWrapper target)
        {
			foreach(IDependency element in this)
            {
				if(element.Target==target)
					return element;
			}
			return null;
        }
        public bool HasDependencyOnTarget(IDatabaseObjectWrapper target)
        {
			return GetDependencyOnTarget(target) != null;
        }
        public IDependency GetDependencyFromSource(IDatabaseObjectWrapper source)
        {
			foreach(IDependency element in this)
            {
				if(element.Source==source)
					return element;
			}
			return null;
        }
        public bool HasDependencyFromSource(IDatabaseObjectWrapper source)
        {
			return GetDependencyFromSource(source) != null;
        }
        /// <summary>
        /// A null argument throws ArgumentNullException, and an entry already present by reference
        /// is silently ignored. An Incoming collection rejects a dependency whose Target is not
        /// Owner, and an Outgoing collection rejects one whose Source is not Owner, both with
        /// ArgumentOutOfRangeException. That end must therefore be set on the dependency before it
        /// is added.
        /// </summary>
        internal void AddDependency(IDependency dependency)
        {
            if (dependency == null)
            {
				throw new ArgumentNullException("dependency", s_Resources.GetString("ERR_NULLDEPENDENCY"));
            }
			foreach(IDependency element in m_Dependencies)
            {
				if(element==dependency)
					return;
			}
            switch (DependencyType)
            {
                case DependencyType.Incoming:
                    if (dependency.Target != Owner)
                    {
                        throw new ArgumentOutOfRangeException("dependency", s_Resources.GetString("ERR_INCOMINGTARGET"));
                    }

                    break;
                case DependencyType.Outgoing:
                    if (dependency.Source != Owner)
                    {
                        throw new ArgumentOutOfRangeException("dependency", s_Resources.GetString("ERR_OUTGOINGSOURCE"));
                    }

                    break;
            }
			m_Dependencies.Add(dependency);
        }
        internal void RemoveAt(int index)
        {
			m_Dependencies.RemoveAt(index);
        }
        internal void Remove(IDependency dependency)
        {
			m_Dependencies.Remove(dependency);
        }
        internal void Clear()
        {
			m_Dependencies.Clear();
        }
        /// <summary>
        /// The cast holds because the constructor always creates an ArrayList. Sorting goes through
        /// each element's IComparable; for DefaultDependency that compares the joined source and
        /// target names.
        /// </summary>
        internal void Sort()
        {
        	((ArrayList) m_Dependencies).Sort();
        }
        #endregion
    }
}
