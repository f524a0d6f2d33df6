using System;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.Utils;

namespace ZalriLio.SQLDoc.Engine.Project
{
    /// <summary>
    /// One database of a project: where it is, the folder its pages go to, and the objects found
    /// in it. Items sort by server name, then database name.
    /// </summary>
    public class ProjectItem : IComparable<ProjectItem>
    {
        public ProjectItem(IDataSource dataSource)
        {
            DataSource = dataSource;
            DirectoryName = FileNameSanitizer.Sanitize(dataSource.DatabaseName);
            DatabaseObjects = new DatabaseObjects();
        }

        public IDataSource DataSource { get; }

        public string ServerName
        {
            get { return DataSource.ServerName; }
        }

        public string DatabaseName
        {
            get { return DataSource.DatabaseName; }
        }

        /// <summary>
        /// Folder name of the database in the output; the database name made safe for a path.
        /// </summary>
        public string DirectoryName { get; set; }

        public DatabaseObjects DatabaseObjects { get; internal set; }

        public int CompareTo(ProjectItem other)
        {
            int result = string.Compare(ServerName, other.ServerName, StringComparison.OrdinalIgnoreCase);
            return result != 0 ? result : string.Compare(DatabaseName, other.DatabaseName, StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString()
        {
            return ServerName + "." + DatabaseName;
        }
    }
}
