using System.Linq;
using System.Text;

namespace ZalriLio.DLMAutomation.Shared.Security
{
    /// <summary>
    /// Builds a command line one argument at a time, keeping an unmasked and a masked copy. The
    /// arguments are separated by spaces, and one holding a space or a quote is quoted, so that the
    /// started process gets it back as a single argument.
    /// </summary>
    public sealed class GuardedStringBuilder
    {
        private const string Mask = "********";

        private readonly StringBuilder _unmasked = new StringBuilder();
        private readonly StringBuilder _masked = new StringBuilder();

        /// <summary>
        /// A null argument is skipped, so optional flags can be passed as null when off.
        /// </summary>
        public GuardedStringBuilder AppendUnmaskedArgument(string argument)
        {
            if (argument != null)
            {
                Append(argument, argument);
            }
            return this;
        }

        /// <summary>
        /// The secret fills the {0} of the format; the masked copy shows asterisks in its place. For
        /// example ("/password:{0}", "pa55") gives "/password:pa55", masked "/password:********".
        /// </summary>
        public GuardedStringBuilder AppendMaskedArgument(string format, string secret)
        {
            Guard.ArgumentNotNull(format, nameof(format));
            Guard.ArgumentNotNull(secret, nameof(secret));

            Append(string.Format(format, secret), string.Format(format, Mask));
            return this;
        }

        public GuardedString ToGuardedString()
        {
            return new GuardedString(_unmasked.ToString(), _masked.ToString());
        }

        private void Append(string unmaskedArgument, string maskedArgument)
        {
            if (_unmasked.Length > 0)
            {
                _unmasked.Append(' ');
                _masked.Append(' ');
            }
            _unmasked.Append(Quote(unmaskedArgument));
            _masked.Append(Quote(maskedArgument));
        }

        /// <summary>
        /// Quotes by the usual command-line rules: a quote inside is escaped with a backslash, and
        /// backslashes are doubled where they come before a quote.
        /// </summary>
        private static string Quote(string argument)
        {
            if (argument.Length > 0 && !argument.Any(c => c == ' ' || c == '\t' || c == '"'))
            {
                return argument;
            }

            var quoted = new StringBuilder("\"");
            var backslashes = 0;
            foreach (var c in argument)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                quoted.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                quoted.Append(c);
                backslashes = 0;
            }
            quoted.Append('\\', backslashes * 2);
            return quoted.Append('"').ToString();
        }
    }
}
