// Stand-in for Aspose.Words' ControlChar (a paid library, not used here): the control character
// SQL Doc's MoveDescriptions puts between a name and its description in a Word table cell.

namespace Aspose.Words
{
    public static class ControlChar
    {
        /// <summary>Word's manual line break (vertical tab): a new line within the same paragraph.</summary>
        public const string LineBreak = "\v";
    }
}
