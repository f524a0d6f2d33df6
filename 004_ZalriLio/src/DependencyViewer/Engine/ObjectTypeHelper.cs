/*
 * Turns database object type enum values into display strings taken from this class's embedded
 * resources, and converts the compare engine's ObjectType into the viewer's
 * DependencyViewerObjectType. Both string overloads use the enum member's name as the resource key
 * for an explicit set of members and use the None entry for every other value. GetDVObjectTypeFor
 * pairs members that share a name, and its result can be passed straight to the
 * DependencyViewerObjectType overload. The only shared state is one static ResourceManager,
 * created when the type is first used and read by both string overloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Resources;
using ZalriLio.SQLCompare.Engine;

namespace ZalriLio.DependencyViewer.Engine
{
    /// <summary>
    /// Hidden from IntelliSense but still public, so callers in other assemblies can use it.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class ObjectTypeHelper
    {
        /// <summary>
        /// Looks up resources named after this type's full name in its own assembly, and GetString
        /// resolves each key against the current UI culture. GetString returns null for a key the
        /// resource file lacks, so each enum member listed below needs a matching entry.
        /// </summary>
        static ResourceManager s_Resources = new ResourceManager(typeof(ObjectTypeHelper));

        /// <summary>
        /// The private constructor blocks instantiation because every member is static.
        /// </summary>
        private ObjectTypeHelper()
        {
        }

        /// <summary>
        /// Returns a readable or localized string of each object type.
        /// </summary>
        /// <param name="type">The <c>ObjectType</c> to be converted to a string</param>
        /// <returns>String type of the object</returns>
        public static string GetI18nTypeString(ObjectType type)
        {
            // The resource key comes from ToString, so ObjectType.Table reads the entry "Table".
            // Renaming an enum member therefore needs the matching resource key renamed too.
            switch (type)
            {
                // None is listed with the real types so that it reads its own "None" entry, the
                // same one the default branch uses.
                case ObjectType.None:
                case ObjectType.Table:
                case ObjectType.View:
                case ObjectType.StoredProcedure:
                case ObjectType.Default:
                case ObjectType.FullTextCatalog:
                case ObjectType.FullTextStoplist:
                case ObjectType.Function:
                case ObjectType.Role:
                case ObjectType.Rule:
                case ObjectType.User:
                case ObjectType.UserDefinedType:
                case ObjectType.Trigger:
                case ObjectType.DdlTrigger:
                case ObjectType.Assembly:
                case ObjectType.Synonym:
                case ObjectType.XmlSchemaCollection:
                case ObjectType.MessageType:
                case ObjectType.Contract:
                case ObjectType.Queue:
                case ObjectType.Service:
                case ObjectType.Route:
                case ObjectType.EventNotification:
                case ObjectType.PartitionScheme:
                case ObjectType.PartitionFunction:
                case ObjectType.Field:
                case ObjectType.Index:
                case ObjectType.Schema:
                case ObjectType.ServiceBinding:
                case ObjectType.Certificate:
                case ObjectType.SymmetricKey:
                case ObjectType.AsymmetricKey:
                case ObjectType.Sequence:
                case ObjectType.SearchPropertyList:
                    // Only members on this list reach here, so the key is always a defined member
                    // name. A numeric value cast to ObjectType without a name would otherwise
                    // become a key such as "99".
                    return s_Resources.GetString(type.ToString());
                default:
                    // Any value not listed above, named or not, shows the None text instead of
                    // failing or returning null. A new ObjectType member therefore needs a case
                    // added here and a resource entry before it gets its own label.
                    return s_Resources.GetString(ObjectType.None.ToString());
            }
        }

        /// <summary>
        /// Returns a readable or localized string of each object type.
        /// </summary>
        /// <param name="type">The <c>DependencyViewerObjectType</c> to be converted to a string</param>
        /// <returns>String description of the object type supplied.</returns>
        public static string GetI18nTypeString(DependencyViewerObjectType type)
        {
            // This overload works like the ObjectType one but takes the viewer's own enum, which
            // has members the compare engine's type does not.
            switch (type)
            {
                case DependencyViewerObjectType.None:
                case DependencyViewerObjectType.Table:
                case DependencyViewerObjectType.View:
                case DependencyViewerObjectType.StoredProcedure:
                case DependencyViewerObjectType.Default:
                case DependencyViewerObjectType.FullTextCatalog:
                case DependencyViewerObjectType.FullTextStoplist:
                case DependencyViewerObjectType.Function:
                case DependencyViewerObjectType.Role:
                case DependencyViewerObjectType.Rule:
                case DependencyViewerObjectType.User:
                case DependencyViewerObjectType.UserDefinedType:
                case DependencyViewerObjectType.Trigger:
                case DependencyViewerObjectType.DdlTrigger:
                case DependencyViewerObjectType.Assembly:
                case DependencyViewerObjectType.Synonym:
                case DependencyViewerObjectType.XmlSchemaCollection:
                case DependencyViewerObjectType.MessageType:
                case DependencyViewerObjectType.Contract:
                case DependencyViewerObjectType.Queue:
                case DependencyViewerObjectType.Service:
                case DependencyViewerObjectType.Route:
                case DependencyViewerObjectType.EventNotification:
                case DependencyViewerObjectType.PartitionScheme:
                case DependencyViewerObjectType.PartitionFunction:
                case DependencyViewerObjectType.Field:
                case DependencyViewerObjectType.Index:
                case DependencyViewerObjectType.Schema:
                case DependencyViewerObjectType.ServiceBinding:
                case DependencyViewerObjectType.Certificate:
                case DependencyViewerObjectType.SymmetricKey:
                case DependencyViewerObjectType.AsymmetricKey:
                // ForeignKey, FileGroup and CheckConstraint appear only in this overload, and
                // GetDVObjectTypeFor never returns them. Their labels come only from values the
                // viewer sets directly.
                case DependencyViewerObjectType.ForeignKey:
                case DependencyViewerObjectType.FileGroup:
                case DependencyViewerObjectType.CheckConstraint:
                case DependencyViewerObjectType.Sequence:
                case DependencyViewerObjectType.SearchPropertyList:
                // Unknown gets its own resource entry instead of falling back to None, so the two
                // show different text.
                case DependencyViewerObjectType.Unknown:
                    return s_Resources.GetString(type.ToString());
                default:
                    // Like the other overload, the fallback reads the None key, so an unlisted
                    // member shows the None text.
                    return s_Resources.GetString(DependencyViewerObjectType.None.ToString());
            }
        }

        /// <summary>
        /// Get the <c>ObjectType</c> to be displayed a visibility of a given <c>ObjectType</c>
        /// from the heirachry database model, ie replace column with field.
        /// </summary>
        /// <returns><c>ObjectType</c> to be displayed in the graph</returns>
        public static DependencyViewerObjectType GetDVObjectTypeFor(ObjectType source)
        {
            // Each case returns the DependencyViewerObjectType of the same name, for example
            // ObjectType.View gives DependencyViewerObjectType.View. The two enums are matched by
            // name here, not by their numeric values.
            switch (source)
            {
                // None maps to None explicitly, which gives the same result as the default branch
                // but keeps the pairing visible.
                case ObjectType.None:
                    return DependencyViewerObjectType.None;
                case ObjectType.Table:
                    return DependencyViewerObjectType.Table;
                case ObjectType.View:
                    return DependencyViewerObjectType.View;
                case ObjectType.StoredProcedure:
                    return DependencyViewerObjectType.StoredProcedure;
                case ObjectType.Default:
                    return DependencyViewerObjectType.Default;
                case ObjectType.FullTextCatalog:
                    return DependencyViewerObjectType.FullTextCatalog;
                case ObjectType.FullTextStoplist:
                    return DependencyViewerObjectType.FullTextStoplist;
                case ObjectType.Function:
                    return DependencyViewerObjectType.Function;
                case ObjectType.Role:
                    return DependencyViewerObjectType.Role;
                case ObjectType.Rule:
                    return DependencyViewerObjectType.Rule;
                case ObjectType.User:
                    return DependencyViewerObjectType.User;
                case ObjectType.UserDefinedType:
                    return DependencyViewerObjectType.UserDefinedType;
                case ObjectType.Trigger:
                    return DependencyViewerObjectType.Trigger;
                case ObjectType.DdlTrigger:
                    return DependencyViewerObjectType.DdlTrigger;
                case ObjectType.Assembly:
                    return DependencyViewerObjectType.Assembly;
                case ObjectType.Synonym:
                    return DependencyViewerObjectType.Synonym;
                case ObjectType.XmlSchemaCollection:
                    return DependencyViewerObjectType.XmlSchemaCollection;
                case ObjectType.MessageType:
                    return DependencyViewerObjectType.MessageType;
                case ObjectType.Contract:
                    return DependencyViewerObjectType.Contract;
                case ObjectType.Queue:
                    return DependencyViewerObjectType.Queue;
                case ObjectType.Service:
                    return DependencyViewerObjectType.Service;
                case ObjectType.Route:
                    return DependencyViewerObjectType.Route;
                case ObjectType.EventNotification:
                    return DependencyViewerObjectType.EventNotification;
                case ObjectType.PartitionScheme:
                    return DependencyViewerObjectType.PartitionScheme;
                case ObjectType.PartitionFunction:
                    return DependencyViewerObjectType.PartitionFunction;
                // Field maps to Field, so the viewer shows the same type the compare engine
                // reported.
                case ObjectType.Field:
                    return DependencyViewerObjectType.Field;
                case ObjectType.Index:
                    return DependencyViewerObjectType.Index;
                case ObjectType.Schema:
                    return DependencyViewerObjectType.Schema;
                case ObjectType.ServiceBinding:
                    return DependencyViewerObjectType.ServiceBinding;
                case ObjectType.Certificate:
                    return DependencyViewerObjectType.Certificate;
                case ObjectType.SymmetricKey:
                    return DependencyViewerObjectType.SymmetricKey;
                case ObjectType.AsymmetricKey:
                    return DependencyViewerObjectType.AsymmetricKey;
                case ObjectType.Sequence:
                    return DependencyViewerObjectType.Sequence;
                case ObjectType.SearchPropertyList:
                    return DependencyViewerObjectType.SearchPropertyList;
                // Any ObjectType without a case here becomes None, and GetI18nTypeString then
                // shows it with the None text. A new member added to ObjectType needs a case here
                // as well as in both string overloads.
                default:
                    return DependencyViewerObjectType.None;
            }
        }
    }
}
