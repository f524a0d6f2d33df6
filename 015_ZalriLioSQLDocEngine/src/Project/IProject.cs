/*
 * Defines a documentation project: its metadata, output settings, selected and all ProjectItems,
 * exclusions, saving and loading, and the ISQLQueryExecutor it queries servers through. It extends
 * IProjectOptions, so options can be set by ProjectOption value or by Uri. The Section alias picks
 * the Tagging Section over the Section type that Aspose.Words also brings in. PaperSize has no
 * such alias, so it comes from Aspose.Words.
 */
using System;
using System.Collections.Generic;
using ZalriLio.Legacy.ProgressTasks;
using ZalriLio.Shared.SQL.Server;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.SQLQuery;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.Attributes;
using ZalriLio.SQLDoc.Engine.Utils;
using Aspose.Words;
using Section = ZalriLio.SQLDoc.Engine.ContentRender.Tagging.Section;

namespace ZalriLio.SQLDoc.Engine.Project
{
    public interface IProject : ICancellable, IProjectOptions
    {
        IDataSource DefaultDataSource { get; set; }
        OutputStyle OutputStyle { get; set; }
        /// <summary>
        /// Dirty can be set from outside, and the DirtyChanged event is declared alongside it.
        /// </summary>
        bool Dirty { get; set; }

        string Name { get; set; }
        string Author { get; set; }
        string Copyright { get; set; }
        string HeaderText { get; set; }
        string FooterText { get; set; }
        bool IncludeCoverPage { get; set; }

        string OutputPath { get; set; }
        string OutputName { get; set; }
        /// <summary>
        /// Unlike OutputPath and OutputName, this has no setter.
        /// </summary>
        string PathToGenerateDocumentation { get; }

        string ProjectDescription { get; set; }

        bool IncludeBreadcrumbs { get; set; }

        string FilePathOfSave { get; set; }

        IList<ProjectItem> SelectedProjectItems { get; }

        bool IsValid { get; }
        bool UserForced { get; set; }
        bool Forced { get; set; }

        bool IsOldProjectFileVersion { get; }
        ProjectOptions Options { get; }
        IEnumerable<ProjectItem> AllProjectItems { get; }
        PaperSize PaperSize { get; set; }
        bool OutputNameAppendTimestamp { get; set; }

        /// <summary>
        /// IsAzure here takes no argument, while the ISQLQueryExecutor asks for the project in its
        /// own IsAzure(IProject).
        /// </summary>
        bool IsAzure { get; }
        ISQLQueryExecutor SQLQueryExecutor { get; }

        event EventHandler DirtyChanged;

        /// <summary>
        /// Three overloads add an item: from server name, database and credentials; from an
        /// SQLServer; or from an IDataSource. Only the first two take savePassword.
        /// </summary>
        [DoNotCaptureVariables]
        ProjectItem AddNewProjectItem(string serverName, string databaseName, string username, string password, bool integratedSec, bool savePassword);

        [DoNotCaptureVariables]
        ProjectItem AddNewProjectItem(SQLServer sqlServer, string databaseName, bool savePassword);

        ProjectItem AddNewProjectItem(IDataSource dataSource);

        int RemoveAllProjectItems();

        ProjectItem GetItem(IDataSource datasource);
        bool IsExcluded(ProjectItem item);
        /// <summary>
        /// The IsExcluded overloads narrow step by step: a ProjectItem; a server and database,
        /// optionally within a Section; or one object, with subType defaulting to None and an
        /// optional Section.
        /// </summary>
        bool IsExcluded(string serverName, string databaseName, Section section = null);
        bool IsExcluded(string serverName, string databaseName, DatabaseObject databaseObject, SQLDocObjectType subType = SQLDocObjectType.None, Section section = null);
        void SetExclude(ProjectItem item, bool isExcluded);
        /// <summary>
        /// Exclusion is set either for a whole ProjectItem or for one object of a data source.
        /// </summary>
        void SetExclude(IDataSource datasource, DatabaseObject databaseObject, bool isExcluded);
        bool HasDatabaseObjectExclusions(ProjectItem projectItem);

        void LoadFromDisk();
        void SaveToDisk();
        
        ProjectItem GetProjectItemFromDatabaseObject(DatabaseObject dbObject);


        void ExcludeTopLevel(Section section);
        void SetProjectItems(List<ProjectItem> databaseList);
        /// <summary>
        /// This overload takes a ProjectOption, while the inherited SetOption takes a Uri. The
        /// stream API's SetProjectOption and SetGeneralOption mirror the same split.
        /// </summary>
        void SetOption(ProjectOption option, string newValue);
    }
}
