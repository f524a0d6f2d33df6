using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Producer.Markdown
{
    /// <summary>
    /// Writes Markdown text. Each block or inline element takes an action that writes its
    /// contents; what the action writes is collected first and then put in the element's form.
    /// </summary>
    internal class MarkdownFormatter
    {
        private const string c_EscapedCharacters = "\\`*_[]|<>";

        private readonly Stack<StringBuilder> m_Buffers = new Stack<StringBuilder>();
        private bool m_InCode;

        public MarkdownFormatter()
        {
            Begin();
        }

        /// <summary>
        /// Starts a new document, dropping anything written before.
        /// </summary>
        public void Begin()
        {
            m_Buffers.Clear();
            m_Buffers.Push(new StringBuilder());
            m_InCode = false;
        }

        public override string ToString()
        {
            return m_Buffers.Last().ToString();
        }

        /// <summary>
        /// Text is escaped so that it shows as written, except inside a script block.
        /// </summary>
        public void Text(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            if (m_InCode)
            {
                Current.Append(text);
                return;
            }
            foreach (char c in text)
            {
                if (c_EscapedCharacters.IndexOf(c) >= 0)
                {
                    Current.Append('\\');
                }
                Current.Append(c);
            }
        }

        public void H1(Action contents)
        {
            Heading(1, contents);
        }

        public void H2(Action contents)
        {
            Heading(2, contents);
        }

        public void H4(Action contents)
        {
            Heading(4, contents);
        }

        public void H6(Action contents)
        {
            Heading(6, contents);
        }

        public void Paragraph(Action contents)
        {
            string text = Capture(contents).Trim();
            if (text.Length > 0)
            {
                Block(text);
            }
        }

        /// <summary>
        /// A list item's further lines are indented under its first.
        /// </summary>
        public void ListItem(Action contents)
        {
            string text = Capture(contents).Trim();
            StartLine();
            Current.Append("- ").Append(text.Replace("\n", "\n  ")).Append('\n');
        }

        public void Separator()
        {
            Block("---");
        }

        public void Emphasis(Action contents)
        {
            string text = Capture(contents).Trim();
            if (text.Length > 0)
            {
                Current.Append('*').Append(text).Append('*');
            }
        }

        /// <summary>
        /// An HTML anchor that links within the page can point at.
        /// </summary>
        public void LinkTarget(string name, Action contents)
        {
            Current.Append("<a name=\"").Append(name).Append("\"></a>");
            contents();
        }

        /// <summary>
        /// With no text the link shows its own address.
        /// </summary>
        public void Link(string link, Action contents)
        {
            string text = Capture(contents).Trim();
            string target = (link ?? string.Empty).Replace(" ", "%20");
            Current.Append('[').Append(text.Length > 0 ? text : target).Append("](").Append(target).Append(')');
        }

        public void Image(string altText, string path)
        {
            Current.Append("![").Append(altText).Append("](").Append((path ?? string.Empty).Replace(" ", "%20")).Append(')');
        }

        /// <summary>
        /// A fenced code block in the given language ("" for none); its text is not escaped.
        /// </summary>
        public void Script(string language, Action contents)
        {
            bool wasInCode = m_InCode;
            m_InCode = true;
            string text = Capture(contents).Trim('\r', '\n');
            m_InCode = wasInCode;
            Block("```" + language + "\n" + text + "\n```");
        }

        /// <summary>
        /// The first row is the header. Each cell is kept on one line, its line breaks written as
        /// &lt;br&gt;, and short rows are padded to the widest.
        /// </summary>
        public void Table(IEnumerable<IEnumerable<Action>> rows)
        {
            List<List<string>> cells = rows.Select(row => row.Select(cell => Cell(Capture(cell))).ToList()).ToList();
            int columns = cells.Count == 0 ? 0 : cells.Max(row => row.Count);
            if (columns == 0)
            {
                return;
            }

            var table = new StringBuilder();
            for (int i = 0; i < cells.Count; i++)
            {
                var row = cells[i];
                while (row.Count < columns)
                {
                    row.Add(string.Empty);
                }
                table.Append("| ").Append(string.Join(" | ", row)).Append(" |\n");
                if (i == 0)
                {
                    table.Append('|').Append(string.Concat(Enumerable.Repeat(" --- |", columns))).Append('\n');
                }
            }
            Block(table.ToString().TrimEnd('\n'));
        }

        private StringBuilder Current
        {
            get { return m_Buffers.Peek(); }
        }

        private void Heading(int level, Action contents)
        {
            string text = Capture(contents).Trim().Replace("\r", string.Empty).Replace("\n", " ");
            if (text.Length > 0)
            {
                Block(new string('#', level) + " " + text);
            }
        }

        private static string Cell(string text)
        {
            return text.Trim().Replace("\r", string.Empty).Replace("\n\n", "<br>").Replace("\n", "<br>");
        }

        private string Capture(Action contents)
        {
            var buffer = new StringBuilder();
            m_Buffers.Push(buffer);
            try
            {
                contents();
            }
            finally
            {
                m_Buffers.Pop();
            }
            return buffer.ToString();
        }

        private void StartLine()
        {
            if (Current.Length > 0 && Current[Current.Length - 1] != '\n')
            {
                Current.Append('\n');
            }
        }

        /// <summary>
        /// A block stands apart from what comes before and after it by a blank line.
        /// </summary>
        private void Block(string text)
        {
            StartLine();
            int length = Current.Length;
            if (length > 0 && !(length > 1 && Current[length - 2] == '\n'))
            {
                Current.Append('\n');
            }
            Current.Append(text).Append("\n\n");
        }
    }
}
