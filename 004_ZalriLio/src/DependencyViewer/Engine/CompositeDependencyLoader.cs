using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using ZalriLio.Legacy.ProgressTasks;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// A loader made of member loaders (a network's servers, a server's databases): each stage
    /// runs on the members in their collection's order, and lookups ask each member in turn.
    /// </summary>
    internal abstract class CompositeDependencyLoader : AbstractDependencyLoader
    {
        protected CompositeDependencyLoader(DependencyViewerEngine owner)
            : base(owner)
        {
        }

        /// <summary>The member loaders, each an <see cref="IDependencyLoader"/>.</summary>
        protected abstract ICollection Members { get; }

        #region IDependencyLoader
        public override DependencyLoadStatus LoadStatus
        {
            get { return CombineLoadStatus(Members); }
        }

        public override void LoadObjects(LoadBehaviour behaviour)
        {
            RunStage(OnObjectLoadingStarted, OnObjectLoadingFailed, OnObjectLoadingFinished, member => member.LoadObjects(behaviour));
        }

        public override void ResolveStandardDependencies(LoadBehaviour behaviour)
        {
            RunStage(OnStandardResolutionStarted, OnStandardResolutionFailed, OnStandardResolutionFinished, member => member.ResolveStandardDependencies(behaviour));
        }

        public override void ResolveParsedDependencies(LoadBehaviour behaviour)
        {
            RunStage(OnParsedResolutionStarted, OnParsedResolutionFailed, OnParsedResolutionFinished, member => member.ResolveParsedDependencies(behaviour));
        }

        public override void ClearDependencies()
        {
            lock (m_Lock)
            {
                foreach (IDependencyLoader member in new ArrayList(Members))
                {
                    member.ClearDependencies();
                }
            }
        }
        #endregion IDependencyLoader

        #region IDependencyRetriever
        public IDependency GetDependencyByDependencyViewerID(long id)
        {
            IDependency result = null;
            foreach (IDependencyRetriever member in new ArrayList(Members))
            {
                if (result != null)
                    break;
                result = member.GetDependencyByDependencyViewerID(id);
            }
            return result;
        }
        #endregion IDependencyRetriever

        #region IDependencyFixer
        public void FixupDependencies()
        {
            foreach (IDependencyFixer member in new ArrayList(Members))
            {
                member.FixupDependencies();
            }
        }
        #endregion IDependencyFixer

        /// <summary>The objects named on the members that are not in the model.</summary>
        protected abstract AbstractUnresolvedObjectStore UnresolvedStore { get; }

        #region IDatabaseObjectWrapperRetriever
        /// <summary>The unresolved object with this ID, else the first member's, or null.</summary>
        public IDatabaseObjectWrapper GetObjectByDependencyViewerID(long id)
        {
            IDatabaseObjectWrapper result = UnresolvedStore.GetObjectByDependencyViewerID(id);
            foreach (IDatabaseObjectWrapperRetriever member in new ArrayList(Members))
            {
                if (result != null)
                    break;
                result = member.GetObjectByDependencyViewerID(id);
            }
            return result;
        }
        #endregion IDatabaseObjectWrapperRetriever

        #region IUnresolvedObjectStoreProvider
        public IUnresolvedObjectStore GetUnresolvedObjectStore()
        {
            return UnresolvedStore;
        }
        #endregion IUnresolvedObjectStoreProvider

        /// <summary>
        /// Writes the loader's own XML as one length-prefixed string, the number of members, then
        /// each member in the collection's order.
        /// </summary>
        protected void SaveWithMembers(Stream target, Action<XmlWriter> writeOwnXml)
        {
            ArrayList members = new ArrayList(Members);
            BinaryWriter binaryWriter = new BinaryWriter(target, Encoding.Unicode);
            StringWriter text = new StringWriter();
            using (XmlTextWriter writer = new XmlTextWriter(text))
            {
                writeOwnXml(writer);
            }
            binaryWriter.Write(text.ToString());
            binaryWriter.Write(members.Count);
            binaryWriter.Flush();

            foreach (IDependencyLoader member in members)
            {
                member.Save(target);
            }
        }

        /// <summary>Reads the XML block that <see cref="SaveWithMembers"/> wrote first.</summary>
        protected static XmlReader ReadXml(BinaryReader binReader)
        {
            return new XmlTextReader(new StringReader(binReader.ReadString())) { DtdProcessing = DtdProcessing.Prohibit };
        }

        /// <summary>
        /// The lowest status of the members; where members differ, an "All..." status becomes the
        /// "Some..." status above it. For example, one database with all objects loaded and one not
        /// loaded give SomeObjectsLoaded. An empty collection is NotLoaded.
        /// </summary>
        private static DependencyLoadStatus CombineLoadStatus(ICollection loaders)
        {
            DependencyLoadStatus lowest = DependencyLoadStatus.AllParsedDependenciesResolved;
            DependencyLoadStatus highest = DependencyLoadStatus.NotLoaded;
            foreach (IDependencyLoader loader in new ArrayList(loaders))
            {
                DependencyLoadStatus status = loader.LoadStatus;
                lowest = status < lowest ? status : lowest;
                highest = status > highest ? status : highest;
            }
            if (lowest > highest)
                return DependencyLoadStatus.NotLoaded;
            // The "Some..." members sit at odd positions, just above the state they start from.
            return (lowest == highest || (int)lowest % 2 == 1) ? lowest : lowest + 1;
        }

        /// <summary>
        /// Runs a stage on each member between its Started and Finished events, relaying each
        /// member's status scaled to its share of the whole; the first failure raises Failed and
        /// ends the stage.
        /// </summary>
        private void RunStage(Action started, Action<Exception> failed, Action finished, Action<IDependencyLoader> stage)
        {
            lock (m_Lock)
            {
                started();
                try
                {
                    ArrayList members = new ArrayList(Members);
                    for (int i = 0; i < members.Count; i++)
                    {
                        IDependencyLoader member = (IDependencyLoader)members[i];
                        int done = i;
                        StatusEventHandler status = (sender, args) => OnStatus(args.Message, (done * 100 + args.Percentage) / members.Count);
                        member.Status += status;
                        try
                        {
                            stage(member);
                        }
                        finally
                        {
                            member.Status -= status;
                        }
                    }
                }
                catch (Exception e)
                {
                    failed(e);
                    throw;
                }
                finished();
            }
        }
    }
}
