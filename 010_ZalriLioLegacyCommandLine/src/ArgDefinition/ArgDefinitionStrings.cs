/*
 * Exposes each message as a property that looks its text up by key on every read, in the calling
 * thread's current UI culture at that moment. ResourceManager falls back to the neutral resources
 * when a culture has no text.
 */
using System.Globalization;
using System.Resources;

namespace ZalriLio.Legacy.CommandLine.ArgDefinition
{
    /// <summary>
    /// Messages of the command-line definition classes, read from ArgDefinitionStrings.resx, which the build embeds as
    /// ZalriLio.Legacy.CommandLine.ArgDefinition.ArgDefinitionStrings.resources.
    /// </summary>
    internal static class ArgDefinitionStrings
    {
        /// <summary>
        /// Built once, on first use of the class; if no resources of this base name are embedded,
        /// each lookup throws MissingManifestResourceException.
        /// </summary>
        private static readonly ResourceManager s_ResourceManager =
            new ResourceManager("ZalriLio.Legacy.CommandLine.ArgDefinition.ArgDefinitionStrings", typeof(ArgDefinitionStrings).Assembly);

        private static string Get(string name)
        {
            // GetString returns null for a name the resources lack, so a misspelt key yields a
            // null message rather than an exception.
            return s_ResourceManager.GetString(name, CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// The key is the literal passed to Get, not the property's name, so only the literal must
        /// match the resx entry.
        /// </summary>
        internal static string ERR_CANNOTSPECIFYDEFAULT
        {
            get { return Get("ERR_CANNOTSPECIFYDEFAULT"); }
        }

        internal static string ERR_CANNOTSPECIFYRANGE
        {
            get { return Get("ERR_CANNOTSPECIFYRANGE"); }
        }

        internal static string ERR_CANNOTSPECIFYTYPE
        {
            get { return Get("ERR_CANNOTSPECIFYTYPE"); }
        }

        internal static string ERR_DEFAULTFORMAT
        {
            get { return Get("ERR_DEFAULTFORMAT"); }
        }

        internal static string ERR_DEFAULTNOTINRANGE
        {
            get { return Get("ERR_DEFAULTNOTINRANGE"); }
        }

        internal static string ERR_DEFAULTOVERFLOW
        {
            get { return Get("ERR_DEFAULTOVERFLOW"); }
        }

        internal static string ERR_DEFINITIONSET
        {
            get { return Get("ERR_DEFINITIONSET"); }
        }

        internal static string ERR_DUPLICATEVALUEORALIAS
        {
            get { return Get("ERR_DUPLICATEVALUEORALIAS"); }
        }

        internal static string ERR_ILLEGALTYPE
        {
            get { return Get("ERR_ILLEGALTYPE"); }
        }

        internal static string ERR_MAXFORMAT
        {
            get { return Get("ERR_MAXFORMAT"); }
        }

        internal static string ERR_MAXOVERFLOW
        {
            get { return Get("ERR_MAXOVERFLOW"); }
        }

        internal static string ERR_MINFORMAT
        {
            get { return Get("ERR_MINFORMAT"); }
        }

        internal static string ERR_MINGREATERTHANMAX
        {
            get { return Get("ERR_MINGREATERTHANMAX"); }
        }

        internal static string ERR_MINOVERFLOW
        {
            get { return Get("ERR_MINOVERFLOW"); }
        }

        internal static string ERR_NOCHILDNODES
        {
            get { return Get("ERR_NOCHILDNODES"); }
        }

        internal static string ERR_NONNUMERICRANGE
        {
            get { return Get("ERR_NONNUMERICRANGE"); }
        }

        internal static string ERR_NOSUBTYPES
        {
            get { return Get("ERR_NOSUBTYPES"); }
        }

        internal static string ERR_VALUENOTINRANGE
        {
            get { return Get("ERR_VALUENOTINRANGE"); }
        }

        /// <summary>
        /// Nothing is cached here, so a caller that keeps the returned text keeps the culture that
        /// was current when it was read.
        /// </summary>
        internal static string ERR_VALUEOVERFLOW
        {
            get { return Get("ERR_VALUEOVERFLOW"); }
        }
    }
}
