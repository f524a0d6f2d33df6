/*
 * Builds a fixed tree of tag labels. The root tags, such as Structural, Model, Region,
 * HTMLSpecific, Section and NotInPreview, are created with no parent. Every other tag is derived
 * from an existing one through New, which passes the receiving tag to the Label base as its
 * parent. Static readonly fields are initialized in textual order, so a tag can only be derived
 * from one declared above it. Moving a parent below its children would call New on a null field
 * and make the type fail to initialize.
 */
namespace ZalriLio.SQLDoc.Engine.ContentRender.Tagging
{
   internal class Tags : Label
   {
      public Tags(string name) : base(name) { }
      /// <summary>
      /// This constructor is public, so code outside this list can also create a tag under any
      /// existing tag.
      /// </summary>
      public Tags(Tags parent, string name) : base(parent, name) { }
      /// <summary>
      /// This is an instance method, so a child is written as parent.New(name). For example,
      /// Table.New("Headerless") gives HeaderlessTable with Table as its parent.
      /// </summary>
      public Tags New(string name)
      {
         return new Tags(this, name);
      }
      public static readonly Tags Structural = new Tags("Structural");
      public static readonly Tags Model = new Tags("Model");
      public static readonly Tags Region = new Tags("Region");
      public static readonly Tags HTMLSpecific = new Tags("HTMLSpecific");

      public static readonly Tags Prop = Model.New("Prop");

      /// <summary>
      /// Section and NotInPreview are roots of their own rather than children of Structural or
      /// Model, and every Section label is given the Section tag.
      /// </summary>
      public static readonly Tags Section = new Tags("Section");
      public static readonly Tags NotInPreview = new Tags("NotInPreview");

      public static readonly Tags Empty = Structural.New("Empty");
      public static readonly Tags Group = Structural.New("Group");
      public static readonly Tags LinkTarget = Structural.New("LinkTarget");
      public static readonly Tags LinkSource = Structural.New("LinkSource");
      /// <summary>
      /// This tag sits two levels deep: its parent is LinkSource, whose parent is Structural.
      /// </summary>
      public static readonly Tags LinkSourceExternal = LinkSource.New("LinkSourceExternal");
      public static readonly Tags List = Structural.New("List");

      public static readonly Tags Table = Structural.New("Table");
      public static readonly Tags HeaderlessTable = Table.New("Headerless");
      public static readonly Tags ProcessedTable = Table.New("ProcessedTable");
      /// <summary>
      /// This tag sits three levels below Structural, through Table and then ProcessedTable.
      /// </summary>
      public static readonly Tags OptionsSummaryTable = ProcessedTable.New("OptionsSummaryTable");

      public static readonly Tags Row = Structural.New("Row");
      public static readonly Tags HeaderRow = Row.New("HeaderRow");
      public static readonly Tags InvisibleHeaderRow = Row.New("InvisibleHeaderRow");
      public static readonly Tags SpanningRow = Row.New("SpanningRow");

      public static readonly Tags Run = Structural.New("Run");
      public static readonly Tags Raw = Structural.New("Raw");
      public static readonly Tags Image = Structural.New("Image");
      public static readonly Tags Code = Structural.New("Code");

      public static readonly Tags Footer = Structural.New("Footer");

      public static readonly Tags EditIcon = Structural.New("EditIcon");
      public static readonly Tags EditableDescription = Structural.New("EditableDescription");
      public static readonly Tags SectionToggle = Structural.New("SectionToggle");
      public static readonly Tags BreadcrumbToggle = Structural.New("BreadcrumbToggle");
      public static readonly Tags DateDropdown = Structural.New("DateDropdown");

      public static readonly Tags Yes = Model.New("Yes");
      public static readonly Tags No = Model.New("No");
		public static readonly Tags ScriptTag = Model.New("ScriptTag");

		/// <summary>
		/// A tag's name can differ from its field name: this one is "Title name", and Doc below is
		/// "document".
		/// </summary>
		public static readonly Tags TitleName = Model.New("Title name");

      public static readonly Tags Doc = Model.New("document");

      public static readonly Tags Script = Model.New("Script");
      public static readonly Tags ScriptEncrypted = Model.New("ScriptEncrypted");

      public static readonly Tags PropertyTable = Model.New("PropertyTable");
      /// <summary>
      /// This tag is a direct child of Model, whereas HeaderlessTable hangs under Table.
      /// </summary>
      public static readonly Tags HeaderlessPropertyTable = Model.New("HeaderlessPropertyTable");
      public static readonly Tags AttributeTable = PropertyTable.New("AttributeTable");

      /// <summary>
      /// Footer is declared above, so it is already initialized when these children are created
      /// from it.
      /// </summary>
      public static readonly Tags CreatedDate = Footer.New("CreatedDate");
      public static readonly Tags Copyright = Footer.New("Copyright");
      public static readonly Tags CustomFooterText = Footer.New("CustomFooterText");

      public static readonly Tags HTMLHeader = HTMLSpecific.New("HTMLHeader");
      /// <summary>
      /// The field is HTMLElement, but the tag's name is "Elements".
      /// </summary>
      public static readonly Tags HTMLElement = HTMLSpecific.New("Elements");
      public static readonly Tags HTMLStylesheet = HTMLSpecific.New("HTMLStylesheet");
      public static readonly Tags HTMLScript = HTMLSpecific.New("HTMLScript");
      public static readonly Tags HTMLImage = HTMLSpecific.New("HTMLImage");
   }
}
