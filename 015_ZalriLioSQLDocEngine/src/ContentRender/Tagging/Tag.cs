using System;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Tagging {
    /// <summary>
    /// Tags are labels that represent entities in the rendering system.
    /// </summary>
    public class Tag : IEquatable<Tag>, IComparable<Tag> {
        /// <summary>
        /// Assigned from the shared counter at construction, so numbers are unique per process and
        /// increase in creation order.
        /// </summary>
        public int Number {
            get;
        }
        public Tag Parent {
            get;
        }

        /// <summary>
        /// Every Tag is an instance of the root tag.
        /// </summary>
        public static Tag Root {
            // Created by the private constructor, so it has no parent and ends every parent chain.
            get;
        } = new Tag();

        /// <summary>
        /// The number that the next tag will receive.
        /// </summary>
        public static int MaxLabel { get; private set; }

        /// <summary>
        /// Returns the name of this tag (currently just the tag number).
        /// </summary>
        public virtual string Name {
            get {
                return "$" + Number;
            }
        }

        /// <summary>
        /// Every public tag needs a parent, so only Root has a null Parent and IsA chains always
        /// end at Root.
        /// </summary>
        public Tag(Tag parentTag)
            : this() {
            if (parentTag == null) {
                throw new ArgumentNullException("parentTag");
            }

            Parent = parentTag;
        }

        private Tag() {
            // Not thread-safe; static initialisation order decides which number each tag gets.
            Number = MaxLabel++;
            Parent = null;
        }

        /// <summary>
        /// Orders tags by creation order. A null argument throws NullReferenceException.
        /// </summary>
        public int CompareTo(Tag other)
            => Number.CompareTo(other.Number);

        public bool Equals(Tag other) {
            // Reference equality, so two tag instances never compare equal even when their numbers
            // match.
            return this == other; // tags are singletons
        }

        /// <summary>
        /// True when the tag is this one or any ancestor, walking Parent up to Root.
        /// </summary>
        public bool IsA(Tag tag) {
            if (tag == null) {
                throw new ArgumentNullException("tag");
            }
            Tag self = this;
            while (self != null) {
                if (self == tag) {
                    return true;
                }
                self = self.Parent;
            }
            return false;
        }

        public override int GetHashCode() {
            return Number.GetHashCode();
        }

        public override string ToString() {
            return "#" + Number;
        }
    }
}
