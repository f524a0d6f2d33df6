using System;
using ZalriLio.DependencyViewer.Engine;

namespace ZalriLio.SQLDoc.Engine.Project
{
    /// <summary>
    /// One database object of a project item, by type and name: what the object tree is built
    /// from and what exclusions refer to.
    /// </summary>
    [Serializable]
    public sealed class DatabaseObject : ICloneable
    {
        public DatabaseObject(string owner, string shortName, string displayName, string longName, string fullyQualifiedName, SQLDocObjectType parentObjectType, SQLDocObjectType objectType)
        {
            Owner = owner;
            ShortName = shortName;
            DisplayName = displayName;
            LongName = longName;
            FullyQualifiedName = fullyQualifiedName;
            ParentObjectType = parentObjectType;
            ObjectType = objectType;
        }

        /// <summary>
        /// Takes the names and type of a dependency viewer object; selected records whether the
        /// object is chosen for documentation.
        /// </summary>
        public DatabaseObject(IDatabaseObjectWrapper idow, bool selected)
            : this(idow.Owner, idow.ShortName, idow.HasOwner && !string.IsNullOrEmpty(idow.Owner) ? idow.Owner + "." + idow.ShortName : idow.ShortName,
                idow.OwnerQualifiedName, idow.DatabaseQualifiedName, SQLDocObjectType.None, SQLDocObjectTypeHelper.ConvertToObjectType(idow))
        {
            IsSystemObject = idow.IsSystemObject;
            Selected = selected;
        }

        public string Owner { get; }
        public string ShortName { get; }
        /// <summary>
        /// Owner-qualified name without brackets, e.g. "dbo.Orders": the tree and URI name.
        /// </summary>
        public string DisplayName { get; }
        /// <summary>
        /// Bracketed owner-qualified name, e.g. "[dbo].[Orders]": the key within a type.
        /// </summary>
        public string LongName { get; }
        /// <summary>
        /// Database-qualified name, e.g. "[Sales].[dbo].[Orders]".
        /// </summary>
        public string FullyQualifiedName { get; }
        public SQLDocObjectType ParentObjectType { get; }
        public SQLDocObjectType ObjectType { get; }
        public bool IsSystemObject { get; private set; }
        public bool Selected { get; private set; }

        public object Clone()
        {
            return MemberwiseClone();
        }

        internal bool IsEqualTo(DatabaseObject other)
        {
            return other != null && Equals(other) && Selected == other.Selected;
        }

        public override bool Equals(object obj)
        {
            var other = obj as DatabaseObject;
            return other != null && other.ObjectType == ObjectType && other.LongName == LongName;
        }

        public override int GetHashCode()
        {
            return ObjectType.GetHashCode() ^ (LongName ?? "").GetHashCode();
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
