using System.Globalization;
using System.Resources;

namespace ZalriLio.Legacy.CommandLine.Rules
{
    /// <summary>
    /// Messages of the include and exclude rules, read from RulesStrings.resx, which the build embeds as
    /// ZalriLio.Legacy.CommandLine.Rules.RulesStrings.resources.
    /// </summary>
    internal static class RulesStrings
    {
        private static readonly ResourceManager s_ResourceManager =
            new ResourceManager("ZalriLio.Legacy.CommandLine.Rules.RulesStrings", typeof(RulesStrings).Assembly);

        private static string Get(string name)
        {
            return s_ResourceManager.GetString(name, CultureInfo.CurrentUICulture);
        }

        internal static string ERR_INVALIDTARGETTYPE
        {
            get { return Get("ERR_INVALIDTARGETTYPE"); }
        }
    }
}
