/*
 * Builds a markdown-with-HTML summary of pending deployment work. The sections appear in this
 * order: intro note, numbered pending scripts, table changes, other object changes, and a pointer
 * to the diff report. The differences are split into tables and everything else, and each group is
 * rendered as one line per item. Each line has a colored action icon chosen from the difference
 * type and from the comparison's warnings. All sections are appended to one StringBuilder, which
 * is returned to the caller.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using ZalriLio.Versioning.Core.PendingChanges;
using ZalriLio.Versioning.Core.Reports.Extensions;
using ZalriLio.Versioning.Engine.Api;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ReadyRoll.Comparison;

namespace ZalriLio.Versioning.Core.Reports
{
    sealed class OctopusReportGenerator : IOctopusReportGenerator
    {
        public StringBuilder GenerateOctopusReport(
            IEnumerable<IDatabaseDifference> databaseDifferences,
            IComparison comparison,
            FileInfo projectFile,
            IEnumerable<IMigration> unappliedMigrations,
            string targetServerDatabaseFormatted,
            string dateTimeFormatted,
            string diffReportFilename,
            DatabaseProjectSettings databaseProjectSettings)
        {
            var stb = new StringBuilder();

            // Materialized once, because the sequence is enumerated again by both Where filters
            // and by Any in the postamble.
            databaseDifferences = databaseDifferences.ToList();

            // The introduction ends with the "Table changes" heading, so the table list must be
            // appended directly after it.
            GenerateIntroduction(unappliedMigrations, targetServerDatabaseFormatted, dateTimeFormatted, stb);

            var tableChanges = databaseDifferences.Where(x => x.ObjectType == DatabaseObjectType.Table);
            var otherChanges = databaseDifferences.Where(x => x.ObjectType != DatabaseObjectType.Table);

            // Table lines omit the object type, since their heading already says what they are.
            // Lines under "Other object changes" show it in italics.
            var tableChangesPreview = GetPendingChangePreviewMarkdown(tableChanges, comparison, includeObjectType: false);
            var otherChangesPreview = GetPendingChangePreviewMarkdown(otherChanges, comparison, includeObjectType: true);

            GenerateBody(stb, tableChangesPreview, otherChangesPreview);

            // Uses every difference passed in, so the diff-report note appears whenever there is
            // at least one difference.
            GeneratePostamble(stb, databaseDifferences, diffReportFilename);

            return stb;
        }

        static void GenerateBody(StringBuilder stb, string tableChangesMarkdown, string otherChangesMarkdown)
        {
            stb.Append(tableChangesMarkdown);

            stb.AppendLine("<br/>");
            stb.AppendLine("<br/>");
            stb.AppendLine("**Other object changes**");

            stb.Append(otherChangesMarkdown);
        }

        static void GeneratePostamble(StringBuilder stb, IEnumerable<object> differences, string diffReportFilename)
        {
            if (differences.Any())
            {
                // The filename is passed through EscapeMarkdown before being shown in bold.
                stb.AppendLine($"<br/><br/><small>A side-by-side diff report (**{diffReportFilename.EscapeMarkdown()}**) can be found in the project's build artifacts.</small>");
            }
        }

        static string GetPendingChangePreviewMarkdown(IEnumerable<IPendingChange> pendingChanges, bool includeObjectType)
        {
            StringBuilder stb = new StringBuilder();

            pendingChanges = pendingChanges.ToList();

            if (pendingChanges.Any())
            {
                foreach (var item in pendingChanges)
                {
                    var color = item.MayCauseDataLoss || item.Action == ChangeAction.ModifyInProject
                        ? "red"
                        : item.Action == ChangeAction.AddToProject
                            ? "green"
                            : "black";

                    var actionIcon = item.Action == ChangeAction.ModifyInProject ? "<<" : item.Action == ChangeAction.AddToProject ? ">>" : "<>";
                    var objectType = includeObjectType ? $"*({item.ObjectType.EscapeMarkdown()})*" : "";

                    stb.AppendLine($"<br/> <span style=\"color : {color}; font-weight : bold; font-family : Consolas\"> {actionIcon.EscapeMarkdown()} </span> {objectType} {item.QualifiedObjectName.EscapeMarkdown()}");
                }
            }
            else
            {
                stb.AppendLine("<br/> *None found*");
            }

            return stb.ToString();
        }

        /// <summary>
        /// Each difference becomes one line. The line is red when MayCauseDataLoss is true or the
        /// type is InScript, green for InConnection, and black otherwise. The icon is "&lt;&lt;"
        /// for InScript, "&gt;&gt;" for InConnection and "&lt;&gt;" for all other types. An empty
        /// group produces a single "None found" line.
        /// </summary>
        static string GetPendingChangePreviewMarkdown(IEnumerable<IDatabaseDifference> databaseDifferences, IComparison comparison, bool includeObjectType)
        {
            StringBuilder stb = new StringBuilder();

            databaseDifferences = databaseDifferences.ToList();

            if (databaseDifferences.Any())
            {
                foreach (var item in databaseDifferences)
                {
                    var color = MayCauseDataLoss(comparison, item) || item.Type == DatabaseDifferenceType.InScript
                        ? "red"
                        : item.Type == DatabaseDifferenceType.InConnection
                            ? "green"
                            : "black";

                    var actionIcon = item.Type == DatabaseDifferenceType.InScript
                        ? "<<"
                        : item.Type == DatabaseDifferenceType.InConnection
                            ? ">>"
                            : "<>";

                    var objectType = includeObjectType ? $"*({item.ObjectType.ToString().EscapeMarkdown()})*" : "";

                    stb.AppendLine($"<br/> <span style=\"color : {color}; font-weight : bold; font-family : Consolas\"> {actionIcon.EscapeMarkdown()} </span> {objectType} {item.Name.EscapeMarkdown()}");
                }
            }
            else
            {
                stb.AppendLine("<br/> *None found*");
            }

            return stb.ToString();
        }

        /// <summary>
        /// Only tables can count as data loss. A table is flagged when the comparison reports any
        /// warning for either of its two objects. For example, a view with warnings still returns
        /// false.
        /// </summary>
        static bool MayCauseDataLoss(IComparison comparison, IDatabaseDifference item)
        {
            var warnings = comparison.GetWarnings(item.ObjectIn1).Union(comparison.GetWarnings(item.ObjectIn2));

            return item.ObjectType == DatabaseObjectType.Table && warnings.Any();
        }

        void GenerateIntroduction(IEnumerable<IMigration> unappliedMigrations, string targetServerDatabaseFormatted, string dateTimeFormatted,
            StringBuilder stb)
        {
            stb.AppendLine($"<small>These lists are based on  **{targetServerDatabaseFormatted.EscapeMarkdown()}** at {dateTimeFormatted.EscapeMarkdown()}.<br/>The actual list of scripts to be deployed and the changes to be made may vary depending on the state of the target environment.</small>");
            stb.AppendLine("<br/>");
            stb.AppendLine("<br/>");
            stb.AppendLine("**Scripts pending**");

            // With no unapplied migrations, a single italic "No scripts pending deployment" line
            // is written instead of the list.
            if (unappliedMigrations.Count() != 0)
            {
                var counter = 1;

                foreach (var migration in unappliedMigrations)
                {
                    // Entries are numbered from 1 in enumeration order. The display name is
                    // XML-escaped first, and then the whole line, span markup included, goes
                    // through EscapeMarkdown.
                    stb.AppendLine($"<br/> <span style=\"color : black; font-weight : bold; font-family : Consolas\"> {counter}. </span>  {SecurityElement.Escape(migration.DisplayName)}".EscapeMarkdown());
                    counter++;
                }
            }
            else
            {
                stb.AppendLine($"<br/> *{"No scripts pending deployment".EscapeMarkdown()}*");
            }

            stb.AppendLine("<br/>");
            stb.AppendLine("<br/>");
            stb.AppendLine("**Table changes**");
        }
    }
}
