using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ZalriLio.SQLDoc.Engine.API;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;

namespace ZalriLio.SQLDoc.Engine.Project
{
    /// <summary>
    /// One inclusion option read from its Uri: at project, database collection or database level,
    /// optionally for a position in the database tree, one object, a section and a property of it.
    /// </summary>
    public sealed class InclusionOption
    {
        /// <summary>
        /// The skeleton of folders and type lists every database has; positions in the tree and
        /// the paths of inclusion Uris refer to its nodes.
        /// </summary>
        internal static readonly DatabaseNode DatabaseTree = new DatabaseNode("");

        private InclusionOption(OptionLevel level, DatabaseCollection databaseCollection, string databaseName, DatabaseObjectNode positionInTree, string objectName, Section section, Prop property)
        {
            Level = level;
            DatabaseCollection = databaseCollection;
            DatabaseName = databaseName;
            PositionInTree = positionInTree;
            ObjectName = objectName;
            Section = section;
            Property = property;
        }

        public OptionLevel Level { get; }
        public DatabaseCollection DatabaseCollection { get; }
        public string DatabaseName { get; }
        public DatabaseObjectNode PositionInTree { get; }
        public string ObjectName { get; }
        public Section Section { get; }
        internal Prop Property { get; }

        /// <summary>
        /// Null when the Uri is not an inclusion option of this helper's base, or names a part
        /// (collection, tree position, section, property) that does not exist.
        /// </summary>
        public static InclusionOption FromUri(UriHelper uriHelper, Uri uri)
        {
            if (!uriHelper.IsRelatedUri(uri) || !uri.AbsolutePath.StartsWith(uriHelper.UriBase.AbsolutePath))
            {
                return null;
            }
            string[] parts = uriHelper.LocalPathAfterBase(uri).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 3 || parts[0] != "project" || parts[1] != "selections" || parts[parts.Length - 1] != "include")
            {
                return null;
            }
            var uriParts = new Stack<string>(parts.Skip(2).Take(parts.Length - 3).Reverse());

            var level = OptionLevel.Project;
            var collection = DatabaseCollection.User;
            string databaseName = null;
            if (uriParts.PopIfEqual("databases"))
            {
                if (!FindDatabaseCollection(uriParts, out collection))
                {
                    return null;
                }
                level = OptionLevel.DatabaseCollection;
                if (uriParts.Count > 0 && IsName(uriParts.Peek()))
                {
                    level = OptionLevel.Database;
                    databaseName = UriHelper.Decode(uriParts.Pop());
                }
            }

            DatabaseObjectNode position = null;
            string objectName = null;
            while (uriParts.Count > 0 && uriParts.Peek() != "sections")
            {
                string part = uriParts.Pop();
                if (IsName(part))
                {
                    // Only an object type list of one database holds named objects.
                    if (level != OptionLevel.Database || position == null || position.NodeType != DatabaseObjectNode.NodeTypes.ObjectType)
                    {
                        return null;
                    }
                    objectName = UriHelper.Decode(part);
                    break;
                }
                position = (position ?? DatabaseTree).Nodes.FirstOrDefault(node => UriHelper.NameForUri(node) == part);
                if (position == null)
                {
                    return null;
                }
            }

            Section section = null;
            Prop property = null;
            if (uriParts.PopIfEqual("sections"))
            {
                if (uriParts.Count == 0 || !Sections.TryGetSection(uriParts.Pop(), out section))
                {
                    return null;
                }
                if (uriParts.Count > 0 && (property = Prop.GetProp(uriParts.Pop())) == null)
                {
                    return null;
                }
            }
            if (uriParts.Count > 0)
            {
                return null;
            }
            return new InclusionOption(level, collection, databaseName, position, objectName, section, property);
        }

        /// <summary>
        /// Takes "system" or "user" off the top of the parts.
        /// </summary>
        internal static bool FindDatabaseCollection(Stack<string> uriParts, out DatabaseCollection collection)
        {
            collection = DatabaseCollection.User;
            if (uriParts.Count == 0 || !Enum.TryParse(uriParts.Peek(), true, out collection) || !Enum.IsDefined(typeof(DatabaseCollection), collection))
            {
                return false;
            }
            uriParts.Pop();
            return true;
        }

        /// <summary>
        /// Follows the parts down from the database node for as long as they name a child, taking
        /// each off; false when not even the first part names one.
        /// </summary>
        internal static bool FindDatabaseObjectNode(DatabaseNode databaseNode, Stack<string> uriParts, out DatabaseObjectNode node)
        {
            node = null;
            DatabaseObjectNode current = databaseNode;
            while (current != null && uriParts.Count > 0)
            {
                string part = UriHelper.Decode(uriParts.Peek());
                DatabaseObjectNode child = current.Nodes.FirstOrDefault(n => UriHelper.Decode(UriHelper.NameForUri(n)) == part);
                if (child == null)
                {
                    break;
                }
                uriParts.Pop();
                node = current = child;
            }
            return node != null;
        }

        /// <summary>
        /// This option followed by each option it inherits from, most specific first: the object,
        /// then each tree position up to the database, at database, collection and project level
        /// in turn; with a property, the same again for the section alone.
        /// </summary>
        internal IEnumerable<InclusionOption> WithMoreGeneralOptions()
        {
            foreach (Prop property in Property != null ? new[] { Property, null } : new Prop[] { null })
            {
                foreach (OptionLevel level in new[] { OptionLevel.Database, OptionLevel.DatabaseCollection, OptionLevel.Project }.Where(l => l <= Level))
                {
                    string databaseName = level == OptionLevel.Database ? DatabaseName : null;
                    if (level == OptionLevel.Database && ObjectName != null)
                    {
                        yield return new InclusionOption(level, DatabaseCollection, databaseName, PositionInTree, ObjectName, Section, property);
                    }
                    for (DatabaseObjectNode position = PositionInTree; position != null && !(position is DatabaseNode); position = position.Parent)
                    {
                        yield return new InclusionOption(level, DatabaseCollection, databaseName, position, null, Section, property);
                    }
                    yield return new InclusionOption(level, DatabaseCollection, databaseName, null, null, Section, property);
                }
            }
        }

        private static bool IsName(string part)
        {
            string decoded = HttpUtility.UrlDecode(part);
            return decoded.StartsWith("[") && decoded.EndsWith("]");
        }
    }
}
