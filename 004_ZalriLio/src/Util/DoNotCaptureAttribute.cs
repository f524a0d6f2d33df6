using System;

namespace ZalriLio.Util
{
    /// <summary>
    /// Static field should not be captured when using stack traces (optimisation).
    /// </summary>
    [DoNotPrune, DoNotObfuscate]
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class DoNotCaptureAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DoNotCaptureAttribute"/> class.
        /// </summary>
        public DoNotCaptureAttribute()
        {
        }
    }
}
