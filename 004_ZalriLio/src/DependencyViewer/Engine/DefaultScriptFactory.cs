/*
 * Produces the SQL script shown for a wrapped database object. Most object types are scripted
 * whole through the Work engine. Check constraints, foreign keys, indexes and triggers are instead
 * cut out of the script of a related table or view, using a line-matching regular expression.
 * Related tables are found by walking the wrapper's outgoing or incoming dependency collections.
 * When no script results for an encrypted view, function, procedure or trigger, an
 * ObjectEncryptedException is thrown instead of returning null.
 */
using System;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLCompare.Engine.Deployment;
using IDatabaseObject=ZalriLio.SQLCompare.Engine.IDatabaseObject;

namespace ZalriLio.DependencyViewer.Engine
{
    internal class DefaultScriptFactory : IScriptFactory
    {
        /// <summary>
        /// Resource key of the localized message format used by ThrowEncryptionException.
        /// </summary>
        private const string ERR_ENCRYPTED = "ERR_ENCRYPTED";
        
        #region "Start of class stuff"
        static ResourceManager s_Resources = new ResourceManager(typeof(DefaultScriptFactory));
        #endregion

        #region "Class constructor"
        /// <summary>
        /// Each pattern matches, case-insensitively, one line of a parent script that begins with
        /// the statement creating the child object and ends at its line break. GetObjectScript then
        /// looks for the object's short name inside that match.
        /// </summary>
        static private readonly Regex REGEX_TRIGGER = new Regex("CREATE TRIGGER[^\\n]+[\\r\\n]", RegexOptions.IgnoreCase);
        static private readonly Regex REGEX_FOREIGNKEY = new Regex("ALTER TABLE[^\\n]+ADD CONSTRAINT[^\\n]+ FOREIGN KEY[^\\n]+[\\r\\n]", RegexOptions.IgnoreCase);
        static private readonly Regex REGEX_PRIMARYKEY = new Regex("ALTER TABLE[^\\n]+ADD CONSTRAINT[^\\n]+ PRIMARY KEY[^\\n]+[\\r\\n]", RegexOptions.IgnoreCase);
        static private readonly Regex REGEX_INDEX = new Regex("CREATE[^\\n]+INDEX[^\\n]+[\\r\\n]", RegexOptions.IgnoreCase);
        static private readonly Regex REGEX_CHECKCONSTRAINT = new Regex("ALTER TABLE[^\\n]+ADD CONSTRAINT[^\\n]+ CHECK[^\\n]+[\\r\\n]", RegexOptions.IgnoreCase);
        /// <summary>
        /// Finds a line holding the batch separator GO, which marks where an extracted statement
        /// ends.
        /// </summary>
        static private readonly Regex REGEX_GO = new Regex("[\\r]?\\nGO[\\s^\\n]*\\n", RegexOptions.IgnoreCase);
        #endregion

        #region IScriptFactory Members

        /// <summary>
        /// Throws ArgumentNullException for a null wrapper. Returns null when the object yields no
        /// script and is not encrypted, including object types not listed below.
        /// </summary>
        public string GetSqlScript(IDatabaseObjectWrapper wrapper)
        {
            if (wrapper == null)
                throw new ArgumentNullException("wrapper");

            string sql = null;
            switch (wrapper.ObjectType)
            {
                case DependencyViewerObjectType.Table:					//	Table
                case DependencyViewerObjectType.StoredProcedure:	    //	StoredProcedure
                case DependencyViewerObjectType.View:					//	View
                case DependencyViewerObjectType.Default:				//	Default	
                case DependencyViewerObjectType.FullTextCatalog:		//	fulltextcatalog
                case DependencyViewerObjectType.Function:				//	Function
                case DependencyViewerObjectType.Role:					//	role
                case DependencyViewerObjectType.Rule:					//	rule
                case DependencyViewerObjectType.User:					//	User
                case DependencyViewerObjectType.UserDefinedType:		//	UDT
                case DependencyViewerObjectType.DdlTrigger:             //  DdlTrigger
                case DependencyViewerObjectType.Assembly:               //  Assembly
                case DependencyViewerObjectType.Synonym:                //  Synonym
                case DependencyViewerObjectType.XmlSchemaCollection:    //  Schema Collection
                case DependencyViewerObjectType.MessageType:            //  Message Type
                case DependencyViewerObjectType.Contract:               //  Contract
                case DependencyViewerObjectType.Queue:                  //  Queue
                case DependencyViewerObjectType.Service:                //  Service
                case DependencyViewerObjectType.Route:                  //  Route
                case DependencyViewerObjectType.EventNotification:     //  Event Notification
                case DependencyViewerObjectType.PartitionScheme:        //  Partition Scheme
                case DependencyViewerObjectType.PartitionFunction:      //  Partition Function
                case DependencyViewerObjectType.Field:                  //  Field (Column)
                case DependencyViewerObjectType.Schema:                 //  Schema
                case DependencyViewerObjectType.ServiceBinding:         //  Service Binding
                case DependencyViewerObjectType.Certificate:            //  Certificate
                case DependencyViewerObjectType.SymmetricKey:           //  Symmetric Key
                case DependencyViewerObjectType.AsymmetricKey:          //  Asymmetric Key
                case DependencyViewerObjectType.FullTextStoplist:       //  FullTextStopList
                case DependencyViewerObjectType.Sequence:               //  Sequence
                case DependencyViewerObjectType.SearchPropertyList:     //  Search Property List
                    sql = GetSqlScript(wrapper.Object.Wrapped as IDatabaseObject);
                    break;

                case DependencyViewerObjectType.CheckConstraint:		//	CheckConstraint
                    sql = GetCheckConstraintScript(wrapper);
                    break;

                case DependencyViewerObjectType.ForeignKey:             //  ForeignKey
                    sql = GetForeignKeyScript(wrapper);
                    break;

                case DependencyViewerObjectType.Index:                  //  Index
                    sql = GetIndexScript(wrapper);
                    break;

                case DependencyViewerObjectType.Trigger:                //  Trigger
                    sql = GetTriggerScript(wrapper);
                    break;
            }

            // The encryption check runs only after scripting produced nothing, so an encrypted
            // object that still scripts is returned normally.
            if (sql == null)
            {
                switch (wrapper.ObjectType)
                {
                    case DependencyViewerObjectType.View:					//	View
                        if ((wrapper.Object.Wrapped as View).Encrypted)
                            ThrowEncryptionException(wrapper);
                        break;
					case DependencyViewerObjectType.Default:				//	Default	
						break;
                    case DependencyViewerObjectType.FullTextCatalog:		//	fulltextcatalog
						break;
                    case DependencyViewerObjectType.Function:				//	Function
						if ((wrapper.Object.Wrapped as Function).Encrypted)
                            ThrowEncryptionException(wrapper);
						break;
                    case DependencyViewerObjectType.StoredProcedure:	    //	StoredProcedure
                        if ((wrapper.Object.Wrapped as StoredProcedure).Encrypted)
                            ThrowEncryptionException(wrapper);
                        break;
                    case DependencyViewerObjectType.Trigger:                //  Trigger
                        if ((wrapper.Object.Wrapped as ZalriLio.SQLCompare.Engine.Trigger).Encrypted)
                            ThrowEncryptionException(wrapper);
                        break;
                    case DependencyViewerObjectType.DdlTrigger:             //  DdlTrigger
                        if ((wrapper.Object.Wrapped as DdlTrigger).Encrypted)
                            ThrowEncryptionException(wrapper);
                        break;

                    default:
                        break;
                }
            }

            return sql;
        }

        #endregion

        /// <summary>
        /// Scripts the object with default options. When there is more than one region, each is
        /// headed by a "-- name" line, and regions whose SQL is blank add only their header.
        /// Returns null when there are no regions or nothing was appended.
        /// </summary>
        private string GetSqlScript(IDatabaseObject dbObj)
        {
            Work work = new Work();
            Regions regions = work.ScriptObject(dbObj, Options.Default);
            if (regions.Count == 0)
                return null;
            StringBuilder sb = new StringBuilder();
            foreach (Region region in regions)
            {
                if (regions.Count > 1)
                {
                    sb.Append("-- ");
                    sb.Append(region.Name);
                    sb.Append("\n");
                }

                string script = region.SQL;
                if(script!=null && script.Trim().Length>0)
                    sb.Append(script);
            }
            if (sb.Length > 0)
                return sb.ToString();
            else
                return null;
        }

        /// <summary>
        /// Collects the targets of the owner's outgoing dependencies that have the given type. The
        /// result is always an ArrayList, which GetTargetTablesAndViews relies on when it casts it.
        /// </summary>
        private System.Collections.IList GetTargetObjects(IDatabaseObjectWrapper source, DependencyViewerObjectType targetType)
        {
            System.Collections.IList list = new System.Collections.ArrayList();

            foreach (IDependency dependency in source.OutgoingDependencies)
            {
                IDatabaseObjectWrapper target = dependency.Target;
                if(target.ObjectType==targetType)
                    list.Add(target);
            }

            return list;
        }

        private System.Collections.IList GetTargetTables(IDatabaseObjectWrapper source)
        {
            return GetTargetObjects(source, DependencyViewerObjectType.Table);
        }

        private System.Collections.IList GetTargetViews(IDatabaseObjectWrapper source)
        {
            return GetTargetObjects(source, DependencyViewerObjectType.View);
        }

        /// <summary>
        /// Tables come before views, so a table's script is searched before any view's.
        /// </summary>
        private System.Collections.IList GetTargetTablesAndViews(IDatabaseObjectWrapper source)
        {
            System.Collections.ArrayList list = GetTargetTables(source) as System.Collections.ArrayList;
            list.AddRange(GetTargetViews(source));
            return list;
        }

        /// <summary>
        /// Reverse walk over incoming dependencies, keeping sources that are tables; used for
        /// foreign keys.
        /// </summary>
        private System.Collections.IList GetSourceTables(IDatabaseObjectWrapper target)
        {
            System.Collections.IList list = new System.Collections.ArrayList();

            foreach (IDependency dependency in target.IncomingDependencies)
            {
                IDatabaseObjectWrapper source = dependency.Source;
                if(source.ObjectType==DependencyViewerObjectType.Table)
                    list.Add(source);
            }

            return list;
        }

        /// <summary>
        /// Scripts the parent table or view, then scans the regex matches in order and takes the
        /// first whose matched line contains the wrapper's short name anywhere. The result runs
        /// from the start of that line through the end of the next GO line, or to the end of the
        /// script when no GO follows. For example, a constraint line followed by a GO line yields
        /// that line plus the GO line.
        /// </summary>
        private string GetObjectScript(IDatabaseObjectWrapper wrapper, IDatabaseObjectWrapper tableWrapper, Regex regex)
        {
            if (tableWrapper == null)
                return null;

            string tableSql = GetSqlScript(tableWrapper);
            if(tableSql==null)
                return null;

            int objectLocation = -1;
            Match m = regex.Match(tableSql, 0);
            // A failed Match has Length 0, which ends the loop; the same test afterwards tells
            // whether any line matched.
            while(m!=null && m.Length>0 && objectLocation<0)
            {
                objectLocation = tableSql.IndexOf(wrapper.ShortName, m.Index, m.Length);
                if (objectLocation < 0)
                    m = regex.Match(tableSql, m.Index+m.Length);
            }
            if(m.Length==0)
                return null;

            Match end = REGEX_GO.Match(tableSql, m.Index);
            if (!end.Success)
                return tableSql.Substring(m.Index);
            else
                return tableSql.Substring(m.Index, (end.Index + end.Length) - m.Index);
        }

        /// <summary>
        /// Tries each candidate parent in list order and returns the first non-null extract, or
        /// null if none yields one.
        /// </summary>
        private string GetObjectScript(IDatabaseObjectWrapper wrapper, System.Collections.IList tableWrappers, Regex regex)
        {
            string sql = null;
            foreach (IDatabaseObjectWrapper tableWrapper in tableWrappers)
            {
                sql = GetObjectScript(wrapper, tableWrapper, regex);
                if(sql != null)
                    return sql;
            }
            return null;
        }

        private string GetCheckConstraintScript(IDatabaseObjectWrapper wrapper)
        {
            return GetObjectScript(wrapper, GetTargetTables(wrapper), REGEX_CHECKCONSTRAINT);
        }

        private string GetForeignKeyScript(IDatabaseObjectWrapper wrapper)
        {
            return GetObjectScript(wrapper, GetSourceTables(wrapper), REGEX_FOREIGNKEY);
        }

        /// <summary>
        /// Primary keys appear in the parent script as ADD CONSTRAINT ... PRIMARY KEY and other
        /// indexes as CREATE ... INDEX, so the pattern is chosen from the index's PrimaryKey flag.
        /// </summary>
        private string GetIndexScript(IDatabaseObjectWrapper wrapper)
        {
            return GetObjectScript(wrapper, GetTargetTablesAndViews(wrapper), ((wrapper.Object.Wrapped as RelationalIndex).PrimaryKey ? REGEX_PRIMARYKEY : REGEX_INDEX));
        }

        private string GetTriggerScript(IDatabaseObjectWrapper wrapper)
        {
            return GetObjectScript(wrapper, GetTargetTablesAndViews(wrapper), REGEX_TRIGGER);
        }

        /// <summary>
        /// The message is formatted from the resource with the lower-cased localized type name and
        /// the server-qualified name, and the exception carries the wrapper.
        /// </summary>
        private void ThrowEncryptionException(IDatabaseObjectWrapper wrapper)
        {
            throw new ObjectEncryptedException(string.Format(s_Resources.GetString(ERR_ENCRYPTED), ObjectTypeHelper.GetI18nTypeString(wrapper.ObjectType).ToLower(), wrapper.ServerQualifiedName), wrapper);
        }
    }
}
