/*
 * Removes one named compare option, returning the same instance unchanged when that option isn't
 * present.
 */
using System.Linq;

namespace ZalriLio.DLMAutomation.Compare.Domain
{
    public static class OptionsExtensions
    {
        public static Options Without(this Options options, string optionToRemove)
        {
            if (!options.CompareOptions.Contains(optionToRemove)) return options;

            return new Options(options.CompareOptions.Except(new[] { optionToRemove }));
        }
    }
}
