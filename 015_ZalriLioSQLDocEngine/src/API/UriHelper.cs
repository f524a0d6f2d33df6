/*
 * Builds and parses the URIs that address a documentation project: project options, servers,
 * database collections, databases, objects inside them, and the selection ("inclusion") URIs under
 * project/selections/. Each address is resolved against UriBase, so each relative piece must end
 * in '/' for the next piece to land beneath it rather than replace its last segment. Database and
 * object names pass through En, which brackets and URL-encodes them, and Decode reverses that when
 * a name is read back out of a path. Paths below a database come from GetTreePath, which walks a
 * DatabaseObjectNode up through its parents and turns each one into a segment via NameForUri.
 * Collection names and project options each have a builder and a matching parser
 * (GetCollectionName/TryGetCollectionType, UriForProjectOption/GetProjectOption) whose strings
 * correspond.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Text.RegularExpressions;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.Project;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using ZalriLio.SQLDoc.Engine.ContentRender;

namespace ZalriLio.SQLDoc.Engine.API
{
	/// <summary>
	/// A utility class for constructing and manipulating <see cref="Uri"/>s.
	/// </summary>
	public class UriHelper
	{
        /// <summary>
        /// Matches a whole string wrapped in one pair of square brackets; the greedy group keeps
        /// any inner brackets, so "[[x]]" yields "[x]".
        /// </summary>
        private static readonly Regex s_BracketedNameRegex = new Regex(@"^\[(.*)\]$", RegexOptions.Compiled);

		private static Uri LeaveDotsAndSlashesEscaped(Uri uri)
		{
			// Null passes through, which lets UriForInclusion(string, DatabaseObject, Section)
			// forward the null returned when no object-type node is found.
			if (uri == null)
				return null;

			// Uri on .NET keeps an escaped '/' escaped in the path, and En wraps every name in
			// brackets, so an escaped dot never forms a "." or ".." segment of its own: a fresh Uri
			// from OriginalString keeps each encoded name as one segment.
			return new Uri(uri.OriginalString);
		}

        public UriHelper(Uri uriBase = null)
        {
            UriBase = uriBase ?? new Uri("http://sqldoc/");
        }

        public Uri UriBase { get; }

        /// <summary>
        /// Reverses En: URL-decodes (turning '+' back into a space), then strips one outer bracket
        /// pair, e.g. "%5bMy+Db%5d" → "[My Db]" → "My Db". Input without brackets is returned only
        /// URL-decoded.
        /// </summary>
        public static string Decode(string input)
        {
            // "Uri.UnescapeDataString" does *not* properly unescape escaped binary strings in Url paths, it leaves
            // them as escaped ASCII, which means that database names containing special characters are cut off
            // at their first escaped ASCII non-printable character.
            // "HttpUtility.UrlDecode" does correctly decode the binary string.
            input = HttpUtility.UrlDecode(input);

            var m = s_BracketedNameRegex.Match(input);
            if (m.Success)
            {
                input = m.Groups[1].Value;
            }

            return input;
        }

        /// <summary>
        /// Maps one plural path segment to the object type its collection holds. "triggers" and
        /// "indexes" need parentType Table or View and throw ArgumentException for any other
        /// parent, including the default None, instead of returning false.
        /// </summary>
        public static bool TryGetCollectionType(string name, out SQLDocObjectType collectionType, SQLDocObjectType parentType = SQLDocObjectType.None)
        {
            switch (name)
            {
                // A bare "functions" segment is taken as the scalar functions collection.
                case "functions":
                    collectionType = SQLDocObjectType.Function_Scalar;
                    return true;
                case "approles":
                    collectionType = SQLDocObjectType.Role_App;
                    return true;
                case "dbroles":
                    collectionType = SQLDocObjectType.Role_Database;
                    return true;
                case "triggers":
                    switch (parentType)
                    {
                        case SQLDocObjectType.Table:
                            collectionType = SQLDocObjectType.Trigger_Table;
                            return true;
                        case SQLDocObjectType.View:
                            collectionType = SQLDocObjectType.Trigger_View;
                            return true;
                        default:
                            throw new ArgumentException("trigger collection with unrecognised parent type " + parentType);
                    }
                case "indexes":
                    switch (parentType)
                    {
                        case SQLDocObjectType.Table:
                            collectionType = SQLDocObjectType.Index_Table;
                            return true;
                        case SQLDocObjectType.View:
                            collectionType = SQLDocObjectType.Index_View;
                            return true;
                        default:
                            throw new ArgumentException("index collection with unrecognised parent type " + parentType);
                    }
                case "foreignkeys":
                    collectionType = SQLDocObjectType.ForeignKey_Table;
                    return true;
                // Under a Function_Table parent, "fields" means the function's parameters.
                case "fields":
                    if (parentType == SQLDocObjectType.Function_Table)
                    {
                        collectionType = SQLDocObjectType.Parameter;
                        return true;
                    }
                    collectionType = SQLDocObjectType.Field;
                    return true;
                default:
                    // Any other name is treated as an enum member name plus a trailing 's':
                    // "tables" → "table" → Table, parsed case-insensitively. Database and Project
                    // are refused even when they parse. An empty name makes Substring throw and a
                    // null name throws on Length; both are caught and give None and false.
                    bool success;
                    try
                    {
                        if (Enum.TryParse(name.Substring(0, name.Length - 1), true, out collectionType))
                        {
                            success = (collectionType != SQLDocObjectType.Database && collectionType != SQLDocObjectType.Project);
                        }
                        else
                        {
                            success = false;
                        }
                    }
                    catch (Exception)
                    {
                        collectionType = SQLDocObjectType.None;
                        success = false;
                    }

                    return success;
            }
        }

        /// <summary>
        /// Folder names must match a SQLDocFolderType member name, ignoring case; unlike
        /// TryGetCollectionType, no plural 's' is stripped.
        /// </summary>
        public static bool TryGetFolderType(string folderName, out SQLDocFolderType folderType)
        {
            return Enum.TryParse(folderName, true, out folderType);
        }

        /// <summary>
		/// Get the <see cref="SQLDocObjectType"/> that is represented by the given collection name. Used to
		/// determine the nature of a collection (folder) by its <see cref="Uri"/>. 
		/// </summary>
		/// <param name="name">The last component of a collection URI.</param>
		/// <param name="objectType">The type of collection (if it is recognised).</param>
		/// <returns>Whether the collection was recognised.</returns>
        public static bool TryGetCollectionType(string[] name, out SQLDocObjectType objectType)
        {
            objectType = SQLDocObjectType.None;

            if (name.Length == 0)
            {
                return false;
            }
            // A single segment goes to the string overload with parentType None, so a lone
            // "triggers" or "indexes" throws ArgumentException there.
            if (name.Length == 1)
            {
                return TryGetCollectionType(name[0], out objectType);
            }
            // Two or more segments are rejoined and matched against the multi-level names
            // GetCollectionName produces, e.g. ["tables","triggers"] → "tables/triggers" →
            // Trigger_Table. Three or more segments never match and give false.
            var urlForm = string.Join("/", name);
            if (objectType == SQLDocObjectType.None)
            {
                switch (urlForm)
                {
                    case "functions/scalar":
                        objectType = SQLDocObjectType.Function_Scalar;
                        break;
                    case "functions/table":
                        objectType = SQLDocObjectType.Function_Table;
                        break;
                    case "functions/aggregate":
                        objectType = SQLDocObjectType.Function_Aggregate;
                        break;
                    case "functions/other":
                        objectType = SQLDocObjectType.Function_Other;
                        break;
                    case "roles/application":
                        objectType = SQLDocObjectType.Role_App;
                        break;
                    case "roles/database":
                        objectType = SQLDocObjectType.Role_Database;
                        break;
                    case "tables/triggers":
                        objectType = SQLDocObjectType.Trigger_Table;
                        break;
                    case "views/triggers":
                        objectType = SQLDocObjectType.Trigger_View;
                        break;
                    case "tables/indexes":
                        objectType = SQLDocObjectType.Index_Table;
                        break;
                    case "views/indexes":
                        objectType = SQLDocObjectType.Index_View;
                        break;
                    case "tables/foreignkeys":
                        objectType = SQLDocObjectType.ForeignKey_Table;
                        break;
                    default:
                        objectType = SQLDocObjectType.None;
                        break;
                }
            }

            return objectType != SQLDocObjectType.None;
        }


		/// <summary>
		/// Get the collection name that is represented by the given <see cref="SQLDocObjectType"/>. This is
		/// a <see cref="Uri"/> component containing any number of directories. Used to construct the
		/// <see cref="Uri"/> for a particular collection.
		/// </summary>
		/// <param name="type">The type of collection to get the name of.</param>
		/// <returns>The collection name.</returns>
        public static string GetCollectionName(SQLDocObjectType type)
        {
            switch (type)
            {
                case SQLDocObjectType.Function_Scalar:
                    return "functions/scalar";
                case SQLDocObjectType.Function_Table:
                    return "functions/table";
                case SQLDocObjectType.Function_Aggregate:
                    return "functions/aggregate";
                case SQLDocObjectType.Function_Other:
                    return "functions/other";
                case SQLDocObjectType.Role_App:
                    return "roles/application";
                case SQLDocObjectType.Role_Database:
                    return "roles/database";
                // Table and view triggers (and indexes below) share one name, so mapping back
                // needs the parent's type, which TryGetCollectionType takes as parentType.
                case SQLDocObjectType.Trigger_Table:
                case SQLDocObjectType.Trigger_View:
                    return "triggers";
                case SQLDocObjectType.Index_Table:
                case SQLDocObjectType.Index_View:
                    return "indexes";
                case SQLDocObjectType.ForeignKey_Table:
                    return "foreignkeys";
                // Other types use their lower-cased enum name plus 's', e.g. Table → "tables",
                // which the default branch of TryGetCollectionType undoes by dropping the last
                // character.
                default:
                    return type.ToString().ToLower() + "s";
            }
        }

        /// <summary>
        /// Gives the path segment a tree node contributes when GetTreePath builds a path; a
        /// Databases node gives two segments at once.
        /// </summary>
        public static string NameForUri(DatabaseObjectNode node)
        {
            switch (node.NodeType)
            {
                case DatabaseObjectNode.NodeTypes.Databases:
                    // The embedded '/' survives because GetTreePathString joins and trims segments
                    // without splitting them.
                    return "databases/" + ((DatabaseCollectionNode) node).Collection.ToString().ToLower();
                case DatabaseObjectNode.NodeTypes.Database:
                    // Database and object names are bracketed and encoded, so characters such as
                    // '/' or spaces stay inside one segment.
                    return En(node.Name);
                case DatabaseObjectNode.NodeTypes.DatabaseObject:
                    return En(node.Name);
                case DatabaseObjectNode.NodeTypes.ObjectType:
                case DatabaseObjectNode.NodeTypes.Folder:
                    switch (node.ObjectType)
                    {
                        // Function and role subtypes give only their last word; beneath a parent
                        // whose segment is "functions" or "roles", the path reads e.g.
                        // "functions/scalar", the form GetCollectionName returns.
                        case SQLDocObjectType.Function_Scalar:
                            return "scalar";                        
                        case SQLDocObjectType.Function_Table:
                            return "table";
                        case SQLDocObjectType.Function_Aggregate:
                            return "aggregate";
                        case SQLDocObjectType.Function_Other:
                            return "other";
                        case SQLDocObjectType.Role_App:
                            return "application";
                        case SQLDocObjectType.Role_Database:
                            return "database";
                        case SQLDocObjectType.Trigger_Table:                        
                        case SQLDocObjectType.Trigger_View:
                            return "triggers";                        
                        case SQLDocObjectType.Index_Table:
                        case SQLDocObjectType.Index_View:
                            return "indexes";                        
                        case SQLDocObjectType.ForeignKey_Table:
                            return "foreignkeys";                        
                        // Other folders and type nodes use their display name lower-cased with
                        // spaces removed, e.g. "Stored Procedures" → "storedprocedures".
                        default:
                            return node.Name.ToLower().Replace(" ", "");
                    }
                default:
                    // Any other node type, such as Project, Servers or Server, goes to
                    // Aver.NotReached, after which "xx" is returned.
                    Aver.NotReached();
                    return "xx";
            }
        }

        /// <summary>
        /// Exact, case-sensitive comparison, so "Master" counts as a user database; the result
        /// picks the "system" or "user" segment for database URIs.
        /// </summary>
        public static bool IsSystemDatabase(string databaseName)
        {
            return new[] { "master", "msdb", "model", "tempdb" }.Any(db => db == databaseName);
        }

        /// <summary>
        /// Depth-first search below a Database or Folder node for the first ObjectType node of the
        /// given type; Select with FirstOrDefault stops at the first match. Any other node kind met
        /// during the search, such as DatabaseObject, reaches Aver.NotReached, so the searched tree
        /// should hold only databases, folders and object-type nodes. Returns null when nothing
        /// matches.
        /// </summary>
        public static DatabaseObjectNode FindObjectTypeNode(DatabaseObjectNode root, SQLDocObjectType type)
        {
            switch (root.NodeType)
            {
                case DatabaseObjectNode.NodeTypes.Database:
                case DatabaseObjectNode.NodeTypes.Folder:
                    return root.Nodes.Select(n => FindObjectTypeNode(n, type)).FirstOrDefault(found => found != null);
                case DatabaseObjectNode.NodeTypes.ObjectType:
                    if (root.ObjectType != type)
                        return null;

                    return root;
                default:
                    Aver.NotReached();
                    return null;
            }
        }

        public System.Uri UriForErrorSubmission()
        {
            return new Uri(UriBase, @"submiterror/");
        }

        /// <summary>
        /// Compares only scheme and host, with ordinal case-sensitive string.Equals; port and path
        /// are ignored, so any path on the same host counts as related.
        /// </summary>
        public bool IsRelatedUri(Uri uri)
        {
            return uri.Scheme.Equals(UriBase.Scheme) && uri.Host.Equals(UriBase.Host);
        }

        public bool IsResourceUri(Uri uri)
        {
            if (!IsRelatedUri(uri))
                return false;

            var components = LocalPathAfterBase(uri).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            return components.Length > 1 && components[0] == "resources";
        }

        /// <summary>
        /// Inverse of UriForProjectOption: the parts after "project/" are rejoined with a trailing
        /// '/', e.g. ["footer","date","format"] → "footer/date/format/" → FooterDateFormat. An
        /// empty trailing element would produce "//" and fail to match; unknown paths throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static ProjectOption GetProjectOption(string[] uriParts)
        {
            switch (string.Join("/",uriParts) + @"/")
            {
                case @"outputstyle/selected/":
                    return ProjectOption.OutputStyle;
                case @"outputpath/":
                    return ProjectOption.OutputPath;
                case @"outputname/":
                    return ProjectOption.OutputName;
                case @"outputstyle/word/pagesize/":
                    return ProjectOption.WordPaperSize;
                case @"outputname/addtimestamp/":
                    return ProjectOption.OutputNameAppendTimestamp;
                case @"name/":
                    return ProjectOption.Name;
                case @"author/":
                    return ProjectOption.Author;
                case @"description/":
                    return ProjectOption.Description;
                case @"logo/":
                    return ProjectOption.LogoUri;
                case @"cover/include/":
                    return ProjectOption.IncludeCover;
                case @"header/include/":
                    return ProjectOption.IncludeHeader;
                case @"header/text/":
                    return ProjectOption.HeaderText;
                case @"header/breadcrumbs/include/":
                    return ProjectOption.HeaderIncludeBreadcrumbs;
                case @"footer/include/":
                    return ProjectOption.IncludeFooter;
                case @"footer/text/":
                    return ProjectOption.FooterText;
                case @"footer/date/include/":
                    return ProjectOption.FooterDateInclude;
                case @"footer/date/format/":
                    return ProjectOption.FooterDateFormat;
                case @"footer/copyright/text/":
                    return ProjectOption.CopyrightText;
                case @"footer/copyright/link/":
                    return ProjectOption.CopyrightLink;
                case @"toc/populate/":
                    return ProjectOption.PopulateTOC;
                case @"server_alias/":
                    return ProjectOption.ServerAlias;
                default:
                    throw new ArgumentOutOfRangeException("uriParts");
            }
        }

        /// <summary>
        /// Brackets the name and URL-encodes it, e.g. "a b" → "%5ba+b%5d"; '/' becomes %2f, so a
        /// name never splits into several path segments.
        /// </summary>
        internal static string En(string input)
        {
            return HttpUtility.UrlEncode(string.Format("[{0}]", input));
        }

        public Uri UriForDatabaseCollection(string serverName, DatabaseCollection collection)
        {
            // Gives "databases/{collection lower-cased}/" under the base.
            return LeaveDotsAndSlashesEscaped(new Uri(UriBase, string.Format(@"databases/{0}/", collection.ToString().ToLower())));
        }

        public Uri UriForDatabase(string serverName, string databaseName, bool expand = false)
        {
            var isSystem = IsSystemDatabase(databaseName);
            // Builds "databases/{system|user}/{En(name)}/", e.g. "databases/system/%5bmaster%5d/",
            // adding "?expand=true" after the slash when asked. The trailing '/' lets callers
            // resolve tree paths beneath the database instead of replacing its name segment.
            return LeaveDotsAndSlashesEscaped(new Uri(UriBase, string.Format(@"databases/{0}/{1}/{2}", GetDatabaseCollectionName(isSystem), En(databaseName), (expand == true) ? "?expand=true" : "")));
        }

        /// <summary>
        /// Finds where the type's node sits in InclusionOption.DatabaseTree and appends that tree
        /// path to the database URI. If no node has that type, GetTreePath(null) is empty,
        /// GetTreePathString gives "", and the database URI itself comes back.
        /// </summary>
        public Uri UriForCollectionInDatabase(string databaseName, SQLDocObjectType collectionType)
        {
            var node = FindObjectTypeNode(InclusionOption.DatabaseTree, collectionType);
            var pathForNode = GetTreePathString(GetTreePath(node));
            var serverDatabaseUri = UriForDatabase("", databaseName);
            var uri = new Uri(serverDatabaseUri, pathForNode);
            return LeaveDotsAndSlashesEscaped(uri);
        }

        /// <summary>
        /// Same as UriForCollectionInDatabase but locates a folder node; an unknown folder type
        /// likewise yields the database URI.
        /// </summary>
        public Uri UriForFolderInDatabase(string databaseName, SQLDocFolderType folderType)
        {
            var node = FindFolderNode(InclusionOption.DatabaseTree, folderType);
            var pathForNode = GetTreePathString(GetTreePath(node));
            var serverDatabaseUri = UriForDatabase("", databaseName);
            var uri = new Uri(serverDatabaseUri, pathForNode);
            return LeaveDotsAndSlashesEscaped(uri);
        }
        
        /// <summary>
        /// The object's encoded name follows its type's tree path, so a type path "tables/" and
        /// object "Orders" give ".../tables/%5bOrders%5d/".
        /// </summary>
        public Uri UriForObject(string databaseName, SQLDocObjectType objectType, string objectName)
        {
            var node = FindObjectTypeNode(InclusionOption.DatabaseTree, objectType);
            var pathForNode = GetTreePathString(GetTreePath(node));
            var serverDatabaseUri = UriForDatabase("", databaseName);
            var uri = new Uri(serverDatabaseUri, string.Format("{0}{1}/", pathForNode, En(objectName)));
            return LeaveDotsAndSlashesEscaped(uri);
        }

        /// <summary>
        /// Chooses the address by node kind. Folder, type and object nodes use their own ancestors,
        /// with GetTreePath stopping at the database node, below the database URI taken from
        /// obj.DatabaseName. Unlisted kinds throw ArgumentOutOfRangeException.
        /// </summary>
        public Uri UriForObject(DatabaseObjectNode obj)
        {
            switch (obj.NodeType)
            {
                case DatabaseObjectNode.NodeTypes.Project:
                    return UriForProject();
                case DatabaseObjectNode.NodeTypes.Servers:
                    return new Uri(UriBase, @"servers/");
                case DatabaseObjectNode.NodeTypes.Server:
                    // A server node maps to the same "databases/" address as UriForServer.
                    return UriForServer();
                case DatabaseObjectNode.NodeTypes.Databases:
                    return UriForDatabaseCollection(obj.ServerName, ((DatabaseCollectionNode)obj).Collection);
                case DatabaseObjectNode.NodeTypes.Database:
                    return UriForDatabase("", obj.Name);
                case DatabaseObjectNode.NodeTypes.Folder:
                case DatabaseObjectNode.NodeTypes.ObjectType:
                case DatabaseObjectNode.NodeTypes.DatabaseObject:
                    {
                        var serverDatabaseUri = UriForDatabase("", obj.DatabaseName);
                        var pathForNode = GetTreePathString(GetTreePath(obj));
                        var uri = new Uri(serverDatabaseUri, pathForNode);
                        return LeaveDotsAndSlashesEscaped(uri);
                    }
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Sub-objects sit one collection level under their owner, e.g. an Index_Table named IX1
        /// adds "indexes/%5bIX1%5d/". The owner URI ends in '/', so this is appended rather than
        /// replacing its last segment.
        /// </summary>
        public Uri UriForSubObject(DatabaseObjectNode dbo, SQLDocObjectType subobjectType, string subobjectName)
        {
            var uri = new Uri(UriForObject(dbo), string.Format(@"{0}/{1}/", GetCollectionName(subobjectType), En(subobjectName)));
            return LeaveDotsAndSlashesEscaped(uri);
        }

        /// <summary>
        /// Database root for selection URIs:
        /// "project/selections/databases/{system|user}/{En(name)}/", the same layout as
        /// UriForDatabase but under InclusionBase.
        /// </summary>
        public Uri InclusionBaseForDatabase(string databaseName)
        {
            var isSystem = IsSystemDatabase(databaseName);
            return LeaveDotsAndSlashesEscaped(new Uri(InclusionBase(), string.Format(@"databases/{0}/{1}/", GetDatabaseCollectionName(isSystem), En(databaseName))));
        }

        /// <summary>
        /// Project-wide selection: "project/selections/include/", or
        /// "project/selections/sections/{name}/include/" for a section.
        /// </summary>
        public Uri UriForInclusion(Section section = null)
        {
            return new Uri(InclusionBase(), string.Format(@"{0}/", SectionInclude(section)));
        }
        
        public Uri UriForInclusion(DatabaseCollection collection, Section section = null)
        {
            return LeaveDotsAndSlashesEscaped(new Uri(InclusionBase(), string.Format(@"databases/{0}/{1}/", collection.ToString().ToLower(), SectionInclude(section))));
        }

        /// <summary>
        /// Selection of one object type across databases: the type's tree path with no database
        /// segment, e.g. "project/selections/functions/scalar/include/". GetSectionsInclude already
        /// ends in '/', so none is added here.
        /// </summary>
        public Uri UriForInclusion(SQLDocObjectType objectType, Section section = null)
        {
            var node = FindObjectTypeNode(InclusionOption.DatabaseTree, objectType);
            var treePath = GetTreePath(node);
            return new Uri(InclusionBase(), string.Format("{0}{1}", GetTreePathString(treePath), GetSectionsInclude(section, null)));
        }

        public Uri UriForInclusion(string databaseName, Section section = null)
        {
            return LeaveDotsAndSlashesEscaped(new Uri(InclusionBaseForDatabase(databaseName), SectionInclude(section) +"/"));
        }

        /// <summary>
        /// Delegates with no property. An unknown type gives an empty tree path and so the
        /// database-level include URI.
        /// </summary>
        public Uri UriForInclusion(string databaseName, SQLDocObjectType objectType, Section section = null)
        {
            var node = FindObjectTypeNode(InclusionOption.DatabaseTree, objectType);
            return UriForInclusion(section, null, databaseName, node);
        }

        /// <summary>
        /// Returns null when the tree has no node of this type; the DatabaseObject overload passes
        /// that null on.
        /// </summary>
        public Uri UriForInclusion(string databaseName, SQLDocObjectType objectType, string objectName, Section section = null)
        {
            var node = FindObjectTypeNode(InclusionOption.DatabaseTree, objectType);
            if (node == null)
            {
                return null;
            }
            var pathForNode = GetTreePathString(GetTreePath(node));
            // Layout: database base, type path, encoded name, then "include/" or
            // "sections/{name}/include/" with a closing '/'.
            return LeaveDotsAndSlashesEscaped(new Uri(InclusionBaseForDatabase(databaseName), string.Format("{0}{1}/{2}/", pathForNode, En(objectName), SectionInclude(section))));
        }

        public Uri UriForInclusion(string databaseName, SQLDocFolderType folderType, Section section = null)
        {
            // A null from FindFolderNode gives an empty path and so the database-level include
            // URI.
            var node = FindFolderNode(InclusionOption.DatabaseTree, folderType);
            var pathForNode = GetTreePathString(GetTreePath(node));
            return LeaveDotsAndSlashesEscaped(new Uri(InclusionBaseForDatabase(databaseName), string.Format("{0}{1}/", pathForNode, SectionInclude(section))));
        }

        /// <summary>
        /// Dispatches on the option's level to the internal builders, passing Section and Property
        /// so a property-specific "sections/{name}/{prop}/include/" suffix can result. Unknown
        /// levels throw ArgumentOutOfRangeException.
        /// </summary>
        public Uri UriForInclusion(InclusionOption option)
        {
            switch (option.Level)
            {
                case OptionLevel.Project:
                    return UriForInclusion(option.Section, option.Property, option.PositionInTree);
                case OptionLevel.DatabaseCollection:
                    return UriForInclusion(option.Section, option.Property, option.DatabaseCollection, option.PositionInTree);
                case OptionLevel.Database:
                    // A named object adds its encoded name after the tree path.
                    if (option.ObjectName != null)
                    {
                        return UriForInclusion(option.Section, option.Property, option.DatabaseName, option.PositionInTree, option.ObjectName);
                    }
                    return UriForInclusion(option.Section, option.Property, option.DatabaseName, option.PositionInTree);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// These public wrappers pass a null property, so only section-level or plain include
        /// suffixes result.
        /// </summary>
        public Uri UriForInclusion(Section section, DatabaseObjectNode positionInTree, bool includeDatabase)
        {
            return UriForInclusion(section, null, positionInTree, includeDatabase);
        }

        public Uri UriForInclusion(Section section, DatabaseObjectNode positionInTree)
        {
            return UriForInclusion(section, null, positionInTree);
        }

        public Uri UriForInclusion(Section section, DatabaseCollection collection, DatabaseObjectNode positionInTree)
        {
            return UriForInclusion(section, null, collection, positionInTree);
        }

        public Uri UriForInclusion(string databaseName, DatabaseObject dbo, Section section = null)
        {
            return LeaveDotsAndSlashesEscaped(UriForInclusion(databaseName, dbo.ObjectType, dbo.DisplayName, section));
        }

        /// <summary>
        /// Each option lives at a fixed path under "project/"; GetProjectOption maps the same paths
        /// back.
        /// </summary>
        public Uri UriForProjectOption(ProjectOption projectOption)
        {
            var project = new Uri(UriBase, "project/");
            switch (projectOption)
            {
                case ProjectOption.OutputStyle:
                    return new Uri(project, "outputstyle/selected/");
                case ProjectOption.OutputPath:
                    return new Uri(project, "outputpath/");
                case ProjectOption.OutputName:
                    return new Uri(project, "outputname/");
                case ProjectOption.WordPaperSize:
                    return new Uri(project, "outputstyle/word/pagesize");
                case ProjectOption.OutputNameAppendTimestamp:
                    return new Uri(project, "outputname/addtimestamp/");
                case ProjectOption.Name:
                    return new Uri(project, "name/");
                case ProjectOption.Author:
                    return new Uri(project, "author/");
                case ProjectOption.Description:
                    return new Uri(project, "description/");
                case ProjectOption.LogoUri:
                    return new Uri(project, "logo/");
                case ProjectOption.IncludeCover:
                    return new Uri(project, "cover/include/");
                case ProjectOption.IncludeHeader:
                    return new Uri(project, "header/include/");
                case ProjectOption.HeaderText:
                    return new Uri(project, "header/text/");
                case ProjectOption.HeaderIncludeBreadcrumbs:
                    return new Uri(project, "header/breadcrumbs/include/");
                case ProjectOption.IncludeFooter:
                    return new Uri(project, "footer/include/");
                case ProjectOption.FooterText:
                    return new Uri(project, "footer/text/");
                case ProjectOption.FooterDateInclude:
                    return new Uri(project, "footer/date/include/");
                case ProjectOption.FooterDateFormat:
                    return new Uri(project, "footer/date/format/");
                case ProjectOption.CopyrightText:
                    return new Uri(project, "footer/copyright/text/");
                case ProjectOption.CopyrightLink:
                    return new Uri(project, "footer/copyright/link/");
                case ProjectOption.PopulateTOC:
                    return new Uri(project, "toc/populate/");
                case ProjectOption.ServerAlias:
                    return new Uri(project, "server_alias/");
                default:
                    throw new ArgumentOutOfRangeException("projectOption");
            }
        }

        public Uri UriForProject()
        {
			return new Uri(UriBase, @"project/");
        }

        public Uri UriForServer()
        {
			return new Uri(UriBase, @"databases/");
        }

        /// <summary>
        /// Strips the base path by length only, e.g. base "/" and path "/databases/user/x/" give
        /// "databases/user/x/". The prefix is not compared, and IsRelatedUri checks only scheme and
        /// host. A path shorter than the base's makes Remove throw ArgumentOutOfRangeException.
        /// </summary>
        public string LocalPathAfterBase(Uri uri)
        {
            var basePath = UriBase.AbsolutePath;
            return uri.AbsolutePath.Remove(0, basePath.Length);
        }
        /// <summary>
        /// Needs at least "databases/{collection}/{name}": "databases/user/%5bDb%5d/" qualifies,
        /// "databases/user/" does not.
        /// </summary>
        public bool IsDatabaseOrDatabaseObjectUri(Uri uri)
        {
            if (!IsRelatedUri(uri))
                return false;

            var components = LocalPathAfterBase(uri).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            return components.Length >= 3 && components[0] == "databases";
        }

        /// <summary>
        /// The third segment is the encoded database name; AbsolutePath keeps it escaped, so Decode
        /// turns "%5bDb%5d" back into "Db". Returns null for any other URI.
        /// </summary>
        public string GetDatabaseName(Uri uri)
        {
            if (!IsDatabaseOrDatabaseObjectUri(uri))
                return null;

            return Decode(LocalPathAfterBase(uri).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)[2]);
        }

        /// <summary>
        /// Object-level selection with the database written explicitly:
        /// "databases/{system|user}/{En(db)}/{tree path}{En(object)}/{suffix}". GetTreePath stops
        /// before the database node, so it is not repeated.
        /// </summary>
        internal Uri UriForInclusion(Section section, Prop property, string databaseName, DatabaseObjectNode positionInTree, string objectName)
        {
            var treePath = GetTreePath(positionInTree);
            return new Uri(InclusionBase(), string.Format("databases/{0}/{1}/{2}{3}/{4}", GetDatabaseCollectionName(IsSystemDatabase(databaseName)), En(databaseName), GetTreePathString(treePath), En(objectName), GetSectionsInclude(section, property)));
        }

        /// <summary>
        /// Database-collection selection: "databases/{collection}/", then the tree path and suffix.
        /// With an empty tree path this is "databases/{collection}/include/".
        /// </summary>
        internal Uri UriForInclusion(Section section, Prop property, DatabaseCollection databaseCollection, DatabaseObjectNode positionInTree)
        {
            var treePath = GetTreePath(positionInTree);
            return new Uri(InclusionBase(), string.Format("databases/{0}/{1}{2}", databaseCollection.ToString().ToLower(), GetTreePathString(treePath), GetSectionsInclude(section, property)));
        }

        internal Uri UriForInclusion(Section section, Prop property, string databaseName, DatabaseObjectNode positionInTree)
        {
            var treePath = GetTreePath(positionInTree);
            return new Uri(InclusionBase(), string.Format("databases/{0}/{1}/{2}{3}", GetDatabaseCollectionName(IsSystemDatabase(databaseName)), En(databaseName), GetTreePathString(treePath), GetSectionsInclude(section, property)));
        }

        /// <summary>
        /// The database goes into the path only when positionInTree has a database node that itself
        /// has a parent, i.e. it sits inside a larger tree. GetTreePath then also pushes the
        /// ancestors above it up to the server, such as a Databases node's
        /// "databases/{collection}".
        /// </summary>
        internal Uri UriForInclusion(Section section, Prop property, DatabaseObjectNode positionInTree)
        {
            var db = positionInTree != null ? positionInTree.GetDatabaseNode() : null;
            var includeDatabase = db != null && db.Parent != null;

            return UriForInclusion(section, property, positionInTree, includeDatabase);
        }

        internal Uri UriForInclusion(Section section, Prop property, DatabaseObjectNode positionInTree, bool includeDatabase)
        {
            // The path is written straight after InclusionBase, so with includeDatabase false it
            // is relative to the project selections root.
            var treePath = GetTreePath(positionInTree, includeDatabase: includeDatabase);
            return new Uri(InclusionBase(), string.Format("{0}{1}", GetTreePathString(treePath), GetSectionsInclude(section, property)));
        }

        private static string GetDatabaseCollectionName(bool isSystem)
        {
            return isSystem ? "system" : "user";
        }

        /// <summary>
        /// No trailing slash, so callers append "/"; GetSectionsInclude is the variant that ends in
        /// '/' and can add a property.
        /// </summary>
        private static string SectionInclude(Section section)
        {
            return section == null ? "include" : string.Format("sections/{0}/include", section.Name);
        }

        /// <summary>
        /// Children are searched before this node's kind is checked. A matching folder still
        /// returns itself ahead of any match below it. Type and object nodes end the search with
        /// null, and unknown node kinds throw ArgumentOutOfRangeException.
        /// </summary>
        private static DatabaseObjectNode FindFolderNode(DatabaseObjectNode root, SQLDocFolderType folderType)
        {
            var foundChild = root.Nodes.Select(n => FindFolderNode(n, folderType)).FirstOrDefault(found => found != null);
            switch (root.NodeType)
            {
                case DatabaseObjectNode.NodeTypes.Project:
                case DatabaseObjectNode.NodeTypes.Servers:
                case DatabaseObjectNode.NodeTypes.Server:
                case DatabaseObjectNode.NodeTypes.Databases:
                case DatabaseObjectNode.NodeTypes.Database:
                    return foundChild;
                case DatabaseObjectNode.NodeTypes.Folder:
                    if (((FolderNode)root).FolderType == folderType)
                        return root;

                    return foundChild;
                case DatabaseObjectNode.NodeTypes.ObjectType:
                case DatabaseObjectNode.NodeTypes.DatabaseObject:
                    return null;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private static string GetSectionsInclude(Section section, Prop property)
        {
            if (section != null)
            {
                // Names are inserted without encoding, e.g. section "General" and property
                // InternalName "width" give "sections/General/width/include/".
                return property != null ? string.Format("sections/{0}/{1}/include/", section.Name, property.InternalName) : string.Format("sections/{0}/include/", section.Name);
            }

            return "include/";
        }

        /// <summary>
        /// Returns "" for an empty or blank path, because All is true for an empty list. Otherwise
        /// joins with '/', trims outer slashes and adds one: ["functions","scalar"] →
        /// "functions/scalar/". The trailing '/' lets a name or include suffix follow directly.
        /// </summary>
        private static string GetTreePathString(List<string> treePath)
        {
            if (treePath.All(string.IsNullOrWhiteSpace))
                return "";

            return string.Join("/", treePath).Trim('/') + "/";
        }

        private Uri InclusionBase()
        {
            // Root of every selection URI.
            return new Uri(UriBase, "project/selections/");
        }

        /// <summary>
        /// Walks parents upward, pushing each node's segment. It stops, without pushing, at a
        /// server node (unless includeServer), a database node (unless includeDatabase), the
        /// project node or the InclusionOption.DatabaseTree root. Stack enumeration yields the last
        /// push first, so pushing "scalar" then "functions" gives ["functions","scalar"]. A null
        /// position gives an empty list.
        /// </summary>
        private List<string> GetTreePath(DatabaseObjectNode positionInTree, bool includeServer = false, bool includeDatabase = false)
        {
            var pathStack = new Stack<string>();
            while (positionInTree != null)
            {
                if ((positionInTree is ServerNode && !includeServer) || (positionInTree is DatabaseNode && !includeDatabase) || positionInTree.NodeType == DatabaseObjectNode.NodeTypes.Project || positionInTree == InclusionOption.DatabaseTree)
                    break;

                pathStack.Push(NameForUri(positionInTree));
                positionInTree = positionInTree.Parent;
            }

            return pathStack.ToList();
        }
    }
}
