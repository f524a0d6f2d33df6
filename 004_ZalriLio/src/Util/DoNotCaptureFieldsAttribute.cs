using System;

namespace ZalriLio.Util
{
    /// <summary>
    /// Marked class should not have its fields captured in a stack trace.
    /// </summary>
    [DoNotPrune]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public sealed class DoNotCaptureFieldsAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DoNotCaptureFieldsAttribute"/> class.
        /// </summary>
        public DoNotCaptureFieldsAttribute()
        {
        }
    }
}
