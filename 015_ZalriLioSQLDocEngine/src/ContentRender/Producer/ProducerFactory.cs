/*
 * Maps the project's output style to the producer that writes documentation in that format, and
 * checks whether the external support a style needs is present before producing.
 */
using System;
using ZalriLio.SQLDoc.Engine.Project;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Producer
{
    internal class ProducerFactory
    {
        public static bool TestToSeeIfSupportFilesAreValid(OutputStyle style)
        {
            var libraryFilesAreValid = true;

            // Only compiled help depends on an installed compiler; every other style reports
            // valid.
            if (style == OutputStyle.CompiledHelp)
            {
                libraryFilesAreValid = CHM.CHMHelper.IsCHMCompilerInstalled;
            }

            return libraryFilesAreValid;
        }
        
        internal static IProducer GetProducer(RenderContext render)
        {
            switch (render.Project.OutputStyle)
            {
                case OutputStyle.FramedHTML:
                    return new HTML.ProduceFramedHTML(render);
                case OutputStyle.StandardHTML:
                    return new HTML.ProduceStandardHTML(render);
                case OutputStyle.CompiledHelp:
                    return new CHM.ProduceCHM(render);
                // Word, Word docx and PDF all share one producer.
                case OutputStyle.WordDoc:
                case OutputStyle.WordDocx:
                case OutputStyle.Pdf:
                    return new Word.ProduceWord(render);
                case OutputStyle.Markdown:
                    return new Markdown.ProduceMarkdown(render);
                default:
                    // Any style not listed here fails rather than returning null.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
