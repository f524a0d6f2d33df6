/*
 * Holds the colours, style names, heading identifiers and padding values the Word producer refers
 * to, and installs matching styles into an Aspose.Words Document. initializeStyles delegates to
 * initializeCharacterStyles. That method sets up Normal, adds title and cover-page styles, creates
 * or updates the named text and table styles, and registers one "Script."-prefixed character style
 * per script token kind. GetStyle builds those same prefixed names from a ScriptTag, so both must
 * keep the same prefix.
 */
using System.Drawing;
using Aspose.Words;
using ZalriLio.SQLDoc.Engine.ContentRender.ColourCoder;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Producer.Word
{
    class WordStyles
    {
        public static Color TitleBoxBgColor = Color.FromArgb(230, 230, 230);
        public static Color ScriptBoxBgColor = Color.WhiteSmoke;
        public static Color HeaderRowBgColor = Color.FromArgb(243, 243, 243);
        public static Color RowABgColor = Color.White;
        /// <summary>
        /// Static initializers run in textual order, so this field and TableHorizontalDividerColor
        /// must stay below the fields they copy; placed above them, they would read Color.Empty.
        /// Alternate rows share the header shading.
        /// </summary>
        public static Color RowBBgColor = HeaderRowBgColor;
        public static Color LinkColor = Color.Blue;
        public static Color TableBorderColor = Color.FromArgb(128, 128, 128);
        public static Color TableVerticalDividerColor = Color.FromArgb(192, 192, 192);
        public static Color TableHorizontalDividerColor = TableVerticalDividerColor;
        
        public const string Normal = "Normal";
        public const string BreadCrumb = "Bread Crumb Header";
        public const string Description = "Description";
        public const string DescriptionInTable = "DescriptionInTable";
        public const string TableDefault = "Table - Default";
        public const string TableHeader = "Table - Header";
        public const string TableNames = "Table - Names";
        public const string SectionTitleParagraph = "Block Title Paragraph";
        public const string Header = "Header";
        /// <summary>
        /// Headings[n - 1] is Heading n, for n from 1 to 9.
        /// </summary>
        public static readonly StyleIdentifier[] Headings = new[]
                                                                {
                                                                    StyleIdentifier.Heading1,
                                                                    StyleIdentifier.Heading2,
                                                                    StyleIdentifier.Heading3,
                                                                    StyleIdentifier.Heading4,
                                                                    StyleIdentifier.Heading5, 
                                                                    StyleIdentifier.Heading6,
                                                                    StyleIdentifier.Heading7,
                                                                    StyleIdentifier.Heading8,
                                                                    StyleIdentifier.Heading9
                                                                };
        public const string MainTitle = "Main Title";
        public const string SubTitle = "Sub Title";
        public const string CoverPageProperty = "Cover Page Property";
        public const string CoverPage_ProjectName = "Project Name";
        public const string CoverPage_Databases = "Database List";
        public const string CoverPage_Details = "Details";
        public const double TableLeftPadding = 5.4;
        public const double TableRightPadding = 5.4;

        public static void initializeStyles(Document d)
        {
            initializeCharacterStyles(d);
        }

        /// <summary>
        /// Sizes and spacing are in points, the unit Aspose.Words uses for these properties.
        /// MainTitle and SubTitle name Normal as their base, so they inherit its Arial font and
        /// spacing unless overridden.
        /// </summary>
        public static void initializeCharacterStyles(Document d)
        {
            d.Styles[Normal].Font.Name = "Arial";
            d.Styles[Normal].ParagraphFormat.SpaceBefore = 3;
            d.Styles[Normal].ParagraphFormat.SpaceAfter = 3;
            d.Styles[Normal].Font.Size = 8;

            d.Styles.Add(StyleType.Paragraph, MainTitle);
            d.Styles[MainTitle].BaseStyleName = Normal;
            d.Styles[MainTitle].Font.Color = Color.FromArgb(204, 0, 0);
            d.Styles[MainTitle].Font.Size = 32;
            d.Styles[MainTitle].Font.Bold = true;
            // 206 points of space before pushes the main title well down the cover page.
            d.Styles[MainTitle].ParagraphFormat.SpaceBefore = 206;

            d.Styles.Add(StyleType.Paragraph, SubTitle);
            d.Styles[SubTitle].BaseStyleName = Normal;
            d.Styles[SubTitle].Font.Color = Color.FromArgb(102, 102, 102);
            d.Styles[SubTitle].Font.Size = 20;
            d.Styles[SubTitle].Font.Bold = true;

            // CoverPageProperty is a character style, so it formats runs of text inside a
            // paragraph rather than the paragraph itself.
            d.Styles.Add(StyleType.Character, CoverPageProperty);
            d.Styles[CoverPageProperty].Font.Color = Color.FromArgb(102, 102, 102);
            d.Styles[CoverPageProperty].Font.Bold = true;
            d.Styles[CoverPageProperty].Font.Size = 9;

            // From here on, each style is added only when the document lacks it; a document that
            // already defines one keeps it, and only the listed properties are overwritten.
            if (d.Styles[BreadCrumb] == null)
                d.Styles.Add(StyleType.Character, BreadCrumb);
            d.Styles[BreadCrumb].Font.Italic = true;
            d.Styles[BreadCrumb].Font.Bold = true;
            d.Styles[BreadCrumb].Font.Size = 9;
            d.Styles[BreadCrumb].Font.Color = Color.FromArgb(128, 128, 128);

            if (d.Styles[Description] == null)
                d.Styles.Add(StyleType.Character, Description);
            d.Styles[Description].Font.Size = 8;

            if (d.Styles[DescriptionInTable] == null)
                d.Styles.Add(StyleType.Character, DescriptionInTable);            
            d.Styles[DescriptionInTable].Font.Size = 8;
            d.Styles[DescriptionInTable].Font.Color = Color.FromArgb(128, 128, 128);
            d.Styles[DescriptionInTable].Font.Italic = true;

            if (d.Styles[TableDefault] == null)
                d.Styles.Add(StyleType.Character, TableDefault);
            d.Styles[TableDefault].Font.Size = 8;
            d.Styles[TableDefault].Font.Bold = false;

            if (d.Styles[TableHeader] == null)
                d.Styles.Add(StyleType.Character, TableHeader);            
            d.Styles[TableHeader].Font.Size = 8;
            d.Styles[TableHeader].Font.Bold = true;

            if (d.Styles[TableNames] == null)
                d.Styles.Add(StyleType.Character, TableNames);
            d.Styles[TableNames].Font.Size = 8;
            d.Styles[TableNames].Font.Bold = true;

            if (d.Styles[SectionTitleParagraph] == null)
                d.Styles.Add(StyleType.Paragraph, SectionTitleParagraph);
            d.Styles[SectionTitleParagraph].ParagraphFormat.Borders.Bottom.LineStyle = LineStyle.Single;
            d.Styles[SectionTitleParagraph].ParagraphFormat.Borders.Bottom.Color = Color.FromArgb(128, 128, 128);
            d.Styles[SectionTitleParagraph].ParagraphFormat.SpaceAfter = 12;
            d.Styles[SectionTitleParagraph].ParagraphFormat.SpaceBefore = 12;
            // KeepWithNext stops a section title from ending a page apart from the content that
            // follows it.
            d.Styles[SectionTitleParagraph].ParagraphFormat.KeepWithNext = true;
            d.Styles[SectionTitleParagraph].Font.Size = 10;
            d.Styles[SectionTitleParagraph].Font.Bold = true;
            d.Styles[SectionTitleParagraph].Font.Color = Color.FromArgb(128, 128, 128);
            d.Styles[SectionTitleParagraph].Font.Name = "Arial";

            if (d.Styles[CoverPage_ProjectName] == null)
                d.Styles.Add(StyleType.Character, CoverPage_ProjectName);
            d.Styles[CoverPage_ProjectName].Font.Size = 20;
            d.Styles[CoverPage_ProjectName].Font.Bold = true;

            if (d.Styles[CoverPage_Databases] == null)
                d.Styles.Add(StyleType.Character, CoverPage_Databases);
            d.Styles[CoverPage_Databases].Font.Size = 14;
            d.Styles[CoverPage_Databases].Font.Bold = true;
            d.Styles[CoverPage_Databases].Font.Italic = true;

            if (d.Styles[CoverPage_Details] == null)
                d.Styles.Add(StyleType.Character, CoverPage_Details);
            d.Styles[CoverPage_Details].Font.Size = 12;
            d.Styles[CoverPage_Details].Font.Bold = true;

            // Creates Script.Normal in Courier New 8 with no colour assigned, because Color.Empty
            // skips the colour step.
            ColorScriptType(d, Normal, Color.Empty);
            ColorScriptType(d, "Comment", Color.Green);
            ColorScriptType(d, "Operator", Color.Gray);
            ColorScriptType(d, "Keyword", Color.Blue);
            ColorScriptType(d, "Function", Color.Magenta);
            ColorScriptType(d, "SystemView", Color.Blue);
            ColorScriptType(d, "String", Color.OrangeRed);
            ColorScriptType(d, "StoredProcedure", Color.DarkRed);
        }

        /// <summary>
        /// Copies Heading1's font size and name onto the builder's current font rather than
        /// applying the heading style, so the text that follows looks like a heading without
        /// becoming a Heading 1 paragraph.
        /// </summary>
        public static void ApplyHeading1(DocumentBuilder builder)
        {
            // Set the font name and size.
            Document d = builder.Document;
            builder.Font.Size = d.Styles[StyleIdentifier.Heading1].Font.Size;
            builder.Font.Name = d.Styles[StyleIdentifier.Heading1].Font.Name;
        }

        /// <summary>
        /// A tag named Keyword maps to Script.Keyword, the blue style created by ColorScriptType.
        /// </summary>
        internal static string GetStyle(ScriptTag tag)
        {
            return "Script." + tag.Name;
        }

        /// <summary>
        /// Adds Script.&lt;name&gt; only if missing, then always resets it to size 8 and Courier
        /// New; the colour is set only when c is not Color.Empty, so Script.Normal keeps whatever
        /// colour it inherits.
        /// </summary>
        private static void ColorScriptType(Document d, string name, Color c)
        {
            if (d.Styles["Script." + name] == null)
                d.Styles.Add(StyleType.Character, "Script." + name);
            d.Styles["Script." + name].Font.Size = 8;
            d.Styles["Script." + name].Font.Name = "courier new";
            if (c != Color.Empty)
                d.Styles["Script." + name].Font.Color = c;
        }
    }
}
