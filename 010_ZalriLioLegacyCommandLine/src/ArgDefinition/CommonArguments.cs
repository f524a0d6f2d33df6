using System.Security.Permissions;

namespace ZalriLio.Legacy.CommandLine.ArgDefinition
{
    /// <summary>
    /// Holds common argument names.
    /// </summary>
    [StrongNameIdentityPermission(SecurityAction.LinkDemand, PublicKey = "0x00240000048000009400000006020000002400005253413100040000010001008FC10F454406BF85568F958675567383EB344EF516BEC3937AAD9239B15EDF1EB663E2501CE211AB47FB6C26554697B487E8CDA6B2D662B42146417D62AA9C74C4719BC5910DB2659584ADC4F07F0687744B038085B76CC6336A7108738CCFD0AABE44760EC94C8DFD29009FC2DEF78455CE1920A2A5696D108734386CE04AD9")]
    public class CommonArguments
    {
        ///<summary>The 'help' switch.</summary>
        public const string HELP = "help";

        ///<summary>The 'html' switch.</summary>
        public const string HTML = "html";

        ///<summary>The 'quiet' switch.</summary>
        public const string QUIET = "quiet";

        ///<summary>The 'verbose' switch.</summary>
        public const string VERBOSE = "verbose";

        ///<summary>The 'argfile' switch.</summary>
        public const string ARGFILE = "argfile";

        ///<summary>The 'include' switch.</summary>
        public const string INCLUDE = "include";

        ///<summary>The 'exclude' switch.</summary>
        public const string EXCLUDE = "exclude";

        ///<summary>The 'out' switch.</summary>
        public const string OUT = "out";

        ///<summary>The 'outputwidth' switch.</summary>
        public const string OUTPUTWIDTH = "outputwidth";

        ///<summary>The 'force' switch.</summary>
        public const string FORCE = "force";

        ///<summary>The 'executiontime' switch.</summary>
        public const string EXECUTIONTIME = "executiontime";

        /// <summary>
        /// Protected so the class cannot be created directly but can still be subclassed to add
        /// more names.
        /// </summary>
        protected CommonArguments()
        {
        }
    }
}
