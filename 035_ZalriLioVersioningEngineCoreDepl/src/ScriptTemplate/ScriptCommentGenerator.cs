/*
 * Centres text for SQL comments. PadSingleLineSqlComment pads with dashes to 120 characters and
 * then prefixes "--". For "abc", the left width is 120 − (117 / 2 = 58) = 62, minus 2 gives 60, so
 * the result is 57 dashes, "abc", 60 dashes, plus the prefix, 122 characters in all.
 * GenerateSqlRegionComment centres a label with spaces in 34 characters. "Migrations" gets 12
 * spaces on each side. Text longer than the width comes back unpadded, because PadLeft and
 * PadRight ignore widths shorter than the string. A null input throws on Length.
 */
using System;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate
{
    internal sealed class ScriptCommentGenerator : IScriptCommentGenerator
    {
        private const char CommentPaddingCharacter = '-';
        private const char LabelPaddingCharacter = ' ';
        private const int ScriptCommentLabelWidth = 34;
        private const int ScriptCommentTotalWidth = 120;
        private const string SqlSingleLineCommentPrefix = "--";

        public string PadSingleLineSqlComment(string input)
        {
            var leftPaddingTotalWidth = CalculateLeftPaddingTotalWidth(input, ScriptCommentTotalWidth) - SqlSingleLineCommentPrefix.Length;
            return SqlSingleLineCommentPrefix + PadLeftAndRight(input, leftPaddingTotalWidth, ScriptCommentTotalWidth, CommentPaddingCharacter);
        }

        public string GenerateSqlRegionComment(string label)
        {
            var leftPaddingTotalWidth = CalculateLeftPaddingTotalWidth(label, ScriptCommentLabelWidth);
            var paddedLabel = PadLeftAndRight(label, leftPaddingTotalWidth, ScriptCommentLabelWidth, LabelPaddingCharacter);
            return String.Format(Properties.Resources.SqlRegionComment, paddedLabel);
        }

        private static int CalculateLeftPaddingTotalWidth(string label, int overallWidth)
        {
            return (overallWidth - ((overallWidth - label.Length) / 2));
        }

        private static string PadLeftAndRight(string input, int leftPaddingTotalWidth, int overallWidth, char paddingCharacter)
        {
            return input.PadLeft(leftPaddingTotalWidth, paddingCharacter).PadRight(overallWidth, paddingCharacter);
        }
    }
}
