/*
 * Reads SQL text from a stream and drops a fixed four-line header of session SET options and GO
 * separators from its start. The remaining lines are copied to a writer or returned as one string.
 * The stream is opened only when the lines are enumerated, and the reader is disposed once all
 * lines have been read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.SqlCompare
{
    internal sealed class ContextResetHeaderRemover : IContextResetHeaderRemover
    {
        public string ReadStreamWithoutContextReset(Func<Stream> sqlStreamProvider)
        {
            using (var writer = new StringWriter())
            {
                RemoveContextReset(sqlStreamProvider, writer);
                return writer.ToString();
            }
        }

        public void RemoveContextReset(Func<Stream> sqlStreamProvider, TextWriter writer)
        {
            var linesToSkip = new []
            {
                WellKnownContextResetHeaders.NumericRoundAbortOffHeader,
                WellKnownContextResetHeaders.GoStatement,
                WellKnownContextResetHeaders.AnsiOptionsHeader,
                WellKnownContextResetHeaders.GoStatement
            };

            // Each leading line is compared with the header line at the same position, and
            // skipping stops at the first mismatch or after four lines. For example, if the second
            // line is not GO, only the first line is dropped; if the first line does not match,
            // nothing is dropped.
            var contentLines = ReadLines(sqlStreamProvider)
                .SkipWhile((s, i) => i < linesToSkip.Length && SkipLine(s, linesToSkip[i]));

            foreach(var line in contentLines)
            {
                writer.WriteLine(line);
            }
        }

        private static IEnumerable<string> ReadLines(Func<Stream> sqlStreamProvider)
        {
            using (var reader = new StreamReader(sqlStreamProvider()))
            {
                while (!reader.EndOfStream)
                {
                    yield return reader.ReadLine();
                }
            }
        }

        private static bool SkipLine(string line, string contentToSkip)
        {
            return line.StartsWith(contentToSkip, StringComparison.InvariantCulture);
        }
    }
}
