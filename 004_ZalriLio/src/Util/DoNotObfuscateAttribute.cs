using System;

namespace ZalriLio.Util
{
    /// <summary>
    /// Indicates that the marked code element should be omitted from obfuscation.
    /// </summary>
    [DoNotPrune, DoNotObfuscate]
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class |
                    AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Field |
                    AttributeTargets.Interface | AttributeTargets.Delegate)]
    public sealed class DoNotObfuscateAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DoNotObfuscateAttribute"/> class.
        /// </summary>
        public DoNotObfuscateAttribute()
        {
        }
    }
}
