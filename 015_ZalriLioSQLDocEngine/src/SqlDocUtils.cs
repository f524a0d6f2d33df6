using ZalriLio.DependencyViewer.Engine;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.Project;
using ConnectionProperties = ZalriLio.DependencyViewer.Engine.ConnectionProperties;

namespace ZalriLio.SQLDoc.Engine
{
    internal static class SqlDocUtils
    {
        /// <summary>
        /// The objects that use this one.
        /// </summary>
        public static SQLDocDependencies GetObjectIncomingDependencies(IDatabaseObjectWrapper idow, IProject project, bool treatExternalReferencesAsInternal)
        {
            var result = new SQLDocDependencies();
            foreach (IDependency dependency in idow.IncomingDependencies)
            {
                Sort(dependency.Source, project, treatExternalReferencesAsInternal, result);
            }
            return result;
        }

        /// <summary>
        /// The objects this one uses.
        /// </summary>
        public static SQLDocDependencies GetObjectOutgoingDependencies(IDatabaseObjectWrapper idow, IProject project, bool treatExternalReferencesAsInternal)
        {
            var result = new SQLDocDependencies();
            foreach (IDependency dependency in idow.OutgoingDependencies)
            {
                Sort(dependency.Target, project, treatExternalReferencesAsInternal, result);
            }
            return result;
        }

        /// <summary>
        /// An object counts as internal when its database is one of the project's; an unresolved
        /// object, or one elsewhere, is an external reference unless all are taken as internal.
        /// </summary>
        private static void Sort(IDatabaseObjectWrapper other, IProject project, bool treatExternalReferencesAsInternal, SQLDocDependencies result)
        {
            if (other == null)
            {
                return;
            }
            bool isInternal = treatExternalReferencesAsInternal
                              || (!other.IsUnresolvedReference && other.Database != null
                                  && project.GetItem(MakeDataSource(other.Database.ConnectionProperties)) != null);
            (isInternal ? result.Objects : result.ExternalReferences).Add(other);
        }

        /// <summary>
        /// The project data source for a dependency viewer database's connection.
        /// </summary>
        public static IDataSource MakeDataSource(ConnectionProperties connectionProperties)
        {
            return new LiveDatabaseSource
            {
                ServerName = connectionProperties.Server,
                DatabaseName = connectionProperties.Database,
                IntegratedSecurity = connectionProperties.UseIntegratedSecurity,
                UserName = connectionProperties.UseIntegratedSecurity ? null : connectionProperties.Username,
                Password = connectionProperties.UseIntegratedSecurity ? null : connectionProperties.Password
            };
        }

        /// <summary>
        /// The project item's record of the object, by its type and bracketed owner-qualified name;
        /// null when the item has none.
        /// </summary>
        public static DatabaseObject GetDboFromIdow(IDatabaseObjectWrapper idow, ProjectItem projectItem)
        {
            if (projectItem == null || projectItem.DatabaseObjects == null)
            {
                return null;
            }
            return projectItem.DatabaseObjects[SQLDocObjectTypeHelper.ConvertToObjectType(idow), idow.OwnerQualifiedName];
        }

        /// <summary>
        /// Whether objects of the type belong to a schema, so that their names are given with it.
        /// </summary>
        public static bool IsTypeOwnerQualified(DependencyViewerObjectType type)
        {
            switch (type)
            {
                case DependencyViewerObjectType.Table:
                case DependencyViewerObjectType.View:
                case DependencyViewerObjectType.StoredProcedure:
                case DependencyViewerObjectType.Function:
                case DependencyViewerObjectType.Default:
                case DependencyViewerObjectType.Rule:
                case DependencyViewerObjectType.UserDefinedType:
                case DependencyViewerObjectType.Trigger:
                case DependencyViewerObjectType.Synonym:
                case DependencyViewerObjectType.XmlSchemaCollection:
                case DependencyViewerObjectType.Queue:
                case DependencyViewerObjectType.Sequence:
                case DependencyViewerObjectType.ForeignKey:
                case DependencyViewerObjectType.CheckConstraint:
                    return true;
                default:
                    return false;
            }
        }
    }
}
