/*
 * Wraps a required byte array with an optional description; reading Value returns a fresh copy
 * each time, so callers can't alter the stored bytes, and ToString yields the description, which
 * may be null.
 */
using System;
using ZalriLio.DLMAutomation.Shared;

namespace ZalriLio.DLMAutomation.Compare.Domain
{
    [Serializable]
    public class Filter
    {
        private readonly byte[] _value;
        private readonly string _description;

        public Filter(byte[] value, string description)
        {
            Guard.ArgumentNotNull(value, "value");
            _value = value;
            _description = description;
        }

        public byte[] Value
        {
            get { return (byte[])_value.Clone(); }
        }

        public string Description
        {
            get
            {
                return _description;
            }
        }

        public override string ToString()
        {
            return Description;
        }
    }
}
