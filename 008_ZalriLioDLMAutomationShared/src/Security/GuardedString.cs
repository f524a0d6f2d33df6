namespace ZalriLio.DLMAutomation.Shared.Security
{
    /// <summary>
    /// A string that may hold secrets, such as a password in a connection string or command line.
    /// ToString gives the masked form, for logs and messages; only UnmaskedValue gives the real one.
    /// </summary>
    public sealed class GuardedString
    {
        private readonly string _maskedValue;

        /// <summary>
        /// A value with nothing to hide: the masked form is the value itself.
        /// </summary>
        public GuardedString(string value)
            : this(value, value)
        {
        }

        public GuardedString(string value, string maskedValue)
        {
            Guard.ArgumentNotNull(value, nameof(value));
            Guard.ArgumentNotNull(maskedValue, nameof(maskedValue));

            UnmaskedValue = value;
            _maskedValue = maskedValue;
        }

        public string UnmaskedValue { get; }

        public override string ToString()
        {
            return _maskedValue;
        }
    }
}
