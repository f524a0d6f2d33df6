/*
 * Abstract node of a tagged content tree: every node holds a non-null ITagged and exposes the
 * child list its subclass supplies. Value equality compares runtime type, tagged value and the
 * children in order, recursing through the whole subtree, and GetHashCode mixes the same parts so
 * equal trees hash alike. The static New overloads build ContentBranch nodes, while ToString and
 * ToStringTree produce compact debug text.
 */
using System;
using System.Collections.Generic;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using System.Linq;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Model
{
    abstract class Content : IEquatable<Content>
    {
        /// <summary>
        /// Set once by the constructor, which rejects null, so Tagged and Tag can dereference it
        /// without checks.
        /// </summary>
        protected ITagged m_Tagged;

        protected Content(ITagged tagged)
        {
            if (tagged == null)
            {
                throw new ArgumentNullException(nameof(tagged));
            }

            m_Tagged = tagged;
        }

        public abstract IList<Content> Children { get; }

        public ITagged Tagged => m_Tagged;
        public Tag Tag => m_Tagged.Tag;

        public bool Equals(Content other)
        {
            if (other == null)
            {
                return false;
            }

            // Different subclasses never match, even with equal tags and children.
            if (GetType() != other.GetType())
            {
                return false;
            }

            if (!Tagged.Equals(other.Tagged))
            {
                return false;
            }

            int i = 0;

            IList<Content> otherChildren = other.Children;
            if (Children.Count != otherChildren.Count)
            {
                return false;
            }

            foreach (Content mine in Children)
            {
                // Static object.Equals calls the child's Equals override, which recurses into this
                // method for each pair of children at the same index.
                if (!Equals(otherChildren[i], mine))
                {
                    return false;
                }
                i++;
            }

            return true;
        }

        /// <summary>
        /// Creates a new content node with the given tag and children.
        /// </summary>
        public static Content New(ITagged tagged, params Content[] children)
        {
            return new ContentBranch(tagged, children);
        }

        /// <summary>
        /// Creates a new content node with the given tag and children.
        /// </summary>
        public static Content New(ITagged tagged, IList<Content> children)
        {
            return new ContentBranch(tagged, children);
        }

        public static bool IsNullOrEmpty(Content value)
        {
            return value == null || value.IsEmpty();
        }

        public override string ToString()
        {
            string name = GetType().Name;
            // Drops a trailing "Content" from the type name; e.g. a type named TextContent with
            // tagged text "x" and two children prints {Text:x(2)}.
            if (name.EndsWith("Content"))
            {
                name = name.Substring(0, name.Length - "Content".Length);
            }
            string tagged = Tagged.ToString();

            if (Children.Count > 0)
            {
                return string.Format("{{{0}:{1}({2})}}", name, tagged, Children.Count);
            }
            // A childless node with null or empty tagged text shows only its bare name in braces.
            if (string.IsNullOrEmpty(tagged))
            {
                return string.Format("{{{0}}}", name);
            }
            return string.Format("{{{0}:{1}}}", name, tagged);
        }

        public string ToStringTree(int indent = 0)
        {
            // Each level indents by one more space; a node with one leaf child prints its own
            // line, the child's line indented one space, then a closing bracket.
            var prefix = new String(' ', indent);

            string result = prefix + "[" + ToString();
            if (Children.Count == 0)
            {
                return result + "]";
            }
            foreach (Content c in Children)
            {
                result += "\n" + c.ToStringTree(indent + 1);
            }
            return result + "\n" + prefix + "]";
        }

        public virtual bool IsEmpty()
        {
            return Tag == Tags.Empty; // empty tag is singleton
        }

        public override bool Equals(object obj)
        {
            // The reference check returns early for the same object; any non-Content argument
            // becomes null and compares false.
            return ReferenceEquals(this, obj) || Equals(obj as Content);
        }

        public override int GetHashCode()
        {
            int result = 0;
            result ^= Tagged.GetHashCode();
            result ^= GetType().GetHashCode();
            foreach (Content c in Children)
            {
                // Multiplying before each child XOR makes the hash depend on child order.
                result *= 91;
                result ^= c.GetHashCode();
            }
            return result;
        }
    }
}
