using System;
using ZalriLio.SQLDoc.Engine.Project;

namespace ZalriLio.SQLDoc.CommandLine
{
    internal class OutputStyleResolver
    {
        /// <summary>
        /// Matching of known names is case-insensitive; other names fall back to Enum.Parse, which
        /// is case-sensitive and throws on unknown values. A null name throws.
        /// </summary>
        public static OutputStyle ResolveEncodingType(string name)
        {
            switch (name.ToLower())
            {
                case "pdf":
                    return OutputStyle.Pdf;
                case "docx":
                    return OutputStyle.Docx;
                case "doc":
                    return OutputStyle.Doc;
                case "html-frames":
                    return OutputStyle.HtmlFrames;
                case "html":
                    return OutputStyle.Html;
                case "chm":
                    return OutputStyle.Chm;
                // Both "md" and "markdown" give Markdown.
                case "md":
                case "markdown":
                    return OutputStyle.Markdown;
                default:
                    return (OutputStyle)Enum.Parse(typeof(OutputStyle), name);
            }
        }
    }
}
