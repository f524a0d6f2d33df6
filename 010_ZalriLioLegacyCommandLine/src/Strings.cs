/*
 * Looks up the parser's localized message text by resource name from resources embedded in this
 * assembly. Every property reads through Get, which asks one shared ResourceManager for the entry
 * in the current UI culture at the moment of the read, so a change to that culture affects later
 * reads.
 */
using System.Globalization;
using System.Resources;

namespace ZalriLio.Legacy.CommandLine
{
    /// <summary>
    /// Messages of the command-line parser (Parameters), read from Strings.resx, which the build embeds as
    /// ZalriLio.Legacy.CommandLine.Strings.resources.
    /// </summary>
    internal static class Strings
    {
        /// <summary>
        /// The base name must match the embedded resource name without its .resources suffix; if it
        /// does not, the first lookup throws MissingManifestResourceException.
        /// </summary>
        private static readonly ResourceManager s_ResourceManager =
            new ResourceManager("ZalriLio.Legacy.CommandLine.Strings", typeof(Strings).Assembly);

        private static string Get(string name)
        {
            // ResourceManager falls back from the current UI culture through its parent cultures
            // to the neutral resources, and returns null when no culture has an entry of that
            // name.
            return s_ResourceManager.GetString(name, CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// Only the quoted key reaches the lookup; it must match the entry name in Strings.resx,
        /// whatever the property is called.
        /// </summary>
        internal static string ERR_ACCESSDENIED
        {
            get { return Get("ERR_ACCESSDENIED"); }
        }

        internal static string ERR_ATLEASTONEREQUIRED
        {
            get { return Get("ERR_ATLEASTONEREQUIRED"); }
        }

        internal static string ERR_DEPENDS
        {
            get { return Get("ERR_DEPENDS"); }
        }

        internal static string ERR_DUPLICATESWITCH
        {
            get { return Get("ERR_DUPLICATESWITCH"); }
        }

        internal static string ERR_EXCLUDES
        {
            get { return Get("ERR_EXCLUDES"); }
        }

        internal static string ERR_ILLEGALARGSPEC
        {
            get { return Get("ERR_ILLEGALARGSPEC"); }
        }

        internal static string ERR_INVALIDARG
        {
            get { return Get("ERR_INVALIDARG"); }
        }

        internal static string ERR_INVALIDARGBECAUSEOFMISSINGSLASH
        {
            get { return Get("ERR_INVALIDARGBECAUSEOFMISSINGSLASH"); }
        }

        internal static string ERR_INVALIDARGINXML
        {
            get { return Get("ERR_INVALIDARGINXML"); }
        }

        internal static string ERR_INVALIDENUMREF
        {
            get { return Get("ERR_INVALIDENUMREF"); }
        }

        internal static string ERR_INVALIDPATH
        {
            get { return Get("ERR_INVALIDPATH"); }
        }

        internal static string ERR_INVALIDVALUE
        {
            get { return Get("ERR_INVALIDVALUE"); }
        }

        /// <summary>
        /// Like each property here, this reads the resource again on every get rather than holding
        /// the text.
        /// </summary>
        internal static string ERR_MISSINGREQUIRED
        {
            get { return Get("ERR_MISSINGREQUIRED"); }
        }

        internal static string ERR_NOVALUES
        {
            get { return Get("ERR_NOVALUES"); }
        }

        internal static string ERR_REPORTXMLEXCEPTION
        {
            get { return Get("ERR_REPORTXMLEXCEPTION"); }
        }

        internal static string ERR_REPORTXMLFILENOTFOUND
        {
            get { return Get("ERR_REPORTXMLFILENOTFOUND"); }
        }

        internal static string ERR_REPORTXMLSCHEMAEXCEPTION
        {
            get { return Get("ERR_REPORTXMLSCHEMAEXCEPTION"); }
        }

        internal static string ERR_VALUESNOTACCEPTED
        {
            get { return Get("ERR_VALUESNOTACCEPTED"); }
        }

        internal static string ERR_XMLIOERROR
        {
            get { return Get("ERR_XMLIOERROR"); }
        }

        internal static string ERR_XMLVALIDATIONERROR
        {
            get { return Get("ERR_XMLVALIDATIONERROR"); }
        }

        internal static string ERR_XMLWRONGFORMAT
        {
            // Adding a message takes an entry in Strings.resx and a property here whose key string
            // matches that entry.
            get { return Get("ERR_XMLWRONGFORMAT"); }
        }
    }
}
