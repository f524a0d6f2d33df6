/*
 * Walks the script one character at a time with a small state machine, where block tells whether
 * the scanner is in plain text, a line or block comment, a string or a quoted identifier. Only in
 * plain text, at the first character of a line, is the whole line tried as a GO delimiter. A
 * matching line is copied into no batch and instead yields the text gathered so far. GetBatches is
 * an iterator, so the scan runs only as the batches are enumerated.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace ZalriLio.DLMAutomation.Shared.ScriptExecution
{
    /// <summary>
    /// Splits a SQL script into batches at each line that holds only GO (with an optional repeat
    /// count and line comment). A GO inside a comment, string or quoted identifier is text. A batch
    /// holding only comments and white space is dropped.
    /// </summary>
    public class ScriptBatchSplitter
    {
        /// <summary>
        /// Applied to one line without its \n; the \r? lets a CRLF line match.
        /// </summary>
        private static readonly Regex BatchDelimiterLine = new Regex(@"^[ \t]*GO(?:[ \t]+(?<count>\d+))?[ \t]*(?:--[^\n]*)?\r?$", RegexOptions.IgnoreCase);

        private readonly string _sql;

        public ScriptBatchSplitter(string sql)
        {
            Guard.ArgumentNotNull(sql, nameof(sql));

            _sql = sql;
        }

        /// <summary>
        /// Throws SqlParseException, after the batches before it, when the script ends inside a
        /// block comment, string or quoted identifier.
        /// </summary>
        public IEnumerable<string> GetBatches()
        {
            var batch = new StringBuilder();
            // Set by any text outside comments, opening quotes included; a batch is yielded only
            // when this is set.
            var hasStatement = false;
            var block = BlockType.FreeText;
            var commentDepth = 0;
            var closingQuote = '\0';
            var i = 0;
            while (i < _sql.Length)
            {
                if (block == BlockType.FreeText && (i == 0 || _sql[i - 1] == '\n'))
                {
                    var lineEnd = _sql.IndexOf('\n', i);
                    lineEnd = lineEnd < 0 ? _sql.Length : lineEnd;
                    var delimiter = BatchDelimiterLine.Match(_sql.Substring(i, lineEnd - i));
                    if (delimiter.Success)
                    {
                        // For 'SELECT 1\nGO 2\n' the count is 2, so 'SELECT 1\n' is yielded twice.
                        // 'GO 0' yields nothing but still drops the batch, and a count too large
                        // for int makes int.Parse throw OverflowException.
                        var count = delimiter.Groups["count"].Success ? int.Parse(delimiter.Groups["count"].Value, CultureInfo.InvariantCulture) : 1;
                        for (var n = 0; hasStatement && n < count; n++)
                        {
                            yield return batch.ToString();
                        }
                        batch.Clear();
                        hasStatement = false;
                        i = lineEnd + 1;
                        continue;
                    }
                }

                var c = _sql[i];
                var next = i + 1 < _sql.Length ? _sql[i + 1] : '\0';
                var length = 1;
                switch (block)
                {
                    case BlockType.FreeText:
                        if (c == '-' && next == '-')
                        {
                            block = BlockType.LineComment;
                            length = 2;
                        }
                        else if (c == '/' && next == '*')
                        {
                            block = BlockType.BlockComment;
                            commentDepth = 1;
                            length = 2;
                        }
                        else if (c == '\'' || c == '[' || c == '"')
                        {
                            block = c == '\'' ? BlockType.StringLiteral : BlockType.QuotedIdentifier;
                            closingQuote = c == '[' ? ']' : c;
                            hasStatement = true;
                        }
                        else if (!char.IsWhiteSpace(c))
                        {
                            hasStatement = true;
                        }
                        break;
                    case BlockType.LineComment:
                        if (c == '\n')
                        {
                            // The ending \n goes into the batch, and the next character starts a
                            // line in plain text, so a GO right after a line comment is still
                            // found.
                            block = BlockType.FreeText;
                        }
                        break;
                    case BlockType.BlockComment:
                        // T-SQL block comments nest.
                        if (c == '/' && next == '*')
                        {
                            commentDepth++;
                            length = 2;
                        }
                        else if (c == '*' && next == '/')
                        {
                            commentDepth--;
                            block = commentDepth == 0 ? BlockType.FreeText : block;
                            length = 2;
                        }
                        break;
                    default:
                        // A doubled closing quote is an escaped one.
                        if (c == closingQuote)
                        {
                            // Thus 'it''s' stays one string, and [a]]b] is one identifier.
                            if (next == closingQuote)
                            {
                                length = 2;
                            }
                            else
                            {
                                block = BlockType.FreeText;
                            }
                        }
                        break;
                }
                batch.Append(_sql, i, length);
                i += length;
            }

            // A line comment may run to the end of the script; the other open blocks throw.
            switch (block)
            {
                case BlockType.BlockComment:
                    throw new SqlParseException("The script ends inside a block comment: missing '*/'.");
                case BlockType.StringLiteral:
                    throw new SqlParseException("The script ends inside a string: missing closing quotation mark.");
                case BlockType.QuotedIdentifier:
                    throw new SqlParseException($"The script ends inside a quoted identifier: missing '{closingQuote}'.");
            }
            // Text after the last GO, or the whole script when it has none, forms the final batch.
            if (hasStatement)
            {
                yield return batch.ToString();
            }
        }
    }
}
