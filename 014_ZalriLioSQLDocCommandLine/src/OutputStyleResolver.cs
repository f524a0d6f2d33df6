/*
 * Maps a /filetype value to an OutputStyle. The short names are matched ignoring case, with "md"
 * and "markdown" both giving Markdown. Any other value is parsed as an enum member name,
 * case-sensitively, so a full name such as StandardHTML works and an unknown name throws
 * ArgumentException.
 */
using System;
using ZalriLio.SQLDoc.Engine.Project;

namespace ZalriLio.SQLDoc.CommandLine
{
    internal class OutputStyleResolver
    {
        public static OutputStyle ResolveEncodingType(string name)
        {
            switch (name.ToLower())
            {
                case "pdf":
                    return OutputStyle.Pdf;
                case "docx":
                    return OutputStyle.WordDocx;
                case "doc":
                    return OutputStyle.WordDoc;
                case "html-frames":
                    return OutputStyle.FramedHTML;
                case "html":
                    return OutputStyle.StandardHTML;
                case "chm":
                    return OutputStyle.CompiledHelp;
                case "md":
                case "markdown":
                    return OutputStyle.Markdown;
                default:
                    return (OutputStyle)Enum.Parse(typeof(OutputStyle), name);
            }
        }
    }
}
