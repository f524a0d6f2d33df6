/*
 * Renders the shared parts of a page for a single database object, working from the object node
 * and the SQL Compare model item it wraps. ExtractBody fixes the order of the page: properties,
 * any extra sections from subclasses, parameters, permissions, extended properties, the SQL script
 * and then the uses and used-by lists. Optional sections are switched on when a subclass also
 * implements an interface such as IHasParameters or IHasDatabaseLevelPermissions, which the code
 * checks with a cast on this. Content is built by pairing Begin/End, BeginSection/EndSection and
 * BeginTable/EndTable calls, so each helper closes what it opens before it returns. Names that
 * point into other databases or servers get a prefix, so links stay clear across the whole
 * documentation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.SQLCompare.Engine.Model.DatabaseObjects.Meta;
using ZalriLio.SQLDoc.Engine.ContentRender.ColourCoder;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.Descriptions;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using ZalriLio.SQLDoc.Engine.Project;
using Index = ZalriLio.SQLCompare.Engine.Index;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
    /// <summary>
    /// Extracts content for individual pages.
    /// </summary>
    internal abstract class ExtractDatabaseObject : ExtractObject<ObjectNode>
    {
        protected ExtractDatabaseObject(RenderContext render, ObjectNode node)
            : base(render, node)
        {
        }

        /// <summary>
        /// These four lists come from the node's dependency data: internal entries are model
        /// objects, external entries are plain name strings.
        /// </summary>
        public IList<object> UsedBy { get { return Node.UsedBy.Objects; } }
        public IList<string> UsedByExternal { get { return Node.UsedBy.ExternalReferences; } }
        public IList<object> Uses { get { return Node.Uses.Objects; } }
        public IList<string> UsesExternal { get { return Node.Uses.ExternalReferences; } }

        /// <summary>
        /// A direct cast of the item, so it is null only when the item is null; an item of another
        /// non-null type would fail the cast.
        /// </summary>
        public IDatabaseObject DatabaseObject { get { return (IDatabaseObject)Item; } }

        /// <summary>
        /// Sealed so that every object's row has Name first and Description last; subclasses add
        /// their columns through ExtractExtraSummaryTableProperties, which runs between the two.
        /// </summary>
        public sealed override void ExtractSummaryTableProperties()
        {
            var databaseObject = DatabaseObject;
            string name = databaseObject.Name;

            // Roles and schemas always show the bare name; other objects with an owner show
            // "owner.name", for example "dbo.Orders".
            if (!string.IsNullOrEmpty(databaseObject.Owner) && !(databaseObject is Role) && !(databaseObject is Schema))
            {
                name = databaseObject.Owner + "." + databaseObject.Name;
            }

            Add(Prop.Name, LinkToSQLCompareObject(databaseObject, name));
            ExtractExtraSummaryTableProperties();
            Add(Prop.Description, GetDescription());
        }

        /// <summary>
        /// Picks the property label from the kind of owner the object type has: "Schema" gives
        /// Prop.Schema and "Authorization" gives Prop.Authorization. Any other result reaches
        /// Aver.NotReached, and the default Prop.Owner is kept if execution goes on.
        /// </summary>
        public virtual void ExtractOwnerProperty()
        {
            string typeofOwner = SQLDocObjectTypeHelper.GetTypeOfOwner(Type);
            Prop prop = Prop.Owner;
            if (typeofOwner.Equals("Schema"))
                prop = Prop.Schema;
            else if (typeofOwner.Equals("Authorization"))
                prop = Prop.Authorization;
            else
                Aver.NotReached();
            Add(prop, (DatabaseObject != null) ? LinkToOwner(DatabaseObject.Owner) : null);
        }

        public virtual void ExtractExtraSummaryTableProperties()
        {
        }

        public override string GetNodeTitle()
        {
            if (DatabaseObject == null)
                return "TODO";
            return DatabaseObject.FullyQualifiedName;
        }

        /// <summary>
        /// The order of these calls is the order of the sections on the page.
        /// </summary>
        public override void ExtractBody()
        {
            AddProperties();
            ExtractExtraSections();

            AddParameters();

            AddDatabaseLevelPermissions();
            AddPermissions();

            AddExtendedProperties();

            AddSQLScript();

            AddUsesAndUsedBy();
        }

        public void AddServices(Services services)
        {
            BeginSection(Sections.Services);
            BeginList();
            if (services != null)
            {
                foreach (var service in services)
                {
                    Add(LinkToSQLCompareObjectName(service));
                }
            }
            End();
            EndSection();
        }

        public void AddSQLScript()
        {
            // In preview a missing object still produces an empty SQL Script section, so the
            // section shows up in the layout; outside preview the method returns once no script
            // text is found.
            if (DatabaseObject == null && IsPreview)
            {
                BeginSection(Sections.SQLScript);
                EndSection();
                return;
            }
            string sqlScript = DocumentationEngine.GetSqlScript(DatabaseObject);

            if (string.IsNullOrEmpty(sqlScript))
                return;
            BeginSection(Sections.SQLScript);

            // A leading "****" marks an encrypted script. The four marker characters are removed
            // and the rest is added as plain text under its own property, with no colour coding.
            if (sqlScript.StartsWith("****"))
            {
                sqlScript = sqlScript.Remove(0, 4);
                Add(Prop.SQLScriptEncrypted, sqlScript);
            }
            else
            {
                Add(Prop.SQLScript, ColourCode(sqlScript));
            }

            EndSection();
        }


        /// <summary>
        /// Searches every table and view in the field's database and returns the owner only when
        /// exactly one of them holds this field; no match or more than one match gives null.
        /// </summary>
        public ViewTableSuperClass GetParentOfField(Field field)
        {
            var views = new List<ViewTableSuperClass>();
            foreach (var table in field.Database.Tables)
            {
                views.Add(table);
            }
            foreach (var view in field.Database.Views)
            {
                views.Add(view);
            }

            int count = 0;
            ViewTableSuperClass parent = null;

            foreach (var v in views)
            {
                foreach (var f in v.Fields)
                {
                    // The cast makes this a comparison between Field values, using Field's
                    // equality operator if it defines one and a reference check if it does not.
                    if ((Field)f == field)
                    {
                        count++;
                        parent = v;
                        if (count > 1)
                        {
                            break;
                        }
                    }
                }
            }
            if (count == 1)
            {
                return parent;
            }
            return null;
        }

        public virtual ExtendedPropertyInfo GetExtendedPropertyInfo()
        {
            return ExtendedPropertyHelper.GetExtendedPropertyInfo(ServerName, DatabaseName, Type, DatabaseObject,
                                                                      SQLDocObjectType.None, null);
        }

        /// <summary>
        /// A section is included unless the project lists it as excluded for this node's server,
        /// database and object.
        /// </summary>
        protected bool Include(Section section)
        {
            return !Project.IsExcluded(Node.ServerName, Node.DatabaseName, Node.DatabaseObject,
                                       SQLDocObjectType.None, section);
        }

        /// <summary>
        /// Returns null for objects that have no permissions, so callers must handle a missing
        /// list.
        /// </summary>
        protected Permissions MaybeGetPermissions()
        {
            var permissions = Item as IHasPermissions;
            if (permissions == null)
                return null;
            return permissions.Permissions;
        }

        /// <summary>
        /// Convert an arbitrary length array of bytes into 
        /// a usable string, where every byte is prefixed by
        /// a 0 if needed, starting with 0x.
        /// </summary>
        /// <param name="data">The byte data</param>
        /// <returns>A hex string</returns>
        internal static string GetThumbPrintString(ICollection<byte> data)
        {
            // Each byte is written as two lowercase hex digits after "0x", so { 0x0A, 0xFF }
            // becomes "0x0aff"; the capacity of three chars per byte is an estimate and covers the
            // prefix.
            var builder = new StringBuilder(data.Count * 3);
            builder.Append("0x");
            foreach (var by in data)
            {
                builder.Append(string.Format("{0:x2}", by));
            }
            return builder.ToString();
        }

        private void AddParameters()
        {
            // Parameters are shown only for extractors that implement IHasParameters. The section
            // and an empty table are still emitted when that interface returns a null list.
            var ihasParameters = this as IHasParameters;
            if (ihasParameters == null)
                return;

            var parameters = ihasParameters.Parameters;
            BeginSection(Sections.Parameters);
            BeginTable();
            if (parameters != null)
            {
                foreach (var param in parameters)
                {
                    BeginRow();
                    string size;
                    Content type = GetFieldType(param, out size);

                    Add(Prop.Name, param.Name);
                    Add(Prop.Datatype, type);
                    Add(Prop.MaxLength, size);
                    Add(Prop.Direction, param.IsOutput ? "Out" : "In");
                    // A parameter without a default gets a null value, which keeps the cell empty
                    // instead of hiding the column.
                    Add(Prop.Default, (param.HasDefaultValue) ? param.DefaultValue : null);
                    Add(Prop.Description, ihasParameters.GetParameterDescription(param));
                    EndRow();
                }
            }
            EndTable();
            EndSection();
        }

        /// <summary>
        /// Builds the datatype text and returns the max-length column through size. A DefinedSize
        /// of -1 means "max", a positive value is printed as it stands, and zero or other negatives
        /// leave size empty.
        /// </summary>
        private Content GetFieldType(Parameter param, out string size)
        {
            size = string.Empty;
            string typeText = param.TypeName;
            if (param.DefinedSize == -1)
            {
                size = "max";
            }
            else if (param.DefinedSize > 0)
            {
                size = param.DefinedSize.ToString();
            }
            switch (param.SqlType)
            {
                case SqlType.PartialType:
                    // Partial types return a link at once, with no size suffix, though size has
                    // already been set for the caller.
                    return LinkToPartialType(param.TypeName, Run(param.TypeName));
                case SqlType.Char:
                case SqlType.NChar:
                    typeText += string.Format("({0})", size);
                    break;
                case SqlType.Binary:
                case SqlType.VarBinary:
                    // A defined size of exactly 1 adds no suffix, so a one-byte binary shows just
                    // the type name.
                    if (param.DefinedSize != 1)
                    {
                        typeText += string.Format("({0})", size);
                    }
                    break;
                case SqlType.VarChar:
                case SqlType.NVarChar:
                    if (param.DefinedSize != 1)
                    {
                        typeText += string.Format("({0})", size);
                        if (param.DefinedSize != -1)
                        {
                            // For VarChar and NVarChar the max-length column shows twice the
                            // defined size: a DefinedSize of 50 gives the suffix "(50)" and a size
                            // of "100". A DefinedSize of -1 gives "(max)" and keeps "max".
                            size = (param.DefinedSize * 2).ToString();
                        }
                    }
                    break;
                case SqlType.DataTable:
                case SqlType.UniqueIdentifier:
                case SqlType.Xml:
                    break;
                case SqlType.Decimal:
                case SqlType.Numeric:
                    // Decimal and Numeric show precision and scale, for example "decimal(18,2)";
                    // the size from above is still returned to the caller.
                    typeText += string.Format("({0},{1})", param.Precision, param.Scale);
                    break;
                default:
                    break;
            }
            return Run(typeText);
        }

        #region Permissions
        private void AddDatabaseLevelPermissions()
        {
            var hasDlp = this as IHasDatabaseLevelPermissions;
            if (hasDlp == null)
                return;
            BeginSection(Sections.DatabaseLevelPermissions);
            var permissions = hasDlp.DatabaseLevelPermissions;
            // Uses reflection to list the class's properties whose type is
            // DatabaseLevelPermissionAction. Each is read with a null target, as a static member,
            // to get every defined action.
            var actions = from x in typeof(DatabaseLevelPermissionAction).GetProperties()
                          where x.PropertyType == typeof(DatabaseLevelPermissionAction)
                          select x;

            BeginTable();
            if (permissions != null)
            {
                foreach (PropertyInfo property in actions)
                {
                    var action = (DatabaseLevelPermissionAction)property.GetValue(null, null);

                    // The None action and actions with a value of zero are skipped, so only
                    // actions that are actually granted, denied or otherwise set get a row.
                    if (action == DatabaseLevelPermissionAction.None) continue;
                    if (permissions[action] == 0) continue;

                    BeginRow();
                    Add(Prop.Type, action.ActionString);
                    Add(Prop.Action, permissions[action].ToString());
                    EndRow();
                }
            }
            EndTable();

            EndSection();
        }
        #endregion

        #region Uses And UsedBy

        private void AddItemsFromList(IEnumerable<string> items)
        {
            foreach (string item in items)
            {
                AddRun(item);
            }
        }

        private void AddUsesAndUsedBy()
        {
            AddDependencySection(Sections.Uses, Uses, UsesExternal);
            AddDependencySection(Sections.UsedBy, UsedBy, UsedByExternal);
        }

        private void AddDependencySection(Section section, IList<object> internalDependencies,
                                          IEnumerable<string> externalDependencies)
        {
            BeginSection(section);
            Begin(Style.DependencyList);
            // The "No dependencies found" text appears only in preview when both lists are empty.
            // Outside preview the section is still emitted but left empty.
            if (!internalDependencies.Any() && !externalDependencies.Any() && IsPreview)
            {
                Add(Run("No dependencies found"));
            }
            AddSQLCompareObjectNames(internalDependencies);
            AddItemsFromList(externalDependencies);
            End();
            EndSection();
        }

        private void AddSQLCompareObjectNames(IList<object> objects)
        {
            if (objects != null && objects.Count > 0)
            {
                foreach (object o in objects)
                {
                    string name = o.ToString();
                    // Entries equal to the page's own object are skipped, so an object never lists
                    // itself as a dependency.
                    if (o.Equals(DatabaseObject))
                        continue; //Workaround for MSFT bugs 311974 and 617372 (TableType undocumented dependencies).

                    if (o is IDatabaseObject)
                    {
                        var databaseObject = o as IDatabaseObject;
                        name = databaseObject.FullyQualifiedName;

                        // Objects from another database get a "[db]." prefix, and objects from
                        // another server then get a "server." prefix in front of that. For
                        // example, dbo.T in OtherDb on another server S2 is shown as
                        // "S2.[OtherDb].dbo.T".
                        if (databaseObject.Database.Metadata.GetMetadata<DatabaseName>().Name != DatabaseName)
                            name = string.Format("[{0}].{1}", databaseObject.Database.Metadata.GetMetadata<DatabaseName>().Name, name);
                        if (databaseObject.Database.Metadata.GetMetadata<ServerName>().Name != ServerName)
                            name = string.Format("{0}.{1}", databaseObject.Database.Metadata.GetMetadata<ServerName>().Name, name);
                    }
                    else if (o is ForeignKey)
                    {
                        name = ((ForeignKey)o).Name;
                    }
                    else if (o is Index)
                    {
                        name = ((Index)o).Name;
                    }
                    else if (o is string)
                    {
                        name = o.ToString();
                    }
                    else if (o is CheckConstraint)
                    {
                        name = ((CheckConstraint)o).Name;
                    }

                    // Types with no matching branch keep their ToString text as the link label.
                    Add(LinkToSQLCompareObject(o, Run(name)));
                }
            }
        }

        #endregion

        #region Colourcode

        /// <summary>
        /// Turns the script into a single content block of runs, one per token. Whitespace is added
        /// without a tag and every other token is wrapped in the tag for its formatting type.
        /// Tokens with a negative start index or empty text are dropped. GetEnd closes the block
        /// opened by Begin and returns it.
        /// </summary>
        private Content ColourCode(string script)
        {
            Begin();
            foreach (ColoringLexer.Token token in ColoringLexer.Lex(script))
            {
                if (token.StartIndex < 0) continue;
                if (string.IsNullOrEmpty(token.Value)) continue;

                Content text = Run(token.Value);
                if (token.FormattingType == FormattingType.WhiteSpace)
                    Add(text);
                else
                    AddTag(ScriptTag.Get(token.FormattingType), text);
            }
            return GetEnd();
        }
        #endregion
    }
}
