// Stand-in for Aspose.Words' DocumentBuilder (a paid library, not used here): a cursor that
// writes text into the paragraphs of a stand-in Document, with the font, paragraph, cell and row
// formatting SQL Doc's Word producer sets. Text is kept per paragraph; no layout is done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aspose.Words.Drawing;
using Aspose.Words.Tables;

namespace Aspose.Words
{
    public class DocumentBuilder
    {
        private readonly Stack<Font> m_FontStack = new Stack<Font>();
        private readonly Stack<Table> m_Tables = new Stack<Table>();
        private Section m_Section;
        private List<Paragraph> m_Story;
        private Paragraph m_Paragraph;

        public DocumentBuilder(Document document)
        {
            Document = document;
            MoveToSection(0);
        }

        public Document Document { get; }
        public Font Font { get; private set; } = new Font();
        public CellFormat CellFormat { get; } = new CellFormat();
        public RowFormat RowFormat { get; } = new RowFormat();
        public ListFormat ListFormat { get; } = new ListFormat();
        public PageSetup PageSetup => m_Section.PageSetup;
        public ParagraphFormat ParagraphFormat => m_Paragraph.ParagraphFormat;
        public Paragraph CurrentParagraph => m_Paragraph;
        public bool IsAtStartOfParagraph => m_Paragraph.Text.Length == 0;

        public void Write(string text)
        {
            m_Paragraph.Text.Append(text);
        }

        public void Writeln(string text)
        {
            Write(text);
            InsertParagraph();
        }

        public void Writeln()
        {
            InsertParagraph();
        }

        /// <summary>Starts a new paragraph after the current one, with the same formatting.</summary>
        public Paragraph InsertParagraph()
        {
            var paragraph = new Paragraph(m_Paragraph.ParagraphFormat.Clone());
            m_Story.Insert(m_Story.IndexOf(m_Paragraph) + 1, paragraph);
            m_Paragraph = paragraph;
            return paragraph;
        }

        public void InsertBreak(BreakType breakType)
        {
            Write("\f");
        }

        /// <summary>A field shows the result it is given; the code is not evaluated.</summary>
        public void InsertField(string fieldCode, string fieldValue)
        {
            Write(fieldValue ?? String.Empty);
        }

        public void InsertTableOfContents(string switches)
        {
            InsertField("TOC " + switches, String.Empty);
        }

        public void InsertHyperlink(string displayText, string urlOrBookmark, bool isBookmark)
        {
            Write(displayText);
        }

        public void StartBookmark(string name)
        {
            Document.Bookmarks.Add(name);
        }

        public void EndBookmark(string name)
        {
            if (!Document.Bookmarks.Contains(name))
                throw new InvalidOperationException("Bookmark '" + name + "' was not started.");
        }

        /// <summary>Sized as the picture is, in points; reading it needs System.Drawing (Windows only on .NET 10).</summary>
        public Shape InsertImage(byte[] imageBytes)
        {
            using (var stream = new MemoryStream(imageBytes))
            using (var image = System.Drawing.Image.FromStream(stream))
            {
                return InsertImage(imageBytes, image.Width * 72d / image.HorizontalResolution, image.Height * 72d / image.VerticalResolution);
            }
        }

        public Shape InsertImage(string fileName, double width, double height)
        {
            return InsertImage(File.ReadAllBytes(fileName), width, height);
        }

        private Shape InsertImage(byte[] imageBytes, double width, double height)
        {
            // U+FFFC (object replacement) marks where the picture stands in the text.
            Write("\uFFFC");
            return new Shape(imageBytes, width, height);
        }

        public Table StartTable()
        {
            var table = new Table();
            m_Tables.Push(table);
            return table;
        }

        /// <summary>Each cell's text goes into a paragraph of its own.</summary>
        public void InsertCell()
        {
            if (m_Tables.Count == 0)
                throw new InvalidOperationException("InsertCell needs StartTable first.");
            InsertParagraph();
        }

        public void EndRow()
        {
            if (m_Tables.Count == 0)
                throw new InvalidOperationException("EndRow needs StartTable first.");
        }

        public Table EndTable()
        {
            var table = m_Tables.Pop();
            InsertParagraph();
            return table;
        }

        public void PushFont()
        {
            m_FontStack.Push(Font.Clone());
        }

        public void PopFont()
        {
            Font = m_FontStack.Pop();
        }

        /// <summary>Moves to the start of the section's body, giving an empty body its first paragraph.</summary>
        public void MoveToSection(int sectionIndex)
        {
            m_Section = Document.Sections[sectionIndex];
            MoveToStory(m_Section.Body, first: true);
        }

        /// <summary>Moves to the end of the current section's header or footer, making it when missing.</summary>
        public void MoveToHeaderFooter(HeaderFooterType headerFooterType)
        {
            if (!m_Section.HeadersFooters.TryGetValue(headerFooterType, out var story))
            {
                story = new List<Paragraph>();
                m_Section.HeadersFooters.Add(headerFooterType, story);
            }
            MoveToStory(story, first: false);
        }

        /// <summary>Moves to the end of a paragraph already in the document.</summary>
        public void MoveTo(Paragraph paragraph)
        {
            for (var i = 0; i < Document.Sections.Count; i++)
            {
                var section = Document.Sections[i];
                var story = new[] { section.Body }.Concat(section.HeadersFooters.Values).FirstOrDefault(s => s.Contains(paragraph));
                if (story != null)
                {
                    m_Section = section;
                    m_Story = story;
                    m_Paragraph = paragraph;
                    return;
                }
            }
            throw new ArgumentException("The paragraph is not in this document.", nameof(paragraph));
        }

        private void MoveToStory(List<Paragraph> story, bool first)
        {
            if (story.Count == 0)
                story.Add(new Paragraph(new ParagraphFormat()));
            m_Story = story;
            m_Paragraph = first ? story[0] : story[story.Count - 1];
        }
    }
}
