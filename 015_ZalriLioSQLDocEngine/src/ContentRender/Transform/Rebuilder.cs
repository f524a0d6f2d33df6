/*
 * Walks a tree of Content and replays it into a content builder, dispatching each node to a
 * handler registered for its Tag. ContentRebuilder subclasses register handlers with OnTag, and
 * Apply then rebuilds the inputs into the subclass and returns its ToContent result. A tag with no
 * handler inherits the handler of its nearest registered ancestor. When no ancestor has one, the
 * lookup falls back at Tag.Root to a default that copies the node as Begin, children, End.
 */
namespace ZalriLio.SQLDoc.Engine.ContentRender.Transform
{
    using System.Collections.Generic;
    using Model;
    using Tagging;

    internal abstract class ContentRebuilder : ContentBuilder
    {
        readonly Rebuilder m_Rebuilder;

        protected ContentRebuilder()
        {
            // The Rebuilder writes its Begin and End calls into this same object, so default
            // copies and custom handlers build one shared result that ToContent returns.
            m_Rebuilder = new Rebuilder(this);
        }

        public Content Apply(params Content[] contents)
        {
            Rebuild(contents);
            return ToContent();
        }

        public Content Apply(IList<Content> contents)
        {
            Rebuild(contents);
            return ToContent();
        }

        protected void Rebuild(IList<Content> contents)
        {
            m_Rebuilder.Rebuild(contents);
        }

        protected void Rebuild(params Content[] contents)
        {
            m_Rebuilder.Rebuild(contents);
        }

        protected void Rebuild(Content content)
        {
            m_Rebuilder.Rebuild(content);
        }

        protected void OnTag(Tag tag, Rebuilder.Build fn)
        {
            m_Rebuilder.OnTag(tag, fn);
        }
    }


    internal class Rebuilder
    {
        public delegate void Build(Content content);

        readonly IContentBuilder m_Builder;
        readonly IDictionary<Tag, Build> m_BuildFns = new Dictionary<Tag, Build>();

        public Rebuilder(IContentBuilder builder)
        {
            m_Builder = builder;
        }

        public void OnTag(Tag tag, Build fn)
        {
            // Dictionary.Add throws if the tag already has an entry, and that includes one cached
            // by an earlier SetBuildFromParent lookup. Register every handler before the first
            // Rebuild.
            m_BuildFns.Add(tag, fn);
        }

        public void Rebuild(IList<Content> contents)
        {
            foreach (var c in contents)
            {
                Rebuild(c);
            }
        }

        public void Rebuild(params Content[] contents)
        {
            Rebuild((IList<Content>)contents);
        }

        public void Rebuild(Content content)
        {
            var tag = content.Tag;

            // The first unregistered tag seen caches its inherited handler under itself, so later
            // lookups for that tag skip the parent walk.
            if (!m_BuildFns.ContainsKey(tag))
                SetBuildFromParent(tag);

            m_BuildFns[tag](content);   //  Invoke the real one
        }

        /// <summary>
        /// Example: with a handler only for tag A, rebuilding a child tag B whose parent is A
        /// copies A's handler under B. If no ancestor is registered, the recursion reaches
        /// Tag.Root, whose OnDefault entry is then stored for every tag on the path.
        /// </summary>
        Build SetBuildFromParent(Tag tag)
        {
            if (tag == Tag.Root)
            {
                Build rootFn = OnDefault;
                m_BuildFns.Add(tag, rootFn);
                return rootFn;
            }

            var parent = tag.Parent;
            Build fn;

            if (m_BuildFns.ContainsKey(parent))
                fn = m_BuildFns[parent];
            else
                fn = SetBuildFromParent(parent);

            m_BuildFns.Add(tag, fn);
            return fn;
        }

        /// <summary>
        /// Opens the node with its Tagged value, rebuilds the children through the same dispatch so
        /// they can still hit custom handlers, then closes the node.
        /// </summary>
        void OnDefault(Content content)
        {
            m_Builder.Begin(content.Tagged);
            Rebuild(content.Children);
            m_Builder.End();
        }
    }
}
