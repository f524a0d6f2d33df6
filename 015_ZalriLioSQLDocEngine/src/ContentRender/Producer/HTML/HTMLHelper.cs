using System.Text;
using System.Web;
using System.IO;
using System;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Producer.HTML
{
    static class HTMLHelper
    {
        public static string EscapeWithBreakingSpaces(string text, bool useXMLTags)
        {
            // Turns every second space of a run into &nbsp;, so a run of spaces keeps its width
            // but the line can still wrap there.
            return EscapeWithLineEndings(text, useXMLTags).Replace("  ", " &nbsp;").Replace("&nbsp; ", "&nbsp;&nbsp;");
        }

        public static string EscapeWithNonBreakingSpaces(string text, bool useXMLTags)
        {
            return EscapeWithLineEndings(text, useXMLTags).Replace("  ", "&nbsp;&nbsp;").Replace("&nbsp; ", "&nbsp;&nbsp;");
        }

        internal static string Path2URL(string path)
        {
            if (string.IsNullOrEmpty(path)) return string.Empty;

            if (Path.IsPathRooted(path))
            {
                path = "file:///" + path;
            }
            path = path.Replace(@"\", "/");
            path = path.Replace(" ", "%20");
            return path;
        }

        internal static string Escape(string input)
        {
            // Encode first, then turn characters above 127 into numeric entities, so the output is
            // plain ASCII. A surrogate pair becomes two separate entities.
            char[] chars = HttpUtility.HtmlEncode(input).ToCharArray();

            StringBuilder sb = new StringBuilder(chars.Length);
            for(int i = 0; i<chars.Length; ++i )
            {
                if(chars[i] > 127)
                {
                    // convert chars > 127 to a numeric html entity, e.g. 
                    // 'é' turns into "&#233;"
                    sb.Append("&#" + (int)chars[i] + ";");
                    continue;
                }
                sb.Append(chars[i]);
            }
            return sb.ToString();
        }

        internal static string EscapeWithLineEndings(string input, bool useXMLTags)
        {
            // Tabs are expanded before newlines are replaced, and \r is removed last, so a CRLF
            // becomes one break.
            return Escape(input)
                .Replace("\t", "    ")                 // tabs to spaces
                .Replace("\n", useXMLTags ? "<br />" : "<br>")  // end of line to break line
                .Replace("\r", "");                     // ignoring carriage returns
        }
    }
}
