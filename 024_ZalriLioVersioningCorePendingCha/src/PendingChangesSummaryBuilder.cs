using System;
using System.Collections.Generic;
using System.Linq;

using ReadyRoll.Comparison;

namespace ZalriLio.Versioning.Core.PendingChanges
{
    public class PendingChangesSummaryBuilder
    {
        private readonly IComparison _comparison;

        public PendingChangesSummaryBuilder(IComparison comparison)
        {
            if (comparison == null) throw new ArgumentNullException(nameof(comparison));
            _comparison = comparison;
        }

        /// <summary>
        /// The comparison's messages for both sides of the difference, one bullet per line.
        /// </summary>
        public string BuildMessagesFor(IDatabaseDifference difference)
        {
            return BuildFor(difference, _comparison.GetMessages);
        }

        /// <summary>
        /// The comparison's warnings for both sides of the difference, one bullet per line.
        /// </summary>
        public string BuildWarningsFor(IDatabaseDifference difference)
        {
            return BuildFor(difference, _comparison.GetWarnings);
        }

        private static string BuildFor(IDatabaseDifference difference,
            Func<IDatabaseObject, IEnumerable<string>> getMessagesFor)
        {
            var messagesInShadow = getMessagesFor(difference.ObjectIn1);
            var messagesInSource = getMessagesFor(difference.ObjectIn2);

            // Union removes messages repeated on both sides; a null side is passed to
            // getMessagesFor as is.
            return Format(messagesInShadow.Union(messagesInSource));
        }

        private static string Format(IEnumerable<string> messages)
        {
            // Each message becomes a bullet on its own line; no messages gives an empty string.
            return string.Join(Environment.NewLine, messages.Select(msg => $"\u2022 {msg}"));
        }
    }
}
