// Stand-in for Aspose.Words' document model (a paid library, not used here): Document, its
// built-in properties, sections, page setup and paragraphs, as far as SQL Doc's Word producer
// writes them. Nothing here writes a .docx or .pdf file: Save refuses, and the producer never gets
// that far, as License.SetLicense refuses first.
using System;
using System.Collections.Generic;
using System.Text;

namespace Aspose.Words
{
    public class Document
    {
        internal readonly HashSet<string> Bookmarks = new HashSet<string>();

        public Document()
        {
            Sections.Add(new Section(this));
        }

        public BuiltInDocumentProperties BuiltInDocumentProperties { get; } = new BuiltInDocumentProperties();
        public StyleCollection Styles { get; } = new StyleCollection();
        public SectionCollection Sections { get; } = new SectionCollection();

        /// <summary>Fields keep the result they were inserted with; nothing here lays out pages to count.</summary>
        public void UpdateFields()
        {
        }

        public void Save(string fileName, Saving.SaveOptions saveOptions)
        {
            throw new NotSupportedException("Writing Word and PDF files needs Aspose.Words, which this build does not have.");
        }
    }

    public class BuiltInDocumentProperties
    {
        public string Title { get; set; }
        public string Author { get; set; }
        public string LastSavedBy { get; set; }
        public string NameOfApplication { get; set; }
        public int RevisionNumber { get; set; }
        public DateTime LastSavedTime { get; set; }
    }

    public class SectionCollection
    {
        private readonly List<Section> m_Sections = new List<Section>();

        public int Count => m_Sections.Count;

        public Section this[int index] => m_Sections[index];

        public void Add(Section section)
        {
            m_Sections.Add(section);
        }
    }

    public class Section
    {
        internal readonly List<Paragraph> Body = new List<Paragraph>();
        internal readonly Dictionary<HeaderFooterType, List<Paragraph>> HeadersFooters = new Dictionary<HeaderFooterType, List<Paragraph>>();

        public Section(Document document)
        {
        }

        public PageSetup PageSetup { get; } = new PageSetup();
    }

    /// <summary>Page width in points (1/72 inch) follows the paper size; margins are an inch.</summary>
    public class PageSetup
    {
        private PaperSize m_PaperSize;

        public PageSetup()
        {
            PaperSize = PaperSize.Letter;
        }

        public SectionStart SectionStart { get; set; }
        public double PageWidth { get; private set; }
        public double LeftMargin { get; set; } = 72;
        public double RightMargin { get; set; } = 72;

        public PaperSize PaperSize
        {
            get { return m_PaperSize; }
            set
            {
                m_PaperSize = value;
                PageWidth = WidthOf(value);
            }
        }

        private static double WidthOf(PaperSize paperSize)
        {
            switch (paperSize)
            {
                case PaperSize.A3: return 841.9;
                case PaperSize.A4: return 595.3;
                case PaperSize.A5: return 419.55;
                case PaperSize.B4: return 728.5;
                case PaperSize.B5: return 515.9;
                case PaperSize.Executive: return 522.0;
                case PaperSize.Folio: return 612.0;
                case PaperSize.Ledger: return 1224.0;
                case PaperSize.Legal: return 612.0;
                case PaperSize.Quarto: return 609.45;
                case PaperSize.Statement: return 396.0;
                case PaperSize.Tabloid: return 792.0;
                default: return 612.0;
            }
        }
    }

    public class Paragraph
    {
        internal readonly StringBuilder Text = new StringBuilder();

        internal Paragraph(ParagraphFormat format)
        {
            ParagraphFormat = format;
        }

        public ParagraphFormat ParagraphFormat { get; }
    }
}
