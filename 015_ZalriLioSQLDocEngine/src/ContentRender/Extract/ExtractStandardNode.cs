/*
 * Builds the documentation page for one node of the database object tree: a title with breadcrumbs
 * and header text, an optional description, and a body that derived classes supply through
 * abstract members. GetContent runs the pipeline: GetContentRaw assembles title, description and
 * body, then empty sections are dropped, each section is wrapped with a title and listed in quick
 * links, a tree view is added for standard HTML output, and a ReformContent pass and a BasicStyle
 * pass run last. Static New overloads pick the concrete extractor for each node kind, and the
 * ObjectNode overload switches on object type. A family of lookup helpers scans the shared
 * NodeLookup dictionary by fully qualified name so that names in the page can become links to
 * other documented objects.
 */
using System.Collections.Generic;
using System.IO;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLDoc.Engine.Attributes;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Producer.HTML;
using ZalriLio.SQLDoc.Engine.ContentRender.Styling;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using ZalriLio.SQLDoc.Engine.Project;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    /// <summary>
    /// Base for per-node page extractors; the node is stored as the specific T but exposed through
    /// Node as the base DatabaseObjectNode, so members here only use the base type's members.
    /// </summary>
    internal abstract class ExtractStandardNode<T>
        : ExtractBase
        where T : DatabaseObjectNode
    {
        /// <summary>
        /// Assigned once in the constructor; every title, breadcrumb, link and lookup on the page
        /// is relative to this node and its DatabaseName.
        /// </summary>
        private readonly T m_Node;

        public SQLDocObjectType Type
        {
            get { return Node.ObjectType; }
        }

        public string TypeTextSingular
        {
            get { return SQLDocObjectTypeHelper.GetTextSingular(Type); }
        }

        public string TypeTextPlural
        {
            get { return SQLDocObjectTypeHelper.GetTextPlural(Type); }
        }

        /// <summary>
        /// Image file name is the enum member name plus a suffix, so Table gives "Table32.png";
        /// derived classes override this when the icon does not follow that pattern.
        /// </summary>
        public virtual string TypeImage
        {
            get { return Type + "32.png"; }
        }

        public DatabaseObjectNode Node
        {
            get { return m_Node; }
        }

        public string DatabaseName
        {
            get { return Node.DatabaseName; }
        }


        /// <summary>
        /// GetContentRaw calls ExtractBody after the title and description, GetTitleName uses
        /// GetNodeTitle, and AddDescription uses GetDescription; ExtractProperties and
        /// ExtractSummaryTableProperties are left for derived classes to implement.
        /// </summary>
        public abstract void ExtractBody();
        public abstract string GetNodeTitle();
        public abstract Content GetDescription();
        public abstract void ExtractProperties();
        public abstract void ExtractSummaryTableProperties();

        protected ExtractStandardNode(RenderContext render, T node) : base(render)
        {
            m_Node = node;
        }

        /// <summary>
        /// Returns false for Unknown, None and table or view triggers and indexes, foreign keys,
        /// file groups and check constraints, and true for the listed documentable kinds; any enum
        /// value named in neither list throws, so a new SQLDocObjectType member needs a case here.
        /// </summary>
        public static bool IsValidDocObjToDocument(SQLDocObjectType objectType)
        {
            switch (objectType)
            {
                case SQLDocObjectType.Unknown:
                case SQLDocObjectType.None:
                case SQLDocObjectType.Trigger_Table:
                case SQLDocObjectType.Index_Table:
                case SQLDocObjectType.ForeignKey_Table:
                case SQLDocObjectType.FileGroup:
                case SQLDocObjectType.CheckConstraint:
                case SQLDocObjectType.Trigger_View:
                case SQLDocObjectType.Index_View:
                    return false;
                case SQLDocObjectType.Table:
                case SQLDocObjectType.StoredProcedure:
                case SQLDocObjectType.View:
                case SQLDocObjectType.Default:
                case SQLDocObjectType.FullTextCatalog:
                case SQLDocObjectType.Function_Scalar:
                case SQLDocObjectType.Role_App:
                case SQLDocObjectType.Rule:
                case SQLDocObjectType.User:
                case SQLDocObjectType.UserDefinedType:
                case SQLDocObjectType.DdlTrigger:
                case SQLDocObjectType.Assembly:
                case SQLDocObjectType.Synonym:
                case SQLDocObjectType.XmlSchemaCollection:
                case SQLDocObjectType.MessageType:
                case SQLDocObjectType.Contract:
                case SQLDocObjectType.Queue:
                case SQLDocObjectType.Service:
                case SQLDocObjectType.Route:
                case SQLDocObjectType.EventNotification:
                case SQLDocObjectType.PartitionScheme:
                case SQLDocObjectType.PartitionFunction:
                case SQLDocObjectType.Field:
                case SQLDocObjectType.Schema:
                case SQLDocObjectType.ServiceBinding:
                case SQLDocObjectType.Certificate:
                case SQLDocObjectType.SymmetricKey:
                case SQLDocObjectType.AsymmetricKey:
                case SQLDocObjectType.Permission:
                case SQLDocObjectType.FullTextStoplist:
                case SQLDocObjectType.Sequence:
                case SQLDocObjectType.SearchPropertyList:
                case SQLDocObjectType.Project:
                case SQLDocObjectType.Database:
                case SQLDocObjectType.Role_Database:
                case SQLDocObjectType.Function_Table:
                case SQLDocObjectType.Function_Aggregate:
                case SQLDocObjectType.Function_Other:
                case SQLDocObjectType.UserDefinedDataType:
                case SQLDocObjectType.UserDefinedTableType:
                    return true;
                default:
                    throw new System.ArgumentOutOfRangeException("objectType");
            }
        }

        /// <summary>
        /// The New overloads are chosen by the compile-time type of the node argument, so a node
        /// held in a variable of a base type will not reach the specific overload.
        /// </summary>
        public static ExtractProject New(RenderContext render, ProjectNode node)
        {
            return new ExtractProject(render, node);
        }

        public static ExtractServer New(RenderContext render, ServerNode node)
        {
            return new ExtractServer(render, node);
        }

        public static ExtractDatabaseCollection New(RenderContext render, DatabaseCollectionNode node)
        {
            return new ExtractDatabaseCollection(render, node);
        }

        public static ExtractDatabase New(RenderContext render, DatabaseNode node)
        {
            return new ExtractDatabase(render, node);
        }
        public static ExtractListOfObjects New(RenderContext render, TypedListNode node)
        {
            return new ExtractListOfObjects(render, node);
        }
        public static ExtractFolder New(RenderContext render, FolderNode node)
        {
            return new ExtractFolder(render, node);
        }

        /// <summary>
        /// All four function kinds share ExtractFunction, and UserDefinedType and
        /// UserDefinedDataType share ExtractUserDefinedType; kinds with no case, including Field,
        /// Project and Database that IsValidDocObjToDocument accepts, throw with the object type
        /// name as the message.
        /// </summary>
        [DoNotCaptureVariables]
        public static ExtractDatabaseObject New(RenderContext render, ObjectNode node)
        {
            switch (node.ObjectType)
            {
                case SQLDocObjectType.Table:
                    return new ExtractTable(render, node);
                case SQLDocObjectType.StoredProcedure:
                    return new ExtractStoredProcedure(render, node);
                case SQLDocObjectType.View:
                    return new ExtractView(render, node);
                case SQLDocObjectType.Default:
                    return new ExtractDefault(render, node);
                case SQLDocObjectType.FullTextCatalog:
                    return new ExtractFullTextCatalog(render, node);
                case SQLDocObjectType.Function_Scalar:
                case SQLDocObjectType.Function_Table:
                case SQLDocObjectType.Function_Aggregate:
                case SQLDocObjectType.Function_Other:
                    return new ExtractFunction(render, node);
                case SQLDocObjectType.Role_App:
                    return new ExtractRole_App(render, node);
                case SQLDocObjectType.Role_Database:
                    return new ExtractRole_Database(render, node);
                case SQLDocObjectType.Rule:
                    return new ExtractRule(render, node);
                case SQLDocObjectType.User:
                    return new ExtractUser(render, node);
                case SQLDocObjectType.UserDefinedType:
                case SQLDocObjectType.UserDefinedDataType:
                    return new ExtractUserDefinedType(render, node);
                case SQLDocObjectType.UserDefinedTableType:
                    return new ExtractUserDefinedTableType(render, node);
                case SQLDocObjectType.DdlTrigger:
                    return new ExtractDdlTrigger(render, node);
                case SQLDocObjectType.Assembly:
                    return new ExtractAssembly(render, node);
                case SQLDocObjectType.Sequence:
                    return new ExtractSequence(render, node);
                case SQLDocObjectType.Synonym:
                    return new ExtractSynonym(render, node);
                case SQLDocObjectType.XmlSchemaCollection:
                    return new ExtractXmlSchemaCollection(render, node);
                case SQLDocObjectType.MessageType:
                    return new ExtractMessageType(render, node);
                case SQLDocObjectType.Contract:
                    return new ExtractContract(render, node);
                case SQLDocObjectType.Queue:
                    return new ExtractQueue(render, node);
                case SQLDocObjectType.Service:
                    return new ExtractService(render, node);
                case SQLDocObjectType.Route:
                    return new ExtractRoute(render, node);
                case SQLDocObjectType.EventNotification:
                    return new ExtractEventNotification(render, node);
                case SQLDocObjectType.PartitionScheme:
                    return new ExtractPartitionScheme(render, node);
                case SQLDocObjectType.PartitionFunction:
                    return new ExtractPartitionFunction(render, node);
                case SQLDocObjectType.Schema:
                    return new ExtractSchema(render, node);
                case SQLDocObjectType.ServiceBinding:
                    return new ExtractServiceBinding(render, node);
                case SQLDocObjectType.Certificate:
                    return new ExtractCertificate(render, node);
                case SQLDocObjectType.SymmetricKey:
                    return new ExtractSymmetricKey(render, node);
                case SQLDocObjectType.AsymmetricKey:
                    return new ExtractAsymmetricKey(render, node);
                case SQLDocObjectType.FullTextStoplist:
                    return new ExtractFullTextStoplist(render, node);
                case SQLDocObjectType.SearchPropertyList:
                    return new ExtractSearchPropertyList(render, node);
                default:
                    throw new System.ArgumentOutOfRangeException("node", node.ObjectType.ToString());
            }
        }

        /// <summary>
        /// Each Begin is paired with an End, and the parameterless End closes the most recently
        /// opened region; the whole title stays one top-level child tagged Regions.Title, which
        /// ProcessSectionsAndAddQuickLinks looks for when placing the quick links.
        /// </summary>
        public void AddTitle()
        {
            Begin(Regions.Title);
            Add(GetTitleName());
            Begin(Regions.BreadCrumbs);
            ExtractBreadCrumbs();
            End();
            Begin(Regions.HeaderText);
            Add(GetHeaderText());
            End();
            End(Regions.Title);
        }

        /// <summary>
        /// Title is added first so it is the first top-level child, and the description goes before
        /// the body so its section precedes the body sections in the quick links.
        /// </summary>
        public override Content GetContentRaw()
        {
            AddTitle();
            AddDescription();
            ExtractBody();
            return ToContent();
        }

        /// <summary>
        /// Adds a project information section holding the project description and a headerless
        /// property table with author and created date.
        /// </summary>
        public void AddProjectDescription()
        {
            BeginSection(Sections.ProjectInformation);

            Begin(Regions.ProjectDescription);
            AddRun(Project.ProjectDescription);
            End();

            string author = Project.Author;

            Begin(Tags.HeaderlessPropertyTable);
            {
                // A null or empty author is written as a single space rather than an empty string.
                Add(Prop.DocumentAuthor, string.IsNullOrEmpty(author) ? " " : author);
                Add(Prop.Created, GetDate());
            }
            End();

            EndSection();
        }

        /// <summary>
        /// Empty sections are removed before quick links are built, so no quick link points at a
        /// section that was dropped.
        /// </summary>
        public override Content GetContent()
        {
            var result = GetContentRaw();
            result = RemoveEmptyBlocks(result);
            result = ProcessSectionsAndAddQuickLinks(result);

            // The tree view is added only for standard (unframed) HTML output.
            if (Project.OutputStyle == OutputStyle.StandardHTML)
            {
                // The tree view wraps the whole page, quick links included, and ReformContent and
                // BasicStyle below run after it, so they also apply to the tree.
                result = AddTreeView(result);
            }

            result = new ReformContent(Render, Node).Apply(result);

            result = new BasicStyle().Apply(result);
            return result;
        }

        public override Content GetFooter()
        {
            var builder = new ContentBuilder();
            Content itemCreated = builder.Tag(Tags.CreatedDate, GetDate(builder));
            Content copyright = builder.Tag(Tags.Copyright, GetCopyrightText());
            Content footerText = GetFooterText();
            Content customFooterText = builder.Tag(Tags.CustomFooterText,
                footerText.IsEmpty() ? Empty() : Content.New(new TaggedRun("Author:  ")),
                footerText);
            return builder.Tag(Tags.Footer, customFooterText, itemCreated, copyright);
        }

        /// <summary>
        /// Lays the page out as a two-cell CSS table: the left cell holds the tree with a 250px
        /// minimum width and horizontal scrolling, the right cell holds the given content. The tree
        /// comes from ExtractTreeView.GetContentRaw, so it skips that extractor's own section and
        /// styling pipeline.
        /// </summary>
        public Content AddTreeView(Content content)
        {
            var treeView = new ExtractTreeView(RenderContext, Node);
            Content tree = treeView.GetContentRaw();
            var htmlBuilder = new HTMLContentBuilder();

            htmlBuilder.Begin(Elements.BODY);
            htmlBuilder.Begin(Elements.DIV, "style", "display:table; width:100%");

            htmlBuilder.Begin(Elements.DIV, "style", "display:table-cell; vertical-align:top; min-width: 250px; overflow-x: auto;");
            htmlBuilder.Add(tree);
            htmlBuilder.End();

            htmlBuilder.Begin(Elements.DIV, "style", "display:table-cell; vertical-align:top;");
            htmlBuilder.Add(content);
            htmlBuilder.End();

            // These two Ends close the outer table DIV and the BODY; the four Begin calls need
            // exactly four matching Ends.
            htmlBuilder.End();
            htmlBuilder.End();

            return htmlBuilder.ToContent();
        }

        protected virtual Content GetHeaderText()
        {
            return Tag(Regions.HeaderText,
                Run(Project.HeaderText));
        }

        protected virtual Content GetFooterText()
        {
            if (string.IsNullOrWhiteSpace(Project.Author))
            {
                return Empty();
            }

            return Run(Project.Author);
        }

        /// <summary>
        /// Title is the icon, a single space run, then the derived class's node title.
        /// </summary>
        protected virtual Content GetTitleName()
        {
            return Tag(Tags.TitleName,
                           GetIcon(), Run(" "), Run(GetNodeTitle()));
        }

        /// <summary>
        /// Uses the TypeImage file name with the plural type name, such as the text for tables, as
        /// the image text.
        /// </summary>
        protected virtual Content GetIcon()
        {
            return Image(TypeImage, TypeTextPlural);
        }

        /// <summary>
        /// Wrapping the description in a Sections.Description tag makes it a top-level section, so
        /// it later gets a section title and a quick link; empty descriptions add nothing.
        /// </summary>
        protected virtual void AddDescription()
        {
            var description = GetDescription();
            if (!description.IsEmpty())
            {
                Add(Content.New(new TaggedBase(Sections.Description), description));
            }
        }

        /// <summary>
        /// The current node is passed with includeLink false, so the last crumb is plain text while
        /// every ancestor crumb becomes a link.
        /// </summary>
        protected virtual void ExtractBreadCrumbs()
        {
            if (Project.IncludeBreadcrumbs)
            {
                {
                    var curNode = Node;
                    if (curNode != null)
                    {
                        WalkBreadCrumbs(curNode, /*includeLink*/ false);
                    }
                }
            }
        }

        /// <summary>
        /// Square brackets are removed from the assembly name before it is cleaned further for use
        /// as a folder name; for an assembly named "[Asm]" and file "x.dll" the path is the
        /// database node's ChildPath, then "Support Files", then "Asm", then "x.dll".
        /// </summary>
        protected string GeneratePathFromRoot(ClrAssembly assembly, string fileName)
        {
            string assemblyName = assembly.FullyQualifiedName;
            assemblyName = assemblyName.Replace("[", "");
            assemblyName = assemblyName.Replace("]", "");

            return Path.Combine(Path.Combine(Path.Combine(Node.GetDatabaseNode().ChildPath, "Support Files"),
                    FileNameGenerator.RemoveNastyBitsOfFileName(assemblyName)), fileName);
        }

        /// <summary>
        /// Works in two passes over the top-level children: the first builds a quick link for every
        /// Section child, the second rebuilds each section with a title block and contents and
        /// inserts the quick links after the title.
        /// </summary>
        internal Content ProcessSectionsAndAddQuickLinks(Content node)
        {
            var builder = new ContentBuilder();
            IList<Content> children = node.Children;
            builder.Begin(Sections.QuickLinks);
            builder.Begin(Regions.QuickLinks);
            // Count is shared by both loops; because the first loop already counts sections, count
            // is above zero when the title child is reached in the second loop, even though the
            // title is normally the first child.
            int count = 0;
            foreach (Content nodeChild in children)
            {
                {
                    if (nodeChild.Tag is Section)
                    {
                        var section = (Section) nodeChild.Tag;
                        builder.Add(Content.New(LinkToSectionTag(section), builder.Run(section.Title)));
                        count = count + 1;
                    }
                }
            }
            // This End closes Regions.QuickLinks; GetEnd then closes the outer QuickLinks section
            // and returns it, and it is held in quicklinks until the title child is reached.
            builder.End();
            Content quicklinks = builder.GetEnd();
            foreach (Content child in children)
            {
                if (child.Tag is Section)
                {
                    var section = (Section) child.Tag;
                    // The URI identifies this section on this node; outside preview, a section
                    // whose inclusion option is off is skipped completely, contents included.
                    System.Uri uri = Render.UriHelper.UriForInclusion(section, Node, true);

                    if (!Render.IsPreview && !Render.Project.Options.GetInclusionValue(uri))
                        continue;

                    // Each section becomes: section tag, then a SectionTitle block holding a link
                    // target with the title text and an optional toggle, then a SectionContents
                    // block with the original children; the nested Begins are closed by the Ends
                    // that follow.
                    builder.Begin(section);
                    builder.Begin(Style.SectionTitle);
                    builder.Begin(LinkTargetSectionTag(section));
                    builder.AddRun(section.Title);
                    // Databases sections show their count after the title, so three databases give
                    // "Databases (3)".
                    if (child.Tagged is TaggedDatabasesSection)
                    {
                        var databasesSection =
                            (TaggedDatabasesSection) child.Tagged;
                        builder.Add(Run(
                            string.Format(" ({0})", databasesSection.Count)));
                    }
                    builder.End();
                    // The inclusion toggle appears only in preview, never on folder pages and
                    // never on the SectionsToInclude section itself.
                    if (Render.IsPreview && !(m_Node is FolderNode) &&
                         section != Sections.SectionsToInclude)
                    {
                        // Need to disable the ability to toggle the on/off for inclusion
                        // There are 2 reasons that this is here.
                        // 1. Not all types of nodes support globally turning on/off properties
                        //    For example if you are on the type database all objects at the type level would be turned off
                        // 2. Not all types of tiles would support globally turning on/off properties
                        //    All the "Databases" sections don't make sense to be able to toggle off
                        bool enableToggle =
                            !(m_Node.NodeType == DatabaseObjectNode.NodeTypes.Project ||
                              m_Node.NodeType == DatabaseObjectNode.NodeTypes.Server);
                        builder.Add(TaggedSectionToggle.GetSectionToggle(Render, uri, true, null, false, enableToggle));
                    }
                    builder.End();
                    builder.Begin(Style.SectionContents);
                    builder.AddRange(child.Children);
                    builder.End();
                    builder.End();
                    count = count + 1;
                }
                else
                {
                    builder.Add(child);
                }
                // Quick links go straight after the title child and only when at least one section
                // was seen.
                if (child.Tag == Regions.Title && count > 0)
                {
                    builder.Add(quicklinks);
                }
            }
            return builder.ToContent();
        }

        /// <summary>
        /// Recursion runs up to the root before adding anything, so crumbs come out in root-to-node
        /// order; the recursive calls pass true so that every ancestor is linked.
        /// </summary>
        void WalkBreadCrumbs(DatabaseObjectNode node, bool includeLink)
        {
            DatabaseObjectNode parent = node.Parent;
            if (parent != null)
            {
                WalkBreadCrumbs(parent, true);
            }

            // if we 'are' not multi-doc then we 'need not' include the breadcrumbs if we are part of that mechanism
            // additionally when we are not, so called, multi-doc we naturally do not want to crumbs leading to the project
            if (!Render.Project.IncludeCoverPage && !Render.IsPreview)
            {
                // Without a cover page and outside preview the Project crumb is always dropped,
                // and Servers, Server and Databases crumbs are dropped unless the render covers
                // several databases; for a single database the trail starts below those levels.
                switch (node.NodeType)
                {
                    case DatabaseObjectNode.NodeTypes.Project:
                        return;


                    case DatabaseObjectNode.NodeTypes.Servers:
                    case DatabaseObjectNode.NodeTypes.Server:
                    case DatabaseObjectNode.NodeTypes.Databases:
                        if (!Render.IsMultiDatabase)
                        {
                            return;
                        }
                        break;
                }
            }

            var content = Run(node.Name);
            if (includeLink)
                content = LinkTo(node, content);
            Add(content);
        }

        /// <summary>
        /// Both the link and its target are keyed by this node and the section name, so each quick
        /// link jumps to the matching section title on the same page.
        /// </summary>
        protected ITagged LinkToSectionTag(Section section)
        {
            return LinkToTag(Node, section.Name);
        }

        protected ITagged LinkTargetSectionTag(Section section)
        {
            return LinkTargetTag(Node, section.Name);
        }

        /// <summary>
        /// Maps a SQL Compare object to its documented node through NodeLookup; when the object is
        /// null or has no node, the given content is returned unlinked.
        /// </summary>
        public Content LinkToSQLCompareObject(object obj, Content content)
        {
            if (obj == null)
                return content;

            DatabaseObjectNode node = GetNodeForSQLObject(obj);

            if (node == null)
                return content;

            return LinkTo(node, content);
        }

        /// <summary>
        /// Tries every SQLDocObjectType value in enum order and links to the first match, each try
        /// scanning the whole lookup; the name is appended after "[database]." when compared, and
        /// an unmatched name is returned as plain text.
        /// </summary>
        public Content LinkToSQLCompareObjectByNameAlone(string name)
        {
            if (name == null)
                return Empty();
            foreach (SQLDocObjectType type in System.Enum.GetValues(typeof (SQLDocObjectType)))
            {
                var obj = GetSQLObjectForDatabaseQualifiedItem(name, type);
                if (obj != null)
                {
                    return LinkToSQLCompareObject(obj, Run(name));
                }
            }

            return Run(name);
        }

        /// <summary>
        /// A null name gives empty content; a name with no match of that type is returned as an
        /// unlinked run.
        /// </summary>
        public Content LinkToSQLCompareObject(string name, SQLDocObjectType type)
        {
            if (name == null)
                return Empty();
            object obj = GetSQLObjectForDatabaseQualifiedItem(name, type);

            return LinkToSQLCompareObject(obj, Run(name));
        }

        /// <summary>
        /// This and the next two methods differ only in the text shown: the object's Name, its
        /// FullyQualifiedName, or its ToString result, and each returns empty content for a null
        /// object.
        /// </summary>
        public Content LinkToSQLCompareObjectName(IDatabaseObject obj)
        {
            if (obj == null)
                return Empty();

            return LinkToSQLCompareObject(obj, Run(obj.Name));
        }

        public Content LinkToSQLCompareObjectFQN(IDatabaseObject obj)
        {
            if (obj == null)
                return Empty();

            return LinkToSQLCompareObject(obj, Run(obj.FullyQualifiedName));
        }

        public Content LinkToSQLCompareObjectToString(object obj)
        {
            if (obj == null)
                return Empty();

            return LinkToSQLCompareObject(obj, Run(obj.ToString()));
        }

        public Content LinkToSQLCompareObject(object obj, string name)
        {
            return LinkToSQLCompareObject(obj, Run(name));
        }

        /// <summary>
        /// The owner may be a schema, application role, database role or user; GetSQLObjectOfOwner
        /// tries them in that order, and the name is shown unlinked when none match.
        /// </summary>
        public Content LinkToOwner(string name)
        {
            object obj = GetSQLObjectOfOwner(name);
            return LinkToSQLCompareObject(obj, name);
        }

        /// <summary>
        /// Links through GetSQLObjectForType, which matches the name with and without a dbo schema;
        /// LinkToPartialType instead matches on short name alone.
        /// </summary>
        protected Content LinkToType(string fqn, Content content)
        {
            object obj = GetSQLObjectForType(fqn);
            return LinkToSQLCompareObject(obj, content);
        }

        protected Content LinkToPartialType(string typename, Content content)
        {
            object obj = GetSQLObjectForPartialType(typename);
            return LinkToSQLCompareObject(obj, content);
        }

        /// <summary>
        /// Returns the node stored for this SQL Compare object, or null when NodeLookup is null or
        /// has no entry for it.
        /// </summary>
        DatabaseObjectNode GetNodeForSQLObject(object sqlCompareObject)
        {
            System.Collections.Generic.Dictionary<object, DatabaseObjectNode> nodeLookup = NodeLookup;

            DatabaseObjectNode node = null;
            if (nodeLookup != null)
            {
                if (nodeLookup.ContainsKey(sqlCompareObject))
                    node = nodeLookup[sqlCompareObject];
            }

            return node;
        }

        [DoNotCaptureVariables]
        public object GetSQLObjectOfOwner(string ownerName)
        {
            // Order sets priority: a schema with the owner's name wins over a role or user with
            // the same name.
            var types = new[]
                            {
                                SQLDocObjectType.Schema,
                                SQLDocObjectType.Role_App,
                                SQLDocObjectType.Role_Database,
                                SQLDocObjectType.User
                            };

            object result = null;
            foreach (SQLDocObjectType type in types)
            {
                // The item string becomes "[db]..[owner]" after the database prefix is added; for
                // owner dbo in database Sales a schema "[Sales].[dbo]" still matches through the
                // schema rule, as it ends with ".[dbo]" and starts with "[Sales]", while the other
                // types need an exact match with that string.
                result = GetSQLObjectForDatabaseQualifiedItem(".[" + ownerName + "]", type);
                if (result != null)
                    break;
            }
            return result;
        }

        /// <summary>
        /// Prefixes "[DatabaseName]." to the given name and scans the lookup for an object of the
        /// given type with exactly that fully qualified name; schemas also match when their name
        /// ends with the given part and starts with the database prefix. Returns the lookup key,
        /// the SQL Compare object, not the node; the first match in dictionary order wins.
        /// </summary>
        public object GetSQLObjectForDatabaseQualifiedItem(string FQN, SQLDocObjectType type)
        {
            object result = null;
            System.Collections.Generic.Dictionary<object, DatabaseObjectNode> nodeLookup = NodeLookup;
            string dbFQN = string.Format("[{0}]", DatabaseName);
            string itemFQN = FQN;
            FQN = string.Format("{0}.{1}", dbFQN, itemFQN);
            if (nodeLookup != null)
            {
                foreach (var pair in nodeLookup)
                {
                    DatabaseObject dbObject = pair.Value.DatabaseObject;
                    if (dbObject.ObjectType == type)
                    {
                        if (dbObject.FullyQualifiedName == FQN ||
                            (type == SQLDocObjectType.Schema
                             && dbObject.FullyQualifiedName.EndsWith(itemFQN)
                             && dbObject.FullyQualifiedName.StartsWith(dbFQN)))
                        {
                            result = pair.Key;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Certificates are first matched by plain Name against the current object's database and
        /// the certificate itself is returned; otherwise the search falls through to the lookup
        /// with the name unchanged.
        /// </summary>
        public object GetObjectForDatabaseQualifiedItem(string FQN, SQLDocObjectType type)
        {
            if (type == SQLDocObjectType.Certificate)
            {
                var databaseObject = Node.SqlCompareObject as IDatabaseObject;
                if (databaseObject != null)
                {
                    foreach (var cert in databaseObject.Database.Certificates)
                    {
                        if (cert.Name == FQN)
                            return cert;
                    }
                }
            }

            // A partition scheme name "ps" becomes ".[ps]", giving "[db]..[ps]", and a schema name
            // "s" becomes "[s]", giving "[db].[s]"; other types must already be passed in the form
            // that follows "[db]." in their fully qualified name.
            if (type == SQLDocObjectType.PartitionScheme)
            {
                FQN = string.Format(".[{0}]", FQN);
            }
            else if(type == SQLDocObjectType.Schema)
            {
                FQN = string.Format("[{0}]", FQN);
            }

            object result = null;
            System.Collections.Generic.Dictionary<object, DatabaseObjectNode> nodeLookup = NodeLookup;
            FQN = string.Format("[{0}].{1}", DatabaseName, FQN);
            if (nodeLookup != null)
            {
                foreach (var pair in nodeLookup)
                {
                    // Unlike GetSQLObjectForDatabaseQualifiedItem, the type test here uses the
                    // node's ObjectType and there is no loose schema match.
                    if ((pair.Value.ObjectType == type && pair.Value.DatabaseObject.FullyQualifiedName == FQN))
                    {
                        result = pair.Key;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Only the three user-defined type kinds are searched; for "[T]" in database Sales both
        /// "[Sales].[T]" and "[Sales].[dbo].[T]" are accepted, so a name without a schema resolves
        /// to the dbo type.
        /// </summary>
        public object GetSQLObjectForType(string schemaQualifiedName)
        {
            object result = null;
            System.Collections.Generic.Dictionary<object, DatabaseObjectNode> nodeLookup = NodeLookup;
            string fqn1 = string.Format("[{0}].{1}", DatabaseName, schemaQualifiedName);
            string fqn2 = string.Format("[{0}].[dbo].{1}", DatabaseName, schemaQualifiedName);
            if (nodeLookup != null)
            {
                foreach (var pair in nodeLookup)
                {
                    DatabaseObject dbObject = pair.Value.DatabaseObject;
                    if (dbObject.ObjectType == SQLDocObjectType.UserDefinedDataType
                        || dbObject.ObjectType == SQLDocObjectType.UserDefinedTableType
                        || dbObject.ObjectType == SQLDocObjectType.UserDefinedType)
                    {
                        if (dbObject.FullyQualifiedName == fqn1
                            || dbObject.FullyQualifiedName == fqn2)
                        {
                            result = pair.Key;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Matches user-defined types by short name alone; a second match sets the result back to
        /// null and stops, so an ambiguous name gives no link rather than one to the wrong type.
        /// </summary>
        public object GetSQLObjectForPartialType(string typename)
        {
            System.Collections.Generic.Dictionary<object, DatabaseObjectNode> nodeLookup = NodeLookup;
            object result = null;
            if (nodeLookup != null)
            {
                int count = 0;
                foreach (var pair in nodeLookup)
                {
                    if (pair.Value.ObjectType == SQLDocObjectType.UserDefinedDataType
                        || pair.Value.ObjectType == SQLDocObjectType.UserDefinedTableType
                        || pair.Value.ObjectType == SQLDocObjectType.UserDefinedType)
                    {
                        if (pair.Value.DatabaseObject.ShortName == typename)
                        {
                            result = pair.Key;
                            count++;
                            if (count > 1)
                            {
                                result = null;
                                break;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Only top-level children are checked: non-section children are always kept, and a section
        /// is kept only if at least one of its children has content, so a section with no children
        /// at all is dropped too. The root is rebuilt with its original tag.
        /// </summary>
        Content RemoveEmptyBlocks(Content node)
        {
            var builder = new ContentBuilder();

            builder.Begin(node.Tagged);
            foreach (Content child in node.Children)
            {
                bool add = true;
                if (child.Tag.IsA(Tags.Section))
                {
                    add = false;
                    foreach (Content gchild in child.Children)
                    {
                        if (!HasEmptyContent(gchild))
                        {
                            add = true;
                            break;
                        }
                    }
                }
                if (add)
                {
                    builder.Add(child);
                }
            }
            return builder.GetEnd();
        }

        /// <summary>
        /// True only for a childless table, property table, list or dependency list; any other
        /// childless node, such as a text run, counts as content.
        /// </summary>
        bool HasEmptyContent(Content content)
        {
            if (content.Children.Count == 0)
            {
                if (content.Tag == Tags.Table ||
                    content.Tag == Tags.PropertyTable ||
                    content.Tag == Tags.List ||
                    content.Tag == Style.DependencyList)
                {
                    return true;
                }
            }
            return false;
        }

        protected virtual Content GetCopyrightText()
        {
            string copyright = Project.Copyright;
            return Run(copyright);
        }

        /// <summary>
        /// The date run is made with the caller's builder so it belongs to the footer being built
        /// there, with "Created: " before the render context's date text.
        /// </summary>
        protected virtual Content GetDate(ContentBuilder mb)
        {
            return mb.Run("Created: " + RenderContext.GetDate());
        }

    }
}
