/*
 * Drives one producer over a tree of content while reporting progress and honouring cancellation.
 * Produce counts every node to size the tracker, runs the producer's pre task, produces nodes
 * depth first from the root, then runs the post task and returns the entry file path.
 * CancelOperation only sets a flag; it is checked between stages and before each node, raising
 * OperationCanceledException.
 */
using System;
using System.Linq;
using log4net;
using ZalriLio.Legacy.ProgressTasks;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.Project;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Producer
{
    internal class TrackedRendererProducer : ICancellable
    {
        static readonly ILog s_Log = LogManager.GetLogger("Producer");

        bool m_Cancel;

        public void CancelOperation()
        {
            m_Cancel = true;
        }

        public StatusEventHandler Status { get; set; }

        internal string Produce(ProgressPercentageTracker tracker, RenderContext render, Content content)
        {
            // Example: a root with two leaf children gives a CountNodes result of 3, so the upper
            // limit is 4.
            tracker.UpperLimit = CountNodes(content) + 1;
            tracker.Message = "Preparing documentation producer";
            IProducer myProducer = ProducerFactory.GetProducer(render);

            try
            {
                myProducer.PreTask(content);
            }
            catch (Exception exception)
            {
                s_Log.Error("Failed to complete pre task", exception);
                // Failures in any stage are logged and rethrown unchanged, so the caller sees the
                // original exception.
                throw;
            }
            tracker.Increment();
            if (m_Cancel)
            {
                throw new OperationCanceledException();
            }

            ProduceNodes(tracker, myProducer, content, 0);

            if (m_Cancel)
            {
                throw new OperationCanceledException();
            }

            tracker.Message = "Finalizing documentation";
            try
            {
                myProducer.PostTask(content);
            }
            catch (Exception exception)
            {
                s_Log.Error("Failed to complete post task", exception);
                throw;
            }
            tracker.Increment();
            return myProducer.EntryFilePath();
        }

        static int CountNodes(Content node)
        {
            return 1 + node.Children.Sum(child => CountNodes(child));
        }

        void ProduceNodes(ProgressPercentageTracker tracker, IProducer myProducer, Content content, int depth)
        {
            // Checked per node so cancellation stops the walk before the next node is produced,
            // even deep inside a subtree.
            if (m_Cancel)
            {
                throw new OperationCanceledException();
            }

            depth++;
            // Each node's Tagged value must be a TaggedNode or this cast throws; its file path
            // becomes the progress message.
            var tagged = (TaggedNode)content.Tagged;
            tracker.Message = tagged.Node.FilePath;
            try
            {
                myProducer.ProduceNode(content);
            }
            catch (Exception exception)
            {
                s_Log.Error("Failed to produce node " + content, exception);
                throw;
            }
            tracker.Increment();

            foreach (Content node in content.Children)
            {
                ProduceNodes(tracker, myProducer, node, depth);
            }
        }
    }
}
