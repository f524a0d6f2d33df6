using System;

namespace ZalriLio.Util
{
    /// <summary>
    /// Marked class or method should have their variables not captured in a stack trace (optimisation).
    /// </summary>
    [DoNotObfuscate, DoNotPrune]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Constructor | AttributeTargets.Method)]
    public sealed class DoNotCaptureVariablesAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DoNotCaptureVariablesAttribute"/> class.
        /// </summary>
        public DoNotCaptureVariablesAttribute()
        {
        }
    }
}
