/*
 * Holds the switch names used to look up values in the parsed Parameters. CommandProcessor and
 * Startup index Parameters with these strings, so each value must match the name the parser
 * produces. Several values differ from their constant names: OUTPUT_STYLE is "filetype",
 * VIEWOUTPUT_GENERATED is "openfile" and PAGE_PAPER_SIZE is "page".
 */
using ZalriLio.Legacy.CommandLine.ArgDefinition;

namespace ZalriLio.SQLDoc.CommandLine
{
    internal class Arguments : CommonArguments
    {
        public const string PROJECT = "project";
        public const string PASSWORD = "password";
        public const string DESCRIPTION = "description";
        public const string OUTPUT_STYLE = "filetype";
        public const string ALL_DBS = "alldbs";
        public const string OUTPUTFOLDER = "outputfolder";
        public const string SERVER = "server";
        public const string DATABASE = "database";
        public const string USERNAME = "username";
        public const string COPYRIGHT = "copyright";
        public const string COPYRIGHTAUTHOR = "copyrightauthor";
        public const string NAME = "name";
        public const string EXCLUDECREATIONSCRIPTS = "exclude_creationscripts";
        public const string EXCLUDE_TRIGGERS = "exclude_triggers";
        public const string EXCLUDE_INDEXES = "exclude_indexes";
        public const string EXCLUDE_FORIEGNKEYS = "exclude_foreignkeys";
        public const string EXCLUDE_CHECKCONTSTAINTS = "exclude_checkconstraints";
        public const string EXCLUDE_PERMISSIONS = "exclude_permissions";
        public const string VIEWOUTPUT_GENERATED = "openfile";
        public const string EXCLUDE_TIMESTAMP = "exclude_timestamp";
        public const string PAGE_PAPER_SIZE = "page";
        public const string SERVER_ALIAS = "server_alias";

        /// <summary>
        /// The private constructor stops any instance being made, so the class is used only through
        /// its constants.
        /// </summary>
        private Arguments()
        {
        }
    }
}
