/*
 * Adds an option to, or removes it from, a comparison options set, and assigns the result back to
 * the caller's variable through the ref parameter.
 */
using ReadyRoll.Comparison;

namespace ZalriLio.Versioning.Core.SqlCompare
{
    public static class CompareOptionsHelpers
    {
        public static void SetOption(ref IComparisonOptions optionsCollection,
            IComparisonOptions option,
            bool newState)
        {
            optionsCollection = newState ? optionsCollection.Plus(option) : optionsCollection.Except(option);
        }
    }
}
