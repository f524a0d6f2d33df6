/*
 * Builds a database's page: a list of documented object types, general properties, options,
 * permissions, extended properties, file information and, in preview, the section picker. Version
 * and compatibility come from the Database object. General properties, options and files come from
 * a DatabaseInfo query run once in the constructor. If that query fails, the error is logged and
 * the info-based sections are left out. When the node has no Database object, the body is empty
 * and the description becomes a link asking to show the database contents.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using log4net;
using ZalriLio.Shared.SQL.Server;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.SQLQuery;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.Descriptions;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using Prop = ZalriLio.SQLDoc.Engine.ContentRender.Tagging.Prop;
using Sections = ZalriLio.SQLDoc.Engine.ContentRender.Tagging.Sections;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
	internal class ExtractDatabase : ExtractNonDatabaseObject<DatabaseNode>, IHasExtendedProperties
	{
		private static readonly ILog s_Log = LogManager.GetLogger("ExtractDatabase");

                        
        /// <summary>
        /// Null when there is no database or the info query failed. In that case AddFileInformation
        /// and AddDatabaseOptions return early, and ExtractProperties skips the general properties.
        /// </summary>
        DatabaseInfo m_Info;
		public ExtractDatabase(RenderContext render, DatabaseNode node) : base(render, node)
		{
			m_Database = node.Database;
            if (m_Database != null)
            {
                try
                {
                    // Queried once here, so every section that needs it shares one result.
                    m_Info = Render.Project.SQLQueryExecutor.GetDatabaseInfo(Project, Node.DatabaseName);
                }
                catch (Exception e)
                {
                    s_Log.Error("Exception getting database info: ", e);
                }
            }
		}

		public ExtendedProperties ExtendedProperties
		{
			get { return m_Database == null ? null : m_Database.ExtendedProperties; }
		}
    
        public ExtendedPropertyInfo GetExtendedPropertyInfo()
		{
			// Database-level lookup: only the server and database names are passed, with no object
			// type or object names.
			return ExtendedPropertyHelper.GetExtendedPropertyInfo(ServerName, DatabaseName, SQLDocObjectType.None, null, null, SQLDocObjectType.None, null);
		}

		/// <summary>
		/// Wraps ExtractProperties in its own section and property table.
		/// </summary>
		public override void AddProperties()
		{
			BeginSection(Sections.DatabaseProperties);
			Begin(Tags.PropertyTable);
			ExtractProperties();
			End();
			EndSection();
		}
                                        
		public override void ExtractSummaryTableProperties()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override void ExtractProperties()
		{
			// Assumes a database is present; ExtractBody reaches this only after its null check.
			Database db = m_Database;
			// The server version and the database compatibility level go through the same
			// version-name mapping.
			Add(Prop.SQLServerVersion, ConvertVersionIdToString(db.ServerMajorVersion));
			Add(Prop.CompatibilityLevel, ConvertVersionIdToString(db.MajorVersion));

            
            if (m_Info != null)
            {
                foreach (var kvp in m_Info.GeneralProperties)
                {
                    // Each key is mapped to a property through Prop.GetProp, so the property set
                    // follows whatever the query returns.
                    this.Add(Prop.GetProp(kvp.Key), kvp.Value);
                }
            }
		}

		public string GetNameForFileTypeDescription(string desc)
		{
			// Known SQL Server bug. FileGroup type description = "rows".
			// HTML views and CSS output column names, so changing the column name should be safe.
			// I think  "Data" will do fine.
			if (desc == "rows")
				return "Data";
			// Other descriptions are title-cased in the current culture, so "log" becomes "Log".
			return Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(desc);
		}

		public override void ExtractBody()
		{
			if (m_Database == null)
			{
				return;
			}
			// Sections appear on the page in this order. Permissions can be excluded per server
			// and database, and file information is skipped for Azure databases.
			AddObjectTypes();
			AddProperties();
            AddDatabaseOptions();

			if (!Project.IsExcluded(Node.ServerName, Node.DatabaseName, Sections.Permissions))
			{
				AddPermissions();
			}
			AddExtendedProperties();
			if (!m_Database.IsAzure) AddFileInformation();
			AddOptions();
		}
		public override String GetNodeTitle()
		{
			return string.Format("{0} Database", DatabaseName);
		}
		protected override void AddDescription()
		{
			if (m_Database != null)
				base.AddDescription();
			else
				Add(LinkToSpecial(Render.UriHelper.UriForDatabase(Node.ServerName, Node.DatabaseName, true), "Click to show database contents",
					Run("(Show database contents)")));
		}

		protected override Content GetIcon()
		{
			return Image("ntDatabase.png", "Database");
		}

		private readonly Database m_Database;

		private string ConvertVersionIdToString(SQLVersion id)
		{
			// Unknown versions fall back to the enum name, so a version later than those listed
			// shows its identifier as is.
			switch (id)
			{
				case SQLVersion.SQLVERSION60:
					return "SQL Server 6.X";
				case SQLVersion.SQLVERSION70:
					return "SQL Server 7";
				case SQLVersion.SQLVERSION80:
					return "SQL Server 2000";
				case SQLVersion.SQLVERSION90:
					return "SQL Server 2005";
				case SQLVersion.SQLVERSION100:
					return "SQL Server 2008";
				case SQLVersion.SQLVERSION110:
					return "SQL Server 2012";
				case SQLVersion.SQLVERSION120:
					return "SQL Server 2014";
				case SQLVersion.SQLVERSION130:
					return "SQL Server 2016";
				case SQLVersion.SQLVERSION140:
					return "SQL Server 2017";
				default:
					return id.ToString();
			}
		}

        private void AddFileInformation()
		{
            if (m_Info == null) return;

			Begin(Sections.FileInformation);
            BeginTable();
            foreach (var fileInfo in m_Info.Files)
	        {
                BeginRow();
                // Logical and physical file names are trimmed of trailing spaces.
                Add(Prop.Name, fileInfo.Name.TrimEnd());
                Add(Prop.Type, GetNameForFileTypeDescription(fileInfo.TypeDesc));
                Add(Prop.FileGroup, fileInfo.FileGroupName);
                // Filestream files get no size, max size or growth. Growth also passes the
                // IsPercentGrowth flag to the formatter.
                Add(Prop.Size, fileInfo.TypeDesc == "filestream" ? null : DatabaseFileInfo.FileSizeToString(fileInfo.FileSize, false));
                Add(Prop.MaxSize, fileInfo.TypeDesc == "filestream" ? null : DatabaseFileInfo.FileSizeToString(fileInfo.MaxSize, false));
                Add(Prop.FileGrowth, fileInfo.TypeDesc == "filestream" ? null : DatabaseFileInfo.FileSizeToString(fileInfo.FileGrowth, fileInfo.IsPercentGrowth));
                Add(Prop.FileName, fileInfo.FileName.TrimEnd());
                EndRow();
	        }
			EndTable();
			EndSection();
		}

        private void AddDatabaseOptions()
		{
            if (m_Info == null) return;

			Begin(Sections.DatabaseOptions);
			Begin(Tags.PropertyTable);
            foreach (var kvp in m_Info.Options)
            {
                Add(Prop.GetProp(kvp.Key), kvp.Value);
            }
            // The first End closes the property table and the second closes the options section.
            End();

			End();
		}

		private void AddOptions()
		{
			// Only preview pages get the section picker.
			if (!IsPreview)
				return;

			BeginSection(Sections.SectionsToInclude);
			var summary = new ExtractTopLevelSummary(Render, DatabaseObjectNode.NodeTypes.Database, Node);
			Add(summary.Apply());
			EndSection();
		}

		private void AddObjectTypes()
		{
			BeginSection(Sections.ObjectTypes);
			// Copied into a list so the count can be checked before rendering.
			var objectTypes = new List<DatabaseObjectNode>(Node.ListChildrenOfThisType(DatabaseObjectNode.NodeTypes.ObjectType));
			if (objectTypes.Count > 0)
			{
				BeginList();
				foreach (DatabaseObjectNode node in objectTypes)
				{
					SQLDocObjectType type = node.ObjectType;
					// Types not available on the main index are left out, so the list can be empty
					// even when object-type children exist.
					if (type.IsAvailableOnMainIndex())
					{
						Begin();
						Add(ImageTagForType(type));
						AddRun(" ");
						Add(LinkTo(node, Run(SQLDocObjectTypeHelper.GetTextPlural(type))));
						End();
					}
				}
				End();
			}
			else
			{
				AddRun("You have not chosen to document any objects in this database");
			}
			EndSection();
		}

		private Content ImageTagForType(SQLDocObjectType type)
		{
			// The image name is the type's text form plus ".png", with the plural label as alt
			// text.
			return Image(type + ".png", SQLDocObjectTypeHelper.GetTextPlural(type));
		}
	}
}
