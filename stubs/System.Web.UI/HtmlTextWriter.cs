// Stand-in for System.Web.UI.HtmlTextWriter (System.Web), which .NET 10 lacks: only the members
// that 010's HTML help printer calls. It writes tags and attributes as given, straight through to
// the wrapped writer; disposing it leaves the wrapped writer open.
using System.IO;
using System.Text;

namespace System.Web.UI
{
    public class HtmlTextWriter : TextWriter
    {
        public const char TagRightChar = '>';

        private readonly TextWriter m_Writer;

        public HtmlTextWriter(TextWriter writer)
        {
            m_Writer = writer;
        }

        public override Encoding Encoding
        {
            get { return m_Writer.Encoding; }
        }

        public override void Write(char value)
        {
            m_Writer.Write(value);
        }

        public override void Write(string value)
        {
            m_Writer.Write(value);
        }

        public override void WriteLine()
        {
            m_Writer.WriteLine();
        }

        public override void Flush()
        {
            m_Writer.Flush();
        }

        /// <summary>Writes "&lt;tag", left open for attributes.</summary>
        public virtual void WriteBeginTag(string tagName)
        {
            m_Writer.Write('<');
            m_Writer.Write(tagName);
        }

        /// <summary>Writes " name="value"" inside a tag opened by WriteBeginTag.</summary>
        public virtual void WriteAttribute(string name, string value)
        {
            m_Writer.Write(' ');
            m_Writer.Write(name);
            if (value != null)
            {
                m_Writer.Write("=\"");
                m_Writer.Write(value);
                m_Writer.Write('"');
            }
        }

        public virtual void WriteFullBeginTag(string tagName)
        {
            m_Writer.Write('<');
            m_Writer.Write(tagName);
            m_Writer.Write(TagRightChar);
        }

        public virtual void WriteEndTag(string tagName)
        {
            m_Writer.Write("</");
            m_Writer.Write(tagName);
            m_Writer.Write(TagRightChar);
        }
    }
}
