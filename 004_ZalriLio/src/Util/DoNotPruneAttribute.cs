using System;

namespace ZalriLio.Util
{
    /// <summary>
    /// Indicates that the element should be omitted from assembly pruning
    /// </summary>
    [DoNotObfuscate, DoNotPrune]
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class |
                    AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property |
                    AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate)]
    public sealed class DoNotPruneAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DoNotPruneAttribute"/> class.
        /// </summary>
        public DoNotPruneAttribute()
        {
        }
    }
}
