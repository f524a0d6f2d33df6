using System;
using System.Collections;
using System.Text;

namespace ZalriLio.SQLDoc.Engine.ContentRender.ColourCoder
{
    // A very simple formatter
    // We need to avoid breaking strings into multiple chunks while syntax formatting, as this means
    //  line or block comment markup might be ignored or rendered in the incorrect context.

    //Contains all logic for lexing 

    internal class ColoringLexer
    {
        private static readonly string m_Alpha =
            ".@ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_0123456789";

        private static readonly StringParser m_StringParser;
        private static readonly DoubleStringParser m_DoubleStringParser;
        private static readonly MultiLineCommentLexer m_MultiLineCommentLexer;
        private static readonly SingleLineCommentLexer m_SingleLineCommentLexer;
        private static readonly BracketLexer m_BracketLexer;

        /// <summary>
        /// The nested lexers hold no fields, so one instance of each is shared by every call.
        /// </summary>
        static ColoringLexer()
        {
            m_StringParser = new StringParser();
            m_DoubleStringParser = new DoubleStringParser();
            m_MultiLineCommentLexer = new MultiLineCommentLexer();
            m_SingleLineCommentLexer = new SingleLineCommentLexer();
            m_BracketLexer = new BracketLexer();
        }


        public static SyntacticTokens Lex(string code)
        {
            return Lex(code, null);
        }

        /// <summary>
        /// Lexing stops right after the first word that equals findToken, ignoring case, and that
        /// word is the last token returned. Only words are compared, never text inside strings,
        /// comments or brackets. With a null findToken the whole text is lexed.
        /// </summary>
        public static SyntacticTokens Lex(string code, string findToken)
        {
            int i = 0;
            var tokens = new SyntacticTokens();
            if (findToken != null)
                findToken = findToken.ToUpper();
            StringBuilder sb = new StringBuilder();
            char previousChar = '\0';
            while (i < code.Length)
            {
                char currentChar = code[i];
                if (currentChar == ' ' || currentChar == '\t' || currentChar == '\n' || currentChar == '\r')
                {
                    // Buffered symbols sit just before i with nothing between them, because the
                    // buffer is cleared whenever anything else is emitted; that is why they start
                    // at i - sb.Length.
                    if (sb.Length != 0)
                    {
                        string s = sb.ToString();
                        tokens.Add(new Token(i - sb.Length, s, FormattingUtils.GetFormattingType(s)));
                    }
                    sb.Length = 0;
                    // Reset so that markers split by whitespace, like "/ *", are not treated as a
                    // comment opener.
                    previousChar = '\0';
                    // GetBlanks moves i past the whole whitespace run, so each run becomes one
                    // token.
                    tokens.Add(new Token(i, GetBlanks(code, ref i), FormattingType.WhiteSpace));
                }
                else if (m_Alpha.IndexOf(currentChar) >= 0)
                {
                    if (sb.Length != 0)
                    {
                        string s = sb.ToString();
                        tokens.Add(new Token(i - sb.Length, s, FormattingUtils.GetFormattingType(s)));
                    }
                    sb.Length = 0;
                    previousChar = '\0';
                    // GetWord advances i, so the start offset is saved first.
                    int oldI = i;
                    string word = GetWord(code, ref i);
                    tokens.Add(new Token(oldI, word, FormattingUtils.GetFormattingType(word)));
                    if (findToken != null && word.ToUpper() == findToken)
                        return tokens;
                }
                else
                {
                    sb.Append(currentChar);
                    i++;
                    ITokenLexer tokenLexer = null;
                    if (previousChar == '/' && currentChar == '*')
                        tokenLexer = m_MultiLineCommentLexer;
                    else if (previousChar == '-' && currentChar == '-')
                        tokenLexer = m_SingleLineCommentLexer;
                    else if (currentChar == '\'')
                        tokenLexer = m_StringParser;
                    else if (currentChar == '[')
                        tokenLexer = m_BracketLexer;
                    else if (currentChar == '"')
                        tokenLexer = m_DoubleStringParser;
                    previousChar = currentChar;
                    if (tokenLexer != null)
                    {
                        // Any symbols buffered before the opener are emitted first as Normal. For
                        // "x+'a''b'": the buffer is "+'" with i = 3, so "+" goes out at offset 1
                        // and the string token starts at 2.
                        if (sb.Length > tokenLexer.StartString.Length)
                        {
                            tokens.Add(new Token
                                (i - sb.Length,
                                    sb.ToString(0, sb.Length - tokenLexer.StartString.Length),
                                    FormattingType.Normal));
                        }
                        // The opener is put back in front of the lexer's text, so the token covers
                        // the literal exactly. In the example, GetToken returns "a''b'" and i
                        // becomes 8.
                        tokens.Add(new Token
                            (i - tokenLexer.StartString.Length,
                                tokenLexer.StartString + tokenLexer.GetToken(code, ref i),
                                tokenLexer.FormattingType));
                        sb.Length = 0;
                        previousChar = '\0';
                    }
                }
            }
            // Flushes symbols left at the end of the text, such as a trailing ";".
            if (sb.Length != 0)
                tokens.Add(new Token(i - sb.Length, sb.ToString(), FormattingType.Normal));
            return tokens;
        }

        private static string GetBlanks(string text, ref int i)
        {
            int start = i;
            while (i < text.Length &&
                   (text[i] == ' ' || text[i] == '\n' || text[i] == '\r' || text[i] == '\t'))
                i++;
            return text.Substring(start, i - start);
        }

        private static string GetWord(string text, ref int i)
        {
            int start = i;
            while (i < text.Length && m_Alpha.IndexOf(text[i]) >= 0)
                i++;
            return text.Substring(start, i - start);
        }

        #region nested Types

        /// <summary>
        /// StartIndex is the offset in the lexed text of the first character of Value.
        /// </summary>
        internal struct Token
        {
            public Token(int startIndex, string value, FormattingType type)
            {
                StartIndex = startIndex;
                Value = value;
                FormattingType = type;
            }

            public int StartIndex { get; }

            public string Value { get; }

            public FormattingType FormattingType { get; }
        }

        private interface ITokenLexer
        {
            string StartString { get; }
            FormattingType FormattingType { get; }
            string GetToken(string text, ref int i);
            bool Match(StringBuilder sb);
        }

        private class DoubleStringParser : ITokenLexer
        {
            public string StartString => "\"";

            public FormattingType FormattingType => FormattingType.String;

            public bool Match(StringBuilder sb)
            {
                if (sb[sb.Length - 1] == '"')
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// A doubled quote is read as an escaped quote, not the end of the string. The closing
            /// quote is included when found; if the text ends first, the rest of the text is
            /// returned.
            /// </summary>
            public string GetToken(string text, ref int i)
            {
                int start = i;
                while (i < text.Length)
                {
                    if (text[i] == '"')
                    {
                        if (i == text.Length - 1 || text[i + 1] != '"')
                            break;
                        i += 2;
                    }
                    else
                        i++;
                }
                if (i <= text.Length - 1)
                    i++;
                return text.Substring(start, i - start);
            }
        }

        private class StringParser : ITokenLexer
        {
            public string StartString => "'";

            public FormattingType FormattingType => FormattingType.String;

            public bool Match(StringBuilder sb)
            {
                if (sb[sb.Length - 1] == '\'')
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Same scan as the double-quoted version, for single quotes. In "a''b'" the pair at
            /// offsets 1 and 2 is skipped together, and the loop stops at the lone quote, which is
            /// then consumed.
            /// </summary>
            public string GetToken(string text, ref int i)
            {
                int start = i;
                while (i < text.Length)
                {
                    if (text[i] == '\'')
                    {
                        if (i == text.Length - 1 || text[i + 1] != '\'')
                            break;
                        i += 2;
                    }
                    else
                        i++;
                }
                if (i <= text.Length - 1)
                    i++;
                return text.Substring(start, i - start);
            }
        }

        private class MultiLineCommentLexer : ITokenLexer
        {
            public string StartString => "/*";

            public FormattingType FormattingType => FormattingType.Comment;

            public bool Match(StringBuilder sb)
            {
                if (sb.Length >= 2 && sb[sb.Length - 1] == '*' && sb[sb.Length - 2] == '/')
                {
                    return true;
                }
                return false;
            }

            public string GetToken(string text, ref int i)
            {
                int start = i;
                while (i < text.Length - 1 && !(text[i] == '*' && text[i + 1] == '/'))
                    i++;
                if (i <= text.Length - 2)
                    i += 2;
                return text.Substring(start, i - start);
            }
        }

        private class SingleLineCommentLexer : ITokenLexer
        {
            public string StartString => "--";

            public bool Match(StringBuilder sb)
            {
                if (sb.Length >= 2 && sb[sb.Length - 1] == '-' && sb[sb.Length - 2] == '-')
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Stops before the line break and leaves it in the text, so the break becomes its own
            /// whitespace token.
            /// </summary>
            public string GetToken(string text, ref int i)
            {
                int start = i;
                while (i < text.Length && text[i] != '\n' && text[i] != '\r')
                    i++;
                return text.Substring(start, i - start);
            }

            public FormattingType FormattingType => FormattingType.Comment;
        }

        private class BracketLexer : ITokenLexer
        {
            public string StartString => "[";

            public bool Match(StringBuilder sb)
            {
                if (sb[sb.Length - 1] == '[')
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Reads up to and including the first ']'. The contents get no escape handling, and
            /// the token is formatted as Normal text.
            /// </summary>
            public string GetToken(string text, ref int i)
            {
                int start = i;
                while (i < text.Length)
                {
                    if (text[i] == ']')
                        break;
                    i++;
                }
                if (i <= text.Length - 1)
                    i++;
                return text.Substring(start, i - start);
            }

            public FormattingType FormattingType => FormattingType.Normal;
        }

        /// <summary>
        /// A typed wrapper over CollectionBase's list. Add returns the new element's index, and the
        /// indexer casts the stored object back to Token.
        /// </summary>
        internal class SyntacticTokens : CollectionBase
        {
            public Token this[int index] => (Token)InnerList[index];

            public int Add(Token value)
            {
                return InnerList.Add(value);
            }
        }

        #endregion
    }
}
