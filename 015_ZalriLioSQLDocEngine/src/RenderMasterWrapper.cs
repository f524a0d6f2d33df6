/*
 * Works out, for one documented database object, which objects depend on it and which it depends
 * on, keeping only entries the project should document, removing duplicates and sorting them.
 * GetDependencyUsedBy and GetDependencyUses both start from raw dependency results that
 * SqlDocUtils provides. They skip unresolved references and keep only wrapped objects that pass
 * IsValidObjectToDocumentInProject and are not already listed. They add tables reached through
 * foreign keys and reduce each external reference to a name qualified only as far as the source
 * object requires. SortByName orders the objects, and the result holder and an object-type
 * description attribute sit alongside.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Extract;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using ZalriLio.SQLDoc.Engine.Project;
using Table=ZalriLio.SQLCompare.Engine.Table;
using ZalriLio.DependencyViewer.Engine;
using log4net;

namespace ZalriLio.SQLDoc.Engine
{
    internal static class RenderMasterWrapper
    {
        private static readonly ILog s_Log = LogManager.GetLogger("RenderMasterWrapper");

        /// <summary>
        /// Orders first by the rank SQLDocObjectTypeHelper.GetValue gives each ObjectType, and
        /// within one type by full name compared case-insensitively. Values that are not
        /// IDatabaseObject, such as strings for external types, use their ToString text and the
        /// default ObjectType, so two strings compare by text alone. Null counts as an empty name.
        /// For example, objects of rank 2 and rank 5 give -3, so the first sorts earlier whatever
        /// the names.
        /// </summary>
        public static int SortByName(object x, object y)
        {
            string xFullName=string.Empty, yFullName=string.Empty;
            ObjectType objectTypeX=default(ObjectType), objectTypeY=default(ObjectType);

            // There are some cases where the object is a string
            // e.g. described for external types
            if (x != null)
                xFullName = x.ToString();
            
            if (y != null)
                yFullName = y.ToString();
            
            // For database objects, FullyQualifiedName replaces the ToString text set above.
            if (x is IDatabaseObject)
            {
                xFullName = (x as IDatabaseObject).FullyQualifiedName;
                objectTypeX = (x as IDatabaseObject).ObjectType;
            }

            if (y is IDatabaseObject)
            {
                yFullName = (y as IDatabaseObject).FullyQualifiedName;
                objectTypeY = (y as IDatabaseObject).ObjectType;
            }

            // deal with the sortings, case insensitive please
            return (objectTypeX == objectTypeY) ? string.Compare(xFullName.ToLower(),
                                                                 yFullName.ToLower()) : SQLDocObjectTypeHelper.GetValue(objectTypeX) - SQLDocObjectTypeHelper.GetValue(objectTypeY);
        }
        
        /// <summary>
        /// Maps the wrapper's dependency-viewer type to an ObjectType and applies the ObjectNode
        /// extraction rule for whether that type is documented.
        /// </summary>
        internal static bool IsValidDocObjToDocument(IDatabaseObjectWrapper objectToBeIncludedOrNot)
        {
            return ExtractStandardNode<ObjectNode>.IsValidDocObjToDocument(SQLDocObjectTypeHelper.ConvertToObjectType(objectToBeIncludedOrNot));

        }

        /// <summary>
        /// Builds the list of objects that reference the node. When foreignKeyLookup is given,
        /// every incoming foreign key found in it, resolved or external, adds its mapped table
        /// without the project validity check. Passing null skips that step.
        /// </summary>
        internal static SQLDocDependencyResult GetDependencyUsedBy(IProject project, ProjectItem projectItem, DatabaseObjectNode node, Dictionary<ForeignKey, Table> foreignKeyLookup, bool treatExternalReferencesAsInternal)
        {
            var objectWrapper = node.ObjectWrapper;

            var dependencyResult = new SQLDocDependencyResult();

            //check external dependencies are within our projects
            var result = SqlDocUtils.GetObjectIncomingDependencies(objectWrapper, project, treatExternalReferencesAsInternal);
            
            foreach (var idow in result.Objects)
            {
                // In this case we want to exclude unresolved dependencies as
                // we don't want to provide false information into the core
                if (CheckUnresolved(idow)) continue;

                var databaseObject = idow.Object.Wrapped;
                
                // ShouldIncludeDependency both checks the object against the project and drops it
                // if the list already holds it.
                if (ShouldIncludeDependency(project, projectItem, idow, dependencyResult.Objects, databaseObject)) dependencyResult.Objects.Add(databaseObject);
            }

            if (foreignKeyLookup != null)
            {
                //check if any of the objects or external references are foreign keys.
                foreach (var idow in result.Objects.Union(result.ExternalReferences))
                {
                    if (idow.ObjectType == DependencyViewerObjectType.ForeignKey)
                    {
                        var fk = idow.Object.Wrapped as ForeignKey; 
                        // Foreign keys that are missing from the lookup are ignored.
                        if (fk != null && foreignKeyLookup.ContainsKey(fk))
                        {
                            var table = foreignKeyLookup[fk];
                            if (!dependencyResult.Objects.Contains(table)) dependencyResult.Objects.Add(table);
                        }
                    }
                }
            }

            // Each external reference is reduced to its display name before the duplicate test, so
            // two references that render the same name appear once.
            foreach (var idow in result.ExternalReferences)
            {
                var externalReferenceName = GetExternalReferenceName(idow, objectWrapper);

                if (ShouldIncludeDependency(project, projectItem, idow, dependencyResult.ExternalReferences, externalReferenceName)) dependencyResult.ExternalReferences.Add(externalReferenceName);
            }

            // Objects use type-then-name order, while external names use default string order.
            dependencyResult.Objects.Sort(SortByName);
            dependencyResult.ExternalReferences.Sort();

            return dependencyResult;
        }

        /// <summary>
        /// Builds the list of objects the node references, in the same way as GetDependencyUsedBy,
        /// except that foreign-key tables come from the node's own table.
        /// </summary>
        internal static SQLDocDependencyResult GetDependencyUses(IProject project, ProjectItem projectItem, DatabaseObjectNode node, bool treatExternalReferencesAsInternal)
        {
            var objectWrapper = node.ObjectWrapper;

            var dependencyResult = new SQLDocDependencyResult();

            var result = SqlDocUtils.GetObjectOutgoingDependencies(objectWrapper, project, treatExternalReferencesAsInternal);
            
            foreach (var idow in result.Objects)
            {
                if (CheckUnresolved(idow)) continue;

                var databaseObject = idow.Object.Wrapped;

                if (ShouldIncludeDependency(project, projectItem, idow, dependencyResult.Objects, databaseObject)) dependencyResult.Objects.Add(databaseObject);
            }


            if (objectWrapper.ObjectType == DependencyViewerObjectType.Table)
            { 
                var table = objectWrapper.Object.Wrapped as Table;                
                // A referenced table is added without any project validity check; only a duplicate
                // stops it.
                foreach (var foreignKey in table.ForeignKeys)
                {
                    var referenced = foreignKey.ReferencedTable;
                    
                    // We don't need a check to see if the FK has been matched, as the fact that it is in the database
                    // is enough to say that it has.
                    if (!dependencyResult.Objects.Contains(referenced)) dependencyResult.Objects.Add(referenced);
                }
            }

            foreach (var idow in result.ExternalReferences)
            {
                var externalReferenceName = GetExternalReferenceName(idow, objectWrapper);

                if (ShouldIncludeDependency(project, projectItem, idow, dependencyResult.ExternalReferences, externalReferenceName)) dependencyResult.ExternalReferences.Add(externalReferenceName);
            }

            dependencyResult.Objects.Sort(SortByName);
            dependencyResult.ExternalReferences.Sort();

            return dependencyResult;
        }

        /// <summary>
        /// Returns false for an unresolved reference, or for one that cannot be mapped to a
        /// database object in the project item. When projectItem is null, the item is looked up by
        /// a data source built from the wrapper's connection properties. Otherwise the object's
        /// type must be documentable and it must not be a system object.
        /// </summary>
        private static bool IsValidObjectToDocumentInProject(IProject project, ProjectItem projectItem, IDatabaseObjectWrapper idow)
        {
            if (CheckUnresolved(idow)) return false;

            if (projectItem == null) projectItem = project.GetItem(SqlDocUtils.MakeDataSource(idow.Database.ConnectionProperties));
            var dbo = SqlDocUtils.GetDboFromIdow(idow, projectItem);
            if (dbo == null) return false;
            
            return IsValidDocObjToDocument(idow) && !dbo.IsSystemObject;
        }
        
        /// <summary>
        /// Picks the least qualified name that still places the reference relative to the source
        /// object. A different server gives the server-qualified name, and a different database the
        /// database-qualified one. Types that SqlDocUtils treats as owner-qualified get the
        /// owner-qualified name, and anything else gets the short name in brackets. For example, a
        /// non-owner-qualified type named X on the same server and database yields "[X]".
        /// </summary>
        private static string GetExternalReferenceName(IDatabaseObjectWrapper idow, IDatabaseObjectWrapper databaseObject)
        {
            string externalReferenceName;
            
            if (idow.ServerName != databaseObject.ServerName)
            {
                externalReferenceName = idow.ServerQualifiedName;
            } 
            else if (idow.DatabaseName != databaseObject.DatabaseName)
            {
                externalReferenceName = idow.DatabaseQualifiedName;
            }
            else if (SqlDocUtils.IsTypeOwnerQualified(idow.ObjectType))
            {
                externalReferenceName = idow.OwnerQualifiedName;
            }
            else
            {
                externalReferenceName = "[" + idow.ShortName + "]";
            }

            return externalReferenceName;
        }

        /// <summary>
        /// Logs a warning for every unresolved reference met, so skipped items leave a trace from
        /// both callers.
        /// </summary>
        private static bool CheckUnresolved(IDatabaseObjectWrapper idow)
        {
            if (idow.IsUnresolvedReference)
            {
                s_Log.Warn("idow is unresolved reference: " + idow);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The same check serves the object list and the name list; Contains uses the default
        /// equality of T.
        /// </summary>
        private static bool ShouldIncludeDependency<T>(IProject project, ProjectItem projectItem, IDatabaseObjectWrapper idow, List<T> resultList, T toAdd)
        {
            return IsValidObjectToDocumentInProject(project, projectItem, idow)&& !resultList.Contains(toAdd);
        }
    }

    /// <summary>
    /// Objects holds the wrapped database objects and tables, and ExternalReferences holds display
    /// names. The fields are readonly, but callers fill the lists.
    /// </summary>
    internal class SQLDocDependencyResult
    {
        internal readonly List<object> Objects = new List<object>();
        internal readonly List<string> ExternalReferences = new List<string>();
    }

    /// <summary>
    /// Attached to fields to give a single and a plural display name, a file name prefix, an owner
    /// type, and whether the item shows on the main index. EditorBrowsable Never hides it from
    /// editor completion.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field), EditorBrowsable(EditorBrowsableState.Never)]
    sealed class SQLDocObjectTypeDescription : Attribute
    {
        public SQLDocObjectTypeDescription(string singleName, string pluralName, string fileNamePrefix, string typeOfOwner, bool displayOnMainIndex)
        {
            DisplayOnMainIndex = displayOnMainIndex;
            SingleName = singleName;
            PluralName = pluralName;
            FileNamePrefix = fileNamePrefix;
            TypeOfOwner = typeOfOwner;
        }

        public SQLDocObjectTypeDescription(string singleName, string pluralName, string fileNamePrefix, string typeOfOwner)
            : this(singleName, pluralName, fileNamePrefix, typeOfOwner, true)
        {
        }

        /// <summary>
        /// The shorter constructors default TypeOfOwner to "Schema" and DisplayOnMainIndex to true.
        /// </summary>
        public SQLDocObjectTypeDescription(string singleName, string pluralName, string fileNamePrefix)
            : this(singleName, pluralName, fileNamePrefix, "Schema", true)
        {
        }
      
        /// <summary>
        /// Keeps the "Schema" owner but lets the caller choose whether the item shows on the main
        /// index.
        /// </summary>
        public SQLDocObjectTypeDescription(string singleName, string pluralName, string fileNamePrefix, bool displayOnMainIndex )
            : this(singleName, pluralName, fileNamePrefix, "Schema", displayOnMainIndex)
        {
        }

        public string SingleName { get; private set; }
        public string PluralName { get; private set; }
        public string FileNamePrefix { get; private set; }
        public string TypeOfOwner { get; private set; }
        public bool DisplayOnMainIndex { get; private set; }
    }
}
