/*
 * Models one edge of the dependency graph between two database objects and saves it to and loads
 * it from XML. Each end can be known by wrapper, by sys object ID, by name or by a stored viewer
 * ID. The constructors fill whichever identifiers are available. SetSource and SetTarget later
 * attach wrappers, register the edge in the wrapper's outgoing or incoming collection, and fire
 * SourceResolved or TargetResolved. Once a wrapper is set, the name and viewer-ID properties read
 * from it instead of from the stored fields. ToXml and the XmlReader constructor must walk the
 * same element sequence, because each optional value follows a Has... flag that decides whether
 * the next element is read.
 */
using System;
using System.Resources;
using System.Xml;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.Util;

namespace ZalriLio.DependencyViewer.Engine
{
    internal class DefaultDependency : IDependency
    {
        /// <summary>
        /// Shared keys that identify the two events inside each instance's handler set; being
        /// static, every instance uses the same two key objects.
        /// </summary>
        protected static readonly object s_SourceResolved = new object();
        protected static readonly object s_TargetResolved = new object();

        /// <summary>
        /// Element names of the XML form. ToXml writes them and the reader constructor reads them
        /// in one fixed order, so adding or reordering an element means changing both places
        /// together.
        /// </summary>
        private const string ELEMENT_DEPENDENCY = "Dependency";
        private const string ELEMENT_DEPENDENCYVIEWERID = "DependencyViewerID";
        private const string ELEMENT_FLAGS = "Flags";
        private const string ELEMENT_HASSOURCENAME = "HasSourceName";
        private const string ELEMENT_SOURCENAME = "SourceName";
        private const string ELEMENT_HASTARGETNAME = "HasTargetName";
        private const string ELEMENT_TARGETNAME = "TargetName";
        private const string ELEMENT_HASSOURCESYSOBJECTID = "HasSourceSysObjectID";
        private const string ELEMENT_SOURCESYSOBJECTID = "SourceSysObjectID";
        private const string ELEMENT_HASTARGETSYSOBJECTID = "HasTargetSysObjectID";
        private const string ELEMENT_TARGETSYSOBJECTID = "TargetSysObjectID";
        private const string ELEMENT_HASSOURCEDEPENDENCYVIEWERID = "HasSourceDependencyViewerID";
        private const string ELEMENT_SOURCEDEPENDENCYVIEWERID = "SourceDependencyViewerID";
        private const string ELEMENT_HASTARGETDEPENDENCYVIEWERID = "HasTargetDependencyViewerID";
        private const string ELEMENT_TARGETDEPENDENCYVIEWERID = "TargetDependencyViewerID";

        /// <summary>
        /// Handlers for both events, stored under the static key objects in a set created through
        /// EventHandlerSet.Synchronized.
        /// </summary>
        private readonly EventHandlerSet m_EventHandlers = EventHandlerSet.Synchronized(new EventHandlerSet());
        /// <summary>
        /// Set only by the reader constructor. The matching public properties prefer a live wrapper
        /// when one is attached and fall back to these fields otherwise.
        /// </summary>
        private readonly bool m_HasSourceDependencyViewerID;
        private readonly bool m_HasTargetDependencyViewerID;
        private readonly long m_SourceDependencyViewerID;
        private readonly DatabaseObjectName m_SourceName;
        private readonly long m_TargetDependencyViewerID;
        private readonly DatabaseObjectName m_TargetName;

        /// <summary>
        /// Every constructor except the XML one chains here to draw a fresh viewer ID; the reader
        /// constructor skips this and keeps the stored ID instead.
        /// </summary>
        private DefaultDependency(IDatabase database)
        {
            // Preallocate an ID
            this.DependencyViewerID = UniqueIDManager.NextID();
        }

        /// <summary>
        /// Source known only by sys object ID and target only by name. Source and Target stay null
        /// until SetSource or SetTarget is called, and SourceName returns null because m_SourceName
        /// is never set on this path.
        /// </summary>
        internal DefaultDependency(IDatabase database, int sourceId, DatabaseObjectName targetName)
            : this(database)
        {
            // Source
            this.SourceSysObjectID = sourceId;
            this.HasSourceSysObjectID = true;

            // Target
            m_TargetName = targetName;
        }

        /// <summary>
        /// Both ends known only by sys object ID; names and wrappers are left unset.
        /// </summary>
        internal DefaultDependency(IDatabase database, int sourceId, int targetId)
            : this(database)
        {
            this.SourceSysObjectID = sourceId;
            this.TargetSysObjectID = targetId;
            this.HasSourceSysObjectID = true;
            this.HasTargetSysObjectID = true;
        }

        /// <summary>
        /// SetSource and SetTarget run first, so the edge is already in both wrappers' collections
        /// and both events have fired before the sys object IDs are copied.
        /// </summary>
        internal DefaultDependency(IDatabase database, IDatabaseObjectWrapper source, IDatabaseObjectWrapper target)
            : this(database)
        {
            this.SetSource(source);
            this.SetTarget(target);

            // The ID is copied only when the wrapped object implements ISysobjectIdentifiable;
            // otherwise HasSourceSysObjectID stays false.
            if (source != null &&
                source.Object != null &&
                source.Object.Wrapped != null)
            {
                ISysobjectIdentifiable sysObject = source.Object.Wrapped as ISysobjectIdentifiable;
                if (sysObject != null)
                {
                    this.SourceSysObjectID = sysObject.SysobjectID;
                    this.HasSourceSysObjectID = true;
                }
            }

            if (target != null &&
                target.Object != null &&
                target.Object.Wrapped != null)
            {
                ISysobjectIdentifiable sysObject = target.Object.Wrapped as ISysobjectIdentifiable;
                if (sysObject != null)
                {
                    this.TargetSysObjectID = sysObject.SysobjectID;
                    this.HasTargetSysObjectID = true;
                }
            }
        }

        /// <summary>
        /// Reads one Dependency element written by ToXml. Each Has... flag is parsed before its
        /// value, and the value element is read only when the flag is true, so a false flag means
        /// that element is absent from the stream.
        /// </summary>
        internal DefaultDependency(IDatabase database, XmlReader reader)
        {
            reader.ReadStartElement(ELEMENT_DEPENDENCY);

            this.DependencyViewerID = Int64.Parse(reader.ReadElementString(ELEMENT_DEPENDENCYVIEWERID));
            // The stored ID is registered with UniqueIDManager instead of drawing a new one, so
            // the dependency keeps its identity across a save and reload.
            UniqueIDManager.RegisterUsedID(this.DependencyViewerID);

            // Flags are parsed back from the enum text that ToXml writes with Flags.ToString.
            this.Flags = (DependencyFlags) Enum.Parse(typeof (DependencyFlags), reader.ReadElementString(ELEMENT_FLAGS));

            if (Boolean.Parse(reader.ReadElementString(ELEMENT_HASSOURCENAME)))
            {
                reader.ReadStartElement(ELEMENT_SOURCENAME);
                m_SourceName = new DatabaseObjectName(reader);
                reader.ReadEndElement();
            }

            if (Boolean.Parse(reader.ReadElementString(ELEMENT_HASTARGETNAME)))
            {
                reader.ReadStartElement(ELEMENT_TARGETNAME);
                m_TargetName = new DatabaseObjectName(reader);
                reader.ReadEndElement();
            }

            this.HasSourceSysObjectID = Boolean.Parse(reader.ReadElementString(ELEMENT_HASSOURCESYSOBJECTID));
            if (this.HasSourceSysObjectID)
            {
                this.SourceSysObjectID = Int32.Parse(reader.ReadElementString(ELEMENT_SOURCESYSOBJECTID));
            }

            this.HasTargetSysObjectID = Boolean.Parse(reader.ReadElementString(ELEMENT_HASTARGETSYSOBJECTID));
            if (this.HasTargetSysObjectID)
            {
                this.TargetSysObjectID = Int32.Parse(reader.ReadElementString(ELEMENT_TARGETSYSOBJECTID));
            }

            // After a reload no wrappers are attached, so SourceDependencyViewerID and
            // TargetDependencyViewerID return these stored values until SetSource or SetTarget is
            // called.
            m_HasSourceDependencyViewerID =
                Boolean.Parse(reader.ReadElementString(ELEMENT_HASSOURCEDEPENDENCYVIEWERID));
            if (m_HasSourceDependencyViewerID)
            {
                m_SourceDependencyViewerID = Int64.Parse(reader.ReadElementString(ELEMENT_SOURCEDEPENDENCYVIEWERID));
            }

            m_HasTargetDependencyViewerID =
                Boolean.Parse(reader.ReadElementString(ELEMENT_HASTARGETDEPENDENCYVIEWERID));
            if (m_HasTargetDependencyViewerID)
            {
                m_TargetDependencyViewerID = Int64.Parse(reader.ReadElementString(ELEMENT_TARGETDEPENDENCYVIEWERID));
            }

            // Consumes the closing Dependency tag, leaving the reader positioned after this
            // element.
            reader.ReadEndElement();
        }

        #region IDependency Members

        public long DependencyViewerID { get; private set; }

        public event EventHandler SourceResolved
        {
            add { m_EventHandlers.AddHandler(s_SourceResolved, value); }
            remove { m_EventHandlers.RemoveHandler(s_SourceResolved, value); }
        }

        public event EventHandler TargetResolved
        {
            add { m_EventHandlers.AddHandler(s_TargetResolved, value); }
            remove { m_EventHandlers.RemoveHandler(s_TargetResolved, value); }
        }

        public DependencyFlags Flags { get; private set; }

        /// <summary>
        /// A live wrapper's qualified name takes precedence. m_SourceName is only the fallback, set
        /// by the reader constructor.
        /// </summary>
        public DatabaseObjectName SourceName
        {
            get
            {
                if (this.Source != null)
                {
                    return this.Source.QualifiedName;
                }
                else
                {
                    return m_SourceName;
                }
            }
        }

        public DatabaseObjectName TargetName
        {
            get
            {
                if (this.Target != null)
                {
                    return this.Target.QualifiedName;
                }
                else
                {
                    return m_TargetName;
                }
            }
        }

        public bool HasSourceSysObjectID { get; private set; }

        public bool HasTargetSysObjectID { get; private set; }

        public int SourceSysObjectID { get; private set; }

        public int TargetSysObjectID { get; private set; }

        /// <summary>
        /// A wrapper that is an UnresolvedDatabaseObject counts as unresolved, even though Source
        /// is non-null.
        /// </summary>
        public bool IsSourceResolved
        {
            get { return this.Source != null && this.Source as UnresolvedDatabaseObject == null; }
        }

        public bool IsTargetResolved
        {
            get { return this.Target != null && this.Target as UnresolvedDatabaseObject == null; }
        }

        public bool IsCompletelyUnresolved
        {
            get { return !this.IsSourceResolved && !this.IsTargetResolved; }
        }

        /// <summary>
        /// True when exactly one side is resolved. Source resolved with target unresolved gives
        /// true; both resolved, or neither, gives false.
        /// </summary>
        public bool IsPartiallyResolved
        {
            get { return this.IsSourceResolved && !this.IsTargetResolved || !this.IsSourceResolved && this.IsTargetResolved; }
        }

        public bool IsFullyResolved
        {
            get { return this.IsSourceResolved && this.IsTargetResolved; }
        }

        public bool IsInternalDependency => DependencyFlagsHelper.IsInternalDependency(this.Flags);
        public bool IsInterDatabaseDependency => DependencyFlagsHelper.IsInterDatabaseDependency(this.Flags);
        public bool IsInterServerDependency => DependencyFlagsHelper.IsInterServerDependency(this.Flags);

        /// <summary>
        /// True as soon as a wrapper is attached, since the wrapper supplies the ID, or when the
        /// loaded XML held one.
        /// </summary>
        public bool HasSourceDependencyViewerID
        {
            get { return this.Source != null || m_HasSourceDependencyViewerID; }
        }

        public long SourceDependencyViewerID
        {
            get
            {
                if (this.Source != null)
                {
                    return this.Source.DependencyViewerID;
                }
                else
                {
                    return m_SourceDependencyViewerID;
                }
            }
        }

        public bool HasTargetDependencyViewerID
        {
            get { return this.Target != null || m_HasTargetDependencyViewerID; }
        }

        public long TargetDependencyViewerID
        {
            get
            {
                if (this.Target != null)
                {
                    return this.Target.DependencyViewerID;
                }
                else
                {
                    return m_TargetDependencyViewerID;
                }
            }
        }

        public IDatabaseObjectWrapper Source { get; private set; }

        public IDatabaseObjectWrapper Target { get; private set; }

        /// <summary>
        /// Writes the same element sequence the reader constructor expects. Names come only from
        /// the stored fields, so a name obtained from a wrapper is not written. Viewer IDs come
        /// from the properties, so a wrapper's ID is saved and later returns as the stored
        /// fallback. For example, with a source wrapper whose ID is 42, the output holds True and
        /// then 42; after reading it back, Source is null while SourceDependencyViewerID still
        /// returns 42.
        /// </summary>
        public void ToXml(XmlWriter writer)
        {
            writer.WriteStartElement(ELEMENT_DEPENDENCY);
            writer.WriteElementString(ELEMENT_DEPENDENCYVIEWERID, DependencyViewerID.ToString());
            writer.WriteElementString(ELEMENT_FLAGS, Flags.ToString());

            writer.WriteElementString(ELEMENT_HASSOURCENAME, (m_SourceName != null).ToString());
            if (m_SourceName != null)
            {
                writer.WriteStartElement(ELEMENT_SOURCENAME);
                ((IXmlSpitter) m_SourceName).ToXml(writer);
                writer.WriteEndElement();
            }

            writer.WriteElementString(ELEMENT_HASTARGETNAME, (m_TargetName != null).ToString());
            if (m_TargetName != null)
            {
                writer.WriteStartElement(ELEMENT_TARGETNAME);
                ((IXmlSpitter) m_TargetName).ToXml(writer);
                writer.WriteEndElement();
            }

            writer.WriteElementString(ELEMENT_HASSOURCESYSOBJECTID, this.HasSourceSysObjectID.ToString());
            if (this.HasSourceSysObjectID)
            {
                writer.WriteElementString(ELEMENT_SOURCESYSOBJECTID, this.SourceSysObjectID.ToString());
            }

            writer.WriteElementString(ELEMENT_HASTARGETSYSOBJECTID, this.HasTargetSysObjectID.ToString());
            if (this.HasTargetSysObjectID)
            {
                writer.WriteElementString(ELEMENT_TARGETSYSOBJECTID, this.TargetSysObjectID.ToString());
            }

            writer.WriteElementString(ELEMENT_HASSOURCEDEPENDENCYVIEWERID, this.HasSourceDependencyViewerID.ToString());
            if (this.HasSourceDependencyViewerID)
            {
                writer.WriteElementString(ELEMENT_SOURCEDEPENDENCYVIEWERID, this.SourceDependencyViewerID.ToString());
            }

            writer.WriteElementString(ELEMENT_HASTARGETDEPENDENCYVIEWERID, this.HasTargetDependencyViewerID.ToString());
            if (this.HasTargetDependencyViewerID)
            {
                writer.WriteElementString(ELEMENT_TARGETDEPENDENCYVIEWERID, this.TargetDependencyViewerID.ToString());
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Produces the XML as a string by handing this object to XmlSpitterHelper.
        /// </summary>
        public string ToXml()
        {
            return XmlSpitterHelper.ToXml(this);
        }

        #endregion

        #region IComparable<IDependency> Members

        /// <summary>
        /// Orders dependencies by the source short name joined to the target short name, with a
        /// missing name counting as empty. Because the strings are joined, source A with target BC
        /// compares equal to source AB with target C.
        /// </summary>
        public int CompareTo(IDependency other)
        {
            return (GetNameOrEmpty(this.SourceName) + GetNameOrEmpty(this.TargetName))
                   .CompareTo(GetNameOrEmpty(other.SourceName) + GetNameOrEmpty(other.TargetName));
        }

        #endregion

        #region IComparable Members

        /// <summary>
        /// Non-generic form used by default comparers such as ArrayList.Sort in Dependencies.Sort;
        /// it forwards to the typed overload after an as cast.
        /// </summary>
        public int CompareTo(object obj)
        {
            IDependency dependency = obj as IDependency;
            return CompareTo(dependency);
        }

        #endregion

        /// <summary>
        /// Compares two dependencies by wrapper identity where both have wrappers, and by sys
        /// object ID where neither does. A side that has a wrapper on one dependency but not on the
        /// other gives false.
        /// </summary>
        public bool IsEquivalent(DefaultDependency dep)
        {
            if (dep == null)
            {
                return false;
            }

            IDatabaseObjectWrapper source1 = this.Source;
            IDatabaseObjectWrapper source2 = dep.Source;
            IDatabaseObjectWrapper target1 = this.Target;
            IDatabaseObjectWrapper target2 = dep.Target;

            if (source1 == null && source2 != null ||
                source1 != null && source2 == null ||
                target1 == null && target2 != null ||
                target1 != null && target2 == null)
            {
                return false;
            }

            // With all four wrappers present, equivalence means the same source instance and the
            // same target instance.
            if (source1 != null && source2 != null && target1 != null && target2 != null)
            {
                return source1 == source2 && target1 == target2;
            }

            // Reached when at least one side has no wrapper on either dependency; every such side
            // must have matching sys object IDs.
            if ((source1 == null && source2 == null && this.SourceSysObjectID != dep.SourceSysObjectID) ||
                (target1 == null && target2 == null && this.TargetSysObjectID != dep.TargetSysObjectID))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns "source -&gt; target" with server-qualified names only when both wrappers and
        /// both names exist; otherwise returns the default type name.
        /// </summary>
        public override string ToString()
        {
            if (this.Source != null && this.Target != null &&
                 this.Source.ServerQualifiedName != null && this.Target.ServerQualifiedName != null)
            {
                return String.Format("{0} -> {1}", this.Source.ServerQualifiedName, this.Target.ServerQualifiedName);
            }
            return base.ToString();
        }

        private static string GetNameOrEmpty(DatabaseObjectName name)
        {
            if (name != null)
            {
                return name.Name;
            }
            else
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// A second call on the same dependency marks it as duplicated. The first call sets
        /// ExistsInSysDepends, the second adds AppearsDuplicatedInSysDepends, and
        /// ExistsInSysDepends stays set either way.
        /// </summary>
        internal void SetExistsInSysDepends()
        {
            if (DependencyFlagsHelper.ExistsInSysDepends(this.Flags))
            {
                this.Flags = this.Flags | DependencyFlags.AppearsDuplicatedInSysDepends;
            }
            else
            {
                this.Flags = this.Flags | DependencyFlags.ExistsInSysDepends;
            }
        }

        internal void SetExistsInOtherSystemTable()
        {
            Flags = Flags | DependencyFlags.ExistsInOtherSystemTable;
        }

        internal void SetFoundByParser()
        {
            Flags = Flags | DependencyFlags.FoundByParser;
        }

        /// <summary>
        /// Only the first non-null wrapper is accepted; later calls are ignored. Source is assigned
        /// before AddDependency because the outgoing collection checks that the dependency's Source
        /// equals its owner. The event fires only after the edge is registered.
        /// </summary>
        internal void SetSource(IDatabaseObjectWrapper source)
        {
            if (this.Source != null)
            {
                return;
            }

            this.Source = source;
            if (this.Source != null)
            {
                this.Source.OutgoingDependencies.AddDependency(this);
                this.OnSourceResolved();
            }
        }

        /// <summary>
        /// Mirror of SetSource for the target. The incoming collection checks that Target equals
        /// its owner, so the assignment must come first.
        /// </summary>
        internal void SetTarget(IDatabaseObjectWrapper target)
        {
            if (this.Target != null)
            {
                return;
            }

            this.Target = target;
            if (this.Target != null)
            {
                this.Target.IncomingDependencies.AddDependency(this);
                this.OnTargetResolved();
            }
        }

        /// <summary>
        /// Invokes every handler stored under the source key, passing this dependency as the
        /// sender.
        /// </summary>
        private void OnSourceResolved()
        {
            m_EventHandlers.Fire(s_SourceResolved, this, EventArgs.Empty);
        }

        private void OnTargetResolved()
        {
            m_EventHandlers.Fire(s_TargetResolved, this, EventArgs.Empty);
        }
    }
}
