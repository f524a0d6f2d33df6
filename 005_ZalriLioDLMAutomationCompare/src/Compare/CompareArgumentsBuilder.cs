/*
 * Assembles argument sets for the schema compare tool by chaining AppendUnmaskedArgument on a
 * GuardedStringBuilder, passing null wherever a flag is off. The no-op and licensing sets are
 * finished into GuardedStrings here. The scripts-folder, update-script and compare sets are
 * returned as open builders, so the caller appends source and target arguments before calling
 * ToGuardedString.
 */
using System;
using System.Text.RegularExpressions;
using ZalriLio.DLMAutomation.Compare.Domain;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Domain;
using ZalriLio.DLMAutomation.Shared.Security;

namespace ZalriLio.DLMAutomation.Compare.Compare
{
    internal static class CompareArgumentsBuilder
    {
        /// <summary>
        /// Added as the final argument of every set built here; the update-script path adds it only
        /// after the shared update arguments and its own flags.
        /// </summary>
        public static readonly string CommonArguments = "/OutputWidth:1024";

        /// <summary>
        /// Returns the one cached instance built at type initialization, so every caller gets the
        /// same object.
        /// </summary>
        internal static GuardedString NoOp()
        {
            return NoOpSingleton;
        }

        internal static GuardedString ActivateSerialNumber(string serialNumber)
        {
            // Rejects a null serial before it is concatenated into the activation argument.
            Guard.ArgumentNotNull(serialNumber, "serialNumber");

            return new GuardedStringBuilder()
                .AppendUnmaskedArgument("/activateSerial:" + serialNumber)
                .AppendUnmaskedArgument(CommonArguments)
                .ToGuardedString();
        }

        internal static GuardedString DeactivateSerialNumber()
        {
            return new GuardedStringBuilder()
                .AppendUnmaskedArgument("/deactivateSerial")
                .AppendUnmaskedArgument(CommonArguments)
                .ToGuardedString();
        }

        /// <summary>
        /// Starts from the shared folder arguments, then adds the optional parser-errors flag and
        /// the width argument; the builder is returned unfinished so more arguments can follow.
        /// </summary>
        internal static GuardedStringBuilder MakeScriptsFolder(string scriptsFolderPath, bool ignoreParserErrors = false)
        {
            return AppendMakeScriptsFolderCommonArguments(new GuardedStringBuilder(), scriptsFolderPath)
                .AppendUnmaskedArgument(ignoreParserErrors ? "/ignoreParserErrors" : null)
                .AppendUnmaskedArgument(CommonArguments);
        }

        /// <summary>
        /// Uses the fixed Options.MakeScriptsFolder preset rather than caller-supplied options, and
        /// always includes /force.
        /// </summary>
        private static GuardedStringBuilder AppendMakeScriptsFolderCommonArguments(this GuardedStringBuilder arguments,
                                                                                   string scriptsFolderPath)
        {
            return arguments
                .AppendUnmaskedArgument("/makescripts:" + scriptsFolderPath)
                .AppendUnmaskedArgument("/force")
                .AppendUnmaskedArgument(Options.MakeScriptsFolder.GetCompareOptions());
        }

        /// <summary>
        /// Appends the shared update arguments first and then /assertidentical, /force and the
        /// width argument; the caller still has to add source and target arguments.
        /// </summary>
        internal static GuardedStringBuilder MakeUpdateScript(string updateScriptPath, string xmlReportFilePath,
                                                              string filterFilePath, Options options,
                                                              TransactionIsolationLevel transactionIsolationLevel,
                                                              bool includeStaticData, bool ignoreAdditional, bool ignoreParserErrors)
        {
            return AppendMakeUpdateArguments(new GuardedStringBuilder(),
                                             updateScriptPath,
                                             filterFilePath,
                                             options,
                                             transactionIsolationLevel,
                                             includeStaticData,
                                             ignoreAdditional,
                                             xmlReportFilePath,
                                             ignoreParserErrors)
                .AppendUnmaskedArgument("/assertidentical")
                .AppendUnmaskedArgument("/force")
                .AppendUnmaskedArgument(CommonArguments);
        }

        /// <summary>
        /// Splits the enum name at every lowercase-to-uppercase boundary and upper-cases it, so a
        /// value named ReadCommitted would become READ COMMITTED; a single-word name is only
        /// upper-cased.
        /// </summary>
        private static string ToArgString(TransactionIsolationLevel transactionIsolationLevel)
        {
            return new Regex("(?<=[a-z])(?=[A-Z])").Replace(transactionIsolationLevel.ToString(), " ").ToUpperInvariant();
        }

        private static GuardedStringBuilder AppendMakeUpdateArguments(this GuardedStringBuilder arguments,
                                                                      string updateScriptPath, string filterFilePath,
                                                                      Options options,
                                                                      TransactionIsolationLevel transactionIsolationLevel,
                                                                      bool includeStaticData, bool ignoreAdditional,
                                                                      string xmlReportFilePath, bool ignoreParserErrors)
        {
            // A null filter path, and each flag that is off, passes null instead of an argument;
            // the script, report and report-type arguments are always built, so a null report path
            // still yields the bare text /report:.
            return arguments
                .AppendUnmaskedArgument(filterFilePath == null ? null : "/filter:" + filterFilePath)
                .AppendUnmaskedArgument(options.GetCompareOptions())
                .AppendUnmaskedArgument("/transactionIsolationLevel:" + ToArgString(transactionIsolationLevel))
                .AppendUnmaskedArgument(includeStaticData ? "/include:staticData" : null)
                .AppendUnmaskedArgument(ignoreAdditional ? "/exclude:Additional" : null)
                .AppendUnmaskedArgument("/scriptFile:" + updateScriptPath)
                .AppendUnmaskedArgument("/showWarnings")
                .AppendUnmaskedArgument("/include:Identical")
                .AppendUnmaskedArgument("/report:" + xmlReportFilePath)
                .AppendUnmaskedArgument("/reportType:Xml")
                .AppendUnmaskedArgument(ignoreParserErrors ? "/ignoreParserErrors" : null);
        }

        /// <summary>
        /// A comparison-only set with no script file, report, /force or /assertidentical; like the
        /// update set, it is left open for source and target arguments.
        /// </summary>
        internal static GuardedStringBuilder Compare(string filterFilePath, Options options, bool includeStaticData, bool ignoreAdditional)
        {
            return new GuardedStringBuilder()
                .AppendUnmaskedArgument(filterFilePath == null ? null : "/filter:" + filterFilePath)
                .AppendUnmaskedArgument(options.GetCompareOptions())
                .AppendUnmaskedArgument(includeStaticData ? "/include:staticData" : null)
                .AppendUnmaskedArgument(ignoreAdditional ? "/exclude:Additional" : null)
                .AppendUnmaskedArgument(CommonArguments);
        }

        /// <summary>
        /// Static initializers run in textual order, so this must stay after CommonArguments;
        /// declared above it, the no-op set would be built while CommonArguments is still null.
        /// </summary>
        private static readonly GuardedString NoOpSingleton = new GuardedStringBuilder()
            .AppendUnmaskedArgument("/?")
            .AppendUnmaskedArgument(CommonArguments)
            .ToGuardedString();
    }
}
